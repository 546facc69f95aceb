/*
 * Drives the main menu screen: it loads its textures, builds a background, a description sprite
 * and five button sprites, and each frame turns keyboard and mouse input into a selection number
 * for the caller. Calls run in the order LoadContent, Initialize, then Activate, with Update
 * polled each frame. Update returns 0 while nothing is chosen, and returns a bar number when a
 * choice hides the menu. Some choices open a pop-up form with a ButtonSprite OK button instead,
 * and while a pop-up flag is set Update only polls that button. CleanUp destroys the sprites and
 * two textures and makes later LoadContent and Initialize calls return at once.
 */
namespace ZGDKWIN
{
    using System;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;

    using FENREVIA;
    using FENREVIA.Device;
    using FENREVIA.Content.Texture;
    using FENREVIA.D2D.Core;
    using FENREVIA.D2D.Screen;
    using FENREVIA.D2D.Screen.Sprite;
    using FENREVIA.D3D.Entity;
    using FENREVIA.D3D.Model;

    public class MainMenuRoutine
    {

        private bool _IsContentLoaded;
        private bool _IsInit;
        private bool _IsCleanedUp;

        /// <summary>
        /// Currently selected entry. 1 is set by the campaign button and 5 by the quit button. On
        /// Enter, bars 2 and 4 open a pop-up and bar 3 sets _LastPop instead of returning a number.
        /// </summary>
        private int _ActiveBar;
        private TextureContent _MenuDescTexture;
        private TextureContent _MenuBottonTexture;
        private TextureContent _OnlineMenuTexture;
        private TextureContent _CreditMenuTexture;
        private TextureContent _OptionMenuTexture;
        private TextureContent _AcceptButtonSettingTexture;
        private TextureContent _CancelButtonSettingTexture;

        private SSpriteEntity _MainMenuBGSprite;
        private SSpriteEntity _MenuDescSprite;
        private SSpriteEntity _CampaignPlaySprite;
        private SSpriteEntity _HostGameSprite;
        private SSpriteEntity _OptionGameSprite;
        private SSpriteEntity _CreditSprite;
        private SSpriteEntity _QuitSprite;

        /// <summary>
        /// Tick-count deadline for keyboard auto-repeat; 0 means no deadline is pending.
        /// </summary>
        private long _TimeToMove = 0L;
        /// <summary>
        /// Remember which direction was held, so that a short tap still sends one move on release.
        /// </summary>
        private bool _LKeyUp = false;
        private bool _LKeyDn = false;

        private ButtonSprite _OK_Button;
        private SSpriteEntity _OnlineForm;
        private SSpriteEntity _CreditForm;
        private SSpriteEntity _OptionForm;
        private ButtonSprite _OptionAcceptBtn;
        private ButtonSprite _OptionCancelBtn;

        /// <summary>
        /// Per-button press latches: a click needs both the press and the release over the same
        /// button.
        /// </summary>
        private bool _LastLeftClickedOnCampaign = false;
        private bool _LastLeftClickedOnHost = false;
        private bool _LastLeftClickedOnOption = false;
        private bool _LastLeftClickedOnCredit = false;
        private bool _LastLeftClickedOnQuit = false;
        /// <summary>
        /// Set by Enter on bar 3. It is cleared, with Update returning 0, by the next Enter release
        /// or by the next frame the cursor hovers the campaign or quit button without a fresh
        /// press.
        /// </summary>
        private bool _LastPop = false;

        /// <summary>
        /// Pop-up flags. While one is set, Update hands the frame to that pop-up and returns 0.
        /// </summary>
        private bool _IsOnCreditMenu = false;
        private bool _IsOnOnlineMenu = false;
        private bool _IsOnOptionMenu = false;

        public MainMenuRoutine() { }

        /// <summary>
        /// Repeat calls do nothing. Each sprite and texture is destroyed only if it still exists,
        /// and is then nulled.
        /// </summary>
        public void CleanUp()
        {

            if (_IsCleanedUp)
                return;


            if (_MainMenuBGSprite != null)
            {
                _MainMenuBGSprite.Destroy();
                _MainMenuBGSprite = null;
            }


            if (_CampaignPlaySprite != null)
            {
                _CampaignPlaySprite.Destroy();
                _CampaignPlaySprite = null;
            }

            if (_HostGameSprite != null)
            {
                _HostGameSprite.Destroy();
                _HostGameSprite = null;
            }

            if (_OptionGameSprite != null)
            {
                _OptionGameSprite.Destroy();
                _OptionGameSprite = null;
            }

            if (_CreditSprite != null)
            {
                _CreditSprite.Destroy();
                _CreditSprite = null;
            }

            if (_QuitSprite != null)
            {
                _QuitSprite.Destroy();
                _QuitSprite = null;
            }

            if (_MenuDescTexture != null)
            {
                _MenuDescTexture.Destroy();
                _MenuDescTexture = null;
            }

            if (_MenuBottonTexture != null)
            {
                _MenuBottonTexture.Destroy();
                _MenuBottonTexture = null;
            }

            _IsCleanedUp = true;
        }

        public void LoadContent(int pLoadPercent)
        {

            // Runs once, and never after CleanUp.
            if (_IsCleanedUp || _IsContentLoaded)
                return;

            // Must run before Initialize, which builds sprites from these textures.
            _MenuDescTexture = S.DM._TextureMngr.Load("Content/Gui/MainMenu/MenuDesc", false);
            _OnlineMenuTexture = S.DM._TextureMngr.Load("Content/Gui/MainMenu/OnlineForm", false);
            _CreditMenuTexture = S.DM._TextureMngr.Load("Content/Gui/MainMenu/CreditForm", false);
            _OptionMenuTexture = S.DM._TextureMngr.Load("Content/Gui/MainMenu/OptionForm", false);
            _AcceptButtonSettingTexture = S.DM._TextureMngr.Load("Content/Gui/MainMenu/AcceptSetting", false);
            _CancelButtonSettingTexture = S.DM._TextureMngr.Load("Content/Gui/MainMenu/CancelSetting", false);

            // The atlas is only needed long enough to cut _MenuBottonTexture from it, so its
            // handle is destroyed right after.
            Texture2DAtlas lAtlasMenuButton = S.DM._TextureMngr.LoadTextureAtlasHandle("Content/Gui/MainMenu/MenuButtonImages");
            _MenuBottonTexture = S.DM._TextureMngr.Load(lAtlasMenuButton, 0, 0, 492, 128, 128, 164, true, false);
            lAtlasMenuButton.Destroy();
            lAtlasMenuButton = null;

            // Reports progress through the shared loading label (pLoadPercent 40 shows "LOADING
            // 40%") and stamps the load time from the tick count.
            S.GR._LoadPercentTextLabel.textContent = "LOADING " + pLoadPercent + "%";
            S.GR._LastLoadTime = System.Environment.TickCount;

            _IsContentLoaded = true;
        }

        public bool IsLoaded()
        {
            return _IsContentLoaded;
        }

        /// <summary>
        /// Creates the sprites from the loaded textures and leaves them hidden; Activate must be
        /// called to show the menu.
        /// </summary>
        public void Initialize(int pLoadPercent)
        {

            if (_IsCleanedUp || _IsInit)
                return;

            _MainMenuBGSprite = S.DM._SpriteMngr.Create("BG", 0, 0, S.GR._BackGroundTexture);
            _MenuDescSprite = S.DM._SpriteMngr.Create("MenuDesc", -50, 650, _MenuDescTexture);
            _CampaignPlaySprite = S.DM._SpriteMngr.Create("Single", 102, 620, _MenuBottonTexture);
            _HostGameSprite = S.DM._SpriteMngr.Create("Host", 266, 620, _MenuBottonTexture);
            _OptionGameSprite = S.DM._SpriteMngr.Create("Join", 430, 620, _MenuBottonTexture);
            _CreditSprite = S.DM._SpriteMngr.Create("Option", 594, 620, _MenuBottonTexture);
            _QuitSprite = S.DM._SpriteMngr.Create("Quit", 758, 620, _MenuBottonTexture);

            // Campaign starts on frame 0 and the rest on frame 2; Activate later resets them all
            // through ReColor.
            _CampaignPlaySprite.SetTextureContentIndex = 0;
            _HostGameSprite.SetTextureContentIndex = 2;
            _OptionGameSprite.SetTextureContentIndex = 2;
            _CreditSprite.SetTextureContentIndex = 2;
            _QuitSprite.SetTextureContentIndex = 2;

            // Depth values layer the background at 1, the buttons at 2 and the description at 3;
            // pop-up forms and their OK button use 6 and 7.
            _MainMenuBGSprite.depthPosition = 1f;
            _CampaignPlaySprite.depthPosition = 2f;
            _HostGameSprite.depthPosition = 2f;
            _OptionGameSprite.depthPosition = 2f;
            _CreditSprite.depthPosition = 2f;
            _QuitSprite.depthPosition = 2f;
            _MenuDescSprite.depthPosition = 3f;

            // Bar 1 is the initial selection. DeActivate hides everything until Activate is
            // called.
            _ActiveBar = 1;
            DeActivate();

            S.GR._LoadPercentTextLabel.textContent = "LOADING " + pLoadPercent + "%";
            S.GR._LastLoadTime = System.Environment.TickCount;


            _IsInit = true;
        }

        public bool IsInit()
        {
            return _IsInit;
        }

        /// <summary>
        /// Order matters: pop-ups first, then Enter, then keyboard navigation, then the mouse. Most
        /// stages that act return early, so one frame handles one input.
        /// </summary>
        public int Update()
        {

            if (_IsOnOnlineMenu)
            {
                OnlineMenu();
                return 0;
            }

            if (_IsOnCreditMenu)
            {
                CreditMenu();
                return 0;
            }

            if (_IsOnOptionMenu)
            {
                OptionMenu();
                return 0;
            }


            // Enter acts on key release. Bars 2 and 4 open a pop-up form with an OK button and
            // hide the description. Bar 3 only arms _LastPop. Any other bar hides the menu and
            // returns its number; for example, bar 5 returns 5.
            if (S.DM._Keyboard.IsKeyReleased(Keys.Enter))
            {

                // A pending _LastPop swallows this Enter without acting.
                if (_LastPop)
                {
                    _LastPop = false;
                    return 0;
                }

                if (_ActiveBar == 2)
                {

                    _OnlineForm = S.DM._ScreenMngr.SpritelMngr.Create("", 262, 400, _OnlineMenuTexture);
                    _OnlineForm.depthPosition = 6f;

                    // OK button frames 0 to 3 map to normal, hover, held and disabled. The credit
                    // form places the button lower, at y 585 instead of 550.
                    _OK_Button = new ButtonSprite(S.GR._OK_ButtonTexture, 450, 550, 7);
                    _OK_Button.NormalTextureIndex = 0;
                    _OK_Button.HoverTextureIndex = 1;
                    _OK_Button.HeldTextureIndex = 2;
                    _OK_Button.DisabledTextureIndex = 3;

                    _MenuDescSprite.visible = false;
                    _IsOnOnlineMenu = true;
                    return 0;
                }
                else if (_ActiveBar == 3)
                {
                    _LastPop = true;
                    return 0;
                }
                else if (_ActiveBar == 4)
                {
                    _CreditForm = S.DM._ScreenMngr.SpritelMngr.Create("", 262, 400, _CreditMenuTexture);
                    _CreditForm.depthPosition = 6f;

                    _OK_Button = new ButtonSprite(S.GR._OK_ButtonTexture, 450, 585, 7);
                    _OK_Button.NormalTextureIndex = 0;
                    _OK_Button.HoverTextureIndex = 1;
                    _OK_Button.HeldTextureIndex = 2;
                    _OK_Button.DisabledTextureIndex = 3;

                    _MenuDescSprite.visible = false;
                    _IsOnCreditMenu = true;
                    return 0;
                }

                DeActivate();
                return _ActiveBar;
            }


            // Keyboard section
            // ________________

            bool lSendUp = false;
            bool lSendDn = false;

            // Holding a key moves once the 256 ms deadline passes, then re-arms the deadline on
            // the next frame. Example: held 100 ms then released gives one move on release. Held
            // 600 ms gives a move just after 256 ms and another about 256 ms later, plus one more
            // on release because a deadline is still pending.
            if (S.DM._Keyboard.IsKeyHoldDown(Keys.Up) == true || S.DM._Keyboard.IsKeyHoldDown(Keys.Left) == true)
            {
                if (_TimeToMove == 0)
                    _TimeToMove = Environment.TickCount + 256;
                else if (System.Environment.TickCount > _TimeToMove)
                {
                    lSendUp = true;
                    _TimeToMove = 0;
                }
                _LKeyUp = true;
            }
            else if (S.DM._Keyboard.IsKeyHoldDown(Keys.Down) == true || S.DM._Keyboard.IsKeyHoldDown(Keys.Right) == true)
            {
                if (_TimeToMove == 0)
                    _TimeToMove = Environment.TickCount + 256;
                else if (System.Environment.TickCount > _TimeToMove)
                {
                    lSendDn = true;
                    _TimeToMove = 0;
                }
                _LKeyDn = true;
            }
            else
            {
                // No arrow key is held. A pending deadline means the key was released before the
                // current delay ran out, so that press still sends one move.
                if (_TimeToMove > 0)
                {
                    if (_LKeyUp)
                    {
                        lSendUp = true;
                    }
                    if (_LKeyDn)
                    {
                        lSendDn = true;
                    }
                }
                _TimeToMove = 0;
                _LKeyUp = false;
                _LKeyDn = false;
            }

            // Both directions do the same thing: they toggle the selection between bar 1 and bar
            // 5, reset all frames with ReColor and mark the new selection with frame 2. Any other
            // bar is left as it is.
            if (lSendUp)
            {

                if (_ActiveBar == 1)
                {
                    _ActiveBar = 5;
                    ReColor();
                    _QuitSprite.SetTextureContentIndex = 2;
                }
                else if (_ActiveBar == 5)
                {
                    _ActiveBar = 1;
                    ReColor();
                    _CampaignPlaySprite.SetTextureContentIndex = 2;
                }

                return 0;
            }
            else if (lSendDn)
            {
                if (_ActiveBar == 1)
                {
                    _ActiveBar = 5;
                    ReColor();
                    _QuitSprite.SetTextureContentIndex = 2;
                }
                else if (_ActiveBar == 5)
                {
                    _ActiveBar = 1;
                    ReColor();
                    _CampaignPlaySprite.SetTextureContentIndex = 2;
                }
                return 0;
            }


            // Mouse section
            // ________________

            bool lIsCursosOnButtons = (S.GH._MousePosY < 600 || S.GH._MousePosY > 768 || !S.DM._Device.IsHasFocus) ? false : true;
            // The band test above limits mouse handling to cursor Y from 600 to 768 with window
            // focus; outside that band both buttons fall back to their keyboard look.
            Vector2 lTgt = Vector2.Zero;
            Vector2 lSrc = new Vector2(S.GH._MousePosX, S.GH._MousePosY);
            float lDistance = 0f;

            // Campaign is hit-tested by distance from its sprite centre (under 50), so its hot
            // area is a circle, while Quit below uses its bounding rectangle.
            if (lIsCursosOnButtons)
            {
                lTgt.X = _CampaignPlaySprite.BoundingRect.SpritesRect.CenterX();
                lTgt.Y = _CampaignPlaySprite.BoundingRect.SpritesRect.CenterY();
                lDistance = System.Math.Abs(Vector2.Distance(lTgt, lSrc));
            }

            if (lIsCursosOnButtons && lDistance < 50)
            {
                // A fresh press selects campaign and shows frame 2. Later frames take the else
                // branch, show frame 1 and return 1 once a release follows the latched press.
                // Unlike the quit press, this path does not return, so the quit checks still run
                // this frame.
                if (S.DM._Mouse.IsLeftButtonPressed && !_LastLeftClickedOnCampaign)
                {
                    _ActiveBar = 1;
                    ReColor();
                    _CampaignPlaySprite.SetTextureContentIndex = 2;
                    _LastLeftClickedOnCampaign = true;
                }
                else
                {
                    if (_LastPop)
                    {
                        _LastPop = false;
                        return 0;
                    }

                    _CampaignPlaySprite.SetTextureContentIndex = 1;

                    if (_LastLeftClickedOnCampaign && S.DM._Mouse.IsLeftButtonReleased)
                    {
                        DeActivate();
                        return 1;
                    }
                }
            }
            else
            {
                // With the cursor away from campaign, it gets its keyboard look back (frame 2 if
                // selected, otherwise 0). The latch is dropped, so releasing here is not a click.
                if (_ActiveBar == 1)
                {
                    if (_CampaignPlaySprite.SetTextureContentIndex != 2)
                        _CampaignPlaySprite.SetTextureContentIndex = 2;
                }
                else
                {
                    if (_CampaignPlaySprite.SetTextureContentIndex != 0)
                        _CampaignPlaySprite.SetTextureContentIndex = 0;
                }

                _LastLeftClickedOnCampaign = false;
            }

            // Quit follows the same press-then-release pattern, but its press returns 0 at once
            // and its click returns 5.
            if (lIsCursosOnButtons && _QuitSprite.BoundingRect.SpritesRect.IsPointInside(S.GH._MousePosX, S.GH._MousePosY) && S.DM._Device.IsHasFocus)
            {
                if (S.DM._Mouse.IsLeftButtonPressed && !_LastLeftClickedOnQuit)
                {
                    _ActiveBar = 5;
                    ReColor();
                    _QuitSprite.SetTextureContentIndex = 2;
                    _LastLeftClickedOnQuit = true;
                    return 0;
                }
                else
                {
                    if (_LastPop)
                    {
                        _LastPop = false;
                        return 0;
                    }

                    _QuitSprite.SetTextureContentIndex = 1;

                    if (_LastLeftClickedOnQuit && S.DM._Mouse.IsLeftButtonReleased)
                    {
                        DeActivate();
                        return 5;
                    }
                }
            }
            else
            {
                if (_ActiveBar == 5)
                {
                    if (_QuitSprite.SetTextureContentIndex != 2)
                        _QuitSprite.SetTextureContentIndex = 2;
                }
                else
                {
                    if (_QuitSprite.SetTextureContentIndex != 0)
                        _QuitSprite.SetTextureContentIndex = 0;
                }

                _LastLeftClickedOnQuit = false;
            }

            return 0;
        }

        /// <summary>
        /// Requires the sprites from Initialize. Selects campaign with frame 2 after ReColor, shows
        /// all seven sprites, and clears every press latch so that a press from before activation
        /// cannot complete a click.
        /// </summary>
        public void Activate()
        {

            ReColor();
            _ActiveBar = 1;
            _CampaignPlaySprite.SetTextureContentIndex = 2;

            _MainMenuBGSprite.visible = _MainMenuBGSprite.enable = true;
            _MenuDescSprite.visible = _MenuDescSprite.enable = true;
            _CampaignPlaySprite.visible = _CampaignPlaySprite.enable = true;
            _HostGameSprite.visible = _HostGameSprite.enable = true;
            // These three buttons are tinted dark gray; campaign and quit are not tinted here.
            _HostGameSprite.color = Color.DarkGray;
            _OptionGameSprite.visible = _OptionGameSprite.enable = true;
            _OptionGameSprite.color = Color.DarkGray;
            _CreditSprite.visible = _CreditSprite.enable = true;
            _CreditSprite.color = Color.DarkGray;
            _QuitSprite.visible = _QuitSprite.enable = true;

            _LastLeftClickedOnCampaign = false;
            _LastLeftClickedOnHost = false;
            _LastLeftClickedOnOption = false;
            _LastLeftClickedOnCredit = false;
            _LastLeftClickedOnQuit = false;
        }

        /// <summary>
        /// Hides and disables all seven menu sprites; pop-up forms and their buttons are separate
        /// sprites and are not touched.
        /// </summary>
        public void DeActivate()
        {

            _MainMenuBGSprite.visible = _MainMenuBGSprite.enable = false;
            _MenuDescSprite.visible = _MenuDescSprite.enable = false;
            _CampaignPlaySprite.visible = _CampaignPlaySprite.enable = false;
            _HostGameSprite.visible = _HostGameSprite.enable = false;
            _OptionGameSprite.visible = _OptionGameSprite.enable = false;
            _CreditSprite.visible = _CreditSprite.enable = false;
            _QuitSprite.visible = _QuitSprite.enable = false;
        }

        /// <summary>
        /// Puts every button on frame 0; callers then mark the selected one with frame 2.
        /// </summary>
        private void ReColor()
        {
            _CampaignPlaySprite.SetTextureContentIndex = 0;
            _HostGameSprite.SetTextureContentIndex = 0;
            _OptionGameSprite.SetTextureContentIndex = 0;
            _CreditSprite.SetTextureContentIndex = 0;
            _QuitSprite.SetTextureContentIndex = 0;
        }

        /// <summary>
        /// Polls the OK button each frame. On its click, the form and button are destroyed, the
        /// description reappears, and the flag is cleared so that the next Update returns to the
        /// main menu.
        /// </summary>
        private void OnlineMenu()
        {
            if (_OK_Button.UpdateStatus() == 0)
                return;

            _OnlineForm.Destroy();
            _OnlineForm = null;
            _OK_Button.Destroy();
            _OK_Button = null;
            _MenuDescSprite.visible = true;
            _IsOnOnlineMenu = false;
        }

        /// <summary>
        /// Same as OnlineMenu, for the credit form.
        /// </summary>
        private void CreditMenu()
        {
            if (_OK_Button.UpdateStatus() == 0)
                return;

            _CreditForm.Destroy();
            _CreditForm = null;
            _OK_Button.Destroy();
            _OK_Button = null;
            _MenuDescSprite.visible = true;
            _IsOnCreditMenu = false;
        }

        /// <summary>
        /// Waits for an OK click, then destroys that button and shows the description again.
        /// </summary>
        private void OptionMenu()
        {
            if (_OK_Button.UpdateStatus() == 0)
                return;

            _OK_Button.Destroy();
            _MenuDescSprite.visible = true;
            _IsOnCreditMenu = false;
        }

    }
}
