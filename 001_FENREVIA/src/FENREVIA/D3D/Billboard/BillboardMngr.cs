/*
 * Owns every billboard in a UID-keyed dictionary guarded by _SyncLocker, and registers itself in
 * ZGLOBAL, where entities reach it for Destroy and renaming. Create builds an entity, gives it a
 * fresh UID and resolved name, computes its first matrices and adds it to the dictionary. Lookup
 * and removal work by enumeration position, UID or name; removal always calls the entity's CleanUp
 * before deleting the key. Each frame Update (through Update2D) runs components' OnUpdate, and
 * Update3D refreshes visible billboards, runs OnPreRender and clears each one's per-frame
 * transform flag. Both loops start over whenever a callback cleans up a billboard.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FENREVIA.D3D.Entity;
using FENREVIA.Components;
using FENREVIA.Components.Core;
using FENREVIA.Content.Texture;
using FENREVIA.D3D.Billboard;

namespace FENREVIA.D3D.Billboard
{
    public class BillboardMngr
    {

        /// <summary>
        /// UIDs begin at 1 and 0 is never issued, so 0 can mean "no entity" in Remove and
        /// ResolveName.
        /// </summary>
        internal Dictionary<uint,BillboardEntity> _CollectionByInstanceID;
        internal Object _SyncLocker;
        /// <summary>
        /// Holds the last UID issued by simple counting.
        /// </summary>
        internal uint _ManualDSeed;
        // the names D3DManager and the entities use
        internal ref Dictionary<uint,BillboardEntity> ZU000000158 => ref _CollectionByInstanceID;
        internal void Update(float pElapseTimeMs) { Update2D(pElapseTimeMs); }

        /// <summary>
        /// When false, names are stored as given and duplicates are allowed; name lookup then
        /// returns the first match in enumeration order.
        /// </summary>
        public bool enableUniqueName = false;
        
        internal BillboardMngr()
        {
            _CollectionByInstanceID = new Dictionary<uint,BillboardEntity>();
            _SyncLocker = new Object();
            _ManualDSeed = 0;
            // Entities reach the manager through this global, so a second manager takes over that
            // reference.
            ZGLOBAL._BillboardMngr = this;
        }
        /// <summary>
        /// Cleans up every entity and then nulls the dictionary, so no other manager method may run
        /// afterwards. It takes no lock.
        /// </summary>
        internal void CleanUp()
        {
            foreach (KeyValuePair<uint,BillboardEntity> pair in this._CollectionByInstanceID)
            {
                pair.Value.CleanUp();
            }
            this._CollectionByInstanceID.Clear();
            this._CollectionByInstanceID = null;
        }
        
        public BillboardEntity Create(Vector3 position, 
            float height, 
            float width,
            TextureContent textureContent,
            String entityName)
        {
            BillboardEntity wBillboard = new BillboardEntity(position, height, width, textureContent);
            wBillboard._UID = this._GetUID();

            // UID 0 is passed because the new entity is not in the collection yet, so there is
            // nothing of its own to skip.
            wBillboard._Name = this.ResolveName(entityName, 0);
            
            // Matrices and facing are computed before the entity is added, so it is complete by
            // the time the frame loops can see it.
            wBillboard.UpdateAllSpatialMatrix();
            wBillboard.Update3D(0.0016f);

            // The UID is new or unused, so Add does not meet a duplicate key.
            lock (this._SyncLocker)
            {
                this._CollectionByInstanceID.Add(wBillboard._UID, wBillboard);
            }
            return wBillboard;
        }
        /// <summary>
        /// Counts up while the counter is below 0xFFFFFFFF; once a step reaches 0xFFFFFFFF, that
        /// call and every later one scan from 1 for the first unused key. For example, a counter at
        /// 0xFFFFFFFE becomes 0xFFFFFFFF and is not returned, and the scan might give 3 if 1 and 2
        /// are taken. It throws only if every key below 0xFFFFFFFF is taken.
        /// </summary>
        private uint _GetUID()
        {
            if (this._ManualDSeed < 0xFFFFFFFF)
            {
                this._ManualDSeed += 1;
                if (this._ManualDSeed < 0xFFFFFFFF)
                    return this._ManualDSeed;
            }
            for (uint wCount = 1; wCount < 0xFFFFFFFF; wCount++)
            {
                if (!this._CollectionByInstanceID.ContainsKey(wCount))
                    return wCount;
            }

            throw new System.Exception("BillboardMngr.Create | Exceeds text manager maximum collection capacity");
        }

        /// <summary>
        /// When unique names are on, tries the name as given, then adds counter suffixes 1, 2 and
        /// so on until no other entity holds it. If "tree" and "tree1" exist, "tree" resolves to
        /// "tree2". Entries with key pSkipMyUID are ignored, and 0 skips nothing.
        /// </summary>
        internal String ResolveName(string pName, uint pSkipMyUID)
        {
            if (!this.enableUniqueName)
                return pName;

            int wCount = 0;
            String wName = pName;
            bool wNexit = false;
            lock (this._SyncLocker)
            {
                while (true)
                {
                    if(wCount > 0)
                        wName = pName + wCount.ToString();
                    wNexit = false;
                    foreach (KeyValuePair<uint, BillboardEntity> pair in this._CollectionByInstanceID)
                    {
                        if (pair.Value.name == wName)
                        {
                            if (pSkipMyUID > 0 && pair.Key == pSkipMyUID)
                                continue; //so it does not resolve against myself
                            wNexit = true;
                            break;
                        }
                    }
                    if (!wNexit)
                        return wName;
                    
                    wCount += 1;
                }
            }
        }

        /// <summary>
        /// The index counts entries in dictionary enumeration order, not creation order or UID;
        /// out-of-range indexes give null.
        /// </summary>
        public BillboardEntity GetEntity(int index)
        {
            if (index < 0 || index >= this._CollectionByInstanceID.Count)
                return null;
            int wCount = 0;

            lock (this._SyncLocker)
            {
                foreach (KeyValuePair<uint,BillboardEntity> pair in this._CollectionByInstanceID)
                {
                    if (wCount == index)
                        return pair.Value;
                    wCount += 1;
                }
            }
            return null;
        }
        public BillboardEntity GetEntity(uint UID)
        {
            BillboardEntity wBillboard = null;

            lock (this._SyncLocker)
            {
                if (!this._CollectionByInstanceID.TryGetValue(UID,out wBillboard))
                    return null;
            }
            return wBillboard;
        }
        public BillboardEntity GetEntity(String name)
        {
            if (name == null || name == "")
                return null;

            lock (this._SyncLocker)
            {
                foreach(KeyValuePair<uint,BillboardEntity> pair in this._CollectionByInstanceID)
                {
                    if (pair.Value.name == name)
                        return pair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Counts entries in enumeration order like GetEntity(int). Returning right after the
        /// dictionary Remove keeps the loop from advancing over a changed collection.
        /// </summary>
        public bool Remove(int index)
        {
            if (index < 0 || index >= this._CollectionByInstanceID.Count)
                return false;
            int wCount = 0;

            lock (this._SyncLocker)
            {
                foreach (KeyValuePair<uint,BillboardEntity> pair in this._CollectionByInstanceID)
                {
                    if (wCount == index)
                    {
                        pair.Value.CleanUp();
                        this._CollectionByInstanceID.Remove(pair.Key);
                        return true;
                    }
                    wCount += 1;
                }
            }
            return false;
        }
        public bool Remove(uint UID)
        {
            // 0 is never issued, so it is rejected without a lookup.
            if (UID == 0)
                return false;

            BillboardEntity wBillboard = null;

            lock (this._SyncLocker)
            {
                // CleanUp runs only if the key exists; Remove reports whether anything was
                // deleted.
                if (this._CollectionByInstanceID.TryGetValue(UID, out wBillboard))
                    wBillboard.CleanUp();
                if (this._CollectionByInstanceID.Remove(UID))
                    return true;
            }
            return false;
        }
        public bool Remove(String name)
        {
            if (name == null || name == "")
                return false;

            lock (this._SyncLocker)
            {
                foreach (KeyValuePair<uint,BillboardEntity> pair in this._CollectionByInstanceID)
                {
                    if (pair.Value.name == name)
                    {
                        pair.Value.CleanUp();
                        this._CollectionByInstanceID.Remove(pair.Key);
                        return true;
                    }
                }
            }
            return false;
        }
        public void Clear()
        {
            if (this._CollectionByInstanceID.Count <= 0)
                return;

            lock (this._SyncLocker)
            {
                foreach (KeyValuePair<uint,BillboardEntity> pair in this._CollectionByInstanceID)
                {
                    pair.Value.CleanUp();
                }
                this._CollectionByInstanceID.Clear();
            }
        }

        public int Count
        {
            get {
                lock (this._SyncLocker)
                {
                    return this._CollectionByInstanceID.Count;
                }
            }
        }

        /// <summary>
        /// Runs OnUpdate for every component of every billboard. If a callback cleans up its
        /// billboard, the dictionary may have changed, so the whole pass starts over from the first
        /// billboard, and components already run are called again in the same pass.
        /// </summary>
        internal void Update2D(float pElapseTimeMs)
        {
            if (this._CollectionByInstanceID.Count <= 0)
                return;

            bool wRestart = true;
            while (wRestart)
            {
                wRestart = false;
                lock (this._SyncLocker)
                {
                    foreach (KeyValuePair<uint, BillboardEntity> wBillboardPair in this._CollectionByInstanceID)
                    {
                        foreach (KeyValuePair<uint, Component> wPair in wBillboardPair.Value._ComponentMngr._Collection)
                        {
                            wPair.Value.OnUpdate(pElapseTimeMs, null);
                            if (wBillboardPair.Value._CleanedUp)
                            {
                                wRestart = true;
                                break;
                            }
                        }
                        if (wBillboardPair.Value._CleanedUp)
                        {
                            wRestart = true;
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing while the 3D manager is paused. For each visible billboard that is not
        /// cleaned up it runs Update3D, then the components' OnPreRender, and restarts the pass
        /// whenever a billboard becomes cleaned up.
        /// </summary>
        internal void Update3D(float pElapseTimeMs)
        {
            if (ZGLOBAL._GameDevice._3DMngr._isPaused)
                return;
            if (this._CollectionByInstanceID.Count <= 0)
                return;

            bool wRestart = true;
            BillboardEntity wBillboard = null;
            while (wRestart)
            {
                wRestart = false;
                lock (this._SyncLocker)
                {
                    foreach (KeyValuePair<uint,BillboardEntity> wBillboardPair in this._CollectionByInstanceID)
                    {
                        wBillboard = wBillboardPair.Value;
                        // Hidden billboards skip their transform and UV updates but still reach
                        // the OnPreRender loop below.
                        if (wBillboard != null && !wBillboard._CleanedUp && wBillboard.visible)
                        {
                            wBillboard.Update3D(pElapseTimeMs);
                            if (wBillboard._CleanedUp)
                            {
                                wRestart = true;
                                break;
                            }
                        }
                        foreach (KeyValuePair<uint,Component> wPair in wBillboard._ComponentMngr._Collection)
                        {
                            wPair.Value.OnPreRender(pElapseTimeMs, null);
                            if (wBillboard._CleanedUp)
                            {
                                wRestart = true;
                                break;
                            }
                        }
                        if (wBillboard._CleanedUp)
                        {
                            wRestart = true;
                            break;
                        }

                        // Resetting the flag means the next frame re-faces the camera only if the
                        // camera target changes or a new spatial update sets it again.
                        wBillboardPair.Value._IsWordTransformMatrixSet = false;
                    }
                }
            }
        }
    }
}
