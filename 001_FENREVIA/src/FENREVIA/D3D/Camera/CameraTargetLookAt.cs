#region "NameSpace :: FENREVIA.D3D.Camera.CameraTarget"
namespace FENREVIA.D3D.Camera
{
    #region "Using"

    using Microsoft.Xna.Framework;
    using System;

    #endregion "Using"

    /// <summary>
    /// Holds the look-at point and its frame. Flags set by the camera become one increment of
    /// rotation and movement per Update, then are cleared.
    /// </summary>
    internal class CameraTargetLookAt // always used with CameraFreeSpace
    {
        #region "Attributes"

        internal CameraFreeSpace camera;
        internal Vector3 position;	// Target position vector
        internal Vector3 direction;     // Direction vector for target. Target will represent the position that the camera is looking at. So if CameraDir(0,0,1),
        // is our target view, it'll mean that our target position for the camera view in 3 vector dimension is 50 as z position as such. and that that x any y are 0 seeing
        // that it's directly infront of the camera with no y axis offset.
        internal Vector3 strafeVector;

        internal Matrix orientation; // Rotation Matrix inside camera target view

        internal Vector3 upVector;
        internal Vector3 rightVector;// Right vector, the cross product of direction and up vector.
        internal float moveThrustAmount;//move thrust amount
        internal bool moveForward;//forward
        internal bool moveBackward;//backward
        private Vector2 rotationThrust;//rotation applied in this update
        internal float rotationThrustAmount;
        internal bool rotateUp;//up
        internal bool rotateDown;//down
        internal bool rotateLeft;//left
        internal bool rotateRight;//right
        internal float strafeThrustAmount;//strafe Thrust amount
        internal bool strafeLeft;
        internal bool strafeRight;
        internal bool strafeUp;
        internal bool strafeDown;
        private float updateRate;
        /// <summary>
        /// Set only for the duration of one update by SetDesiredPosition.
        /// </summary>
        internal bool useDesiredPosition = false;
        /// <summary>
        /// While true, key rotation is ignored, each Update turns by mousePitch and mouseYaw, and
        /// the position is reset to desiredPosition with all key movement dropped.
        /// </summary>
        internal bool mouseDragActive = false;// Might be used when mouse drag is used to create pitch and yaw
        internal Vector3 lerpDirection = Vector3.Zero;//Direction copy for Lerp position on camera motion
        internal Quaternion lerpRotation = Quaternion.Identity;
        internal Vector3 mouseRotationAxis = Vector3.Zero;// rotation axis used while mouse dragging
        internal Vector3 lerpOffset = Vector3.Zero;
        internal float mouseYaw = 0; // is used to convert mouse x into position reading for Lerp
        internal float mousePitch = 0; // this is for y
        internal Vector3 lastRotationAxis = Vector3.Zero; // used as a matrix rotation axis for interpolation
        internal Vector3 lastPosition = Vector3.Zero;// position before rotation
        internal float lastYaw = 0;// rotation left right
        internal float lastPitch = 0;// rotation up down
        internal Vector3 desiredPosition = Vector3.Zero;// position to jump to when requested
        internal Vector3 spareVector = Vector3.Zero;

        #endregion "Attributes"

        #region "Constructors"

        /// <summary>
        /// Method that Initializes an instance of CameraTarget in which is used with Free space Camera
        /// </summary>
        internal CameraTargetLookAt(CameraFreeSpace camera)
        {
            this.camera = camera; // reference to the class object of CameraFreeSpace

            //Setup the CameraTarget class
            this.Reset();
            // Starts with no pending step, so the first Update neither moves nor turns.
            this.ClearInput();
        }

        #endregion "Constructors"

        #region "Reset"

        /// <summary>
        /// Reset the target on the Target Free Space Camera
        /// </summary>
        internal void Reset()
        {
            position = Vector3.Zero; //Where the point of the camera vector equal to it's position
            direction = Vector3.Forward; // (0, 0, -1)

            upVector = Vector3.Up; // the camera directional up vector
            rightVector = Vector3.Right; // Strafe right camera directional vector 

            this.updateRate = UPS_FPS.ZU000000002;
        }

        #endregion "Reset"

        internal void ClearInput()
        {
            //set all keys as off
            this.moveForward = false; //forward
            this.moveBackward = false; //backward
            this.strafeLeft = false;//StrafeLeft
            this.strafeRight = false;//StrafeRight
            this.strafeUp = false;//StrafeUpward
            this.strafeDown = false; //StrafeDownward

            this.rotateUp = false; //up
            this.rotateDown = false; //down
            this.rotateLeft = false;// left
            this.rotateRight = false;//right
        }

        #region "Updates"

        #region "Update"

        /// <summary>
        /// this methode is used on different functions. It calculates the target position and orientation in 3d space as the camera moves    
        /// It only calculates the direction and target view 
        /// perspective in 3d space relative to the local members of class instance.
        /// </summary>
        internal void Update()
        {
            bool rotationEnabled = false;

            #region "Checking user input key "

            if (this.mouseDragActive == false)
            {
                // Zeroed every update so a step rotates only once.
                rotationThrust.X = 0;
                rotationThrust.Y = 0;
                // Left wins over right, and up over down, when both are set.
                if (this.rotateLeft == true)
                {
                    this.rotationThrust.X = this.rotationThrustAmount;
                    rotationEnabled = true;
                }
                else if (this.rotateRight == true)
                {
                    this.rotationThrust.X = -this.rotationThrustAmount;
                    rotationEnabled = true;
                }

                if (this.rotateUp == true)
                {
                    this.rotationThrust.Y = -this.rotationThrustAmount;
                    rotationEnabled = true;
                }
                else if (this.rotateDown == true)
                {
                    this.rotationThrust.Y = this.rotationThrustAmount;
                    rotationEnabled = true;
                }
            }
            #endregion "Checking user input key "

            if (rotationEnabled == true || mouseDragActive == true)
            {
                if (this.mouseDragActive == false)
                {
                    // When the frame is upside down, yaw is negated so left and right keep their
                    // on-screen sense.
                    if (upVector.Y < 0)
                        this.rotationThrust.X = -this.rotationThrust.X;

                    // Pitch turns about the local right axis, then yaw about world Y; with row
                    // vectors the left factor applies first.
                    camera.targetRotationMatrix = Matrix.CreateFromAxisAngle(this.rightVector, this.rotationThrust.Y) * Matrix.CreateRotationY(this.rotationThrust.X);

                    lastRotationAxis = rightVector;
                    lastYaw = rotationThrust.X;
                    lastPitch = rotationThrust.Y;
                    lastPosition = position;
                }
                else
                {
                    camera.targetRotationMatrix = Matrix.CreateFromAxisAngle(this.mouseRotationAxis, this.mousePitch) * Matrix.CreateRotationY(this.mouseYaw);

                    lastRotationAxis = mouseRotationAxis;
                    lastYaw = mouseYaw;
                    lastPitch = mousePitch;
                    lastPosition = position;
                }

                // TransformNormal ignores translation, so only the orientation turns.
                this.direction = Vector3.TransformNormal(this.direction, camera.targetRotationMatrix);
                this.upVector = Vector3.TransformNormal(this.upVector, camera.targetRotationMatrix);

                // Renormalising, then rebuilding right and up from direction, keeps the three axes
                // perpendicular as rounding drift builds up over many steps.
                this.direction.Normalize();
                this.upVector.Normalize();

                this.rightVector = Vector3.Cross(this.direction, this.upVector);
                this.upVector = Vector3.Cross(this.rightVector, this.direction);
            }

            // Jump to the desired position when requested
            if ((this.useDesiredPosition == true) || mouseDragActive == true)
            {
                // Clearing here drops any move and strafe flags, so nothing is added to the jump.
                this.ClearInput();

                this.position = desiredPosition;
            }

            // Forward wins over backward; the step follows the direction after this update's
            // rotation.
            if (this.moveForward == true)
            {
                this.position = this.position + (this.direction * this.moveThrustAmount);
                lastPosition = position;
            }
            else if (this.moveBackward == true)
            {
                this.position = this.position - (this.direction * this.moveThrustAmount);
                lastPosition = position;
            }

            // Right wins when both strafe flags are set.
            if (this.strafeLeft == true || strafeRight == true)
            {
                Vector3.Cross(ref this.direction, ref this.upVector, out strafeVector);
                strafeVector.Normalize();

                if (strafeRight == true)
                    this.position = (this.position - (strafeVector * strafeThrustAmount));
                else
                    this.position = (this.position + (strafeVector * strafeThrustAmount));
            }

            if (this.strafeUp == true || this.strafeDown == true)
            {
                // Vertical strafe is derived from world Left, not from upVector.
                Vector3 Left = Vector3.Left;
                Vector3.Cross(ref this.direction, ref Left, out strafeVector);
                strafeVector.Normalize();

                if (this.strafeUp == true)
                    this.position = (this.position - (strafeVector * strafeThrustAmount));
                else
                    this.position = (this.position + (strafeVector * strafeThrustAmount));
            }

            #region "Test and Formula"

            this.orientation.Forward = this.direction; // this.direction holds the direction of motion of the Target oriented view
            this.orientation.Up = this.upVector;
            this.orientation.Right = this.rightVector;
            this.orientation.Translation = this.position;

            // Writes degree angles into the camera, which UpdateMatrices reads right after this
            // returns.
            Helper.Angle.GetRotationFromMatrixInDeg(ref orientation, out camera.cameraRotation);
            #endregion "Test and Formula"

            // Every flag is consumed by this one update.
            this.ClearInput();
        }

        #endregion "Update"

        #endregion "Updates"
    }
}
#endregion "NameSpace :: FENREVIA.D3D.Camera.CameraTarget"
