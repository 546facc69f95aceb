/*
 * Camera view kinds and the three-way result of a culling test.
 */
namespace FENREVIA.D3D.Camera
{
    public enum CameraType
    {
        BaseDefaultView = 0,
        FirstPersonView,
        ThirdPersonView,
        FreeSpaceView,
        TopDownPlatformerView,
        Orthographic,    
        TopDownRadarView,  
        Custom,
        FixedView,
        None,
        /// <summary>
        /// This alias equals FreeSpaceView, value 3, so it falls between ThirdPersonView and
        /// TopDownPlatformerView.
        /// </summary>
        ZCAMERA_LAYOUT_3DVIEW = FreeSpaceView
    }

    public enum CullResult
    {
        TotallyInside = 0,
        PartiallyInside,
        TotallyOutside
    }
}
