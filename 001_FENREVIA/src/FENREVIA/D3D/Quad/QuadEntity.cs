/*
 * Represents a flat textured quad in the 3D scene and keeps its world matrix cached so per-frame
 * work stays small. Position, scale and rotation changes arrive through ZU000000181, ZU000000182
 * and ZU000000183. Each of these raises one dirty flag and calls UpdateMatrix, which rebuilds only
 * the flagged part matrices and composes ZU000000012, walking up the parent chain for child quads.
 * UpdateMatrix then pushes position and rotation changes to children and refreshes the material's
 * sort key. PreRender runs each frame from QuadMngr to advance animated texture frames and, for
 * camera-distance sorting, to recompute the key. Release tears the quad down once, and Destroy
 * goes through QuadMngr so the dictionary entry is dropped as well.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FENREVIA.Content.Texture;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Line;

namespace FENREVIA.D3D.Quad
{
    public class QuadEntity : Entity.Base3DEntity
    {
        public bool receiveShadow = false;
        public bool castShadow = false;
        internal Entity.Material material; 
        internal ref Entity.Material ZU000000224 => ref material; // D3DManager's name
        internal Components.Core.ModelBaseComponentMngr componentMngr;
        public bool visibilityOnRenderTarget;

        /// <summary>
        /// Builds the quad with width on X and height on Y of ZU000000003 and a fixed 0.001 depth.
        /// Its material alpha-blends, ignores lighting and fog, and samples pTextureContent. The
        /// UID and name are assigned afterwards by QuadMngr.Create.
        /// </summary>
        internal QuadEntity ( Vector3 pPos, float height, float width, TextureContent pTextureContent )
        {
            ZU000000222 = Entity.EntityType.Quad;
            ZU000000106 = false;
            ZU000000035 = pPos;

            this.ZU000000003.X = width;
            this.ZU000000003.Y = height;
            this.ZU000000003.Z = 0.001f;

            componentMngr = new Components.Core.ModelBaseComponentMngr(this);
            material = new Entity.Material ();
            material.ZU000000225 = Entity.EntityType.Quad;
            material.ZU000000226 = this;
            material.renderState = RenderState.TRANSPARENT_ALPHA_BLEND;
            material.enabledLighting = false;
            material.usePerPixelLighting = false;
            material.affectedByFog = false;
            material.textureContent0 = pTextureContent;
            ZU000000023 = new Vector3(-1, -1, -0.1f);
            ZU000000024 = new Vector3(1, 1, 0.1f);
            ZU000000227.owner = this;
        }

        /// <summary>
        /// Runs once, because ZU000000106 makes a second call return at once. The quad detaches
        /// from the hierarchy before ZU000000227 is dropped, then the component manager and
        /// material are released. After this componentMngr and material are null, so callers must
        /// test ZU000000106 before touching them.
        /// </summary>
        internal void Release ()
        {
            if ( ZU000000106 )
                return;

            if ( ZU000000227.isChild ) ZU000000227.RemoveMeFromParent ();
            if ( ZU000000227.isParent ) ZU000000227.ClearChildren();
            ZU000000227 = null;

            componentMngr.Clear ();
            componentMngr.Release ();
            componentMngr = null;
            material.Release ();
            material = null;
            ZU000000106 = true;
        }

        /// <summary>
        /// Does not release directly. QuadMngr.Remove releases the quad and drops its dictionary
        /// entry, so a destroyed quad is no longer found by UID or name.
        /// </summary>
        public override void Destroy ()
        {
            if ( ZU000000106 ) return;
            ZGLOBAL._QuadMngr.Remove ( ZU000000020 );
        }


        public bool IsDestroyed
        {
            get { return ZU000000106; }
        }

        public Components.Core.ModelBaseComponentMngr ComponentMngr
        {
            get { return componentMngr; }
        }

        public uint UID
        {
            get { return ZU000000020; }
        }

        public string name
        {
            get { return ZU000000065; }
            // Assigning the current name does nothing. Otherwise the value passes through
            // GetUniqueName with this quad's own UID, so its own entry is not counted as a clash.
            // With uniqueness disabled the value is stored unchanged.
            set
            {
                if ( ZU000000065 == value )
                    return;

                ZU000000065 = ZGLOBAL._QuadMngr.GetUniqueName(
                    value, ZU000000020 );
            }
        }

        public Entity.Material Material
        {
            get { return material; }
        }

        /// <summary>
        /// These three entry points each raise one dirty flag (translation, scale and rotation
        /// respectively) and rebuild at once, so several changes in a row each run their own
        /// UpdateMatrix.
        /// </summary>
        internal override void ZU000000181()
        {
            ZU000000230 = true;
            UpdateMatrix();
        }

        internal override void ZU000000182()
        {
            ZU000000231 = true;
            UpdateMatrix();
        }

        internal override void ZU000000183()
        {
            ZU000000232 = true;
            UpdateMatrix();
        }
        internal void UpdateMatrix()
        {
            // A child's translation is not built from its own position here; for children it is
            // derived further down from the composed world matrix.
            if (ZU000000230 && !this.ZU000000227.isChild)
            {
                Matrix.CreateTranslation (ref ZU000000035, out ZU000000233);
            }

            if (ZU000000231)
            {
                // Depth is forced back to 0.001 whatever ZU000000003.Z holds, so the quad stays
                // flat.
                Vector3 sca = this.ZU000000003;
                sca.Z = 0.001f;
                Matrix.CreateScale(ref sca, out ZU000000234);
            }

            if (this.ZU000000232)
            {
                // ZU000000176 holds degrees: Y is yaw, X pitch and Z roll.
                Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(ZU000000176.Y), MathHelper.ToRadians(ZU000000176.X), MathHelper.ToRadians(ZU000000176.Z), out ZU000000235);
            }


            if ( ZU000000230 || ZU000000231 || ZU000000232 )
            {
                // let's calculate worldmatrix here to save calculation per frame
                if (ZU000000227.isChild )
                {
                    // The parent is itself a child, so offsets are summed up the whole chain. For
                    // example, a child offset (1,0,0) under a parent offset (0,2,0) gives
                    // posOffSet (1,2,0). Rotation offsets are added as angles in the same way, so
                    // 10 and 20 degrees of yaw give 30 degrees, rather than being composed as
                    // matrices.
                    if ( ZU000000227.parent.ZU000000227.isChild )
                    {
                        // 3 level tree structure
                        Vector3 posOffSet = ZU000000227.positionOffset;
                        Vector3 rotOffSet = new Vector3(MathHelper.ToRadians(ZU000000227.rotationOffset.X),
                            MathHelper.ToRadians(ZU000000227.rotationOffset.Y),
                                    MathHelper.ToRadians(ZU000000227.rotationOffset.Z));

                        Entity.Base3DEntity ent = this.ZU000000227.parent;
                        // Walks parents until it reaches one that is not a child; ent then holds
                        // the root, whose rotation and translation are used below.
                        while (true)
                        {
                            if (ent.ZU000000227.positionOffset.X != 0)
                                posOffSet.X += ent.ZU000000227.positionOffset.X;
                            if (ent.ZU000000227.positionOffset.Y != 0)
                                posOffSet.Y += ent.ZU000000227.positionOffset.Y;
                            if (ent.ZU000000227.positionOffset.Z != 0)
                                posOffSet.Z += ent.ZU000000227.positionOffset.Z;

                            if (ent.ZU000000227.rotationOffset.X != 0)
                                rotOffSet.X += MathHelper.ToRadians(ent.ZU000000227.rotationOffset.X);
                            if (ent.ZU000000227.rotationOffset.Y != 0)
                                rotOffSet.Y += MathHelper.ToRadians(ent.ZU000000227.rotationOffset.Y);
                            if (ent.ZU000000227.rotationOffset.Z != 0)
                                rotOffSet.Z += MathHelper.ToRadians(ent.ZU000000227.rotationOffset.Z);

                            if (ent.ZU000000227.isChild)
                            {
                                ent = ent.ZU000000227.parent;
                            }
                            else
                            {
                                break;
                            }
                        }

                        // The MatVars matrices are scratch storage that every call overwrites.
                        // With XNA's row-vector order, the products apply scale, then the summed
                        // offset translation, the summed offset rotation, the root's rotation and
                        // finally the root's translation.
                        Matrix.CreateTranslation ( ref posOffSet,
                            out MatVars._MatPosOffSetToParent );

                        Matrix.CreateFromYawPitchRoll(rotOffSet.Y, rotOffSet.X, rotOffSet.Z,
                            out MatVars._MatRotOffSetToParent);

                        Matrix.Multiply(ref MatVars._MatPosOffSetToParent,
                                        ref MatVars._MatRotOffSetToParent,
                            out MatVars._MatPosRotOffSetWorld);

                        Matrix.Multiply(ref MatVars._MatPosRotOffSetWorld, ref ent.ZU000000235,
                            out MatVars._MatToWorld);

                        Matrix.Multiply(ref ZU000000234, ref MatVars._MatToWorld,
                            out MatVars._MatToMul0);

                        Matrix.Multiply(ref MatVars._MatToMul0, ref ent.ZU000000233,
                            out MatVars._MatToMul1);
                    }
                    else
                    {
                        // 2 level tree structure
                        Matrix.CreateTranslation (ref ZU000000227.positionOffset,
                            out MatVars._MatPosOffSetToParent);

                        // Single level: the same composition, using only this quad's offsets and
                        // its direct parent's rotation and translation.
                        Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(ZU000000227.rotationOffset.Y),
                                                MathHelper.ToRadians(ZU000000227.rotationOffset.X),
                                                MathHelper.ToRadians(ZU000000227.rotationOffset.Z),
                            out MatVars._MatRotOffSetToParent);

                        Matrix.Multiply(ref MatVars._MatPosOffSetToParent,
                                       ref MatVars._MatRotOffSetToParent,
                            out MatVars._MatPosRotOffSetWorld);

                        Matrix.Multiply(ref MatVars._MatPosRotOffSetWorld,
                                        ref ZU000000227.parent.ZU000000235,
                            out MatVars._MatToWorld);

                        Matrix.Multiply(ref ZU000000234, ref MatVars._MatToWorld,
                            out MatVars._MatToMul0);

                        Matrix.Multiply(ref MatVars._MatToMul0, ref ZU000000227.parent.ZU000000233,
                            out MatVars._MatToMul1);

                    }

                    // This quad's own rotation is applied first, before its scale and the
                    // parent-derived transform.
                    Matrix.Multiply(ref ZU000000235, ref MatVars._MatToMul1,out ZU000000012);

                    // The child's world position is read back from the matrix and its translation
                    // matrix is rebuilt from it. ZU000000035 and ZU000000233 then hold world
                    // values, which this quad's own children and the sort key use.
                    this.ZU000000035.X = ZU000000012.Translation.X;
                    this.ZU000000035.Y = ZU000000012.Translation.Y;
                    this.ZU000000035.Z = ZU000000012.Translation.Z;

                    Matrix.CreateTranslation (ref ZU000000035,
                        out ZU000000233 );

                }
                else
                {
                    // A quad with no parent combines its own scale, rotation and translation
                    // matrices.
                    FENREVIA.Helper.Math.MatMul3( out ZU000000012,
                        ref ZU000000234,
                        ref ZU000000235,
                        ref ZU000000233 );
                }

                // ZU000000022 tells PreRender that a new world matrix exists; QuadMngr.PreRender
                // clears it after each frame's pass.
                this.ZU000000022 = true;
            }

            // child nodes also need to update
            if (this.ZU000000227.isParent)
            {
                // Only position and rotation changes are forwarded; a scale change alone does not
                // reach the children.
                foreach ( Entity.Base3DEntity ent in this.ZU000000227.children )
                {
                    if (this.ZU000000230) ent.ZU000000181();
                    if (this.ZU000000232) ent.ZU000000183();
                }
            }

            // Axis-based transparent sorting keys on the matching position component and only
            // needs refreshing when the position changed. Distance-to-camera sorting is handled in
            // PreRender because it also depends on the camera.
            if (this.ZU000000230 &&
                ZGLOBAL._D3DManager.ZU000000238.enableTransparentSorting &&
                ZGLOBAL._D3DManager.ZU000000238.SortType != Entity.TransparentSortType.DistanceToCamera)
            {
                if (ZGLOBAL._D3DManager.ZU000000238.SortType ==
                    Entity.TransparentSortType.EntityZAxisAscending
                    || ZGLOBAL._D3DManager.ZU000000238.SortType ==
                    Entity.TransparentSortType.EntityZAxisDescending)
                {
                    this.material.ZU000000239 = this.ZU000000035.Z;
                }
                else if (ZGLOBAL._D3DManager.ZU000000238.SortType ==
                    Entity.TransparentSortType.EntityYAxisAscending
                    || ZGLOBAL._D3DManager.ZU000000238.SortType ==
                    Entity.TransparentSortType.EntityYAxisDescending)
                {
                    this.material.ZU000000239 = this.ZU000000035.Y;
                }
                else if (ZGLOBAL._D3DManager.ZU000000238.SortType ==
                    Entity.TransparentSortType.EntityXAxisAscending
                    || ZGLOBAL._D3DManager.ZU000000238.SortType ==
                    Entity.TransparentSortType.EntityXAxisDescending)
                {
                    this.material.ZU000000239 = this.ZU000000035.X;
                }
            }

            // Flags are cleared last, so the next call rebuilds only what is flagged again.
            this.ZU000000230 = this.ZU000000231 = this.ZU000000232 = false;
        }


        internal void PreRender ( float pElapseTimeMs )
        {
            // Each texture slot advances its UV frame only when its texture is animated and its
            // ZU000000242 flag is set. If the quad has been released by the time the call returns,
            // the rest of the method is skipped.
            if ( material.textureContent0 != null &&
                material.textureContent0._isAnimated &&
                material.ZU000000241.ZU000000242 )
            {
                ZGLOBAL._D3DManager.UpdateUVMappingFrame(this, material.ZU000000241);
                if ( ZU000000106 ) return;
            }

            if ( material.textureContent1 != null &&
                material.textureContent1._isAnimated &&
                material.ZU000000243.ZU000000242 )
            {
                ZGLOBAL._D3DManager.UpdateUVMappingFrame(this, material.ZU000000243);
                if ( ZU000000106 ) return;
            }

            // The distance key is recomputed only when the camera or this quad moved. It is stored
            // negated, so a quad 10 units away gets -10 and one 20 units away gets -20, giving
            // farther quads the smaller key.
            if ( ZGLOBAL._Camera.matricesUpdated || this.ZU000000022 )
            {
                if (ZGLOBAL._D3DManager.ZU000000238.enableTransparentSorting &&
                    ZGLOBAL._D3DManager.ZU000000238.SortType ==
                    Entity.TransparentSortType.DistanceToCamera)
                {
                    this.material.ZU000000239 =
                        -Line3D.CreateDistance ( ref ZGLOBAL._D3DManager.ZU000000244,
                        ref this.ZU000000035 );
                }
            }

        }
    }
}
