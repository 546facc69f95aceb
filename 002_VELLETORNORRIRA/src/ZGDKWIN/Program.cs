/*
 * Entry point that fills in device settings for a 1024x768 windowed display with the Reach
 * graphics profile, then runs MyGame inside a GameDevice.
 */
namespace ZGDKWIN
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using FENREVIA;
    using FENREVIA.D3D.Camera;
    using FENREVIA.Device;

    public static class Program
    {

        [STAThread]
        static void Main()
        {
            DeviceSetting lDeviceSetting = new DeviceSetting(DevicePlatform.ZDEVICE_XNA);
            lDeviceSetting.graphicsProfile = GraphicsProfile.Reach;
            lDeviceSetting.preferredScreenHeight = 768;
            lDeviceSetting.preferredScreenWidth = 1024;
            lDeviceSetting.clearScreenColor = Color.Black;
            lDeviceSetting.isFullScreen = false;
            // With vertical sync off, frame rate is not tied to the display refresh.
            lDeviceSetting.isVerticalSynch = false;
            lDeviceSetting.isMultiSampling = false;
            lDeviceSetting.multiSamplingCount = 2;
            lDeviceSetting.maxAnisotropy = 1;
            lDeviceSetting.maxMipLevel = 1;
            lDeviceSetting.mipMapLevelOfDetailBias = 1;
            lDeviceSetting.cameraType = CameraType.ZCAMERA_LAYOUT_3DVIEW;
            // Debug line drawing is enabled, with capacity for 512 lines.
            lDeviceSetting.enableDebugLines = true;
            lDeviceSetting.debugLinesMaxCapacity = 512;
            lDeviceSetting.IsMouseVisible = false;

            // The using block disposes the device once Run returns.
            using (GameDevice ZGame = new GameDevice(new MyGame(), lDeviceSetting))
            {
                ZGame.Run();
            }
        }
    }
}
