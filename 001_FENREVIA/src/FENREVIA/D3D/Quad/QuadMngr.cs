/*
 * Owns every live QuadEntity in a dictionary keyed by UID and serializes access with syncLock.
 * Create builds a quad, gives it a fresh UID and a name, computes its matrix and a first PreRender
 * pass, then stores it. Remove and Clear release quads before dropping them. QuadEntity.Destroy
 * and the name setter call back into the manager through ZGLOBAL._QuadMngr. Each frame, Update
 * runs the components' OnUpdate and PreRender runs quad and component pre-render work; both
 * restart their scan whenever a quad is released mid-loop, because the release removes it from the
 * dictionary being enumerated.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FENREVIA.Content.Texture;

namespace FENREVIA.D3D.Quad
{
    public class QuadMngr
    {
        /// <summary>
        /// When false, GetUniqueName returns names unchanged. Several quads may then share a name,
        /// and name lookups return the first match in enumeration order.
        /// </summary>
        public bool enableUniqueName = false;
        internal Dictionary<uint, QuadEntity> entities;
        internal uint lastUID;
        internal object syncLock;
        // the names D3DManager uses
        internal ref Dictionary<uint, QuadEntity> ZU000000158 => ref entities;
        internal ref object ZU000000388 => ref syncLock;


        /// <summary>
        /// Registers itself globally. Quads reach a manager only through ZGLOBAL._QuadMngr, so the
        /// most recently constructed manager receives their Destroy and rename calls.
        /// </summary>
        internal QuadMngr()
        {
            entities = new Dictionary<uint, QuadEntity> ();
            this.lastUID = 0;
            syncLock = new object();
            ZGLOBAL._QuadMngr = this;
        }

        /// <summary>
        /// Releases every quad under the lock, then drops the dictionary and the lock object; the
        /// manager cannot be used afterwards.
        /// </summary>
        internal void Release()
        {
            lock (syncLock)
            {
                foreach (KeyValuePair<uint, QuadEntity> ent in entities)
                {
                    ent.Value.Release();
                }
            }

            entities.Clear ();
            entities = null;
            syncLock = null;
        }

        /// <summary>
        /// you have to manually call Destroy during the quad's lifetime
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public QuadEntity Create ( Vector3 position, float height, float width,
            TextureContent textureContent )
        {
            // The default name is "Quad", or with unique names on the first free one of "Quad",
            // "Quad1", "Quad2" and so on; 0 is passed because no UID needs excluding yet. The
            // matrix and one PreRender pass run before the quad is added, so it is ready by the
            // time it appears in the dictionary.
            QuadEntity entity = new QuadEntity (position, height, width,
                textureContent );
            entity.ZU000000020 = this.NextUID();
            entity.ZU000000065 = this.GetUniqueName ( "Quad", 0 );
            entity.UpdateMatrix();
            entity.PreRender ( 0.0016f );

            lock (syncLock)
            {
                entities.Add(entity.ZU000000020, entity);
            }

            return entity;
        }

        /// <summary>
        /// UIDs start at 1 and 0 is never issued, which lets Remove(uint) and GetUniqueName treat 0
        /// as none. Counting up works until lastUID reaches uint.MaxValue. From MaxValue-1, for
        /// example, the increment yields MaxValue, which is not returned. From then on every call
        /// scans from 1 for the first unused key and throws only when all are taken.
        /// </summary>
        uint NextUID()
        {
            if (lastUID < uint.MaxValue)
            {
                lastUID++;

                if (lastUID < uint.MaxValue)
                    return lastUID;
            }

            lock (syncLock)
            {
                for (uint i = 1; i < uint.MaxValue; ++i)
                {
                    if (!entities.ContainsKey(i))
                        return i;
                }
            }

            throw new Exception("QuadMngr.Create | Exceeds text manager maximum collection capacity");
        }



        /// <summary>
        /// Tries pName, then pName1, pName2 and so on, scanning all quads for each try; if "Quad"
        /// and "Quad1" are taken, the result is "Quad2". The entry whose key equals pSkipMyUID is
        /// ignored, so a quad being renamed does not clash with its own entry.
        /// </summary>
        internal string GetUniqueName ( string pName, uint pSkipMyUID )
        {
            string longName;

            if ( enableUniqueName == false )
                return pName;

            int numAdd = 0;
            longName = pName;
            bool foundSame = false;

            while ( true )
            {
                if ( numAdd > 0 )
                    longName = pName + numAdd.ToString ();

                foundSame = false;
                lock ( syncLock )
                {
                    foreach ( KeyValuePair<uint, QuadEntity> r in
                        entities )
                    {
                        if ( r.Value.name == longName )
                        {
                            if ( pSkipMyUID > 0 && r.Key == pSkipMyUID )
                            {
                                continue;
                            }

                            foundSame = true;
                            break;
                        }
                    }
                }

                if ( foundSame == false )
                {
                    return longName;
                }
                else
                {
                    // add a number to distinuish the names
                    ++numAdd;
                }
            }
        }

        /// <param name="index">0-based</param>
        /// <returns></returns>
        public QuadEntity GetEntity ( int index )
        {
            // The index is a position in the dictionary's enumeration order, not a UID. Dictionary
            // does not define that order, and it can change after removals.
            if ( index < 0 || index >= entities.Count )
                return null;
            int i = 0;
            lock ( syncLock )
            {
                foreach ( KeyValuePair<uint, QuadEntity> r in
                    entities )
                {
                    if ( i == index )
                        return r.Value;
                    ++i;
                }
            }

            return null;
        }



        public QuadEntity GetEntity ( uint UID )
        {
            QuadEntity entity = null;
            lock (syncLock)
            {
                if (!entities.TryGetValue(UID, out entity))
                    return null;
            }
            return entity;
        }

        public QuadEntity GetEntity ( string name )
        {
            if ( name == null || name == "" )
                return null;

            lock ( syncLock )
            {
                foreach ( KeyValuePair<uint, QuadEntity> r in
                    entities )
                {
                    if ( r.Value.name == name )
                        return r.Value;
                }
            }

            return null;
        }


        /// <summary>
        /// Uses the same positional indexing as GetEntity(int). The quad is released before its
        /// entry is removed, and returning straight out of the loop keeps the changed dictionary
        /// from being enumerated further.
        /// </summary>
        public bool Remove ( int index )
        {
            lock ( syncLock )
            {
                if ( index < 0 || index >= entities.Count )
                    return false;
            }
            int i = 0;
            lock ( syncLock )
            {
                foreach ( KeyValuePair<uint, QuadEntity> r in entities )
                {
                    if ( i == index )
                    {
                        r.Value.Release();
                        entities.Remove ( r.Key );
                        return true;
                    }
                    ++i;
                }
            }

            return false;
        }

        /// <param name="UID"></param>
        /// <returns>return true if found and removed</returns>
        public bool Remove ( uint UID )
        {
            // UID 0 is never issued, so it is rejected at once. Release runs before the entry is
            // dropped, and an unknown UID returns false.
            if (UID == 0) return false;

            QuadEntity ent = null;
            lock (syncLock)
            {
                if (entities.TryGetValue(UID, out ent))
                    ent.Release();

                if (entities.Remove(UID))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Releases and removes only the first quad with that name in enumeration order.
        /// </summary>
        public bool Remove ( string name )
        {
            if ( name == null || name == "" )
                return false;

            lock ( syncLock )
            {
                foreach ( KeyValuePair<uint, QuadEntity> r in entities )
                {
                    if ( r.Value.name == name )
                    {
                        r.Value.Release();
                        entities.Remove ( r.Key );
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Every quad is released before the dictionary is emptied, so no quad stays usable after
        /// Clear.
        /// </summary>
        public void Clear ()
        {
            lock (syncLock)
            {
                foreach (KeyValuePair<uint, QuadEntity> ent in entities)
                {
                    ent.Value.Release();
                }
            }

            lock ( syncLock )
            {
                entities.Clear ();
            }
        }


        public int Count
        {
            get
            {
                lock ( syncLock )
                {
                    return entities.Count;
                }
            }
        }
        /// <summary>
        /// should be called every frame before deviceMngr swapchain.
        /// </summary>
        /// <param name="pElapseTimeMs"></param>
        internal void Update(float pElapseTimeMs)
        {
            // A component's OnUpdate may destroy its quad, which removes it from the dictionary
            // being enumerated. The loops then break and the outer while restarts from the first
            // entry, so quads already visited run their components again in the same call. Remove
            // takes the lock again on this thread, which works because lock is re-entrant.
            bool abortLoop = true;
            while (abortLoop)
            {
                abortLoop = false;

                lock (syncLock)
                {
                    foreach (KeyValuePair<uint, QuadEntity> ent in
                        entities)
                    {
                        foreach (KeyValuePair<uint, Components.Core.Component> comp
                            in ent.Value.componentMngr._components)
                        {
                            comp.Value.OnUpdate(pElapseTimeMs, null);
                            if (ent.Value.ZU000000106)
                            {
                                // entity is destroyed, stop looping entities
                                // dictionary is being iterated and in 
                                // order to not collection-beenRemoved
                                // exception, we have to abort this foreach
                                // loop
                                abortLoop = true;
                                break;
                            }
                        }

                        if (ent.Value.ZU000000106)
                        {
                            // entity is destroyed, stop looping entities
                            // dictionary is being iterated and in 
                            // order to not collection-been-Removed
                            // exception, we have to abort this foreach
                            // loop
                            abortLoop = true;
                            break;
                        }
                    }
                }
            }
        }
        internal void PreRender(float pElapseTimeMs)
        {
            // While the 3D manager is paused, no quad or component pre-render work runs.
            if (ZGLOBAL._GameDevice._3DMngr._isPaused)
                return;

            bool abortLoop = true;
            QuadEntity ent = null;
            while (abortLoop)
            {
                abortLoop = false;

                lock (syncLock)
                {
                    foreach (KeyValuePair<uint, QuadEntity> item in
                        entities)
                    {
                        ent = item.Value;
                        // Only visible quads not yet released run their own PreRender, but every
                        // entry's components get OnPreRender below.
                        if (ent != null && !ent.ZU000000106 && ent.visible)
                        {
                            ent.PreRender(pElapseTimeMs);
                            if (ent.ZU000000106)
                            {
                                // entity is destroyed, stop looping entities
                                // dictionary is being iterated and in 
                                // order to not collection-been-Removed
                                // exception, we have to abort this foreach
                                // loop
                                abortLoop = true;
                                break;
                            }
                        }

                        foreach (KeyValuePair<uint, Components.Core.Component> comp
                            in ent.componentMngr._components)
                        {
                            comp.Value.OnPreRender(pElapseTimeMs, null);
                            if (ent.ZU000000106)
                            {
                                // entity is destroyed, stop looping entities
                                // dictionary is being iterated and in 
                                // order to not collection-been-Removed
                                // exception, we have to abort this foreach
                                // loop
                                abortLoop = true;
                                break;
                            }
                        }

                        if (ent.ZU000000106)
                        {
                            // entity is destroyed, stop looping entities
                            // dictionary is being iterated and in 
                            // order to not collection-been-Removed
                            // exception, we have to abort this foreach
                            // loop
                            abortLoop = true;
                            break;
                        }

                        // Clearing the changed-matrix flag here means a quad's distance key is
                        // recomputed only in a frame where its matrix changed or the camera moved.
                        item.Value.ZU000000022 = false;
                    }
                }
            }
        }
    }
}
