/*
 * Runs one campaign session for a hero that hops between grid blocks: it loads the hero model,
 * builds the HUD sprites, starts or tears down a level, and advances play once per frame.
 * LoadContent and Initialize must run before Activation, because Activation uses the hero model
 * and the sprites they create. Activation(true, ...) builds the level object for the selected
 * level number, places the hero and starts its descent. Update then fades a banner, runs the HUD
 * and abort button, and steps the hero state machine, returning 0 to keep playing, 1 after
 * advancing the level number, or 2 when abort is clicked. Arrow keys add hops to two parallel
 * queues that the idle hero takes one at a time, while AccumCollected starts a slot fly-in that
 * UpdateGUI moves each frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using FENREVIA.D2D.Screen.Sprite;
using FENREVIA.D3D.Entity;
using FENREVIA.D3D.Model;
using FENREVIA.Helper;

namespace ZGDKWIN
{
    /// <summary>
    /// Holds the hero, the live level object and the HUD sprites for one session. Most fields are
    /// public, and AccumCollected reads and writes them through S.GM._MyGame._PlayCampaignRoutine.
    /// </summary>
    public class PlayCampaignRoutine
    {
        /// <summary>
        /// Lives HUD: a label plus one icon per life, up to five. Activation shows icons by life
        /// count, and the DYING branch fades and then hides the icon for the life being lost.
        /// </summary>
        public SSpriteEntity _HeroLivesLabelSprite;
        public SSpriteEntity _HeroLives1Sprite;
        public SSpriteEntity _HeroLives2Sprite;
        public SSpriteEntity _HeroLives3Sprite;
        public SSpriteEntity _HeroLives4Sprite;
        public SSpriteEntity _HeroLives5Sprite;

        /// <summary>
        /// A new world label is created on every activating call, from the texture for the selected
        /// level.
        /// </summary>
        public SSpriteEntity _WorldLabelSprite;
        
        /// <summary>
        /// Collection HUD: a container plus five slots 64 px apart, from x=352 to x=608, all at
        /// y=50.
        /// </summary>
        public SSpriteEntity _ColectContainerSprite;
        public SSpriteEntity _Collect1Sprite;
        public SSpriteEntity _Collect2Sprite;
        public SSpriteEntity _Collect3Sprite;
        public SSpriteEntity _Collect4Sprite;
        public SSpriteEntity _Collect5Sprite;
        /// <summary>
        /// The slot sprite currently flying in. UpdateGUI moves it along _hNewlyCollectedDestDir, a
        /// unit vector, until it reaches _hNewlyCollectedDestPos.
        /// </summary>
        public SSpriteEntity _hNewlyCollectedSprite;
        public Vector2 _hNewlyCollectedDestPos;
        public Color _hNewlyCollectedColor;
        public Vector2 _hNewlyCollectedOrigPos;
        public Vector2 _hNewlyCollectedDestDir;

        /// <summary>
        /// Starts true, but the constructor sets it to false. CleanUp sets it back to true.
        /// </summary>
        private bool _IsDestroyed = true;
        private bool _IsLoaded = false;
        private bool _IsInit = false;

        public HeroEntity _HERO_PLAYER = null;
        public BaseGameLevel _GameLevel = null;
        /// <summary>
        /// Moves the camera toward a target position. It follows only after the first hop and is
        /// switched off again on spawn and respawn.
        /// </summary>
        private CameraFollow _CameraFollower = null;

        /// <summary>
        /// Parallel queues of pending hops: entry n of the block queue pairs with entry n of the
        /// direction queue. An 'X' direction with a null block marks a press into a closed side.
        /// </summary>
        public Queue<GridBlock> _QueInputBlk = new Queue<GridBlock>();
        public Queue<char> _QueInputDir = new Queue<char>();
        /// <summary>
        /// True when no fly-in is running. UpdateGUI animates _hNewlyCollectedSprite only while
        /// this is false.
        /// </summary>
        public bool _hNewlyCollectedDone = true;
        private SSpriteEntity _AbortButtonSprite;
        /// <summary>
        /// A click fires only if the button was pressed while hovered and then released while still
        /// hovered. Leaving the button clears this press flag.
        /// </summary>
        private bool _LastLeftClickedAbort;
        private bool _AbortButtonSpriteMouseHover;
        /// <summary>
        /// Phase of the abort button pulse: 0 while growing, 1 while shrinking.
        /// </summary>
        private int _AbortGrowSw = 0;

        private SSpriteEntity _DemoEndMessageSprite;
        private SSpriteEntity _GameOverMessageSprite;
        /// <summary>
        /// Banner state: _IsHasIterMission is true while a banner fades, and _IterMissionType
        /// selects it, with 0 for the start banner and 1 for the completed banner.
        /// </summary>
        private bool _IsIterMissionDone = false;
        private bool _IsHasIterMission = false;
        private int _IterMissionType = 0;
        private int _ItemMissionLastTime = 0;

        public PlayCampaignRoutine()
        {
            _IsDestroyed = false;
        }
        /// <summary>
        /// Only flips the destroyed flag and releases nothing. Calls after the first one return at
        /// once.
        /// </summary>
        public void CleanUp()
        {
            if (_IsDestroyed) return;
            _IsDestroyed = true;
        }
        public bool IsDestroyed
        {
            get
            {
                return _IsDestroyed;
            }
        }
        /// <summary>
        /// Runs once, guarded by _IsLoaded. It creates the camera follower and the hero model,
        /// hidden and idle with shadow casting on. The percent goes into the loading label, so 40
        /// gives "LOADING 40%", and the tick count is stored.
        /// </summary>
        public void LoadContent(int pLoadPercent)
        {
            if (_IsLoaded) return;
            _CameraFollower = new CameraFollow(S.DM._CameraFree);

            _HERO_PLAYER = new HeroEntity();
            _HERO_PLAYER._HeroModel = S.DM._Device.D3DMngr.ModelMngr.Create(S.GR._FrogMesh);
            _HERO_PLAYER._HeroModel.Animation.SetAction("IDLE");
            _HERO_PLAYER._HeroModel.visible = false;
            _HERO_PLAYER._HeroModel.SetMaterialSettingToAllGroupCastShadow(true);

            S.GR._LoadPercentTextLabel.textContent = "LOADING " + pLoadPercent + "%";
            S.GR._LastLoadTime = Environment.TickCount;
            _IsLoaded = true;
        }
        public bool IsLoaded()
        {
            return _IsLoaded;
        }
        /// <summary>
        /// Runs once, guarded by _IsInit. It creates every HUD sprite hidden and disabled, and
        /// Activation later switches them on and off as a group.
        /// </summary>
        public void Initialize(int pLoadPercent)
        {
            if (_IsInit) return;
            S.GR._LoadPercentTextLabel.textContent = "LOADING " + pLoadPercent + "%";
            S.GR._LastLoadTime = Environment.TickCount;
            _IsInit = true;
                                 
            // The lives label sits at x=20, and the icons start at x=170 with a 64 px step,
            // reaching x=426 for the fifth.
            _HeroLivesLabelSprite = S.DM._SpriteMngr.Create("LivesLabel", 20, 700, S.GR._LivesLabelTexture);
            _HeroLivesLabelSprite.depthPosition = 3;
            _HeroLivesLabelSprite.visible = _HeroLivesLabelSprite.enable = false;

            _HeroLives1Sprite = S.DM._SpriteMngr.Create("Lives1", 170, 690, S.GR._LivesIconTexture);
            _HeroLives1Sprite.depthPosition = 3;
            _HeroLives1Sprite.visible = _HeroLives1Sprite.enable = false;

            _HeroLives2Sprite = S.DM._SpriteMngr.Create("Lives1", 234, 690, S.GR._LivesIconTexture);
            _HeroLives2Sprite.depthPosition = 3;
            _HeroLives2Sprite.visible = _HeroLives2Sprite.enable = false;

            _HeroLives3Sprite = S.DM._SpriteMngr.Create("Lives1", 298, 690, S.GR._LivesIconTexture);
            _HeroLives3Sprite.depthPosition = 3;
            _HeroLives3Sprite.visible = _HeroLives3Sprite.enable = false;

            _HeroLives4Sprite = S.DM._SpriteMngr.Create("Lives1", 362, 690, S.GR._LivesIconTexture);
            _HeroLives4Sprite.depthPosition = 3;
            _HeroLives4Sprite.visible = _HeroLives4Sprite.enable = false;

            _HeroLives5Sprite = S.DM._SpriteMngr.Create("Lives1", 426, 690, S.GR._LivesIconTexture);
            _HeroLives5Sprite.depthPosition = 3;
            _HeroLives5Sprite.visible = _HeroLives5Sprite.enable = false;

            // The container and the first slot share the point (352, 50), so slot 1 is drawn over
            // the container's left end.
            _ColectContainerSprite = S.DM._SpriteMngr.Create("CollectedLabel", 352, 50, S.GR._FrogletsContainerTexture);
            _ColectContainerSprite.depthPosition = 2;
            _ColectContainerSprite.visible = _ColectContainerSprite.enable = false;

            _Collect1Sprite = S.DM._SpriteMngr.Create("Collected2", 352, 50, S.GR._FrogletsIconTexture);
            _Collect1Sprite.depthPosition = 3;
            _Collect1Sprite.visible = _Collect1Sprite.enable = false;

            _Collect2Sprite = S.DM._SpriteMngr.Create("Collected1", 416, 50, S.GR._FrogletsIconTexture);
            _Collect2Sprite.Position(416, 50);
            _Collect2Sprite.depthPosition = 2;
            _Collect2Sprite.visible = _Collect2Sprite.enable = false;

            _Collect3Sprite = S.DM._SpriteMngr.Create("Collected3", 480, 50, S.GR._FrogletsIconTexture);
            _Collect3Sprite.depthPosition = 3;
            _Collect3Sprite.visible = _Collect3Sprite.enable = false;

            _Collect4Sprite = S.DM._SpriteMngr.Create("Collected1", 544, 50, S.GR._FrogletsIconTexture);
            _Collect4Sprite.depthPosition = 3;
            _Collect4Sprite.visible = _Collect4Sprite.enable = false;

            _Collect5Sprite = S.DM._SpriteMngr.Create("Collected1", 608, 50, S.GR._FrogletsIconTexture);
            _Collect5Sprite.depthPosition = 3;
            _Collect5Sprite.visible = _Collect5Sprite.enable = false;

            // Home position (790, 710). Activation puts it back here because DEAD and DEMOEND move
            // it to x=412 and the pulse shifts posX.
            _AbortButtonSprite = S.DM._SpriteMngr.Create("Abort", 790, 710, S.GR._AbortButtonTexture);
            _AbortButtonSprite.depthPosition = 3;
            _AbortButtonSprite.color = Color.White;
            _AbortButtonSprite.visible = false;

            // Both end messages stay hidden until UpdateHeroPlayer reaches DEAD or DEMOEND.
            _GameOverMessageSprite = S.DM._SpriteMngr.Create("GameOver", 192, 288, S.GR._GameOverMessageTexture);
            _GameOverMessageSprite.depthPosition = 3;
            _GameOverMessageSprite.visible = false;

            _DemoEndMessageSprite = S.DM._SpriteMngr.Create("DemoEnd", 192, 222, S.GR._DemoEndMessageTexture);
            _DemoEndMessageSprite.depthPosition = 3;
            _DemoEndMessageSprite.visible = false;
        }
        public bool IsInit()
        {
            return _IsInit;
        }
        public void UnLoadContent()
        {
        }
        /// <summary>
        /// With pIsActivate true, it cleans up any old level, builds the level for
        /// S.DM._MyGame._SelectedGameLevel and starts the hero's descent. With false, it cleans up
        /// the level and hides the HUD. pIsNewGame resets the level number, the hero and all five
        /// life icons. Either way it hides both banners and both end messages first.
        /// </summary>
        public void Activation(bool pIsActivate, bool pIsNewGame)
        {            
            _GameOverMessageSprite.visible = false;

            // Both banners are hidden here, and ActivateItermission(0) below shows the start
            // banner again when activating.
            S.GR._Get5FrogletsStartSprite.visible = S.GR._Get5FrogletsStartSprite.enable = false;
            S.GR._Get5FrogletsCompletedSprite.visible = S.GR._Get5FrogletsCompletedSprite.enable = false;

            _DemoEndMessageSprite.visible = false;           

            if (pIsActivate)
            {
                // The previous level is cleaned up before a new one is built, so only one level
                // object is kept in _GameLevel.
                if (_GameLevel != null)
                {
                    _GameLevel.CleanUp();
                    _GameLevel = null;
                }
                // A new game restarts at level 1. Otherwise the number that Update raised before
                // returning 1 is kept.
                if (pIsNewGame) S.DM._MyGame._SelectedGameLevel = 1;

                // Shows the start banner at full alpha. DoIntermission fades it by 1 per frame, so
                // it lasts 255 frames.
                ActivateItermission(0);                                

                _HERO_PLAYER._HeroModel.visible = _HERO_PLAYER._HeroModel.enable = true;
                
                // Level numbers 1 to 3 pick Level1 to Level3, each with 20 and 20 as the first
                // size arguments. Level 3 has its own origin offset of (-381, -490).
                if (S.DM._MyGame._SelectedGameLevel == 1)
                    _GameLevel = new Level1(1, 20, 20, new Vector2(-400, -230), false);
                
                if (S.DM._MyGame._SelectedGameLevel == 2)
                    _GameLevel = new Level2(2, 20, 20, new Vector2(-400, -230), false);

                if (S.DM._MyGame._SelectedGameLevel == 3)
                    _GameLevel = new Level3(3, 20, 20, new Vector2( -381f, -490f), false); 

                // The level places the hero and the camera before the reset and the lift below.
                _GameLevel.InitializePlayerPosition(_HERO_PLAYER);
                _GameLevel.InitializeCameraPosition();

                // The world label texture also follows the level number, 1 to 3.
                if (S.DM._MyGame._SelectedGameLevel == 1)
                    _WorldLabelSprite = S.DM._SpriteMngr.Create("CollectedLabel", 400, 5, S.GR._WorldA1Texture);
                if (S.DM._MyGame._SelectedGameLevel == 2)
                    _WorldLabelSprite = S.DM._SpriteMngr.Create("CollectedLabel", 400, 5, S.GR._WorldA2Texture);
                if (S.DM._MyGame._SelectedGameLevel == 3)
                    _WorldLabelSprite = S.DM._SpriteMngr.Create("CollectedLabel", 400, 5, S.GR._WorldA3Texture);
                _WorldLabelSprite.depthPosition = 2;
                _WorldLabelSprite.visible = _WorldLabelSprite.enable = false;                

                // A new game gets the hero's full reset, and moving to the next level gets the
                // lighter reset.
                if (pIsNewGame) { _HERO_PLAYER.ResetNewGame(); } else { _HERO_PLAYER.ResetNextLevel(); }

                // The camera is aimed at the hero's placed position without following. Following
                // starts with the first hop in UpdateHeroPlayer.
                _CameraFollower.IsFollowing = false;
                _CameraFollower.TargetPos = _HERO_PLAYER._HeroModel.Position();                

                // The hero is lifted 250 units and scaled to 0.6 for the warp-in. TRANSPORT_IN
                // lowers it by 1 unit per frame and spins it by 6 degrees per frame until it
                // reaches its block's height.
                _HERO_PLAYER._HeroModel.posY += 250;
                _HERO_PLAYER._HeroModel.Scale(0.6f, 0.6f, 0.6f);
                _HERO_PLAYER._HeroState = HeroState.TRANSPORT_IN;
                S.GR._SND_WarpDown.Play();
                
                // Restores the abort button's home position, scale and pulse phase, which the end
                // screens change.
                _AbortButtonSprite.visible = _AbortButtonSprite.enable = true;
                _AbortButtonSprite.posX = 790;
                _AbortButtonSprite.posY = 710;               
                _AbortButtonSprite.ScaleX = 1;
                _AbortButtonSprite.ScaleY = 1;
                _AbortGrowSw = 0;
                // Clears any unfinished fly-in so UpdateGUI does not move a slot left over from
                // the last level.
                _hNewlyCollectedDone = true;

            }            
            else
            {
                // Deactivating drops the level object, and the shared code below hides the HUD.
                if (_GameLevel != null)
                {
                    _GameLevel.CleanUp();
                    _GameLevel = null;
                }
            }                      
            
            // The hero model is shown and enabled only while the routine is active.
            _HERO_PLAYER._HeroModel.enable = _HERO_PLAYER._HeroModel.visible = pIsActivate;

            _HeroLivesLabelSprite.visible = _HeroLivesLabelSprite.enable = pIsActivate;
                  
            // On a new game all five icons follow pIsActivate. Otherwise only icons up to _Lives
            // change, so 3 lives touches icons 1 to 3, and higher icons keep the hidden state the
            // DYING branch gave them.
            if (pIsNewGame)
            {
                _HeroLives1Sprite.visible = _HeroLives1Sprite.enable = pIsActivate;
                _HeroLives2Sprite.visible = _HeroLives2Sprite.enable = pIsActivate;
                _HeroLives3Sprite.visible = _HeroLives3Sprite.enable = pIsActivate;
                _HeroLives4Sprite.visible = _HeroLives4Sprite.enable = pIsActivate;
                _HeroLives5Sprite.visible = _HeroLives5Sprite.enable = pIsActivate;    
            }
            else
            {
                if (_HERO_PLAYER._Lives >= 1) _HeroLives1Sprite.visible = _HeroLives1Sprite.enable = pIsActivate;
                if (_HERO_PLAYER._Lives >= 2) _HeroLives2Sprite.visible = _HeroLives2Sprite.enable = pIsActivate;
                if (_HERO_PLAYER._Lives >= 3) _HeroLives3Sprite.visible = _HeroLives3Sprite.enable = pIsActivate;
                if (_HERO_PLAYER._Lives >= 4) _HeroLives4Sprite.visible = _HeroLives4Sprite.enable = pIsActivate;
                if (_HERO_PLAYER._Lives >= 5) _HeroLives5Sprite.visible = _HeroLives5Sprite.enable = pIsActivate;
            }
            // Puts back the scale and full alpha that the DYING branch raises and fades on an
            // icon.
            _HeroLives1Sprite.ScaleX = 1;
            _HeroLives1Sprite.ScaleY = 1;

            _HeroLives2Sprite.ScaleX = 1;
            _HeroLives2Sprite.ScaleY = 1;

            _HeroLives3Sprite.ScaleX = 1;
            _HeroLives3Sprite.ScaleY = 1;

            _HeroLives4Sprite.ScaleX = 1;
            _HeroLives4Sprite.ScaleY = 1;

            _HeroLives5Sprite.ScaleX = 1;
            _HeroLives5Sprite.ScaleY = 1;

            _HeroLives1Sprite.color = new Color(_HeroLives1Sprite.color.R, _HeroLives1Sprite.color.G, _HeroLives1Sprite.color.B, (byte)255);
            _HeroLives2Sprite.color = new Color(_HeroLives2Sprite.color.R, _HeroLives2Sprite.color.G, _HeroLives2Sprite.color.B, (byte)255);
            _HeroLives3Sprite.color = new Color(_HeroLives3Sprite.color.R, _HeroLives3Sprite.color.G, _HeroLives3Sprite.color.B, (byte)255);
            _HeroLives4Sprite.color = new Color(_HeroLives4Sprite.color.R, _HeroLives4Sprite.color.G, _HeroLives4Sprite.color.B, (byte)255);
            _HeroLives5Sprite.color = new Color(_HeroLives5Sprite.color.R, _HeroLives5Sprite.color.G, _HeroLives5Sprite.color.B, (byte)255);

            // When deactivating, this hides the last world label created.
            _WorldLabelSprite.visible = _WorldLabelSprite.enable = pIsActivate;

            // The slots are hidden and moved back to their home points, because a fly-in that was
            // cut short can leave one anywhere on screen.
            _ColectContainerSprite.visible = _ColectContainerSprite.enable = pIsActivate;
            _Collect1Sprite.visible = _Collect1Sprite.enable = false;
            _Collect2Sprite.visible = _Collect2Sprite.enable = false;
            _Collect3Sprite.visible = _Collect3Sprite.enable = false;
            _Collect4Sprite.visible = _Collect4Sprite.enable = false;
            _Collect5Sprite.visible = _Collect5Sprite.enable = false;
            _Collect1Sprite.Position(352, 50);
            _Collect2Sprite.Position(416, 50);
            _Collect3Sprite.Position(480, 50);
            _Collect4Sprite.Position(544, 50);
            _Collect5Sprite.Position(608, 50);

            _AbortButtonSprite.visible = _AbortButtonSprite.enable = pIsActivate;            
        }
        /// <summary>
        /// Steps one frame. It returns 2 when abort is clicked, 1 once the level is complete and
        /// the hero has reached NEXTLEVEL (after raising the level number), and 0 otherwise.
        /// </summary>
        public int Update()
        {
            if (_IsHasIterMission)
            {
                // DoIntermission returns false on every path, so play goes on while the banner
                // fades.
                if (DoIntermission()) return 0;                   
            }

            // After death or the demo end, only the GUI runs, so clicking abort is the only result
            // that changes the return value.
            if (_HERO_PLAYER._HeroState == HeroState.DEAD || _HERO_PLAYER._HeroState == HeroState.DEMOEND)
            {
                if (UpdateGUI() == 1) return 2; //Abort D.End
                return 0;
            }

            if (UpdateGUI() == 1) return 2; //Abort - DIE - D.End

            if (_CameraFollower.IsFollowing) _CameraFollower.Update();

            // Both conditions are needed: the level's completion flag, and the hero having
            // finished the TRANSPORT_OUT rise that sets NEXTLEVEL. The raised number is what the
            // next Activation(true, false) builds.
            if (_GameLevel._LevelCompleted && _HERO_PLAYER._HeroState == HeroState.NEXTLEVEL)
            {
                S.DM._MyGame._SelectedGameLevel++;
                return 1;
            }

            UpdateHeroPlayer();
            
            return 0;
        }
        /// <summary>
        /// A hero state machine with three animated states (TRANSPORT_IN, TRANSPORT_OUT and DYING).
        /// Any other state runs level updates, movement toward the target block and arrow-key
        /// queuing.
        /// </summary>
        private void UpdateHeroPlayer()
        {
            if (_HERO_PLAYER._HeroState == HeroState.TRANSPORT_IN)
            {
                // Descent: each frame the hero drops 1 unit, spins, and shrinks by 0.005 on each
                // axis until it is no longer above its current block.
                if (_HERO_PLAYER._HeroModel.posY > _HERO_PLAYER._CurrentBlock.WorldPosition.Y)
                {
                    _HERO_PLAYER._HeroModel.rotY -= 6;
                    _HERO_PLAYER._HeroModel.posY -= 1;
                    _HERO_PLAYER._HeroModel.scaleX -= 0.005f;
                    _HERO_PLAYER._HeroModel.scaleY -= 0.005f;
                    _HERO_PLAYER._HeroModel.scaleZ -= 0.005f;
                }
                else
                {
                    // On landing it snaps to the block height and a scale of 0.1, becomes IDLE,
                    // and is placed again by the level. Input queued during the descent is
                    // dropped.
                    _HERO_PLAYER._HeroModel.posY = _HERO_PLAYER._CurrentBlock.WorldPosition.Y;
                    _HERO_PLAYER._HeroModel.Scale(0.1f, 0.1f, 0.1f);

                    _HERO_PLAYER._HeroState = HeroState.IDLE;

                    _GameLevel.InitializePlayerPosition(_HERO_PLAYER);
                    _GameLevel.InitializeCameraPosition();

                    _QueInputBlk.Clear();
                    _QueInputDir.Clear();                    
                }
            }
            else if (_HERO_PLAYER._HeroState == HeroState.TRANSPORT_OUT)
            {
                // Warp-out: the hero rises 0.5 units per frame, spins 8 degrees per frame and
                // grows 0.004 per frame until y reaches 200.
                if (_HERO_PLAYER._HeroModel.posY < 200)
                {
                    _HERO_PLAYER._HeroModel.rotY += 8;
                    _HERO_PLAYER._HeroModel.posY += 0.5f;
                    _HERO_PLAYER._HeroModel.scaleX += 0.004f;
                    _HERO_PLAYER._HeroModel.scaleY += 0.004f;
                    _HERO_PLAYER._HeroModel.scaleZ += 0.004f;
                }       
                else
                {
                    // After level 3 the demo-end message appears and the hero enters DEMOEND,
                    // which Update handles like DEAD. Other levels go to NEXTLEVEL, which Update
                    // turns into a return of 1.
                    if (S.GM._MyGame._SelectedGameLevel == 3)
                    {
                        _DemoEndMessageSprite.visible = true;
                        _HERO_PLAYER._HeroState = HeroState.DEMOEND;
                        // Moves the abort button under the end message. The pulse in UpdateGUI
                        // then shifts it from this x.
                        _AbortButtonSprite.posX = 412;
                        _HeroLivesLabelSprite.visible = _HeroLivesLabelSprite.enable = false;
                        _HeroLives1Sprite.visible = false; _HeroLives2Sprite.visible = false;
                        _HeroLives3Sprite.visible = false; _HeroLives4Sprite.visible = false;
                        _HeroLives5Sprite.visible = false;
                    }
                    else
                    { 
                        _HERO_PLAYER._HeroState = HeroState.NEXTLEVEL;                        
                    }                    
                }
            }
            else if (_HERO_PLAYER._HeroState == HeroState.DYING)
            {
                // Death rise: the hero goes up 1 unit per frame until y reaches 150. Meanwhile the
                // icon matching the current life count grows by 0.2 and loses 0.1 alpha each
                // frame, so with 3 lives icon 3 swells and fades.
                if (_HERO_PLAYER._HeroModel.posY < 150)
                {
                    _HERO_PLAYER._HeroModel.rotY += 8;
                    _HERO_PLAYER._HeroModel.posY += 1.0f;
                    _HERO_PLAYER._HeroModel.scaleX += 0.005f;
                    _HERO_PLAYER._HeroModel.scaleY += 0.005f;
                    _HERO_PLAYER._HeroModel.scaleZ += 0.005f;

                    SSpriteEntity fLivesSprite = null;

                    if (_HERO_PLAYER._Lives == 1)
                        fLivesSprite = _HeroLives1Sprite;
                    else if (_HERO_PLAYER._Lives == 2)
                        fLivesSprite = _HeroLives2Sprite;
                    else if (_HERO_PLAYER._Lives == 3)
                        fLivesSprite = _HeroLives3Sprite;
                    else if (_HERO_PLAYER._Lives == 4)
                        fLivesSprite = _HeroLives4Sprite;
                    else if (_HERO_PLAYER._Lives == 5)
                        fLivesSprite = _HeroLives5Sprite;

                    // An icon is changed only while at least one life remains. With _Lives from 1
                    // to 5, the chain above has picked the matching icon.
                    if (_HERO_PLAYER._Lives > 0)
                    {
                        fLivesSprite.ScaleX += 0.2f;
                        fLivesSprite.ScaleY += 0.2f;

                        Vector4 fColor = fLivesSprite.color.ToVector4();
                        fColor.W -= 0.1f;
                        fLivesSprite.color = new Color(fColor);
                    }                    
                }
                else
                {
                    // At the top of the rise a life is taken, and the icon whose number equals the
                    // old count is hidden. For example, going from 3 to 2 hides icon 3, and going
                    // to 0 hides icon 1.
                    _HERO_PLAYER._Lives--;
                    
                    if (_HERO_PLAYER._Lives <= 0)
                    {
                        _HeroLives1Sprite.visible = _HeroLives1Sprite.enable = false;
                    }
                    else if (_HERO_PLAYER._Lives == 1)
                    {
                        _HeroLives2Sprite.visible = _HeroLives2Sprite.enable = false;
                    }
                    else if (_HERO_PLAYER._Lives == 2)
                    {
                        _HeroLives3Sprite.visible = _HeroLives3Sprite.enable = false;
                    }
                    else if (_HERO_PLAYER._Lives == 3)
                    {
                        _HeroLives4Sprite.visible = _HeroLives4Sprite.enable = false;
                    }
                    else if (_HERO_PLAYER._Lives == 4)
                    {
                        _HeroLives5Sprite.visible = _HeroLives5Sprite.enable = false;
                    }                    

                    // At zero lives the hero becomes DEAD, the game-over message shows, the lives
                    // label hides and the level music stops. Otherwise the level runs its
                    // "HIDE_CROCK" action, places the hero and camera again, and clears queued
                    // input.
                    if (_HERO_PLAYER._Lives <= 0)
                    {                       
                        _HERO_PLAYER._HeroState = HeroState.DEAD;
                        _GameOverMessageSprite.visible = _GameOverMessageSprite.enable = true;
                        _AbortButtonSprite.posX = 412;
                        _HeroLivesLabelSprite.visible = _HeroLivesLabelSprite.enable = false;
                        _GameLevel._Level_MUSIK.Stop();
                    }
                    else
                    {
                        _GameLevel.SpecialAction("HIDE_CROCK");
                        _GameLevel.InitializePlayerPosition(_HERO_PLAYER);
                        _GameLevel.InitializeCameraPosition();
                        _CameraFollower.IsFollowing = false;
                        _QueInputBlk.Clear();
                        _QueInputDir.Clear();
                    }
                }
            }
            else
            {
                // Takes the chain tail, the target block, its world position and the current
                // direction before any of them change this frame.
                GridBlock fLastQueBlock = _HERO_PLAYER._LastQueBlock;
                GridBlock fTargetBlock = _HERO_PLAYER._TargetBlock;
                Vector3 fNextPos = _HERO_PLAYER._TargetBlock.WorldPosition;
                char fDir = _HERO_PLAYER._CurrentDir;

                bool fSkipGettingNextDir = false;

                // Entities are updated before collision, and a true collision result ends the
                // frame before movement and input.
                _GameLevel.UpdateEntities(_HERO_PLAYER);

                if (_GameLevel.UpdateCollision(_HERO_PLAYER)) return;

                // While MOVING, the hero steps toward the target block and no new hop is taken
                // this frame, but key presses are still queued below.
                if (_HERO_PLAYER._HeroState == HeroState.MOVING)
                {
                    fSkipGettingNextDir = true;
                    Vector3 fHeroPos = _HERO_PLAYER._HeroModel.Position();
                    Vector3 fNewPosDir = _HERO_PLAYER._HeroModel.Position() - fNextPos;
                    fNewPosDir.Normalize();

                    float fNewPosDist = System.Math.Abs(Vector3.Distance(fHeroPos, fNextPos));

                    bool fHicomplete = false, fVicomplete = false;

                    // 'U' raises Z, 'D' lowers Z, 'L' raises X and 'R' lowers X, each by _Speed
                    // and clamped to the target. For example, Z=10, target 12 and speed 5 gives
                    // 15, clamped to 12. The horizontal part counts as complete only on the next
                    // frame, when the position no longer differs from the target.
                    if (fDir == 'U')
                    {
                        if (fHeroPos.Z < fNextPos.Z)
                        {
                            fHeroPos.Z += _HERO_PLAYER._Speed;
                            if (fHeroPos.Z > fNextPos.Z) fHeroPos.Z = fNextPos.Z;

                        }  else fHicomplete = true;
                    }
                    else if (fDir == 'D')
                    {
                        if (fHeroPos.Z > fNextPos.Z)
                        {
                            fHeroPos.Z -= _HERO_PLAYER._Speed;
                            if (fHeroPos.Z < fNextPos.Z) fHeroPos.Z = fNextPos.Z;

                        }   else fHicomplete = true;
                    }
                    else if (fDir == 'L')
                    {
                        if (fHeroPos.X < fNextPos.X)
                        {
                            fHeroPos.X += _HERO_PLAYER._Speed;
                            if (fHeroPos.X > fNextPos.X) fHeroPos.X = fNextPos.X;

                        } else fHicomplete = true;
                    }
                    else if (fDir == 'R')
                    {
                        if (fHeroPos.X > fNextPos.X)
                        {
                            fHeroPos.X -= _HERO_PLAYER._Speed;
                            if (fHeroPos.X < fNextPos.X) fHeroPos.X = fNextPos.X;

                        } else fHicomplete = true;
                    }

                    // Climbing raises Y by 3 per frame from the start of the hop. Dropping lowers
                    // Y by 4 per frame, but only once the horizontal move is complete, so the hero
                    // crosses first and then falls. When Y already matches, the vertical part is
                    // complete.
                    if (fHeroPos.Y != fNextPos.Y)
                    {
                        if (fTargetBlock.Height > _HERO_PLAYER._CurrentBlock.Height)
                        {
                            if (fHeroPos.Y < fNextPos.Y)
                            {
                                fHeroPos.Y += 3;
                                if (fHeroPos.Y > fNextPos.Y) { fHeroPos.Y = fNextPos.Y; fVicomplete = true; }
                            }
                            else fVicomplete = true;
                        }
                        if (fTargetBlock.Height < _HERO_PLAYER._CurrentBlock.Height && fHicomplete)
                        {
                            if (fHeroPos.Y > fNextPos.Y)
                            {
                                fHeroPos.Y -= 4;
                                if (fHeroPos.Y < fNextPos.Y) {  fHeroPos.Y = fNextPos.Y; fVicomplete = true; }
                            }
                            else fVicomplete = true;
                        }
                    }
                    else fVicomplete = true;

                    if (fHicomplete & fVicomplete)
                    {
                        // On arrival the target becomes the current block, the hero snaps onto it
                        // and idles, and a positive region marker updates the level's current
                        // region. A true result from UpdateOnNewBlock ends the frame.
                        _HERO_PLAYER._CurrentBlock = fTargetBlock;
                        _HERO_PLAYER._HeroState = HeroState.IDLE;
                        _HERO_PLAYER._HeroModel.Animation.SetAction("IDLE");
                        _HERO_PLAYER._HeroModel.Position(fTargetBlock.WorldPosition);

                        if (_HERO_PLAYER._CurrentBlock.RegionMarker > 0)
                        {
                            _GameLevel._CurrentRegionID = _HERO_PLAYER._CurrentBlock.RegionMarker;
                        }

                       if (_GameLevel.UpdateOnNewBlock(_HERO_PLAYER))
                       {
                           return;
                       }
                    }
                    else
                    {
                        // Still travelling: the partial step is written back to the model.
                        _HERO_PLAYER._HeroModel.Position(fHeroPos); 
                    }
                }

                // fQueInputIX marks a press toward a side with no open path or warp.
                bool fQueInputIX = false;
                GridBlock fQueInputBk = null;
                char fQueInputDir = ' ';


                // With nothing queued, new presses chain from the target block, which is the block
                // the hero is at or heading to.
                if (fLastQueBlock == null) fLastQueBlock = fTargetBlock;
              
                // When a key's direction differs from the current direction and hops are queued,
                // the queue is dropped and chaining restarts at the target block. For example,
                // pressing Left while moving 'U' with two 'U' hops queued leaves only the new Left
                // hop.
                if (S.DM._Keyboard.IsKeyPressed(Keys.Up))
                {
                    if (fDir != 'U' && _QueInputDir.Count > 0)
                    {
                        _QueInputBlk.Clear();
                        _QueInputDir.Clear();
                        fLastQueBlock = fTargetBlock;
                    }
                    // An open path is preferred over an open warp on the same side.
                    if (fLastQueBlock.UpPath != null && fLastQueBlock.UpPath.IsOpen)
                    {
                        fQueInputBk = fLastQueBlock.UpPath;
                        fQueInputDir = 'U';
                    }
                    else if (fLastQueBlock.UpWarp != null && fLastQueBlock.UpWarp.IsOpen)
                    {
                        fQueInputBk = fLastQueBlock.UpWarp;
                        fQueInputDir = 'U';
                    }
                    else
                        fQueInputIX = true;
                }
                else if (S.DM._Keyboard.IsKeyPressed(Keys.Down))
                {
                    if (fDir != 'D' && _QueInputDir.Count > 0)
                    {
                        _QueInputBlk.Clear();
                        _QueInputDir.Clear();
                        fLastQueBlock = fTargetBlock;
                    }
                    if (fLastQueBlock.DownPath != null && fLastQueBlock.DownPath.IsOpen)
                    {
                        fQueInputBk = fLastQueBlock.DownPath;
                        fQueInputDir = 'D';
                    }
                    else if (fLastQueBlock.DownWarp != null && fLastQueBlock.DownWarp.IsOpen)
                    {
                        fQueInputBk = fLastQueBlock.DownWarp;
                        fQueInputDir = 'D';
                    }
                    else
                        fQueInputIX = true;
                }
                else if (S.DM._Keyboard.IsKeyPressed(Keys.Left))
                {
                    // The Left arrow reads the block's Right links and records 'L', and the Right
                    // arrow reads the Left links and records 'R'.
                    if (fDir != 'L' && _QueInputDir.Count > 0)
                    {
                        _QueInputBlk.Clear();
                        _QueInputDir.Clear();
                        fLastQueBlock = fTargetBlock;
                    }
                    if (fLastQueBlock.RightPath != null && fLastQueBlock.RightPath.IsOpen)
                    {
                        fQueInputBk = fLastQueBlock.RightPath;
                        fQueInputDir = 'L';
                    }
                    else if (fLastQueBlock.RightWarp != null && fLastQueBlock.RightWarp.IsOpen)
                    {
                        fQueInputBk = fLastQueBlock.RightWarp;
                        fQueInputDir = 'L';
                    }
                    else
                        fQueInputIX = true;
                }
                else if (S.DM._Keyboard.IsKeyPressed(Keys.Right))
                {
                    if (fDir != 'R' && _QueInputDir.Count > 0)
                    {
                        _QueInputBlk.Clear();
                        _QueInputDir.Clear();
                        fLastQueBlock = fTargetBlock;
                    }
                    if (fLastQueBlock.LeftPath != null && fLastQueBlock.LeftPath.IsOpen)
                    {
                        fQueInputBk = fLastQueBlock.LeftPath;
                        fQueInputDir = 'R';
                    }
                    else if (fLastQueBlock.LeftWarp != null && fLastQueBlock.LeftWarp.IsOpen)
                    {
                        fQueInputBk = fLastQueBlock.LeftWarp;
                        fQueInputDir = 'R';
                    }
                    else
                        fQueInputIX = true;
                }

                // An accepted press is queued and becomes the new chain tail, so repeated presses
                // chain hop after hop.
                if (fQueInputDir != ' ')
                {
                    _QueInputBlk.Enqueue(fQueInputBk);
                    _QueInputDir.Enqueue(fQueInputDir);
                    _HERO_PLAYER._LastQueBlock = fQueInputBk;
                }

                // A blocked press queues an 'X' marker, which clears the queue when it is reached.
                if (fQueInputIX)
                {
                    _QueInputBlk.Enqueue(null);
                    _QueInputDir.Enqueue('X');
                }

                //Get the next target block.
                if (!fSkipGettingNextDir)
                {
                    // Each idle frame takes one queued entry, so the hero makes at most one hop
                    // per arrival.
                    if (_QueInputDir.Count > 0)
                    {
                        char fQueDir = _QueInputDir.Dequeue();
                        GridBlock fQueBlock = _QueInputBlk.Dequeue();

                        // 'X' drops the remaining queue and resets the chain to the target block,
                        // so the hero stays put.
                        if (fQueDir == 'X') 
                        {
                            _QueInputDir.Clear();
                            _QueInputBlk.Clear();
                            _HERO_PLAYER._LastQueBlock = _HERO_PLAYER._TargetBlock;
                        }
                        else
                        {
                            // Facing yaw by direction: 'U' 270, 'D' 90, 'L' 0, 'R' 180.
                            if (fQueDir == 'U') _HERO_PLAYER._HeroModel.rotY = 270;
                            else if (fQueDir == 'D') _HERO_PLAYER._HeroModel.rotY = 90;
                            else if (fQueDir == 'L') _HERO_PLAYER._HeroModel.rotY = 0;
                            else if (fQueDir == 'R') _HERO_PLAYER._HeroModel.rotY = 180;

                            // The camera aims 144 above and 112 behind the destination block. For
                            // example, a block at (0, 0, 100) gives the target (0, 144, -12).
                            Vector3 fCameraNextPos = fQueBlock.WorldPosition;
                            fCameraNextPos.Y += 144;
                            fCameraNextPos.Z -= 112;
                            _CameraFollower.IsFollowing = true;
                            _CameraFollower.TargetPos = fCameraNextPos;

                            // Starts the hop. The MOVING branch above then carries it over the
                            // following frames.
                            _HERO_PLAYER._TargetBlock = fQueBlock;
                            _HERO_PLAYER._CurrentDir = fQueDir;
                            _HERO_PLAYER._HeroState = HeroState.MOVING;
                            _HERO_PLAYER._HeroModel.Animation.SetAction("JUMP");
                            S.GR._SND_JUMP.Play();
                            return;
                        }
                    }
                    else
                    {
                        // An empty queue clears the chain tail, so the next press chains from the
                        // target block again.
                        _HERO_PLAYER._LastQueBlock = null;
                    }
                    return;
                }                
            }
        }
        /// <summary>
        /// Lowers the active banner's alpha by 1 each frame. At 0 it hides the banner and clears
        /// _IsHasIterMission, so a fade from 255 takes 255 frames. It returns false on every path.
        /// </summary>
        private bool DoIntermission()
        {
            if (!_IsHasIterMission) return false;

            if (_IterMissionType == 0)
            {
                Color fColor = S.GR._Get5FrogletsStartSprite.color;
                if (fColor.A > 0)
                {
                    fColor.A -= 1;
                    S.GR._Get5FrogletsStartSprite.color = fColor;                    
                }
                else
                {
                    _IsHasIterMission = false;
                    _IsIterMissionDone = true;
                    S.GR._Get5FrogletsStartSprite.visible = S.GR._Get5FrogletsStartSprite.enable = false;
                }  
                return false;
            }
            else if (_IterMissionType == 1)
            {
                Color fColor = S.GR._Get5FrogletsCompletedSprite.color;
                if (fColor.A > 0)
                {
                    fColor.A -= 1;
                    S.GR._Get5FrogletsCompletedSprite.color = fColor;

                }
                else
                {
                    _IsHasIterMission = false;
                    _IsIterMissionDone = true;
                    S.GR._Get5FrogletsCompletedSprite.visible = S.GR._Get5FrogletsCompletedSprite.enable = false;
                }
                return false;
            }
 
            return false;
        }
        /// <summary>
        /// Resets the chosen banner to full alpha, shows it and makes it the active fade. Types
        /// other than 0 and 1 change nothing.
        /// </summary>
        private void ActivateItermission(int pType)
        {
            if (pType == 0)
            {
                Color fColor = S.GR._Get5FrogletsStartSprite.color;
                fColor.A = 255;
                S.GR._Get5FrogletsStartSprite.color = fColor;

                _IsHasIterMission = true;
                _IsIterMissionDone = false;                                
                S.GR._Get5FrogletsStartSprite.visible = S.GR._Get5FrogletsStartSprite.enable = true;
                _IterMissionType = pType;
            }
            else if (pType == 1)
            {
                Color fColor = S.GR._Get5FrogletsCompletedSprite.color;
                fColor.A = 255;
                S.GR._Get5FrogletsCompletedSprite.color = fColor;

                _IsHasIterMission = true;
                _IsIterMissionDone = false;                
                S.GR._Get5FrogletsCompletedSprite.visible = S.GR._Get5FrogletsCompletedSprite.enable = true;
                _IterMissionType = pType;
            }
        }
        /// <summary>
        /// Runs the collection fly-in, pulses the abort button on the end screens, and handles
        /// hovering and clicking on it. It returns 1 only when a click on the abort button is
        /// completed.
        /// </summary>
        private int UpdateGUI()
        {
            if (!_hNewlyCollectedDone)
            {
                // The sprite moves 6 px per frame along the unit direction while its alpha rises.
                // The distance is measured from the new point, so a destination 60 px away is
                // reached in about 10 frames.
                Vector2 fNextPos = _hNewlyCollectedSprite.Position() + (_hNewlyCollectedDestDir * 6);
                float fNewPosDist = System.Math.Abs(Vector2.Distance(fNextPos, _hNewlyCollectedDestPos));
                Color fColor = _hNewlyCollectedSprite.color;
                if (fColor.A != 255)
                {
                    fColor.A += 4;
                    _hNewlyCollectedSprite.color = fColor;
                }
                _hNewlyCollectedSprite.Position(fNextPos);
                // Within 6 px, which is one step, the sprite snaps to its slot at scale 1 and full
                // alpha, and the fly-in ends.
                if (fNewPosDist < 6)
                {
                    fColor.A = 255;
                    _hNewlyCollectedSprite.ScaleX = 1;
                    _hNewlyCollectedSprite.ScaleY = 1;
                    _hNewlyCollectedSprite.Position(_hNewlyCollectedDestPos);
                    _hNewlyCollectedSprite.color = fColor;
                    _hNewlyCollectedSprite = null;
                    _hNewlyCollectedDone = true;
                }
            }

            // The pulse grows scale X from 1 to 2 by 0.01 per frame over 100 frames, moving 1 px
            // left per frame, and then reverses.
            if (_HERO_PLAYER._HeroState == HeroState.DEAD || _HERO_PLAYER._HeroState == HeroState.DEMOEND)
            {
                if (_AbortGrowSw == 0)
                {                    
                    _AbortButtonSprite.ScaleX += 0.01f;
                    _AbortButtonSprite.posX -= 1;
                    if (_AbortButtonSprite.ScaleX >= 2f) _AbortGrowSw = 1;
                }
                else
                { 
                    _AbortButtonSprite.ScaleX -= 0.01f;
                    _AbortButtonSprite.posX += 1;
                    if (_AbortButtonSprite.ScaleX <= 1f) _AbortGrowSw = 0;
                }
            }

            // Hover counts only while the device has focus. The button turns green on hover,
            // yellow on press, and back to white when the pointer leaves.
            if (_AbortButtonSprite.BoundingRect.SpritesRect.IsPointInside(S.DM._Mouse.MouseX, S.DM._Mouse.MouseY) && S.DM._Device.IsHasFocus)
            {
                if (!_AbortButtonSpriteMouseHover)
                {
                    _AbortButtonSprite.color = Color.LightGreen;
                    _AbortButtonSpriteMouseHover = true;
                }

                if (S.DM._Mouse.IsLeftButtonPressed && !_LastLeftClickedAbort)
                {
                    _AbortButtonSprite.color = Color.Yellow;
                    _LastLeftClickedAbort = true;
                }

                // Releasing after a press that started on the button returns 1, which Update turns
                // into 2.
                if (_LastLeftClickedAbort && S.DM._Mouse.IsLeftButtonReleased)
                {
                    return 1;
                }
            }
            else
            {
                if (_AbortButtonSpriteMouseHover)
                {
                    _AbortButtonSprite.color = Color.White;
                    _AbortButtonSpriteMouseHover = false;
                    _LastLeftClickedAbort = false;
                }
            }

            return 0;
        }
        private int UpdateGameOverGUI()
        {
            return 0;
        }

        /// <summary>
        /// Hides the picked-up model, counts it, and lights the slot whose number equals the new
        /// count, from 1 to 5. It then flies that slot in from the model's screen point.
        /// </summary>
        public void AccumCollected(HeroEntity pHero, ModelEntity pFroglet)
        {            
            ModelEntity fFroglet = pFroglet;
            fFroglet.visible = fFroglet.enable = false;

            pHero._Collected++;

            SSpriteEntity fCollectedSprite = null;

            if (pHero._Collected == 1)
            {
                fCollectedSprite = S.GM._MyGame._PlayCampaignRoutine._Collect1Sprite;                                
            }
            else if (pHero._Collected == 2)
            {
                fCollectedSprite = S.GM._MyGame._PlayCampaignRoutine._Collect2Sprite;
            }
            else if (pHero._Collected == 3)
            {
                fCollectedSprite = S.GM._MyGame._PlayCampaignRoutine._Collect3Sprite;                
            }
            else if (pHero._Collected == 4)
            {
                fCollectedSprite = S.GM._MyGame._PlayCampaignRoutine._Collect4Sprite;                
            }
            else if (pHero._Collected == 5)
            {
                fCollectedSprite = S.GM._MyGame._PlayCampaignRoutine._Collect5Sprite;                
            }

            fCollectedSprite.visible = fCollectedSprite.enable = true;
            // The slot takes the tint of the model's first material diffuse colour.
            fCollectedSprite.color = new Color(pFroglet.GetMeshGroup(0).GetMaterial(0).diffuseColor);

            // A fly-in still running is finished at once, snapping its sprite to its slot, because
            // the shared fly-in fields are about to be reused.
            if (!S.GM._MyGame._PlayCampaignRoutine._hNewlyCollectedDone)
            {
                S.GM._MyGame._PlayCampaignRoutine._hNewlyCollectedSprite.posX = S.GM._MyGame._PlayCampaignRoutine._hNewlyCollectedDestPos.X;
                S.GM._MyGame._PlayCampaignRoutine._hNewlyCollectedSprite.posY = S.GM._MyGame._PlayCampaignRoutine._hNewlyCollectedDestPos.Y;
                S.GM._MyGame._PlayCampaignRoutine._hNewlyCollectedSprite.ScaleX = 1;
                S.GM._MyGame._PlayCampaignRoutine._hNewlyCollectedSprite.ScaleY = 1;
                Color fColor = S.GM._MyGame._PlayCampaignRoutine._hNewlyCollectedSprite.color;
                fColor.A = 255;
                S.GM._MyGame._PlayCampaignRoutine._hNewlyCollectedSprite.color = fColor;
            }
            
            // The new slot starts at double scale and alpha 20, and UpdateGUI brings it to scale 1
            // and full alpha on arrival.
            fCollectedSprite.ScaleX = 2;
            fCollectedSprite.ScaleY = 2;
            Color fCollectedSpriteColor = fCollectedSprite.color;
            fCollectedSpriteColor.A = 20;
            fCollectedSprite.color = fCollectedSpriteColor;
            
            // Projects the model's 3D position to screen space and shifts it by (-70, -80) to get
            // the fly-in start point.
            Vector2 fFrogletScreenPos = Graphics.Position3DToScreenPoint(pFroglet.Position(), S.DM._CameraBase.WorldViewProjMatrix.ViewProj, S.DM._CameraBase.screenWidth, S.DM._CameraBase.screenHeight);
            fFrogletScreenPos.X -= 70;
            fFrogletScreenPos.Y -= 80;

            // Stores the slot's home point as the destination and the unit vector toward it as the
            // direction, then moves the slot to the start point.
            S.GM._MyGame._PlayCampaignRoutine._hNewlyCollectedDone = false;
            S.GM._MyGame._PlayCampaignRoutine._hNewlyCollectedColor = fCollectedSprite.color;
            S.GM._MyGame._PlayCampaignRoutine._hNewlyCollectedOrigPos = fFrogletScreenPos;
            S.GM._MyGame._PlayCampaignRoutine._hNewlyCollectedDestPos = fCollectedSprite.Position();
            S.GM._MyGame._PlayCampaignRoutine._hNewlyCollectedDestDir = fCollectedSprite.Position() - fFrogletScreenPos;
            S.GM._MyGame._PlayCampaignRoutine._hNewlyCollectedDestDir.Normalize();
            S.GM._MyGame._PlayCampaignRoutine._hNewlyCollectedSprite = fCollectedSprite;            
            S.GM._MyGame._PlayCampaignRoutine._hNewlyCollectedSprite.Position(fFrogletScreenPos);            

            // On the fifth pickup the level runs its "OPEN_ENDDOOR" action and the completed
            // banner starts fading.
            if (pHero._Collected == 5)
            {
                S.GR._SND_DoneCollect.Play();
                _GameLevel.SpecialAction("OPEN_ENDDOOR");
                ActivateItermission(1);
            } 
            
            // The pickup sound plays on every call, including the fifth, together with the
            // completion sound.
            S.GR._SND_PROGLET.Play();
        }
    }
}
