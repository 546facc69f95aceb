/*
 * Runs the game as a per-frame state machine over GameState. OnInitialize passes the device to the
 * S.DM and S.GM singletons, and OnBeginRun loads the Arial font and creates four yellow text
 * labels. OnUpdate then moves through the states. Loading is spread over many frames: each pass
 * loads or initializes at most one routine or resource set. Each of those steps writes the shared
 * percentage label and S.GR._LastLoadTime, and S.GR.IsLoadTime decides whether the next step may
 * run. The menu, level selection and campaign routines return integer codes from Update, and those
 * codes choose the next state.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.Helper;
using FENREVIA.Device;
using System.IO;
using FENREVIA.IO;
using FENREVIA.D3D.Camera;
using FENREVIA.Content;
using FENREVIA.Content.Font;
using FENREVIA.Content.Texture;
using FENREVIA.Content.Effect;
using FENREVIA.Content.Mesh;
using FENREVIA.D2D.Screen;
using FENREVIA.D2D.Screen.Layer;
using FENREVIA.D2D.Screen.Sprite;
using FENREVIA.D2D.Screen.TextLabel;
using FENREVIA.D3D;
using FENREVIA.D3D.Environment;
using FENREVIA.D3D.Entity;
using FENREVIA.D3D.Model;
using FENREVIA.D3D.Billboard;
using FENREVIA.D3D.Quad;
using FENREVIA.D3D.Dummy;
using FENREVIA.D3D.Line;
#endregion

namespace ZGDKWIN
{
    /// <summary>
    /// Selects the branch taken by OnUpdate's switch. OnBeginRun resets it to Initialization, and
    /// the code shown here moves it on to Loading, MainMenu and PlayingCampaign. Because _GameState
    /// is public, the value can also be set from outside MyGame.
    /// </summary>
    public enum GameState
    {
        Initialization,
        Loading,
        MainMenu,
        LevelSelection,
        PlayingCampaign,
        CreateGame,
        HostGame,
        JoinAGame,
        JoinedLobby,
        PlayingTheGameAsServer,
        PlayingTheGameAsClient,
        OptionMenu
    }
    /// <summary>
    /// Owns the routines and the resource set created in its constructor, and switches between them
    /// each frame according to _GameState.
    /// </summary>
    public class MyGame : GameFlow
    {
        private GameDevice _Device = null;

        public GameState _GameState = GameState.Initialization;
        /// <summary>
        /// Holds the last code returned by a routine's Update. Its meaning depends on the state: in
        /// MainMenu, 0 returns at once, 1 starts the campaign and 5 exits.
        /// </summary>
        private int _RoutineReturnVal = 0;
        public int _SelectedGameLevel = 1;
        public MainMenuRoutine _MainMenuRoutine = null;
        public LevelStageRoutine _LevelStageRoutine = null;
        public GamePlayResource _GamePlayResources = null;
        public PlayCampaignRoutine _PlayCampaignRoutine = null;

        /// <summary>
        /// These four labels are stacked 20 pixels apart down the left edge, at y = 10, 30, 50 and
        /// 70.
        /// </summary>
        private TextLabelEntity _TextFpsUps = null;
        private TextLabelEntity _TextDebug1 = null;
        private TextLabelEntity _TextDebug2 = null;
        private TextLabelEntity _TextDebug3 = null;
        /// <summary>
        /// Only constructs the objects. Their content is loaded and initialized later, one step per
        /// frame, in the Loading state.
        /// </summary>
        public MyGame()
        {
            _MainMenuRoutine = new MainMenuRoutine();
            _LevelStageRoutine = new LevelStageRoutine();
            _GamePlayResources = new GamePlayResource();
            _PlayCampaignRoutine = new PlayCampaignRoutine();
        }

        public void OnInitialize(GameDevice gameDevice)
        {
            // Stored here because OnBeginRun and OnUpdate reach the 2D screen managers and Exit
            // through _Device.
            _Device = gameDevice;
            S.DM.Initialize(this, _Device);
            S.GM.Initialize(this, _Device);
        }
        
        public void OnBeginRun()
        {
            _GameState = GameState.Initialization;
            // The font must exist before the labels below, which take it as their font argument.
            S.GR._ArialFont = S.DM._FontMngr.Load("Content/System/ArialTruTypeFont", ContentStorageType.Internal);
            S.GR._ArialFont.name = "Arial";
            _TextFpsUps = _Device.D2DMngr.ScreenMngr.TextLabelMngr.Create("", "F", 10, 10, null, S.GR._ArialFont, Color.Yellow);
            _TextFpsUps.scale = 1f;
            _TextDebug1 = _Device.D2DMngr.ScreenMngr.TextLabelMngr.Create("", "F", 10, 30, null, S.GR._ArialFont, Color.Yellow);
            _TextDebug1.scale = 1f;
            _TextDebug2 = _Device.D2DMngr.ScreenMngr.TextLabelMngr.Create("", "F", 10, 50, null, S.GR._ArialFont, Color.Yellow);
            _TextDebug2.scale = 1f;
            _TextDebug3 = _Device.D2DMngr.ScreenMngr.TextLabelMngr.Create("", "F", 10, 70, null, S.GR._ArialFont, Color.Yellow);
            _TextDebug3.scale = 1f;

            S.FX.NormalMapShadow_DefaultFxValuesInit();
            
        }

        public void OnUpdate(GameTime pGT, float pElapseTimeMs)
        {
            // ElapsedGameTime.Milliseconds is only the millisecond component of the TimeSpan, from
            // 0 to 999, not the total. For example, a 1.5 s frame gives 500.
            S.DM._GT_ElapseGameTimeMs = pGT.ElapsedGameTime.Milliseconds;
            S.DM._GT_ElapseTimeMs = pElapseTimeMs;
            
            // Mouse coordinates and input
            S.GH._LastMousePosX = S.GH._MousePosX;
            // The old position is saved before it is overwritten, so the Last and current pair
            // spans exactly one frame's movement.
            S.GH._MousePosX = (int)S.DM._Mouse.MouseX;
            S.GH._LastMousePosY = S.GH._MousePosY;
            S.GH._MousePosY = (int)S.DM._Mouse.MouseY;
            // The cursor sprite is moved only when the mouse reports movement and a cursor sprite
            // has been created.
            if ((S.DM._Mouse != null) && (S.DM._Mouse.IsMoving == true) && (S.GR._CursorSprite != null))
            {
                S.GR._CursorSprite.Position(S.GH._MousePosX, S.GH._MousePosY);
            }
            switch (_GameState)
            {
                case GameState.Initialization:
                    {
                        // This state lasts one frame: S.GR.InitialLoading runs once, and Loading
                        // takes over on the next update.
                        S.GR.InitialLoading();
                        _GameState = GameState.Loading;
                        break;
                    }
                #region 2 LOADING
                // Each pass performs at most one step and then breaks, so the work spans frames in
                // a fixed order. First menu content is loaded (20), then gameplay resources (40),
                // then the campaign (50). Initialization follows at 60, 80 and 100. Each number is
                // the percentage shown on the label. For example, after the gameplay resources
                // load, the label reads "LOADING 40%".
                case GameState.Loading:
                    {
                        // Need to pass to 2 stage to leave the time to the small picture to be drawed before going to the heavy loading stage
                        if (!(S.GR.IsLoadTime()))
                            return;
                        if (_MainMenuRoutine.IsLoaded() == false)
                        {
                            _MainMenuRoutine.LoadContent(20);
                            break;
                        }
                        if (_GamePlayResources.IsLoaded() == false)
                        {
                            _GamePlayResources.LoadContent(40);
                            break;
                        }
                        if (_PlayCampaignRoutine.IsLoaded() == false)
                        {
                            _PlayCampaignRoutine.LoadContent(50);
                            break;
                        }
                        // Initializing

                        if (_MainMenuRoutine.IsInit() == false)
                        {
                            _MainMenuRoutine.Initialize(60);
                            break;
                        }
                        if (_GamePlayResources.IsInit() == false)
                        {
                            _GamePlayResources.Initialize(80);
                            break;
                        }
                        if (_PlayCampaignRoutine.IsInit() == false)
                        {
                            _PlayCampaignRoutine.Initialize(100);
                            break;
                        }
                        // Extinguish text loading
                        if (S.GR._LoadPercentTextLabel != null)
                        {
                            // The label is destroyed and the reference cleared, so this block runs
                            // only once. GamePlayResource writes to this label without a null
                            // check, so its LoadContent and Initialize must already have set their
                            // flags before this point.
                            S.GR._LoadPercentTextLabel.Destroy();
                            S.GR._LoadPercentTextLabel = null;
                        }
                        // Go to the menu

                        _MainMenuRoutine.Activate();
                        // Activate is called before the state changes, so the first MainMenu
                        // update works on an active menu.
                        _GameState = GameState.MainMenu;
                        break;
                    }
                #endregion
                #region 3 MAIN MENU
                case GameState.MainMenu:
                    {
                        _RoutineReturnVal = _MainMenuRoutine.Update();
                        switch (_RoutineReturnVal)
                        {
                            // Any code other than 1 and 5 leaves the state unchanged. Code 0 also
                            // returns early, skipping the final break.
                            case 0:
                                return;
                            case 1:
                                // Start Campaign
                                _PlayCampaignRoutine.Activation(true, true);
                                _GameState = GameState.PlayingCampaign;
                                break;
                            case 5:
                                _Device.Exit();
                                break;
                        }
                        break;
                    }
                #endregion
                #region 4 SELECT LEVEL ROUTINE
                case GameState.LevelSelection:
                    {
                        _RoutineReturnVal = _LevelStageRoutine.Update();
                        // Code 1 leads to the campaign and code 2 to the main menu. In both cases
                        // the level stage is deactivated before the next routine is activated.
                        if (_RoutineReturnVal == 1)
                        {
                           _LevelStageRoutine.Activation(false);
                           _PlayCampaignRoutine.Activation(true, true);
                           _GameState = GameState.PlayingCampaign;
                        }
                        if (_RoutineReturnVal == 2)
                        {
                            _LevelStageRoutine.Activation(false);
                            _MainMenuRoutine.Activate();
                            _GameState = GameState.MainMenu;
                        }
                        break;
                    }
                #endregion
                #region 5 PLAYING CAMPAIGN
                case GameState.PlayingCampaign:
                    {
                        _RoutineReturnVal = _PlayCampaignRoutine.Update();
                        // A next level is handled by deactivating the campaign, resetting the
                        // hero, and reactivating with the second argument false. This differs from
                        // the (true, true) call used when the campaign starts from a menu.
                        if (_RoutineReturnVal == 1)
                        {
                            // Next level
                            _PlayCampaignRoutine.Activation(false, false);
                            _PlayCampaignRoutine._HERO_PLAYER.ResetNextLevel();
                            _PlayCampaignRoutine.Activation(true, false);
                        }
                        if (_RoutineReturnVal == 2)
                        {
                            // Back To Menu
                            _PlayCampaignRoutine.Activation(false, false);
                            _MainMenuRoutine.Activate();
                            _GameState = GameState.MainMenu;
                        }
                        break;
                    }
                #endregion

                case GameState.CreateGame:
                    {
                        break;
                    }
                case GameState.HostGame:
                    {
                        break;
                    }
                case GameState.JoinAGame:
                    {
                        break;
                    }
                case GameState.JoinedLobby:
                    {
                        break;
                    }
                case GameState.PlayingTheGameAsServer:
                    {
                        break;
                    }
                case GameState.PlayingTheGameAsClient:
                    {
                        break;
                    }
                case GameState.OptionMenu:
                    {
                        break;
                    }
            }
        }
        public void OnPostUpdate(GameTime gt, float elapseTimeMs)
        {
        }

        public void OnDraw3D(float elapseTimeMs)
        {
            // Called on every 3D draw pass, so the normal-map shadow update runs once per drawn
            // frame.
            S.FX.NormalMapShadow_Update();

        }

        public void OnPostDraw3D(float elapseTimeMs)
        {

        }

        public void OnDraw2D(float elapseTimeMs)
        {
        }

        public void OnPostDraw2D(float elapseTimeMs)
        {
        }

        public void OnEndRun()
        {
        }
    }

    /// <summary>
    /// Loads the normal-map and water effects once, applying their default parameter values. It
    /// tracks separate loaded, initialized and destroyed flags, which the Loading state polls
    /// through IsLoaded and IsInit.
    /// </summary>
    public class GamePlayResource
    {
        public EffectContent _NormalMapsEffect = null;
        public EffectContent _WaterEffect = null;
        public TextureContent _WaterDiffImage = null;
        public TextureContent _WaterNormImage = null;
        /// <summary>
        /// Starts true but the constructor sets it to false. CleanUp sets it back only once and
        /// releases nothing else.
        /// </summary>
        private bool _IsDestroyed = true;
        private bool _IsLoaded = false;
        private bool _IsInit = false;
        public GamePlayResource()
        {
            _IsDestroyed = false;
        }
        public void CleanUp()
        {
            if (_IsDestroyed == true)
                return;
            _IsDestroyed = true;
        }
        public bool IsDestroyed
        {
            get { return _IsDestroyed; }
        }
        //#################################################
        //      LOAD CONTENT
        //#################################################
        public void LoadContent(int pLoadPercent)
        {
            // The flag turns repeated calls into no-ops. Without it, each call would load the
            // effects again.
            if (_IsLoaded == true)
                return;
            _NormalMapsEffect = S.DM._EffectMngr.Load("Content/Content/System/NormalMaps.FxDX", true);
            // Defaults are applied to each effect straight after it loads, through the .effect
            // member of the loaded content.
            S.FX.NormalMapFX_DefaultValues(_NormalMapsEffect.effect);
            _WaterEffect = S.DM._EffectMngr.Load("Content/Content/System/WaterShader.FxDX", true);
            S.FX.WaterFx_DefaultValues(_WaterEffect.effect);
            // Requires S.GR._LoadPercentTextLabel to be non-null. The Loading state only clears
            // that label after this method has run.
            S.GR._LoadPercentTextLabel.textContent = "LOADING " + pLoadPercent + "%";
            // Records the current tick count in milliseconds as the time of this loading step.
            S.GR._LastLoadTime = Environment.TickCount;
            _IsLoaded = true;
        }
        public bool IsLoaded()
        {
            return (_IsLoaded);
        }
        //#################################################
        //      INITIALIZE
        //#################################################
        public void Initialize(
        int pLoadPercent
        )
        {
            // Initialize performs no setup of its own. It only reports progress on the shared
            // label, stamps the load time and sets the flag.
            if (_IsInit == true)
                return;
            S.GR._LoadPercentTextLabel.textContent = "LOADING " + pLoadPercent + "%";
            S.GR._LastLoadTime = Environment.TickCount;
            
            _IsInit = true;
        }
        public bool IsInit()
        {
            return (_IsInit);
        }
        //#################################################
        //      UNLOAD CONTENT
        //#################################################
        public void UnLoadContent()
        {
        }
    }
}
