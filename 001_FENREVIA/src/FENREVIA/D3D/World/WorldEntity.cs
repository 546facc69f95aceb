/*
 * Represents a model entity made of mesh groups. The transform hooks set a dirty flag and call
 * Update, which rebuilds the translation, scale and rotation matrices, combines them into the
 * world matrix and walks up the parent chain when the entity is a child. Update then transforms
 * each group's bounds and forwards the same flags to any children. UpdateFrame advances animated
 * UVs. When transparent sorting is enabled and the camera or the entity has changed, it also gives
 * each transparent material a depth key. Release tears down the hierarchy links, the components
 * and the groups, while Destroy goes through ModelEntMngr.
 */
namespace FENREVIA.D3D.World
{
    using Microsoft.Xna.Framework;
    using Components.Core;
    using Content.Mesh;
    using Content.Texture;
    using Core;
    using Entity;
    using Helper;
    using Model;

    public class WorldEntity : Base3DEntity
    {
        internal bool ZU000000116;
        internal MeshContent ZU000000414;
        internal ModelMeshGroup[] ZU000000502;
        internal ModelBaseComponentMngr ZU000000223;
        public bool receiveShadow = false;
        public bool castShadow = false;
        /// <summary>
        /// True until the first Update, which copies the base bounds from the mesh once and then
        /// clears it.
        /// </summary>
        internal bool ZU000000503 = true;
        private Vector3 _tempVector = Vector3.Zero;
        /// <summary>
        /// Scratch values overwritten for each transparent material in UpdateFrame; afterwards they
        /// hold the values of the last material processed.
        /// </summary>
        internal Vector3 _PRED_MinWorldPos = Vector3.Zero;
        internal Vector3 _PRED_MaxWorldPos = Vector3.Zero;
        internal float _PRED_MinDist2Cam = 0f;
        internal float _PRED_MaxDist2Cam = 0f;

        /// <summary>
        /// ZU000000414 and ZU000000502 are not set here and must be assigned before Update,
        /// UpdateFrame or Release, which dereference them.
        /// </summary>
        internal WorldEntity()
        {
            ZU000000222 = EntityType.Model;
            ZU000000223 = new ModelBaseComponentMngr(this);
            ZU000000106 = false;
            ZU000000116 = false;
            ZU000000227.owner = this;
        }

        /// <summary>
        /// Returns early when already released. Otherwise the entity is detached from the
        /// hierarchy, and each mesh group is released and its slot nulled before the array itself
        /// is dropped.
        /// </summary>
        internal void Release()
        {
            if (ZU000000106) return;

            ZU000000414 = null;

            if (ZU000000227.isChild) ZU000000227.RemoveMeFromParent();
            if (ZU000000227.isParent) ZU000000227.ClearChildren();
            ZU000000227 = null;

            ZU000000223.Clear();
            ZU000000223.Release();
            ZU000000223 = null;
            for (int p = 0; p < ZU000000502.Length; p++)
            {
                ZU000000502[p].Release();
                ZU000000502[p] = null;
            }
            ZU000000502 = null;

            ZU000000106 = true;
        }

        /// <summary>
        /// Removal is handed to ModelEntMngr by UID and is skipped once released.
        /// </summary>
        public override void Destroy()
        {
            if (ZU000000106) return;

            ZGLOBAL._ModelEntMngr.Remove(ZU000000020);
        }

        public bool IsDestroyed
        {
            get { return ZU000000106; }
        }

        /// <summary>
        /// These overloads change only materials[0] of each group, leave any further materials
        /// untouched, and need every group to have at least one material.
        /// </summary>
        public void MaterialSettingToAllGroup(TextureContent textureContent, bool usePerPixelLighting)
        {
            for (int a = 0; a < ZU000000502.Length; a++)
            {
                ZU000000502[a].materials[0].textureContent0 = textureContent;
                ZU000000502[a].materials[0].usePerPixelLighting = usePerPixelLighting;
            }
        }

        public void MaterialSettingToAllGroup(bool affectedByDirLight1, bool affectedByDirLight2, bool affectedByDirLight3)
        {
            for (int a = 0; a < ZU000000502.Length; a++)
            {
                ZU000000502[a].materials[0].affectedByDirectionalLight1 = affectedByDirLight1;
                ZU000000502[a].materials[0].affectedByDirectionalLight2 = affectedByDirLight2;
                ZU000000502[a].materials[0].affectedByDirectionalLight3 = affectedByDirLight3;
            }
        }

        public void MaterialSettingToAllGroup(bool usePerPixelLighting)
        {
            for (int a = 0; a < ZU000000502.Length; a++)
            {
                ZU000000502[a].materials[0].usePerPixelLighting = usePerPixelLighting;
            }
        }

        /// <summary>
        /// Returns null for an out-of-range index instead of throwing.
        /// </summary>
        public ModelMeshGroup GetMeshGroup(int index)
        {
            if (index < 0 || index >= ZU000000502.Length) return null;
            return ZU000000502[index];
        }

        public int GroupCount
        {
            get { return ZU000000502.Length; }
        }

        public ModelBaseComponentMngr ComponentMngr
        {
            get { return ZU000000223; }
        }

        public uint UID
        {
            get { return ZU000000020; }
        }

        public string name
        {
            get { return ZU000000065; }
            set
            {
                // Assigning the current name does nothing; otherwise ModelEntMngr supplies a name
                // unique for this UID.
                if (ZU000000065 == value) return;
                ZU000000065 = ZGLOBAL._ModelEntMngr.GetUniqueName(value, ZU000000020);
            }
        }

        /// <summary>
        /// Each hook sets one flag and runs Update immediately, and Update clears every flag at its
        /// end.
        /// </summary>
        internal override void ZU000000181()
        {
            ZU000000230 = true;
            Update();
        }

        internal override void ZU000000182()
        {
            ZU000000231 = true;
            Update();
        }

        internal override void ZU000000183()
        {
            ZU000000232 = true;
            Update();
        }

        internal void Update()
        {
            // Only a root entity builds its translation from its own position; a child's
            // translation is rebuilt later from the combined world matrix.
            if (ZU000000230 && !ZU000000227.IsChild)
            {
                Matrix.CreateTranslation(ref ZU000000035, out ZU000000233);
            }

            if (ZU000000231)
            {
                Matrix.CreateScale(ref ZU000000003, out ZU000000234);
            }

            if (ZU000000232)
            {
                // The angles are stored in degrees, with Y used as yaw, X as pitch and Z as roll.
                Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(ZU000000176.Y),
                    MathHelper.ToRadians(ZU000000176.X),
                    MathHelper.ToRadians(ZU000000176.Z),
                    out ZU000000235);
            }

            // The bounds are copied from the first base min/max entry of the mesh only on the
            // first Update.
            if (ZU000000503)
            {
                ZU000000023.X = ZU000000414.baseMinMax[0].ZU000000005.X;
                ZU000000023.Y = ZU000000414.baseMinMax[0].ZU000000005.Y;
                ZU000000023.Z = ZU000000414.baseMinMax[0].ZU000000005.Z;
                ZU000000024.X = ZU000000414.baseMinMax[0].ZU000000006.X;
                ZU000000024.Y = ZU000000414.baseMinMax[0].ZU000000006.Y;
                ZU000000024.Z = ZU000000414.baseMinMax[0].ZU000000006.Z;
            }

            // The world matrix is rebuilt when any of the three flags is set.
            if (!(!ZU000000230 && !ZU000000232) ||
                    ZU000000231)
            {
                if (ZU000000227.isChild)
                {
                    // For a nested child, position offsets and rotation offsets (in radians) are
                    // summed up the chain until the root. For example, offsets (1,0,0) and (0,2,0)
                    // give (1,2,0), applied against the root's rotation and translation matrices.
                    if (ZU000000227.parent.ZU000000227.isChild)
                    {
                        Vector3 v = ZU000000227.positionOffset;
                        Vector3 x = new Vector3(
                            MathHelper.ToRadians(ZU000000227.rotationOffset.X),
                            MathHelper.ToRadians(ZU000000227.rotationOffset.Y),
                            MathHelper.ToRadians(ZU000000227.rotationOffset.Z));
                        Base3DEntity y = ZU000000227.parent;
                        while (true)
                        {
                            if (!(y.ZU000000227.positionOffset.X == 0f)) v.X += y.ZU000000227.positionOffset.X;
                            if (!(y.ZU000000227.positionOffset.Y == 0f)) v.Y += y.ZU000000227.positionOffset.Y;
                            if (!(y.ZU000000227.positionOffset.Z == 0f)) v.Z += y.ZU000000227.positionOffset.Z;
                            if (!(y.ZU000000227.rotationOffset.X == 0f)) x.X += MathHelper.ToRadians(y.ZU000000227.rotationOffset.X);
                            if (!(y.ZU000000227.rotationOffset.Y == 0f)) x.Y += MathHelper.ToRadians(y.ZU000000227.rotationOffset.Y);
                            if (!(y.ZU000000227.rotationOffset.Z == 0f)) x.Z += MathHelper.ToRadians(y.ZU000000227.rotationOffset.Z);
                            if (y.ZU000000227.isChild)
                            {
                                y = y.ZU000000227.parent;
                            }
                            else
                            {
                                break;
                            }
                        }
                        Matrix.CreateTranslation(ref v, out MatVars._MatPosOffSetToParent);
                        Matrix.CreateFromYawPitchRoll(x.Y, x.X, x.Z, out MatVars._MatRotOffSetToParent);
                        // With XNA row vectors, the order is offset translation, offset rotation,
                        // then the root's rotation, and the entity's scale is applied before these
                        // and the root's translation last.
                        Matrix.Multiply(ref MatVars._MatPosOffSetToParent, ref MatVars._MatRotOffSetToParent, out MatVars._MatPosRotOffSetWorld);
                        Matrix.Multiply(ref MatVars._MatPosRotOffSetWorld, ref y.ZU000000235, out MatVars._MatToWorld);
                        Matrix.Multiply(ref ZU000000234, ref MatVars._MatToWorld, out MatVars._MatToMul0);
                        Matrix.Multiply(ref MatVars._MatToMul0, ref y.ZU000000233, out MatVars._MatToMul1);
                    }
                    else
                    {
                        Matrix.CreateTranslation(ref ZU000000227.positionOffset, out MatVars._MatPosOffSetToParent);
                        Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(ZU000000227.rotationOffset.Y),
                                    MathHelper.ToRadians(ZU000000227.rotationOffset.X),
                                    MathHelper.ToRadians(ZU000000227.rotationOffset.Z),
                                    out MatVars._MatRotOffSetToParent);
                        Matrix.Multiply(ref MatVars._MatPosOffSetToParent, ref MatVars._MatRotOffSetToParent, out MatVars._MatPosRotOffSetWorld);
                        Matrix.Multiply(ref MatVars._MatPosRotOffSetWorld, ref ZU000000227.parent.ZU000000235, out MatVars._MatToWorld);
                        Matrix.Multiply(ref ZU000000234, ref MatVars._MatToWorld, out MatVars._MatToMul0);
                        Matrix.Multiply(ref MatVars._MatToMul0, ref ZU000000227.parent.ZU000000233, out MatVars._MatToMul1);
                    }

                    // The entity's own rotation is applied first, ahead of scale and all parent
                    // terms.
                    Matrix.Multiply(ref ZU000000235, ref MatVars._MatToMul1, out ZU000000012);

                    // The position is read back from the world matrix so children see a world
                    // position, and finalRotationMat is rebuilt from the Euler angles extracted
                    // from that matrix.
                    ZU000000035.X = ZU000000012.Translation.X;
                    ZU000000035.Y = ZU000000012.Translation.Y;
                    ZU000000035.Z = ZU000000012.Translation.Z;
                    Matrix.CreateTranslation(ref ZU000000035, out ZU000000233);
                    Angle.GetRotationFromMatrixInRad(ref ZU000000012, out MatVars._RotVect);
                    Matrix.CreateFromYawPitchRoll(MatVars._RotVect.Y, MatVars._RotVect.X, MatVars._RotVect.Z, out ZU000000227.finalRotationMat);
                }
                else
                {
                    // A root entity combines its own scale, rotation and translation matrices
                    // directly.
                    Math.MatMul3(out ZU000000012, ref ZU000000234, ref ZU000000235, ref ZU000000233);
                }
                ZU000000022 = true;
            }

            // Group bounds are transformed from frame 0's min and max with the current world
            // matrix on every Update, even when no flag was set.
            for (int a = 0; a < ZU000000502.Length; a++)
            {
                if (ZU000000502[a].transformedBoundings.enable)
                {
                    ZU000000502[a].transformedBoundings.TransformBounds(ref ZU000000012, ref ZU000000502[a].meshGroup._frames[0].ZU000000063.ZU000000005, ref ZU000000502[a].meshGroup._frames[0].ZU000000063.ZU000000006);
                }
            }

            if (ZU000000227.isParent)
            {
                // Each child gets the scale, position and rotation hooks in that order for the
                // flags set here, so its own Update runs against this entity's new matrices.
                foreach (Base3DEntity a in ZU000000227.children)
                {
                    if (ZU000000231)
                    {
                        a.ZU000000182();
                        a.ZU000000022 = true;
                    }
                    if (ZU000000230)
                    {
                        a.ZU000000181();
                        a.ZU000000022 = true;
                    }
                    if (ZU000000232)
                    {
                        a.ZU000000183();
                        a.ZU000000022 = true;
                    }
                }
            }

            // Clearing ZU000000503 here keeps later Updates from recopying the mesh bounds.
            ZU000000230 = ZU000000231 = ZU000000232 = ZU000000503 = false;
        }

        internal void UpdateFrame(float pElapseTimeMs)
        {
            int totalFramesPerSecond = UPS_FPS.ZU000000002;
            ModelMeshGroup mmg;
            EntityTextureAnimation eta;

            // Null groups and groups without materials are skipped.
            for (int a = 0; a < ZU000000502.Length; a++)
            {
                mmg = ZU000000502[a];
                if (mmg == null) continue;
                if (mmg.materials == null) continue;

                for (int b = 0; b < mmg.materials.Length; b++)
                {
                    eta = mmg.materials[b].ZU000000241;
                    if (mmg.materials[b].textureContent0 == null) continue;
                    if (!mmg.materials[b].textureContent0._isAnimated) continue;
                    // Only materials with a texture, an animated texture and the animation flag
                    // set get a UV update.
                    if (!mmg.materials[b].ZU000000241.ZU000000242) continue;

                    ZGLOBAL._D3DManager.UpdateUVMappingFrame(this, mmg.materials[b].ZU000000241);
                    // A UV update can destroy this entity, after which the remaining groups and
                    // the sorting are abandoned.
                    if (ZU000000106) return;
                }
            }

            // Depth keys are recomputed only when sorting is enabled and either the camera
            // matrices or this entity changed.
            if ((ZGLOBAL._Camera.matricesUpdated || ZU000000022) && ZGLOBAL._D3DManager.ZU000000238.enableTransparentSorting)
            {
                int oj = 0;
                int ts = 0;
                foreach (ModelMeshGroup group in ZU000000502)
                {
                    if (group == null) continue;
                    if (group.materials == null) continue;

                    foreach (Material mat in group.materials)
                    {
                        if (mat.renderState == RenderState.TRANSPARENT_ADDITIVE ||
                            mat.renderState == RenderState.TRANSPARENT_ALPHA_BLEND)
                        {
                            // Both bound corners are transformed to world space, and the negated
                            // distances are compared and the larger one kept. Distances of 10 and
                            // 14 become -10 and -14, so the key is -10.
                            Vector3.Transform(ref group.meshGroup._frames[oj].ZU000000063.ZU000000005, ref ZU000000012, out _PRED_MinWorldPos);
                            Vector3.Transform(ref group.meshGroup._frames[oj].ZU000000063.ZU000000006, ref ZU000000012, out _PRED_MaxWorldPos);
                            _PRED_MinDist2Cam = -FENREVIA.D3D.Line.Line3D.CreateDistance(ref ZGLOBAL._D3DManager.ZU000000244, ref _PRED_MinWorldPos);
                            _PRED_MaxDist2Cam = -FENREVIA.D3D.Line.Line3D.CreateDistance(ref ZGLOBAL._D3DManager.ZU000000244, ref _PRED_MaxWorldPos);

                            if (_PRED_MinDist2Cam > _PRED_MaxDist2Cam) mat.ZU000000239 = _PRED_MinDist2Cam;
                            else mat.ZU000000239 = _PRED_MaxDist2Cam;
                            // ts counts transparent materials across all groups, so the third one
                            // gets an extra 0.002, which keeps equal keys distinct.
                            mat.ZU000000239 += 0.001f * ts;
                            ts++;
                        }
                    }
                }
            }
        }
    }
}
