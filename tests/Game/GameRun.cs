using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FENREVIA;
using FENREVIA.D3D.Camera;
using FENREVIA.Device;
using ZGDKWIN;

namespace Tests.Game
{
    // The game's own MyGame under the real GameDevice (Xvfb in the test script), stepped frame by frame: each frame the
    // keys in Held are read as held down, MyGame updates, then the current step runs until it answers true.
    // After the last step, or maxFrames, the game exits; ExitedByGame says the game closed itself first.
    class GameRun : GameFlow
    {
        public readonly MyGame Game = new MyGame();
        public Keys[] Held = new Keys[0];
        public Point? Pointer;
        public bool LeftDown;
        bool _LeftWasDown;
        public int Frames;
        public bool ExitedByGame = true;
        GameDevice _Device;
        readonly Func<GameRun, bool>[] _Steps;
        int _Step;
        readonly int _MaxFrames;

        GameRun(int maxFrames, Func<GameRun, bool>[] steps) { _MaxFrames = maxFrames; _Steps = steps; }

        // Program.Main's settings
        public static GameRun Play(int maxFrames, params Func<GameRun, bool>[] steps)
        {
            DeviceSetting setting = new DeviceSetting(DevicePlatform.ZDEVICE_XNA);
            setting.graphicsProfile = GraphicsProfile.Reach;
            setting.preferredScreenWidth = 1024;
            setting.preferredScreenHeight = 768;
            setting.cameraType = CameraType.ZCAMERA_LAYOUT_3DVIEW;
            setting.IsMouseVisible = false;
            GameRun run = new GameRun(maxFrames, steps);
            global::Tests.FENREVIA.TestGame.Run(run, setting);   // see TestGame: no game of the test process is disposed or collected
            return run;
        }

        // A step that holds the keys one frame, then releases them the next
        public static Func<GameRun, bool> Tap(params Keys[] keys)
        {
            int n = 0;
            return r => { r.Held = n == 0 ? keys : new Keys[0]; return ++n == 2; };
        }

        // A step that points at (x, y), presses the left button the next frame and releases it the one after
        public static Func<GameRun, bool> Click(int x, int y)
        {
            int n = 0;
            return r => { r.Pointer = new Point(x, y); r.LeftDown = n == 1; return ++n == 3; };
        }

        public static bool InMenu(GameRun r) { return r.Game._GameState == GameState.MainMenu; }

        public void OnInitialize(GameDevice gameDevice) { _Device = gameDevice; Game.OnInitialize(gameDevice); }
        public void OnBeginRun() { Game.OnBeginRun(); }

        public void OnUpdate(GameTime gt, float elapseTimeMs)
        {
            Frames++;
            S.DM._Keyboard._currentState = new KeyboardState(Held);
            if (Pointer.HasValue)
            {
                global::FENREVIA.IO.Mouse m = S.DM._Mouse;
                m._isMoving = m._mouseX != Pointer.Value.X || m._mouseY != Pointer.Value.Y;
                m._mouseX = Pointer.Value.X;
                m._mouseY = Pointer.Value.Y;
                m._leftPressed = LeftDown && !_LeftWasDown;
                m._leftReleased = !LeftDown && _LeftWasDown;
                _LeftWasDown = LeftDown;
            }
            Game.OnUpdate(gt, elapseTimeMs);
            while (_Step < _Steps.Length && _Steps[_Step](this)) _Step++;
            if (_Step == _Steps.Length || Frames >= _MaxFrames)
            {
                ExitedByGame = false;
                _Device.Exit();
            }
        }

        public void OnPostUpdate(GameTime gt, float elapseTimeMs) { Game.OnPostUpdate(gt, elapseTimeMs); }
        public void OnDraw3D(float elapseTimeMs) { Game.OnDraw3D(elapseTimeMs); }
        public void OnPostDraw3D(float elapseTimeMs) { Game.OnPostDraw3D(elapseTimeMs); }
        public void OnDraw2D(float elapseTimeMs) { Game.OnDraw2D(elapseTimeMs); }
        public void OnPostDraw2D(float elapseTimeMs) { Game.OnPostDraw2D(elapseTimeMs); }
        public void OnEndRun() { Game.OnEndRun(); }
    }
}
