/*
 * Gives the rest of the program global static access to the device's content managers, 2D and 3D
 * managers, camera and input devices, so they need not be passed around. Initialize copies each
 * reference out of the given GameDevice and then sets the 3D environment's transparent sorting,
 * ambient and directional lights and fog. CleanUp nulls most of those references again. Initialize
 * must run before any reader of these fields, such as the FX methods, which use _3DEnvironment,
 * _EffectMngr, _Device, _CameraBase, _ModelMngr, _QuadMngr and _GT_ElapseGameTimeMs.
 */
using System;
using Microsoft.Xna.Framework;
using FENREVIA.Device;
using FENREVIA.Content.Font;
using FENREVIA.Content.Texture;
using FENREVIA.Content.Effect;
using FENREVIA.Content.Mesh;
using FENREVIA.D2D.Screen;
using FENREVIA.D2D.Screen.Sprite;
using FENREVIA.D2D.Screen.TextLabel;
using FENREVIA.D3D;
using FENREVIA.D3D.Environment;
using FENREVIA.D3D.Model;
using FENREVIA.D3D.Billboard;
using FENREVIA.D3D.Particles;
using FENREVIA.D3D.Quad;
using FENREVIA.D3D.Trail;
using FENREVIA.D3D.Line;
using FENREVIA.D3D.Dummy;
using FENREVIA.D3D.Camera;
using FENREVIA.IO;
using ZGDKWIN;
using FENREVIA.D3D.Entity;

namespace S
{
    public static class DM
    {
        public static GameDevice _Device = null;
        public static MyGame _MyGame = null;
        // Content
        public static FontContentMngr _FontMngr = null;
        public static TextureContentMngr _TextureMngr = null;
        public static EffectContentMngr _EffectMngr = null;
        public static MeshContentMngr _MeshMngr = null;
        // 2D Object
        public static ScreenManager _ScreenMngr = null;
        public static SSpriteManager _SpriteMngr = null;
        public static TextLabelMngr _TextLabelMngr = null;
        // 3D Object
        public static D3DManager _3DMngr = null;
        public static D3DEnvironment _3DEnvironment;
        public static ModelMngr _ModelMngr = null;
        public static BillboardMngr _BillboardMngr = null;
        public static ParticlesMngr _ParticleMngr = null;
        public static QuadMngr _QuadMngr = null;
        public static TrailMngr _TrailMngr = null;
        public static LineMngr _LineMngr = null;
        public static DummyMngr _DummyMngr = null;
        // Camera
        public static CameraBase _CameraBase = null;
        public static CameraFreeSpace _CameraFree = null;
        // IO
        public static Keyboard _Keyboard = null;
        public static Mouse _Mouse = null;
        public static string __DEBUGSTR = "";
        public static ModelEntity __ModelEntityToDebug = null;

        /// <summary>
        /// Nothing in this class assigns it. FX.WaterFx_Delegate reads it on every call to advance
        /// the water animation time.
        /// </summary>
        public static float _GT_ElapseGameTimeMs = 0;
        public static float _GT_ElapseTimeMs = 0;
        
        /// <summary>
        /// pDevice and its Content, D2DMngr, D3DMngr and InputMngr members are dereferenced without
        /// checks, so they must already exist when this is called.
        /// </summary>
        public static void Initialize(MyGame pGame, GameDevice pDevice)
        {
            _Device = pDevice;
            _MyGame = pGame;
            _FontMngr = pDevice.Content.FontContentMngr;
            _TextureMngr = pDevice.Content.TextureContentMngr;
            _EffectMngr = pDevice.Content.CustomEffectContentMngr;
            _MeshMngr = pDevice.Content.MeshContentMngr;
            _ScreenMngr = pDevice.D2DMngr.ScreenMngr;
            _SpriteMngr = pDevice.D2DMngr.ScreenMngr.SpritelMngr;
            _TextLabelMngr = pDevice.D2DMngr.ScreenMngr.TextLabelMngr;
            _3DMngr = pDevice.D3DMngr;
            _3DEnvironment = pDevice.D3DMngr.Environment;
            _ModelMngr = pDevice.D3DMngr.ModelMngr;
            _LineMngr = pDevice.D3DMngr.LineMngr;
            _DummyMngr = pDevice.D3DMngr.DummyMngr;
            _BillboardMngr = pDevice.D3DMngr.BillboardMngr;
            _ParticleMngr = pDevice.D3DMngr.ParticlesMngr;
            _QuadMngr = pDevice.D3DMngr.QuadMngr;
            _TrailMngr = pDevice.D3DMngr.TrailMngr;
            _Keyboard = pDevice.InputMngr.Keyboard;
            _Mouse = pDevice.InputMngr.Mouse;

            _CameraBase = pDevice.D3DMngr.Camera;
            // The `as` cast gives null when the device camera is not a CameraFreeSpace, so
            // _CameraFree can be null while _CameraBase is set.
            _CameraFree = pDevice.D3DMngr.Camera as CameraFreeSpace;
            // These environment settings are applied once here. FX.NormalMapFX_DefaultValues later
            // reads the ambient colour, and FX.NormalMapShadow_DefaultFxValuesInit reads the light
            // directions, so this must run before either of them.
            _3DEnvironment.enableTransparentSorting = true;
            _3DEnvironment.SortType = TransparentSortType.AutoSort;
            _3DEnvironment.ambientLightColor = Color.Gray.ToVector3();
            _3DEnvironment.DirectionalLightMngr.DirLight1.diffuseColor = Color.Gray.ToVector3();
            _3DEnvironment.DirectionalLightMngr.DirLight1.enable = true;
            _3DEnvironment.DirectionalLightMngr.DirLight2.enable = true;
            _3DEnvironment.DirectionalLightMngr.DirLight3.enable = true;
            _3DEnvironment.Fog.enabled = false;
        }
        /// <summary>
        /// Not every field is reset. _Device, _MyGame, _QuadMngr, _TrailMngr, the debug fields and
        /// the timing fields keep their values. Code that reads the nulled fields after this call,
        /// such as the FX shadow update, would throw NullReferenceException.
        /// </summary>
        public static void CleanUp()
        {
            _FontMngr = null;
            _TextureMngr = null;
            _EffectMngr = null;
            _MeshMngr = null;
            _ScreenMngr = null;
            _SpriteMngr = null;
            _TextLabelMngr = null;
            _3DMngr = null;
            _ModelMngr = null;
            _LineMngr = null;
            _3DEnvironment = null;
            _BillboardMngr = null;
            _DummyMngr = null;
            _ParticleMngr = null;
            _CameraBase = null;
            _CameraFree = null;
            _Keyboard = null;
            _Mouse = null;
        }
    }
}
