/*
 * Defines a dummy entity: a Base3DEntity with a component manager, whose naming and destruction go
 * through ZGLOBAL._DummyMngr and whose transform is rebuilt when position, scale or rotation is
 * flagged. ZU000000181, ZU000000182 and ZU000000183 each set one recalc flag and call
 * _RecalculatePositionAndCascadingToChildren. That method builds the translation, scale and
 * rotation matrices and, when there is a parent, composes them against the parent chain into
 * cummulatedTRS. It then passes position and rotation changes on to the children. Destroy only
 * asks the manager to remove the uid; the teardown itself is _CleanUp, reached through Release.
 */
using FENREVIA.D3D.Entity;
using Microsoft.Xna.Framework;
using FENREVIA.D3D.Core;


namespace FENREVIA.D3D.Dummy
{
    public class DummyEntity : Base3DEntity
    {
        internal FENREVIA.Components.Core.ModelBaseComponentMngr componentMngr;

        /// <summary>
        /// Starts undestroyed at pPos with a new component manager built around this entity. The
        /// box coefficients are ±1 on X and Y and ±0.1 on Z, and the relation points back at this
        /// entity.
        /// </summary>
        internal DummyEntity(Vector3 pPos) 
        {
            type = EntityType.Dummy;
            _destroyed = false;
            localPos = pPos;
            this.componentMngr = new Components.Core.ModelBaseComponentMngr(this);

            minCoef = new Vector3(-1.0f, -1.0f, -0.1f);
            maxCoef = new Vector3(1.0f, 1.0f, 0.1f);
            
            this.relation.entity = this; 
        }

        /// <summary>
        /// Returns at once if already destroyed. Parent and child links are removed through
        /// relation before relation is set to null. The component manager is cleared, cleaned up
        /// and released before the destroyed flag is set.
        /// </summary>
        internal void _CleanUp()
        {
            if (_destroyed) return;

            if (this.relation.hasParent) this.relation.RemoveMeFromParent();
            if (this.relation.hasChildren) this.relation.ClearChildren();
            this.relation = null;

            this.componentMngr.Clear(); this.componentMngr._CleanUp(); this.componentMngr = null;
            _destroyed = true;
        }

        /// <summary>
        /// Does no teardown itself: it hands the uid to the manager. An already destroyed entity is
        /// ignored.
        /// </summary>
        public override void Destroy()
        {
            if (_destroyed) return;
            ZGLOBAL._DummyMngr.Remove(uid);
        }

        public bool IsDestroyed
        {
            get { return _destroyed; }
        }

        public FENREVIA.Components.Core.ModelBaseComponentMngr ComponentMngr
        {
            get
            {
                return this.componentMngr;
            }
        }

        public uint UID
        {
            get { return uid; }
        }

        public string name
        {
            get { return nameTag; }
            // Assigning the current name does nothing. Any other value goes with this uid to
            // GetUniqueName, and the stored tag is whatever that returns, not value itself.
            set
            {
                if (nameTag == value) return;
                nameTag = ZGLOBAL._DummyMngr.GetUniqueName(value, uid);
            }
        }
        
        /// <summary>
        /// Marks position as changed and recalculates at once. The two methods below do the same
        /// for scale and rotation.
        /// </summary>
        internal override void ZU000000181() 
        { 
            recalcPos = true;
            _RecalculatePositionAndCascadingToChildren();
        }

        internal override void ZU000000182() 
        { 
            recalcScale = true;
            _RecalculatePositionAndCascadingToChildren();
        }

        internal override void ZU000000183() 
        { 
            recalcRot = true;
            _RecalculatePositionAndCascadingToChildren();
        }
        
        /// <summary>
        /// Rebuilds only the matrices whose flag is set, then, if any flag was set, the combined
        /// cummulatedTRS. The flags are cleared only at the end because the children loop reads
        /// recalcPos and recalcRot. A change to scale alone is not passed on to children.
        /// </summary>
        internal void _RecalculatePositionAndCascadingToChildren()
        {
            // With a parent, translationMatrix is instead rebuilt from the composed matrix further
            // down.
            if (recalcPos && !this.relation.hasParent)
            {
                Matrix.CreateTranslation(ref localPos, out translationMatrix);
            }

            if (recalcScale)
            {
                Matrix.CreateScale(ref localScale, out scaleMatrix);
            }

            if (recalcRot)
            {
                // localAngle is in degrees, with Y as yaw, X as pitch and Z as roll; for example,
                // (0,90,0) gives a yaw of π/2.
                Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(localAngle.Y), MathHelper.ToRadians(localAngle.X), MathHelper.ToRadians(localAngle.Z), out rotationMatrix);
            }

            Vector3 offSetPos, offSetRot;
            if (recalcPos || recalcScale || recalcRot)
            {
                if (this.relation.hasParent)
                {
                    // Deeper than one level: the offsets of this entity and of every ancestor up
                    // to the root are summed. The result is composed against the root's rotation
                    // and translation, not the direct parent's.
                    if (this.relation.parent.relation.hasParent)
                    {
                        // include offset in pos/rot recalc 
                        offSetPos = this.relation.positionOffset;
                        offSetRot = new Vector3(MathHelper.ToRadians(this.relation.rotationOffset.X), MathHelper.ToRadians(this.relation.rotationOffset.Y), MathHelper.ToRadians(this.relation.rotationOffset.Z));
                        Base3DEntity mT = this.relation.parent;
                        // Walks up until an entity with no parent. The root's offsets are added
                        // before the break, and mT ends at the root. Example: an own position
                        // offset of (1,0,0) under a parent with (0,2,0), whose root has (0,0,3),
                        // sums to (1,2,3).
                        while(true)
                        {
                            if (mT.relation.positionOffset.X != 0) offSetPos.X += mT.relation.positionOffset.X;
                            if (mT.relation.positionOffset.Y != 0) offSetPos.Y += mT.relation.positionOffset.Y;
                            if (mT.relation.positionOffset.Z != 0) offSetPos.Z += mT.relation.positionOffset.Z;

                            if (mT.relation.rotationOffset.X != 0) offSetRot.X += MathHelper.ToRadians(mT.relation.rotationOffset.X);
                            if (mT.relation.rotationOffset.Y != 0) offSetRot.Y += MathHelper.ToRadians(mT.relation.rotationOffset.Y);
                            if (mT.relation.rotationOffset.Z != 0) offSetRot.Z += MathHelper.ToRadians(mT.relation.rotationOffset.Z);

                            if (mT.relation.hasParent)
                            {
                                mT = mT.relation.parent;
                            } else break;
                        }

                        Matrix.CreateTranslation(ref offSetPos, out MatVars._MatPosOffSetToParent);
                        Matrix.CreateFromYawPitchRoll(offSetRot.Y, offSetRot.X, offSetRot.Z, out MatVars._MatRotOffSetToParent);
                        // add this offset into the calculation for this entity only
                        Matrix.Multiply(ref MatVars._MatPosOffSetToParent, ref MatVars._MatRotOffSetToParent, out MatVars._MatPosRotOffSetWorld);
                        Matrix.Multiply(ref MatVars._MatPosRotOffSetWorld, ref mT.rotationMatrix, out MatVars._MatToWorld);
                        Matrix.Multiply(ref scaleMatrix, ref MatVars._MatToWorld, out MatVars._MatToMul0);
                        Matrix.Multiply(ref MatVars._MatToMul0, ref mT.translationMatrix, out MatVars._MatToMul1);
                    }
                    else
                    {
                        // direct child from root, it has no rotation state
                        Matrix.CreateTranslation(ref this.relation.positionOffset, out MatVars._MatPosOffSetToParent);
                        Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(this.relation.rotationOffset.Y), MathHelper.ToRadians(this.relation.rotationOffset.X), MathHelper.ToRadians(this.relation.rotationOffset.Z), out MatVars._MatRotOffSetToParent);
                        Matrix.Multiply(ref MatVars._MatPosOffSetToParent, ref MatVars._MatRotOffSetToParent, out MatVars._MatPosRotOffSetWorld);
                        if (this.relation.parent.relation.hasParent)
                        {
                            Matrix.Multiply(ref MatVars._MatPosRotOffSetWorld, ref this.relation.cummRot, out MatVars._MatToWorld);
                        }
                        else
                        {
                            Matrix.Multiply(ref MatVars._MatPosRotOffSetWorld, ref this.relation.parent.rotationMatrix, out MatVars._MatToWorld);
                        }
                        Matrix.Multiply(ref scaleMatrix, ref MatVars._MatToWorld, out MatVars._MatToMul0);
                        Matrix.Multiply(ref MatVars._MatToMul0, ref this.relation.parent.translationMatrix, out MatVars._MatToMul1);
                    }

                    // Own rotation comes first, so with XNA's row vectors the product applies
                    // rotation, scale, offset translation, offset rotation, then the reference
                    // rotation and translation. Its translation part overwrites localPos, which
                    // then holds the world position.
                    Matrix.Multiply(ref rotationMatrix, ref MatVars._MatToMul1, out cummulatedTRS);
                    localPos.X = cummulatedTRS.Translation.X;
                    localPos.Y = cummulatedTRS.Translation.Y;
                    localPos.Z = cummulatedTRS.Translation.Z;
                    Matrix.CreateTranslation(ref localPos, out translationMatrix);
                    FENREVIA.Helper.Angle.GetRotationFromMatrixInRad(ref this.cummulatedTRS, out MatVars._RotVect);
                    Matrix.CreateFromYawPitchRoll(MatVars._RotVect.Y, MatVars._RotVect.X, MatVars._RotVect.Z, out this.relation.cummRot);
                    this.relation.cummRot = this.relation.parent.rotationMatrix;
                }
                else
                {
                    // has no parent
                    Helper.Math.MatMul3(out cummulatedTRS, ref scaleMatrix, ref rotationMatrix, ref translationMatrix);
                }

                // Set here and not cleared in this method, so later calls also refresh minCoef and
                // maxCoef.
                wordViewInvert = true;
            }

            if (wordViewInvert)
            {
                // The coefficients mirror the scale; for example, localScale (2,3,1) gives minCoef
                // (−2,−3,−1) and maxCoef (2,3,1).
                minCoef = new Vector3(-localScale.X, -localScale.Y, -localScale.Z); 
                maxCoef = new Vector3(localScale.X, localScale.Y, localScale.Z); 
            }
            
            // handle children
            if (this.relation.hasChildren)
            {
                // Each child reruns its own recalculation, which cascades further down. This comes
                // after all use of the MatVars scratch matrices, which the children's calls
                // overwrite.
                foreach (var comp in this.relation.childrenList)
                {
                    if (recalcPos) comp.ZU000000181();
                    if (recalcRot) comp.ZU000000183();
                }
            }

            recalcPos = recalcScale = recalcRot = false;
        }

        internal void _UpdateEntity(float pElapseTimeMs)
        {
        }

        // the names DummyMngr calls
        internal void Release() { _CleanUp(); }
        internal void Refresh(float pElapseTimeMs) { _UpdateEntity(pElapseTimeMs); }
        /// <summary>
        /// Returns the field by reference, so a caller can read or replace the manager directly.
        /// </summary>
        internal ref FENREVIA.Components.Core.ModelBaseComponentMngr _componentMngr => ref componentMngr;
    }
}
