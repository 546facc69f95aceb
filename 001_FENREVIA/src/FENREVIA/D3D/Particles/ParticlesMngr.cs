/*
 * Keeps every ParticlesEntity in a dictionary keyed by a generated unsigned ID, with a shared lock
 * object guarding most reads and writes. Create builds an entity, gives it a new ID and, if
 * enableUniqueName is set, a name made unique by appending a number, then registers it; lookups
 * and removals work by position, ID or name, and every removal releases the entity first. Update
 * runs each entity's components through OnUpdate, and Render advances the particles of visible
 * entities and runs the components' OnPreRender. The constructor also publishes the instance
 * through ZGLOBAL.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Entity;
using FENREVIA.Components.Core;
using FENREVIA.Content.Texture;
using FENREVIA.Content.Mesh;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FENREVIA.D3D.Particles
{
    //############################################################################################
    public class ParticlesMngr
    {
        //########################################################################################
        internal System.Collections.Generic.Dictionary<uint, ParticlesEntity> entities = null; //GLOBAL! entity  collection
        internal object locker = null; //GLOBAL! locker object
        // the names D3DManager uses
        internal ref Dictionary<uint, ParticlesEntity> ZU000000158 => ref entities;
        internal ref object ZU000000388 => ref locker;
        /// <summary>
        /// Last ID handed out; 0 is never issued, which is why Remove(uint) rejects it.
        /// </summary>
        internal uint   lastUID = 0;    //GLOBAL! auto unique ID holder
        public bool enableUniqueName = false; //if true, it will add a number for each new entity if the name is taken!

        internal ParticlesMngr() //constructor
        {
            entities = new Dictionary<uint, ParticlesEntity>();
            locker = new object();
            lastUID = 0;

            // Publishing happens in the constructor, so the most recently created manager is the
            // one ZGLOBAL exposes.
            ZGLOBAL._ParticlesMngr = this;
        }
        //########################################################################################
        internal void Destroy() //destructor
        {
            // Runs without taking the lock; each entity is released, then the dictionary is
            // cleared and set to null.
            foreach (KeyValuePair<uint, ParticlesEntity> e in entities)
            {
                e.Value.Release();
            }
            entities.Clear();
            entities = null;
        }
        //########################################################################################
        public ParticlesEntity Create(Emitter emitter, Vector3 position, TextureContent textureContent, string entityName, bool updateOnce)
        {
            ParticlesEntity entity = new ParticlesEntity(emitter, position, textureContent);

            entity.uniqueID = GenerateUID();
            // The skip ID is 0, so every existing entity counts when checking for a name clash.
            entity.uniqueName = (GetUniqueName(entityName, 0));

            // With updateOnce, the transform and particles are advanced once by a fixed small step
            // before the entity is registered.
            if (updateOnce)
            {
                entity.UpdateTransform(); //make sure that we at the correct position for first render
                entity.UpdateParticles(0.0016f); //make sure that we at the correct position for first render
            }

            // Only the insertion is locked; the ID and name were chosen outside it.
            lock (locker)
            {
                entities.Add(entity.uniqueID, entity);
            }

            return entity;
        }
        //########################################################################################
        private uint GenerateUID()
        {
            // Normally this just increments: lastUID 5 gives 6. When the increment reaches
            // uint.MaxValue, that value is not used; from then on the first branch is skipped and
            // every call scans from 1 for the lowest ID not in the dictionary, e.g. returning 3 if
            // 1 and 2 are taken.
            if (lastUID < uint.MaxValue)
            {
                lastUID++;
                if (lastUID < uint.MaxValue) return lastUID;
            }
            // The scan reads the dictionary without the lock and throws only when every ID from 1
            // up to below uint.MaxValue is taken.
            for (uint i = 1; i < uint.MaxValue; i++)
            {
                if (entities.ContainsKey(i) == false)
                {
                    return i;
                }
            }
            throw new Exception("ParticlesMngr.Create | Exceeds text manager maximum collection capacity");
        }
        //########################################################################################
        internal string GetUniqueName(string pName, uint pSkipMyUID) //internal
        {
            // With unique names off, the requested name is returned unchanged, and duplicates are
            // allowed.
            if (enableUniqueName == false) return pName;

            int tempI = 0;
            string myNewName = pName;
            bool sameName = false;

            while (true)
            {
                // The first try is the name itself, then digits are appended starting from 1: with
                // "box" and "box1" taken, "box2" is returned.
                if (tempI > 0) myNewName = pName + tempI.ToString();
                sameName = false;

                // The lock is taken for each attempt, not across the whole search.
                lock (locker)
                {
                    //search to see if this new name is already exists (in another entity)
                    //if so then try with the next number(ex: box -> box2 -> box3..)
                    foreach (KeyValuePair<uint, ParticlesEntity> e in entities)
                    {
                        if (e.Value.name == myNewName)
                        {
                            // An entity whose key equals pSkipMyUID may keep its own name; 0 skips
                            // nobody, since no entity has ID 0.
                            if (pSkipMyUID > 0 && e.Key == pSkipMyUID) //this name entity belong to the requested UID
                            {
                                continue;
                            }
                            sameName = true;
                            break;
                        }
                    }
                }
                if (sameName == false)
                {
                    return myNewName;
                }
                tempI++;
            }
        }
        //########################################################################################
        public ParticlesEntity GetEntity(int index)
        {
            // Position follows the dictionary's enumeration order, which is not a stable ordering
            // once entities have been removed; the count check runs before the lock.
            if (index < 0 || index >= entities.Count) return null;

            int iter = 0;

            lock (locker)
            {
                foreach (KeyValuePair<uint, ParticlesEntity> e in entities)
                {
                    if (iter == index)
                    {
                        return e.Value;
                    }
                    iter++;
                }
            }

            return null;
        }
        //########################################################################################
        public ParticlesEntity GetEntity(uint UID)
        {
            ParticlesEntity entity = null;

            lock (locker)
            {
                if (entities.TryGetValue(UID, out entity) == false)
                {
                    return null;
                }
            }
            return entity;
        }
        //########################################################################################
        public ParticlesEntity GetEntity(string name)
        {
            // Null or empty names match nothing; otherwise the first entity with that name in
            // enumeration order is returned.
            if (name == null || name == "") return null;

            lock (locker)
            {
                foreach (KeyValuePair<uint, ParticlesEntity> e in entities)
                {
                    if (e.Value.name == name)
                    {
                        return e.Value;
                    }
                }
            }
            return null;
        }
        //########################################################################################
        public bool Remove(int index)
        {
            if (index < 0 || index >= entities.Count) return false;
            int iter = 0;

            lock (locker)
            {
                foreach (KeyValuePair<uint, ParticlesEntity> e in entities)
                {
                    // Returns right after removing, so the foreach never advances over the
                    // modified dictionary.
                    if (iter == index)
                    {
                        e.Value.Release();
                        entities.Remove(e.Key);
                        return true;
                    }
                    iter++;
                }
            }
            return false;
        }
        //########################################################################################
        public bool Remove(uint UID)
        {
            if (UID == 0) return false;
            ParticlesEntity entity = null;

            lock (locker)
            {
                // Release runs only for a found entity; the result reflects whether the key was
                // removed.
                if (entities.TryGetValue(UID, out entity)) entity.Release();
                if (entities.Remove(UID)) return true;
            }
            return false;
        }
        //########################################################################################
        public bool Remove(string name)
        {
            if (name == null || name == "") return false;

            lock (locker)
            {
                foreach (KeyValuePair<uint, ParticlesEntity> e in entities)
                {
                    // Only the first entity with the name is removed, even if unique names are off
                    // and others share it.
                    if (e.Value.name == name)
                    {
                        e.Value.Release();
                        entities.Remove(e.Key);
                        return true;
                    }
                }
            }
            return false;
        }
        //########################################################################################
        public void Clear()
        {
            // An empty manager returns before taking the lock; otherwise all entities are
            // released, then removed together.
            if (entities.Count <= 0) return;

            lock (locker)
            {
                foreach (KeyValuePair<uint, ParticlesEntity> e in entities)
                {
                    e.Value.Release();
                }
                entities.Clear();
            }
        }
        //########################################################################################
        public int Count
        {
            get 
            {
                lock (locker)
                {
                    return entities.Count;
                }
            }
        }
        //########################################################################################
        internal void Update(float pElapseTimeMs) //update entity, only components!
        {
            // breakBoth starts true only to enter the loop; it is reset on each pass and set again
            // only when an entity ends up destroyed.
            bool breakBoth = true;
            while (breakBoth)
            {
                breakBoth = false;
                lock (locker)
                {
                    foreach (KeyValuePair<uint, ParticlesEntity> e in entities)
                    {
                        foreach (KeyValuePair<uint, Component> f in e.Value.componentsHolder.componentsList)
                        {
                            f.Value.OnUpdate(pElapseTimeMs, null);
                            // If a component leaves its entity destroyed, the inner and outer
                            // foreach both stop and the while loop starts the scan again from the
                            // first entity, so earlier entities' components get OnUpdate again in
                            // the same call.
                            if (e.Value.isDestroyed == true)
                            {
                                breakBoth = true;
                                break;
                            }
                        }
                        if (e.Value.isDestroyed == true)
                        {
                            breakBoth = true;
                            break;
                        }
                    }
                }
            }
        }
        //########################################################################################
        internal void Render(float pElapseTimeMs) //render entity and components
        {
            // Nothing is advanced or pre-rendered while the 3D manager reports paused.
            if (ZGLOBAL._GameDevice._3DMngr._isPaused) return;

            bool breakBoth = true;
            ParticlesEntity tempEntity = null;

            while (breakBoth)
            {
                breakBoth = false;
                lock (locker)
                {
                    foreach (KeyValuePair<uint, ParticlesEntity> e in entities)
                    {
                        tempEntity = e.Value;

                        // Particles advance only for live, visible entities, using the elapsed
                        // time passed in.
                        if (tempEntity != null && tempEntity.isDestroyed == false && tempEntity.visible == true)
                        {
                            tempEntity.UpdateParticles(pElapseTimeMs);
                            if (tempEntity.isDestroyed == true)
                            {
                                breakBoth = true;
                                break;
                            }
                        }

                        // Components get OnPreRender whether or not the entity is visible.
                        foreach (KeyValuePair<uint, Component> f in tempEntity.componentsHolder.componentsList)
                        {
                            f.Value.OnPreRender(pElapseTimeMs, null);
                            if (tempEntity.isDestroyed == true)
                            {
                                breakBoth = true;
                                break;
                            }
                        }
                        // A destroyed entity restarts the scan from the first entity, as in
                        // Update.
                        if (tempEntity.isDestroyed == true)
                        {
                            breakBoth = true;
                            break;
                        }
                        // isChanged is cleared only after an entity's particles and components
                        // were handled without it being destroyed.
                        e.Value.isChanged = false;
                    }
                }
            }
        }
    }
}
