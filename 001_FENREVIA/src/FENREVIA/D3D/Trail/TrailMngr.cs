/*
 * Keeps a registry of trail entities keyed by generated UIDs and turns their sampled positions
 * into textured ribbons of quads drawn with a BasicEffect. Trails created in group mode share a
 * GroupTrailVB per body/head texture-UID pair, whose vertex arrays grow as trails join and shrink
 * as they leave, so one body draw and one head draw per group cover all of its trails. Each frame
 * Update advances positions and runs component OnUpdate, and PreRender resets the group counters
 * and rebuilds vertices, with BuildGroupVertices appending each visible group trail's quads.
 * Render then draws the groups and the per-entity buffers of non-group trails, using the quad
 * counts PreRender left behind. The entities dictionary is read and changed under syncLock, and
 * the per-frame loops restart their scan whenever an entity turns out to be disposed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.Content.Texture;
using FENREVIA.D3D.Core;
using FENREVIA.Components.Core;
using FENREVIA.Device;

namespace FENREVIA.D3D.Trail
{
    /// <summary>
    /// Owns every trail it creates: entities and groups are filled by Create and emptied by the
    /// Remove overloads, Clear and ReleaseGroupCapacity.
    /// </summary>
    public class TrailMngr
    {
        /// <summary>
        /// Trails by UID. GenerateUID never hands out 0, so Remove(uint) treats 0 as "no trail".
        /// </summary>
        internal Dictionary<uint, TrailEntity> entities;
        /// <summary>
        /// Last UID handed out by the sequential path of GenerateUID; the fallback scan leaves it
        /// unchanged.
        /// </summary>
        internal uint lastUID;
        /// <summary>
        /// Static, so it is shared by every manager and recomputed by each constructor. The shrink
        /// path of ResizeBodyVertices only reallocates arrays longer than this many vertices.
        /// </summary>
        internal static int bodyVertexInitialCapacity = 0;
        /// <summary>
        /// Same role for head arrays, but built from half the configured quad count using integer
        /// division: a setting of 100 gives 50 * 6 = 300 vertices, and 101 gives the same 300.
        /// </summary>
        internal static int headVertexInitialCapacity = 0;
        /// <summary>
        /// Guards the entities dictionary. Monitor locks are reentrant, so code running inside a
        /// locked loop on the same thread can call the locking members again.
        /// </summary>
        internal object syncLock;
        /// <summary>
        /// Static scratch vectors written by SetLeftVertex and SetRightVertex on each call; they
        /// hold no state between calls.
        /// </summary>
        private static Vector3 leftDir;
        private static Vector3 leftOffset;
        private static Vector3 rightDir;
        private static Vector3 rightOffset;
        /// <summary>
        /// Reused for every quad: SetPos selects the six vertex slots V1..V6 of one quad, and
        /// BuildGroupVertices receives it by ref.
        /// </summary>
        private Verts6Pos vertsPos = new Verts6Pos();
        /// <summary>
        /// One entry per (head texture UID, body texture UID) pair. A head UID of 0 marks a
        /// body-only group.
        /// </summary>
        internal List<GroupTrailVB> groups = null;          
        /// <summary>
        /// While false, GetUniqueName returns the requested name unchanged, so every trail created
        /// by Create is named "Trail" and name lookups find the first one enumerated.
        /// </summary>
        public bool enableUniqueName = false;
        /// <summary>
        /// Render ignores this flag on the Android platform.
        /// </summary>
        public bool Wireframed = false;

        /// <summary>
        /// Publishes itself through ZGLOBAL._TrailMngr and sizes the static shrink thresholds from
        /// the device setting; a trail setting of 100 quads gives 600 body and 300 head vertices.
        /// </summary>
        internal TrailMngr()
        {
            entities = new Dictionary<uint, TrailEntity>();
            lastUID = 0;
            syncLock = new object();
            groups = new List<GroupTrailVB>();
            bodyVertexInitialCapacity = ZGLOBAL._DeviceSetting.trailQuadInitialCapacity * 6;
            headVertexInitialCapacity = (ZGLOBAL._DeviceSetting.trailQuadInitialCapacity / 2) * 6;
            ZGLOBAL._TrailMngr = this;
        }

        internal List<GroupTrailVB> GroupList
        {
            get { return groups; }
        }

        /// <summary>
        /// Releases every entity and then drops the dictionary itself, so any later call that
        /// touches entities fails with a NullReferenceException.
        /// </summary>
        internal void Release()
        {
            foreach(var v in entities)
            {
                v.Value.Release();
            }
            entities.Clear();
            entities = null;
        }

        /// <summary>
        /// Builds a trail, registers it under a fresh UID and, in group mode, reserves room for its
        /// quads in the group for its texture pair. Only bodyTexture is required; headTexture may
        /// be null, which puts the trail in a body-only group.
        /// </summary>
        public TrailEntity Create(Vector3 position, int maxTrailsCount, int maxHeadCount, float lenght, float maxWidth, float minWidth, int lifetime, TextureContent bodyTexture, TextureContent headTexture, bool groupMode)
        {
            if (bodyTexture == null)
            {
                throw new Exception("TrailMngr.Create : bodyTexture should not be null.");
            }
            // Clamps maxTrailsCount to at least 5: 3 becomes 5, while 6 stays 6.
            if (!(maxTrailsCount > 5))
                maxTrailsCount = 5;
            // Negative head counts become 0 (no head), and a head count of 1 is raised to 2.
            if (maxHeadCount < 0)
                maxHeadCount = 0;
            if (maxHeadCount == 1)
                maxHeadCount = 2;
            TrailEntity trail = new TrailEntity(position, maxTrailsCount, maxHeadCount, lenght, maxWidth, minWidth, lifetime, headTexture, bodyTexture, groupMode);
            // The UID is assigned before the name; GetUniqueName receives 0 as the skip UID, so no
            // existing entity is exempt from the name check.
            trail.uid = GenerateUID();                        
            trail._name = GetUniqueName("Trail", 0);
            // Primes positions and vertices with a small fixed elapsed value before the trail
            // enters the dictionary, so the frame loops never see it unprepared.
            trail.Update();
            trail.UpdateVertices(0.0016f);
            lock (syncLock)
            {
                entities.Add(trail.uid, trail);
            }
            // Capacity is counted in quads. Joining an existing group with 10 body quads using
            // maxTrailsCount 8 raises it to 18 quads, which needs 108 vertices; the array is
            // replaced only when it is shorter than that.
            if (groupMode)
            {
                bool bFound = false;
                GroupTrailVB gVB = null;
                // The head-texture path runs only when there is both a head texture and at least
                // one head quad; otherwise the trail joins or starts the body-only group for its
                // body texture.
                if (headTexture != null && maxHeadCount > 0)
                {
                    foreach(var v in groups)
                    {
                        if (v.headTextureUID == headTexture.UID && v.bodyTextureUID == bodyTexture.UID)
                        {
                            // reuse = true and shrink = false grow the array only when it is too
                            // small; growing replaces it with a new array and drops the old vertex
                            // contents.
                            ResizeHeadVertices(v, v.headQuadCapacity + maxHeadCount, true, false);
                            ResizeBodyVertices(v, v.bodyQuadCapacity + maxTrailsCount, true, false);
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        // A new group stores the first texture of each content and sizes its
                        // arrays to exactly this trail's quads.
                        gVB = new GroupTrailVB();
                        gVB.headTextureUID = headTexture.UID;
                        gVB.headTexture = headTexture.GetTexture(0) as Texture2D;
                        gVB.bodyTextureUID = bodyTexture.UID;
                        gVB.bodyTexture = bodyTexture.GetTexture(0) as Texture2D;
                        ResizeHeadVertices(gVB, maxHeadCount, true, false);
                        ResizeBodyVertices(gVB, maxTrailsCount, true, false);
                        groups.Add(gVB);
                    }
                }
                else
                {
                    foreach (var v in groups)
                    {
                        // Only a group with no head texture (UID 0) can take a head-less trail,
                        // even if a group with the same body texture and some head exists.
                        if (v.headTextureUID == 0 && v.bodyTextureUID == bodyTexture.UID)
                        {
                            ResizeBodyVertices(v, v.bodyQuadCapacity + maxTrailsCount, true, false);
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        gVB = new GroupTrailVB();                        
                        gVB.bodyTextureUID = bodyTexture.UID;
                        gVB.bodyTexture = bodyTexture.GetTexture(0) as Texture2D;
                        ResizeBodyVertices(gVB, maxTrailsCount, true, false);
                        groups.Add(gVB);
                    }
                }
            }            
            return trail;
        }

        /// <summary>
        /// Counts upward from 1 while the counter stays below uint.MaxValue. At lastUID = MaxValue
        /// - 1 the increment reaches MaxValue, which is not returned, and from then on each call
        /// scans keys 1..MaxValue-1 for the first one not in use.
        /// </summary>
        private uint GenerateUID()
        {
            if (lastUID < uint.MaxValue)
            {
                lastUID += 1;
                if (lastUID < uint.MaxValue)
                    return lastUID;            
            }
            // The scan result is not stored in lastUID, so the next call scans again from 1. It
            // throws only if every UID from 1 to MaxValue - 1 is taken.
            lock (syncLock)
            {
                for (uint i = 1; i < uint.MaxValue; i++)
                {
                    if (!entities.ContainsKey(i))
                        return i;
                }
            }
            throw new Exception("TrailMngr.Create | Exceeds trail manager maximum collection capacity");
        }

        /// <summary>
        /// Tries pName, then pName1, pName2 and so on, returning the first that no entity uses:
        /// with "Trail" and "Trail1" taken it returns "Trail2". pSkipMyUID lets one entity keep its
        /// own current name; 0 exempts nobody.
        /// </summary>
        internal string GetUniqueName(string pName, uint pSkipMyUID)
        {
            if (!enableUniqueName)
                return pName;
            int index = 0;
            string sTempName = pName;
            bool bNameAlreadyExisted = false;
            while (true)
            {
                // Index 0 tests the bare name, so the first suffix that can be added is 1.
                if (index > 0)
                    sTempName = pName + index.ToString();
                bNameAlreadyExisted = false;
                // The lock is taken and released on each candidate, so the dictionary can change
                // between two attempts.
                lock (syncLock)
                {
                    foreach (var v in entities)
                    {
                        if (v.Value.name == sTempName)
                        {
                            if (pSkipMyUID > 0 && v.Key == pSkipMyUID)
                            {
                                continue;
                            }
                            bNameAlreadyExisted = true;
                            break;
                        }
                    }
                }
                if (!bNameAlreadyExisted)
                    return sTempName;
                index++;
            }    
        }

        /// <summary>
        /// The index counts positions in dictionary enumeration order, which the Dictionary type
        /// does not tie to insertion order once entries have been removed. Out-of-range indexes
        /// return null.
        /// </summary>
        public TrailEntity GetEntity(int index)
        {
            if (index < 0 || index >= entities.Count)
                return null;
            int c = 0;
            lock (syncLock)
            {
                foreach (var v in entities)
                {
                    if (c == index)
                        return v.Value;
                    c += 1;
                }
            }
            return null;
        }

        /// <summary>
        /// Direct keyed lookup; an unknown UID returns null.
        /// </summary>
        public TrailEntity GetEntity(uint UID)
        {
            TrailEntity pEntity = null;
            lock (syncLock)
            {
                if (!entities.TryGetValue(UID, out pEntity))
                    return null;
            }
            return pEntity;
        }

        /// <summary>
        /// Returns the first enumerated entity with that name; null or empty names return null
        /// without searching.
        /// </summary>
        public TrailEntity GetEntity(string name)
        {
            if (name == null || name == "")
                return null;
            lock (syncLock)
            {
                foreach (var v in entities)
                {
                    if (v.Value.name == name)
                        return v.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the entity at the given enumeration position, using the same order as
        /// GetEntity(int).
        /// </summary>
        public bool Remove(int index)
        {
            if (index < 0 || index >= entities.Count)
                return false;
            int c = 0;
            lock (syncLock)
            {
                foreach (var v in entities)
                {
                    if (c == index)
                    {
                        v.Value.Release();
                        // Removing during the foreach is harmless here only because the method
                        // returns at once, before the enumerator advances again.
                        entities.Remove(v.Key);
                        return true;
                    }
                    c += 1;
                }
            }            
            return false;
        }

        /// <summary>
        /// Releases the entity, gives its quads back to its group when it is in group mode, and
        /// then drops it from the dictionary. Returns false for UID 0 or an unknown UID.
        /// </summary>
        public bool Remove(uint UID)
        {
            if (UID == 0)
                return false;
            TrailEntity pEntity = null;
            lock (syncLock)
            {
                if(entities.TryGetValue(UID, out pEntity))
                    pEntity.Release();
            }
            if (pEntity == null)
                return false;
            // Group capacity is reduced by the same maxHeadCount and maxTrailsCount that Create
            // added, so the group's quad totals stay in balance.
            if (pEntity.groupMode)
            {
                ReleaseGroupCapacity(pEntity.headTextureUID, pEntity.bodyTextureUID, pEntity.maxHeadCount, pEntity.maxTrailsCount);
            }
            lock (syncLock)
            {
                if (entities.Remove(UID))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Acts on the first entity enumerated with that name; group capacity is returned before
        /// the entity is released.
        /// </summary>
        public bool Remove(string name)
        {
            if (name == null || name == "")
                return false;
            lock (syncLock)
            {
                foreach (var v in entities)
                {
                    if (v.Value.name == name)
                    {
                        if (v.Value.groupMode)
                        {
                            ReleaseGroupCapacity(v.Value.headTextureUID, v.Value.bodyTextureUID, v.Value.maxHeadCount, v.Value.maxTrailsCount);
                        }
                        v.Value.Release();
                        // Safe inside the foreach only because the method returns right after.
                        entities.Remove(v.Key);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns each group-mode trail's capacity before releasing it; groups whose body capacity
        /// falls to zero are removed along the way.
        /// </summary>
        public void Clear()
        {

            lock (syncLock)
            {
                foreach (var v in entities)
                {
                    if (v.Value.groupMode)
                    {
                        ReleaseGroupCapacity(v.Value.headTextureUID, v.Value.bodyTextureUID, v.Value.maxHeadCount, v.Value.maxTrailsCount);
                    }
                    v.Value.Release();
                }
                entities.Clear();
            }                        
        }

        /// <summary>
        /// Finds the group for the texture pair and subtracts the leaving trail's quads with shrink
        /// = true. From 18 quads, removing 8 leaves 10; the array is rebuilt to 60 vertices only if
        /// it is longer than bodyVertexInitialCapacity, otherwise the larger array is kept.
        /// </summary>
        private void ReleaseGroupCapacity(uint pHeadTextUID, uint pBodyTextUID, int pMaxHeadQuadCount, int pMaxBodyQuadCount)
        {
            foreach (var v in groups)
            {
                if (v.headTextureUID == pHeadTextUID && v.bodyTextureUID == pBodyTextUID)
                {
                    // Body-only groups (head UID 0) keep their head data untouched.
                    if (pHeadTextUID != 0)
                        ResizeHeadVertices(v, v.headQuadCapacity - pMaxHeadQuadCount, true, true);
                    ResizeBodyVertices(v, v.bodyQuadCapacity - pMaxBodyQuadCount, true, true);
                    // Once no body quads remain, the group is released and removed; the break
                    // right after keeps the foreach from advancing over the changed list.
                    if (v.bodyQuadCapacity <= 0)
                    {
                        v.Release();
                        groups.Remove(v);
                    }
                    break;
                }
            }            
        }

        public int Count
        {
            get
            {
                lock (syncLock)
                {
                    return entities.Count;
                }
            }
        }

        /// <summary>
        /// Returns at once when there are no entities. Each pass walks all entities under the lock;
        /// a pass that meets a disposed entity starts over from the first entity, so entities
        /// earlier in the order get UpdatePositions and OnUpdate again in the same call.
        /// </summary>
        internal void Update(float pElapseTimeMs)
        {
            if (!(entities.Count > 0))
                return;
            bool bContinue = true;
            TrailEntity pEntity = null;
            while (bContinue)
            {
                bContinue = false;
                lock (syncLock)
                {
                    foreach (var v in entities)
                    {
                        pEntity = v.Value;
                        // An exception from UpdatePositions ends the pass without setting
                        // bContinue, so the remaining entities are skipped for this call and
                        // nothing is rethrown.
                        try
                        {
                            if (pEntity.positionCount > 0)
                                pEntity.UpdatePositions();
                        }
                        catch
                        {
                            break;
                        }
                        if (pEntity.components.items.Count > 0)
                        {
                            foreach (KeyValuePair<uint, FENREVIA.Components.Core.Component> v2 in pEntity.components.items)
                            {
                                v2.Value.OnUpdate(pElapseTimeMs, null);
                                // A component may dispose its own entity; the remaining components
                                // of that entity are not called.
                                if (pEntity.isDisposed)
                                {
                                    bContinue = true;
                                    break;
                                }
                            }
                        }
                        if (pEntity.isDisposed)
                        {
                            bContinue = true;
                            break;
                        }
                    }
                }
            }
        }        

        /// <summary>
        /// Rebuilds all vertex data for the frame, and Render draws from the counts set here. Each
        /// pass first resets every group, so a restart after a disposal rewrites the groups from
        /// quad 0 and leaves no stale quads behind.
        /// </summary>
        internal void PreRender(float pElapseTimeMs)
        {
            bool bContinue = true;
            TrailEntity pEntity = null;
            while (bContinue)
            {
                bContinue = false;
                foreach(GroupTrailVB gVB in groups)
                {
                    // An index of -1 makes the first increment in BuildGroupVertices land on quad
                    // 0.
                    gVB.headQuadCount = 0;
                    gVB.headQuadIndex = -1;
                    gVB.bodyQuadCount = 0;
                    gVB.bodyQuadIndex = -1;
                }
                lock (syncLock)
                {
                    foreach (var v in entities)
                    {                        
                        pEntity = v.Value;
                        // Disposed entities are skipped rather than treated as a reason to
                        // restart, so a pass can finish while they are still in the dictionary.
                        if (pEntity == null || pEntity.isDisposed)
                            continue;
                        pEntity.UpdateVertices(pElapseTimeMs);
                        if (pEntity.isDisposed)
                        {
                            bContinue = true;
                            break;
                        }
                        if (pEntity.components.items.Count > 0)
                        {
                            foreach (KeyValuePair<uint, FENREVIA.Components.Core.Component> v2 in pEntity.components.items)
                            {
                                v2.Value.OnPreRender(pElapseTimeMs, null);
                                if (pEntity.isDisposed)
                                {
                                    bContinue = true;
                                    break;
                                }
                            }
                            if (pEntity.isDisposed)
                            {
                                bContinue = true;
                                break;
                            }
                        }
                        // Group-mode trails append their quads to the shared arrays in enumeration
                        // order, so all trails sharing a texture pair sit one after another in a
                        // single array that is drawn with one call.
                        if (pEntity.groupMode)
                        {
                            if (pEntity.visible && pEntity.positionCount > 0)
                            {
                                foreach (GroupTrailVB gVB in groups)
                                {
                                    if (gVB.headTextureUID == pEntity.headTextureUID && gVB.bodyTextureUID == pEntity.bodyTextureUID)
                                    {
                                        BuildGroupVertices(pEntity, gVB, ref vertsPos);
                                        break;
                                    }
                                }                                
                            }
                        }
                        // Cleared for every entity reached in the pass, including hidden ones and
                        // those that are not in group mode.
                        v.Value.isChanged = false;
                    }
                }
            }            
        }

        /// <summary>
        /// Appends one trail's ribbon to a group: step quads for the body, then optionally
        /// maxHeadCount head quads that copy the last body quads. step is maxTrailsCount - 1 when
        /// the trail is full, otherwise positionCount - 1; for example 4 positions give 3 quads.
        /// Each quad is the triangles TL, ML, TR and ML, TR, MR, where "T" lies on positions[i + 1]
        /// and "M" on positions[i].
        /// </summary>
        internal static void BuildGroupVertices(TrailEntity pTEntity, GroupTrailVB pGVB, ref Verts6Pos pVP)
        {
            Vector3 vt1 = Vector3.Zero, vt3 = Vector3.Zero;
            Vector3 normal = pTEntity.normal;
            float width = pTEntity.startWidth;
            float ratio = 0;
            float texV = 0;
            float pretexV = 0;
            float sizeratio = 0;
            int step = (pTEntity.isFull ? (pTEntity.maxTrailsCount - 1) : pTEntity.positionCount - 1);
            int step2 = step / 2;
            // Width is lerped only during the first step2 quads, with texV counting them. With
            // step 6 and step2 3, quads 0, 1 and 2 use ratios 0, 1/3 and 2/3, and quads 3 to 5
            // keep the 2/3 width.
            bool constSize = pTEntity.endWidth == pTEntity.startWidth;
            for (int i = 0; i < step; i++)
            {
                // Counters advance before the null check below, so the group's counts still
                // include quads when there is no array to write them into.
                pGVB.bodyQuadIndex += 1;
                pGVB.bodyQuadCount += 1;
                pVP.SetPos(pGVB.bodyQuadIndex);
                if (!constSize && i < step2)
                {
                    sizeratio = (float)texV / step2;
                    width = FENREVIA.Helper.Math.Lerp(ref pTEntity.startWidth, ref pTEntity.endWidth, ref sizeratio);
                    texV += 1;
                }
                // V runs over 0..1 along the trail. With step 5, ratio is 0, 0.25, 0.5, 0.75 and
                // 1. For solo-texture heads the quads after the head are scaled by step -
                // maxHeadCount - 1 instead.
                if (pTEntity.maxHeadCount > 0 && i >= pTEntity.maxHeadCount && pTEntity.soloTextureHeader)
                {
                    ratio = (float)i / ((step - pTEntity.maxHeadCount) - 1);
                }
                else
                {
                    ratio = (float)i / (step - 1);
                }
                if (pGVB.bodyVertices == null)
                    continue;
                // Top vertices (TL, TR) take 1 - ratio, and bottom ones take 1 - pretexV from the
                // previous quad, so neighbouring quads share the same V along their common edge.
                pGVB.bodyVertices[pVP.V1].TextureUV.Y = 1 - ratio; //TL
                pGVB.bodyVertices[pVP.V2].TextureUV.Y = 1 - pretexV; //ML
                pGVB.bodyVertices[pVP.V3].TextureUV.Y = 1 - ratio; //TR
                pGVB.bodyVertices[pVP.V4].TextureUV.Y = 1 - pretexV;//ML
                pGVB.bodyVertices[pVP.V5].TextureUV.Y = 1 - ratio; //TR
                pGVB.bodyVertices[pVP.V6].TextureUV.Y = 1 - pretexV;//MR
                pretexV = ratio;
                // When the trail faces the camera, the normal is recomputed per quad as the unit
                // vector from the camera to that sample, so the ribbon widens across the view
                // direction.
                if (pTEntity.faceCamera)
                {
                    normal = pTEntity.positions[i].Pos - ZGLOBAL._Camera.Position();
                    normal.Normalize();
                }
                // Only the first quad computes all of its edge vertices. Later quads reuse the
                // previous TL (vt3) as ML and the previous TR (vt1) as MR, so adjacent quads meet
                // exactly even when width or normal change between them.
                if (i == 0)
                {
                    SetLeftVertex(ref pGVB.bodyVertices[pVP.V1].Position, ref normal, width, pTEntity.positions[i + 1]);//TL                    
                    SetLeftVertex(ref pGVB.bodyVertices[pVP.V2].Position, ref normal, width, pTEntity.positions[i]);//ML                    
                    SetRightVertex(ref pGVB.bodyVertices[pVP.V3].Position, ref normal, width, pTEntity.positions[i + 1]);//TR                                        
                }
                else
                {
                    SetLeftVertex(ref pGVB.bodyVertices[pVP.V1].Position, ref normal, width, pTEntity.positions[i + 1]);//TL                    
                    CopyVector(ref pGVB.bodyVertices[pVP.V2].Position, ref vt3);//ML                                        
                    SetRightVertex(ref pGVB.bodyVertices[pVP.V3].Position, ref normal, width, pTEntity.positions[i + 1]);//TR                                        
                }
                if (i == 0)
                {
                    SetLeftVertex(ref pGVB.bodyVertices[pVP.V4].Position, ref normal, width, pTEntity.positions[i]);//ML                    
                    SetRightVertex(ref pGVB.bodyVertices[pVP.V5].Position, ref normal, width, pTEntity.positions[i + 1]);//TR
                    SetRightVertex(ref pGVB.bodyVertices[pVP.V6].Position, ref normal, width, pTEntity.positions[i]);//MR
                }
                else
                {
                    CopyVector(ref pGVB.bodyVertices[pVP.V4].Position, ref vt3);//ML
                    SetRightVertex(ref pGVB.bodyVertices[pVP.V5].Position, ref normal, width, pTEntity.positions[i + 1]);//TR
                    CopyVector(ref pGVB.bodyVertices[pVP.V6].Position, ref vt1);//MR
                }                
                // Saves this quad's top edge so the next quad can use it as its bottom edge.
                CopyVector(ref vt1, ref pGVB.bodyVertices[pVP.V3].Position);
                CopyVector(ref vt3, ref pGVB.bodyVertices[pVP.V1].Position);
            }
            int tempIndex = 0;
            // The head is built only when the trail has more than maxHeadCount + 1 body quads,
            // head texturing is enabled and the group has a head texture.
            if (pTEntity.maxHeadCount > 0 && pTEntity.enableTextureHead && pGVB.headTexture != null && step - 1 > pTEntity.maxHeadCount)
            {
                // Starts from the quad just written, which is the last quad of this trail, and
                // walks backward one body quad per head quad.
                tempIndex = pGVB.bodyQuadIndex;
                pretexV = 0;
                for (int i = 0; i < pTEntity.maxHeadCount; i++)
                {
                    pGVB.headQuadIndex += 1;
                    pGVB.headQuadCount += 1;
                    pVP.SetPos(pGVB.headQuadIndex);
                    // Head V grows in steps of 1 / maxHeadCount. With 4 head quads the ranges are
                    // 0-0.25, 0.25-0.5, 0.5-0.75 and 0.75-1, and U is 1 on the left and 0 on the
                    // right, matching InitTextureU.
                    ratio = (float)(i + 1) / pTEntity.maxHeadCount;
                    pGVB.headVertices[pVP.V1].Position = pGVB.bodyVertices[tempIndex * 6].Position;//TL
                    pGVB.headVertices[pVP.V2].Position = pGVB.bodyVertices[tempIndex * 6 + 1].Position;//ML
                    pGVB.headVertices[pVP.V3].Position = pGVB.bodyVertices[tempIndex * 6 + 2].Position;//TR
                    pGVB.headVertices[pVP.V1].TextureUV.X = 1;
                    pGVB.headVertices[pVP.V1].TextureUV.Y = pretexV;
                    pGVB.headVertices[pVP.V2].TextureUV.X = 1;
                    pGVB.headVertices[pVP.V2].TextureUV.Y = ratio;
                    pGVB.headVertices[pVP.V3].TextureUV.X = 0;
                    pGVB.headVertices[pVP.V3].TextureUV.Y = pretexV;
                    pGVB.headVertices[pVP.V4].Position = pGVB.bodyVertices[tempIndex * 6 + 3].Position;//ML
                    pGVB.headVertices[pVP.V5].Position = pGVB.bodyVertices[tempIndex * 6 + 4].Position;//TR
                    pGVB.headVertices[pVP.V6].Position = pGVB.bodyVertices[tempIndex * 6 + 5].Position;//MR
                    pGVB.headVertices[pVP.V4].TextureUV.X = 1;
                    pGVB.headVertices[pVP.V4].TextureUV.Y = ratio;
                    pGVB.headVertices[pVP.V5].TextureUV.X = 0;
                    pGVB.headVertices[pVP.V5].TextureUV.Y = pretexV;
                    pGVB.headVertices[pVP.V6].TextureUV.X = 0;
                    pGVB.headVertices[pVP.V6].TextureUV.Y = ratio;
                    pretexV = ratio;
                    tempIndex -= 1;
                }
            }
        }

        /// <summary>
        /// Offsets the sample sideways by width times the cross product of the normal and the unit
        /// travel direction (Dir / Dis). The ribbon spans 2 × width only when those two vectors are
        /// perpendicular unit vectors.
        /// </summary>
        private static void SetLeftVertex(ref Vector3 target, ref Vector3 normal, float width, TrailPos trailPos)
        {
            leftDir = trailPos.Dir / trailPos.Dis;            
            leftOffset = Vector3.Zero;
            Vector3.Cross(ref normal, ref leftDir, out leftOffset);
            leftOffset = trailPos.Pos + (leftOffset * width);
            target.X = leftOffset.X;
            target.Y = leftOffset.Y;
            target.Z = leftOffset.Z;
        }

        /// <summary>
        /// Mirror of SetLeftVertex: it subtracts the same sideways offset, so left and right
        /// vertices sit on opposite sides of the sample.
        /// </summary>
        private static void SetRightVertex(ref Vector3 target, ref Vector3 normal, float width, TrailPos trailPos)
        {
            rightDir = trailPos.Dir / trailPos.Dis;            
            rightOffset = Vector3.Zero;
            Vector3.Cross(ref normal, ref rightDir, out rightOffset);
            rightOffset = trailPos.Pos - (rightOffset * width);
            target.X = rightOffset.X;
            target.Y = rightOffset.Y;
            target.Z = rightOffset.Z;
        }

        /// <summary>
        /// Copies components into the referenced vertex position in place, so array elements can be
        /// updated through ref.
        /// </summary>
        private static void CopyVector(ref Vector3 target, ref Vector3 source)
        {
            target.X = source.X;
            target.Y = source.Y;
            target.Z = source.Z;
        }

        /// <summary>
        /// Always records the new quad capacity, but reallocates only as follows: reuse = false
        /// always; growing when the array is missing or shorter than capacity * 6; shrinking only
        /// when the array is longer than headVertexInitialCapacity. A new array loses all previous
        /// vertices and gets fresh U values.
        /// </summary>
        internal static void ResizeHeadVertices(GroupTrailVB group, int quadCount, bool reuse, bool shrink)
        {
            group.headQuadCapacity = quadCount;
            if(reuse)
            {
                if(shrink)
                {
                    // Arrays at or below the initial threshold are kept as they are when
                    // shrinking, even if they are larger than the new capacity needs.
                    if(group.headVertices != null && group.headVertices.Length > headVertexInitialCapacity)
                    {
                        group.headVertices = null;
                        group.headVertices = new VertexPT[group.headQuadCapacity * 6];
                        InitTextureU(group.headVertices, quadCount);
                    }
                }
                else
                {
                    if(group.headVertices == null || group.headVertices.Length < (group.headQuadCapacity * 6))
                    {
                        group.headVertices = null;
                        group.headVertices = new VertexPT[group.headQuadCapacity * 6];
                        InitTextureU(group.headVertices, quadCount);
                    }
                }
            }
            else
            {
                group.headVertices = null;
                group.headVertices = new VertexPT[group.headQuadCapacity * 6];
                InitTextureU(group.headVertices, quadCount);
            }            
        }

        /// <summary>
        /// Same policy as ResizeHeadVertices, applied to body vertices with
        /// bodyVertexInitialCapacity as the shrink threshold. With a threshold of 600, a
        /// 1080-vertex array shrunk to 10 quads becomes 60 vertices, while a 600-vertex array is
        /// kept.
        /// </summary>
        internal static void ResizeBodyVertices(GroupTrailVB group, int quadCount, bool reuse, bool shrink)
        {
            group.bodyQuadCapacity = quadCount;
            if (reuse)
            {
                if (shrink)
                {
                    if (group.bodyVertices != null && group.bodyVertices.Length > bodyVertexInitialCapacity)
                    {
                        group.bodyVertices = null;
                        group.bodyVertices = new VertexPT[group.bodyQuadCapacity * 6];
                        InitTextureU(group.bodyVertices, quadCount);
                    }
                }
                else
                {
                    if (group.bodyVertices == null || group.bodyVertices.Length < (group.bodyQuadCapacity * 6))
                    {
                        group.bodyVertices = null;
                        group.bodyVertices = new VertexPT[group.bodyQuadCapacity * 6];
                        InitTextureU(group.bodyVertices, quadCount);
                    }
                }
            }
            else
            {
                group.bodyVertices = null;
                group.bodyVertices = new VertexPT[group.bodyQuadCapacity * 6];
                InitTextureU(group.bodyVertices, quadCount);
            }
        }

        /// <summary>
        /// Sets only U for each quad: 1 for TL and the two ML slots, 0 for both TR slots and MR. V
        /// is written every frame by BuildGroupVertices, so U only has to be set when an array is
        /// created.
        /// </summary>
        internal static void InitTextureU(VertexPT[] vertices, int quadCount)
        {
            for (int i = 0; i < quadCount; i++)
            {
                vertices[i * 6].TextureUV.X = 1;
                vertices[i * 6 + 1].TextureUV.X = 1;
                vertices[i * 6 + 2].TextureUV.X = 0;
                vertices[i * 6 + 3].TextureUV.X = 1;
                vertices[i * 6 + 4].TextureUV.X = 0;
                vertices[i * 6 + 5].TextureUV.X = 0;
            }
        }        

        /// <summary>
        /// Draws everything as user-memory triangle lists. Each quad is 2 triangles, so 10 quads
        /// draw 20 primitives from 60 vertices. Groups are drawn first, then non-group trails from
        /// their own groupVB; in both cases the head is drawn after the body.
        /// </summary>
        internal void Render(GraphicsDevice pGD, BasicEffect pBFX)
        {
            pGD.DepthStencilState = ZGLOBAL._D3DManager.trailDepthStencilState;
            pGD.RasterizerState = ZGLOBAL._D3DManager.trailRasterizerState;
            pGD.SamplerStates[0] = ZGLOBAL._D3DManager.trailSamplerState;
            pGD.BlendState = ZGLOBAL._D3DManager.trailBlendState;
            // DrawUserPrimitives reads vertices from arrays, so no vertex buffer stays bound.
            pGD.SetVertexBuffer(null);
            pBFX.World = Matrix.Identity;            
            pBFX.View = ZGLOBAL._Camera.WorldViewProjMatrix.View;
            pBFX.Projection = ZGLOBAL._Camera.WorldViewProjMatrix.Projection;
            pBFX.TextureEnabled = true;
            pBFX.FogEnabled = false;
            pBFX.LightingEnabled = false;
            pBFX.PreferPerPixelLighting = false;
            pBFX.EmissiveColor = Color.White.ToVector3();
            pBFX.DiffuseColor = Color.Black.ToVector3();
            pBFX.DirectionalLight0.Enabled = false;
            pBFX.DirectionalLight1.Enabled = false;
            pBFX.DirectionalLight2.Enabled = false;
            pBFX.AmbientLightColor = Color.White.ToVector3();
            // Wireframe mode swaps the rasterizer state and draws body quads white and head quads
            // blue instead of their textures; the Android platform always draws solid.
            bool bWireframed = Wireframed;
            if (ZGLOBAL._DeviceSetting.platform == DevicePlatform.Android & bWireframed)
                bWireframed = false;
            if (bWireframed)
                pGD.RasterizerState = ZGLOBAL._D3DManager.wireframeRasterizerState;
            int quadCount1 = 0;
            int quadCount2 = 0;
            bool bCanDrawFace02 = false;
            foreach (var v in groups)
            {
                // Groups holding fewer than 2 body quads this frame are skipped.
                if (v.bodyQuadCount < 2)
                    continue;
                if (v.bodyVertices == null)
                    continue;
                quadCount1 = v.bodyQuadCount * 2;
                quadCount2 = v.headQuadCount * 2;
                // A head is drawn only for groups with a head texture and at least one head quad
                // built by PreRender.
                bCanDrawFace02 = v.headTextureUID != 0 && v.headTexture != null && quadCount2 > 0;
                if (!bWireframed)
                {
                    pGD.Textures[0] = pBFX.Texture = v.bodyTexture;
                    pBFX.CurrentTechnique.Passes[0].Apply();
                    pGD.DrawUserPrimitives(PrimitiveType.TriangleList, v.bodyVertices, 0, quadCount1, VertexPT.VertexDeclaration);
                    if (bCanDrawFace02)
                    {
                        pGD.Textures[0] = pBFX.Texture = v.headTexture;
                        pBFX.CurrentTechnique.Passes[0].Apply();
                        pGD.DrawUserPrimitives(PrimitiveType.TriangleList, v.headVertices, 0, quadCount2, VertexPT.VertexDeclaration);
                    }
                }
                else
                {
                    pGD.Textures[0] = pBFX.Texture = ZGLOBAL._DefaultTextureWhite;
                    pBFX.CurrentTechnique.Passes[0].Apply();
                    pGD.DrawUserPrimitives(PrimitiveType.TriangleList, v.bodyVertices, 0, quadCount1, VertexPT.VertexDeclaration);
                    if (bCanDrawFace02)
                    {
                        pGD.Textures[0] = pBFX.Texture = ZGLOBAL._DefaultTextureBlue;
                        pBFX.CurrentTechnique.Passes[0].Apply();
                        pGD.DrawUserPrimitives(PrimitiveType.TriangleList, v.headVertices, 0, quadCount2, VertexPT.VertexDeclaration);
                    }
                }
            }
            TrailEntity pEntity = null;
            Texture2D face01Texture = null;
            Texture2D face02Texture = null;
            lock (syncLock)
            {
                foreach (var v in entities)
                {
                    pEntity = v.Value;
                    pBFX.Alpha = pEntity.opacity;
                    // Skips group-mode trails, which were already drawn through their groups, as
                    // well as hidden, uninitialized or disposed ones and those with fewer than 2
                    // body quads.
                    if (pEntity == null || pEntity.isDisposed || !pEntity.visible || !pEntity.isInitialized || pEntity.groupMode || pEntity.groupVB.bodyQuadCount < 2)
                        continue;
                    // During a render-target pass only trails flagged for render targets are
                    // drawn.
                    if (ZGLOBAL._D3DManager.isRenderTargetPass)
                    {
                        if (!pEntity.visibilityOnRenderTarget)
                            continue;
                    }
                    quadCount1 = pEntity.groupVB.bodyQuadCount * 2;
                    quadCount2 = pEntity.groupVB.headQuadCount * 2;
                    bCanDrawFace02 = pEntity.groupVB.headTextureUID != 0 && pEntity.groupVB.headTexture != null && quadCount2 > 0;
                    if (bCanDrawFace02)
                    {
                        if (pEntity.headTextureContent != null)
                        {
                            // Animated content picks the texture for the current animation frame
                            // and uses the last texture when the frame is past the end;
                            // non-animated content uses its first texture, and missing content
                            // falls back to the default gray texture.
                            if (pEntity.headTextureContent._isAnimated)
                            {
                                if (pEntity.headAnimation.Frame < pEntity.headTextureContent.textureTypeCon.Length)
                                    face02Texture = (Texture2D)pEntity.headTextureContent.textureTypeCon[pEntity.headAnimation.Frame];
                                else
                                    face02Texture = (Texture2D)pEntity.headTextureContent.textureTypeCon[pEntity.headTextureContent.textureTypeCon.Length - 1];
                            }
                            else
                                face02Texture = (Texture2D)pEntity.headTextureContent.textureTypeCon[0];
                        }
                        else
                        {
                            face02Texture = ZGLOBAL._DefaultTextureGray;
                        }
                    }
                    if (pEntity.bodyTextureContent != null)
                    {
                        if (pEntity.bodyTextureContent._isAnimated)
                        {
                            if (pEntity.bodyAnimation.Frame < pEntity.bodyTextureContent.textureTypeCon.Length)
                                face01Texture = (Texture2D)pEntity.bodyTextureContent.textureTypeCon[pEntity.bodyAnimation.Frame];
                            else
                                face01Texture = (Texture2D)pEntity.bodyTextureContent.textureTypeCon[pEntity.bodyTextureContent.textureTypeCon.Length - 1];
                        }
                        else
                            face01Texture = (Texture2D)pEntity.bodyTextureContent.textureTypeCon[0];
                    }
                    else
                    {
                        face01Texture = ZGLOBAL._DefaultTextureGray;
                    }                    
                    // Each draw sets the texture on both the device and the effect and reapplies
                    // pass 0 so the change takes effect.
                    if (!bWireframed)
                    {
                        pGD.Textures[0] = pBFX.Texture = face01Texture;
                        pBFX.CurrentTechnique.Passes[0].Apply();
                        pGD.DrawUserPrimitives(PrimitiveType.TriangleList, pEntity.groupVB.bodyVertices, 0, quadCount1, VertexPT.VertexDeclaration);
                        if (bCanDrawFace02)
                        {
                            pGD.Textures[0] = pBFX.Texture = face02Texture;
                            pBFX.CurrentTechnique.Passes[0].Apply();
                            pGD.DrawUserPrimitives(PrimitiveType.TriangleList, pEntity.groupVB.headVertices, 0, quadCount2, VertexPT.VertexDeclaration);
                        }
                    }
                    else
                    {
                        pGD.Textures[0] = pBFX.Texture = ZGLOBAL._DefaultTextureWhite;
                        pBFX.CurrentTechnique.Passes[0].Apply();
                        pGD.DrawUserPrimitives(PrimitiveType.TriangleList, pEntity.groupVB.bodyVertices, 0, quadCount1, VertexPT.VertexDeclaration);
                        if (bCanDrawFace02)
                        {
                            pGD.Textures[0] = pBFX.Texture = ZGLOBAL._DefaultTextureBlue;
                            pBFX.CurrentTechnique.Passes[0].Apply();
                            pGD.DrawUserPrimitives(PrimitiveType.TriangleList, pEntity.groupVB.headVertices, 0, quadCount2, VertexPT.VertexDeclaration);
                        }
                    }
                }
            }
        }

    }
}
