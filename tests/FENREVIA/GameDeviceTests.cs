using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA;
using FENREVIA.Content.Texture;
using FENREVIA.D3D.Camera;
using FENREVIA.D3D.Quad;
using FENREVIA.Device;
using Xunit;

namespace Tests.FENREVIA
{
    // Runs the real GameDevice (under Xvfb in the test script): three frames, then Exit from the game's own hook.
    [Collection("ZGLOBAL")]
    public class GameDeviceTests
    {
        class StepFlow : GameFlow
        {
            public GameDevice Device;
            public List<string> Calls = new List<string>();
            public int Frames;
            public Color[] BackBuffer, Target;
            public Vector3 QuadOnScreen;

            public void OnInitialize(GameDevice gameDevice) { Device = gameDevice; Calls.Add("Initialize"); }

            public void OnBeginRun()
            {
                Calls.Add("BeginRun");
                TextureContentMngr textures = Device.Content.TextureContentMngr;
                Device.D2DMngr.ScreenMngr.SpritelMngr.Create("sprite", 10, 10, textures.Load(8, 8, Color.Red));
                CameraFreeSpace camera = (CameraFreeSpace)Device.D3DMngr.Camera;
                camera.Reset();
                QuadEntity quad = Device.D3DMngr.QuadMngr.Create(Vector3.Zero, 4f, 4f, textures.Load(8, 8, Color.Blue));
                quad.Material.enabledLighting = false;
                quad.visibilityOnRenderTarget = true;
                QuadOnScreen = camera.ViewPort.Project(Vector3.Zero, camera.WorldViewProjMatrix.Projection, camera.WorldViewProjMatrix.View, Matrix.Identity);
            }

            public void OnUpdate(GameTime gt, float elapseTimeMs) { Calls.Add("Update"); }
            public void OnPostUpdate(GameTime gt, float elapseTimeMs) { Calls.Add("PostUpdate"); }
            public void OnDraw3D(float elapseTimeMs) { Calls.Add("Draw3D"); }
            public void OnPostDraw3D(float elapseTimeMs) { Calls.Add("PostDraw3D"); }
            public void OnDraw2D(float elapseTimeMs) { Calls.Add("Draw2D"); }

            public void OnPostDraw2D(float elapseTimeMs)
            {
                Calls.Add("PostDraw2D");
                if (++Frames < 3) return;

                GraphicsDevice gd = Device.Renderer.GraphicDevice;
                BackBuffer = new Color[gd.PresentationParameters.BackBufferWidth * gd.PresentationParameters.BackBufferHeight];
                gd.GetBackBufferData(BackBuffer);

                using (RenderTarget2D target = new RenderTarget2D(gd, 64, 48, false, SurfaceFormat.Color, DepthFormat.Depth24))
                {
                    Device.Renderer.RenderToTexture(target, Color.White);
                    Target = new Color[64 * 48];
                    target.GetData(Target);
                }
                Device.Exit();
            }

            public void OnEndRun() { Calls.Add("EndRun"); }
        }

        [Fact]
        public void Run_CallsTheHooksInOrder_DrawsSpriteAndQuad_RendersToTexture_AndExitEndsRun()
        {
            DeviceSetting setting = new DeviceSetting(DevicePlatform.ZDEVICE_XNA);
            setting.preferredScreenWidth = 64;
            setting.preferredScreenHeight = 48;
            setting.clearScreenColor = Color.Black;
            StepFlow flow = new StepFlow();

            TestGame.Run(flow, setting);

            Assert.Matches(new Regex(@"^Initialize BeginRun( (Update PostUpdate )+Draw3D PostDraw3D Draw2D PostDraw2D){3} EndRun$"), string.Join(" ", flow.Calls));

            Assert.Equal(Color.Red, flow.BackBuffer[13 * 64 + 13]);
            Assert.Equal(Color.Black, flow.BackBuffer[40 * 64 + 5]);
            Assert.Equal(Color.Blue, flow.BackBuffer[(int)flow.QuadOnScreen.Y * 64 + (int)flow.QuadOnScreen.X]);

            Assert.Equal(Color.Blue, flow.Target[24 * 64 + 32]);
            Assert.Equal(Color.White, flow.Target[0]);
        }
    }
}
