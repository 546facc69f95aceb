/*
 * Moves a 3D entity back and forth along a straight line between origin and destination, stepping
 * a fixed distance per processed update and snapping onto an endpoint once it lands close enough.
 * The first update places the entity at origin. After that, the _IsToOrigin flag picks the leg,
 * and each arrival flips the flag and swaps the entity's rotation. Moves can be spaced out with
 * deltaTime, which is counted against UPS_FPS._UPS.
 */
using System;
using FENREVIA.Components.Core;
using FENREVIA.D3D.Entity;
using Microsoft.Xna.Framework;

namespace FENREVIA.Components
{
    public class MoveBackAndForth : Component
    {
        /// <summary>
        /// The constructor never sets this, so it must be assigned before the first OnUpdate, which
        /// dereferences it.
        /// </summary>
        internal Base3DEntity _hEntity;
        public Vector3 origin = Vector3.Zero, 
            destination = Vector3.Zero,
            originRot = Vector3.Zero,
            destinationRot = Vector3.Zero;
        public float speed = 0;
        /// <summary>
        /// Count of UPS_FPS._UPS units to wait between moves; zero or less moves on every update.
        /// </summary>
        public int deltaTime = 0;
        public float distanceGoal = 0;
        private bool _IsInit = false;
        private bool _IsToOrigin = false;
        private Vector3 _Dir = Vector3.Zero;
        private Vector3 _NewPos = Vector3.Zero;
        private int _TargetTime = 0;
        public MoveBackAndForth(Vector3 origin, Vector3 destination,
            Vector3 originRot, Vector3 destinationRot,
            float speed, int deltaTime, float distanceGoal)
        {
            this.Type = ComponentType.MoveBackAndForth;
            this.origin = origin;
            this.destination = destination;
            this.speed = speed;
            this.deltaTime = deltaTime;
            this.distanceGoal = distanceGoal;
            this.originRot = originRot;
            this.destinationRot = destinationRot;
            _TargetTime = UPS_FPS._UPS + deltaTime;
        }

        internal override void OnUpdate(float elapseMs, object objTag)
        {
            if (!_IsInit)
            {
                _hEntity.Position(origin);
                // The outbound leg shows destinationRot; arriving at destination switches to
                // originRot, and arriving back at origin restores destinationRot.
                _hEntity.Rotation(destinationRot);
                _IsInit = true;
            }

            if (deltaTime > 0)
            {
                if (UPS_FPS._UPS < _TargetTime)
                {
                    return;
                }

                _TargetTime = UPS_FPS._UPS + deltaTime;
            }

            if (!_IsToOrigin)
            {
                _Dir = destination - origin;
                _Dir.Normalize();
                // Each step is speed units per processed update and ignores elapseMs. Example:
                // origin (0,0,0), destination (10,0,0), speed 3, distanceGoal 2 gives positions 3,
                // then 6, then 9; 9 is 1 from the goal, under 2, so the entity snaps to 10 and
                // turns back.
                _NewPos = _hEntity.Position() + _Dir * speed;

                if (Math.Abs(Vector3.Distance(_NewPos, destination)) < distanceGoal)
                {
                    _NewPos = destination;
                    _IsToOrigin = true;
                    _hEntity.Rotation(originRot);
                }

                _hEntity.Position(_NewPos);
            }
            else
            {
                _Dir = origin - destination;
                _Dir.Normalize();
                _NewPos = _hEntity.Position() + _Dir * speed;

                if (Math.Abs(Vector3.Distance(origin, _NewPos)) < distanceGoal)
                {
                    _NewPos = origin;
                    _IsToOrigin = false;
                    _hEntity.Rotation(destinationRot);
                }

                _hEntity.Position(_NewPos);
            }
        }

        internal override void OnDestroy()
        {
            base.OnDestroy();
            _hEntity = null;
        }
    }
}
