/*
 * Keeps the screen layers in a dictionary keyed by a counter-generated uint. Each new layer gets a
 * UID and a name that is unique within this manager. Layers can be looked up or removed by
 * enumeration position, UID or name. Every removal path, Clear and Destroy call the layer's
 * Release before dropping it. ScreenManager creates one instance and enumerates _Entities directly
 * in its Draw. Destroy nulls the dictionary, so no other member may be called after it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FENREVIA.D2D.Screen.Layer;
using FENREVIA.Content.Texture;
using FENREVIA.D2D.Core;
using FENREVIA.D2D.Screen.Sprite;


namespace FENREVIA.D2D.Screen.Layer
{
    public class SLayerManager
    {
        /// <summary>
        /// Keys come from CreateUID at Create time. The int-index overloads count through this
        /// dictionary's enumeration order, not through the keys.
        /// </summary>
        internal Dictionary<uint, SLayerEntity> _Entities;
        /// <summary>
        /// Counter behind CreateUID. It starts at 0, so the first layer gets UID 1 and 0 can stand
        /// for no layer, both in Remove(uint) and in ScreenManager's first draw pass.
        /// </summary>
        internal uint _LastUID;

        internal SLayerManager()
        {
            _Entities = new Dictionary<uint, SLayerEntity>();
            _LastUID = 0;
        }
        internal void Destroy()
        {
            foreach (KeyValuePair<uint, SLayerEntity> e in _Entities)
            {
                e.Value.Release();
            }

            _Entities.Clear();
            _Entities = null;
        }

        public SLayerEntity Create(string entityName)
        {
            SLayerEntity slayer = new SLayerEntity();
            slayer.ZU000000020 = CreateUID();
            // A skip UID of 0 means any existing layer with the same name counts as a clash.
            slayer.ZU000000065 = CreateUniqueName(entityName, 0);

            //----- save to collection
            _Entities.Add(_LastUID, slayer);
            return slayer;
        }

        /// <summary>
        /// Normally returns the incremented counter, so 4 becomes 5. Once the counter reaches
        /// uint.MaxValue it stops advancing, and each later call scans from 1 upward for the first
        /// key not in the dictionary. The exception is reached only when every key below
        /// uint.MaxValue is taken.
        /// </summary>
        private uint CreateUID()
        {
            if (_LastUID < uint.MaxValue)
            {
                _LastUID++;
                if (_LastUID < uint.MaxValue) return _LastUID;
            }

            for (uint i = 1; i < uint.MaxValue; i++)
            {
                if (!_Entities.ContainsKey(i)) return i;
            }

            throw new Exception("SLayerManager.Create | Exceeds text manager maximum collection capacity");
        }

        /// <summary>
        /// Tries pName, then pName1, pName2 and so on, until no entity other than the one keyed
        /// pSkipMyUID holds it. With 'Sky' and 'Sky1' taken, it returns 'Sky2'. Each try walks the
        /// whole dictionary, so the cost grows with the number of clashes times the count.
        /// </summary>
        internal string CreateUniqueName(string pName, uint pSkipMyUID)
        {
            int i = 0;
            string s = pName;
            bool tagB = false;

            //-----
            while (true)
            {
                if (i > 0) s = pName + i.ToString();

                tagB = false;
                foreach (KeyValuePair<uint, SLayerEntity> e in _Entities)
                {
                    if (e.Value.ZU000000065 == s)
                    {
                        // Lets an entity keep its own current name when it is renamed. A skip UID
                        // of 0 turns this off.
                        if ((pSkipMyUID > 0) && (e.Key == pSkipMyUID)) continue;

                        tagB = true;
                        break;
                    }
                }

                if (!tagB) return s;
                i++;
            }
        }
        /// <summary>
        /// index is a position in dictionary enumeration order, not a UID. Positions can shift
        /// after removals, and the lookup walks the entries one by one.
        /// </summary>
        public SLayerEntity GetEntity(int index)
        {
            if ((index < 0) || (index >= _Entities.Count)) return null;
            int i = 0;
            foreach (KeyValuePair<uint, SLayerEntity> e in _Entities)
            {
                if (i == index) return e.Value;
                i++;
            }
            return null;
        }
        public SLayerEntity GetEntity(uint UID)
        {
            SLayerEntity e = null;

            if (!_Entities.TryGetValue(UID, out e)) return null;
            return e;
        }
        /// <summary>
        /// Returns the first layer whose name matches. A null or empty name returns null without
        /// searching.
        /// </summary>
        public SLayerEntity GetEntity(string name)
        {
            if ((name == null) || (name == "")) return null;
            foreach (KeyValuePair<uint, SLayerEntity> e in _Entities)
            {
                if (e.Value.ZU000000065 == name) return e.Value;
            }
            return null;
        }
        /// <summary>
        /// Removing inside the foreach works only because the method returns at once, before the
        /// enumerator advances again.
        /// </summary>
        public bool Remove(int index)
        {
            if ((index < 0) || (index >= _Entities.Count)) return false;
            int i = 0;
            foreach (KeyValuePair<uint, SLayerEntity> e in _Entities)
            {
                if (i == index)
                {
                    e.Value.Release();
                    _Entities.Remove(e.Key);
                    return true;
                }
                i++;
            }
            return false;
        }
        public bool Remove(uint UID)
        {
            // The counter never issues 0, so it is rejected without a lookup. An unknown UID
            // releases nothing and returns false.
            if (UID == 0) return false;
            SLayerEntity e = null;
            if (_Entities.TryGetValue(UID, out e))
                e.Release();
            if (_Entities.Remove(UID)) return true;
            else return false;
        }
        public bool Remove(string name)
        {
            if ((name == null) || (name == "")) return false;

            foreach (KeyValuePair<uint, SLayerEntity> e in _Entities)
            {
                if (e.Value.ZU000000065 == name)
                {
                    e.Value.Release();
                    _Entities.Remove(e.Key);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Releases every layer but keeps the dictionary and the counter, unlike Destroy, so the
        /// manager stays usable.
        /// </summary>
        public void Clear()
        {
            foreach (KeyValuePair<uint, SLayerEntity> e in _Entities)
            {
                e.Value.Release();
            }
            _Entities.Clear();
        }

        public int Count { get { return _Entities.Count; } }


        internal void Update()
        {
        }


        internal void Draw(int pIndex)
        {
        }



    }//  end class


}//  end namespace
