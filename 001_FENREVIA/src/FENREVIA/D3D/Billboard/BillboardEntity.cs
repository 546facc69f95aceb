/*
 * Keeps one camera-facing textured quad in the 3D scene, scaled by width and height with almost no
 * depth and drawn with an unlit, additive-transparent material. Spatial changes arrive through
 * ZU000000181/182/183, which mark translation, scale or rotation as changed and call
 * UpdateAllSpatialMatrix. That method rebuilds only the changed matrices, turns the quad toward
 * the camera (through PerformChildBillboardEffects when it has a parent), passes changes on to
 * children and refreshes the sort key. Each frame the manager calls Update3D, which turns the quad
 * again when needed and advances UV animation. CleanUp detaches and releases everything, while
 * Destroy routes through the manager so the entity also leaves its collection.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FENREVIA.D3D.Entity;
using FENREVIA.Components;
using FENREVIA.Components.Core;
using FENREVIA.Content.Texture;
using FENREVIA.Helper;
using FENREVIA.D3D.Core;
using FENREVIA.D3D;

namespace FENREVIA.D3D.Billboard
{
    public class BillboardEntity : Base3DEntity
    {
        public bool visibilityOnRenderTarget;
        public bool receiveShadow = false;
        public bool castShadow = false;
        
        internal Material _Material;
        internal ref Material ZU000000224 => ref _Material; // D3DManager's name
        internal ModelBaseComponentMngr _ComponentMngr;
        /// <summary>
        /// Width becomes X scale and height becomes Y scale, with Z fixed at 0.001; height 2 and
        /// width 4 give scaling (4, 2, 0.001). No UID, name or matrices are set here:
        /// BillboardMngr.Create assigns the UID and name, then calls UpdateAllSpatialMatrix and
        /// Update3D.
        /// </summary>
        internal BillboardEntity(Vector3 pPos, float height, float width, TextureContent pTextureContent)
        {
            _EntityType = EntityType.Billboard;
            _CleanedUp = false;

            _Position = pPos;
            _Scaling.X = width;
            _Scaling.Y = height;
            _Scaling.Z = 0.001f;

            
            _ComponentMngr = new ModelBaseComponentMngr(this);
            
            _Material = new Material();
            _Material._EntityType = EntityType.Billboard;
            _Material._Owner = this;
            // Lighting, per-pixel lighting and fog are all switched off, so the texture is not
            // shaded by scene lights or fog.
            _Material.renderState = RenderState.TRANSPARENT_ADDITIVE;
            _Material.enabledLighting = false;
            _Material.usePerPixelLighting = false;
            _Material.affectedByFog = false;
            _Material.textureContent0 = pTextureContent;
            
            // Local bounds span -1..1 in X and Y and only ±0.1 in Z, matching a flat quad.
            _LocalBoundingBoxMin = new Vector3(-1, -1, -0.1f);
            _LocalBoundingBoxMax = new Vector3(1, 1, 0.1f);

            // The relationship needs its owner set before any parent or child is attached, because
            // CleanUp and the child math read it.
            _ParentRelationship._Owner = this;
        }
        /// <summary>
        /// CleanUp runs only once: it detaches from the parent, clears children, then releases
        /// components and material and nulls those fields. Code that runs after a callback must
        /// check _CleanedUp before touching _Material or _ComponentMngr, which is why Update3D
        /// returns right after UV updates. It does not remove the entity from the manager's
        /// dictionary; the manager's Remove and Clear do that after calling it.
        /// </summary>
        internal void CleanUp()
        {
            if (_CleanedUp)
                return;

            if (_ParentRelationship._HasParent)
                _ParentRelationship.RemoveMeFromParent();

            if (_ParentRelationship._HasChildren)
                _ParentRelationship.ClearChildren();
            _ParentRelationship = null;

            
            _ComponentMngr.Clear();
            _ComponentMngr.CleanUp();
            _ComponentMngr = null;

            _Material.CleanUp();
            _Material = null;

            _CleanedUp = true;
        }

        /// <summary>
        /// Removal by UID calls CleanUp and drops the entity from the manager's collection; a
        /// second Destroy does nothing.
        /// </summary>
        public override void Destroy()
        {
            if (_CleanedUp)
                return;

            ZGLOBAL._BillboardMngr.Remove(_UID);
        }
        public bool IsDestroyed { get { return this._CleanedUp; } }
        public ModelBaseComponentMngr ComponentMngr { get { return _ComponentMngr; } }
        public uint UID { get { return _UID; } }
        public string name 
        { 
            get 
            { return this._Name; } 
            // An unchanged name returns early; otherwise the manager may add a counter suffix, and
            // passing our own UID keeps the current name from counting as a clash with ourselves.
            set 
            {
                if (this._Name == value)  
                    return;
                this._Name = ZGLOBAL._BillboardMngr.ResolveName(value, this._UID);
            }
        }
        public Material Material { get { return _Material; } }      
        
        /// <summary>
        /// Children also receive this call from their parent's UpdateAllSpatialMatrix when the
        /// parent's translation changed.
        /// </summary>
        internal override void ZU000000181(){
             _IsTransSpatial = true;
            UpdateAllSpatialMatrix();
         }
        /// <summary>
        /// Scale changes are not forwarded to children.
        /// </summary>
        internal override void ZU000000182()
         {
                _IsScaleTransSpatial = true;
                UpdateAllSpatialMatrix();
        }
        internal override void ZU000000183()
         {
                _IsRotationTransSpatial = true;
                UpdateAllSpatialMatrix();
        }

        /// <summary>
        /// Rebuilds only the matrices whose flags are set, then recomputes the camera-facing world
        /// matrix if any flag was set, then notifies children and refreshes the axis sort key, and
        /// finally clears all three flags.
        /// </summary>
        internal void UpdateAllSpatialMatrix()
        {

            // A child's translation matrix is instead written at the end of
            // PerformChildBillboardEffects, from its computed world position.
            if (this._IsTransSpatial && !_ParentRelationship._HasParent)
            {
                Matrix.CreateTranslation(ref _Position,
                    out this._MatToTranslate); 
            }
            if (this._IsScaleTransSpatial)
            {
                Vector3 wScaling = _Scaling;
                // Stored Z scale is ignored, so the quad stays 0.001 deep whatever _Scaling.Z
                // holds.
                wScaling.Z = 0.001f;
                Matrix.CreateScale(ref wScaling, 
                    out this._MatToScale);
            }
            if (this._IsRotationTransSpatial)
            {

                // Only roll around the view axis is kept, and X and Y rotation are zeroed in the
                // stored value itself; a rotation of (30, 45, 90) degrees becomes (0, 0, 90),
                // giving a roll of π/2 radians.
                _Rotation.Y = 0;
                _Rotation.X = 0;

                Matrix.CreateFromYawPitchRoll(0,0,
                    MathHelper.ToRadians(_Rotation.Z),
                    out this._MatToRotate);
            }
            // This tells the next Update3D to turn the quad toward the camera even if the camera
            // target did not change; the manager resets it after each frame.
            this._IsWordTransformMatrixSet = true;

            //check if we must perform this extremely expensive 
            //arithmetic for calculating the billboard effect
            if (this._IsTransSpatial ||
                this._IsScaleTransSpatial ||
                this._IsRotationTransSpatial)
            {
                if (this._ParentRelationship._HasParent)
                {
                    //a child calculates the billboard effect relative to its parents
                    this.PerformChildBillboardEffects();
                }
                else
                {
                    // CreateBillboard already puts the quad at _Position, so _MatToTranslate is
                    // not part of this product; scale and roll are combined with the facing matrix
                    // by MatMul3.
                    Matrix.CreateBillboard(ref this._Position,
                        ref ZGLOBAL._Camera._Position,
                        ref ZGLOBAL._Camera._Up,
                        ZGLOBAL._Camera._Target.World.Forward,
                        out MatVars._MatToFace);
                    FENREVIA.Helper.Math.MatMul3(out this._WorldTransformMatrix,
                        ref this._MatToScale,
                        ref this._MatToRotate,
                        ref MatVars._MatToFace);
                }
            }

            //process children
            if (this._ParentRelationship._HasChildren)
            {
                // Only translation and rotation are passed down; each child rebuilds its own
                // matrices and notifies its own children in turn.
                foreach (Base3DEntity child in this._ParentRelationship._Children)
                {
                    if ((this._IsTransSpatial))
                        child.ZU000000181();

                    if ((this._IsRotationTransSpatial))
                        child.ZU000000183();
                }
            }

            //Calculate zOrder
            if ((this._IsTransSpatial &&
                ZGLOBAL._D3DManager._TransparentSorter.enableTransparentSorting &&
                ZGLOBAL._D3DManager._TransparentSorter.SortType != TransparentSortType.DistanceToCamera))
            {
                if (ZGLOBAL._D3DManager._TransparentSorter.SortType == TransparentSortType.EntityZAxisAscending ||
                        ZGLOBAL._D3DManager._TransparentSorter.SortType == TransparentSortType.EntityZAxisDescending)
                        {
                            this._Material._ZAxis = this._Position.Z;
                        }
                else if (ZGLOBAL._D3DManager._TransparentSorter.SortType == TransparentSortType.EntityYAxisAscending ||
                    ZGLOBAL._D3DManager._TransparentSorter.SortType == TransparentSortType.EntityYAxisDescending)
                {
                    this._Material._ZAxis = this._Position.Y;
                }
                else if (ZGLOBAL._D3DManager._TransparentSorter.SortType == TransparentSortType.EntityXAxisAscending ||
                   ZGLOBAL._D3DManager._TransparentSorter.SortType == TransparentSortType.EntityXAxisDescending)
                {
                    this._Material._ZAxis = this._Position.X;
                }
            }
            // Clearing the flags makes the next call rebuild only what is newly marked.
            this._IsRotationTransSpatial = this._IsScaleTransSpatial = this._IsTransSpatial = false;
        }
        /// <summary>
        /// Places a parented quad: its offsets are turned into a world position through the parent,
        /// or through the root when there is a deeper chain, and the quad is turned toward the
        /// camera there. The result is then written back into _Position and _MatToTranslate.
        /// </summary>
        private void PerformChildBillboardEffects()
        {
            if (this._ParentRelationship._ParentEntity._ParentRelationship._HasParent)
            {
                // Starts from this entity's own offsets, with rotation turned from degrees into
                // radians.
                Vector3 wPosOffset = this._ParentRelationship.positionOffset;
                Vector3 wRotOffSet = new Vector3(
                        MathHelper.ToRadians(this._ParentRelationship.rotationOffset.X),
                        MathHelper.ToRadians(this._ParentRelationship.rotationOffset.Y),
                        MathHelper.ToRadians(this._ParentRelationship.rotationOffset.Z));

                Base3DEntity wParentEntity = this._ParentRelationship._ParentEntity;
                // Walks up the chain and adds every ancestor's offsets, the root's included,
                // because the addition runs before the parent check. Own offset (1,0,0), parent
                // (0,2,0) and root (0,0,3) sum to (1,2,3). After the loop wParentEntity is the
                // root, whose rotation and translation are used below.
                while (true)
                {
                    wPosOffset.X += (wParentEntity._ParentRelationship.positionOffset.X == 0) ? 0 : wParentEntity._ParentRelationship.positionOffset.X;
                    wPosOffset.Y += (wParentEntity._ParentRelationship.positionOffset.Y == 0) ? 0 : wParentEntity._ParentRelationship.positionOffset.Y;
                    wPosOffset.Z += (wParentEntity._ParentRelationship.positionOffset.Z == 0) ? 0 : wParentEntity._ParentRelationship.positionOffset.Z;

                    wRotOffSet.X += (wParentEntity._ParentRelationship.rotationOffset.X == 0) ? 0 : MathHelper.ToRadians(wParentEntity._ParentRelationship.rotationOffset.X);
                    wRotOffSet.Y += (wParentEntity._ParentRelationship.rotationOffset.Y == 0) ? 0 : MathHelper.ToRadians(wParentEntity._ParentRelationship.rotationOffset.Y);
                    wRotOffSet.Z += (wParentEntity._ParentRelationship.rotationOffset.Z == 0) ? 0 : MathHelper.ToRadians(wParentEntity._ParentRelationship.rotationOffset.Z);

                    if (wParentEntity._ParentRelationship._HasParent)
                        wParentEntity = wParentEntity._ParentRelationship._ParentEntity;
                    else
                        break;
                }

                Matrix.CreateTranslation(ref wPosOffset, out MatVars._MatPosOffSetToParent);
                // Only the summed Z roll is used, as with the quad's own rotation.
                Matrix.CreateFromYawPitchRoll(0,0, (wRotOffSet.Z), out MatVars._MatRotOffSetToParent);
                // The offset is rotated by the summed roll, moved by the summed position, then
                // rotated by the root's rotation; the translation of the result is the point the
                // quad is first turned toward.
                Matrix.Multiply(ref MatVars._MatRotOffSetToParent, ref MatVars._MatPosOffSetToParent, out MatVars._MatPosRotOffSetWorld);
                Matrix.Multiply(ref MatVars._MatPosRotOffSetWorld, ref wParentEntity._MatToRotate, out MatVars._MatToWorld);
                MatVars._QuadTrans.X = MatVars._MatToWorld.Translation.X;
                MatVars._QuadTrans.Y = MatVars._MatToWorld.Translation.Y;
                MatVars._QuadTrans.Z = MatVars._MatToWorld.Translation.Z;
                
                Matrix.CreateBillboard(ref MatVars._QuadTrans, ref ZGLOBAL._Camera._Position, ref ZGLOBAL._Camera._Up, ZGLOBAL._Camera._Target.World.Forward, out MatVars._MatToFace);
                
                // Combines scale, facing, the ancestor's translation and the quad's own roll into
                // a first world matrix.
                Matrix.Multiply(ref this._MatToScale, ref MatVars._MatToFace, out MatVars._MatToMul0);
                Matrix.Multiply(ref MatVars._MatToMul0, ref wParentEntity._MatToTranslate, out MatVars._MatToMul1);
                Matrix.Multiply(ref this._MatToRotate, ref MatVars._MatToMul1, out this._WorldTransformMatrix);
            }
            else
            {

                // With one parent only, the same steps use just this entity's offsets and the
                // direct parent's rotation and translation.
                Matrix.CreateTranslation(ref this._ParentRelationship.positionOffset, 
                    out MatVars._MatPosOffSetToParent);
                Matrix.CreateFromYawPitchRoll(0, 0, 
                    MathHelper.ToRadians(this._ParentRelationship.rotationOffset.Z), 
                    out MatVars._MatRotOffSetToParent);
                Matrix.Multiply(ref MatVars._MatRotOffSetToParent, 
                    ref MatVars._MatPosOffSetToParent, 
                    out MatVars._MatPosRotOffSetWorld);

                Matrix.Multiply(ref MatVars._MatPosRotOffSetWorld, 
                    ref this._ParentRelationship._ParentEntity._MatToRotate, 
                    out MatVars._MatToWorld);

                MatVars._QuadTrans.X = MatVars._MatToWorld.Translation.X;
                MatVars._QuadTrans.Y = MatVars._MatToWorld.Translation.Y;
                MatVars._QuadTrans.Z = MatVars._MatToWorld.Translation.Z;
                
                Matrix.CreateBillboard( 
                    ref MatVars._QuadTrans, 
                    ref ZGLOBAL._Camera._Position, 
                    ref ZGLOBAL._Camera._Up, 
                    ZGLOBAL._Camera._Target.World.Forward, 
                    out MatVars._MatToFace);
                
                Matrix.Multiply(ref this._MatToScale, 
                    ref MatVars._MatToFace, 
                    out MatVars._MatToMul0);
                Matrix.Multiply(ref MatVars._MatToMul0, 
                    ref this._ParentRelationship._ParentEntity._MatToTranslate, 
                    out MatVars._MatToMul1);
                Matrix.Multiply(ref this._MatToRotate, ref MatVars._MatToMul1,
                    out this._WorldTransformMatrix);
            }

            // Whichever branch ran, the translation of the first world matrix is the quad's final
            // position; the facing is rebuilt there and recombined with scale and roll in the same
            // form the root path uses.
            MatVars._QuadTrans.X = this._WorldTransformMatrix.Translation.X;
            MatVars._QuadTrans.Y = this._WorldTransformMatrix.Translation.Y;
            MatVars._QuadTrans.Z = this._WorldTransformMatrix.Translation.Z;
            Matrix.CreateBillboard( 
                ref MatVars._QuadTrans,
                ref ZGLOBAL._Camera._Position,
                ref ZGLOBAL._Camera._Up,
                ZGLOBAL._Camera._Target.World.Forward,
                out MatVars._MatToFace);
            
            FENREVIA.Helper.Math.MatMul3(out this._WorldTransformMatrix,
                ref this._MatToScale, 
                ref this._MatToRotate, 
                ref MatVars._MatToFace);

            // Writing the world position back lets axis and distance sorting use where the quad
            // really is, and lets a direct child read this _MatToTranslate.
            this._Position.X = this._WorldTransformMatrix.Translation.X;
            this._Position.Y = this._WorldTransformMatrix.Translation.Y;
            this._Position.Z = this._WorldTransformMatrix.Translation.Z;

            Matrix.CreateTranslation( 
                ref this._Position,
                out this._MatToTranslate);
        }
        internal void Update3D(float pElapseTimeMs)
        {
            // The facing must be rebuilt when the camera target moved or this frame had a spatial
            // update, since either changes which way the quad must face; otherwise the last world
            // matrix is kept.
            if (ZGLOBAL._Camera._TargetChanged || this._IsWordTransformMatrixSet)
            {
                if (this._ParentRelationship._HasParent)
                {
                    this.PerformChildBillboardEffects();
                }
                else
                {
                    Matrix.CreateBillboard(ref _Position, ref ZGLOBAL._Camera._Position,
                            ref ZGLOBAL._Camera._Up, ZGLOBAL._Camera._Target.World.Forward, out MatVars._MatToFace);
                    FENREVIA.Helper.Math.MatMul3(out _WorldTransformMatrix,
                        ref _MatToScale, ref _MatToRotate, ref MatVars._MatToFace);
                }
                // Stays true until the manager resets it after the frame, so the distance sort key
                // below also gets refreshed.
                this._IsWordTransformMatrixSet = true;
            }
            // UV animation runs for each texture slot only when its texture is loaded and mapping
            // is on. UpdateUVMappingFrame can lead to this entity being cleaned up, after which
            // _Material is null, so the method must return at once.
            if (this._Material.textureContent0 != null && this._Material.textureContent0._IsLoaded)
            {
                if (this._Material._UVMapping.Mapping)
                {
                    ZGLOBAL._D3DManager.UpdateUVMappingFrame(this, this._Material._UVMapping);
                    if (this._CleanedUp)
                        return;
                }
            }
            if (this._Material.textureContent1 != null && this._Material.textureContent1._IsLoaded)
            {
                if (this._Material._UVMapping1.Mapping)
                {
                    ZGLOBAL._D3DManager.UpdateUVMappingFrame(this, this._Material._UVMapping1);
                    if (this._CleanedUp)
                        return;
                }
            }
            // Distances are negated, so 10 becomes -10 and 2 becomes -2; the farther quad gets the
            // smaller key.
            if (ZGLOBAL._Camera._TargetChanged || this._IsWordTransformMatrixSet)
            {   
                if(ZGLOBAL._D3DManager._TransparentSorter.enableTransparentSorting &&
                    ZGLOBAL._D3DManager._TransparentSorter.SortType == TransparentSortType.DistanceToCamera)
                {   //negated so it performs descending sorting.
                    this._Material._ZAxis = -Line.Line3D.CreateDistance(ref ZGLOBAL._D3DManager._CameraPosition,ref this._Position);
                }
            }
        }
    }
}
