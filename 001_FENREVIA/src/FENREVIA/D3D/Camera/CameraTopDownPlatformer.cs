/*
 * A top-down camera that moves its position and look-at target across a ground plane, pans the
 * target along the forward axis and zooms along a height axis, clamped to limits set by Reset.
 * _IsXY picks the layout: when false, as it starts, the ground is X-Z and height is Y; when true,
 * the ground is X-Y and height is Z. Each mover edits position and target, then calls
 * UpdateMatrices to rebuild the view, frustum and sphere. UpdateMatrices writes into the matrices
 * and frustum that the base Initialize creates, and Initialize ends by calling ResetDefaults, so
 * movement only works after Initialize.
 */
using Microsoft.Xna.Framework;
using FENREVIA.D3D.Line;

namespace FENREVIA.D3D.Camera
{
    public class CameraTopDownPlatformer : CameraBase
    {
        internal uint zoomOutOffset = 0;   // Zoom out offset
        internal float zoomMaxPosZ = 0f;  // Zoom Max position z 

        internal uint zoomInOffset = 0;   // Zoom in offset
        internal float zoomMinPosZ = 0f;  // Zoom Min position z 
        /// <summary>
        /// Gap between the camera's forward coordinate (Y or Z) and the target's; each pan and
        /// vertical move sets the target to position minus this value.
        /// </summary>
        private float panOffset = 0f;
        private bool _IsXY = false;
        private bool _IsXZ = true;

        public CameraTopDownPlatformer() : base()
        {
            this.cameraType = CameraType.TopDownPlatformerView;

            this.panOffset = 0;
        }

        /// <param name="zoomInOffset"> how close you can get to the things your watching</param>
        /// <param name="zoomOutOffset"> how far you can pull away to see things</param>
        public void Reset(Vector3 position, float panValue, uint zoomInOffset, uint zoomOutOffset)
        {
            this.zoomInOffset = zoomInOffset;
            this.zoomOutOffset = zoomOutOffset;

            // Limits are taken on the height axis, e.g. height -100 with offsets 100/100 gives min
            // -200 and max 0.
            this.zoomMinPosZ = (_IsXY == true ? position.Z : position.Y) - this.zoomOutOffset;
            this.zoomMaxPosZ = (_IsXY == true ? position.Z : position.Y) + this.zoomInOffset;

            this.cameraPosition = position;
            // In the X-Z layout this value does not last, because MoveUp(0) below resets the
            // target's Z to position.Z minus panOffset.
            this.lookAtTarget.Z = this.cameraPosition.Z + 100f;

            // Either branch adds panValue to panOffset, on top of the offset already held, since
            // Reset does not zero it first.
            if (panValue != 0.0)
            {
                if (panValue > 0.0)
                    this.PanDown(panValue);
                else
                    this.PanUp(-panValue);
            }
            // Zero-amount calls leave the position as it is but re-derive each target coordinate
            // from the new position; ZoomIn(0) skips this if the height already equals its
            // maximum.
            this.MoveUp(0.0f);
            this.MoveRight(0.0f);
            this.ZoomIn(0.0f);
            this.UpdateMatrices();
        }

        public float ZoomMaxPosZ()
        {
            return this.zoomMaxPosZ;
        }

        public float ZoomMinPosZ()
        {
            return this.zoomMinPosZ;
        }

        /// <summary>
        /// In the X-Z layout the traced result is position (0,-100,0), height limits -200 to 0 and
        /// target (0,0,0).
        /// </summary>
        internal override void ResetDefaults()
        {
            //don't change if you are ok with it
            if (_IsXY == true)
                Reset(new Vector3(0, 0, -100), 0, 100u, 100u);
            else
                Reset(new Vector3(0, -100, 0), 0, 100u, 100u);
        }

        public void MoveUp(float thrustAmount)
        {
           if(_IsXY == true)
           {
                this.cameraPosition.Y += thrustAmount;
                this.lookAtTarget.Y = this.cameraPosition.Y - panOffset;
           }
            else
           {
                this.cameraPosition.Z += thrustAmount;
                this.lookAtTarget.Z = this.cameraPosition.Z - panOffset;
           }
            
            this.UpdateMatrices();
        }

        public void MoveDown(float thrustAmount)
        {
            if (_IsXY == true)
            {
                this.cameraPosition.Y -= thrustAmount;
                this.lookAtTarget.Y = this.cameraPosition.Y - panOffset;
            }
            else
            {
                this.cameraPosition.Z -= thrustAmount;
                this.lookAtTarget.Z = this.cameraPosition.Z - panOffset;
            }

            this.UpdateMatrices();
        }

        /// <summary>
        /// Right lowers X and left raises it; the target's X always copies the camera's, so
        /// sideways moves never tilt the view.
        /// </summary>
        public void MoveRight(float thrustAmount)
        {
            this.cameraPosition.X -= thrustAmount;
            this.lookAtTarget.X = this.cameraPosition.X;
            this.UpdateMatrices();
        }

        public void MoveLeft(float thrustAmount)
        {
            this.cameraPosition.X += thrustAmount;
            this.lookAtTarget.X = this.cameraPosition.X;
            this.UpdateMatrices();
        }

        public void PanUp(float thrustAmount)
        {
            // Panning changes only the target, never the position; PanUp lowers panOffset, which
            // moves the target toward larger forward coordinates.
            this.panOffset -= thrustAmount;

            if (_IsXY == true)
            {
                this.lookAtTarget.Y = this.cameraPosition.Y - panOffset;
            }
            else
            {
                this.lookAtTarget.Z = this.cameraPosition.Z - panOffset;
            }
            
            this.UpdateMatrices();
        }

        public void PanDown(float thrustAmount)
        {
            this.panOffset += thrustAmount;

            if (_IsXY == true)
            {
                this.lookAtTarget.Y = this.cameraPosition.Y - panOffset;
            }
            else
            {
                this.lookAtTarget.Z = this.cameraPosition.Z - panOffset;
            }

            this.UpdateMatrices();
        }

        public float PanValue
        {
            get { return this.panOffset; }
        }

        public void ZoomOut(float thrustAmount)
        {
            if (_IsXY == true)
            {
                // Exact equality with the limit returns before any change and without
                // recalculating the matrices.
                if (this.cameraPosition.Z == this.zoomMinPosZ)
                    return;

                float newThrustValue = this.cameraPosition.Z - thrustAmount;
                if (newThrustValue < this.zoomMinPosZ)
                    newThrustValue = this.zoomMinPosZ;
                this.cameraPosition.Z = newThrustValue;
                // The target stays a fixed 100 units above the camera on the height axis, so
                // zooming moves both together.
                this.lookAtTarget.Z = this.cameraPosition.Z + 100.0f;
            }
            else
            {
                if (this.cameraPosition.Y == this.zoomMinPosZ)
                    return;

                float newThrustValue = this.cameraPosition.Y - thrustAmount;
                if (newThrustValue < this.zoomMinPosZ)
                    newThrustValue = this.zoomMinPosZ;
                this.cameraPosition.Y = newThrustValue;
                this.lookAtTarget.Y = this.cameraPosition.Y + 100.0f;
            }    

            this.UpdateMatrices();
        }

        /// <summary>
        /// Raises the height, clamped to the maximum; e.g. height -100, max 0 and ZoomIn(150) gives
        /// 50, which is clamped to 0.
        /// </summary>
        public void ZoomIn(float thrustAmount)
        {
            if (_IsXY == true)
            {
                if (this.cameraPosition.Z == this.zoomMaxPosZ)
                    return;
                float newThrustValue = this.cameraPosition.Z + thrustAmount;
                if (newThrustValue > this.zoomMaxPosZ)
                    newThrustValue = this.zoomMaxPosZ;
                this.cameraPosition.Z = newThrustValue;
                this.lookAtTarget.Z = this.cameraPosition.Z + 100.0f;
            }
            else
            {
                if (this.cameraPosition.Y == this.zoomMaxPosZ)
                    return;
                float newThrustValue = this.cameraPosition.Y + thrustAmount;
                if (newThrustValue > this.zoomMaxPosZ)
                    newThrustValue = this.zoomMaxPosZ;
                this.cameraPosition.Y = newThrustValue;
                this.lookAtTarget.Y = this.cameraPosition.Y + 100.0f;
            }   

            this.UpdateMatrices();
        }

        /// <summary>
        /// Builds the matrices in order: translation, then rotation as Z·Y·X from cameraRotation,
        /// then world, then the look-at view multiplied by that rotation, then viewProjection.
        /// </summary>
        internal override void UpdateMatrices()
        {
            this.translationMatrix = Matrix.CreateTranslation(this.cameraPosition);
            this.rotationMatrix = Matrix.Identity;

            Matrix.CreateRotationZ(this.cameraRotation.Z, out this.rotationZMatrix);
            Matrix.CreateRotationY(this.cameraRotation.Y, out this.rotationYMatrix);
            Matrix.CreateRotationX(this.cameraRotation.X, out this.rotationXMatrix);

            Matrix.Multiply(ref this.rotationZMatrix, ref this.rotationYMatrix, out this.tempMatrix);
            Matrix.Multiply(ref this.tempMatrix, ref this.rotationXMatrix, out this.rotationMatrix);

            // Translation comes before rotation here, so the position is rotated about the origin.
            this.matrices.world = this.translationMatrix * this.rotationMatrix;

            this.lookAtDirection = Line3D.CreateDirection(ref this.cameraPosition, ref this.lookAtTarget);

            this.matrices.view = Matrix.CreateLookAt(this.cameraPosition, this.lookAtTarget, this.upVector);

            Matrix.Multiply(ref this.matrices.view, ref this.rotationMatrix, out this.tempMatrix);
            this.matrices.view = this.tempMatrix;

            // Projection is not rebuilt here; it keeps the value UpdateProjection last set in the
            // base.
            this.matrices.viewProjection = this.matrices.view * this.matrices.projection;

            // The culling frustum and bounding sphere follow every move, and matricesUpdated marks
            // the set as current for the base's _TargetChanged.
            this.frustum.Matrix = this.matrices.viewProjection;
            this.boundingSphere.Center = this.cameraPosition;
            this.matricesUpdated = true;
        }
    }
}
