using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA;
using FENREVIA.Content;
using FENREVIA.Content.Font;
using FENREVIA.Content.Mesh;
using FENREVIA.Content.Texture;
using FENREVIA.D2D.Screen.Sprite;
using FENREVIA.D3D.Camera;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Entity;
using FENREVIA.D3D.Model;
using FENREVIA.D3D.Quad;
using FENREVIA.Device;
using Xunit;

namespace Tests.FENREVIA
{
    // 2D and mesh content on the real GameDevice (under Xvfb): the job runs once the device and managers exist,
    // then the game exits after one drawn frame (or, given Done, after the drawn frame where Done says so).
    [Collection("ZGLOBAL")]
    public class ContentTests
    {
        class JobFlow : GameFlow
        {
            public GameDevice Device;
            public Action<GameDevice> Job, AfterDraw;
            public Func<bool> Done;
            public Exception Error;

            public void OnInitialize(GameDevice gameDevice) { Device = gameDevice; }
            public void OnBeginRun() { Try(Job); }
            public void OnUpdate(GameTime gt, float elapseTimeMs) { }
            public void OnPostUpdate(GameTime gt, float elapseTimeMs) { }
            public void OnDraw3D(float elapseTimeMs) { }
            public void OnPostDraw3D(float elapseTimeMs) { }
            public void OnDraw2D(float elapseTimeMs) { }
            public void OnPostDraw2D(float elapseTimeMs) { Try(AfterDraw); if (Done == null || Done()) Device.Exit(); }
            public void OnEndRun() { }

            void Try(Action<GameDevice> action)
            {
                if (action == null || Error != null) return;
                try { action(Device); } catch (Exception e) { Error = e; Device.Exit(); }
            }
        }

        internal static void OnDevice(Action<GameDevice> job, Action<GameDevice> afterDraw = null, Func<bool> done = null)
        {
            DeviceSetting setting = new DeviceSetting(DevicePlatform.ZDEVICE_XNA);
            setting.preferredScreenWidth = 64;
            setting.preferredScreenHeight = 48;
            setting.clearScreenColor = Color.Black;
            JobFlow flow = new JobFlow { Job = job, AfterDraw = afterDraw, Done = done };
            TestGame.Run(flow, setting);
            if (flow.Error != null) ExceptionDispatchInfo.Capture(flow.Error).Throw();
        }

        // OnDevice on a locale whose decimal separator is a comma (de-DE), the thread's culture put back after
        static void OnDeviceWithCommaDecimals(Action<GameDevice> job)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { OnDevice(job); }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        // copies committed test data next to the test assembly, returns the path relative to it
        internal static string Data(string folder, params string[] files)
        {
            string source = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(source, "tests", "FENREVIA", "Data"))) source = Path.GetDirectoryName(source.TrimEnd('/'));
            foreach (string file in files)
            {
                Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, folder));
                File.Copy(Path.Combine(source, "tests", "FENREVIA", "Data", "Mesh", file), Path.Combine(AppContext.BaseDirectory, folder, file), true);
            }
            return folder + "/" + files[0];
        }

        // copies a file of the game's Content/Content/System into a folder next to the test assembly
        static void GameSystemContent(string file, string folder)
        {
            string source = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(source, "002_VELLETORNORRIRA"))) source = Path.GetDirectoryName(source.TrimEnd('/'));
            Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, folder));
            File.Copy(Path.Combine(source, "002_VELLETORNORRIRA", "Content", "Content", "System", file), Path.Combine(AppContext.BaseDirectory, folder, file), true);
        }

        static string Write(string relativePath, string text)
        {
            string full = Path.Combine(AppContext.BaseDirectory, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, text);
            return relativePath;
        }

        static T Internal<T>(object owner, string member)
        {
            Type type = owner.GetType();
            FieldInfo field = type.GetField(member, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (field != null) return (T)field.GetValue(owner);
            return (T)type.GetProperty(member, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        static MeshGroup Group(MeshContent mesh, string name)
        {
            for (int i = 0; i < mesh.GroupsCount; i++)
                if (Internal<string>(mesh.GetMeshGroup(i), "name") == name) return mesh.GetMeshGroup(i);
            throw new Exception("no group " + name);
        }

        [Fact]
        public void TextureAtlas_CutIntoFrames_AndTheSpriteDrawsTheFrameItsIndexPicks()
        {
            TextureContent frames = null;
            Color[][] framePixels = new Color[3][];
            Color[] screen = new Color[64 * 48];
            OnDevice(d =>
            {
                using (Texture2D atlas = new Texture2D(d.Renderer.GraphicDevice, 6, 2))
                using (FileStream png = File.Create(Path.Combine(AppContext.BaseDirectory, "atlas.png")))
                {
                    Color[] pixels = new Color[12];
                    for (int i = 0; i < 12; i++) pixels[i] = (i % 6) < 2 ? Color.Red : (i % 6) < 4 ? Color.Lime : Color.Blue;
                    atlas.SetData(pixels);
                    atlas.SaveAsPng(png, 6, 2);
                }
                Texture2DAtlas handle = d.Content.TextureContentMngr.LoadTextureAtlasHandle("atlas.png");
                frames = d.Content.TextureContentMngr.Load(handle, 0, 0, 6, 2, 2, 2, true, false);

                SSpriteEntity sprite = d.D2DMngr.ScreenMngr.SpritelMngr.Create("frame", 10, 10, frames);
                sprite.SetTextureContentIndex = 2;
                sprite.depthPosition = 3;
                sprite.ScaleX = 4;
                sprite.ScaleY = 4;
            },
            d =>
            {
                d.Renderer.GraphicDevice.GetBackBufferData(screen);
                for (int f = 0; f < frames.ImageCount; f++)
                {
                    framePixels[f] = new Color[4];
                    ((Texture2D)frames.GetTexture(f)).GetData(framePixels[f]);
                }
            });

            Assert.Equal(3, frames.ImageCount);
            Assert.All(framePixels[0], c => Assert.Equal(Color.Red, c));
            Assert.All(framePixels[1], c => Assert.Equal(Color.Lime, c));
            Assert.All(framePixels[2], c => Assert.Equal(Color.Blue, c));
            Assert.Equal(Color.Blue, screen[13 * 64 + 13]);
            Assert.Equal(Color.Black, screen[30 * 64 + 30]);
        }

        [Fact]
        public void AnimatedTexture_OnAQuad_ShowsItsSecondFrameAfterItsInterval()
        {
            List<Color> centre = new List<Color>();
            QuadEntity quad = null;
            int start = 0, elapsed = 0;
            OnDevice(d =>
            {
                string[] files = { Data("TestData/Anim", "Rock01.png", "EG_WHOLE.png"), "TestData/Anim/EG_WHOLE.png" };
                TextureContent frames = d.Content.TextureContentMngr.Load(files, ContentStorageType.Global, new[] { new TextureAnimationKey(1, 0, 2, true, 300) });
                ((CameraFreeSpace)d.D3DMngr.Camera).Reset();
                start = Environment.TickCount;
                quad = d.D3DMngr.QuadMngr.Create(Vector3.Zero, 4f, 4f, frames);
            },
            d =>
            {
                Color[] screen = new Color[64 * 48];
                d.Renderer.GraphicDevice.GetBackBufferData(screen);
                centre.Add(screen[24 * 64 + 32]);
            },
            () => (elapsed = Environment.TickCount - start) > 5000 || centre.Contains(new Color(0, 200, 0)));

            Assert.True(quad.Material.Texture0Anim.IsAnimated);
            Assert.Equal(new Color(128, 128, 128), centre[0]); // Rock01, then EG_WHOLE
            Assert.Contains(new Color(0, 200, 0), centre);
            Assert.InRange(elapsed, 300, 5000);
        }

        [Fact]
        public void XnbTextures_LoadedAsTexturesIntoTheirOwnContentManager_GiveBothImages()
        {
            OnDevice(d =>
            {
                Data("Content/TestData/Self", "Rock01_0.xnb", "EG_WHOLE_0.xnb");
                TextureContent both = d.Content.TextureContentMngr.Load(new[] { "TestData/Self/Rock01_0", "TestData/Self/EG_WHOLE_0" }, TextureType.Texture, ContentStorageType.Self, null);
                Assert.Equal(2, both.ImageCount);
                Assert.Equal(2, ((Texture2D)both.GetTexture(1)).Width);
            });
        }

        [Fact]
        public void CustomEffect_OnAnAnimatedTexture_DrawsOverSeveralLoops()
        {
            GameSystemContent("ShadowMapOnly.xnb", "Content/Content/System");
            int start = 0, draws = 0;
            OnDevice(d =>
            {
                // two images, the default key: 30 ms a frame, its end frame is the image count
                TextureContent frames = d.Content.TextureContentMngr.Load(new[] { Data("TestData/Anim", "Rock01.png", "EG_WHOLE.png"), "TestData/Anim/EG_WHOLE.png" }, ContentStorageType.Global);
                ((CameraFreeSpace)d.D3DMngr.Camera).Reset();
                QuadEntity quad = d.D3DMngr.QuadMngr.Create(Vector3.Zero, 4f, 4f, frames);
                quad.Material.CustomEffect.enabled = true;
                quad.Material.CustomEffect.customEffectContent = d.Content.CustomEffectContentMngr.Load("Content/System/ShadowMapOnly", false);
                quad.Material.CustomEffect.customEffectMode = EntityCustomEffectMode.UseCompleteCustomEffect;
                start = Environment.TickCount;
            },
            d => draws++,
            () => Environment.TickCount - start > 600);

            Assert.True(draws > 1);
        }

        // an effect of the content manager, destroyed, is still the manager's: loaded again, it is the same usable effect
        [Fact]
        public void CustomEffect_DestroyedThenLoadedAgain_IsUsable()
        {
            GameSystemContent("ShadowMapOnly.xnb", "Content/Content/System");
            OnDevice(d =>
            {
                d.Content.CustomEffectContentMngr.Load("Content/System/ShadowMapOnly", false).Destroy();
                Assert.False(d.Content.CustomEffectContentMngr.Load("Content/System/ShadowMapOnly", false).effect.IsDisposed);
                d.Content.CustomEffectContentMngr.Load("Content/System/ShadowMapOnly", ContentStorageType.Global).Destroy();
                Assert.False(d.Content.CustomEffectContentMngr.Load("Content/System/ShadowMapOnly", ContentStorageType.Global).effect.IsDisposed);
            });
        }

        [Fact]
        public void FontContentMngr_GivesTwoLoadsOfOneFileUniqueNames()
        {
            GameSystemContent("ArialTruTypeFont.xnb", "Content/TestData");

            OnDevice(d =>
            {
                FontContent first = d.Content.FontContentMngr.Load("TestData/ArialTruTypeFont", ContentStorageType.Internal);
                FontContent second = d.Content.FontContentMngr.Load("TestData/ArialTruTypeFont", ContentStorageType.Global);
                Assert.Equal("ArialTruTypeFont", first.name);
                Assert.Equal("ArialTruTypeFont1", second.name);
                second.name = "ArialTruTypeFont";
                Assert.Equal("ArialTruTypeFont1", second.name);
                Assert.Throws<Exception>(() => d.Content.FontContentMngr.Load("TestData/NoFont", ContentStorageType.Global));
            });
        }

        [Fact]
        public void XnbModel_GivesOneGroupPerPart_WithItsTextureNamedAfterTheTextureFile()
        {
            OnDevice(d =>
            {
                string path = Data("TestData/Mesh", "TwoParts.xnb", "Rock01_0.xnb", "EG_WHOLE_0.xnb");
                MeshContent mesh = d.Content.MeshContentMngr.Load(MeshFileFormat.XNA_PIPELINE, path, VertexType.POSITION_NORMAL_TEXTURE);

                Assert.Equal(2, mesh.GroupsCount);
                Assert.Equal(3, mesh.FacesCount);
                MeshGroup ground = Group(mesh, "Ground"), rock = Group(mesh, "Rock");
                Assert.Equal(2, ground.FacesCount);
                Assert.Equal(3, rock.VerticesCount);
                Assert.Equal("EG_WHOLE", ground.GetMaterials(0).diffuseTextureContent.name);
                Assert.Same(rock.GetMaterials(0).diffuseTextureContent, d.Content.TextureContentMngr.GetContent("Rock01"));
                Assert.Equal(new Vector3(2, 1, -0.01f), rock.GroupMinMax(0).Min);
                Assert.Equal(new Vector3(3, 2, 0.01f), rock.GroupMinMax(0).Max);

                MeshContent again = d.Content.MeshContentMngr.Load(MeshFileFormat.Xnb, path, VertexType.PNT);
                Assert.Same(rock.GetMaterials(0).diffuseTextureContent, Group(again, "Rock").GetMaterials(0).diffuseTextureContent);

                Exception missing = Assert.Throws<Exception>(() => d.Content.MeshContentMngr.Load(MeshFileFormat.Xnb, "TestData/Mesh/None.xnb", VertexType.PNT));
                Assert.StartsWith("Unable to load XNB model or file does not exist |", missing.Message);
            });
        }

        [Fact]
        public void ObjMesh_GivesItsTwoGroups_FacesBoundsAndMaterialTextures()
        {
            OnDevice(d =>
            {
                string path = Data("TestData/Obj", "TwoParts.obj", "TwoParts.mtl", "Rock01.png", "EG_WHOLE.png");
                MeshContent mesh = d.Content.MeshContentMngr.Load(MeshFileFormat.OBJ, path, VertexType.PNT, MeshGroupType.MultiGroup, MeshBufferType.GroupBuffer, false);

                Assert.Equal(2, mesh.GroupsCount);
                Assert.Equal(9, mesh.VerticesCount);
                MeshGroup ground = Group(mesh, "Ground"), rock = Group(mesh, "Rock");
                Assert.Equal(2, ground.FacesCount);
                Assert.Equal(1, rock.FacesCount);
                Assert.Equal(new Vector3(0, 0, 0), ground.GroupMinMax(0).Min);
                Assert.Equal(new Vector3(1, 0, 1), ground.GroupMinMax(0).Max);
                Assert.Equal("EG_WHOLE", ground.GetMaterials(0).diffuseTextureContent.name);
                Assert.Equal("Rock01", rock.GetMaterials(0).diffuseTextureContent.name);
            });
        }

        [Fact]
        public void ObjMesh_WithDoubleSpacesAndDecimals_OnACommaDecimalLocale_ReadsItsVerticesInBothLoaders()
        {
            string path = Write("TestData/Obj/Spaced.obj", "v  0.5 0 0\nv  1.5 0 0\nv  1.5 2.5 0\nvt 0 0\nvn 0 0 1\no Tri\ng Tri\nf 1/1/1 2/1/1 3/1/1\n");
            OnDeviceWithCommaDecimals(d =>
            {
                foreach (MeshGroupType type in new[] { MeshGroupType.MultiGroup, MeshGroupType.SingleGroup })
                {
                    MeshContent mesh = d.Content.MeshContentMngr.Load(MeshFileFormat.OBJ, path, VertexType.PNT, type, MeshBufferType.GroupBuffer, false);
                    MinMax bounds = mesh.GetMeshGroup(0).GroupMinMax(0);
                    Assert.Equal(new[] { 0.5f, 0, 1.5f, 2.5f }, new[] { bounds.Min.X, bounds.Min.Y, bounds.Max.X, bounds.Max.Y });
                }
            });
        }

        const string MS3D =
            "// MilkShape 3D ASCII\n\nFrames: 30\nFrame: 1\n\nMeshes: 2\n" +
            "\"Ground\" 0 0\n3\n0 0 0 0 0 0 0\n0 1 0 0 1 0 0\n0 1 0 1 1 1 0\n1\n0 1 0\n1\n0 0 1 2 0 0 0 1\n" +
            "\"Rock\" 0 0\n3\n0 2 1 0 0 0 0\n0 3 1 0 1 0 0\n0 3 2 0 1 1 0\n1\n0 0 1\n2\n0 0 1 2 0 0 0 1\n0 0 2 1 0 0 0 1\n" +
            "\nMaterials: 1\n\"stone\"\n0.2 0.2 0.2 1\n0.8 0.8 0.8 1\n0 0 0 1\n0 0 0 1\n0\n1\n\".\\Rock01.png\"\n\"\"\n" +
            "\nBones: 1\n\"root\"\n\"\"\n8 0 0 0 0 0 0\n2\n1 0 0 0\n30 0 1 0\n2\n1 0 0 0\n30 0 0 0\n";

        [Fact]
        public void Ms3dTextMesh_GivesItsGroups_FramesOfTheJointAnimation_AndMaterialName()
        {
            OnDevice(d =>
            {
                string path = Write("TestData/Ms3d/TwoGroups.txt", MS3D);
                MeshContent mesh = d.Content.MeshContentMngr.Load(MeshFileFormat.MS3D, path, VertexType.PNT, MeshGroupType.MultiGroup, MeshBufferType.GroupBuffer, false, true, false, false, false, false);

                Assert.Equal(2, mesh.GroupsCount);
                Assert.True(mesh.IsAnimatedMesh);
                Assert.Equal(30, mesh.FramesCount);
                MeshGroup ground = Group(mesh, "Ground"), rock = Group(mesh, "Rock");
                Assert.Equal(1, ground.FacesCount);
                Assert.Equal(2, rock.FacesCount);
                Assert.Equal("Rock01.png", Internal<string>(rock, "TextureFileName"));
                Assert.Equal(new Vector3(3, 2, 1), mesh.BaseMinMax(0).Max);
                Assert.True(mesh.BaseMinMax(29).Max.Y > mesh.BaseMinMax(0).Max.Y);
            });
        }

        // "Still" bound to a joint with no keys, "One" to a joint with one key at frame 1 that lifts it by 0.5
        const string KeylessMS3D =
            "// MilkShape 3D ASCII\n\nFrames: 30\nFrame: 1\n\nMeshes: 2\n" +
            "\"Still\" 0 0\n3\n0 4.5 1 0 0 0 0\n0 5.5 1 0 1 0 0\n0 5.5 2.5 0 1 1 0\n1\n0 0 1\n2\n0 0 1 2 0 0 0 1\n0 0 1 2 0 0 0 1\n" +
            "\"One\" 0 0\n3\n0 0 0 0 0 0 1\n0 1 0 0 1 0 1\n0 1 1 0 1 1 1\n1\n0 0 1\n2\n0 0 1 2 0 0 0 1\n0 0 1 2 0 0 0 1\n" +
            "\nMaterials: 1\n\"stone\"\n0.2 0.2 0.2 1\n0.8 0.8 0.8 1\n0 0 0 1\n0 0 0 1\n0\n1\n\".\\Rock01.png\"\n\"\"\n" +
            "\nBones: 2\n\"still\"\n\"\"\n8 4.5 0 0 0 0 0\n0\n0\n\"one\"\n\"\"\n8 0 0 0 0 0 0\n1\n1 0 0.5 0\n1\n1 0 0 0\n";

        [Fact]
        public void Ms3dTextMesh_OnACommaDecimalLocale_KeepsAKeylessJointsVertices_AndMovesAOneKeyJointOnItsFrame()
        {
            OnDeviceWithCommaDecimals(d =>
            {
                MeshContent mesh = d.Content.MeshContentMngr.Load(MeshFileFormat.MS3D, Write("TestData/Ms3d/Keyless.txt", KeylessMS3D), VertexType.PNT, MeshGroupType.MultiGroup, MeshBufferType.GroupBuffer, false, true, false, false, false, false);

                Assert.Equal(new Vector3(0, 0, -0.01f), mesh.BaseMinMax(0).Min);
                Assert.Equal(new Vector3(5.5f, 2.5f, 0.01f), mesh.BaseMinMax(0).Max);
                Assert.Equal(new Vector3(0, 0.5f, -0.01f), mesh.BaseMinMax(1).Min);
                Assert.Equal(new Vector3(5.5f, 2.5f, 0.01f), mesh.BaseMinMax(1).Max);
            });
        }

        // no bones: a static mesh, its vertices bound to no joint (-1)
        const string StaticMS3D =
            "// MilkShape 3D ASCII\n\nFrames: 30\nFrame: 1\n\nMeshes: 1\n" +
            "\"Rock\" 0 0\n3\n0 2 1 0 0 0 -1\n0 3 1 0 1 0 -1\n0 3 2 0 1 1 -1\n1\n0 0 1\n1\n0 0 1 2 0 0 0 1\n" +
            "\nMaterials: 1\n\"grass\"\n0.2 0.2 0.2 1\n0.8 0.8 0.8 1\n0 0 0 1\n0 0 0 1\n0\n1\n\".\\EG_WHOLE.png\"\n\"\"\n\nBones: 0\n";

        [Fact]
        public void ObjModel_AndStaticMs3dModel_Draw()
        {
            Color[] screen = new Color[64 * 48];
            Vector3[] rocks = new Vector3[2];
            OnDevice(d =>
            {
                CameraFreeSpace camera = (CameraFreeSpace)d.D3DMngr.Camera;
                camera.Reset();
                Data("TestData/Ms3d", "EG_WHOLE.png");
                MeshContent[] meshes =
                {
                    d.Content.MeshContentMngr.Load(MeshFileFormat.OBJ, Data("TestData/Obj", "TwoParts.obj", "TwoParts.mtl", "Rock01.png", "EG_WHOLE.png"), VertexType.PNT),
                    d.Content.MeshContentMngr.Load(MeshFileFormat.MS3D, Write("TestData/Ms3d/Static.txt", StaticMS3D), VertexType.PNT)
                };
                for (int i = 0; i < 2; i++)
                {
                    ModelEntity model = d.D3DMngr.ModelMngr.Create(meshes[i], "model", new Vector3(4 * i - 7.3f, -2.7f, 0));
                    model.Scale(2, 2, 2);
                    rocks[i] = camera.ViewPort.Project(Vector3.Transform(new Vector3(2.7f, 1.3f, 0), model.WorldMatrix), camera.WorldViewProjMatrix.Projection, camera.WorldViewProjMatrix.View, Matrix.Identity);
                }
            },
            d => d.Renderer.GraphicDevice.GetBackBufferData(screen));

            foreach (Vector3 rock in rocks) // each model's Rock triangle is on screen
                Assert.NotEqual(Color.Black, screen[(int)rock.Y * 64 + (int)rock.X]);
            Color ms3d = screen[(int)rocks[1].Y * 64 + (int)rocks[1].X]; // lit, in its texture's colour (0,200,0)
            Assert.True(ms3d.G > 2 * ms3d.R && ms3d.G > 2 * ms3d.B, ms3d.ToString());
        }

        const string DMF =
            "DeleD Map File;\nVersion 1.0;\nuser;project;0.5;\n1;\nm;0;0;0;0;1\"Rock01.png\"1;0\n2;\n" +
            "Ground;\n3;\n0;0;0;\n1;0;0;\n1;0;1;\n1;\n3;0;0;1;2;0;0;1;0;1;1;\n" +
            "Rock;\n3;\n2;1;0;\n3;1;0;\n3;2;0;\n1;\n3;0;0;1;2;0;0;1;0;1;1;\n";

        [Fact]
        public void DmfMesh_GivesItsGroups_FacesBoundsAndMaterialTexture()
        {
            OnDevice(d =>
            {
                Data("TestData/Dmf", "Rock01.png");
                string path = Write("TestData/Dmf/TwoGroups.dmf", DMF);
                MeshContent mesh = d.Content.MeshContentMngr.Load(MeshFileFormat.DMF, path, VertexType.PNT, MeshGroupType.MultiGroup, MeshBufferType.GroupBuffer, false);

                Assert.Equal(2, mesh.GroupsCount);
                Assert.Equal(6, mesh.VerticesCount);
                MeshGroup ground = Group(mesh, "Ground"), rock = Group(mesh, "Rock");
                Assert.Equal(1, ground.FacesCount);
                Assert.Equal(new Vector3(1, 0, 1), ground.GroupMinMax(0).Max);
                Assert.Equal(new Vector3(3, 2, 0), rock.GroupMinMax(0).Max);
                Assert.Equal("Rock01", rock.GetMaterials(0).diffuseTextureContent.name);

                // with weights and indices too, in both loaders
                Assert.Equal(6, d.Content.MeshContentMngr.Load(MeshFileFormat.DMF, path, VertexType.PNTTWI, MeshGroupType.MultiGroup, MeshBufferType.GroupBuffer, false).VerticesCount);
                Assert.Equal(6, d.Content.MeshContentMngr.Load(MeshFileFormat.DMF, path, VertexType.PNTTWI, MeshGroupType.SingleGroup, MeshBufferType.GroupBuffer, false).GetMeshGroup(0)._frames[0].ZU000000074._verticesPNTTWI.Length);
            });
        }

        [Fact]
        public void DmfMesh_WithABlankSecondLayer_LoadsInBothLoaders_AndAsOneGroupHoldsBothGroups()
        {
            OnDevice(d =>
            {
                Data("TestData/Dmf", "Rock01.png");
                string path = Write("TestData/Dmf/Layered.dmf", DMF.Replace("1;0\n", "1;0;1,FFFFFFFF,3;\n"));
                Assert.Equal(2, d.Content.MeshContentMngr.Load(MeshFileFormat.DMF, path, VertexType.PNT, MeshGroupType.MultiGroup, MeshBufferType.GroupBuffer, false).GroupsCount);

                MeshContent mesh = d.Content.MeshContentMngr.Load(MeshFileFormat.DMF, path, VertexType.PNT, MeshGroupType.SingleGroup, MeshBufferType.GroupBuffer, false);
                Assert.Equal(1, mesh.GroupsCount);
                Assert.Equal(6, mesh.GetMeshGroup(0)._frames[0].ZU000000074._verticesPNT.Length);
                Assert.Equal(new Vector3(3, 2, 1), mesh.GetMeshGroup(0).GroupMinMax(0).Max);
            });
        }
    }
}
