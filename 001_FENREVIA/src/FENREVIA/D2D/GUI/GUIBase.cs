/*
 * Holds default state for a GUI element: visibility, enabled, focus and input flags, position and
 * depth, offsets, a 50 by 100 size, bounds and tab order. The constructor adds nothing beyond
 * these field initializers.
 */
using FENREVIA.D2D;
using FENREVIA.D2D.Core.Rect;
using FENREVIA.D3D.Core;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace FENREVIA.D2D.GUI
{
    public class GUIBase
    {

        internal uint _UID = 0;
        internal string _Name = "";

        internal bool _IsVisible = true;
        internal bool _IsEnabled = true;
        internal bool _IsFocused = false;
        internal bool _IsMouseOver = false;

        internal float _PosX = 0f;
        internal float _PosY = 0f;
        internal float _Depth = 0f;

        internal bool _IsAutoSize = true;
        internal float _OffsetX = 0f;
        internal float _OffsetY = 0f;
        internal float _OffsetZ = 0f;

        internal float _Width = 50.0f;
        internal float _Height = 100.0f;

        /// <summary>
        /// _Bounds and _ClientBounds start null, and nothing here allocates them.
        /// </summary>
        internal Rect _Bounds = null;
        internal Rect _ClientBounds = null;
        internal int _TabIndex = 0;

        internal bool _IsActive = true;
        internal bool _IsPressed = false;
        internal bool _IsDragging = false;
        internal bool _IsChecked = false;


        public GUIBase()
        {
        }













    }
}
