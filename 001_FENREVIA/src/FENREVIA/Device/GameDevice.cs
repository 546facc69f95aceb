using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using FENREVIA.Content;
using FENREVIA.D2D;
using FENREVIA.D3D;
using FENREVIA.D3D.Camera;
using FENREVIA.IO;

namespace FENREVIA.Device
{
    /// <summary>
    /// The engine: Program makes it with its GameFlow and DeviceSetting and calls Run().
    /// It builds the device objects and the managers (Content, D2D, D3D, Input), fills ZGLOBAL,
    /// and calls the GameFlow hooks around the managers' update and draw each frame.
    /// </summary>
    public class GameDevice : IDisposable
    {
        internal GameFlow _GameFlow;
        internal DeviceSetting _DeviceSetting;
        internal GameFramework _GameFramework;
        internal ContentMngr _ContentMngr;
        internal D2DManager _2DMngr;
        internal D3DManager _3DMngr;
        internal InputManager _InputMngr;
        internal Renderer _Renderer;
        internal bool _IsDisposed = false;

        public GameDevice(GameFlow gameFlow, DeviceSetting deviceSetting)
        {
            _GameFlow = gameFlow;
            _DeviceSetting = deviceSetting;

            ZGLOBAL._GameDevice = this;
            ZGLOBAL._DeviceSetting = deviceSetting;

            _GameFramework = new GameFramework(this, deviceSetting);
        }

        public void Run()
        {
            _GameFramework.Run();
        }

        public void Exit()
        {
            _GameFramework.Exit();
        }

        public bool IsHasFocus
        {
            get { return _GameFramework.IsActive; }
        }

        public ContentMngr Content { get { return _ContentMngr; } }
        public D2DManager D2DMngr { get { return _2DMngr; } }
        public D3DManager D3DMngr { get { return _3DMngr; } }
        public InputManager InputMngr { get { return _InputMngr; } }
        public Renderer Renderer { get { return _Renderer; } }

        // once the graphics device exists (GameFramework.LoadContent)
        internal void Initialize()
        {
            GraphicsDevice gd = _GameFramework.GraphicsDevice;

            ZGLOBAL._3GD = gd;
            ZGLOBAL._2GD = new SpriteBatch(gd);
            ZGLOBAL._BasicEffect = new BasicEffect(gd);
            ZGLOBAL._GCONTENT = _GameFramework.Content;
            ZGLOBAL._SCONTENT = new ContentManager(_GameFramework.Services, _DeviceSetting.contentRootDirectory);

            ZGLOBAL._DefaultTextureGray = Helper.Graphics.CreateColoredTexture2D(1, 1, Color.Gray);
            ZGLOBAL._DefaultTextureWhite = Helper.Graphics.CreateColoredTexture2D(1, 1, Color.White);
            ZGLOBAL._DefaultTextureBlack = Helper.Graphics.CreateColoredTexture2D(1, 1, Color.Black);
            ZGLOBAL._DefaultTextureRed = Helper.Graphics.CreateColoredTexture2D(1, 1, Color.Red);
            ZGLOBAL._DefaultTextureGreen = Helper.Graphics.CreateColoredTexture2D(1, 1, Color.Green);
            ZGLOBAL._DefaultTextureBlue = Helper.Graphics.CreateColoredTexture2D(1, 1, Color.Blue);
            ZGLOBAL._DefaultTextureYellow = Helper.Graphics.CreateColoredTexture2D(1, 1, Color.Yellow);

            _ContentMngr = new ContentMngr(_GameFramework);
            _2DMngr = new D2DManager();

            _3DMngr = new D3DManager();
            CameraBase camera;
            if (_DeviceSetting.cameraType == CameraType.TopDownPlatformerView)
                camera = new CameraTopDownPlatformer();
            else
                camera = new CameraFreeSpace();
            camera.Initialize(_DeviceSetting.preferredScreenWidth, _DeviceSetting.preferredScreenHeight);
            ZGLOBAL._Camera = camera;
            ZGLOBAL._IsUsing3D = true;
            _3DMngr.ZU000000507 = gd;
            _3DMngr.ZU000000508 = ZGLOBAL._BasicEffect;
            _3DMngr.ZU000000512 = camera;

            _InputMngr = new InputManager();
            _InputMngr.Initialize();

            _Renderer = new Renderer(gd);

            _GameFlow.OnInitialize(this);
        }

        internal void Update(GameTime gameTime, float elapseTimeMs)
        {
            _InputMngr.Update();
            _GameFlow.OnUpdate(gameTime, elapseTimeMs);
            _3DMngr.Update(elapseTimeMs);
            _2DMngr.Update2D((int)elapseTimeMs);
            _GameFlow.OnPostUpdate(gameTime, elapseTimeMs);
        }

        internal void Draw(float elapseTimeMs)
        {
            ZGLOBAL._3GD.Clear(_DeviceSetting.clearScreenColor);

            _3DMngr.PreDraw(elapseTimeMs);
            _GameFlow.OnDraw3D(elapseTimeMs);
            _3DMngr.Draw(elapseTimeMs);
            _GameFlow.OnPostDraw3D(elapseTimeMs);

            _2DMngr.Update3D(elapseTimeMs);
            _GameFlow.OnDraw2D(elapseTimeMs);
            _GameFlow.OnPostDraw2D(elapseTimeMs);
        }

        public void Dispose()
        {
            if (_IsDisposed) return;

            if (_InputMngr != null) { _InputMngr.Shutdown(); _InputMngr = null; }
            if (_3DMngr != null) { _3DMngr.Release(); _3DMngr = null; }
            if (_2DMngr != null) { _2DMngr.CleanUp(); _2DMngr = null; }
            if (_ContentMngr != null) { _ContentMngr.Release(); _ContentMngr = null; }

            _GameFramework.Dispose();
            ZGLOBAL._GameDevice = null;

            _IsDisposed = true;
        }
    }
}
