/*
 * Holds the per-sprite state that a manager's Draw passes to SpriteBatch: position, texture
 * content, source rectangle, bounding rect, origin, rotation, tint, scale, effects, depth and an
 * optional layer. The position and scale setters keep the bounding rect in step through
 * UpdateBoundingRect. depthPosition maps the caller's depth into the range SpriteBatch keeps.
 * Release marks the sprite so draw loops and Destroy pass over it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using FENREVIA.Content.Texture;

using FENREVIA.D2D.Core;
using FENREVIA.D2D.Core.Rect;
using FENREVIA.D2D.Screen.Layer;


namespace FENREVIA.D2D.Screen.Sprite
{
    public class SSpriteEntity
    {
        internal uint ZU000000020 = 0;                                  //  UID
        internal string ZU000000065 = "";                               //  name
        internal bool ZU000000106 = false;                              //  destroyed
        internal Vector2 ZU000000035 = Vector2.Zero;                    //  position
        internal TextureContent ZU000000172 = null;                     //  texture content
        internal Rectangle ZU000000173 = new Rectangle();               //  source rect
        internal BoundingRect ZU000000174 = new BoundingRect();         //  bounding rect
        internal Vector2 ZU000000175 = Vector2.Zero;                    //  origin
        internal float ZU000000176 = 0f;                                //  rotation
        internal Color ZU000000177 = Color.White;                       //  color
        internal Vector2 ZU000000003 = Vector2.One;                     //  scale
        internal SpriteEffects ZU000000178 = SpriteEffects.None;
        internal float ZU000000180 = 0f;                                //  depth
        internal SLayerEntity ZU000000202 = null;                       //  layer

        /// <summary>
        /// Draw checks this before drawing the texture. The bounding outline ignores it.
        /// </summary>
        public bool visible = true;
        public bool enable = true;

        /// <summary>
        /// texture content image index ( frame of an atlas texture content )
        /// </summary>
        public int SetTextureContentIndex = 0;


        internal SSpriteEntity()
        {
        }

        /// <summary>
        /// Sets ZU000000106 and drops the texture and layer references. Draw loops skip sprites
        /// with the flag set, and the flag also makes Destroy return early.
        /// </summary>
        internal void Release()
        {
            ZU000000106 = true;
            ZU000000172 = null;
            ZU000000202 = null;
        }

        //  no texture: one pixel source, nothing to draw
        internal void SetNoTexture()
        {
            ZU000000173 = new Rectangle(0, 0, 1, 1);
            visible = false;
        }

        //  keep the bounding rect on the position and the scaled size
        private void UpdateBoundingRect()
        {
            // Width and height are the stored unscaled size times the scale, truncated. A width of
            // 32 at ScaleX 1.5 gives 48, and 10 at 0.33 gives 3.
            ZU000000174._DrawRect.X = (int)ZU000000035.X;
            ZU000000174._DrawRect.Y = (int)ZU000000035.Y;
            ZU000000174._DrawRect.Width = (int)(ZU000000174._Width * ZU000000003.X);
            ZU000000174._DrawRect.Height = (int)(ZU000000174._Height * ZU000000003.Y);
            ZU000000174.UpdateRect();
        }

        /// <summary>
        /// Removal goes through the sprite manager reached via ZGLOBAL._ScreenMngr.SpritelMngr,
        /// keyed by this sprite's UID. Once ZU000000106 is set, the call returns at once.
        /// </summary>
        public void Destroy()
        {
            if (ZU000000106) return;
            ZGLOBAL._ScreenMngr.SpritelMngr.Remove(ZU000000020);
        }

        public BoundingRect BoundingRect { get { return ZU000000174; } }

        public Color color
        {
            get { return ZU000000177; }
            set { ZU000000177 = value; }
        }

        //  the game orders sprites with depths 0, 1, 2 ... 9; SpriteBatch clips a layer depth outside [0, 1],
        //  so the depth is kept as d / (1 + d): same order, inside [0, 1)
        public float depthPosition
        {
            // Inverts the setter: a stored 0.75 gives 0.75 / 0.25 = 3, the value that was set.
            get { return ZU000000180 / (1f - ZU000000180); }
            // Setting 1 stores 0.5, setting 3 stores 0.75 and setting 9 stores 0.9. Larger values
            // come closer to 1 but never reach it.
            set { ZU000000180 = value / (1f + value); }
        }

        public Vector2 Position() { return ZU000000035; }
        /// <summary>
        /// Every position change, including through posX and posY, goes through here so the
        /// bounding rect follows. The draw rect takes the truncated integer position.
        /// </summary>
        public void Position(float x, float y)
        {
            ZU000000035.X = x;
            ZU000000035.Y = y;
            UpdateBoundingRect();
        }
        public void Position(Vector2 position) { Position(position.X, position.Y); }

        public float posX
        {
            get { return ZU000000035.X; }
            set { Position(value, ZU000000035.Y); }
        }
        public float posY
        {
            get { return ZU000000035.Y; }
            set { Position(ZU000000035.X, value); }
        }

        /// <summary>
        /// Scale changes resize the bounding rect at once. Rotation and origin play no part in the
        /// bounding rect.
        /// </summary>
        public float ScaleX
        {
            get { return ZU000000003.X; }
            set { ZU000000003.X = value; UpdateBoundingRect(); }
        }
        public float ScaleY
        {
            get { return ZU000000003.Y; }
            set { ZU000000003.Y = value; UpdateBoundingRect(); }
        }

    }//  end class


    /// <summary>
    /// Draw parameters for one tile item. In this file only Draw reads them, checking
    /// _TextureContent and _IsDrawRect.
    /// </summary>
    internal class SpriteTileDrawItem
    {
        internal TextureContent _TextureContent = null;
        internal int _OUID = 0;
        internal float _TxUID = 0;
        internal float _TyUID = 0;
        internal float _TAdjX = 0;
        internal float _TAdjY = 0;
        internal int _DType = 0;
        internal int _TType = 0;

        internal float _Px = 0;
        internal float _Py = 0;
        internal float _Pz = 0;
        internal fXY _T1a;
        internal fXY _T1b;
        internal fXY _T1c;
        internal fXY _T2a;
        internal fXY _T2b;
        internal fXY _T2c;
        internal float _SWidth = 0;
        internal float _SHeight = 0;
        internal float _Opacity = 1;
        internal float _Rotation = 0;

        float _rotHH = 0;
        float _rotHW = 0;
        float _rotRot = 0;

        internal bool _IsDrawRect = false;
        internal float _RectTopX = 0;
        internal float _RectTopY = 0;
        internal float _RectWidth = 0;
        internal float _RectHeight = 0;
        internal string _RecColor = "#0ff";
        internal float _Cx = 0;
        internal float _Cy = 0;
        internal float _CWidth = 0;
        internal float _CHeight = 0;

        /// <summary>
        /// With null or released texture content, only the rectangle step runs, and only when
        /// _IsDrawRect is set.
        /// </summary>
        internal void Draw()
        {
            if (_TextureContent == null || _TextureContent.ZU000000106)
            {
                if (_IsDrawRect) DrawRect();
                return;
            }

            if (_TType == 0)
            {
            }

            //------
            if (_IsDrawRect) DrawRect();
        }
        private void DrawRect()
        {
            if (_TType == 0 || _TType == 2)
            {
            }
            if (_TType == 1)
            {
            }
        }

    }//  end class

}//  end namespace
