using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using FENREVIA.Content;
using FENREVIA.Content.Font;
using FENREVIA.Content.Mesh;
using FENREVIA.Content.Texture;
using FENREVIA.D2D.Screen.Sprite;
using FENREVIA.D2D.Screen.TextLabel;
using FENREVIA.D3D.Core;

namespace S
{
    // Game resources: the loading screen, the cursor, the banners, and the textures, meshes and sounds the routines and levels read
    public static class GR
    {
        // Time given to each loading step to be drawn before the next one runs
        public const int LOADTIME_STEP_MS = 100;

        public static int _LastLoadTime = 0;
        public static TextLabelEntity _LoadPercentTextLabel = null;
        public static FontContent _ArialFont = null;
        private static SSpriteEntity _LoadingSprite = null;

        // Sprites
        public static SSpriteEntity _CursorSprite = null;
        public static SSpriteEntity _Get5FrogletsStartSprite = null;
        public static SSpriteEntity _Get5FrogletsCompletedSprite = null;

        // Gui textures
        public static TextureContent _BackGroundTexture = null;
        public static TextureContent _OK_ButtonTexture = null;
        public static TextureContent _LivesLabelTexture = null;
        public static TextureContent _LivesIconTexture = null;
        public static TextureContent _FrogletsContainerTexture = null;
        public static TextureContent _FrogletsIconTexture = null;
        public static TextureContent _AbortButtonTexture = null;
        public static TextureContent _GameOverMessageTexture = null;
        public static TextureContent _DemoEndMessageTexture = null;
        public static TextureContent _WorldA1Texture = null;
        public static TextureContent _WorldA2Texture = null;
        public static TextureContent _WorldA3Texture = null;

        // Level textures
        public static TextureContent _FrogWhtTexture = null;
        public static TextureContent _CrockTexture = null;
        public static TextureContent _BeeTexture = null;
        public static TextureContent _CaterPiTexture = null;
        public static TextureContent _CollectedSpotFxTexture = null;
        public static TextureContent _PlantDiffuse = null;
        public static TextureContent _WaterTexture = null;
        public static TextureContent _WaterNorm = null;
        public static TextureContent _GRASS_Norm = null;
        public static TextureContent _ROCK01_Norm = null;
        public static TextureContent _EG_A_Top_Norm = null;
        public static TextureContent _EG_B_Top_Norm = null;
        public static TextureContent _EG_C_Top_Norm = null;
        public static TextureContent _EG_D_Top_Norm = null;
        public static TextureContent _EG_A_Bot_Norm = null;
        public static TextureContent _EG_B_Bot_Norm = null;
        public static TextureContent _EG_C_Bot_Norm = null;
        public static TextureContent _EG_D_Bot_Norm = null;
        public static TextureContent _EG_F_Bot_Norm = null;

        // Meshes
        public static MeshContent _FrogMesh = null;
        public static MeshContent _CrockMesh = null;
        public static MeshContent _BedRocksMesh = null;
        public static MeshContent _WaterMesh = null;
        public static MeshContent _GateMesh = null;
        public static MeshContent _BeeBodyMesh = null;
        public static MeshContent _BeeWingsMesh = null;
        public static MeshContent _BoulderHangMesh = null;
        public static MeshContent _BoulderStemMesh = null;
        public static MeshContent _BoulderMesh = null;
        public static MeshContent _CubeMesh = null;
        public static MeshContent _SnakeMesh = null;

        // Sounds
        public static SoundEffect _SND_DEAD = null;
        public static SoundEffect _SND_DoneCollect = null;
        public static SoundEffect _SND_JUMP = null;
        public static SoundEffect _SND_PROGLET = null;
        public static SoundEffect _SND_Switch = null;
        public static SoundEffect _SND_WarpDown = null;
        public static SoundEffect _SND_WarpUp = null;
        public static SoundEffectInstance _SND_BG1_Instance = null;
        public static SoundEffectInstance _SND_BG2_Instance = null;
        public static SoundEffectInstance _SND_BG3_Instance = null;

        // The first picture and the "LOADING n%" label, drawn before the heavy loading starts
        public static void InitialLoading()
        {
            // A small picture (the screen picture at half size) above the label: a label is drawn under the sprites it overlaps
            _LoadingSprite = DM._SpriteMngr.Create("Loading", 256, 160, DM._TextureMngr.Load("Content/Gui/Loading/LoadingScreen", false));
            _LoadingSprite.ScaleX = _LoadingSprite.ScaleY = 0.5f;
            _LoadPercentTextLabel = DM._TextLabelMngr.Create("LOADING 0%", "Loading", 450, 600, null, _ArialFont, Color.White);
            _LoadPercentTextLabel.scale = 1f;
            _LastLoadTime = Environment.TickCount;
        }

        // True when the last loading step had its time to be drawn; before the first step, loads the resources above
        public static bool IsLoadTime()
        {
            if (Environment.TickCount - _LastLoadTime < LOADTIME_STEP_MS)
                return false;
            if (!GM._MyGame._MainMenuRoutine.IsLoaded())
                LoadContent();
            if ((_LoadingSprite != null) && GM._MyGame._PlayCampaignRoutine.IsInit())
            {
                // Last step done: the menu takes the screen
                _LoadingSprite.Destroy();
                _LoadingSprite = null;
            }
            return true;
        }

        private static void LoadContent()
        {
            _BackGroundTexture = DM._TextureMngr.Load("Content/Gui/MainMenu/MenuBackground", false);
            Texture2DAtlas lAtlasOK = DM._TextureMngr.LoadTextureAtlasHandle("Content/Gui/MainMenu/OKButton");
            _OK_ButtonTexture = DM._TextureMngr.Load(lAtlasOK, 0, 0, 512, 48, 48, 128, true, false);
            lAtlasOK.Destroy();
            _LivesLabelTexture = DM._TextureMngr.Load("Content/Gui/Hud/LivesLabel", false);
            _LivesIconTexture = DM._TextureMngr.Load("Content/Gui/Hud/LivesIcon", false);
            _FrogletsContainerTexture = DM._TextureMngr.Load("Content/Gui/Hud/FrogletsContainer", false);
            _FrogletsIconTexture = DM._TextureMngr.Load("Content/Gui/Hud/FrogletsIcon", false);
            _AbortButtonTexture = DM._TextureMngr.Load("Content/Gui/Hud/AbortButton", false);
            _GameOverMessageTexture = DM._TextureMngr.Load("Content/Gui/Hud/GameOver", false);
            _DemoEndMessageTexture = DM._TextureMngr.Load("Content/Gui/Hud/DemoEnd", false);
            _WorldA1Texture = DM._TextureMngr.Load("Content/Gui/Hud/WorldA1", false);
            _WorldA2Texture = DM._TextureMngr.Load("Content/Gui/Hud/WorldA2", false);
            _WorldA3Texture = DM._TextureMngr.Load("Content/Gui/Hud/WorldA3", false);

            _FrogWhtTexture = DM._TextureMngr.Load("Content/Textures/FrogWht", false);
            _CrockTexture = DM._TextureMngr.Load("Content/Textures/Crock", false);
            _BeeTexture = DM._TextureMngr.Load("Content/Textures/Bee", false);
            _CaterPiTexture = DM._TextureMngr.Load("Content/Textures/CaterPi", false);
            _CollectedSpotFxTexture = DM._TextureMngr.Load("Content/Textures/CollectedSpotFx", false);
            _PlantDiffuse = DM._TextureMngr.Load("Content/Textures/PlantDiffuse", false);
            _WaterTexture = DM._TextureMngr.Load("Content/Textures/Water", false);
            _WaterNorm = DM._TextureMngr.Load("Content/Textures/Normals/WaterNorm", false);
            _GRASS_Norm = DM._TextureMngr.Load("Content/Textures/Normals/GRASS_Norm", false);
            _ROCK01_Norm = DM._TextureMngr.Load("Content/Textures/Normals/ROCK01_Norm", false);
            _EG_A_Top_Norm = DM._TextureMngr.Load("Content/Textures/Normals/EG_A_Top_Norm", false);
            _EG_B_Top_Norm = DM._TextureMngr.Load("Content/Textures/Normals/EG_B_Top_Norm", false);
            _EG_C_Top_Norm = DM._TextureMngr.Load("Content/Textures/Normals/EG_C_Top_Norm", false);
            _EG_D_Top_Norm = DM._TextureMngr.Load("Content/Textures/Normals/EG_D_Top_Norm", false);
            _EG_A_Bot_Norm = DM._TextureMngr.Load("Content/Textures/Normals/EG_A_Bot_Norm", false);
            _EG_B_Bot_Norm = DM._TextureMngr.Load("Content/Textures/Normals/EG_B_Bot_Norm", false);
            _EG_C_Bot_Norm = DM._TextureMngr.Load("Content/Textures/Normals/EG_C_Bot_Norm", false);
            _EG_D_Bot_Norm = DM._TextureMngr.Load("Content/Textures/Normals/EG_D_Bot_Norm", false);
            _EG_F_Bot_Norm = DM._TextureMngr.Load("Content/Textures/Normals/EG_F_Bot_Norm", false);

            _FrogMesh = LoadMesh("Frog");
            _CrockMesh = LoadMesh("Crock");
            _BedRocksMesh = LoadMesh("BedRocks");
            _WaterMesh = LoadMesh("Water");
            _GateMesh = LoadMesh("Gate");
            _BeeBodyMesh = LoadMesh("BeeBody");
            _BeeWingsMesh = LoadMesh("BeeWings");
            _BoulderHangMesh = LoadMesh("BoulderHang");
            _BoulderStemMesh = LoadMesh("BoulderStem");
            _BoulderMesh = LoadMesh("Boulder");
            _CubeMesh = LoadMesh("Cube");
            _SnakeMesh = LoadMesh("Snake");

            _SND_DEAD = LoadSound("Dead");
            _SND_DoneCollect = LoadSound("DoneCollect");
            _SND_JUMP = LoadSound("Jump");
            _SND_PROGLET = LoadSound("Proglet");
            _SND_Switch = LoadSound("Switch");
            _SND_WarpDown = LoadSound("WarpDown");
            _SND_WarpUp = LoadSound("WarpUp");
            _SND_BG1_Instance = LoadSound("BG1").CreateInstance();
            _SND_BG2_Instance = LoadSound("BG2").CreateInstance();
            _SND_BG3_Instance = LoadSound("BG3").CreateInstance();
            _SND_BG1_Instance.IsLooped = _SND_BG2_Instance.IsLooped = _SND_BG3_Instance.IsLooped = true;

            _CursorSprite = DM._SpriteMngr.Create("Cursor", 0, 0, DM._TextureMngr.Load("Content/Gui/Cursor", false));
            _CursorSprite.depthPosition = 10f;
            _Get5FrogletsStartSprite = DM._SpriteMngr.Create("Get5Froglets", 192, 320, DM._TextureMngr.Load("Content/Gui/Hud/Get5FrogletsStart", false));
            _Get5FrogletsStartSprite.depthPosition = 4f;
            _Get5FrogletsStartSprite.visible = _Get5FrogletsStartSprite.enable = false;
            _Get5FrogletsCompletedSprite = DM._SpriteMngr.Create("Get5FrogletsDone", 192, 320, DM._TextureMngr.Load("Content/Gui/Hud/Get5FrogletsCompleted", false));
            _Get5FrogletsCompletedSprite.depthPosition = 4f;
            _Get5FrogletsCompletedSprite.visible = _Get5FrogletsCompletedSprite.enable = false;
        }

        private static MeshContent LoadMesh(string pName)
        {
            return DM._MeshMngr.Load(MeshFileFormat.Xnb, "Content/Content/Meshes/" + pName + ".xnb", VertexType.VertexPositionNormalTexture);
        }

        private static SoundEffect LoadSound(string pName)
        {
            using (System.IO.Stream lStream = TitleContainer.OpenStream("Content/Content/Sounds/" + pName + ".wav"))
                return SoundEffect.FromStream(lStream);
        }
    }
}
