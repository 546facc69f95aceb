/*
 * Keeps a sprite's collision box: an integer draw rectangle positioned by the owner, an optional
 * offset, and a derived Rect rebuilt by UpdateRect. Setting the offset recomputes whether any
 * component is nonzero and rebuilds at once, so the derived box stays in step with the offset.
 * Changes to the draw rectangle need an explicit UpdateRect call. Colour, visibility and line
 * thickness are only stored here for whatever draws the outline.
 */
using Microsoft.Xna.Framework;
using FENREVIA.D3D.Core;

namespace FENREVIA.D2D.Core.Rect
{
    public class BoundingRect
    {

        internal Rectangle _DrawRect;
        internal Rect _SpriteRect;
        internal SSRect _SpriteRectOffset;

        internal RGBY_BGW_Color _RectColor;

        internal bool _IsDrawRect;

        /// <summary>
        /// _Height and _Width default to 1 and are kept apart from _DrawRect's size, which is what
        /// UpdateRect reads.
        /// </summary>
        internal int _Height = 1;
        internal int _Width = 1;

        private bool _HasOffset = false;

        /// <summary>
        /// 바운딩 라인 두께
        /// </summary>
        public int boundingRectThickness = 1;




        internal BoundingRect()
        {
            _SpriteRect = new Rect(0f, 0f, 0f, 0f);
            _SpriteRect._IsReadOnly = true;

            _DrawRect = new Rectangle();

            _SpriteRectOffset = new SSRect();
            _RectColor = RGBY_BGW_Color.Green;

            _IsDrawRect = false;
        }




        public Rect SpritesRect
        {
            get
            {
                return _SpriteRect;
            }
        }


        /// <summary>
        /// Get/Set sprite entity collision box(bounding) offset.
        /// </summary>
        public SSRect SpriteRectOffset
        {
            get
            {
                return _SpriteRectOffset;
            }

            set
            {
                _SpriteRectOffset = value;

                // Any nonzero component turns the offset on; an all-zero offset makes UpdateRect
                // use the draw rectangle unchanged.
                if (_SpriteRectOffset.TopLeftX != 0
                   || _SpriteRectOffset.TopLeftY != 0
                   || _SpriteRectOffset.Height != 0
                   || _SpriteRectOffset.Width != 0
                )
                {
                    _HasOffset = true;
                }
                else
                {
                    _HasOffset = false;
                }

                this.UpdateRect();
            }
        }


        /// <summary>
        /// Get/Set bounding rect line visible(draw) or not
        /// </summary>
        public bool IsDrawBoundingRect
        {
            get
            {
                return _IsDrawRect;
            }

            set
            {
                _IsDrawRect = value;
            }
        }

        /// <summary>
        /// Get/Set bounding rect draw color
        /// </summary>
        public RGBY_BGW_Color RectColorBounding
        {
            get
            {
                return _RectColor;
            }

            set
            {
                _RectColor = value;
            }
        }





        /// <summary>
        /// Calculate bounding rect and update it.
        /// </summary>
        internal void UpdateRect()
        {
            // The derived rect is flagged read-only everywhere except inside this method, where
            // the flag is cleared for Initialize and restored afterwards.
            _SpriteRect._IsReadOnly = false;

            if (_HasOffset)
            {
                // Offsets add component by component; for example, draw rect X 10, Y 20, height
                // 32, width 16 with offset 2, 3, -4, -4 gives 12, 23, 28, 12, passed height before
                // width.
                _SpriteRect.Initialize(
                    _DrawRect.X + _SpriteRectOffset.TopLeftX,
                    _DrawRect.Y + _SpriteRectOffset.TopLeftY,
                    _DrawRect.Height + _SpriteRectOffset.Height,
                    _DrawRect.Width + _SpriteRectOffset.Width
                    );
            }
            else
            {
                _SpriteRect.Initialize(
                    _DrawRect.X,
                    _DrawRect.Y,
                    _DrawRect.Height,
                    _DrawRect.Width
                    );
            }


            _SpriteRect._IsReadOnly = true;
        }






    } // BoundingRect class
}
