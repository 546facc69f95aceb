using System;
using System.IO;
using System.Runtime.ExceptionServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA;
using FENREVIA.Content;
using FENREVIA.Content.Effect;
using FENREVIA.Device;
using Xunit;

namespace Tests.FENREVIA
{
    // The game's four shipped effects through EffectContentMngr on the real GameDevice (under Xvfb), at the game's paths.
    [Collection("ZGLOBAL")]
    public class EffectContentTests
    {
        class JobFlow : GameFlow
        {
            public Action<GameDevice> Job;
            public Exception Error;
            GameDevice _device;

            public void OnInitialize(GameDevice gameDevice) { _device = gameDevice; }
            public void OnBeginRun()
            {
                try { Job(_device); } catch (Exception e) { Error = e; }
                _device.Exit();
            }
            public void OnUpdate(GameTime gt, float elapseTimeMs) { }
            public void OnPostUpdate(GameTime gt, float elapseTimeMs) { }
            public void OnDraw3D(float elapseTimeMs) { }
            public void OnPostDraw3D(float elapseTimeMs) { }
            public void OnDraw2D(float elapseTimeMs) { }
            public void OnPostDraw2D(float elapseTimeMs) { }
            public void OnEndRun() { }
        }

        // the shipped effects copied next to the test assembly as the game has them next to its exe
        static void OnDevice(Action<GameDevice> job)
        {
            string repo = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(repo, "002_VELLETORNORRIRA"))) repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            string target = Path.Combine(AppContext.BaseDirectory, "Content", "Content", "System");
            Directory.CreateDirectory(target);
            foreach (string file in new[] { "ShadowMapOnly.xnb", "NormalShadowMaps2Lights.xnb", "NormalMaps.FxDX", "WaterShader.FxDX" })
                File.Copy(Path.Combine(repo, "002_VELLETORNORRIRA", "Content", "Content", "System", file), Path.Combine(target, file), true);

            DeviceSetting setting = new DeviceSetting(DevicePlatform.ZDEVICE_XNA);
            setting.preferredScreenWidth = 64;
            setting.preferredScreenHeight = 48;
            JobFlow flow = new JobFlow { Job = job };
            TestGame.Run(flow, setting);   // see TestGame: no game of the test process is disposed
            if (flow.Error != null) ExceptionDispatchInfo.Capture(flow.Error).Throw();
        }

        // every parameter the game's FX.cs sets, with the type it sets
        static void SetAll(Effect effect, Texture2D texture, params object[] namesAndValues)
        {
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                EffectParameter p = effect.Parameters[(string)namesAndValues[i]];
                Assert.True(p != null, (string)namesAndValues[i]);
                object v = namesAndValues[i + 1];
                if (v is Matrix) p.SetValue((Matrix)v);
                else if (v is Vector3) p.SetValue((Vector3)v);
                else if (v is Vector4) p.SetValue((Vector4)v);
                else if (v is float) p.SetValue((float)v);
                else if (v is int) p.SetValue((int)v);
                else p.SetValue(texture);
            }
        }

        const string T = "texture";
        static readonly Vector4 Black = Vector4.Zero;

        [Fact]
        public void TheFourEffects_LoadByBothPaths_HaveEveryParameterTheGameSets_AndDrawTheTextureColour()
        {
            Color[] screen = new Color[64 * 48];
            Color colour = new Color(200, 100, 50);
            OnDevice(d =>
            {
                EffectContentMngr mngr = d.Content.CustomEffectContentMngr;
                EffectContent shadow = mngr.Load("Content/System/ShadowMapOnly", false);
                EffectContent lit = mngr.Load("Content/System/NormalShadowMaps2Lights", false);
                EffectContent normal = mngr.Load("Content/Content/System/NormalMaps.FxDX", true);
                EffectContent water = mngr.Load("Content/Content/System/WaterShader.FxDX", true);
                Assert.Equal("NormalMaps", normal.name);
                Assert.Equal(4, mngr.Count);

                GraphicsDevice gd = d.Renderer.GraphicDevice;
                Texture2D texture = new Texture2D(gd, 2, 2);
                texture.SetData(new[] { colour, colour, colour, colour });
                Matrix m = Matrix.Identity;
                Vector3 v = Vector3.Down;
                SetAll(shadow.effect, texture, "__World", m, "__LightViewProj", m);
                SetAll(water.effect, texture, "LightDirection", v, "AmbientColor", Black, "AmbientIntensity", 1f, "DiffuseColor", Black,
                    "DiffuseIntensity", 1f, "SpecularColor", Black, "World", m, "View", m, "Projection", m, "TotalTime", 1f,
                    "EyePosition", v, "ColorMap", T, "NormalMap", T);
                SetAll(normal.effect, texture, "__Light1_Enabled", 1, "__ViewAmbientColor", Black, "__ViewAmbientIntensity", 1f,
                    "__ViewDiffuseColor", Black, "__ViewDiffuseIntensity", 1f, "__ViewSpecularColor", Black, "__ViewSpecularColorIntensity", 1f,
                    "__Light1_Direction", v, "__Light1_DiffuseColor", Black, "__Light1_DiffuseIntensity", 1f, "__Light1_SpecularColor", Black,
                    "__Light1_SpecularColorIntensity", 1f, "__World", m, "__View", m, "__Projection", m, "__ObjectPosition", v,
                    "__CameraPosition", Vector3.Backward, "__ColorMap", T, "__NormalMap", T);
                // lit only by a white ambient light, with an empty shadow map: the texture's own colour
                SetAll(lit.effect, texture, "__World", m, "__View", m, "__Projection", m, "__SM_LightViewProj", m,
                    "__ObjectPosition", Vector3.Zero, "__CameraPosition", Vector3.Backward, "__SM_LightDirection", Vector3.Backward,
                    "__Light1_Direction", v, "__Light2_Direction", v, "__ColorMap", T, "__NormalMap", T, "__ShadowMap", T,
                    "__ViewAmbientColor", Vector4.One, "__ViewAmbientIntensity", 1f, "__ViewDiffuseColor", Black, "__ViewDiffuseIntensity", 0f,
                    "__ViewSpecularColor", Black, "__ViewSpecularColorIntensity", 0f, "__Light1_DiffuseColor", Black, "__Light1_DiffuseIntensity", 0f,
                    "__Light1_SpecularColor", Black, "__Light1_SpecularColorIntensity", 0f, "__Light2_DiffuseColor", Black,
                    "__Light2_DiffuseIntensity", 0f, "__Light2_SpecularColor", Black, "__Light2_SpecularColorIntensity", 0f);
                using (RenderTarget2D empty = new RenderTarget2D(gd, 4, 4, false, SurfaceFormat.Single, DepthFormat.Depth24))
                {
                    gd.SetRenderTarget(empty);
                    gd.Clear(Color.White);
                    gd.SetRenderTarget(null);
                    lit.effect.Parameters["__ShadowMap"].SetValue(empty);

                    VertexPositionNormalTexture[] quad = {
                        new VertexPositionNormalTexture(new Vector3(-1, -1, 0.5f), Vector3.Backward, new Vector2(0, 1)),
                        new VertexPositionNormalTexture(new Vector3(-1, 1, 0.5f), Vector3.Backward, new Vector2(0, 0)),
                        new VertexPositionNormalTexture(new Vector3(1, -1, 0.5f), Vector3.Backward, new Vector2(1, 1)),
                        new VertexPositionNormalTexture(new Vector3(1, 1, 0.5f), Vector3.Backward, new Vector2(1, 0)) };
                    gd.Clear(Color.Black);
                    gd.RasterizerState = RasterizerState.CullNone;
                    lit.effect.CurrentTechnique.Passes[0].Apply();
                    gd.DrawUserPrimitives(PrimitiveType.TriangleStrip, quad, 0, 2);
                    gd.GetBackBufferData(screen);
                }
            });

            Assert.Equal(colour, screen[24 * 64 + 32]);
            Assert.Equal(colour, screen[0]);
        }

        [Fact]
        public void MissingEffect_OrSelfStorageForAnXnb_Throws()
        {
            OnDevice(d =>
            {
                EffectContentMngr mngr = d.Content.CustomEffectContentMngr;
                Assert.StartsWith("Not a valid custom effect content or file does not exist |",
                    Assert.Throws<Exception>(() => mngr.Load("Content/Content/System/None.FxDX", true)).Message);
                Assert.StartsWith("Not a valid compiled effect content or file does not exist |",
                    Assert.Throws<Exception>(() => mngr.Load("Content/System/None", false)).Message);
                Assert.StartsWith("Valid storageType are Global or Scene only",
                    Assert.Throws<Exception>(() => mngr.Load("Content/System/ShadowMapOnly", ContentStorageType.Self)).Message);
                Assert.Equal(0, mngr.Count);
            });
        }
    }
}
