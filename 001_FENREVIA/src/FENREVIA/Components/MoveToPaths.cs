/*
 * Walks a 3D entity through a list of waypoints one segment at a time, advancing a fixed distance
 * per processed update. Each segment runs from _CurrentPath to _TargetPath. Once the entity snaps
 * onto the target, _DoneTarget is set, and the next processed update picks the following segment
 * instead of moving. At the end, the walk either restarts from the first point or, with loop set,
 * wraps the index so the entity travels back to the first point. Optional per-waypoint rotations
 * come from Rotpaths.
 */
using System;
using Microsoft.Xna.Framework;
using FENREVIA.Components.Core;
using FENREVIA.D3D.Entity;

namespace FENREVIA.Components
{
    public class MoveToPaths : Component
    {
        internal Base3DEntity _hEntity;
        private bool _IsReachLastTargetPath = false;
        public bool IsReachLastTargetPath
        {
            get { return _IsReachLastTargetPath; }
        }

        public Vector3[] paths = null;
        /// <summary>
        /// Indexed like paths; an entry is applied when its waypoint becomes the target. The
        /// constructor leaves it null, so it only has an effect once set afterwards.
        /// </summary>
        public Vector3[] Rotpaths = null;
        public bool autoRotate = false;
        public bool loop = false;

        public float speed = 1;
        public float distanceToReach = 1;
        public int deltaTime = 1;

        private Vector3 _CurrentPath = Vector3.Zero;
        private Vector3 _TargetPath = Vector3.Zero;
        private int _TargetPathIdx = 0;
        private bool _DoneTarget = false;
        private int _TargetTime = 0;
        private Vector3 _Dir = Vector3.Zero;
        private Vector3 _NewPos = Vector3.Zero;

        public MoveToPaths(Vector3[] paths, bool autoRotate, bool loop, float speed, int deltaTime, float distanceToReach)
        {
            if (paths.Length < 2)
                throw new Exception("MoveToPaths component : Paths should be more than or equal to 2");

            this.Type = ComponentType.MoveToPaths;
            // Copies the caller's points so later writes to the passed array do not change the
            // route.
            this.paths = new Vector3[paths.Length];

            for (int i = 0; i < this.paths.Length; i++)
                this.paths[i] = paths[i];

            this.autoRotate = autoRotate;
            this.loop = loop;
            this.speed = speed;
            this.deltaTime = deltaTime;
            this.distanceToReach = distanceToReach;

            _IsReachLastTargetPath = false;
            _TargetPathIdx = 1;
            _DoneTarget = false;
            _CurrentPath = paths[0];
            _TargetPath = paths[1];
            // Rotpaths is still null at this point, so this call does nothing and never touches
            // the unassigned _hEntity.
            RotateToTarget();
            _TargetTime = UPS_FPS._UPS + deltaTime;
        }

        void RotateToTarget()
        {
            if (Rotpaths != null)
            {
                if(_TargetPathIdx < Rotpaths.Length)
                {
                    _hEntity.Rotation(Rotpaths[_TargetPathIdx]);
                }
            }
        }

        internal override void OnUpdate(float elapseMs, object objTag)
        {
            if (deltaTime > 0)
            {
                if (UPS_FPS._UPS < _TargetTime)
                {
                    return;
                }

                _TargetTime = UPS_FPS._UPS + deltaTime;
            }

            if (!_DoneTarget)
            {
                _Dir = _TargetPath - _CurrentPath;
                _Dir.Normalize();
                _NewPos = _hEntity.Position() + _Dir * speed;

                if (Math.Abs(Vector3.Distance(_NewPos, _TargetPath)) < distanceToReach)
                {
                    _NewPos = _TargetPath;
                    _DoneTarget = true;
                }

                _hEntity.Position(_NewPos);
            }
            else
            {
                // This branch runs one processed update after arrival, so the entity stands still
                // for that update. With three points and loop on, the target index goes 1, 2, 0,
                // 1.
                _IsReachLastTargetPath = _TargetPathIdx == paths.Length - 1;
                if (!loop)
                {
                    if (_IsReachLastTargetPath && _DoneTarget)
                    {
                        _IsReachLastTargetPath = false;
                        _TargetPathIdx = 1;
                        _DoneTarget = false;
                        _CurrentPath = paths[0];
                        _TargetPath = paths[1];
                        RotateToTarget();
                        // Without loop, arriving at the last point makes the entity jump straight
                        // back to paths[0] instead of walking back.
                        _hEntity.Position(_CurrentPath);
                        
                        return;
                    }
                }

                _TargetPathIdx++;
                // This wrap is reached only with loop on, because the non-loop case returns above
                // at the last index.
                if ( _TargetPathIdx >= paths.Length)
                    _TargetPathIdx = 0;

                _CurrentPath = _TargetPath;
                _TargetPath = paths[_TargetPathIdx];
                _DoneTarget = false;
                RotateToTarget();
            }
        }

        internal override void OnDestroy()
        {
            base.OnDestroy();
            _hEntity = null;
        }
    }
}
