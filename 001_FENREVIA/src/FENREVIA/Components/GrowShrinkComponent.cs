/*
 * Animates an entity's scale, moving each axis back and forth between ScaleMin and ScaleMax at a
 * per-millisecond rate. Options can stop an axis at either end, snap it back to the minimum after
 * it reaches the maximum, hide the entity at the maximum, or fade a quad entity while it grows.
 * _hEntity must be set before Initialize runs CheckGrowSign, which picks each axis's starting
 * direction. OnUpdate then steps X, Y and Z independently, and OnDestroy drops the entity
 * reference.
 */
using System;
using FENREVIA.Components.Core;
using FENREVIA.D3D.Entity;
using FENREVIA.D3D.Quad;
using Microsoft.Xna.Framework;

namespace FENREVIA.Components
{
    public class GrowShrinkComponent : Component
    {
        /// <summary>
        /// Owning entity. Its scale is read through scale and written through scaleX, scaleY and
        /// scaleZ.
        /// </summary>
        internal Base3DEntity _hEntity;
        /// <summary>
        /// ScaleAmt is a rate per millisecond for each axis. Any component that is zero or negative
        /// leaves that axis untouched.
        /// </summary>
        public Vector3 ScaleAmt, ScaleMin, ScaleMax;
        public bool StopOnGrow, StopOnShrink, RevertToShrinkOnGrow;
        /// <summary>
        /// Subtracted from a quad's opacity on each update in which _OpaGrow ends up true.
        /// </summary>
        public float OpacityReducerOnGrow = 0;
        public bool disableVisibilityOnGrow = false;
        public bool disableVisibilityOnShrink = false;

        /// <summary>
        /// Per-axis direction: true means the axis is growing. The Stop flags freeze an axis for
        /// good.
        /// </summary>
        private bool _XGrow = true, _YGrow = true, _ZGrow = true;
        private bool _XStop = false, _YStop = false, _ZStop = false;
        /// <summary>
        /// Shared by all three axes and never reset at the start of an update. Any growing axis
        /// sets it, and any axis reaching its maximum clears it, so the last such event in X, Y, Z
        /// order wins.
        /// </summary>
        private bool _OpaGrow = false;

        public GrowShrinkComponent(Vector3 scaleMin, Vector3 scaleMax, Vector3 scaleAmount,
            bool stopOnGrow, bool stopOnShrink, bool revertToShrinkOnGrow, float opacityReducerOnGrow)
        {
            Type = ComponentType.GrowShrink;
            ScaleMin = scaleMin;
            ScaleMax = scaleMax;
            ScaleAmt = scaleAmount;
            StopOnGrow = stopOnGrow;
            StopOnShrink = stopOnShrink;
            RevertToShrinkOnGrow = revertToShrinkOnGrow;
            OpacityReducerOnGrow = opacityReducerOnGrow;
        }

        /// <summary>
        /// Same as the main constructor, but with no opacity fade.
        /// </summary>
        public GrowShrinkComponent(Vector3 scaleMin, Vector3 scaleMax, Vector3 scaleAmount,
            bool stopOnGrow, bool stopOnShrink, bool revertToShrinkOnGrow)
            : this(scaleMin, scaleMax, scaleAmount, stopOnGrow, stopOnShrink, revertToShrinkOnGrow, 0f)
        {
        }

        // Initialize (the manager calls it once the owner entity is set)
        internal void Initialize() { CheckGrowSign(); }

        /// <summary>
        /// An enabled axis that starts above its minimum shrinks first. For example, a scale of 1.5
        /// with a minimum of 1 starts by shrinking. An axis at or below its minimum starts by
        /// growing.
        /// </summary>
        internal void CheckGrowSign()
        {
            if (ScaleAmt.X > 0)
            {
                if (_hEntity.scale.X > ScaleMin.X)
                    _XGrow = false;
            }

            if (ScaleAmt.Y > 0)
            {
                if (_hEntity.scale.Y > ScaleMin.Y)
                    _YGrow = false;
            }

            if (ScaleAmt.Z > 0)
            {
                if (_hEntity.scale.Z > ScaleMin.Z)
                    _ZGrow = false;
            }
        }

        /// <summary>
        /// Each step is ScaleAmt times elapseMs. For example, a rate of 0.001 over a 16 ms frame
        /// moves the axis by 0.016.
        /// </summary>
        internal override void OnUpdate(float elapseMs, object objTag)
        {
            if (ScaleAmt.X > 0 && !_XStop)
            {
                if (_XGrow)
                {
                    _hEntity.scaleX += ScaleAmt.X * elapseMs;
                    _OpaGrow = true;

                    // Overshoot is clamped so the axis lands exactly on ScaleMax.
                    if (_hEntity.scale.X >= ScaleMax.X)
                    {
                        _hEntity.scaleX = ScaleMax.X;
                        _XGrow = false;
                        _OpaGrow = false;

                        // Hiding freezes the axis and disables the entity, whatever StopOnGrow
                        // says.
                        if (disableVisibilityOnGrow)
                        {
                            _XStop = true;
                            _hEntity.visible = _hEntity.enable = false;
                        }

                        if (StopOnGrow)
                        {
                            _XStop = true;
                        }
                        else
                        {
                            // The axis snaps to its minimum while its direction stays "shrinking".
                            // On the next update it drops below the minimum, is clamped back to
                            // it, and turns to growing. The result is a sawtooth that spends one
                            // frame at the minimum.
                            if (RevertToShrinkOnGrow)
                                _hEntity.scaleX = ScaleMin.X;
                        }
                    }
                }
                else
                {
                    _hEntity.scaleX -= ScaleAmt.X * elapseMs;

                    // Reaching the minimum turns the axis back to growing, unless StopOnShrink
                    // freezes it there.
                    if (_hEntity.scale.X <= ScaleMin.X)
                    {
                        _hEntity.scaleX = ScaleMin.X;
                        _XGrow = true;
                        if (StopOnShrink)
                            _XStop = true;
                    }
                }
            }

            // Y follows exactly the same rules as X.
            if (ScaleAmt.Y > 0 && !_YStop)
            {
                if (_YGrow)
                {
                    _hEntity.scaleY += ScaleAmt.Y * elapseMs;
                    _OpaGrow = true;

                    if (_hEntity.scale.Y >= ScaleMax.Y)
                    {
                        _hEntity.scaleY = ScaleMax.Y;
                        _YGrow = false;
                        _OpaGrow = false;

                        if (disableVisibilityOnGrow)
                        {
                            _YStop = true;
                            _hEntity.visible = _hEntity.enable = false;
                        }

                        if (StopOnGrow)
                        {
                            _YStop = true;
                        }
                        else
                        {
                            if (RevertToShrinkOnGrow)
                                _hEntity.scaleY = ScaleMin.Y;
                        }
                    }
                }
                else
                {
                    _hEntity.scaleY -= ScaleAmt.Y * elapseMs;

                    if (_hEntity.scale.Y <= ScaleMin.Y)
                    {
                        _hEntity.scaleY = ScaleMin.Y;
                        _YGrow = true;
                        if (StopOnShrink)
                            _YStop = true;
                    }
                }
            }

            // Z follows exactly the same rules as X.
            if (ScaleAmt.Z > 0 && !_ZStop)
            {
                if (_ZGrow)
                {
                    _hEntity.scaleZ += ScaleAmt.Z * elapseMs;
                    _OpaGrow = true;

                    if (_hEntity.scale.Z >= ScaleMax.Z)
                    {
                        _hEntity.scaleZ = ScaleMax.Z;
                        _ZGrow = false;
                        _OpaGrow = false;

                        if (disableVisibilityOnGrow)
                        {
                            _ZStop = true;
                            _hEntity.visible = _hEntity.enable = false;
                        }

                        if (StopOnGrow)
                        {
                            _ZStop = true;
                        }
                        else
                        {
                            if (RevertToShrinkOnGrow)
                                _hEntity.scaleZ = ScaleMin.Z;
                        }
                    }
                }
                else
                {
                    _hEntity.scaleZ -= ScaleAmt.Z * elapseMs;

                    if (_hEntity.scale.Z <= ScaleMin.Z)
                    {
                        _hEntity.scaleZ = ScaleMin.Z;
                        _ZGrow = true;
                        if (StopOnShrink)
                            _ZStop = true;
                    }
                }
            }

            // Only quad entities are faded. Other entity types keep their opacity.
            if (OpacityReducerOnGrow > 0)
            {
                if (_OpaGrow)
                {
                    if (_hEntity.EntityType == D3D.Entity.EntityType.Quad)
                    {
                        QuadEntity qEntity = (_hEntity as QuadEntity);
                        // The reduction is applied once per update and is not scaled by elapseMs.
                        qEntity.Material.Opacity -= OpacityReducerOnGrow;
                    }
                }
                else
                {
                    if (_hEntity.EntityType == D3D.Entity.EntityType.Quad)
                    {
                        QuadEntity qEntity = (_hEntity as QuadEntity);
                        // Whenever _OpaGrow is false, opacity is set straight back to full.
                        qEntity.Material.Opacity = 1f;
                    }
                }
            }
        }

        internal override void OnDestroy()
        {
            base.OnDestroy();
            // Cleared after base cleanup. Every update path dereferences _hEntity, so the
            // component must not be updated after this.
            _hEntity = null;
        }
    }
}
