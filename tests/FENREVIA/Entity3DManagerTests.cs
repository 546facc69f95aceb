using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using FENREVIA;
using FENREVIA.Content.Mesh;
using FENREVIA.D3D.Camera;
using FENREVIA.D3D.Quad;
using FENREVIA.Device;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.D3D;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Dummy;
using FENREVIA.D3D.Entity;
using FENREVIA.D3D.Model;
using FENREVIA.D3D.Particles;
using FENREVIA.SkyBox;
using Xunit;

namespace Tests.FENREVIA
{
    // ZGLOBAL's managers are process-wide (GameDevice sets them too): these run alone, not beside other classes
    [CollectionDefinition("ZGLOBAL", DisableParallelization = true)]
    public class ZGlobalCollection { }

    // no graphics device: dummies, materials, animations and the texture animation step need none
    [Collection("ZGLOBAL")]
    public class Entity3DManagerTests
    {
        [Fact]
        public void DummyMngr_CreateGetCountDestroy()
        {
            DummyMngr mngr = new DummyMngr();
            mngr.enableUniqueName = true;
            DummyEntity a = mngr.Create(new Vector3(1, 2, 3));
            DummyEntity b = mngr.Create(Vector3.Zero);

            Assert.Equal(2, mngr.Count);
            Assert.Same(a, mngr.GetEntity(a.UID));
            Assert.Same(b, mngr.GetEntity("Dummy1"));
            Assert.Equal(new Vector3(1, 2, 3), a.WorldMatrix.Translation);

            a.Destroy();
            Assert.True(a.IsDestroyed);
            Assert.Equal(1, mngr.Count);
            Assert.Null(mngr.GetEntity(a.UID));
        }

        [Fact]
        public void ParticlesMngr_DestroyReleasesTheEntityOnce()
        {
            ParticlesMngr mngr = new ParticlesMngr();
            ParticlesEntity fx = mngr.Create(new Emitter(), Vector3.Zero, null, "fx", false);
            Assert.Same(fx, mngr.GetEntity("fx"));

            fx.Destroy();
            Assert.True(fx.IsDestroyed);
            Assert.Equal(0, mngr.Count);
        }

        [Fact]
        public void Child_FollowsItsParentAtItsOffset()
        {
            DummyMngr mngr = new DummyMngr();
            DummyEntity parent = mngr.Create(Vector3.Zero);
            DummyEntity child = mngr.Create(Vector3.Zero);
            child.Relation.positionOffset = new Vector3(0, 5, 0);
            parent.Relation.AddChild(child);

            parent.Position(10, 0, 0);
            Assert.Equal(new Vector3(10, 5, 0), child.Position());

            parent.rotZ = 90; // the offset turns with the parent: +Y becomes -X
            Vector3 p = child.Position();
            Assert.True(Vector3.Distance(new Vector3(5, 0, 0), p) < 1e-4f, p.ToString());
        }

        [Theory]
        [InlineData(0)] // no flag: stops animating on the last frame
        [InlineData(1)] // loop: back to the loop start frame
        [InlineData(2)] // hide the entity at the end
        [InlineData(3)] // destroy the entity at the end
        public void TextureAnimation_StepsFramesThenAppliesItsEndFlag(int mode)
        {
            D3DManager d3d = (D3DManager)RuntimeHelpers.GetUninitializedObject(typeof(D3DManager));
            DummyMngr mngr = new DummyMngr();
            DummyEntity owner = mngr.Create(Vector3.Zero);
            EntityTextureAnimation anim = new Material().Texture0Anim;
            anim.ZU000000242 = true; anim.ZU000000427 = 3; anim.ZU000000426 = 1; anim.ZU000000428 = 0;
            anim.ZU000000091 = mode == 1; anim.ZU000000424 = mode == 2; anim.ZU000000425 = mode == 3;

            for (int i = 1; i <= 3; i++)
            {
                anim.ZU000000423 = 0;
                d3d.UpdateUVMappingFrame(owner, anim);
                Assert.Equal(i, anim.ZU000000403);
            }
            anim.ZU000000423 = 0;
            d3d.UpdateUVMappingFrame(owner, anim);

            Assert.Equal(mode == 1 ? 1 : 3, anim.ZU000000403);
            Assert.Equal(mode == 1, anim.IsAnimated);
            Assert.Equal(mode != 2, owner.visible);
            Assert.Equal(mode == 3, owner.IsDestroyed);
        }

        [Fact]
        public void ModelAnimation_PlaysTheActionRange_OnceOrBackAndForth()
        {
            MeshContent mesh = new MeshContent();
            mesh.AnimationKeys = new[] { new MeshAnimationKey("IDLE", 0, 3, true, 0), new MeshAnimationKey("JUMP", 4, 6, false, 0) };
            ModelAnimation anim = new ModelAnimation();
            anim.ZU000000414 = mesh;

            anim.SetAction("JUMP");
            Assert.True(anim.IsPlaying);
            Assert.Equal(4, anim.ZU000000403);
            Assert.True(anim.AdvanceFrame()); Assert.True(anim.AdvanceFrame());
            Assert.Equal(6, anim.ZU000000403);
            Assert.False(anim.AdvanceFrame());
            Assert.False(anim.IsPlaying);

            anim.SetAction("NONE");
            Assert.Equal(6, anim.ZU000000403);

            anim.SetAction("JUMP");
            anim.LoopBackAndForth = true;
            int[] frames = new int[6];
            for (int i = 0; i < frames.Length; i++) { anim.AdvanceFrame(); frames[i] = anim.ZU000000403; }
            Assert.Equal(new[] { 5, 6, 5, 4, 5, 6 }, frames);
        }

        [Fact]
        public void Material_DefaultsAreWhatTheRendererDrawsPlain()
        {
            Material m = new Material();
            Assert.Equal(RenderState.SOLID_CCW, m.renderState);
            Assert.Equal(1f, m.Opacity);
            Assert.Equal(Vector3.One, m.diffuseColor);
            Assert.False(m.CustomEffect.enabled);
            Assert.Null(m.CustomEffect.customEffectContent);
            Assert.False(m.Texture0Anim.IsAnimated);
            Assert.False(m.Texture1Anim.IsAnimated);

            m.Release();
            Assert.True(m.ZU000000106);
        }

        // the real device: a quad's two triangles both draw (the shared 4-vertex buffer is a strip)
        class QuadFlow : GameFlow
        {
            GameDevice device; int frames;
            public Vector2[] Corners = new Vector2[4]; public Color[] Pixels;
            public void OnInitialize(GameDevice gameDevice) { device = gameDevice; }
            public void OnBeginRun()
            {
                CameraFreeSpace camera = (CameraFreeSpace)device.D3DMngr.Camera;
                camera.Reset();
                QuadEntity quad = device.D3DMngr.QuadMngr.Create(Vector3.Zero, 4f, 4f, device.Content.TextureContentMngr.Load(8, 8, Color.Blue));
                quad.Material.enabledLighting = false;
                for (int i = 0; i < 4; i++)
                {
                    Vector3 p = camera.ViewPort.Project(new Vector3(i % 2 == 0 ? -1.5f : 1.5f, i < 2 ? -1.5f : 1.5f, 0), camera.WorldViewProjMatrix.Projection, camera.WorldViewProjMatrix.View, Matrix.Identity);
                    Corners[i] = new Vector2(p.X, p.Y);
                }
            }
            public void OnUpdate(GameTime gt, float elapseTimeMs) { }
            public void OnPostUpdate(GameTime gt, float elapseTimeMs) { }
            public void OnDraw3D(float elapseTimeMs) { }
            public void OnPostDraw3D(float elapseTimeMs) { }
            public void OnDraw2D(float elapseTimeMs) { }
            public void OnPostDraw2D(float elapseTimeMs)
            {
                if (++frames < 2) return;
                Pixels = new Color[64 * 48];
                device.Renderer.GraphicDevice.GetBackBufferData(Pixels);
                device.Exit();
            }
            public void OnEndRun() { }
        }

        [Fact]
        public void Quad_DrawsBothTrianglesOfItsSquare()
        {
            DeviceSetting setting = new DeviceSetting(DevicePlatform.ZDEVICE_XNA);
            setting.preferredScreenWidth = 64; setting.preferredScreenHeight = 48; setting.clearScreenColor = Color.Black;
            QuadFlow flow = new QuadFlow();
            TestGame.Run(flow, setting);

            foreach (Vector2 c in flow.Corners)
                Assert.Equal(Color.Blue, flow.Pixels[(int)c.Y * 64 + (int)c.X]);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SkyBox_FillsTheScreen_BothTrianglesOfTheFaceInView(bool topDisabled)
        {
            Color[] screen = new Color[64 * 48];
            ContentTests.OnDevice(d =>
            {
                ((CameraFreeSpace)d.D3DMngr.Camera).Reset();
                d.D3DMngr.Environment.SkyBox = new SkyBoxEntity(null);
                d.D3DMngr.Environment.SkyBox.DisableTop = topDisabled;
            },
            d => d.Renderer.GraphicDevice.GetBackBufferData(screen));

            Assert.DoesNotContain(Color.Black, screen);
        }

        [Fact]
        public void SkySphere_FillsTheScreen_InItsTextureColour()
        {
            Color[] screen = new Color[64 * 48];
            ContentTests.OnDevice(d =>
            {
                ((CameraFreeSpace)d.D3DMngr.Camera).Reset();
                d.D3DMngr.Environment.SkySphere = new SkySphereEntity(d.Content.TextureContentMngr.Load(ContentTests.Data("TestData/Sky", "EG_WHOLE.png")));
            },
            d => d.Renderer.GraphicDevice.GetBackBufferData(screen));

            Assert.All(screen, c => Assert.Equal(new Color(0, 200, 0), c));
        }

        // the Rock triangle of each model on screen, its render state (and second texture) given, the models left to right and sorted by Z, a transparent quad between
        static Color[] RocksOnScreen(bool oneMesh, bool secondTexture, params RenderState[] states)
        {
            Color[] screen = new Color[64 * 48];
            Vector3[] rocks = new Vector3[states.Length];
            ContentTests.OnDevice(d =>
            {
                CameraFreeSpace camera = (CameraFreeSpace)d.D3DMngr.Camera;
                camera.Reset();
                d.D3DMngr.Environment.SortType = TransparentSortType.EntityZAxisAscending;
                MeshContent mesh = null;
                for (int i = 0; i < states.Length; i++)
                {
                    if (mesh == null || !oneMesh) mesh = d.Content.MeshContentMngr.Load(MeshFileFormat.OBJ, ContentTests.Data("TestData/Obj" + i, "TwoParts.obj", "TwoParts.mtl", "Rock01.png", "EG_WHOLE.png"), VertexType.PNT);
                    ModelEntity model = d.D3DMngr.ModelMngr.Create(mesh, "model" + i, Vector3.Zero);
                    for (int g = 0; g < model.GroupCount; g++)
                        if (model.GetMeshGroup(g).meshGroup.FacesCount == 1)
                        {
                            Material rock = model.GetMeshGroup(g).GetMaterial(0);
                            rock.renderState = states[i];
                            if (secondTexture) rock.textureContent1 = rock.textureContent0;
                        }
                    model.Scale(2, 2, 2);
                    model.Position(4 * i - 7.3f, -2.7f, i);
                    rocks[i] = camera.ViewPort.Project(Vector3.Transform(new Vector3(2.7f, 1.3f, 0), model.WorldMatrix), camera.WorldViewProjMatrix.Projection, camera.WorldViewProjMatrix.View, Matrix.Identity);
                }
                d.D3DMngr.QuadMngr.Create(new Vector3(0, 4, 0.5f), 1f, 1f, d.Content.TextureContentMngr.Load(8, 8, Color.Blue)).Material.renderState = RenderState.Transparent;
            },
            d => d.Renderer.GraphicDevice.GetBackBufferData(screen));
            return System.Array.ConvertAll(rocks, r => screen[(int)r.Y * 64 + (int)r.X]);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SolidModels_EachDrawWithTheCullingOfItsMaterial(bool secondTexture)
        {
            Color[] rocks = RocksOnScreen(false, secondTexture, RenderState.SOLID_CCCW, RenderState.SOLID_CCW);
            Assert.Equal(Color.Black, rocks[0]);
            Assert.NotEqual(Color.Black, rocks[1]);
        }

        [Fact]
        public void TransparentModelsOfOneMesh_SortedAroundAQuad_DrawTheirMesh()
        {
            Assert.All(RocksOnScreen(true, false, RenderState.Transparent, RenderState.Transparent), c => Assert.NotEqual(Color.Black, c));
        }

        [Fact]
        public void ParticlesEntity_FadesToItsEmittersOpacity()
        {
            ParticlesEntity fx = new ParticlesMngr().Create(new Emitter { opacityEnd = 0.5f }, Vector3.Zero, null, "fx", false);
            Assert.Equal(0.5f, fx.ZU000000450.opacityEnd);
        }
    }
}
