/*
 * Provides three axis-aligned rectangle types, each built from a top-left point plus height and
 * width, with Y + Height taken as the bottom edge. Rect keeps both scalar position and size and
 * four cached SFPoint corners, and its geometric queries read the corners, so every change must go
 * through a setter or Initialize to keep them in step. CSRect stores only position and size and
 * derives its edges on each call; Rect.IntersectedPortion returns its result as a CSRect. SSRect
 * is a bare value type that Rect.IsIntersectSRect turns into a temporary Rect. Both classes carry
 * an internal read-only flag that makes their setters and Initialize throw.
 */
using System;

using FENREVIA.D3D.Core;

namespace FENREVIA.D2D.Core.Rect
{
    /// <summary>
    /// Mutable rectangle whose corner points are derived state, rebuilt after each change to
    /// position or size.
    /// </summary>
    public class Rect
    {
        /// <summary>
        /// Rect
        /// </summary>
        public Rect(float topLeftX, float topLeftY, float height, float width)
        {
            // Arguments arrive as x, y, height, width, with height before width; for example (10,
            // 20, 5, 30) gives TopRight (40, 20) and BottomLeft (10, 25).
            float topLeftXValue = topLeftX;
            float topLeftYValue = topLeftY;
            float heightValue = height;
            float widthValue = width;

            _TopLeft = new SFPoint(topLeftXValue, topLeftYValue);
            _TopRight = new SFPoint(topLeftXValue + widthValue, topLeftYValue);
            _BottomLeft = new SFPoint(topLeftXValue, topLeftYValue + heightValue);
            _BottomRight = new SFPoint(topLeftXValue + widthValue, topLeftYValue + heightValue);

            _X = topLeftXValue;
            _Y = topLeftYValue;
            _Width = widthValue;
            _Height = heightValue;
        }
        /// <summary>
        /// X Top Left
        /// </summary>
        public float X
        {
            get { return _X; }
            set
            {
                // Each geometry setter checks the read-only flag before changing anything, then
                // calls UpdateData so the corners that the queries read match the new value.
                if (_IsReadOnly)
                {
                    throw new Exception(" Rect| Setting top X value on a read-only Rect ");
                }

                _X = value;
                UpdateData();
            }
        }
        /// <summary>
        /// Y Top Left
        /// </summary>
        public float Y
        {
            get { return _Y; }
            set
            {
                if (_IsReadOnly)
                {
                    throw new Exception(" SRect| Setting top Y value on a read-only Rect ");
                }

                _Y = value;
                UpdateData();
            }
        }
        /// <summary>
        /// Top Left
        /// </summary>
        public SFPoint TopLeft { get { return _TopLeft; } }
        /// <summary>
        /// Top Right
        /// </summary>
        public SFPoint TopRight { get { return _TopRight; } }
        /// <summary>
        /// Bottom Left
        /// </summary>
        public SFPoint BottomLeft { get { return _BottomLeft; } }
        /// <summary>
        /// Bottom Right
        /// </summary>
        public SFPoint BottomRight { get { return _BottomRight; } }
        /// <summary>
        /// Height
        /// </summary>
        public float Height
        {
            get { return _Height; }
            set
            {
                if (_IsReadOnly)
                {
                    throw new Exception(" Rect| Setting height value on a read-only Rect ");
                }

                _Height = value;
                UpdateData();
            }
        }
        /// <summary>
        /// Width
        /// </summary>
        public float Width
        {
            get { return _Width; }
            set
            {
                if (_IsReadOnly)
                {
                    throw new Exception(" Rect| Setting widht value on a read-only Rect ");
                }

                _Width = value;
                UpdateData();
            }
        }
        /// <summary>
        /// TAG
        /// </summary>
        public object TAG
        {
            // TAG is opaque caller data that plays no part in geometry, equality or Copy, so no
            // corner update follows.
            get { return _TAG; }
            set
            {
                if (_IsReadOnly)
                {
                    throw new Exception(" Rect| Setting TAG value on a read-only Rect ");
                }

                _TAG = value;
            }
        }
        /// <summary>
        /// Initialize
        /// </summary>
        public void Initialize(float topLeftX, float topLeftY, float height, float width)
        {
            if (_IsReadOnly)
            {
                throw new Exception(" Rect.Initialize | Setting values on a read-only Rect");
            }

            // Writes the corners in place on the existing SFPoint fields instead of calling
            // UpdateData, with the same values the constructor would compute for these arguments.
            _TopLeft.X = topLeftX;
            _TopLeft.Y = topLeftY;
            _TopRight.X = topLeftX + width;
            _TopRight.Y = topLeftY;
            _BottomLeft.X = topLeftX;
            _BottomLeft.Y = topLeftY + height;
            _BottomRight.X = topLeftX + width;
            _BottomRight.Y = topLeftY + height;

            _X = topLeftX;
            _Y = topLeftY;
            _Width = width;
            _Height = height;
        }
        /// <summary>
        /// ToString
        /// </summary>
        public override string ToString()
        {
            return
                 " x:" + _X + " y:" + _Y +
                 " | height:" + _Height + " width:" + _Width +
                 " | TopLeft( x:" + _TopLeft.X + ",y:" + _TopLeft.Y + " )" +
                 " | TopRight( x:" + _TopRight.X + ",y:" + _TopRight.Y + " )" +
                 " | BottomLeft( x:" + _BottomLeft.X + ",y:" + _BottomLeft.Y + " )" +
                 " | BottomRight( x:" + _BottomRight.X + ",y:" + _BottomRight.Y + " )";
        }
        /// <summary>
        /// Copy
        /// </summary>
        public Rect Copy()
        {
            // Only geometry is copied: TAG and the read-only flag of the new Rect start at their
            // defaults, and the constructor gives it its own corner points.
            return new Rect(_TopLeft.X, _TopLeft.Y, _Height, _Width);
        }
        /// <summary>
        /// CenterX
        /// </summary>
        public float CenterX() { return _BottomRight.X - _Width * 0.5f; }
        /// <summary>
        /// CenterY
        /// </summary>
        public float CenterY() { return _BottomLeft.Y - _Height * 0.5f; }
        /// <summary>
        /// IsEqual
        /// </summary>
        public bool IsEqual(Rect rect)
        {
            // Compares only the top-left and bottom-right corners, with exact float equality; TAG
            // is ignored.
            if ((_TopLeft.X == rect.TopLeft.X && _TopLeft.Y == rect.TopLeft.Y &&
                  _BottomRight.X == rect.BottomRight.X && _BottomRight.Y == rect.BottomRight.Y))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// IsPointInside
        /// </summary>
        public bool IsPointInside(float x, float y) { return (x > TopLeft.X && x < BottomRight.X && y > TopLeft.Y && y < BottomRight.Y); }
        /// <summary>
        /// IsPointExaclyInside
        /// </summary>
        public bool IsPointExaclyInside(float x, float y) { return (x >= TopLeft.X && x <= BottomRight.X && y >= TopLeft.Y && y <= BottomRight.Y); }
        /// <summary>
        /// IsCompletelyInside
        /// </summary>
        public bool IsCompletelyInside(Rect rect)
        {
            // Tests whether this Rect lies within the argument; equal edges pass, so a Rect counts
            // as completely inside itself, and the bottom check reads BottomLeft.Y, which
            // UpdateData keeps equal to BottomRight.Y.
            if (_TopLeft.X >= rect._TopLeft.X &&
                _BottomRight.X <= rect._BottomRight.X &&
                _TopLeft.Y >= rect._TopLeft.Y &&
                _BottomLeft.Y <= rect._BottomLeft.Y) return true;

            return false;
        }
        /// <summary>
        /// IsCompletelyOutside
        /// </summary>
        public bool IsCompletelyOutside(Rect rect)
        {
            // The comparisons are strict, so rectangles that only share an edge are not outside
            // each other; one spanning x 0 to 10 and another starting at x 10 fail every test
            // here.
            if ((_BottomRight.Y < rect._TopLeft.Y ||
                _TopLeft.Y > rect._BottomRight.Y ||
                _BottomRight.X < rect._TopLeft.X ||
                _TopLeft.X > rect._BottomRight.X)) return true;

            return false;
        }
        /// <summary>
        /// IsIntersectRect
        /// </summary>
        public bool IsIntersectRect(Rect rect)
        {
            // The outside test exits early, containment is then tried in both directions, then the
            // inclusive IsIntersect; for the edge-sharing pair above, IsIntersect gets min(10, 20)
            // = 10 >= max(0, 10) = 10 and reports an intersection.
            if (IsCompletelyOutside(rect)) return false;
            else
                if (IsCompletelyInside(rect) || rect.IsCompletelyInside(this)) return true;
            else
                    if (IsIntersect(rect)) return true;
            else
                        if (IsEqual(rect)) return true;
            else return false;
        }
        /// <summary>
        /// IsIntersectSRect
        /// </summary>
        public bool IsIntersectSRect(SSRect srect)
        {
            // The SSRect fields map straight onto the Rect constructor in its height-before-width
            // order, and the temporary Rect serves only this one test.
            Rect myRect = new Rect(srect.TopLeftX, srect.TopLeftY, srect.Height, srect.Width);

            if (IsIntersectRect(myRect))
            {
                myRect = null;
                return true;
            }

            myRect = null;
            return false;
        }
        /// <summary>
        /// IsIntersectBound
        /// </summary>
        public bool IsIntersectBound(float topLeftX, float topLeftY, float height, float width)
        {
            // Works like IsIntersectSRect, but the bounds arrive as loose values in constructor
            // order.
            Rect myRect = new Rect(topLeftX, topLeftY, height, width);

            if (IsIntersectRect(myRect))
            {
                myRect = null;
                return true;
            }

            myRect = null;
            return false;
        }
        /// <summary>
        /// IntersectedPortion
        /// </summary>
        public CSRect IntersectedPortion(Rect rect)
        {
            // Has three outcomes: if this Rect lies within the argument, its own bounds come back;
            // if the two are apart, a (-1, -1) rectangle with zero size comes back; otherwise the
            // overlap is clipped.
            if (IsCompletelyInside(rect))
                return new CSRect(_X, _Y, _Height, _Width);
            else
                if (IsCompletelyOutside(rect))
                return new CSRect(-1, -1, 0, 0);
            else
            {
                CSRect randomRect = new CSRect(-1, -1, 0, 0);

                // The overlap takes the larger top-left and the smaller bottom-right; for this
                // Rect at (0, 0) sized 10 by 10 and the argument at (5, 5) sized 10 by 10, the
                // result is (5, 5) with width min(10, 15) - 5 = 5 and height 5, and rectangles
                // that only touch give a zero width or height.
                randomRect.TopLeftX = Math.Max(X, rect.X);
                randomRect.TopLeftY = Math.Max(Y, rect.Y);
                randomRect.Width = Math.Min(_BottomRight.X, rect.BottomRight.X) - randomRect.TopLeftX;
                randomRect.Height = Math.Min(_BottomRight.Y, rect.BottomRight.Y) - randomRect.TopLeftY;

                return randomRect;
            }
        }

        /// <summary>
        /// Rebuilds all four corners from _X, _Y, _Width and _Height; _TopLeft must be assigned
        /// first, because the later corners read its new X and Y.
        /// </summary>
        void UpdateData()
        {
            _TopLeft.X = _X;
            _TopLeft.Y = _Y;
            _TopRight.X = _X + _Width;
            _TopRight.Y = _Y;
            _BottomLeft.X = _TopLeft.X;
            _BottomLeft.Y = _TopLeft.Y + _Height;
            _BottomRight.X = _TopLeft.X + _Width;
            _BottomRight.Y = _TopLeft.Y + _Height;
        }

        /// <summary>
        /// Inclusive overlap on both axes: the nearer right edge must not lie left of the farther
        /// left edge, and likewise for bottom and top, so touching edges count as intersecting.
        /// </summary>
        bool IsIntersect(Rect pRect)
        {
            if (Math.Min(_TopLeft.X + _Width, pRect._TopLeft.X + pRect._Width) >= Math.Max(_TopLeft.X, pRect._TopLeft.X) &&
                Math.Min(_TopLeft.Y + _Height, pRect._TopLeft.Y + pRect._Height) >= Math.Max(_TopLeft.Y, pRect._TopLeft.Y))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scalar position and size, duplicated in the corners; the setters and Initialize keep the
        /// two in step.
        /// </summary>
        private float _X;
        private float _Y;
        private float _Width;
        private float _Height;

        /// <summary>
        /// Cached corners read by the queries; they go stale if the scalar fields change without
        /// UpdateData.
        /// </summary>
        private SFPoint _TopLeft;
        private SFPoint _TopRight;
        private SFPoint _BottomLeft;
        private SFPoint _BottomRight;

        internal object _TAG;

        /// <summary>
        /// Internal, so code in this assembly can lock a Rect; while it is true, the X, Y, Height,
        /// Width and TAG setters and Initialize all throw.
        /// </summary>
        internal bool _IsReadOnly = false;
    }
    /// <summary>
    /// Lighter rectangle that holds only the top-left point and size; right and bottom edges are
    /// computed on each call as TopX + Width and TopY + Height, so its setters need no follow-up
    /// step.
    /// </summary>
    public class CSRect          // Custom Rect
    {
        // Constructor
        public CSRect(float topX, float topY, float height, float width)
        {
            _TopX = topX;
            _TopY = topY;
            _Height = height;
            _Width = width;
        }
        // Init
        public void Initialize(float topX, float topY, float height, float width)
        {
            // Initialize and every setter throw while _IsReadOnly is set; the constructor has no
            // check because the flag starts false.
            if (_IsReadOnly)
            {
                throw new Exception(" SRect.Initialize | Setting value on a read-only internal SRect ");
            }

            _TopX = topX;
            _TopY = topY;
            _Height = height;
            _Width = width;
        }

        // Properties
        // TopLeftX
        public float TopLeftX
        {
            get { return _TopX; }
            set
            {
                if (_IsReadOnly)
                {
                    throw new Exception(" SRect| Setting topX value on a read-only SRect ");
                }

                _TopX = value;
            }
        }
        // TopLeftY
        public float TopLeftY
        {
            get { return _TopY; }
            set
            {
                if (_IsReadOnly)
                {
                    throw new Exception(" SRect| Setting topY value on a read-only SRect ");
                }

                _TopY = value;
            }
        }
        // Height
        public float Height
        {
            get { return _Height; }
            set
            {
                if (_IsReadOnly)
                {
                    throw new Exception(" SRect| Setting height value on a read-only SRect ");
                }

                _Height = value;
            }
        }
        // Width
        public float Width
        {
            get { return _Width; }
            set
            {
                if (_IsReadOnly)
                {
                    throw new Exception(" SRect| Setting widht value on a read-only SRect ");
                }

                _Width = value;
            }
        }
        // Methods
        // IsEqual 
        public bool IsEqual(CSRect sRect)
        {
            // Exact float comparison of all four values, so rectangles that differ by any rounding
            // step are not equal.
            if (_TopX == sRect.TopLeftX &&
                _TopY == sRect.TopLeftY &&
                _Height == sRect.Height &&
                _Width == sRect.Width)
                return true;

            return false;
        }
        // IsPointInside
        public bool IsPointInside(int x, int y) { return (x >= _TopX && x <= _TopX + _Width && y >= _TopY && y <= _TopY + _Height); }
        // IsCompletelyInside
        public bool IsCompletelyInside(CSRect sRect)
        {
            // Uses the same rule as Rect.IsCompletelyInside, so shared edges still count as
            // inside.
            if (_TopX >= sRect.TopLeftX &&
                _TopX + _Width <= sRect.TopLeftX + sRect.Width &&
                _TopY >= sRect.TopLeftY &&
                _TopY + _Height <= sRect.TopLeftY + sRect.Height)
                return true;

            return false;
        }
        // IsCompletelyOutside
        public bool IsCompletelyOutside(CSRect sRect)
        {
            // Strict like Rect.IsCompletelyOutside, so CSRects that share an edge are not outside
            // each other.
            if ((_TopY + _Height < sRect.TopLeftY ||
                _TopY > sRect.TopLeftY + sRect.Height ||
                _TopX + _Width < sRect.TopLeftX ||
                _TopX > sRect.TopLeftX + sRect.Width))
                return true;

            return false;
        }
        // IsIntersectSRect
        public bool IsIntersectSRect(CSRect sRect)
        {
            // Uses the same test order as Rect.IsIntersectRect: the early outside exit,
            // containment both ways, then the inclusive overlap.
            if (IsCompletelyOutside(sRect)) return false;
            else
                if (IsCompletelyInside(sRect) || sRect.IsCompletelyInside(this)) return true;
            else
                    if (IsIntersect(sRect)) return true;
            else
                        if (IsEqual(sRect)) return true;
            else return false;
        }
        // IsIntersect
        internal bool IsIntersect(CSRect pSRect)
        {
            // Reads the argument through its public properties and applies the same inclusive
            // overlap as Rect.IsIntersect.
            if (Math.Min(_TopX + _Width, pSRect.TopLeftX + pSRect.Width) >= Math.Max(_TopX, pSRect.TopLeftX) &&
                Math.Min(_TopY + _Height, pSRect.TopLeftY + pSRect.Height) >= Math.Max(_TopY, pSRect.TopLeftY))
            {
                return true;
            }

            return false;
        }

        // Base Fields
        internal bool _IsReadOnly = false;

        private float _TopX;
        private float _TopY;
        private float _Height;
        private float _Width;
    }
    /// <summary>
    /// Plain value type with public fields and no read-only flag, so any holder can write to it
    /// directly; Rect.IsIntersectSRect turns it into a temporary Rect.
    /// </summary>
    public struct SSRect        // Simple Rect (Structure)
    {
        public SSRect(float topX, float topY, float height, float width)
        {
            // Takes the same argument order as Rect and CSRect: x, y, height, then width.
            TopLeftX = topX;
            TopLeftY = topY;
            Height = height;
            Width = width;
        }

        public float TopLeftX;
        public float TopLeftY;
        public float Height;
        public float Width;
    }
}
