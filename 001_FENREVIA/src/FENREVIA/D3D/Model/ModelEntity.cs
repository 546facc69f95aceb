/*
 * Holds one loaded 3D model instance: its mesh content, its mesh groups with their materials, its
 * animation state and its component manager, and keeps the world matrix, bounds and
 * transparent-sort keys up to date. The ZU000000181, ZU000000182 and ZU000000183 overrides each
 * raise one transform flag and call UpdateTransform. UpdateTransform rebuilds the flagged
 * matrices, composes the world matrix (through the parent chain when the entity is a child),
 * refreshes bounds, passes changes on to children and then clears the flags. UpdateFrame advances
 * animation, uploads changed vertices, forwards animated texture frames and recomputes
 * camera-distance sort keys. ReleaseResources tears everything down once and marks the entity
 * destroyed, leaving meshGroups null.
 */
using System;
using FENREVIA.D3D.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.D3D.Entity;
using FENREVIA.Content.Mesh;
using FENREVIA.Content.Texture;
using FENREVIA.Helper;
using FENREVIA.D3D.Line;
using FENREVIA.Components.Core;

namespace FENREVIA.D3D.Model
{
    /// <summary>
    /// Contain the 3D model and it's properties & data.
    /// Create using Entity Manager class or it's parent's AddChildEntity method. Do not use "new" to create instance
    /// </summary>
    public class ModelEntity : Base3DEntity
    {
        #region Constructor
        /// <summary>
        /// The base class is constructed before this body runs, so ZU000000227 is already
        /// dereferenceable here. The entity starts as not destroyed and without animation, and
        /// meshGroups and meshContent stay null until they are assigned from outside this class.
        /// </summary>
        internal ModelEntity()
        {
            ZU000000222 = EntityType.Model;
            componentMngr = new ModelBaseComponentMngr(this);
        
            animation = new ModelAnimation();
    
            ZU000000106 = false;
            hasAnimation = false;

            // Points ZU000000227 back at this entity. The parent/child calls in ReleaseResources
            // and UpdateTransform all go through ZU000000227.
            ZU000000227.owner = this;
        }
        #endregion

        #region Internal Variables
        internal MeshContent meshContent;
        internal bool hasAnimation;

        internal ModelAnimation animation;
        /// <summary>
        /// Every loop in this class indexes this array directly, so it must be assigned before any
        /// setter, UpdateTransform or UpdateFrame runs.
        /// </summary>
        internal ModelMeshGroup[] meshGroups;
        internal ModelBaseComponentMngr componentMngr;

        /// <summary>
        /// Starts true so that the first UpdateTransform copies the frame bounds even when no
        /// animation frame has advanced yet.
        /// </summary>
        internal bool boundsDirty = true;
        // the same members under the numbered names (ModelMngr, D3DManager)
        internal ref MeshContent ZU000000414 => ref meshContent;
        internal ref ModelMeshGroup[] ZU000000502 => ref meshGroups;
        internal ref bool ZU000000116 => ref hasAnimation;
        internal ref ModelBaseComponentMngr ZU000000223 => ref componentMngr;
        /// <summary>
        /// Thin wrapper, so callers holding only Release trigger the same single-shot teardown.
        /// </summary>
        internal void Release() { ReleaseResources(); }
        #endregion


        #region Privates
        /// <summary>
        /// Scratch storage for the distance sort in UpdateFrame. They are fields so they can be
        /// passed by ref to Vector3.Transform and Line3D.CreateDistance without temporaries.
        /// </summary>
        internal Vector3 _PRED_MinWorldPos = Vector3.Zero;
        internal Vector3 _PRED_MaxWorldPos = Vector3.Zero;
        internal float _PRED_MinDist2Cam = 0;
        internal float _PRED_MaxDist2Cam = 0;
        #endregion

        #region Methods
        /// <summary>
        /// Tear-down order matters. The entity detaches from its parent and drops its children
        /// while ZU000000227 is still set, and only then clears that reference. The component
        /// manager is cleared before it is released. Each mesh group releases its own resources
        /// before the array is dropped.
        /// </summary>
        internal void ReleaseResources()
        {
            #region Protection 
            // ZU000000106 is set at the very end, so a second call returns here instead of
            // dereferencing the already-nulled fields.
            if (ZU000000106) return;
            #endregion
    
            meshContent = null;

            if (ZU000000227.isChild)
                ZU000000227.RemoveMeFromParent();

            if (ZU000000227.isParent)
                ZU000000227.ClearChildren();
            ZU000000227 = null;

            componentMngr.Clear();
            componentMngr.Release();
            componentMngr = null;

            // animation does not need to be destroyed

            for (int i = 0; i < meshGroups.Length; i++)
            {
                meshGroups[i].Release();
                meshGroups[i] = null;
            }
            meshGroups = null;
    
            // From here on IsDestroyed reports true, and UpdateFrame uses the same flag to stop
            // mid-loop.
            ZU000000106 = true;
        }

        /// <summary>
        /// Destroy this entity and release resources
        /// </summary>
        public override void Destroy()
        {
            #region Protection 
            if (ZU000000106) return;
            #endregion

            ZGLOBAL._ModelEntMngr.Remove(ZU000000020);
        }

        public bool IsDestroyed 
        {
            get
            {
                // Becomes true only after ReleaseResources has completed.
                return ZU000000106;
            }
        }


        /// <summary>
        /// Set the same texture to all groups.. N texture slot can use on per material setting
        /// Also use to set per pixel lighting on/off for all group
        /// </summary>
        public void SetMaterialSettingToAllGroup(TextureContent textureContent, bool usePerPixelLighting)
        {
            for (int i = 0; i < meshGroups.Length; i++)
            {
                for (int k = 0; k < meshGroups[i].materials.Length; k++)
                {
                    meshGroups[i].materials[k].textureContent0 = textureContent;
                    meshGroups[i].materials[k].usePerPixelLighting = usePerPixelLighting;
                }
            }
        }

        /// <summary>
        /// Set the same render state to all groups
        /// </summary>
        public void SetMaterialSettingToAllGroup(RenderState renderState)
        {
            for (int i = 0; i < meshGroups.Length; i++)
            {
                for (int k = 0; k < meshGroups[i].materials.Length; k++)
                {
                    meshGroups[i].materials[k].renderState = renderState;
                }
            }
        }

        /// <summary>
        /// Determine this model to show on Render targets or not
        /// </summary>
        public void SetMaterialSettingToAllGroupVisibiliytyOnRenderTarget(bool isVisibleOnRenderTarget)
        {
            for (int i = 0; i < meshGroups.Length; i++)
                meshGroups[i].visibilityOnRenderTarget = isVisibleOnRenderTarget;
        }

        /// <summary>
        /// Determine this model should cast shadow or not
        /// </summary>
        public void SetMaterialSettingToAllGroupCastShadow(bool isCastShadow)
        {
            for (int i = 0; i < meshGroups.Length; i++)
                meshGroups[i].castShadow = isCastShadow;
        }

        /// <summary>
        /// Determine this model should receive shadow or not
        /// </summary>
        public void SetMaterialSettingToAllGroupReceiveShadow(bool isReceivedShadow)
        {
            for (int i = 0; i < meshGroups.Length; i++)
                meshGroups[i].receiveShadow = isReceivedShadow;
        }

        /// <summary>
        /// Set lighting of all groups.
        /// Per pixel lighting is not include in setting, for user to configure material individually
        /// </summary>
        public void SetMaterialSettingToAllGroup(bool affectedByAmbientLight, bool affectedByDirLight1, bool affectedByDirLight2, bool affectedByDirLight3)
        {
            for (int i = 0; i < meshGroups.Length; i++)
            {
                for (int k = 0; k < meshGroups[i].materials.Length; k++)
                {
                    meshGroups[i].materials[k].affectedByAmbientLighting = affectedByAmbientLight;
                    meshGroups[i].materials[k].affectedByDirectionalLight1 = affectedByDirLight1;
                    meshGroups[i].materials[k].affectedByDirectionalLight2 = affectedByDirLight2;
                    meshGroups[i].materials[k].affectedByDirectionalLight3 = affectedByDirLight3;
                }
            }
        }

        /// <summary>
        /// Set lighting of all groups
        /// </summary>
        public void SetMaterialSettingToAllGroup(bool usePerPixelLighting)
        {
            for (int i = 0; i < meshGroups.Length; i++)
            {
                for (int k = 0; k < meshGroups[i].materials.Length; k++)
                {
                    meshGroups[i].materials[k].usePerPixelLighting = usePerPixelLighting;
                }
            }
        }

        
        /// <summary>
        /// Get mesh group at number ( 0,1,2, ... ) for modification individually
        /// </summary>
        /// <returns>null if index is wrong</returns>
        public ModelMeshGroup GetMeshGroup(int index)
        {
            if (index < 0 || index >= meshGroups.Length) return null;
            return meshGroups[index];
        }


        #endregion

        #region Getters Setters

        /// <summary>
        /// Get number of group in this model file
        /// </summary>
        public int GroupCount
        { 
            get
            {          
                return meshGroups.Length;
            }
        }

        /// <summary>
        /// Get component manager
        /// </summary>
        public ModelBaseComponentMngr ComponentMngr
        {
            get
            {
                return componentMngr;
            }
        }

        /// <summary>
        /// User ID
        /// </summary>
        public UInt32 UID 
        {
            get
            {
                return ZU000000020;
            }
        }

        /// <summary>
        /// User defined name
        /// </summary>
        public string name
        {
            get
            {
                return ZU000000065;
            }
            set
            {
                // An unchanged name skips the manager lookup. Otherwise the manager may return a
                // different string than value (excluding this entity's own UID from the clash
                // check), so the stored name is not necessarily what was assigned.
                if (ZU000000065 == value) return;
                ZU000000065 = ZGLOBAL._ModelEntMngr.GetUniqueName(value, ZU000000020); 
            }
        }

        /// <summary>
        /// Work with animation on this model (ADVANCED)
        /// </summary>
        public ModelAnimation Animation
        {
            get
            {
                return animation;
            }
        }

        #endregion

        #region Mat Intruder
        /// <summary>
        /// Translation changed. This overrides the base hook and recomputes immediately, so a
        /// caller setting position on a ModelEntity triggers a full UpdateTransform.
        /// </summary>
        internal override void ZU000000181()
        {
            ZU000000230 = true;
            UpdateTransform();
        }
        /// <summary>
        /// Scale changed. This raises ZU000000231 and recomputes right away.
        /// </summary>
        internal override void ZU000000182()
        {
            ZU000000231 = true;
            UpdateTransform();
        }
        /// <summary>
        /// Rotation changed. This raises ZU000000232 and recomputes right away.
        /// </summary>
        internal override void ZU000000183()
        {
            ZU000000232 = true;
            UpdateTransform();
        }

        /// <summary>
        /// Only the matrices whose flags are raised are rebuilt. Bounds and per-group transformed
        /// bounds are refreshed on every call, and all three flags plus boundsDirty are cleared at
        /// the end. Because a ModelEntity child's hooks each call UpdateTransform, one parent
        /// update can run a child's UpdateTransform up to three times, once per raised flag.
        /// </summary>
        internal void UpdateTransform()
        {
            // Entities without animation always read bounds and frames at index 0.
            int frame = hasAnimation ? animation.ZU000000403 : 0;

            //Generate Matrix of model world trans
            if (ZU000000230 && !ZU000000227.IsChild)
            {
                // A child does not build its translation from ZU000000035 here. Its position is
                // derived from the world matrix further down, and its translation matrix is
                // rebuilt there.
                Matrix.CreateTranslation(ref ZU000000035, out ZU000000233);
            }
            if (ZU000000231)
            {
                Matrix.CreateScale(ref ZU000000003, out ZU000000234);
            }
            if (ZU000000232)
            {
                // The angles in ZU000000176 are in degrees and are converted to radians. Y is used
                // as yaw, X as pitch and Z as roll. Example: (0, 90, 0) gives a yaw of pi/2.
                Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(ZU000000176.Y), MathHelper.ToRadians(ZU000000176.X), MathHelper.ToRadians(ZU000000176.Z), out ZU000000235);
            }
            
            //Update bound Every frame if in animation.. bound may differ when frame to frame
            if (boundsDirty )
            {
                // Copies the current frame's base min and max corners into ZU000000023 and
                // ZU000000024 component by component. For an animated model, frame 5 reads
                // baseMinMax[5].
                ZU000000023.X = meshContent.baseMinMax[frame].ZU000000005.X;
                ZU000000023.Y = meshContent.baseMinMax[frame].ZU000000005.Y;
                ZU000000023.Z = meshContent.baseMinMax[frame].ZU000000005.Z;

                ZU000000024.X = meshContent.baseMinMax[frame].ZU000000006.X;
                ZU000000024.Y = meshContent.baseMinMax[frame].ZU000000006.Y;
                ZU000000024.Z = meshContent.baseMinMax[frame].ZU000000006.Z;
            }

            //Update WorldTransform only if any of the transforms changed
            if ( ( ZU000000230 || ZU000000232 || ZU000000231 ) )
            {
                if (ZU000000227.isChild)
                {
                    if (ZU000000227.parent.ZU000000227.isChild)
                    {
                        #region If parent has parent
                        // Sums the offsets of this entity and of every ancestor up to and
                        // including the root, converting rotation offsets from degrees to radians
                        // as they are added. Example: own position offset (1,0,0), parent (2,0,0),
                        // root (0,0,0) gives posOffset (3,0,0).
                        Vector3 posOffset = ZU000000227.positionOffset;
                        Vector3 rotOffset = new Vector3(MathHelper.ToRadians(ZU000000227.rotationOffset.X), MathHelper.ToRadians(ZU000000227.rotationOffset.Y), MathHelper.ToRadians(ZU000000227.rotationOffset.Z));
                        
                        Base3DEntity pParent = ZU000000227.parent;
                        while (true)
                        {
                            // The != 0 tests only skip adding zero, so the sums are the same as
                            // unconditional additions.
                            if (pParent.ZU000000227.positionOffset.X != 0)
                                posOffset.X += pParent.ZU000000227.positionOffset.X;

                            if (pParent.ZU000000227.positionOffset.Y != 0)
                                posOffset.Y += pParent.ZU000000227.positionOffset.Y;

                            if (pParent.ZU000000227.positionOffset.Z != 0)
                                posOffset.Z += pParent.ZU000000227.positionOffset.Z;

                            if (pParent.ZU000000227.rotationOffset.X != 0)
                                rotOffset.X += MathHelper.ToRadians(pParent.ZU000000227.rotationOffset.X);

                            if (pParent.ZU000000227.rotationOffset.Y != 0)
                                rotOffset.Y += MathHelper.ToRadians(pParent.ZU000000227.rotationOffset.Y);

                            if (pParent.ZU000000227.rotationOffset.Z != 0)
                                rotOffset.Z += MathHelper.ToRadians(pParent.ZU000000227.rotationOffset.Z);

                            // On exit pParent is the topmost ancestor. Only the offsets of the
                            // intermediate ancestors are used, not their own matrices.
                            if (pParent.ZU000000227.isChild)
                            {
                                pParent = pParent.ZU000000227.parent;
                            }
                            else
                            {
                                break;
                            }
                        }

                        // XNA multiplies left to right, so this builds scale * offsetTranslation *
                        // offsetRotation * rootRotation * rootTranslation, using the root's
                        // rotation and translation matrices.
                        Matrix.CreateTranslation(ref posOffset, out MatVars._MatPosOffSetToParent);
                        Matrix.CreateFromYawPitchRoll(rotOffset.Y, rotOffset.X, rotOffset.Z, out MatVars._MatRotOffSetToParent);
                        Matrix.Multiply(ref MatVars._MatPosOffSetToParent, ref MatVars._MatRotOffSetToParent, out MatVars._MatPosRotOffSetWorld);
                        Matrix.Multiply(ref MatVars._MatPosRotOffSetWorld, ref pParent.ZU000000235, out MatVars._MatToWorld);
                        Matrix.Multiply(ref ZU000000234, ref MatVars._MatToWorld, out MatVars._MatToMul0);
                        Matrix.Multiply(ref MatVars._MatToMul0, ref pParent.ZU000000233, out MatVars._MatToMul1);
                        #endregion
                    }
                    else
                    {
                        #region If Parent dont have any parent
                        // Same composition as the deeper branch, but built from this entity's own
                        // offsets and the direct parent's rotation and translation matrices.
                        Matrix.CreateTranslation(ref ZU000000227.positionOffset, out MatVars._MatPosOffSetToParent);
                        Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(ZU000000227.rotationOffset.Y), MathHelper.ToRadians(ZU000000227.rotationOffset.X), MathHelper.ToRadians(ZU000000227.rotationOffset.Z), out MatVars._MatRotOffSetToParent);
                        Matrix.Multiply(ref MatVars._MatPosOffSetToParent, ref MatVars._MatRotOffSetToParent, out MatVars._MatPosRotOffSetWorld);
                        Matrix.Multiply(ref MatVars._MatPosRotOffSetWorld, ref ZU000000227.parent.ZU000000235, out MatVars._MatToWorld);
                        Matrix.Multiply(ref ZU000000234, ref MatVars._MatToWorld, out MatVars._MatToMul0);
                        Matrix.Multiply(ref MatVars._MatToMul0, ref ZU000000227.parent.ZU000000233, out MatVars._MatToMul1);
                        #endregion
                    }

                    //If have parent, replace position 
                    Matrix.Multiply(ref ZU000000235, ref MatVars._MatToMul1, out ZU000000012);

                    //set position column to center position
                    ZU000000035.X = ZU000000012.Translation.X;
                    ZU000000035.Y = ZU000000012.Translation.Y;
                    ZU000000035.Z = ZU000000012.Translation.Z;
                    Matrix.CreateTranslation(ref ZU000000035, out ZU000000233);

                    //post-process rotation matrix for next generation
                    Angle.GetRotationFromMatrixInRad(ref ZU000000012, out MatVars._RotVect);
                    Matrix.CreateFromYawPitchRoll(MatVars._RotVect.Y, MatVars._RotVect.X, MatVars._RotVect.Z, out ZU000000227.finalRotationMat);
                }
                else
                {
                    // A root entity combines scale, rotation and translation in a single helper
                    // call.
                    FENREVIA.Helper.Math.MatMul3(out ZU000000012, ref ZU000000234, ref ZU000000235, ref ZU000000233);
                }

                // Marks the world matrix as changed. UpdateFrame checks this to recompute
                // distance-based sort keys even when the camera did not move.
                ZU000000022 = true;
            }


            // Runs on every call, even when no flag is set, so that animated frame bounds stay in
            // step. Only groups with transformedBoundings.enable set pay this cost.
            for (int i = 0; i < meshGroups.Length; i++)
            {
                if (meshGroups[i].transformedBoundings.enable)
                {
                    meshGroups[i].transformedBoundings.TransformBounds(ref ZU000000012, ref meshGroups[i].meshGroup._frames[frame].ZU000000063.ZU000000005, ref meshGroups[i].meshGroup._frames[frame].ZU000000063.ZU000000006);
                }
            }

            //Updates of Child
            if (ZU000000227.isParent)
            {
                // Each child hook raises the child's own flag and recomputes the child. Marking
                // the child's ZU000000022 lets the child's next UpdateFrame refresh its distance
                // sort keys too.
                foreach (var item in ZU000000227.children)
                {
                    if (ZU000000231)
                    {
                        item.ZU000000182();
                        item.ZU000000022 = true;
                    }
                    if (ZU000000230)
                    {
                        item.ZU000000181();
                        item.ZU000000022 = true;
                    }
                    if (ZU000000232)
                    {
                        item.ZU000000183();
                        item.ZU000000022 = true;
                    }
                }
            }

          
            //Axis based sorting is refreshed only when the position changed
            if (ZU000000230 && ZGLOBAL._D3DManager.ZU000000238.enableTransparentSorting && ZGLOBAL._D3DManager.ZU000000238.SortType != TransparentSortType.DistanceToCamera )
            {
                foreach (var group in meshGroups)
                {
                    if (group == null || group.materials == null ) continue;
                    foreach (var item in group.materials )
                    {
                        // Only additive and alpha-blend materials get a key. Example: with a
                        // Z-axis sort and an entity at z = 4.5, every transparent material gets
                        // the key 4.5.
                        if (item.renderState == RenderState.TRANSPARENT_ADDITIVE || item.renderState == RenderState.TRANSPARENT_ALPHA_BLEND)
                        {
                            if (ZGLOBAL._D3DManager.ZU000000238.SortType == TransparentSortType.EntityZAxisAscending || ZGLOBAL._D3DManager.ZU000000238.SortType == TransparentSortType.EntityZAxisDescending)
                            {
                                item.ZU000000239 = ZU000000035.Z;   
                            }
                            else if (ZGLOBAL._D3DManager.ZU000000238.SortType == TransparentSortType.EntityYAxisAscending || ZGLOBAL._D3DManager.ZU000000238.SortType == TransparentSortType.EntityYAxisDescending)
                            {
                                item.ZU000000239 = ZU000000035.Y;
                            }
                            else if (ZGLOBAL._D3DManager.ZU000000238.SortType == TransparentSortType.EntityXAxisAscending || ZGLOBAL._D3DManager.ZU000000238.SortType == TransparentSortType.EntityXAxisDescending)
                            {
                                item.ZU000000239 = ZU000000035.X;   
                            }
                        }
                    }
                }
            }

            // Flags are cleared only after the children and sort keys have read them. Clearing
            // them earlier would stop translation, scale and rotation changes from reaching
            // children.
            boundsDirty = ZU000000230 = ZU000000231 = ZU000000232 = false;
        }
        #endregion

        #region Animatino Processing
        /// <summary>
        /// Called once per update with the elapsed time. The parameter is not read here, because
        /// frame timing goes through animation.AdvanceFrame.
        /// </summary>
        internal void UpdateFrame(float pElapseTimeMs)
        {
            #region Animation : support model animation   
            //Only if it has animation
            if (hasAnimation && animation.IsPlaying)
            {
                // AdvanceFrame returns true when the current frame changed. boundsDirty then makes
                // the next UpdateTransform recopy bounds for the new frame.
                if ( animation.AdvanceFrame() )
                {
                    //Animation has update the entity...
                    boundsDirty = true;

                    //Only if frames are in different content
                    if (!meshContent.isBakedAnimation )
                    {
                        // Non-baked animation rewrites the CPU vertex arrays for the new frame,
                        // and each group's vertex buffer is then re-uploaded from the array that
                        // matches its vertex type. A group whose type matches none of the five
                        // listed is not uploaded.
                        MeshContentLoader.UpdateAnimation(meshGroups, meshContent, animation.ZU000000403);

                        for (int i = 0; i < meshGroups.Length; i++)
                        {
                            if (meshGroups[i].lastVertices.ZU000000073 == VertexType.PNT)
                            {
                                meshGroups[i].lastVertices._vertexBuffer.SetData<VertexPNT>(meshGroups[i].lastVertices._verticesPNT);
                            }
                            else if (meshGroups[i].lastVertices.ZU000000073 == VertexType.PNTT)
                            {
                                meshGroups[i].lastVertices._vertexBuffer.SetData<VertexPNTT>(meshGroups[i].lastVertices._verticesPNTT);
                            }
                            else if (meshGroups[i].lastVertices.ZU000000073 == VertexType.PNTTB)
                            {
                                meshGroups[i].lastVertices._vertexBuffer.SetData<VertexPNTTB>(meshGroups[i].lastVertices._verticesPNTTB);
                            }
                            else if (meshGroups[i].lastVertices.ZU000000073 == VertexType.PNTTWI)
                            {
                                meshGroups[i].lastVertices._vertexBuffer.SetData<VertexPNTTWI>(meshGroups[i].lastVertices._verticesPNTTWI);
                            }
                            else if (meshGroups[i].lastVertices.ZU000000073 == VertexType.PNTTBWI)
                            {
                                meshGroups[i].lastVertices._vertexBuffer.SetData<VertexPNTTBWI>(meshGroups[i].lastVertices._verticesPNTTBWI);
                            }
                        }
                    }
                }
            }
            #endregion

            //Animation texture
            {
                for (int i = 0; i < meshGroups.Length; i++)
                {
                    ModelMeshGroup group = meshGroups[i];
                    if (group == null || group.materials == null) continue;

                    for (int k = 0; k < group.materials.Length; k++)
                    {
                        if (group.materials[k].textureContent0 != null)
                        {
                            // A texture in either slot only forwards a UV frame when the texture
                            // is animated and the material's frame state reports ZU000000242 as
                            // true.
                            if (group.materials[k].textureContent0._isAnimated)
                            {
                                if (group.materials[k].ZU000000241.ZU000000242)
                                {
                                    //Send to video manager
                                    ZGLOBAL._D3DManager.UpdateUVMappingFrame(this, group.materials[k].ZU000000241);
                                    // The manager call can destroy this entity. ReleaseResources
                                    // nulls meshGroups, so the method returns at once instead of
                                    // continuing the loop.
                                    if (ZU000000106) return;
                                }
                            }
                        }

                        if (group.materials[k].textureContent1 != null)
                        {
                            if (group.materials[k].textureContent1._isAnimated)
                            {
                                if (group.materials[k].ZU000000243.ZU000000242)
                                {
                                    //Send to video manager
                                    ZGLOBAL._D3DManager.UpdateUVMappingFrame(this, group.materials[k].ZU000000243);
                                    if (ZU000000106) return;
                                }
                            }
                        }
                    }   
                }
            }
            

            //Sorting Rendering 
            if ( (ZGLOBAL._Camera.matricesUpdated || ZU000000022) )
            {
                if (ZGLOBAL._D3DManager.ZU000000238.enableTransparentSorting && ZGLOBAL._D3DManager.ZU000000238.SortType == TransparentSortType.DistanceToCamera)
                {
                    // depth counts transparent materials across all groups in visiting order, and
                    // it drives the tie-breaking offset below.
                    int index = 0;
                    int depth = 0;

                    foreach (var group in meshGroups)
                    {
                        if (group == null || group.materials == null) continue;
                        foreach (var item in group.materials)
                        {
                            if (item.renderState == RenderState.TRANSPARENT_ADDITIVE || item.renderState == RenderState.TRANSPARENT_ALPHA_BLEND)
                            {
                                // Transforms the group's local min and max corners into world
                                // space with the current world matrix before measuring them.
                                Vector3.Transform(ref group.meshGroup._frames[index].ZU000000063.ZU000000005, ref ZU000000012, out _PRED_MinWorldPos);
                                Vector3.Transform(ref group.meshGroup._frames[index].ZU000000063.ZU000000006, ref ZU000000012, out _PRED_MaxWorldPos);

                                // Distances are negated. Example: corners 5 and 8 units away give
                                // -5 and -8, the larger (-5) is kept, so the key reflects the
                                // nearer corner and nearer objects get larger keys.
                                _PRED_MinDist2Cam = -(Line3D.CreateDistance(ref ZGLOBAL._D3DManager.ZU000000244, ref _PRED_MinWorldPos));
                                _PRED_MaxDist2Cam = -(Line3D.CreateDistance(ref ZGLOBAL._D3DManager.ZU000000244, ref _PRED_MaxWorldPos));

                                if (_PRED_MinDist2Cam > _PRED_MaxDist2Cam)
                                    item.ZU000000239 = _PRED_MinDist2Cam;
                                else
                                    item.ZU000000239 = _PRED_MaxDist2Cam;

                                //Small offset keeps a stable order between equal distances
                                item.ZU000000239 += 0.001f * depth;
                                // With three transparent materials at equal distance, the keys get
                                // +0, +0.001 and +0.002 in visiting order.
                                depth++;

                            }
                        }
                    }
                }
            }
        }
        #endregion


    }
}
