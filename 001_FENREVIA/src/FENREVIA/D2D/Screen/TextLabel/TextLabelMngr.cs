/*
 * Manages on-screen text labels in a uint-keyed dictionary, with the same counter UIDs, unique
 * names, lookups by position, UID or name, and release-on-removal as the other screen managers.
 * Create requires a font and stores the text, position, optional layer and colour on a new label.
 * Draw is called once per layer pass inside ScreenManager's open SpriteBatch batch. It issues one
 * DrawString for each label that belongs to that pass and can be drawn. The constructor registers
 * the instance in ZGLOBAL, so the most recently constructed manager is the one published there.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using FENREVIA.Content.Font;
using FENREVIA.D2D.Screen.Layer;
using FENREVIA.Helper;

namespace FENREVIA.D2D.Screen.TextLabel
{
    public class TextLabelMngr
    {
        internal Dictionary<uint, TextLabelEntity> _Entities;
        internal uint _LastUID;

        internal TextLabelMngr()
        {
            _Entities = new Dictionary<uint, TextLabelEntity>();
            _LastUID = 0;
            ZGLOBAL._TextLabelMngr = this;
        }
        internal void Destroy()
        {
            foreach (KeyValuePair<uint, TextLabelEntity> e in _Entities)
            {
                e.Value.Release();
            }

            _Entities.Clear();
            _Entities = null;
        }

        /// <summary>
        /// Only the font is checked, and the check runs before a UID is taken, so a missing font
        /// throws with the manager unchanged. A null layer puts the label in the no-layer pass 0.
        /// posX and posY are ints, so labels start on whole pixels.
        /// </summary>
        public TextLabelEntity Create(string textContent, string entityName, int posX, int posY, SLayerEntity screenLayer, FontContent font, Color color)
        {
            if (font == null) throw new Exception("TextMngr.Create | Null font detected");

            //-------
            TextLabelEntity e = new TextLabelEntity();
            e.ZU000000020 = CreateUID();
            e.ZU000000106 = false;
            e.ZU000000205 = textContent;
            e.ZU000000065 = CreateUniqueName(entityName, 0);
            e.Position.X = posX;
            e.Position.Y = posY;
            e.ZU000000202 = screenLayer;
            e.ZU000000207 = color;       //  color
            e.ZU000000206 = font;

            //----- save to collection
            _Entities.Add(_LastUID, e);
            return e;
        }

        /// <summary>
        /// The counter advances by one per label. Once it reaches uint.MaxValue, each call takes
        /// the first free key from 1 upward.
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

            throw new Exception("TextMngr.Create | Exceeds text manager maximum collection capacity");
        }

        /// <summary>
        /// With 'Score' and 'Score1' present, CreateUniqueName('Score', 0) returns 'Score2'.
        /// Passing the UID of the label named 'Score' as pSkipMyUID returns 'Score' itself.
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
                foreach (KeyValuePair<uint, TextLabelEntity> e in _Entities)
                {
                    if (e.Value.ZU000000065 == s)
                    {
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
        /// index counts through dictionary enumeration order, not UIDs, and can point at a
        /// different label after removals.
        /// </summary>
        public TextLabelEntity GetEntity(int index)
        {
            if ((index < 0) || (index >= _Entities.Count)) return null;
            int i = 0;
            foreach (KeyValuePair<uint, TextLabelEntity> e in _Entities)
            {
                if (i == index) return e.Value;
                i++;
            }
            return null;
        }
        public TextLabelEntity GetEntity(uint UID)
        {
            TextLabelEntity e = null;

            if (!_Entities.TryGetValue(UID, out e)) return null;
            return e;
        }
        public TextLabelEntity GetEntity(string name)
        {
            if ((name == null) || (name == "")) return null;
            foreach (KeyValuePair<uint, TextLabelEntity> e in _Entities)
            {
                if (e.Value.ZU000000065 == name) return e.Value;
            }
            return null;
        }
        /// <summary>
        /// The method returns straight after removing, so the foreach never advances over the
        /// changed dictionary.
        /// </summary>
        public bool Remove(int index)
        {
            if ((index < 0) || (index >= _Entities.Count)) return false;
            int i = 0;
            foreach (KeyValuePair<uint, TextLabelEntity> e in _Entities)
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
        /// <summary>
        /// UID 0 is never issued, so it returns false without a lookup.
        /// </summary>
        public bool Remove(uint UID)
        {
            if (UID == 0) return false;
            TextLabelEntity e = null;
            if (_Entities.TryGetValue(UID, out e))
                e.Release();
            if (_Entities.Remove(UID)) return true;
            else return false;
        }
        /// <summary>
        /// Removes only the first label found with that name.
        /// </summary>
        public bool Remove(string name)
        {
            if ((name == null) || (name == "")) return false;

            foreach (KeyValuePair<uint, TextLabelEntity> e in _Entities)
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
        /// Releases every label but keeps the dictionary, unlike Destroy, so the manager can still
        /// create labels.
        /// </summary>
        public void Clear()
        {
            foreach (KeyValuePair<uint, TextLabelEntity> e in _Entities)
            {
                e.Value.Release();
            }
            _Entities.Clear();
        }

        public int Count { get { return _Entities.Count; } }


        internal void Update()
        {
        }

        //  draw in ScreenLayer
        TextLabelEntity _Draw_TextE = null;
        /// <summary>
        /// Skips labels that are released, have ZU000000185 unset or lack a live font. It then
        /// applies the same layer test as the sprite pass: pass 0 takes labels with no layer, and
        /// any other pass takes only labels whose layer has that UID. The DrawString arguments
        /// follow SpriteBatch order, so ZU000000208 is the rotation and ZU000000209 the depth.
        /// </summary>
        internal void Draw(uint pLayerUID)
        {
            if (_Entities.Count <= 0) return;

            foreach (KeyValuePair<uint, TextLabelEntity> e in _Entities)
            {
                _Draw_TextE = e.Value;
                if (_Draw_TextE == null || _Draw_TextE.ZU000000106 || !_Draw_TextE.ZU000000185) continue;
                if (_Draw_TextE.Font == null || _Draw_TextE.Font.ZU000000106) continue;

                //-----
                if (_Draw_TextE.ZU000000202 == null)
                {
                    if (pLayerUID != 0) continue;
                }
                else
                {
                    // Labels on a released layer are kept out of every non-zero pass. In pass 0
                    // the UID test below still excludes them unless the layer's UID is 0.
                    if (_Draw_TextE.ZU000000202.ZU000000106 && pLayerUID != 0) continue;
                    if (_Draw_TextE.ZU000000202.ZU000000020 != pLayerUID) continue;
                }

                //-----
                ZGLOBAL._2GD.DrawString(
                                _Draw_TextE.Font.ZU000000211,
                                _Draw_TextE.ZU000000205,
                                _Draw_TextE.Position,
                                _Draw_TextE.ZU000000207,
                                _Draw_TextE.ZU000000208,
                                _Draw_TextE.RotationOrigin,
                                _Draw_TextE.ZU000000003,
                                _Draw_TextE.ZU000000178,
                                _Draw_TextE.ZU000000209
                            );
            }//	loop

            // Cleared so the field does not keep a label between frames.
            _Draw_TextE = null;
        }

    }//	end class

}//  end namespace
