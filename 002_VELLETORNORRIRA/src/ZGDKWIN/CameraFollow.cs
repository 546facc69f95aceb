/*
 * Steps a free-space camera toward TargetPos one call at a time, pairing each world axis with a
 * camera movement: X with strafing right or left, Z with strafing up or down, and Y with moving
 * forward or backward. A caller sets TargetPos and IsFollowing, then calls Update each frame. Each
 * call applies thrust Speed on every axis that is still more than 2 units off, and clears
 * IsFollowing once all three axes are within that tolerance.
 */
namespace ZGDKWIN
{
    using Microsoft.Xna.Framework;

    using FENREVIA;
    using FENREVIA.Content;
    using FENREVIA.D3D.Camera;

    public class CameraFollow
    {

        public CameraFreeSpace _CameraBase;
        public bool IsFollowing = false;
        public Vector3 TargetPos;
        private float Speed = 0.5f;

        /// <summary>
        /// Also sets the camera's view range to 10 near and 1000 far.
        /// </summary>
        public CameraFollow(CameraFreeSpace pCameraFree)
        {
            _CameraBase = pCameraFree;
            _CameraBase.farView = 1000f;
            _CameraBase.nearView = 10f;
        }

        public void Update()
        {

            if (!IsFollowing)
                return;

            Vector3 lCurrentPosition = _CameraBase.Position();

            bool lIsDoneX = false;
            bool lIsDoneY = false;
            bool lIsDoneZ = false;
            
            // Example: camera X 10 and target X 0 give a gap of 10 > 2, and since 10 is not below
            // 0 the camera strafes left. At a gap of 2 or less the axis counts as done.
            if( System.Math.Abs( lCurrentPosition.X - TargetPos.X) > 2 )
            {
                if (lCurrentPosition.X < TargetPos.X)
                {
                    _CameraBase.StraifThrustAmount = Speed;
                    _CameraBase.StraifRight();
                }
                else
                {
                    _CameraBase.StraifThrustAmount = Speed;
                    _CameraBase.StraifLeft();
                }
            }else
                lIsDoneX = true;

            if( System.Math.Abs( lCurrentPosition.Z - TargetPos.Z) > 2 )
            {
                if (lCurrentPosition.Z < TargetPos.Z)
                {
                    _CameraBase.StraifThrustAmount = Speed;
                    _CameraBase.StraifUpward();
                }
                else
                {
                    _CameraBase.StraifThrustAmount = Speed;
                    _CameraBase.StraifDownward();
                }
            }
            else
                lIsDoneZ = true;

            if( System.Math.Abs( lCurrentPosition.Y - TargetPos.Y) > 2 )
            {
                // Y is handled in reverse compared with the other axes: a current Y larger than
                // the target's moves the camera forward.
                if (lCurrentPosition.Y > TargetPos.Y)
                {
                    _CameraBase.MoveThrustAmount = Speed;
                    _CameraBase.MoveForward();
                }
                else
                {
                    _CameraBase.MoveThrustAmount = Speed;
                    _CameraBase.MoveBackward();
                }
            }
            else
                lIsDoneY = true;

            // Following stops only when all three axes are within tolerance in the same call.
            if (lIsDoneZ && lIsDoneX && lIsDoneY )
                IsFollowing = false;
        }
    }
}
