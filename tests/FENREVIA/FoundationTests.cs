using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FENREVIA.Components;
using FENREVIA.Components.Core;
using FENREVIA.D3D.Camera;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Entity;
using Xunit;

namespace Tests.FENREVIA
{
    // the Keyboard test sets MonoGame's process-wide key list: not beside a running GameDevice
    [Collection("ZGLOBAL")]
    public class FoundationTests
    {
        [Theory]
        [InlineData("1.5", 1.5f)]
        [InlineData("-2e1", -20f)]
        [InlineData("abc", 0f)]
        public void StrToFloat_ReadsInvariantNumbersAndGivesZeroOnText(string text, float expected)
        {
            Assert.Equal(expected, global::FENREVIA.Helper.String.StrToFloat(text));
        }

        [Fact]
        public void StrToInt_ReadsNumbersUpToTheDelimiterAndGivesZeroOnText()
        {
            Assert.Equal(42, global::FENREVIA.Helper.String.StrToInt("42"));
            Assert.Equal(12, global::FENREVIA.Helper.String.StrToInt("12;", ';'));
            Assert.Equal(0, global::FENREVIA.Helper.String.StrToInt("x"));
        }

        [Theory]
        [InlineData("Content/Gui/menu.png", true, "menu.png")]
        [InlineData("Content/Gui/menu.png", false, "menu")]
        [InlineData("C:\\art\\rock", false, "rock")]
        public void GetFileNameFromFilePath_KeepsOrDropsTheExtension(string path, bool withExt, string expected)
        {
            Assert.Equal(expected, global::FENREVIA.Helper.IO.GetFileNameFromFilePath(path, withExt));
        }

        [Fact]
        public void PathHelpers_SplitFolderAndChangeExtension()
        {
            Assert.Equal("Content/Meshes/", global::FENREVIA.Helper.IO.GetFilePathFromURI("Content/Meshes/tree.obj"));
            Assert.Equal("", global::FENREVIA.Helper.IO.GetFilePathFromURI("tree.obj"));
            Assert.Equal("Content/Meshes/tree.mtl", global::FENREVIA.Helper.IO.ChangeExtensionName("Content/Meshes/tree.obj", ".mtl"));
        }

        [Theory]
        [InlineData(-90f, 270f)]
        [InlineData(-450f, 270f)]
        [InlineData(450f, 90f)]
        [InlineData(90f, 90f)]
        public void ClampAngle_WrapsIntoOneTurn(float angle, float expected)
        {
            Assert.Equal(expected, global::FENREVIA.Helper.Angle.ClampAngle(angle));
            Assert.Equal(new Vector3(expected), global::FENREVIA.Helper.Angle.ClampAngles(new Vector3(angle)));
        }

        public static IEnumerable<object[]> VertexTypes()
        {
            foreach (Type t in new[] { typeof(VertexPNT), typeof(VertexPNTT), typeof(VertexPNTTB), typeof(VertexPNTTWI),
                                       typeof(VertexPNTTBWI), typeof(VertexPT), typeof(VertexPNTC) })
                yield return new object[] { t };
        }

        [Theory]
        [MemberData(nameof(VertexTypes))]
        public void VertexDeclaration_MatchesTheFields(Type t)
        {
            VertexDeclaration decl = ((IVertexType)Activator.CreateInstance(t)).VertexDeclaration;
            FieldInfo[] fields = t.GetFields(BindingFlags.Public | BindingFlags.Instance);
            VertexElement[] elements = decl.GetVertexElements();

            Assert.Equal(Marshal.SizeOf(t), decl.VertexStride);
            Assert.Equal(fields.Length, elements.Length);
            for (int i = 0; i < fields.Length; i++)
                Assert.Equal((int)Marshal.OffsetOf(t, fields[i].Name), elements[i].Offset);
            Assert.Equal(VertexElementUsage.Position, elements[0].VertexElementUsage);
        }

        [Fact]
        public void CameraFrustum_CornersFollowTheMatrix()
        {
            Matrix view = Matrix.CreateLookAt(Vector3.Zero, Vector3.Forward, Vector3.Up);
            CameraFrustum frustum = new CameraFrustum(view * Matrix.CreateOrthographicOffCenter(-1, 1, -1, 1, 1, 10));
            Assert.Contains(new Vector3(-1, 1, -1), frustum.cornerArray);
            Assert.Contains(new Vector3(1, -1, -10), frustum.cornerArray);

            frustum.Matrix = view * Matrix.CreateOrthographicOffCenter(-2, 2, -2, 2, 1, 5);
            Assert.Contains(new Vector3(2, -2, -5), frustum.cornerArray);
            Assert.Equal(frustum.GetCorners(), frustum.cornerArray);
        }

        [Fact]
        public void ComponentManager_FindsAnAddedComponentByType_AndUpdatesIt()
        {
            Base3DEntity entity = new Base3DEntity();
            ModelBaseComponentMngr mngr = new ModelBaseComponentMngr(entity);
            RotationComponent rotation = new RotationComponent(0, 10, 0, false);

            Assert.Same(rotation, mngr.AddComponent(rotation));
            Assert.Same(rotation, mngr.GetComponent<RotationComponent>());
            Assert.Null(mngr.GetComponent<MoveToPaths>());
            Assert.Throws<Exception>(() => mngr.AddComponent(rotation));

            mngr.Update(2f);
            Assert.Equal(20f, entity.rotY, 3);

            rotation.Destroy();
            Assert.Null(mngr.GetComponent<RotationComponent>());
        }

        [Fact]
        public void Keyboard_FindsPressAndReleaseEdgesOverFrames()
        {
            MethodInfo setKeys = typeof(Microsoft.Xna.Framework.Input.Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic);
            global::FENREVIA.IO.Keyboard kb = new global::FENREVIA.IO.Keyboard();
            kb.Initialize();
            try
            {
                setKeys.Invoke(null, new object[] { new List<Keys> { Keys.Up } });
                kb.Update();
                Assert.True(kb.IsKeyPressed(Keys.Up) && kb.IsKeyHoldDown(Keys.Up) && !kb.IsKeyReleased(Keys.Up));

                kb.Update();
                Assert.True(!kb.IsKeyPressed(Keys.Up) && kb.IsKeyHoldDown(Keys.Up));

                setKeys.Invoke(null, new object[] { new List<Keys>() });
                kb.Update();
                Assert.True(kb.IsKeyReleased(Keys.Up) && !kb.IsKeyHoldDown(Keys.Up) && !kb.IsKeyPressed(Keys.Up));
            }
            finally
            {
                setKeys.Invoke(null, new object[] { new List<Keys>() });
            }
        }

        [Fact]
        public void TopDownCamera_ZoomsAroundItsHeight_AndMovesKeepItsPan()
        {
            CameraTopDownPlatformer camera = new CameraTopDownPlatformer();
            camera.Initialize(64, 48); // XZ: at (0,-100,0), zooming moves Y 100 each way
            camera.ZoomOut(50);
            Assert.Equal(-150f, camera.Position().Y);
            camera.ZoomIn(500);
            Assert.Equal(0f, camera.Position().Y);

            camera.Reset(new Vector3(0, -100, 0), -10f, 100, 100);
            Assert.Equal(-10f, camera.PanValue);
            camera.PanDown(20);
            camera.MoveUp(5);
            Assert.Equal(-5f, camera.LookAtTargetPos().Z);
        }

        [Fact]
        public void CompressedBytesFile_DecompressedToAStream_ReadsBackAsTheText()
        {
            string dir = AppContext.BaseDirectory;
            System.IO.File.WriteAllText(dir + "text.txt", "text");

            Assert.True(global::FENREVIA.IO.FileHelper.SaveFileToCompressedBytesFile(dir + "text.txt", dir + "text.gz"));
            Assert.Equal("text", new System.IO.StreamReader(global::FENREVIA.IO.FileHelper.DecompressBytesFileToStream(dir + "text.gz")).ReadToEnd());
        }
    }
}
