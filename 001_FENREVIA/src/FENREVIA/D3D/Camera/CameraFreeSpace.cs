/*
 * Moves and turns a free 3D camera by routing every command through a CameraTargetLookAt that owns
 * the pose. Each public move, strafe or rotate call sets one input flag on the target and then
 * runs UpdateMatrices. That lets the target apply and clear the flag, places the eye from the
 * target, and rebuilds the world, view and combined matrices, the frustum and the bounding sphere.
 * The base Initialize must run before any of these calls, since the matrix set and frustum are
 * only created there. Step sizes come from the thrust properties, which stay zero until assigned.
 */
#region "Using directives"

using Microsoft.Xna.Framework;

#endregion "Using directives"

namespace FENREVIA.D3D.Camera
{
    /// <summary>
    /// it is used for allowing movment in 3D space
    /// It's used for debugging and tasks which require "Free Space Camera"
    /// </summary>
    public class CameraFreeSpace : CameraBase
    {
        #region "Attribute"

        /// <summary>
        /// Holds position, direction, up vector and input flags, with a back-reference to this
        /// camera; its Update writes this camera's targetRotationMatrix and cameraRotation.
        /// </summary>
        internal CameraTargetLookAt target;

        private Matrix orientationMatrix = Matrix.Identity;
        private Vector3 targetDirection;
        private Vector3 targetPosition;

        private Vector3 eyePosition;
        // used for each camera
        private Vector3 eyeOffset;
        private Vector3 lookAtOffset;

        private bool positionChanged = false;
        private bool rotationChanged = false;

        #endregion "Attribute"

        #region "Methods"

        #region "Constructor"

        /// <summary>
        /// initializes a new instance of camera class to be used in 3D
        /// space.
        /// </summary>
        public CameraFreeSpace()
            : base()
        {
            // Set before Initialize is called, because Initialize and UpdateProjection branch on
            // the type; FreeSpaceView selects the perspective projection.
            this.cameraType = CameraType.FreeSpaceView;

            //Setup the CameraTarget class

            this.target = new CameraTargetLookAt(this);

            //Setup the CameraInformation class

            this.ResetDefaults();
        }

        #endregion "Constructor"

        #region "ResetDefaults"

        /// <summary>
        /// The two positions set here are replaced on the next UpdateMatrices, which derives the
        /// eye from the target position and eyeOffset.
        /// </summary>
        internal override void ResetDefaults()
        {
            eyeOffset = new Vector3(0, 0, 10);

            lookAtOffset = new Vector3(0, 0, 0);

            eyePosition = new Vector3(0, 10, -100);
            this.cameraPosition = new Vector3(0, 10, -100);
        }

        #endregion "ResetDefaults"

        #region "reset"

        /// <summary>
        /// Resets the camera to the default value
        /// on all it's motion accross the 3d space
        /// </summary>
        public void Reset()
        {
            // Initialize rebuilds the base state from the stored size and also calls
            // ResetDefaults. The target then returns to the origin facing -Z, and the final update
            // places the eye from that fresh target.
            this.Initialize((int)this.cameraWidth, (int)this.cameraHeight);
            this.target.Reset();

            this.ResetDefaults();
            this.UpdateMatrices();
        }

        #endregion "reset"

        #region "methods"

        /// <summary>
        /// Angle in radians applied per rotate step. This and the other two thrust amounts are zero
        /// until assigned, so moves and turns do nothing before then.
        /// </summary>
        public float RotationThrustAmount
        {
            get { return target.rotationThrustAmount; }
            set { target.rotationThrustAmount = value; }
        }

        public float MoveThrustAmount
        {
            get { return target.moveThrustAmount; }
            set { target.moveThrustAmount = value; }
        }

        public Vector3 Direction()
        {
            return this.target.direction;
        }

        public float StraifThrustAmount
        {
            get { return target.strafeThrustAmount; }
            set { target.strafeThrustAmount = value; }
        }

        public void LookRotateUpward()
        {
            this.target.rotateUp = true;
            rotationChanged = true;

            this.UpdateMatrices();
        }

        /// <summary>
        /// Each step must set the flag again because the target clears all input at the end of
        /// every Update. n steps turn by n times the rotation amount, and zero or negative counts
        /// do nothing.
        /// </summary>
        public void LookRotateUpward(int moveCounts)
        {
            if (moveCounts <= 0)
                return;

            for (int count = 0; count < moveCounts; count++)
            {
                this.target.rotateUp = true;
                rotationChanged = true;

                this.UpdateMatrices();
            }
        }

        public void LookRotateDownward()
        {
            this.target.rotateDown = true;
            rotationChanged = true;

            this.UpdateMatrices();
        }

        public void LookRotateDownward(int moveCounts)
        {
            if (moveCounts <= 0)
                return;

            for (int count = 0; count < moveCounts; count++)
            {
                this.target.rotateDown = true;
                rotationChanged = true;
                this.UpdateMatrices();
            }
        }

        public void LookRotateLeft()
        {
            this.target.rotateLeft = true;
            rotationChanged = true;

            this.UpdateMatrices();
        }

        public void LookRotateLeft(int moveCounts)
        {
            if (moveCounts <= 0)
                return;

            for (int count = 0; count < moveCounts; count++)
            {
                this.target.rotateLeft = true;
                rotationChanged = true;
                this.UpdateMatrices();
            }
        }

        public void LookRotateRight()
        {
            this.target.rotateRight = true;
            rotationChanged = true;

            this.UpdateMatrices();
        }

        public void LookRotateRight(int moveCounts)
        {
            if (moveCounts <= 0)
                return;

            for (int count = 0; count < moveCounts; count++)
            {
                this.target.rotateRight = true;
                rotationChanged = true;
                this.UpdateMatrices();
            }
        }

        public void MoveForward()
        {
            this.target.moveForward = true;
            positionChanged = true;

            this.UpdateMatrices();
        }

        public void MoveBackward()
        {
            this.target.moveBackward = true;
            positionChanged = true;

            this.UpdateMatrices();
        }

        public void StraifLeft()
        {
            this.target.strafeLeft = true;
            positionChanged = true;
            this.UpdateMatrices();
        }

        public void StraifRight()
        {
            this.target.strafeRight = true;
            positionChanged = true;
            this.UpdateMatrices();
        }

        public void StraifUpward()
        {
            this.target.strafeUp = true;
            positionChanged = true;
            this.UpdateMatrices();
        }

        public void StraifDownward()
        {
            this.target.strafeDown = true;
            positionChanged = true;
            this.UpdateMatrices();
        }

        /// <summary>
        /// The target applies the jump in its Update, after clearing input flags. The flag is reset
        /// afterwards so later updates do not snap back to this point.
        /// </summary>
        public void SetDesiredPosition(Vector3 position)
        {
            this.target.desiredPosition = position;
            this.target.useDesiredPosition = true;

            this.UpdateMatrices();
            this.target.useDesiredPosition = false;
        }

        /// <summary>
        /// Places the camera behind its look-at target, using the target's direction and up vector
        /// </summary>
        private void UpdateFromTarget()
        {
            // Copies the pose the target has just computed, so this must run after target.Update.
            this.targetPosition = this.target.position;
            this.targetDirection = this.target.direction;
            this.upVector = this.target.upVector;

            this.orientationMatrix.Forward = this.targetDirection;
            this.orientationMatrix.Up = this.upVector;
            this.orientationMatrix.Right = Vector3.Cross(this.upVector, this.targetDirection);

            // Example: a target at the origin facing (0,0,-1) with up (0,1,0) gives Right
            // (-1,0,0). Forward's setter stores the negated direction in the third row, so
            // eyeOffset (0,0,10) maps to (0,0,10) and the eye sits 10 units behind the target.
            this.eyePosition = this.targetPosition + Vector3.TransformNormal(this.eyeOffset, this.orientationMatrix);
            this.cameraPosition = this.eyePosition;
            this.lookAtTarget = this.targetPosition + Vector3.TransformNormal(this.lookAtOffset, this.orientationMatrix);
            this.lookAtOffset = this.lookAtTarget;
        }

        /// <summary>
        /// Updates the look-at target and recalculates the camera matrices
        /// </summary>
        private new void UpdateMatrices()
        {
            // Order matters: the target consumes and clears its input flags first, then the eye is
            // placed from the updated target pose.
            this.target.Update();
            this.UpdateFromTarget();

            Matrix.CreateTranslation(ref this.cameraPosition, out this.translationMatrix);
            // cameraRotation holds degrees written by the target's Update from its orientation, so
            // each component is converted to radians here.
            Matrix.CreateRotationZ(MathHelper.ToRadians(this.cameraRotation.Y), out this.rotationZMatrix);
            Matrix.CreateRotationY(MathHelper.ToRadians(this.cameraRotation.X), out this.rotationYMatrix);
            Matrix.CreateRotationX(MathHelper.ToRadians(this.cameraRotation.Z), out this.rotationXMatrix);

            Matrix.Multiply(ref this.rotationZMatrix, ref this.rotationYMatrix, out this.tempMatrix);
            Matrix.Multiply(ref this.tempMatrix, ref this.rotationXMatrix, out this.rotationMatrix);
            Matrix.Multiply(ref this.translationMatrix, ref this.rotationMatrix, out this.matrices.world);

            // The view looks from the eye to the target position itself, so lookAtTarget is not
            // used here.
            Matrix.CreateLookAt(ref this.cameraPosition, ref this.target.position, ref this.upVector, out this.matrices.view);
            Matrix.Multiply(ref this.matrices.world, ref this.matrices.view, out this.matrices.worldView);
            Matrix.Multiply(ref this.matrices.view, ref this.matrices.projection, out this.matrices.viewProjection);

            // Frustum culling and the bounding sphere follow the new view-projection and eye
            // position; matricesUpdated marks the set as current.
            this.frustum.Matrix = this.matrices.viewProjection;
            this.boundingSphere.Center = this.cameraPosition;
            this.matricesUpdated = true;
        }

        #endregion "methods"

        #endregion "Methods"
    }
}
