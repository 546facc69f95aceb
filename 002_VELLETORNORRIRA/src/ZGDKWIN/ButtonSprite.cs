/*
 * Wraps one sprite from the shared sprite manager as a clickable button that swaps texture frames
 * for its normal, hover, held and disabled states. After construction the caller sets the four
 * frame indexes, then calls UpdateStatus once per frame. UpdateStatus reads the cursor sprite
 * position, window focus and left mouse button, and returns 1 only on the frame that a press on
 * the button is released over it. Activate, DeActivate and the enable setter gate that polling,
 * and Destroy ends it for good.
 */
namespace ZGDKWIN
{
    using Microsoft.Xna.Framework;

    using FENREVIA;
    using FENREVIA.D2D.Core;
    using FENREVIA.D2D.Screen;
    using FENREVIA.D2D.Screen.Sprite;
    using FENREVIA.Content.Texture;

    public class ButtonSprite
    {

        /// <summary>
        /// Frame indexes into the button texture. All of them default to 0, so every state shows
        /// the same frame until the caller assigns them.
        /// </summary>
        public int NormalTextureIndex = 0;
        public int HoverTextureIndex = 0;
        public int HeldTextureIndex = 0;
        public int DisabledTextureIndex = 0;

        private SSpriteEntity _ButtonSprite;

        /// <summary>
        /// Set by a press while hovering and cleared on release or when the cursor leaves, so a
        /// click needs both the press and the release over the button.
        /// </summary>
        private bool _LastLeftClicked = false;
        private bool _ButtonSpriteMouseHover = false;
        private bool _Enabled = true;

        /// <summary>
        /// Together with _IsDestoyed this gates UpdateStatus, Activate and DeActivate; the
        /// constructor puts both into the live state.
        /// </summary>
        private bool _IsActivated = false;
        private bool _IsDestoyed = true;

        /// <summary>
        /// Creates the sprite at the given position with an empty name and applies the depth value;
        /// the frame indexes are still 0 at this point.
        /// </summary>
        public ButtonSprite(TextureContent pButtonTexture, float pPosX, float pPosY, int pDeptPos)
        {
            _ButtonSprite = S.DM._SpriteMngr.Create("", pPosX, pPosY, pButtonTexture);
            _ButtonSprite.depthPosition = pDeptPos;

            _IsActivated = true;
            _IsDestoyed = false;
            _Enabled = true;
        }

        /// <summary>
        /// After this the destroyed flag turns Activate, DeActivate and UpdateStatus into no-ops.
        /// </summary>
        public void Destroy()
        {
            _ButtonSprite.Destroy();
            _ButtonSprite = null;
            _IsDestoyed = true;
        }

        public bool enable
        {
            get
            {
                return _Enabled;
            }

            // Disabling shows DisabledTextureIndex and makes UpdateStatus return 0; enabling
            // restores NormalTextureIndex, not the hover frame.
            set
            {
                _Enabled = value;

                if (_Enabled)
                    _ButtonSprite.SetTextureContentIndex = NormalTextureIndex;
                else
                    _ButtonSprite.SetTextureContentIndex = DisabledTextureIndex;
            }
        }

        public bool visible
        {
            get
            {
                return _ButtonSprite.visible;
            }

            // Any change of visibility resets the sprite to NormalTextureIndex, whatever the
            // enabled state.
            set
            {
                _ButtonSprite.visible = value;
                _ButtonSprite.SetTextureContentIndex = NormalTextureIndex;
            }
        }

        public void Activate()
        {
            if (_IsDestoyed)
                return;

            _ButtonSprite.enable = _ButtonSprite.visible = true;
            _IsActivated = true;
        }

        public void DeActivate()
        {
            if (_IsDestoyed)
                return;

            _ButtonSprite.enable = _ButtonSprite.visible = false;
            _IsActivated = false;
        }

        public bool IsActivated()
        {

            return _IsActivated;
        }

        public int UpdateStatus()
        {

            // No input is read while the button is destroyed, deactivated or disabled.
            if (_IsDestoyed || !_IsActivated || !_Enabled)
                return 0;

            // The hit test uses the cursor sprite's position, not the raw mouse position, and also
            // needs the window to have focus.
            if (_ButtonSprite.BoundingRect.SpritesRect.IsPointInside(S.GR._CursorSprite.posX, S.GR._CursorSprite.posY) && S.DM._Device.IsHasFocus)
            {
                // The hover frame is set only on entry, so the held frame set below is not
                // overwritten on later frames while the button stays pressed.
                if (!_ButtonSpriteMouseHover)
                {
                    _ButtonSpriteMouseHover = true;
                    _ButtonSprite.SetTextureContentIndex = HoverTextureIndex;
                }

                if (S.DM._Mouse.IsLeftButtonPressed && !_LastLeftClicked)
                {
                    _ButtonSprite.SetTextureContentIndex = HeldTextureIndex;
                    _LastLeftClicked = true;
                }

                // A release after a latched press completes the click: the sprite goes back to the
                // hover frame and 1 is reported for this frame only.
                if (_LastLeftClicked && S.DM._Mouse.IsLeftButtonReleased)
                {
                    _ButtonSprite.SetTextureContentIndex = HoverTextureIndex;
                    _LastLeftClicked = false;
                    return 1;
                }
            }
            else
            {
                // Leaving the button restores the normal frame and drops any pending press, so
                // releasing elsewhere does not count as a click.
                if (_ButtonSpriteMouseHover)
                {
                    _ButtonSprite.SetTextureContentIndex = NormalTextureIndex;
                    _ButtonSpriteMouseHover = false;
                    _LastLeftClicked = false;
                }
            }

            return 0;
        }
    }
}
