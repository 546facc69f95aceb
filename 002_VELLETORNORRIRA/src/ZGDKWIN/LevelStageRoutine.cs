/*
 * Runs one level-selection stage. LoadContent loads shared textures and a sphere mesh once.
 * Activation(true) builds a 3D scene (a tinted rotating background, an earth billboard, a
 * semi-transparent textured sphere and a message quad) plus two 2D buttons, and Activation(false)
 * tears those per-level parts down. LoadContent must run before Activation(true), which uses the
 * loaded textures and mesh, and Activation(true) must run before Update, which reads the sphere
 * entity and button sprites. Update polls mouse and keyboard each frame and returns 0 to stay, 1
 * to start or 2 to cancel, using the shared S.DM, S.GR and S.GH objects.
 */
using System;
using FENREVIA.Components;
using FENREVIA.Content.Mesh;
using FENREVIA.Content.Texture;
using FENREVIA.D3D.Billboard;
using FENREVIA.D3D.Model;
using FENREVIA.D2D.Screen.Sprite;
using FENREVIA.D3D.Quad;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ZGDKWIN
{
    public class LevelStageRoutine
    {  
        #region Variables
        /// <summary>
        /// Starts true so an instance counts as destroyed until the constructor clears it.
        /// </summary>
        private bool _IsDestroyed = true;
        private bool _IsLoaded = false;
        private bool _IsInit = false;
       
        /// <summary>
        /// Background, earth and sphere-mesh content is loaded once in LoadContent and survives
        /// Activation(false), so later activations reuse it.
        /// </summary>
        private TextureContent _BackGroudDiffuse;
        private BillboardEntity _BackGroundEntity;
        private TextureContent _EarthDiffuse;
        private BillboardEntity _EarthEntity;
        /// <summary>
        /// Per-level content: this texture and the message box texture are reloaded on every
        /// Activation(true), using LevelNo.
        /// </summary>
        private TextureContent _CelestialSphereDiffuse;
        private MeshContent _CelestialSphereMesh;
        private ModelEntity _CelestialSphereEntity;
        private TextureContent _StarShineTexture;
        private BillboardEntity _StarShineEntity;
        private TextureContent _ConstalMessageBoxDiff;
        private QuadEntity _ConstalMessageEntity;
        
        #region StartButton

        private TextureContent _START_ButtonTexture;
        private SSpriteEntity _START_ButtonSprite;
        /// <summary>
        /// Set when a left press is seen while the cursor is over the button; a click only counts
        /// if a release follows while still hovering.
        /// </summary>
        private bool _START_LastLeftClicked = false;
        /// <summary>
        /// Tracks the hover state so the hover frame is set once on entering and index 0 is
        /// restored once on leaving, rather than every frame.
        /// </summary>
        private bool _START_ButtonSpriteMouseHover = false;

        #endregion

        #region CancelButton

        private TextureContent _CANCEL_ButtonTexture;
        private SSpriteEntity _CANCEL_ButtonSprite;
        private bool _CANCEL_LastLeftClicked = false;
        private bool _CANCEL_ButtonSpriteMouseHover = false;

        #endregion

        /// <summary>
        /// Selects the per-level textures: LevelNo 3 loads "Content/Meshes/Sphere/CMAP3" and
        /// "Content/Meshes/Sphere/CMAP3Mb" on the next Activation(true).
        /// </summary>
        public int LevelNo = 1;

        #endregion

        #region Functions

        public LevelStageRoutine()
        {
           
            _IsDestroyed = false;
        }

        /// <summary>
        /// Clean up resources
        /// </summary>
        public void CleanUp()
        {
            // A second call returns early, so the flag flips only once; no resources are released
            // here.
            if (_IsDestroyed) return;
            _IsDestroyed = true;
        }

        public bool IsDestroyed
        {
            get { return _IsDestroyed; }
        }
        /// <summary>
        /// Load content, called ones sometimes when application is starting
        /// </summary>
        public void LoadContent(int pLoadPercent)
        {
            // Repeat calls are no-ops and do not refresh the progress label either.
            if (_IsLoaded) return;
            _BackGroudDiffuse = S.DM._TextureMngr.Load("Content/Meshes/Sphere/BackStageDiff",false);
            _EarthDiffuse = S.DM._TextureMngr.Load("Content/Meshes/Sphere/EarthDiff", false);
            _CelestialSphereMesh = S.DM._MeshMngr.Load(MeshFileFormat.XNA_MODEL, "Content/Content/Meshes/Sphere/Sphere.xnb", FENREVIA.D3D.Core.VertexType.POSITION_COLOR_NORMAL_TEXTURE0);
            
            var wStartButtonTextureAtlas = S.DM._TextureMngr.LoadTextureAtlasHandle("Content/Meshes/Sphere/StartButton");
            // Cuts the button texture out of the atlas; Update later switches between indices 0, 1
            // and 2 of the result for the idle, hover and pressed looks.
            _START_ButtonTexture = S.DM._TextureMngr.Load(wStartButtonTextureAtlas, 0, 0, 116, 136, 34, 116, true);
            // The atlas handle is released once the texture has been taken from it; only
            // _START_ButtonTexture is kept.
            wStartButtonTextureAtlas.Destroy();
            wStartButtonTextureAtlas = null; 

            var wCancelButtonTextureAtlas = S.DM._TextureMngr.LoadTextureAtlasHandle("Content/Meshes/Sphere/AbortButton");
            _CANCEL_ButtonTexture = S.DM._TextureMngr.Load(wCancelButtonTextureAtlas, 0, 0, 116, 136, 34, 116, true);
            wCancelButtonTextureAtlas.Destroy();
            wCancelButtonTextureAtlas = null; 

           
            // Shows progress on the shared loading label and stamps the time in milliseconds since
            // system start.
            S.GR._LoadPercentTextLabel.textContent = "LOADING " + pLoadPercent + "%";
            S.GR._LastLoadTime = Environment.TickCount;
            _IsLoaded = true;
        }
        /// <summary>
        /// Is content loaded already ?
        /// </summary>
        /// <returns>Has been already content loaded flag</returns>
        public bool IsLoaded()
        {
            return _IsLoaded;
        }

        /// <summary>
        /// Initialization, called sometimes when application is starting
        /// </summary>
        public void Initialize(int pLoadPercent)
        {
            // Only sets the progress label, the load time and the flag; repeated calls return
            // early.
            if (_IsInit) return;
            S.GR._LoadPercentTextLabel.textContent = "LOADING " + pLoadPercent + "%";
            S.GR._LastLoadTime = Environment.TickCount;
            _IsInit = true;
        }
        /// <summary>
        /// Has been already inizalitation performed ?
        /// </summary>
        /// <returns>Has been already inizalitation performed flag</returns>
        public bool IsInit()
        {
            return _IsInit;
        }

        public void UnLoadContent()
        {
            // Entities are destroyed before the texture and mesh they were built from. The button
            // textures, background texture and level textures are not touched here.
            if(_EarthEntity != null)
            {
                _EarthEntity.Destroy();
                _EarthEntity = null;
            }
            
            if(_CelestialSphereEntity != null)
            {
                _CelestialSphereEntity.Destroy();
                _CelestialSphereEntity = null;
            }

            if(_EarthDiffuse != null)
            {
                _EarthDiffuse.Destroy();
                _EarthDiffuse = null;
            }
            if (_CelestialSphereMesh != null)
            {
                _CelestialSphereMesh.Destroy();
                _CelestialSphereMesh = null;
            }
                       
        }

        public void Activation(bool pIsActivate)
        {
            // Old level textures are destroyed before loading the new ones, so switching LevelNo
            // and activating again replaces them instead of keeping both.
            if (pIsActivate)
            {
                if (_CelestialSphereDiffuse != null)
                {
                    _CelestialSphereDiffuse.Destroy();
                    _CelestialSphereDiffuse = null;
                }
                if (_ConstalMessageBoxDiff != null)
                {
                    _ConstalMessageBoxDiff.Destroy();
                    _ConstalMessageBoxDiff = null;
                }
                _CelestialSphereDiffuse = S.DM._TextureMngr.Load("Content/Meshes/Sphere/CMAP" + LevelNo);
                _ConstalMessageBoxDiff = S.DM._TextureMngr.Load("Content/Meshes/Sphere/CMAP" + LevelNo + "Mb");

                // The camera is placed at z 180 on the line x 100. The background at z -50 is
                // farthest from it, then the sphere at z 0 and the earth at z 10.
                S.DM._CameraFree.Reset();
                S.DM._CameraFree.SetDesiredPosition(new Vector3(100f, 0f, 180f));
                _BackGroundEntity = S.DM._BillboardMngr.Create(new Vector3(100f,0f,-50f),150f,150f,_BackGroudDiffuse,"");
                // Tints the background texture dark blue through its diffuse colour.
                _BackGroundEntity.Material.diffuseColor = Color.DarkBlue.ToVector3();                     
                // The earth below gets the same 0.008 rotation argument and differs only in the
                // last flag.
                _BackGroundEntity.ComponentMngr.AddComponent(new RotationComponent(0f,0f,0.008f,true));

                _EarthEntity = S.DM._BillboardMngr.Create(new Vector3(100f, 0f, 10f), 4f, 4f, _EarthDiffuse, "");
                _EarthEntity.ComponentMngr.AddComponent(new RotationComponent(0f, 0f, 0.008f, false));
                
                _ConstalMessageEntity = S.DM._QuadMngr.Create(new Vector3(100f, 58f, 0.00f), 16f, 64f, _ConstalMessageBoxDiff);
                _ConstalMessageEntity.rotY = 180.00f;
                
                _CelestialSphereEntity = S.DM._ModelMngr.Create(_CelestialSphereMesh, "", new Vector3(100f, 0f, 0f));
                _CelestialSphereEntity.Scale(0.18f, 0.18f, 0.18f);               
                _CelestialSphereEntity.rotY = 245.00f;
                // The per-level texture goes on the first material of the first mesh group, which
                // is drawn transparent at 0.8 opacity so the scene behind the sphere shows
                // through.
                _CelestialSphereEntity.GetMeshGroup(0).GetMaterial(0).textureContent0 = _CelestialSphereDiffuse;
                _CelestialSphereEntity.GetMeshGroup(0).GetMaterial(0).renderState = FENREVIA.D3D.Core.RenderState.TRANSPARENT;
                _CelestialSphereEntity.GetMeshGroup(0).GetMaterial(0).Opacity = 0.80f;


                // Screen-space sprites at x 50 and x 725, y 600, drawn at depth 9 and doubled in
                // size. Hover and click flags are cleared so no state from a previous activation
                // carries over.
                _START_ButtonSprite = S.DM._SpriteMngr.Create("", 050, 600, _START_ButtonTexture);
                _START_ButtonSprite.depthPosition = 9f;
                _START_ButtonSprite.ScaleX = _START_ButtonSprite.ScaleY = 2.00f;
                _START_ButtonSprite.SetTextureContentIndex = 0;
                _START_ButtonSpriteMouseHover = false;
                _START_LastLeftClicked = false;

                _CANCEL_ButtonSprite = S.DM._SpriteMngr.Create("", 725, 600, _CANCEL_ButtonTexture);
                _CANCEL_ButtonSprite.depthPosition = 9f;
                _CANCEL_ButtonSprite.ScaleX = _CANCEL_ButtonSprite.ScaleY = 2.00f;
                _CANCEL_ButtonSprite.SetTextureContentIndex = 0;
                _CANCEL_ButtonSpriteMouseHover = false;
                _CANCEL_LastLeftClicked = false;
            }

            else
            {
                // Every object created in the activation branch is destroyed and nulled here; each
                // null check makes repeated deactivation harmless.
                if (_CelestialSphereDiffuse != null)
                {
                    _CelestialSphereDiffuse.Destroy();
                    _CelestialSphereDiffuse = null;
                }
                if (_ConstalMessageBoxDiff != null)
                {
                    _ConstalMessageBoxDiff.Destroy();
                    _ConstalMessageBoxDiff = null;
                }


                if (_ConstalMessageEntity != null)
                {
                    _ConstalMessageEntity.Destroy();
                    _ConstalMessageEntity = null;
                }
                if (_BackGroundEntity != null)
                {
                    _BackGroundEntity.Destroy();
                    _BackGroundEntity = null;
                }
                if (_EarthEntity != null)
                {
                    _EarthEntity.Destroy();
                    _EarthEntity = null;
                }
                if (_CelestialSphereEntity != null)
                {
                    _CelestialSphereEntity.Destroy();
                    _CelestialSphereEntity = null;
                }
                if (_StarShineEntity != null)
                {
                    _StarShineEntity.Destroy();
                    _StarShineEntity = null;
                }
                if (_START_ButtonSprite != null)
                {
                    _START_ButtonSprite.Destroy();
                    _START_ButtonSprite = null;
                }
                if (_CANCEL_ButtonSprite != null)
                {
                    _CANCEL_ButtonSprite.Destroy();
                    _CANCEL_ButtonSprite = null;
                }
                
              
            }                
        }

        /// <summary>
        /// Returns 0 to keep running, 1 for Enter or a completed Start click, and 2 for a completed
        /// Cancel click. Checks run in order, so Enter or Start in the same frame wins over Cancel.
        /// </summary>
        public int Update()
        {
            var pMouseState = Mouse.GetState();
            if (pMouseState.RightButton == ButtonState.Pressed)
            {
                // Right-drag spins the sphere by half the horizontal cursor movement: X 420
                // against a last X of 400 gives rotY += 10, and X 380 gives rotY -= 10. Equal
                // positions change nothing. S.GH._LastMousePosX is only read here.
                if (pMouseState.Position.X > S.GH._LastMousePosX)
                {
                    int diffMove = pMouseState.Position.X - S.GH._LastMousePosX;
                    _CelestialSphereEntity.rotY +=  diffMove * 0.5f;
                }
                else if (pMouseState.Position.X < S.GH._LastMousePosX)
                {
                    int diffMove = S.GH._LastMousePosX - pMouseState.Position.X;
                    _CelestialSphereEntity.rotY -= diffMove * 0.5f;
                }
            }
            if (S.DM._Keyboard.IsKeyPressed(Keys.Enter))
                return 1;
            #region StartButton

            // The hit test uses the shared cursor sprite position. Without window focus the cursor
            // counts as outside, which resets the hover and pressed state.
            if (_START_ButtonSprite.BoundingRect.SpritesRect.IsPointInside(S.GR._CursorSprite.posX, S.GR._CursorSprite.posY) && S.DM._Device.IsHasFocus)
            {
                if (!_START_ButtonSpriteMouseHover)
                {
                    _START_ButtonSpriteMouseHover = true;
                    _START_ButtonSprite.SetTextureContentIndex = 1;
                }

                if (S.DM._Mouse.IsLeftButtonPressed && !_START_LastLeftClicked)
                {
                    _START_ButtonSprite.SetTextureContentIndex = 2;
                    _START_LastLeftClicked = true;
                }

                // The click completes on release only after a press was recorded while hovering,
                // so pressing elsewhere and releasing over the button does nothing.
                if (_START_LastLeftClicked && S.DM._Mouse.IsLeftButtonReleased)
                {
                    return 1;
                }
            }
            else
            {
                // Leaving the button drops a pending press, so dragging off before release cancels
                // the click.
                if (_START_ButtonSpriteMouseHover)
                {
                    _START_ButtonSprite.SetTextureContentIndex = 0;
                    _START_ButtonSpriteMouseHover = false;
                    _START_LastLeftClicked = false;
                }
            }

            #endregion

            #region CancelButton

            // Same press-and-release logic as the Start button, returning 2.
            if (_CANCEL_ButtonSprite.BoundingRect.SpritesRect.IsPointInside(S.GR._CursorSprite.posX, S.GR._CursorSprite.posY) && S.DM._Device.IsHasFocus)
            {
                if (!_CANCEL_ButtonSpriteMouseHover)
                {
                    _CANCEL_ButtonSpriteMouseHover = true;
                    _CANCEL_ButtonSprite.SetTextureContentIndex = 1;
                }

                if (S.DM._Mouse.IsLeftButtonPressed && !_CANCEL_LastLeftClicked)
                {
                    _CANCEL_ButtonSprite.SetTextureContentIndex = 2;
                    _CANCEL_LastLeftClicked = true;
                }

                if (_CANCEL_LastLeftClicked && S.DM._Mouse.IsLeftButtonReleased)
                {
                    return 2;
                }
            }
            else
            {
                if (_CANCEL_ButtonSpriteMouseHover)
                {
                    _CANCEL_ButtonSprite.SetTextureContentIndex = 0;
                    _CANCEL_ButtonSpriteMouseHover = false;
                    _CANCEL_LastLeftClicked = false;
                }
            }

            #endregion

            // No action taken this frame.
            return 0;
        }
        #endregion
    }
}
