using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.IO;

namespace FENREVIA
{
    // The engine's static service locator: GameDevice fills the device part, the managers register themselves.
    public static class ZGLOBAL
    {
        // Device and content
        public static FENREVIA.Device.GameDevice _GameDevice;
        public static FENREVIA.Device.GameFramework _GameFramework;
        public static DeviceSetting _DeviceSetting;
        public static GraphicsDeviceManager _GDM;
        public static GraphicsDevice _3GD;
        public static SpriteBatch _2GD;
        public static BasicEffect _BasicEffect;
        public static ContentManager _GCONTENT;
        public static ContentManager _SCONTENT;
        public static FENREVIA.Content.ContentMngr _ContentMngr;
        public static FENREVIA.Content.Texture.TextureContentMngr _TextureContMngr;
        public static FENREVIA.Content.Effect.EffectContentMngr _EffectContMngr;
        public static FENREVIA.Content.Mesh.MeshContentMngr _MeshContMngr;

        // Managers
        public static FENREVIA.D2D.D2DManager _D2DManager;
        public static FENREVIA.D2D.Screen.ScreenManager _ScreenMngr;
        public static FENREVIA.D2D.Screen.Layer.SLayerManager _ScreenLayerMngr;
        public static FENREVIA.D2D.Screen.TextLabel.TextLabelMngr _TextLabelMngr;
        public static FENREVIA.D3D.D3DManager _D3DManager;
        public static FENREVIA.D3D.Camera.CameraBase _Camera;
        public static FENREVIA.D3D.Model.ModelMngr _ModelEntMngr;
        public static FENREVIA.D3D.Billboard.BillboardMngr _BillboardMngr;
        public static FENREVIA.D3D.Quad.QuadMngr _QuadMngr;
        public static FENREVIA.D3D.Particles.ParticlesMngr _ParticlesMngr;
        public static FENREVIA.D3D.Trail.TrailMngr _TrailMngr;
        public static FENREVIA.D3D.Dummy.DummyMngr _DummyMngr;
        public static FENREVIA.D3D.Line.LineMngr _LineEntMngr;
        internal static FENREVIA.D3D.Line.Line3DRenderer _LineRenderer;

        // Input
        public static Mouse _Mouse;
        public static Touch _Touch;
        public static GamePads _JoyPads;
        public static JoySticks _JoySticks;

        // Other
        public static bool _IsUsing3D;
        public static Matrix _ScreenScalingGlobalTrans = Matrix.Identity;
        public static Texture2D _DefaultTextureGray;
        public static Texture2D _DefaultTextureWhite;
        public static Texture2D _DefaultTextureBlack;
        public static Texture2D _DefaultTextureRed;
        public static Texture2D _DefaultTextureGreen;
        public static Texture2D _DefaultTextureBlue;
        public static Texture2D _DefaultTextureYellow;
    }
}
