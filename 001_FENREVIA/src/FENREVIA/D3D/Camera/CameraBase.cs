using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using FENREVIA.D3D.Line;

namespace FENREVIA.D3D.Camera
{
    /// <summary>
    /// the base for 3D perspective based cameras.
    /// It creates World, View, Projection matrices
    /// it creates a frustum for 3D culling views.
    /// It's the basic form for a camera providing basic manipulation.
    /// </summary>
    public class CameraBase
    {
        #region "Attributes: properties on the Camera"

        /// <summary>
        /// The camera preset type
        /// </summary>
        internal CameraType cameraType;
        /// <summary>
        /// The position of camera
        /// </summary>
        internal Vector3 cameraPosition;
        /// <summary>
        /// The rotation state of camera
        /// </summary>
        public Vector3 cameraRotation;
        /// <summary>
        /// Gets the camera's set viewport
        /// </summary>
        internal Viewport viewport;
        /// <summary>
        /// Gets the camera's height (needed for perspective viewports)
        /// </summary>
        internal float cameraHeight;
        /// <summary>
        /// Gets the camera's width (needed for perspective viewports)
        /// </summary>
        internal float cameraWidth;
        /// <summary>
        /// Gets the camera's view port center coordinates (needed for perspective viewports) 
        /// </summary>
        internal Vector2 viewportCenter;
        /// <summary>
        /// Gets camera's field of view for projection matrix (needed for Perspective viewports) 
        /// </summary>
        internal float fieldOfView;
        /// <summary>
        /// Gets camera's aspect ratio for projection matrix (needed for Perspective viewports) 
        /// </summary>
        internal float cameraAspectRatio;
        /// <summary>
        /// Gets camera's up vector
        /// </summary>
        internal Vector3 upVector;
        /// <summary>
        /// Gets camera's near plane distance for projection matrix (needed for Perspective viewports)
        /// </summary>
        internal float nearPlane;
        /// <summary>
        /// Gets camera's far plane distance for projection matrix
        /// </summary>
        internal float farPlane;
        /// <summary>
        /// Gets the camera's lookat target
        /// </summary>
        internal Vector3 lookAtTarget;
        /// <summary>
        /// The direction vector from the camera to its target
        /// </summary>
        internal Vector3 lookAtDirection;

        /// <summary>
        /// Holds together all the required matrices for camera: 
        ///  World { world }  View { view } Projection { projection }
        /// </summary>
        internal CameraMatrix matrices;

        /// <summary>
        /// translationMatrix will create a translation matrix of the current Camera
        ///  position.
        /// </summary>
        internal Matrix translationMatrix;

        /// <summary>
        /// rotationMatrix is the rotation matrix of the current camera position
        /// </summary>
        internal Matrix rotationMatrix;

        /// <summary>
        /// Rotation matrix applied by the look-at target of the free space camera
        /// </summary>
        internal Matrix targetRotationMatrix;

        /// <summary>
        /// Used in creating the matrix for  rotation matrix and position matrix
        /// </summary>
        internal Matrix tempMatrix;

        /// <summary>
        /// Used in combining a rotation of axis z
        /// </summary>
        internal Matrix rotationZMatrix;

        /// <summary>
        /// Used in combining a rotation of axis y
        /// </summary>
        internal Matrix rotationYMatrix;

        /// <summary>
        /// Used in combining a rotation of axis x
        /// </summary>
        internal Matrix rotationXMatrix;

        /// <summary>
        /// Gets the camera's set frustum (used for culling techniques)
        /// </summary>
        internal CameraFrustum frustum;

        /// <summary>
        /// Gets the camera's set bounding sphere (used for culling techniques)
        /// </summary>
        internal BoundingSphere boundingSphere;

        #endregion "Attributes"

        #region "Properties"

        /// <summary>
        /// Gets the camera's set viewport
        /// </summary>
        public Viewport ViewPort
        {
            get { return this.viewport; }
        }

        /// <summary>
        /// Returns the vector position of the current Camera
        /// </summary>
        /// <returns>(Vector3) The Vector position</returns>
        public Vector3 Position()
        {
            return this.cameraPosition;
        }

        /// <summary>
        /// Returns the rotation of the current Camera
        /// </summary>
        /// <returns>(Vector3) The rotation</returns>
        public Vector3 Rotation()
        {
            return this.cameraRotation;
        }

        /// <summary>
        /// Gets the type of camera being used
        /// </summary>
        public CameraType CameraType
        {
            get
            {
                return this.cameraType;
            }
        }

        // the other names the engine uses for these members
        internal ref Vector3 ZU000000035 { get { return ref this.cameraPosition; } }
        internal ref Vector3 _Position { get { return ref this.cameraPosition; } }
        internal ref Vector3 _Up { get { return ref this.upVector; } }
        internal CameraMatrix _Target { get { return this.matrices; } }
        internal CameraMatrix _Matrices { get { return this.matrices; } }
        internal Viewport _ViewPort { get { return this.viewport; } }
        internal bool _TargetChanged { get { return this.matricesUpdated; } }

        #endregion "Properties"

        #region "Methods"

        internal bool matricesUpdated = true; // set once the camera matrices have been recalculated

        private List<SLinesVpcList> debugLines = null;

        /// <summary>
        /// Initializes a new camera instance of type. This camera should be received from 
        /// Camera.Manager
        /// </summary>
        internal CameraBase()
        {
        }

        /// <summary>
        /// The Initialize() method
        /// </summary>
        /// <param name="screenWidth"></param>
        /// <param name="screenHeight"></param>
        internal void Initialize(int screenWidth, int screenHeight)
        {
            this.cameraHeight = screenHeight;
            this.viewportCenter.Y = screenHeight / 2;
            this.cameraWidth = screenWidth;
            this.viewportCenter.X = screenWidth / 2;

            this.fieldOfView = (float)System.Math.PI / 4f;
            this.cameraAspectRatio = this.cameraWidth / this.cameraHeight;
            this.upVector = Vector3.Up;
            this.nearPlane = 1f;
            this.farPlane = 1000f;
            this.viewport = new Viewport(0, 0, screenWidth, screenHeight);
            this.matricesUpdated = true;

            if (this.cameraType == CameraType.FreeSpaceView)
            {
                this.cameraPosition = new Vector3(0, 0, 100);
                this.cameraRotation = new Vector3(0, 180, 0);
                this.lookAtTarget = new Vector3(0, 0, 0);
                this.lookAtDirection = Line3D.CreateDirection(ref this.cameraPosition, ref this.lookAtTarget);
            }
            else if (this.cameraType == CameraType.TopDownPlatformerView)
            {
                this.cameraPosition = new Vector3(0, 0, 0);

                this.cameraRotation = new Vector3(0, 0, 0);
                this.cameraRotation = new Vector3(180, 0, 0);
                //rotate it by 180 degrees on X axis so that it would be looking forward

                this.lookAtTarget = new Vector3(0, 0, -100);
                this.lookAtDirection = Line3D.CreateDirection(ref this.cameraPosition, ref this.lookAtTarget);
            }
            else if (this.cameraType == CameraType.Orthographic)
            {
                this.cameraPosition = new Vector3(0, 0, 0);

                this.cameraRotation = new Vector3(0, 0, 0);

                this.lookAtTarget = new Vector3(0, 0, -200);
                this.lookAtDirection = Line3D.CreateDirection(ref this.cameraPosition, ref this.lookAtTarget);
            }

            this.matrices = new CameraMatrix();
            this.translationMatrix = new Matrix();
            this.rotationMatrix = new Matrix();
            this.targetRotationMatrix = new Matrix();
            this.tempMatrix = new Matrix();
            this.rotationZMatrix = new Matrix();
            this.rotationYMatrix = new Matrix();
            this.rotationXMatrix = new Matrix();

            this.UpdateProjection();

            this.frustum = new CameraFrustum(this.matrices.view * this.matrices.projection);
            this.boundingSphere = new BoundingSphere(this.cameraPosition, 1.0f);

            this.ResetDefaults();
        }

        internal virtual void ResetDefaults()
        {
            //just overrided object
        }

        internal void RefreshMatrices()
        {
        }

        /// <summary>
        /// Forces recalculation of camera matrixes
        /// </summary>
        internal void InvalidateMatrices()
        {
            this.matricesUpdated = false;
        }

        /// <summary>
        /// Recalculates the camera matrices; empty for the base camera
        /// </summary>
        internal virtual void UpdateMatrices()
        {
        }

        #region "First person camera Methods"

        #region "Home"

        /// <summary>
        /// Gets all the camera matrices for(projection (canera lens frustum), world, view
        /// </summary>
        public CameraMatrix WorldViewProjMatrix
        {
            get { return this.matrices; }
        }

        /// <summary>
        /// Gets the position matrix of the camera
        /// </summary>
        public Matrix CameraPositionMatrix
        {
			get { return this.translationMatrix;}
        }

        /// <summary>
        /// Gets the camera's rotation matrix
        /// </summary>
        public Matrix CameraRotationMatrix
        {
            get { return this.rotationMatrix; }
        }

        #endregion "Home"

        #endregion "First person camera Methods"

        #region "dynamic Special value changes "

        public float screenWidth
        {
            get { return this.cameraWidth; }
            set
            {
                this.cameraWidth = value;
                this.cameraAspectRatio = this.cameraWidth / this.cameraHeight;
                this.viewportCenter.X = this.cameraWidth / 2;
                this.viewport.Width = (int)this.cameraWidth;
                this.UpdateProjection();
                this.UpdateMatrices();
            }
        }

        public float screenHeight
        {
            get { return this.cameraHeight; }
            set
            {
                this.cameraHeight = value;
                this.cameraAspectRatio = this.cameraWidth / this.cameraHeight;
                this.viewportCenter.Y = this.cameraHeight / 2;
                this.viewport.Height = (int)this.cameraHeight;
                this.UpdateProjection();
                this.UpdateMatrices();
            }
        }

        public float fOV
        {
            get { return this.fieldOfView; }
            set
            {
                this.fieldOfView = value;
                this.UpdateProjection();
                this.UpdateMatrices();
            }
        }

        public float aspectRatio
        {
            get { return this.cameraAspectRatio; }
            set
            {
                this.cameraAspectRatio = value;
                this.UpdateProjection();
                this.UpdateMatrices();
            }
        }

        public float farView
        {
            get { return this.farPlane; }
            set
            {
                this.farPlane = value;
                this.UpdateProjection();
                this.UpdateMatrices();
            }
        }

        public float nearView
        {
            get { return this.nearPlane; }
            set
            {
                this.nearPlane = value;
                this.UpdateProjection();
                this.UpdateMatrices();
            }
        }

        /// <summary>
        /// Internal Method that creates projection matrix from ViewFrustum
        /// </summary>
        private void UpdateProjection()
        {
            if (this.cameraType == CameraType.Orthographic)
            {
                this.matrices.projection = Matrix.CreateOrthographic(ZGLOBAL._3GD.Viewport.Width, ZGLOBAL._3GD.Viewport.Height, -this.nearPlane, this.farPlane); // the near clipping plane has x,y size = f( z,camera_x,camera_y, fov)
            }
            else
            {
                this.matrices.projection = Matrix.CreatePerspectiveFieldOfView(this.fieldOfView, this.cameraAspectRatio, this.nearPlane, this.farPlane);
            }

            this.matrices.viewProjection = this.matrices.view * this.matrices.projection;      //This is the Pre multiplied view projection Matrix
            this.matrices.worldView = this.matrices.world * this.matrices.view;      // Create this Matrix for use in Lighting Effect(SpotLightNormalMappingEffect and PointLightNormalMappingEffect)
        }

        /// <summary>
        /// Gets the camera's current up vector
        /// </summary>
        /// <returns>Returns a Vector3( (0,1,0) normally)</returns>
        public Vector3 UpVector()
        {
            return this.upVector;
        }

        /// <summary>
        /// Gets the camera's current lookat target vector
        /// </summary>
        /// <returns>Returns a Vector3 for the target</returns>
        public Vector3 LookAtTargetPos()
        {
            return this.lookAtTarget;
        }

        /// <summary>
        /// Gets where the look at target is pointing to.
        /// </summary>
        public Vector3 LookAtTargetDir
        {
            get { return lookAtDirection; }
        }

        /// <summary>
        /// Gets the frustum of the current camera
        /// </summary>
        /// <returns>(ViewFrustum) The frustum of the current camera</returns>
        public CameraFrustum CameraViewFrustum
        {
            get { return this.frustum; }
        }

        /// <summary>
        /// Gets the boundingSphere for the current camera setup
        /// </summary>
        /// <returns>(BoundingSphere) The sphere for the current camera</returns>
        public BoundingSphere CameramanSphere
        {
            get
            {
                return this.boundingSphere;
            }
        }

        public void CapturedDrawDebugClear()
        {
            if (ZGLOBAL._DeviceSetting.enableDebugLines == false)
                return;

            if (this.debugLines == null)
                return;

            for (int byAmount = 0; byAmount < this.debugLines.Count; byAmount++)
            {
                ZGLOBAL._D3DManager.ZU000000021.RemoveLines(this.debugLines[byAmount]._UID);
                this.debugLines[byAmount].lines = null;
                this.debugLines[byAmount] = null;
            }
            this.debugLines.Clear();
        }

        public void CaptureDrawDebugBoundings(Color color)
        {
            if (ZGLOBAL._DeviceSetting.enableDebugLines == false)
                return;

            if (this.debugLines == null)
                this.debugLines = new List<SLinesVpcList>();

            SLinesVpcList linesVpcBox = Helper.Lines.CreateLinesVpcFromBoxCorners(this.frustum.cornerArray, color);
            linesVpcBox._UID = ZGLOBAL._D3DManager.ZU000000021.AddLines(linesVpcBox);

            this.debugLines.Add(linesVpcBox);
        }

        #endregion "dynamic Special value changes "

        #endregion "Methods"
    }
}
