using Microsoft.Xna.Framework;


namespace FENREVIA.D3D.Camera
{
    /// <summary>
    /// Creates a set of matrices required for all camera bases.
    /// Creates world, view, projection, viewproj, worldview
    /// </summary>
    public class CameraMatrix
    {
        #region "Attribute"

        #region "Matrix_of_Camera"

        /// <summary>
        /// Matrix that will allow transform of rotation and position of the camera
        /// used in effects as 'World'.
        /// </summary>
        internal Matrix world;

        /// <summary>
        /// Matrix that will allow transform of rotation and position relativ to object.
        /// </summary>
        internal Matrix worldView;

        /// <summary>
        /// Matrix that describes the projection of camera matrix
        /// used in effects as 'Projection'
        /// </summary>
        internal Matrix projection;

        /// <summary>
        /// Matrix that projects the camera that it can be viewed on screen
        /// </summary>
        internal Matrix view;
        /// <summary>
        /// used in effects as 'WorldViewProjection'
        /// </summary>
        internal Matrix viewProjection;

        #endregion "Matrix_of_Camera"

        #endregion "Attribute"

        #region "Methods"

        #region "Constructor"

        /// <summary>
        /// initializes an CameraMatrix instance
        /// </summary>
        internal CameraMatrix()
        {
            world = Matrix.Identity; // construct for world
            projection = Matrix.Identity;
            view = Matrix.Identity; // construct for View
            viewProjection = Matrix.Identity; // construct for WorldViewProj
            worldView = Matrix.Identity; // construct for World view 
        }

        #endregion "Constructor"

        #region "Properties"

        /// <summary>
        /// Gets the world matrix represents object space points of 
        /// the current camera
        /// </summary>
        public Matrix World
        {
            get { return this.world; }
        }

        public Matrix Projection
        {
            get { return this.projection; }
        }

        /// <summary>
        /// Gets the current cameras view matrix
        /// </summary>
        public Matrix View
        {
            get { return this.view; }
        }

        /// <summary>
        /// Gets the current point transformation matrix in terms of the camera
        /// by (view matrix transform) * (projection matrix)
        /// </summary>
        public Matrix ViewProj
        {
            get { return this.viewProjection; }
        }

        public Matrix WorldView
        {
            get { return this.worldView; }
        }

        internal ref Matrix _Projection { get { return ref this.projection; } }
        internal ref Matrix _View { get { return ref this.view; } }
        internal Matrix ViewProjection_Normal { get { return this.viewProjection; } }

        #endregion "Properties"

        #endregion "Methods"
    }
}
