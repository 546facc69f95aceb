using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENREVIA.Device
{
    /// <summary>
    /// The XNA Game inside GameDevice: builds the window and the graphics device from DeviceSetting,
    /// runs the loop, keeps the update tick, and hands each step to its GameDevice.
    /// </summary>
    public class GameFramework : Game
    {
        internal GameDevice _GameDevice;
        internal GraphicsDeviceManager _GDM;
        internal DeviceSetting _DeviceSetting;

        internal GameFramework(GameDevice gameDevice, DeviceSetting deviceSetting)
        {
            _GameDevice = gameDevice;
            _DeviceSetting = deviceSetting;

            _GDM = new GraphicsDeviceManager(this);
            _GDM.GraphicsProfile = deviceSetting.graphicsProfile;
            _GDM.PreferredBackBufferWidth = deviceSetting.preferredScreenWidth;
            _GDM.PreferredBackBufferHeight = deviceSetting.preferredScreenHeight;
            _GDM.IsFullScreen = deviceSetting.isFullScreen;
            _GDM.SynchronizeWithVerticalRetrace = deviceSetting.isVerticalSynch;
            _GDM.PreferMultiSampling = deviceSetting.isMultiSampling;
            if (deviceSetting.isMultiSampling)
                _GDM.PreparingDeviceSettings += (sender, e) =>
                    e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = _DeviceSetting.multiSamplingCount;

            IsMouseVisible = deviceSetting.IsMouseVisible;
            Content.RootDirectory = deviceSetting.contentRootDirectory;

            ZGLOBAL._GameFramework = this;
            ZGLOBAL._GDM = _GDM;
        }

        // the graphics device exists from here on
        protected override void LoadContent()
        {
            base.LoadContent();
            _GameDevice.Initialize();
        }

        protected override void BeginRun()
        {
            base.BeginRun();
            _GameDevice._GameFlow.OnBeginRun();
        }

        protected override void Update(GameTime gameTime)
        {
            UPS_FPS._UPS = (int)gameTime.TotalGameTime.TotalMilliseconds;
            UPS_FPS.ZU000000002 = UPS_FPS._UPS;

            _GameDevice.Update(gameTime, (float)gameTime.ElapsedGameTime.TotalMilliseconds);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            _GameDevice.Draw((float)gameTime.ElapsedGameTime.TotalMilliseconds);
            base.Draw(gameTime);
        }

        protected override void EndRun()
        {
            _GameDevice._GameFlow.OnEndRun();
            base.EndRun();
        }
    }
}
