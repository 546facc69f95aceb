/*
 * Holds a camera's position and target, moves them along X, Y and Z, and rebuilds the camera state
 * matrices after every change. Reset stores the starting point and the Z zoom limits, nudges the
 * camera with MoveUp, MoveRight and ZoomIn, then calls Update. Each move method shifts the
 * position, copies that axis into the target and calls Update. Update rebuilds the world, view and
 * combined matrices and flags the frustum as changed.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using FENREVIA.D3D.Utilities;
using FENREVIA.Helper;

namespace FENREVIA.D3D.Camera
{
    /// <summary>
    /// The camera component built specifically for the 3D game.
    /// 
    /// Porting Notes: 
    ///     The camera is based on the codes from the xnafinalengine library which originated from here (viewed on Dec. 17th, 2015):
    ///     http://www.xnawiki.com/index.php/3D%E7%9B%B8%E6%9C%BA%E6%8E%A7%E5%88%B6
    /// </summary>
    public class CameraOrthographic : CameraBase
    {
        #region Fields
        bool _IsFirstTime = true;
        bool _NeedUpdate = true;
        Vector3 _InitialPosition;
        /// <summary>
        /// Absolute Z bounds, derived in Reset from the start Z and the two offsets.
        /// </summary>
        internal float _ZoomMaxPosZ;
        internal float _ZoomMinPosZ;
        internal float _ZoomInMaxOffset;
        internal float _ZoomOutMaxOffset;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public CameraOrthographic ()
        {
            this._CameraType = CameraType.Orthographic;
        }

        #region Methods
        /// <summary>
        /// Reset the camera
        /// </summary>
        /// <param name="position">The position of the camera.</param>
        /// <param name="zoomInOffset">The maximum zoom in offset of the camera.</param>
        /// <param name="zoomOutOffset">The maximum zoom out offset of the camera.</param>
        public void Reset(Vector3 position, float zoomInOffset, float zoomOutOffset)
        {
            _InitialPosition = position;
            _ZoomInMaxOffset = zoomInOffset;
            _ZoomOutMaxOffset = zoomOutOffset;
            // With the default Reset (Z 200, offsets 100 and 100) this gives _ZoomMaxPosZ 300 and
            // _ZoomMinPosZ 100.
            _ZoomMaxPosZ = position.Z + _ZoomInMaxOffset;
            _ZoomMinPosZ = position.Z - _ZoomOutMaxOffset;

            this._Position = position;
            // make a new target
            this._Target.Z = _Position.Z + 100;

            // Each tiny step runs Update on its own. The net shift is Y +0.01, X -0.01 and Z
            // -0.01.
            this.MoveUp(0.01f);
            this.MoveRight(0.01f);
            this.ZoomIn(0.01f);
            Update();
        }

        /// <summary>
        /// Returns the lower Z bound, start Z minus the zoom-out offset.
        /// </summary>
        public float ZoomMaxPosZ()
        {
            return _ZoomMinPosZ;
        }

        /// <summary>
        /// Returns the upper Z bound, start Z plus the zoom-in offset.
        /// </summary>
        public float ZoomMinPosZ()
        {
            return _ZoomMaxPosZ;
        }

        internal override void Reset()
        {
            // Starts at Z 200 with 100 units of travel each way.
            this.Reset(new Vector3(0, 0, 200), 100, 100);
        }

        public void MoveUp(float thrustAmount)
        {
            this._Position.Y += thrustAmount;
            this._Target.Y = this._Position.Y;
            Update();
        }

        public void MoveDown(float thrustAmount)
        {
            this._Position.Y -= thrustAmount;
            this._Target.Y = this._Position.Y;
            Update();
        }

        /// <summary>
        /// Lowers X. MoveLeft raises it.
        /// </summary>
        public void MoveRight(float thrustAmount)
        {
            this._Position.X -= thrustAmount;
            this._Target.X = this._Position.X;
            Update();
        }

        public void MoveLeft(float thrustAmount)
        {
            this._Position.X += thrustAmount;
            this._Target.X = this._Position.X;
            Update();
        }

        public void ZoomOut(float thrustAmount)
        {
            float newZ = this._Position.Z + thrustAmount;
            // The bound is tested on the current Z, not newZ, so one step can pass it. For
            // example, Z 299 with limit 300 and thrust 5 lands at 304, and later calls return
            // early.
            if (this._Position.Z > this._ZoomMaxPosZ) return;
            this._Position.Z = newZ;
            // Keeps the target 100 units ahead along +Z.
            this._Target.Z = this._Position.Z + 100;
            Update();
        }

        public void ZoomIn(float thrustAmount)
        {
            float newZ = this._Position.Z - thrustAmount;
            // Same pre-step test: Z 101 with limit 100 and thrust 5 lands at 96.
            if (this._Position.Z < this._ZoomMinPosZ) return;
            this._Position.Z = newZ;
            this._Target.Z = this._Position.Z + 100;
            Update();
        }

        internal void Update()
        {
            this._NeedUpdate = true;

            // matrix
            // position, pitch, yaw, roll
            Matrix.CreateTranslation(ref this._Position, out this._Translation);
            this._Rotation = Matrix.Identity;
            Matrix.CreateRotationZ(this._Euler.Z, out this._RotationZ);
            Matrix.CreateRotationY(this._Euler.Y, out this._RotationY);
            Matrix.CreateRotationX(this._Euler.X, out this._RotationX);
            // camera orientation
            this._Rotation = Helper.Math.MatMul3(ref this._RotationZ, ref this._RotationY, ref this._RotationX);
            // XNA composes matrices with row vectors, so the translation is applied before the
            // rotation.
            this._CameraStateMatrix.World = this._Translation * this._Rotation;

            // camera view, new the viewport pixels
            Vector2 v;
            v.X = ZGLOBAL._3GD.Viewport.Width * 0.5f;
            v.Y = ZGLOBAL._3GD.Viewport.Height * 0.5f;
            // The view looks along +Z from the viewport centre with -Y as up, independent of
            // _Position.
            this._CameraStateMatrix.View = Matrix.CreateLookAt(new Vector3(v, 0),
               new Vector3(v, 1), new Vector3(0, -1, 0));
            // Projection is read here and not built, so it must be set before Update runs.
            Matrix.Multiply(ref this._CameraStateMatrix.View, ref this._CameraStateMatrix.Projection,
                out this._CameraStateMatrix.Matrix);
            this._CameraStateRender.Matrix = _CameraStateMatrix.Matrix;
            // frustum
            this._CameraStateFrustum.Center = this._Position;
            // The frustum is centred on the camera position, and the flag marks it for
            // recomputation.
            this._FrustumChanged = true;
        }
        #endregion
    }
}
