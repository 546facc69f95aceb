/*
 * Spins a 3D entity continuously by adding each axis rate times the update's elapsed milliseconds
 * to its rotX, rotY and rotZ, or subtracting it when clockwise is set. Unlike the movement
 * components, the change scales with elapseMs rather than being a fixed step per update.
 */
using System;
using FENREVIA.Components.Core;
using FENREVIA.D3D.Entity;
using Microsoft.Xna.Framework;

namespace FENREVIA.Components
{
    public class RotationComponent : Component
    {
        /// <summary>
        /// The constructor leaves this null, so it must be assigned before the first OnUpdate.
        /// </summary>
        internal Base3DEntity _hEntity;
        public Vector3 rotation = Vector3.Zero;
        public bool clockwise = false;
        public RotationComponent(float rotationValueX, float rotationValueY, float rotationValueZ, bool clockwise)
        {
            this.Type = ComponentType.Rotation;
            this.clockwise = clockwise;
            rotation.X = rotationValueX;
            rotation.Y = rotationValueY;
            rotation.Z = rotationValueZ;
        }

        internal override void OnUpdate(float elapseMs, object objTag)
        {
            // A zero or negative rate on an axis skips that axis, so reversing direction comes
            // only from clockwise.
            if (clockwise)
            {
                if (rotation.Y > 0)
                    _hEntity.rotY -= rotation.Y * elapseMs;
                if (rotation.X > 0)
                    _hEntity.rotX -= rotation.X * elapseMs;
                if (rotation.Z > 0)
                    _hEntity.rotZ -= rotation.Z * elapseMs;
            }
            else
            {
                if (rotation.Y > 0)
                    _hEntity.rotY += rotation.Y * elapseMs;
                if (rotation.X > 0)
                    _hEntity.rotX += rotation.X * elapseMs;
                if (rotation.Z > 0)
                    _hEntity.rotZ += rotation.Z * elapseMs;
            }
        }

        internal override void OnDestroy()
        {
            base.OnDestroy();
            _hEntity = null;
        }
    }
}
