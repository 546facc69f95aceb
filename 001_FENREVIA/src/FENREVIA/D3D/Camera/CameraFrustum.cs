using Microsoft.Xna.Framework;

namespace FENREVIA.D3D.Camera
{
    /// <summary>
    /// The camera's view frustum: a BoundingFrustum that keeps its eight corners in cornerArray
    /// (near plane first, then far plane, as BoundingFrustum.GetCorners()).
    /// </summary>
    public class CameraFrustum : BoundingFrustum
    {
        public Vector3[] cornerArray;

        public CameraFrustum(Matrix value) : base(value)
        {
            cornerArray = GetCorners();
        }

        public new Matrix Matrix
        {
            get { return base.Matrix; }
            set
            {
                base.Matrix = value;
                GetCorners(cornerArray);
            }
        }
    }
}
