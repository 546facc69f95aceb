using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.D3D.Camera;
using FENREVIA.Device;

namespace FENREVIA
{
    // What GameDevice builds the window, the device and the managers from; Program sets the public fields before Run().
    public class DeviceSetting
    {
        public DevicePlatform devicePlatform;
        public GraphicsProfile graphicsProfile = GraphicsProfile.Reach;
        public int preferredScreenWidth = 800;
        public int preferredScreenHeight = 480;
        public Color clearScreenColor = Color.CornflowerBlue;
        public bool isFullScreen = false;
        public bool isVerticalSynch = true;
        public bool isMultiSampling = false;
        public int multiSamplingCount = 0;
        public int maxAnisotropy = 4;
        public int maxMipLevel = 0;
        public double mipMapLevelOfDetailBias = 0;
        public CameraType cameraType = CameraType.FreeSpaceView;
        public bool enableDebugLines = false;
        public int debugLinesMaxCapacity = 256;
        public bool IsMouseVisible = true;
        public string contentRootDirectory = "Content";
        public int trailQuadInitialCapacity = 64;

        public DeviceSetting(DevicePlatform platform)
        {
            devicePlatform = platform;
        }

        public DevicePlatform platform
        {
            get { return devicePlatform; }
        }
    }
}
