/*
 * Builds and runs one playable level on top of BaseGameLevel. The constructor queues the map,
 * scenery, collectibles, hazards, gates and effects, labels path blocks with region numbers and
 * closes the gated blocks. Each hazard sits in __ObstacleModelList with a TAG0 equal to the region
 * number in which UpdateCollision tests it, so it only matters while _CurrentRegionID has that
 * value. UpdateOnNewBlock reacts to the block the hero has just entered and drives SpecialAction,
 * a string-keyed set of commands. UpdateEntities swings the hanging boulders, and CleanUp tears
 * the hazards down once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FENREVIA;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Entity;
using FENREVIA.D3D.Model;
using FENREVIA.D3D.Quad;
using FENREVIA.D3D.Particles;
using FENREVIA.Content;
using FENREVIA.Content.Font;
using FENREVIA.Content.Mesh;
using FENREVIA.Content.Texture;
using FENREVIA.Components;

namespace ZGDKWIN
{
    /// <summary>
    /// Ties gameplay to fixed indices in _GridMap._PathBlockList. Hazards are placed on those
    /// blocks, regions are assigned from them, gates close them and triggers fire on them, so
    /// renumbering the grid means revisiting every literal index here. The TAG0 on each obstacle is
    /// the region number in which it can hurt the hero: 1, 2, 3, 5, 6, 8, 9, 10, 11, 12 and 14 have
    /// checks. Regions 4, 7 and 13 are the gated corridors, and 10 also takes the rolling boulders
    /// and the bees tagged 10.
    /// </summary>
    public class Level3 : BaseGameLevel
    {
        /// <summary>
        /// Built hidden in LoadContent. SHOW_CROCK makes it visible and moves it next to the hero's
        /// target block, and HIDE_CROCK hides it again.
        /// </summary>
        private ModelEntity _CrockModel;
        /// <summary>
        /// Left gate pair. A starts 10 below block 482 and B starts 48 below block 475, shifted 10
        /// on Z. Opening the doors lowers A by 38 and raises B by 48, which swaps which of the two
        /// stands in the way.
        /// </summary>
        private ModelEntity _GateLeftA;
        private ModelEntity _GateLeftB;
        /// <summary>
        /// Right gate pair, the mirror of the left pair, on blocks 456 and 463, moved by the same
        /// 38 and 48 amounts.
        /// </summary>
        private ModelEntity _GateRightA;
        private ModelEntity _GateRightB;
        /// <summary>
        /// Stands on block 7 over the end-door blocks 6, 7 and 8, and drops 48 when OPEN_ENDDOOR
        /// runs.
        /// </summary>
        private ModelEntity _GateLast;
        /// <summary>
        /// Cube on block 326, the switch block handled in region 11. Its visibility is always the
        /// opposite of _BouldersDoorOpen: shown while the doors are closed, hidden while they are
        /// open.
        /// </summary>
        private ModelEntity _KeyModel;
        /// <summary>
        /// Five collectibles placed on blocks 543, 485, 453, 149 and 127 in that order.
        /// UpdateOnNewBlock only collects a frog while its visible flag is still true.
        /// </summary>
        private ModelEntity _SmallFrog1;
        private ModelEntity _SmallFrog2;
        private ModelEntity _SmallFrog3;
        private ModelEntity _SmallFrog4;
        private ModelEntity _SmallFrog5;
        /// <summary>
        /// Pulsing marker quads, one under each frog, tinted with that frog's colour. Each is
        /// hidden when its frog is collected, and its position and colour seed the burst in
        /// CollectEffectS.
        /// </summary>
        private QuadEntity _CollectQuadSpot1;
        private QuadEntity _CollectQuadSpot2;
        private QuadEntity _CollectQuadSpot3;
        private QuadEntity _CollectQuadSpot4;
        private QuadEntity _CollectQuadSpot5;
        /// <summary>
        /// Pool of five burst quads built hidden in LoadLevelFx. CollectEffectS reuses them for
        /// every collection, so two collections in quick succession restart the same five quads
        /// instead of making new ones.
        /// </summary>
        private QuadEntity _CollectQuadFx1;
        private QuadEntity _CollectQuadFx2;
        private QuadEntity _CollectQuadFx3;
        private QuadEntity _CollectQuadFx4;
        private QuadEntity _CollectQuadFx5;
        /// <summary>
        /// Every hazard the hero can collide with, each selected by TAG0 in UpdateCollision. Bee
        /// wings and boulder stems are not added, so they are never tested. CleanUp destroys the
        /// contents and sets the field to null, so UpdateEntities and UpdateCollision must not run
        /// after CleanUp.
        /// </summary>
        private List<ModelEntity> __ObstacleModelList = new List<ModelEntity>();
        /// <summary>
        /// Spears spawned by the SHOOT SPEAR actions. Each spear is also in __ObstacleModelList, so
        /// removing one means taking it out of both lists.
        /// </summary>
        private List<ModelEntity> __SpearModelList = new List<ModelEntity>();

        /// <summary>
        /// Path block where the hero is placed and the camera is aimed on every level start or
        /// restart.
        /// </summary>
        private int _StartIdx = 636;

        /// <summary>
        /// Tracks whether the switch on block 326 has opened the side gates. Every OPEN or CLOSE
        /// action in this class is guarded by it, so the gate offsets of 38 and 48 are never
        /// applied twice in a row.
        /// </summary>
        private bool _BouldersDoorOpen = false;
        /// <summary>
        /// Makes CleanUp run its teardown at most once.
        /// </summary>
        private bool _IsCleaned = false;

        /// <summary>
        /// The order of steps matters. Scenery is queued first. Region markers and closed blocks
        /// are then set on _GridMap before LoadContent places models by block position. Effects
        /// come next, and music starts last.
        /// </summary>
        public Level3(int levelID,int height,int size,Vector2 posOffset,bool swYtoZ)
            : base(levelID,height,size,posOffset,swYtoZ)
        {            

            // Loads the level's map mesh. Every mesh group then gets its own material setup in the
            // loop that follows.
            MeshContent Backtree = S.DM._MeshMngr.Load(MeshFileFormat.Xnb, "Content/Content/Levels/Level3/Level03.xnb",
                VertexType.VertexNormalColorTexture, MeshGroupType.Streaming, MeshBufferType.Unified,
                false, false, true, true, true, false);       
            // The model is created at the origin, so all block WorldPosition values used later are
            // in the same space as this mesh.
            ModelEntity backtreeModel = S.DM._Device.D3DMngr.ModelMngr.Create(Backtree, "", Vector3.Zero);
            // One pass per mesh group. Each group gets its own ColorMap, so two groups never share
            // normal or diffuse maps.
            for (int i = 0; i < backtreeModel.GroupCount; i++)
            {
                // Carries the group's diffuse and normal maps. It is handed to the custom effect
                // as effectObjectTag, so S.FX.NormalMapShadow_EffectsDelegate is passed it when
                // that group is drawn.
                ColorMap cm = new ColorMap();
                Material _Material = backtreeModel.GetMeshGroup(i).GetMaterial(0);                

                // Switches the group to a fully custom effect with per-pixel lighting. Directional
                // light 1 is turned off and lights 2 and 3 stay on. revertRenderStateAfterDraw is
                // set, so render state changed by this effect does not leak into the next draw.
                _Material.CustomEffect.enabled = true;
                _Material.affectedByDirectionalLight1 = false;
                _Material.affectedByDirectionalLight2 = true;
                _Material.affectedByDirectionalLight3 = true;
                _Material.usePerPixelLighting = true;
                _Material.CustomEffect.customEffectContent = S.FX._NormalmapShadow_Effect;
                _Material.CustomEffect.customEffectMode = EntityCustomEffectMode.UseCompleteCustomEffect;
                _Material.CustomEffect.effectParamsDelegate = S.FX.NormalMapShadow_EffectsDelegate;
                _Material.CustomEffect.effectObjectTag = cm;
                _Material.CustomEffect.revertRenderStateAfterDraw = true;

                // These two calls set shadow flags on all groups at once, so the result is the
                // same however many loop passes run.
                backtreeModel.SetMaterialSettingToAllGroupCastShadow(true);
                backtreeModel.SetMaterialSettingToAllGroupReceiveShadow(true);

                // Reuses the texture already bound to the group's material as the diffuse map for
                // the custom effect.
                cm._DiffuseMap = _Material.textureContent0.GetTexture(0) as Texture;  

                // Picks the normal map by group index, from 0 (rock) and 1 (grass) through 10. A
                // group with index 11 or higher matches no line and keeps its _NormapMap at
                // whatever a new ColorMap holds.
                if (i == 0) cm._NormapMap = S.GR._ROCK01_Norm.GetTexture(0) as Texture;
                if (i == 1) cm._NormapMap = S.GR._GRASS_Norm.GetTexture(0) as Texture;
                if (i == 2) cm._NormapMap = S.GR._EG_B_Top_Norm.GetTexture(0) as Texture;
                if (i == 3) cm._NormapMap = S.GR._EG_C_Top_Norm.GetTexture(0) as Texture;
                if (i == 4) cm._NormapMap = S.GR._EG_A_Top_Norm.GetTexture(0) as Texture;
                if (i == 5) cm._NormapMap = S.GR._EG_D_Top_Norm.GetTexture(0) as Texture;
                if (i == 6) cm._NormapMap = S.GR._EG_B_Bot_Norm.GetTexture(0) as Texture;
                if (i == 7) cm._NormapMap = S.GR._EG_C_Bot_Norm.GetTexture(0) as Texture;
                if (i == 8) cm._NormapMap = S.GR._EG_A_Bot_Norm.GetTexture(0) as Texture;
                if (i == 9) cm._NormapMap = S.GR._EG_D_Bot_Norm.GetTexture(0) as Texture;
                if (i == 10) cm._NormapMap = S.GR._EG_F_Bot_Norm.GetTexture(0) as Texture;
            }
            // Hands the mesh and model to the base level's queues. The mesh is queued as well as
            // the model, so the base class holds both.
            _QMapMesh.Enqueue(Backtree);
            _QMapModel.Enqueue(backtreeModel);
            

            #region ROCKS
            // Bed rocks at double size. They use vertex lighting, with directional light 1 turned
            // off like the map groups.
            ModelEntity rocksModel = S.DM._Device.D3DMngr.ModelMngr.Create(S.GR._BedRocksMesh, "", Vector3.Zero);
            rocksModel.Scale(2f, 2f, 2f);
            rocksModel.GetMeshGroup(0).GetMaterial(0).usePerPixelLighting = false;
            rocksModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight1 = false;
            _QMapModel.Enqueue(rocksModel);
            #endregion

            #region WATER
            // Water plane scaled 8 times, raised to Y 12 and turned 90 degrees on X. It is drawn
            // transparent with the water effect, which receives its own ColorMap of diffuse and
            // normal maps through effectObjectTag.
            ModelEntity waterModel = S.DM._Device.D3DMngr.ModelMngr.Create(S.GR._WaterMesh, "", Vector3.Zero);
            waterModel.Scale(8f, 8f, 8f);
            waterModel.posY = 12f;
            waterModel.rotX = 90f;
            ColorMap cm2 = new ColorMap();
            cm2._DiffuseMap = S.GR._WaterTexture.GetTexture(0) as Texture2D;
            cm2._NormapMap = S.GR._WaterNorm.GetTexture(0) as Texture2D;
            Material _Material2 = waterModel.GetMeshGroup(0).GetMaterial(0);
            _Material2.renderState = RenderState.Transparent;
            _Material2.CustomEffect.enabled = true;
            _Material2.CustomEffect.customEffectContent = S.DM._MyGame._GamePlayResources._WaterEffect;
            _Material2.CustomEffect.customEffectMode = EntityCustomEffectMode.UseCompleteCustomEffect;
            _Material2.CustomEffect.effectParamsDelegate = S.FX.WaterFx_Delegate;
            _Material2.CustomEffect.effectObjectTag = cm2;
            _QMapModel.Enqueue(waterModel);
            #endregion

            #region PLANT1
            // Each plant loads its own mesh and takes the shared plant diffuse texture before the
            // model is created. That way the model starts with the right texture.
            MeshContent plantMC = S.DM._Device.Content.MeshContentMngr.Load(MeshFileFormat.Xnb, "Content/Content/Levels/Level3/LEVEL3_PLANT_LEFT.xnb",
                VertexType.VertexPositionNormalTexture, MeshGroupType.Static, MeshBufferType.Unified, false, false, true, true, false, false);            
            plantMC.GetMeshGroup(0).GetMaterials(0).diffuseTextureContent = S.GR._PlantDiffuse;            
            ModelEntity plantModel = S.DM._ModelMngr.Create(plantMC);
            plantModel.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.TransparentLesser;
            plantModel.GetMeshGroup(0).GetMaterial(0).usePerPixelLighting = true;
            plantModel.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Green.ToVector3();            
            // Sphere-based frustum culling is attached to each plant and to most of the moving
            // models below.
            plantModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));

            // Both end points are computed from the plant's position at creation, one unit below
            // and three above. The plant therefore bobs over a 4-unit vertical span around where
            // its mesh sits.
            plantModel.ComponentMngr.AddComponent(new MoveBackAndForth(new Vector3(plantModel.posX, plantModel.posY - 1, plantModel.posZ)
                                                       , new Vector3(plantModel.posX, plantModel.posY + 3, plantModel.posZ), Vector3.Zero, Vector3.Zero, 0.02f, 0, 0.05f));
            
            _QMapModel.Enqueue(plantModel);
            #endregion

            #region PLANT2
            // Same setup as the first plant, using the right-hand plant mesh. The remaining plants
            // repeat it with their own meshes and the same bob range.
            MeshContent plantMC2 = S.DM._Device.Content.MeshContentMngr.Load(MeshFileFormat.Xnb, "Content/Content/Levels/Level3/LEVEL3_PLANT_RIGHT.xnb",
                VertexType.VertexPositionNormalTexture, MeshGroupType.Static, MeshBufferType.Unified, false, false, true, true, false, false);
            plantMC2.GetMeshGroup(0).GetMaterials(0).diffuseTextureContent = S.GR._PlantDiffuse;
            ModelEntity plantModel2 = S.DM._ModelMngr.Create(plantMC2);
            plantModel2.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.TransparentLesser;
            plantModel2.GetMeshGroup(0).GetMaterial(0).usePerPixelLighting = true;
            plantModel2.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Green.ToVector3();            
            plantModel2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));

            plantModel2.ComponentMngr.AddComponent(new MoveBackAndForth(new Vector3(plantModel2.posX, plantModel2.posY - 1, plantModel2.posZ)
                                                   , new Vector3(plantModel2.posX, plantModel2.posY + 3, plantModel2.posZ), Vector3.Zero, Vector3.Zero, 0.02f, 0, 0.05f));

            _QMapModel.Enqueue(plantModel2);
            #endregion

            #region PLANT3
            MeshContent plantMC3 = S.DM._Device.Content.MeshContentMngr.Load(MeshFileFormat.Xnb, "Content/Content/Levels/Level3/LEVEL3_PLANT_MIDBOT.xnb",
                VertexType.VertexPositionNormalTexture, MeshGroupType.Static, MeshBufferType.Unified, false, false, true, true, false, false);
            plantMC3.GetMeshGroup(0).GetMaterials(0).diffuseTextureContent = S.GR._PlantDiffuse;
            ModelEntity plantModel3 = S.DM._ModelMngr.Create(plantMC3);
            plantModel3.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.TransparentLesser;
            plantModel3.GetMeshGroup(0).GetMaterial(0).usePerPixelLighting = true;
            plantModel3.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Green.ToVector3();
            plantModel3.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));

            plantModel3.ComponentMngr.AddComponent(new MoveBackAndForth(new Vector3(plantModel3.posX, plantModel3.posY - 1, plantModel3.posZ)
                                                   , new Vector3(plantModel3.posX, plantModel3.posY + 3, plantModel3.posZ), Vector3.Zero, Vector3.Zero, 0.02f, 0, 0.05f));

            _QMapModel.Enqueue(plantModel3);
            #endregion

            #region PLANT4
            MeshContent plantMC4 = S.DM._Device.Content.MeshContentMngr.Load(MeshFileFormat.Xnb, "Content/Content/Levels/Level3/LEVEL3_PLANT_TOPLEFT.xnb",
                VertexType.VertexPositionNormalTexture, MeshGroupType.Static, MeshBufferType.Unified, false, false, true, true, false, false);
            plantMC4.GetMeshGroup(0).GetMaterials(0).diffuseTextureContent = S.GR._PlantDiffuse;
            ModelEntity plantModel4 = S.DM._ModelMngr.Create(plantMC4);
            plantModel4.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.TransparentLesser;
            plantModel4.GetMeshGroup(0).GetMaterial(0).usePerPixelLighting = true;
            plantModel4.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Green.ToVector3();
            plantModel4.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));

            plantModel4.ComponentMngr.AddComponent(new MoveBackAndForth(new Vector3(plantModel4.posX, plantModel4.posY - 1, plantModel4.posZ)
                                                   , new Vector3(plantModel4.posX, plantModel4.posY + 3, plantModel4.posZ), Vector3.Zero, Vector3.Zero, 0.02f, 0, 0.05f));

            _QMapModel.Enqueue(plantModel4);
            #endregion

            #region PLANT5
            MeshContent plantMC5 = S.DM._Device.Content.MeshContentMngr.Load(MeshFileFormat.Xnb, "Content/Content/Levels/Level3/LEVEL3_PLANT_TOPRIGHT.xnb",
                VertexType.VertexPositionNormalTexture, MeshGroupType.Static, MeshBufferType.Unified, false, false, true, true, false, false);
            plantMC5.GetMeshGroup(0).GetMaterials(0).diffuseTextureContent = S.GR._PlantDiffuse;
            ModelEntity plantModel5 = S.DM._ModelMngr.Create(plantMC5);
            plantModel5.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.TransparentLesser;
            plantModel5.GetMeshGroup(0).GetMaterial(0).usePerPixelLighting = true;
            plantModel5.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Green.ToVector3();
            plantModel5.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));

            plantModel5.ComponentMngr.AddComponent(new MoveBackAndForth(new Vector3(plantModel5.posX, plantModel5.posY - 1, plantModel5.posZ)
                                                   , new Vector3(plantModel5.posX, plantModel5.posY + 3, plantModel5.posZ), Vector3.Zero, Vector3.Zero, 0.02f, 0, 0.05f));

            _QMapModel.Enqueue(plantModel5);
            #endregion

            #region PLANT6
            MeshContent plantMC6 = S.DM._Device.Content.MeshContentMngr.Load(MeshFileFormat.Xnb, "Content/Content/Levels/Level3/LEVEL3_PLANT_TOPFAR.xnb",
                VertexType.VertexPositionNormalTexture, MeshGroupType.Static, MeshBufferType.Unified, false, false, true, true, false, false);
            plantMC6.GetMeshGroup(0).GetMaterials(0).diffuseTextureContent = S.GR._PlantDiffuse;
            ModelEntity plantModel6 = S.DM._ModelMngr.Create(plantMC6);
            plantModel6.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.TransparentLesser;
            plantModel6.GetMeshGroup(0).GetMaterial(0).usePerPixelLighting = true;
            plantModel6.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Green.ToVector3();
            plantModel6.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));

            plantModel6.ComponentMngr.AddComponent(new MoveBackAndForth(new Vector3(plantModel6.posX, plantModel6.posY - 1, plantModel6.posZ)
                                                   , new Vector3(plantModel6.posX, plantModel6.posY + 3, plantModel6.posZ), Vector3.Zero, Vector3.Zero, 0.02f, 0, 0.05f));

            _QMapModel.Enqueue(plantModel6);
            #endregion

            #region PATH MARKER
            // Assigns a region number to every path block. Blocks that DoRegionMarker does not
            // list are left unchanged.
            for (int i = 0; i < _GridMap._PathBlockList.Count; i++)
            {
                DoRegionMarker(_GridMap._PathBlockList[i]);                
            }
            #endregion

            // Closes the gated corridors and the end door before any gate model is placed over
            // them.
            DoItemsMarker();

            // LoadContent reads _GridMap block positions, so it needs the grid that exists by now.
            // LoadLevelFx must follow it because the burst quads it builds are used by
            // collections.
            LoadContent();
            LoadLevelFx();

            // Level music starts as soon as the level is built. CleanUp stops it and clears the
            // reference.
            _Level_MUSIK = S.GR._SND_BG3_Instance;
            _Level_MUSIK.Play();
        }

        /// <summary>
        /// Maps a block's IndexID to a region number from 1 to 14 and returns after the first
        /// match. For example, block 445 gets 4 and block 594 gets 14. A block in none of the lists
        /// keeps its previous RegionMarker.
        /// </summary>
        private void DoRegionMarker(GridBlock pBlock)
        {
            int i = pBlock.IndexID;

            // Region 1 holds blocks 475, 512, 463 and 500, which the door actions also toggle,
            // together with 587 to 589.
            if (i == 475 || i == 512 || i == 463 || i == 500 || i == 587 || i == 588 || i == 589)
            { pBlock.RegionMarker = 1; return; }
            else if (i == 405 || i == 404 || i == 444 || i == 481 || i == 518 || i == 476 || i == 513)
            { pBlock.RegionMarker = 2; return; }
            else if (i == 269 || i == 268 || i == 377 || i == 376)
            { pBlock.RegionMarker = 3; return; }
            else if (i == 445 || i == 482 || i == 519)
            { pBlock.RegionMarker = 4; return; }
            else if (i == 390 || i == 389 || i == 462 || i == 499 || i == 420 || i == 457 || i == 494)
            { pBlock.RegionMarker = 5; return; }
            else if (i == 260 || i == 259 || i == 369 || i == 368)
            { pBlock.RegionMarker = 6; return; }
            else if (i == 419 || i == 456 || i == 493)
            { pBlock.RegionMarker = 7; return; }
            else if (i == 192 || i == 167 || i == 242 || i == 241)
            { pBlock.RegionMarker = 8; return; }
            else if (i == 184 || i == 159 || i == 229 || i == 228)
            { pBlock.RegionMarker = 9; return; }
            else if (i == 96 || i == 97 || i == 98 || i == 160 || i == 185 || i == 166 || i == 191 || i == 263 || i == 264 || i == 265)
            { pBlock.RegionMarker = 10; return; }
            else if (i == 293 || i == 292 || i == 291)
            { pBlock.RegionMarker = 11; return; }
            else if (i == 13 || i == 12 || i == 11 || i == 88 || i == 89 || i == 90)
            { pBlock.RegionMarker = 12; return; }
            else if (i == 8 || i == 7 || i == 6)
            { pBlock.RegionMarker = 13; return; }
            else if (i == 594 || i == 595 || i == 596)
            { pBlock.RegionMarker = 14; return; }
        }

        /// <summary>
        /// Marks three blocked corridors as not open: left (445, 482, 519), right (419, 456, 493)
        /// and end (8, 7, 6). The switch on block 326 later opens the first two, and OPEN_ENDDOOR
        /// the last.
        /// </summary>
        private void DoItemsMarker()
        {
            _GridMap._PathBlockList[445].IsOpen = false;
            _GridMap._PathBlockList[482].IsOpen = false;
            _GridMap._PathBlockList[519].IsOpen = false;

            _GridMap._PathBlockList[419].IsOpen = false;
            _GridMap._PathBlockList[456].IsOpen = false;
            _GridMap._PathBlockList[493].IsOpen = false;

            _GridMap._PathBlockList[8].IsOpen = false;
            _GridMap._PathBlockList[7].IsOpen = false;
            _GridMap._PathBlockList[6].IsOpen = false;
        }

        /// <summary>
        /// Creates every collectible, hazard, gate and the key. Each is either queued for drawing
        /// through the base queues or attached as a child of a queued model. Any model the hero can
        /// touch goes into __ObstacleModelList with a TAG0 equal to the region where it is checked.
        /// </summary>
        private void LoadContent()
        {
            // Scratch references reused for each bee, snake and caterpillar. Only the lists and
            // queues keep the models alive after each block.
            ModelEntity m = null;
            ModelEntity m2 = null;
            MoveBackAndForth mbfp = null;            

            // First frog, on block 543, shrunk to 0.05, looping JUMPLOOP and tinted pink. The same
            // tint is given to its marker quad.
            _SmallFrog1 = S.DM._ModelMngr.Create(S.GR._FrogMesh);
            _SmallFrog1.Position(_GridMap._PathBlockList[543].WorldPosition);
            _SmallFrog1.Scale(0.05f, 0.05f, 0.05f);
            _SmallFrog1.Animation.SetAction("JUMPLOOP");
            _SmallFrog1.SetMaterialSettingToAllGroup(S.GR._FrogWhtTexture, true);
            _SmallFrog1.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Pink.ToVector3();
            _SmallFrog1.SetMaterialSettingToAllGroupCastShadow(true);
            _SmallFrog1.ComponentMngr.AddComponent(new RotationComponent(0f, 0.1f, 0f, true));
            _SmallFrog1.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            // The marker starts at the frog's position, 2 above and laid flat by rotX 90. Its
            // colour is what CollectEffectS later copies into the burst.
            _CollectQuadSpot1 = S.DM._QuadMngr.Create(_SmallFrog1.Position(), 5f, 5f, S.GR._CollectedSpotFxTexture);
            _CollectQuadSpot1.posY += 2f;
            _CollectQuadSpot1.rotX = 90f;
            // Grow/shrink pulse on the marker, using 4 and 20 as the end sizes and 0.02 as the
            // step.
            _CollectQuadSpot1.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4f, 4f, 4f), 
                                                new Vector3(20f, 20f, 20f), new Vector3(0.02f, 0.02f, 0.02f), false, false, true, 0.02f));
            _CollectQuadSpot1.Material.renderState = RenderState.Transparent;
            _CollectQuadSpot1.Material.diffuseColor = Color.Pink.ToVector3();


            // The other four frogs repeat the first one's setup on their own blocks and colours:
            // green on 485, blue on 453, yellow on 149 and red on 127. They differ in the last
            // RotationComponent flag.
            _SmallFrog2 = S.DM._ModelMngr.Create(S.GR._FrogMesh);
            _SmallFrog2.Position(_GridMap._PathBlockList[485].WorldPosition);
            _SmallFrog2.Scale(0.05f, 0.05f, 0.05f);
            _SmallFrog2.Animation.SetAction("JUMPLOOP");
            _SmallFrog2.SetMaterialSettingToAllGroup(S.GR._FrogWhtTexture, true);
            _SmallFrog2.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Green.ToVector3();
            _SmallFrog2.SetMaterialSettingToAllGroupCastShadow(true);            
            _SmallFrog2.ComponentMngr.AddComponent(new RotationComponent(0f, 0.1f, 0f, true));
            _SmallFrog2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            _CollectQuadSpot2 = S.DM._QuadMngr.Create(_SmallFrog2.Position(), 5f, 5f, S.GR._CollectedSpotFxTexture);
            _CollectQuadSpot2.posY += 2f;
            _CollectQuadSpot2.rotX = 90f;
            _CollectQuadSpot2.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4f, 4f, 4f),
                                                new Vector3(20f, 20f, 20f), new Vector3(0.02f, 0.02f, 0.02f), false, false, true, 0.02f));
            _CollectQuadSpot2.Material.renderState = RenderState.Transparent;
            _CollectQuadSpot2.Material.diffuseColor = Color.Green.ToVector3();

            _SmallFrog3 = S.DM._ModelMngr.Create(S.GR._FrogMesh);
            _SmallFrog3.Position(_GridMap._PathBlockList[453].WorldPosition);
            _SmallFrog3.Scale(0.05f, 0.05f, 0.05f);
            _SmallFrog3.Animation.SetAction("JUMPLOOP");
            _SmallFrog3.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Blue.ToVector3();
            _SmallFrog3.SetMaterialSettingToAllGroupCastShadow(true);            
            _SmallFrog3.ComponentMngr.AddComponent(new RotationComponent(0f, 0.1f, 0f, false));
            _SmallFrog3.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            // This marker is built at 4 by 4 instead of the 5 by 5 used for the others.
            _CollectQuadSpot3 = S.DM._QuadMngr.Create(_SmallFrog3.Position(), 4f, 4f, S.GR._CollectedSpotFxTexture);
            _CollectQuadSpot3.posY += 2f;
            _CollectQuadSpot3.rotX = 90f;
            _CollectQuadSpot3.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4f, 4f, 4f),
                                                new Vector3(20f, 20f, 20f), new Vector3(0.02f, 0.02f, 0.02f), false, false, true, 0.02f));
            _CollectQuadSpot3.Material.renderState = RenderState.Transparent;
            _CollectQuadSpot3.Material.diffuseColor = Color.Blue.ToVector3();

            _SmallFrog4 = S.DM._ModelMngr.Create(S.GR._FrogMesh);
            _SmallFrog4.Position(_GridMap._PathBlockList[149].WorldPosition);
            _SmallFrog4.Scale(0.05f, 0.05f, 0.05f);
            _SmallFrog4.Animation.SetAction("JUMPLOOP");
            _SmallFrog4.SetMaterialSettingToAllGroup(S.GR._FrogWhtTexture, true);
            _SmallFrog4.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Yellow.ToVector3();
            _SmallFrog4.SetMaterialSettingToAllGroupCastShadow(true);            
            _SmallFrog4.ComponentMngr.AddComponent(new RotationComponent(0f, 0.1f, 0f, false));
            _SmallFrog4.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            _CollectQuadSpot4 = S.DM._QuadMngr.Create(_SmallFrog4.Position(), 5f, 5f, S.GR._CollectedSpotFxTexture);
            _CollectQuadSpot4.posY += 2f;
            _CollectQuadSpot4.rotX = 90f;
            _CollectQuadSpot4.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4f, 4f, 4f),
                                                new Vector3(20f, 20f, 20f), new Vector3(0.02f, 0.02f, 0.02f), false, false, true, 0.02f));
            _CollectQuadSpot4.Material.renderState = RenderState.Transparent;
            _CollectQuadSpot4.Material.diffuseColor = Color.Yellow.ToVector3();

            _SmallFrog5 = S.DM._ModelMngr.Create(S.GR._FrogMesh);
            _SmallFrog5.Position(_GridMap._PathBlockList[127].WorldPosition);
            _SmallFrog5.Scale(0.05f, 0.05f, 0.05f);
            _SmallFrog5.Animation.SetAction("JUMPLOOP");
            _SmallFrog5.SetMaterialSettingToAllGroup(S.GR._FrogWhtTexture, true);
            _SmallFrog5.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Red.ToVector3();
            _SmallFrog5.SetMaterialSettingToAllGroupCastShadow(true);
            _SmallFrog5.ComponentMngr.AddComponent(new RotationComponent(0f, 0.1f, 0f, true));
            _SmallFrog5.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            _CollectQuadSpot5 = S.DM._QuadMngr.Create(_SmallFrog5.Position(), 5f, 5f, S.GR._CollectedSpotFxTexture);
            _CollectQuadSpot5.posY += 2f;
            _CollectQuadSpot5.rotX = 90f;
            _CollectQuadSpot5.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4f, 4f, 4f),
                                                new Vector3(20f, 20f, 20f), new Vector3(0.02f, 0.02f, 0.02f), false, false, true, 0.02f));
            _CollectQuadSpot5.Material.renderState = RenderState.Transparent;
            _CollectQuadSpot5.Material.diffuseColor = Color.Red.ToVector3();

            // Frogs go to the model queue and markers to the quad queue. Neither goes into
            // __ObstacleModelList, so touching a frog never triggers ApplyDrying.
            _QMapModel.Enqueue(_SmallFrog1);
            _QMapModel.Enqueue(_SmallFrog2);
            _QMapModel.Enqueue(_SmallFrog3);
            _QMapModel.Enqueue(_SmallFrog4);
            _QMapModel.Enqueue(_SmallFrog5);
            _QQuadModel.Enqueue(_CollectQuadSpot1);
            _QQuadModel.Enqueue(_CollectQuadSpot2);
            _QQuadModel.Enqueue(_CollectQuadSpot3);
            _QQuadModel.Enqueue(_CollectQuadSpot4);
            _QQuadModel.Enqueue(_CollectQuadSpot5);

            // Built with EATME set to loop back and forth, then hidden and disabled. Nothing shows
            // it until SHOW_CROCK.
            _CrockModel = S.DM._Device.D3DMngr.ModelMngr.Create(S.GR._CrockMesh);
            _CrockModel.SetMaterialSettingToAllGroup(S.GR._CrockTexture, true);
            _CrockModel.Animation.SetAction("EATME");                
            _CrockModel.Animation.LoopBackAndForth = true;
            _CrockModel.Scale(0.15f, 0.15f, 0.15f);
            _CrockModel.rotX = 270f;
            _CrockModel.rotY = 90f;
            _CrockModel.posY += 20f;
            _CrockModel.enable = _CrockModel.visible = false;
            _CrockModel.SetMaterialSettingToAllGroupCastShadow(true);
            _QMapModel.Enqueue(_CrockModel);
            
            // Bee body tagged 1, so it is checked only in region 1. It moves back and forth
            // between blocks 474 and 511.
            m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);                        
            m.SetMaterialSettingToAllGroup(S.GR._BeeTexture, true);
            m.TAG0 = 1;
            m.Scale(0.08f, 0.08f, 0.08f);
            m.Position(_GridMap._PathBlockList[474].WorldPosition);
            mbfp = m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[474].WorldPosition, _GridMap._PathBlockList[511].WorldPosition
                                                            , new Vector3(0f, 0f, 0f), new Vector3(0f, 180f, 0f), 0.2f, 0, 1f)) as MoveBackAndForth;
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m.SetMaterialSettingToAllGroupCastShadow(true);

            // Wings are a child of the body, so they follow its movement. They spin on Z at 6 per
            // update.
            m2 = S.DM._ModelMngr.Create(S.GR._BeeWingsMesh);
            m2.Scale(0.08f, 0.08f, 0.08f);
            m2.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.Transparent;
            m.Relation.AddChild(m2);
            m2.ComponentMngr.AddComponent(new RotationComponent(0f, 0f, 6f, false));
            m2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m2.SetMaterialSettingToAllGroupCastShadow(true);

            // Only the body enters the obstacle list. The wings go to the draw queue alone and are
            // never hit-tested.
            __ObstacleModelList.Add(m);
            _QMapModel.Enqueue(m2);



            m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
            m.SetMaterialSettingToAllGroup(S.GR._BeeTexture, true);
            m.TAG0 = 1;
            m.Scale(0.08f, 0.08f, 0.08f);
            m.Position(_GridMap._PathBlockList[473].WorldPosition);            
            mbfp = m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[473].WorldPosition, _GridMap._PathBlockList[510].WorldPosition
                                                             , new Vector3(0f, 0f, 0f), new Vector3(0f, 180f, 0f), 0.2f, 0, 1f)) as MoveBackAndForth;
            // Lifts both ends of the route by 8. The bee then flies 8 above the blocks instead of
            // at their height, and its collision distance to the hero grows by the same height.
            mbfp.origin.Y += 8f;
            mbfp.destination.Y += 8f;
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m.SetMaterialSettingToAllGroupCastShadow(true);

            m2 = S.DM._ModelMngr.Create(S.GR._BeeWingsMesh);
            m2.Scale(0.08f, 0.08f, 0.08f);            
            m2.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.Transparent;
            m.Relation.AddChild(m2);
            m2.ComponentMngr.AddComponent(new RotationComponent(0f, 0f, 6f, false));
            m2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m2.SetMaterialSettingToAllGroupCastShadow(true);

            __ObstacleModelList.Add(m);
            _QMapModel.Enqueue(m2);





            m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
            m.SetMaterialSettingToAllGroup(S.GR._BeeTexture, true);
            m.TAG0 = 1;
            m.Scale(0.08f, 0.08f, 0.08f);
            m.Position(_GridMap._PathBlockList[465].WorldPosition);
            mbfp = m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[465].WorldPosition, _GridMap._PathBlockList[502].WorldPosition
                                                             , new Vector3(0f, 0f, 0f), new Vector3(0f, 180f, 0f), 0.2f, 0, 1f)) as MoveBackAndForth;
            mbfp.origin.Y += 8f;
            mbfp.destination.Y += 8f;
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m.SetMaterialSettingToAllGroupCastShadow(true);

            m2 = S.DM._ModelMngr.Create(S.GR._BeeWingsMesh);
            m2.Scale(0.08f, 0.08f, 0.08f);            
            m2.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.Transparent;
            m.Relation.AddChild(m2);
            m2.ComponentMngr.AddComponent(new RotationComponent(0f, 0f, 6f, false));
            m2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m2.SetMaterialSettingToAllGroupCastShadow(true);

            __ObstacleModelList.Add(m);
            _QMapModel.Enqueue(m2);


            m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
            m.SetMaterialSettingToAllGroup(S.GR._BeeTexture, true);
            m.TAG0 = 1;
            m.Scale(0.08f, 0.08f, 0.08f);
            m.Position(_GridMap._PathBlockList[464].WorldPosition);
            mbfp = m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[464].WorldPosition, _GridMap._PathBlockList[501].WorldPosition
                                                            , new Vector3(0f, 0f, 0f), new Vector3(0f, 180f, 0f), 0.2f, 0, 1f)) as MoveBackAndForth;
            mbfp.origin.Y += 8f;
            mbfp.destination.Y += 8f;
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m.SetMaterialSettingToAllGroupCastShadow(true);

            m2 = S.DM._ModelMngr.Create(S.GR._BeeWingsMesh);
            m2.Scale(0.08f, 0.08f, 0.08f);
            m2.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.Transparent;
            m.Relation.AddChild(m2);
            m2.ComponentMngr.AddComponent(new RotationComponent(0f, 0f, 6f, false));
            m2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m2.SetMaterialSettingToAllGroupCastShadow(true);

            __ObstacleModelList.Add(m);
            _QMapModel.Enqueue(m2);



            #region BEE ROUTINE
            // Bees tagged 14 guard the starting region, which InitializePlayerPosition sets as the
            // current region. Each one moves across three blocks (594 to 596 here) at 0.6, three
            // times the region 1 speed.
            m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
            m.SetMaterialSettingToAllGroup(S.GR._BeeTexture, true);
            m.TAG0 = 14;
            m.Scale(0.08f, 0.08f, 0.08f);
            m.Position(_GridMap._PathBlockList[594].WorldPosition);
            mbfp = m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[594].WorldPosition, _GridMap._PathBlockList[596].WorldPosition
                                                            , new Vector3(0f, 270f, 0f), new Vector3(0f, 90f, 0f), 0.6f, 0, 1f)) as MoveBackAndForth;
            mbfp.origin.Y += 8f;
            mbfp.destination.Y += 8f;
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m.SetMaterialSettingToAllGroupCastShadow(true);

            m2 = S.DM._ModelMngr.Create(S.GR._BeeWingsMesh);
            m2.Scale(0.08f, 0.08f, 0.08f);
            m2.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.Transparent;
            m.Relation.AddChild(m2);
            m2.ComponentMngr.AddComponent(new RotationComponent(0f, 0f, 6f, false));
            m2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m2.SetMaterialSettingToAllGroupCastShadow(true);

            __ObstacleModelList.Add(m);
            _QMapModel.Enqueue(m2);


            m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
            m.SetMaterialSettingToAllGroup(S.GR._BeeTexture, true);
            m.TAG0 = 14;
            m.Scale(0.08f, 0.08f, 0.08f);
            m.Position(_GridMap._PathBlockList[600].WorldPosition);
            mbfp = m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[600].WorldPosition, _GridMap._PathBlockList[602].WorldPosition
                                                            , new Vector3(0f, 270f, 0f), new Vector3(0f, 90f, 0f), 0.6f, 0, 1f)) as MoveBackAndForth;
            mbfp.origin.Y += 8f;
            mbfp.destination.Y += 8f;            
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m.SetMaterialSettingToAllGroupCastShadow(true);

            m2 = S.DM._ModelMngr.Create(S.GR._BeeWingsMesh);
            m2.Scale(0.08f, 0.08f, 0.08f);
            m2.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.Transparent;
            m.Relation.AddChild(m2);
            m2.ComponentMngr.AddComponent(new RotationComponent(0f, 0f, 6f, false));
            m2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m2.SetMaterialSettingToAllGroupCastShadow(true);

            __ObstacleModelList.Add(m);
            _QMapModel.Enqueue(m2);



            // This bee and the next run their routes in the opposite direction, from the higher
            // block to the lower, so neighbouring bees cross instead of moving in step.
            m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
            m.SetMaterialSettingToAllGroup(S.GR._BeeTexture, true);
            m.Scale(0.08f, 0.08f, 0.08f);
            m.TAG0 = 14;
            m.Position(_GridMap._PathBlockList[607].WorldPosition);
            mbfp = m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[607].WorldPosition, _GridMap._PathBlockList[605].WorldPosition
                                                            , new Vector3(0f, 90f, 0f), new Vector3(0f, 270f, 0f), 0.6f, 0, 1f)) as MoveBackAndForth;
            mbfp.origin.Y += 8f;
            mbfp.destination.Y += 8f;            
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m.SetMaterialSettingToAllGroupCastShadow(true);

            m2 = S.DM._ModelMngr.Create(S.GR._BeeWingsMesh);
            m2.Scale(0.08f, 0.08f, 0.08f);
            m2.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.Transparent;
            m.Relation.AddChild(m2);
            m2.ComponentMngr.AddComponent(new RotationComponent(0f, 0f, 6f, false));
            m2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m2.SetMaterialSettingToAllGroupCastShadow(true);

            __ObstacleModelList.Add(m);
            _QMapModel.Enqueue(m2);



            m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
            m.SetMaterialSettingToAllGroup(S.GR._BeeTexture, true);
            m.Scale(0.08f, 0.08f, 0.08f);
            m.TAG0 = 14;
            m.Position(_GridMap._PathBlockList[612].WorldPosition);
            mbfp = m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[612].WorldPosition, _GridMap._PathBlockList[610].WorldPosition
                                                            , new Vector3(0f, 90f, 0f), new Vector3(0f, 270f, 0f), 0.6f, 0, 1f)) as MoveBackAndForth;
            mbfp.origin.Y += 8f;
            mbfp.destination.Y += 8f;            
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m.SetMaterialSettingToAllGroupCastShadow(true);

            m2 = S.DM._ModelMngr.Create(S.GR._BeeWingsMesh);
            m2.Scale(0.08f, 0.08f, 0.08f);
            m2.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.Transparent;
            m.Relation.AddChild(m2);
            m2.ComponentMngr.AddComponent(new RotationComponent(0f, 0f, 6f, false));
            m2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m2.SetMaterialSettingToAllGroupCastShadow(true);

            __ObstacleModelList.Add(m);
            _QMapModel.Enqueue(m2);




            m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
            m.SetMaterialSettingToAllGroup(S.GR._BeeTexture, true);
            m.Scale(0.08f, 0.08f, 0.08f);
            m.TAG0 = 14;
            m.Position(_GridMap._PathBlockList[615].WorldPosition);
            mbfp = m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[615].WorldPosition, _GridMap._PathBlockList[617].WorldPosition
                                                            , new Vector3(0f, 270f, 0f), new Vector3(0f, 90f, 0f), 0.6f, 0, 1f)) as MoveBackAndForth;
            mbfp.origin.Y += 8f;
            mbfp.destination.Y += 8f;            
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m.SetMaterialSettingToAllGroupCastShadow(true);

            m2 = S.DM._ModelMngr.Create(S.GR._BeeWingsMesh);
            m2.Scale(0.08f, 0.08f, 0.08f);
            m2.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.Transparent;
            m.Relation.AddChild(m2);
            m2.ComponentMngr.AddComponent(new RotationComponent(0f, 0f, 6f, false));
            m2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m2.SetMaterialSettingToAllGroupCastShadow(true);

            __ObstacleModelList.Add(m);
            _QMapModel.Enqueue(m2);


            m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
            m.SetMaterialSettingToAllGroup(S.GR._BeeTexture, true);
            m.Scale(0.08f, 0.08f, 0.08f);
            m.TAG0 = 14;
            m.Position(_GridMap._PathBlockList[621].WorldPosition);
            mbfp = m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[621].WorldPosition, _GridMap._PathBlockList[623].WorldPosition
                                                            , new Vector3(0f, 270f, 0f), new Vector3(0f, 90f, 0f), 0.6f, 0, 1f)) as MoveBackAndForth;
            mbfp.origin.Y += 8f;
            mbfp.destination.Y += 8f;            
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m.SetMaterialSettingToAllGroupCastShadow(true);

            m2 = S.DM._ModelMngr.Create(S.GR._BeeWingsMesh);
            m2.Scale(0.08f, 0.08f, 0.08f);
            m2.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.Transparent;
            m.Relation.AddChild(m2);
            m2.ComponentMngr.AddComponent(new RotationComponent(0f, 0f, 6f, false));
            m2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m2.SetMaterialSettingToAllGroupCastShadow(true);

            __ObstacleModelList.Add(m);
            _QMapModel.Enqueue(m2);
            #endregion

            #region BEE ROUTINE2 (SHOOTER)
            // Bees tagged 10, collision-checked in region 10. They move between blocks 105 and
            // 103, raised by 8.
            m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
            m.SetMaterialSettingToAllGroup(S.GR._BeeTexture, true);
            m.TAG0 = 10;
            m.Scale(0.08f, 0.08f, 0.08f);
            m.Position(_GridMap._PathBlockList[474].WorldPosition);
            mbfp = m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[105].WorldPosition, _GridMap._PathBlockList[103].WorldPosition
                                                            , new Vector3(0f, 90f, 0f), new Vector3(0f, 270f, 0f), 0.2f, 0, 1f)) as MoveBackAndForth;
            mbfp.origin.Y += 8f;
            mbfp.destination.Y += 8f;            
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m.SetMaterialSettingToAllGroupCastShadow(true);

            m2 = S.DM._ModelMngr.Create(S.GR._BeeWingsMesh);
            m2.Scale(0.08f, 0.08f, 0.08f);            
            m2.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.Transparent;
            m.Relation.AddChild(m2);
            m2.ComponentMngr.AddComponent(new RotationComponent(0f, 0f, 6f, false));
            m2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m2.SetMaterialSettingToAllGroupCastShadow(true);

            __ObstacleModelList.Add(m);
            _QMapModel.Enqueue(m2);




            m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
            m.SetMaterialSettingToAllGroup(S.GR._BeeTexture, true);
            m.TAG0 = 10;
            m.Scale(0.08f, 0.08f, 0.08f);
            m.Position(_GridMap._PathBlockList[473].WorldPosition);
            mbfp = m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[117].WorldPosition, _GridMap._PathBlockList[115].WorldPosition
                                                            , new Vector3(0f, 90f, 0f), new Vector3(0f, 270f, 0f), 0.2f, 0, 1f)) as MoveBackAndForth;
            mbfp.origin.Y += 8f;
            mbfp.destination.Y += 8f;            
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m.SetMaterialSettingToAllGroupCastShadow(true);

            m2 = S.DM._ModelMngr.Create(S.GR._BeeWingsMesh);
            m2.Scale(0.08f, 0.08f, 0.08f);            
            m2.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.Transparent;
            m.Relation.AddChild(m2);
            m2.ComponentMngr.AddComponent(new RotationComponent(0f, 0f, 6f, false));
            m2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            m2.SetMaterialSettingToAllGroupCastShadow(true);

            __ObstacleModelList.Add(m);
            _QMapModel.Enqueue(m2);
            #endregion

            #region HANGBOULDER
            // Hanging boulders. Each one is a parent model with a stem child and an
            // invisible-purpose cube child named pillar. UpdateEntities swings the parent, and
            // UpdateCollision tests only non-parent models with the same tag, which here means the
            // pillar.
            ModelEntity hangModel = null;           

            hangModel = S.DM._ModelMngr.Create(S.GR._BoulderHangMesh);
            _QMapModel.Enqueue(hangModel);

            hangModel.Scale(0.2f, 0.2f, 0.2f);
            hangModel.Position(_GridMap._PathBlockList[362].WorldPosition);
            // Raises the boulder 410 above its block, so the pillar's -400 offset below puts the
            // pillar near the block again.
            hangModel.posY += 410;            
            // 15 degrees is inside the 14 to 16 window used by UpdateEntities. With TAG1 0 the
            // first updates subtract 0.4, so the swing starts toward 345.
            hangModel.rotZ = 15f;
            hangModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            // TAG0 3 makes UpdateEntities swing this boulder and makes region 3 test its pillar.
            hangModel.TAG0 = 3;
            hangModel.TAG1 = 0;
            hangModel.SetMaterialSettingToAllGroupCastShadow(true);

            ModelEntity stemModel = S.DM._ModelMngr.Create(S.GR._BoulderStemMesh);
            stemModel.Scale(0.2f, 0.2f, 0.2f);
            stemModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            hangModel.Relation.AddChild(stemModel);

            // A cube child that shares the boulder's TAG0. It is added to the obstacle list,
            // unlike the stem, so it is the part the hero can hit.
            ModelEntity pillar = S.DM._ModelMngr.Create(S.GR._CubeMesh);
            pillar.Relation.positionOffset.Y = -400f;
            hangModel.Relation.AddChild(pillar);
            pillar.TAG0 = 3;
            __ObstacleModelList.Add(hangModel);
            __ObstacleModelList.Add(pillar);

            _QMapModel.Enqueue(stemModel);

            hangModel = S.DM._ModelMngr.Create(S.GR._BoulderHangMesh);
            _QMapModel.Enqueue(hangModel);

            hangModel.Scale(0.2f, 0.2f, 0.2f);
            hangModel.Position(_GridMap._PathBlockList[332].WorldPosition);
            hangModel.posY += 410;
            // Starts at the other end of the swing (345, TAG1 1), so neighbouring boulders move in
            // opposite directions.
            hangModel.rotZ = 345f;
            hangModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            hangModel.TAG0 = 3;
            hangModel.TAG1 = 1;
            hangModel.SetMaterialSettingToAllGroupCastShadow(true);

            stemModel = S.DM._ModelMngr.Create(S.GR._BoulderStemMesh);
            stemModel.Scale(0.2f, 0.2f, 0.2f);
            stemModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            hangModel.Relation.AddChild(stemModel);

            pillar = S.DM._ModelMngr.Create(S.GR._CubeMesh);
            pillar.Relation.positionOffset.Y = -400f;
            hangModel.Relation.AddChild(pillar);
            pillar.TAG0 = 3;
            __ObstacleModelList.Add(hangModel);
            __ObstacleModelList.Add(pillar);

            _QMapModel.Enqueue(stemModel);

            hangModel = S.DM._ModelMngr.Create(S.GR._BoulderHangMesh);
            _QMapModel.Enqueue(hangModel);

            hangModel.Scale(0.2f, 0.2f, 0.2f);
            hangModel.Position(_GridMap._PathBlockList[298].WorldPosition);
            hangModel.posY += 410;
            hangModel.rotZ = 15f;
            hangModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            hangModel.TAG0 = 3;
            hangModel.TAG1 = 0;
            hangModel.SetMaterialSettingToAllGroupCastShadow(true);

            stemModel = S.DM._ModelMngr.Create(S.GR._BoulderStemMesh);
            stemModel.Scale(0.2f, 0.2f, 0.2f);
            stemModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            hangModel.Relation.AddChild(stemModel);

            pillar = S.DM._ModelMngr.Create(S.GR._CubeMesh);
            pillar.Relation.positionOffset.Y = -400f;
            hangModel.Relation.AddChild(pillar);
            pillar.TAG0 = 3;
            __ObstacleModelList.Add(hangModel);
            __ObstacleModelList.Add(pillar);

            _QMapModel.Enqueue(stemModel);



            hangModel = S.DM._ModelMngr.Create(S.GR._BoulderHangMesh);
            _QMapModel.Enqueue(hangModel);

            hangModel.Scale(0.2f, 0.2f, 0.2f);
            hangModel.Position(_GridMap._PathBlockList[354].WorldPosition);
            hangModel.posY += 410;
            hangModel.rotZ = 15f;
            hangModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            // Second group of three, tagged 6 for region 6 with the same swing and pillar layout.
            hangModel.TAG0 = 6;
            hangModel.TAG1 = 0;
            hangModel.SetMaterialSettingToAllGroupCastShadow(true);

            stemModel = S.DM._ModelMngr.Create(S.GR._BoulderStemMesh);
            stemModel.Scale(0.2f, 0.2f, 0.2f);
            stemModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            hangModel.Relation.AddChild(stemModel);

            pillar = S.DM._ModelMngr.Create(S.GR._CubeMesh);
            pillar.Relation.positionOffset.Y = -400f;
            hangModel.Relation.AddChild(pillar);
            pillar.TAG0 = 6;
            __ObstacleModelList.Add(hangModel);
            __ObstacleModelList.Add(pillar);

            _QMapModel.Enqueue(stemModel);

            hangModel = S.DM._ModelMngr.Create(S.GR._BoulderHangMesh);
            _QMapModel.Enqueue(hangModel);
            hangModel.Scale(0.2f, 0.2f, 0.2f);
            hangModel.Position(_GridMap._PathBlockList[320].WorldPosition);
            hangModel.posY += 410;
            hangModel.rotZ = 345f;
            hangModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            hangModel.TAG0 = 6;
            hangModel.TAG1 = 1;

            stemModel = S.DM._ModelMngr.Create(S.GR._BoulderStemMesh);
            stemModel.Scale(0.2f, 0.2f, 0.2f);
            stemModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            hangModel.Relation.AddChild(stemModel);
            hangModel.SetMaterialSettingToAllGroupCastShadow(true);

            pillar = S.DM._ModelMngr.Create(S.GR._CubeMesh);
            pillar.Relation.positionOffset.Y = -400f;
            hangModel.Relation.AddChild(pillar);
            pillar.TAG0 = 6;
            __ObstacleModelList.Add(hangModel);
            __ObstacleModelList.Add(pillar);

            _QMapModel.Enqueue(stemModel);

            hangModel = S.DM._ModelMngr.Create(S.GR._BoulderHangMesh);
            _QMapModel.Enqueue(hangModel);

            hangModel.Scale(0.2f, 0.2f, 0.2f);
            hangModel.Position(_GridMap._PathBlockList[286].WorldPosition);
            hangModel.posY += 410;
            hangModel.rotZ = 15f;
            hangModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            hangModel.TAG0 = 6;
            hangModel.TAG1 = 0;
            hangModel.SetMaterialSettingToAllGroupCastShadow(true);

            stemModel = S.DM._ModelMngr.Create(S.GR._BoulderStemMesh);
            stemModel.Scale(0.2f, 0.2f, 0.2f);
            stemModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            hangModel.Relation.AddChild(stemModel);

            pillar = S.DM._ModelMngr.Create(S.GR._CubeMesh);
            pillar.Relation.positionOffset.Y = -400f;
            hangModel.Relation.AddChild(pillar);
            pillar.TAG0 = 6;
            __ObstacleModelList.Add(hangModel);
            __ObstacleModelList.Add(pillar);

            _QMapModel.Enqueue(stemModel);
            #endregion

            #region BOULDER DROPS FALL
            // Way-point scratch vectors, reassigned for each rolling boulder below.
            Vector3 v3 = Vector3.Zero;
            Vector3 v4 = Vector3.Zero;
            Vector3 v5 = Vector3.Zero;
            Vector3 v6 = Vector3.Zero;
            Vector3 v7 = Vector3.Zero;

            // Rolling boulder tagged 8, textured with Rock01 and lit by directional lights 2 and 3
            // only.
            hangModel = S.DM._ModelMngr.Create(S.GR._BoulderMesh);
            hangModel.TAG0 = 8;
            hangModel.GetMeshGroup(0).GetMaterial(0).textureContent0 = S.DM._TextureMngr.GetContent("Rock01");
            hangModel.Scale(0.15f, 0.15f, 0.15f);
            hangModel.GetMeshGroup(0).GetMaterial(0).usePerPixelLighting = false;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight1 = false;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight2 = true;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight3 = true;
            // Path along blocks 167, 168, 169, 174 and 175, all raised 10. The first point is also
            // shifted 30 on negative X and the second 20 on positive X, which bends the path at
            // the ends.
            v3 = _GridMap._PathBlockList[167].WorldPosition;
            v3.X -= 30f;
            v3.Y += 10f;
            v4 = _GridMap._PathBlockList[168].WorldPosition;
            v4.X += 20f;
            v4.Y += 10f;
            v5 = _GridMap._PathBlockList[169].WorldPosition;
            v5.Y += 10f;
            v6 = _GridMap._PathBlockList[174].WorldPosition;
            v6.Y += 10f;
            v7 = _GridMap._PathBlockList[175].WorldPosition;
            v7.Y += 10f;
            hangModel.Position(v3);
            // The boulder is placed at the first way-point before MoveToPaths is attached, so it
            // starts on its path.
            Vector3[] vpaths = new Vector3[] { v3, v4, v5, v6, v7 };
            hangModel.ComponentMngr.AddComponent(new MoveToPaths(vpaths, false, false, 0.5f, 0, 1f));
            hangModel.ComponentMngr.AddComponent(new RotationComponent(0f, 0f, 0.5f, true));
            hangModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            hangModel.SetMaterialSettingToAllGroupCastShadow(true);
            __ObstacleModelList.Add(hangModel);

            // Second tag-8 boulder on the parallel path 192 to 200 at double the speed, 1 instead
            // of 0.5, and a faster roll of 0.8.
            hangModel = S.DM._ModelMngr.Create(S.GR._BoulderMesh);
            hangModel.TAG0 = 8;
            hangModel.GetMeshGroup(0).GetMaterial(0).textureContent0 = S.DM._TextureMngr.GetContent("Rock01");
            hangModel.Scale(0.15f, 0.15f, 0.15f);
            hangModel.GetMeshGroup(0).GetMaterial(0).usePerPixelLighting = false;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight1 = false;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight2 = true;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight3 = true;
            v3 = _GridMap._PathBlockList[192].WorldPosition;
            v3.Y += 10f;
            v4 = _GridMap._PathBlockList[193].WorldPosition;
            v4.X += 20f;
            v4.Y += 10f;
            v5 = _GridMap._PathBlockList[194].WorldPosition;
            v5.Y += 10f;
            v6 = _GridMap._PathBlockList[199].WorldPosition;
            v6.Y += 10f;
            v7 = _GridMap._PathBlockList[200].WorldPosition;
            v7.Y += 10f;
            hangModel.Position(v3);
            Vector3[] vpaths2 = new Vector3[] { v3, v4, v5, v6, v7 };
            hangModel.ComponentMngr.AddComponent(new MoveToPaths(vpaths2, false, false, 1f, 0, 1f));
            hangModel.ComponentMngr.AddComponent(new RotationComponent(0f, 0f, 0.8f, true));
            hangModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            hangModel.SetMaterialSettingToAllGroupCastShadow(true);
            __ObstacleModelList.Add(hangModel);


            // Tag-9 boulders run the mirror route, from 159 down to 151 and from 184 down to 176.
            // Their X offsets are flipped to match.
            hangModel = S.DM._ModelMngr.Create(S.GR._BoulderMesh);
            hangModel.TAG0 = 9;
            hangModel.GetMeshGroup(0).GetMaterial(0).textureContent0 = S.DM._TextureMngr.GetContent("Rock01");
            hangModel.Scale(0.15f, 0.15f, 0.15f);
            hangModel.GetMeshGroup(0).GetMaterial(0).usePerPixelLighting = false;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight1 = false;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight2 = true;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight3 = true;
            v3 = _GridMap._PathBlockList[159].WorldPosition;
            v3.X += 30f;
            v3.Y += 10f;
            v4 = _GridMap._PathBlockList[158].WorldPosition;
            v4.X -= 20f;
            v4.Y += 10f;
            v5 = _GridMap._PathBlockList[157].WorldPosition;
            v5.Y += 10f;
            v6 = _GridMap._PathBlockList[152].WorldPosition;
            v6.Y += 10f;
            v7 = _GridMap._PathBlockList[151].WorldPosition;
            v7.Y += 10f;
            hangModel.Position(v3);
            Vector3[] vpaths3 = new Vector3[] { v3, v4, v5, v6, v7 };
            hangModel.ComponentMngr.AddComponent(new MoveToPaths(vpaths3, false, false, 0.5f, 0, 1f));
            hangModel.ComponentMngr.AddComponent(new RotationComponent(0f, 0f, 0.5f, false));
            hangModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            hangModel.SetMaterialSettingToAllGroupCastShadow(true);
            __ObstacleModelList.Add(hangModel);

            hangModel = S.DM._ModelMngr.Create(S.GR._BoulderMesh);
            hangModel.TAG0 = 9;
            hangModel.GetMeshGroup(0).GetMaterial(0).textureContent0 = S.DM._TextureMngr.GetContent("Rock01");
            hangModel.Scale(0.15f, 0.15f, 0.15f);
            hangModel.GetMeshGroup(0).GetMaterial(0).usePerPixelLighting = false;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight1 = false;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight2 = true;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight3 = true;
            v3 = _GridMap._PathBlockList[184].WorldPosition;
            v3.Y += 10f;
            v4 = _GridMap._PathBlockList[183].WorldPosition;
            v4.X -= 20f;
            v4.Y += 10f;
            v5 = _GridMap._PathBlockList[182].WorldPosition;
            v5.Y += 10f;
            v6 = _GridMap._PathBlockList[177].WorldPosition;
            v6.Y += 10f;
            v7 = _GridMap._PathBlockList[176].WorldPosition;
            v7.Y += 10f;
            hangModel.Position(v3);
            Vector3[] vpaths4 = new Vector3[] { v3, v4, v5, v6, v7 };
            hangModel.ComponentMngr.AddComponent(new MoveToPaths(vpaths4, false, false, 1f, 0, 1f));
            hangModel.ComponentMngr.AddComponent(new RotationComponent(0f, 0f, 0.5f, false));
            hangModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            hangModel.SetMaterialSettingToAllGroupCastShadow(true);
            __ObstacleModelList.Add(hangModel);


            // Smaller boulders at 0.1, tagged 10. Each follows three points raised 8, such as 236,
            // 252 and 265. The Z offset on the first point sets where it enters the path.
            hangModel = S.DM._ModelMngr.Create(S.GR._BoulderMesh);
            hangModel.TAG0 = 10;
            hangModel.GetMeshGroup(0).GetMaterial(0).textureContent0 = S.DM._TextureMngr.GetContent("Rock01");
            hangModel.Scale(0.1f, 0.1f, 0.1f);
            hangModel.SetMaterialSettingToAllGroupCastShadow(true);
            hangModel.GetMeshGroup(0).GetMaterial(0).usePerPixelLighting = false;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight1 = false;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight2 = true;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight3 = true;
            v3 = _GridMap._PathBlockList[236].WorldPosition;
            v3.Z += 20f;
            v3.Y += 8f;
            v4 = _GridMap._PathBlockList[252].WorldPosition;
            v4.Z -= 0f;
            v4.Y += 8f;
            v5 = _GridMap._PathBlockList[265].WorldPosition;
            v5.Z -= 0f;
            v5.Y += 8f;
            hangModel.Position(v3);
            Vector3[] vpaths5 = new Vector3[] { v3, v4, v5 };
            hangModel.ComponentMngr.AddComponent(new MoveToPaths(vpaths5, false, false, 0.2f, 0, 1f));
            hangModel.ComponentMngr.AddComponent(new RotationComponent(0.2f, 0f, 0f, true));
            hangModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(hangModel);

            hangModel = S.DM._ModelMngr.Create(S.GR._BoulderMesh);
            hangModel.TAG0 = 10;
            hangModel.GetMeshGroup(0).GetMaterial(0).textureContent0 = S.DM._TextureMngr.GetContent("Rock01");
            hangModel.Scale(0.1f, 0.1f, 0.1f);
            hangModel.SetMaterialSettingToAllGroupCastShadow(true);
            hangModel.GetMeshGroup(0).GetMaterial(0).usePerPixelLighting = false;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight1 = false;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight2 = true;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight3 = true;
            v3 = _GridMap._PathBlockList[235].WorldPosition;
            v3.Z += 40f;
            v3.Y += 8f;
            v4 = _GridMap._PathBlockList[251].WorldPosition;
            v4.Z -= 0f;
            v4.Y += 8f;
            v5 = _GridMap._PathBlockList[264].WorldPosition;
            v5.Z -= 0f;
            v5.Y += 8f;
            hangModel.Position(v3);
            Vector3[] vpaths6 = new Vector3[] { v3, v4, v5 };
            // This middle boulder moves at 0.05 with a matching 0.05 roll, a quarter of its
            // neighbours' 0.2.
            hangModel.ComponentMngr.AddComponent(new MoveToPaths(vpaths6, false, false, 0.05f, 0, 1f));
            hangModel.ComponentMngr.AddComponent(new RotationComponent(0.05f, 0f, 0f, true));
            hangModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(hangModel);

            hangModel = S.DM._ModelMngr.Create(S.GR._BoulderMesh);
            hangModel.TAG0 = 10;
            hangModel.GetMeshGroup(0).GetMaterial(0).textureContent0 = S.DM._TextureMngr.GetContent("Rock01");
            hangModel.Scale(0.1f, 0.1f, 0.1f);
            hangModel.SetMaterialSettingToAllGroupCastShadow(true);
            hangModel.GetMeshGroup(0).GetMaterial(0).usePerPixelLighting = false;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight1 = false;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight2 = true;
            hangModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight3 = true;
            v3 = _GridMap._PathBlockList[234].WorldPosition;
            v3.Z += 20f;
            v3.Y += 8f;
            v4 = _GridMap._PathBlockList[250].WorldPosition;
            v4.Z -= 0f;
            v4.Y += 8f;
            v5 = _GridMap._PathBlockList[263].WorldPosition;
            v5.Z -= 0f;
            v5.Y += 8f;
            hangModel.Position(v3);
            Vector3[] vpaths7 = new Vector3[] { v3, v4, v5 };
            hangModel.ComponentMngr.AddComponent(new MoveToPaths(vpaths7, false, false, 0.2f, 0, 1f));
            hangModel.ComponentMngr.AddComponent(new RotationComponent(0.2f, 0f, 0f, true));
            hangModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(hangModel);
            #endregion
                        
            #region SNAKE 1
            // Four snakes tagged 5 share the loop 536, 392, 387, 531. Each starts at a different
            // corner and lists the corners from there, so they stay spread out around the same
            // square.
            m = S.DM._ModelMngr.Create(S.GR._SnakeMesh);
            m.TAG0 = 5;
            m.Position(_GridMap._PathBlockList[536].WorldPosition);
            m.Scale(0.05f, 0.05f, 0.05f);
            m.SetMaterialSettingToAllGroupCastShadow(true);
            MoveToPaths mp = m.ComponentMngr.AddComponent(new MoveToPaths(new Vector3[]{
                _GridMap._PathBlockList[536].WorldPosition,
                _GridMap._PathBlockList[392].WorldPosition,                
                _GridMap._PathBlockList[387].WorldPosition,
                _GridMap._PathBlockList[531].WorldPosition}, false, true, 1f, 0, 1f)) as MoveToPaths;
            // One rotation per corner, in the same order as the way-points. This snake faces 90 at
            // 536, 0 at 392, 270 at 387 and 180 at 531, and the other snakes rotate this list to
            // match their starting corner.
            mp.Rotpaths = new Vector3[4];
            mp.Rotpaths[0] = new Vector3(0f, 90f, 0f);
            mp.Rotpaths[1] = new Vector3(0f, 0f, 0f);
            mp.Rotpaths[2] = new Vector3(0f, 270f, 0f);
            mp.Rotpaths[3] = new Vector3(0f, 180f, 0f);
            // The first snake's grow/shrink passes a Y step of 0.00001 and an upper bound of 0.05
            // on Y. The other snakes use a Y step of 0 and 0.08.
            m.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(0.04f, 0.04f, 0.04f), new Vector3(0.04f, 0.05f, 0.08f),
                                                             new Vector3(0f, 0.00001f, 0.0001f), false, false, false, 0f));
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(m);

            m = S.DM._ModelMngr.Create(S.GR._SnakeMesh);
            m.TAG0 = 5;
            m.Position(_GridMap._PathBlockList[392].WorldPosition);
            m.Scale(0.05f, 0.05f, 0.05f);
            m.SetMaterialSettingToAllGroupCastShadow(true);
            mp = m.ComponentMngr.AddComponent(new MoveToPaths(new Vector3[]{
                _GridMap._PathBlockList[392].WorldPosition,
                _GridMap._PathBlockList[387].WorldPosition,
                _GridMap._PathBlockList[531].WorldPosition,
                _GridMap._PathBlockList[536].WorldPosition}, false, true, 1f, 0, 1f)) as MoveToPaths;
            mp.Rotpaths = new Vector3[4];
            mp.Rotpaths[0] = new Vector3(0f, 0f, 0f);
            mp.Rotpaths[1] = new Vector3(0f, 270f, 0f);
            mp.Rotpaths[2] = new Vector3(0f, 180f, 0f);
            mp.Rotpaths[3] = new Vector3(0f, 90f, 0f);
            m.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(0.04f, 0.04f, 0.04f), new Vector3(0.04f, 0.08f, 0.08f),
                                                             new Vector3(0f, 0f, 0.0001f), false, false, false, 0f));
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(m);

            m = S.DM._ModelMngr.Create(S.GR._SnakeMesh);
            m.TAG0 = 5;
            m.Position(_GridMap._PathBlockList[387].WorldPosition);
            m.Scale(0.05f, 0.05f, 0.05f);
            m.SetMaterialSettingToAllGroupCastShadow(true);
            mp = m.ComponentMngr.AddComponent(new MoveToPaths(new Vector3[]{
                _GridMap._PathBlockList[387].WorldPosition,
                _GridMap._PathBlockList[531].WorldPosition,                
                _GridMap._PathBlockList[536].WorldPosition,
                _GridMap._PathBlockList[392].WorldPosition}, false, true, 1f, 0, 1f)) as MoveToPaths;
            mp.Rotpaths = new Vector3[4];
            mp.Rotpaths[0] = new Vector3(0f, 270f, 0f);
            mp.Rotpaths[1] = new Vector3(0f, 180f, 0f);
            mp.Rotpaths[2] = new Vector3(0f, 90f, 0f);
            mp.Rotpaths[3] = new Vector3(0f, 0f, 0f);
            m.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(0.04f, 0.04f, 0.04f), new Vector3(0.04f, 0.08f, 0.08f),
                                                             new Vector3(0f, 0f, 0.0001f), false, false, false, 0f));
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(m);

            m = S.DM._ModelMngr.Create(S.GR._SnakeMesh);
            m.TAG0 = 5;
            m.Position(_GridMap._PathBlockList[531].WorldPosition);
            m.Scale(0.05f, 0.05f, 0.05f);
            m.SetMaterialSettingToAllGroupCastShadow(true);
            mp = m.ComponentMngr.AddComponent(new MoveToPaths(new Vector3[]{
                _GridMap._PathBlockList[531].WorldPosition,
                _GridMap._PathBlockList[536].WorldPosition,                                
                _GridMap._PathBlockList[392].WorldPosition,
                _GridMap._PathBlockList[387].WorldPosition}, false, true, 1f, 0, 1f)) as MoveToPaths;
            mp.Rotpaths = new Vector3[4];
            mp.Rotpaths[0] = new Vector3(0f, 180f, 0f);
            mp.Rotpaths[1] = new Vector3(0f, 90f, 0f);
            mp.Rotpaths[2] = new Vector3(0f, 0f, 0f);
            mp.Rotpaths[3] = new Vector3(0f, 270f, 0f);
            m.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(0.04f, 0.04f, 0.04f), new Vector3(0.04f, 0.08f, 0.08f),
                                                             new Vector3(0f, 0f, 0.0001f), false, false, false, 0f));
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(m);

            // Four snakes tagged 2 for region 2, on the square 407, 402, 550, 555, arranged the
            // same way.
            m = S.DM._ModelMngr.Create(S.GR._SnakeMesh);
            m.TAG0 = 2;
            m.Position(_GridMap._PathBlockList[407].WorldPosition);
            m.Scale(0.05f, 0.05f, 0.05f);
            m.SetMaterialSettingToAllGroupCastShadow(true);
            mp = m.ComponentMngr.AddComponent(new MoveToPaths(new Vector3[]{
                _GridMap._PathBlockList[407].WorldPosition,
                _GridMap._PathBlockList[402].WorldPosition,                
                _GridMap._PathBlockList[550].WorldPosition,
                _GridMap._PathBlockList[555].WorldPosition}, false, true, 1f, 0, 1f)) as MoveToPaths;
            mp.Rotpaths = new Vector3[4];
            mp.Rotpaths[0] = new Vector3(0f, 0f, 0f);
            mp.Rotpaths[1] = new Vector3(0f, 270f, 0f);
            mp.Rotpaths[2] = new Vector3(0f, 180f, 0f);
            mp.Rotpaths[3] = new Vector3(0f, 90f, 0f);
            m.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(0.04f, 0.04f, 0.04f), new Vector3(0.04f, 0.08f, 0.08f),
                                                             new Vector3(0f, 0f, 0.0001f), false, false, false, 0f));
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(m);

            m = S.DM._ModelMngr.Create(S.GR._SnakeMesh);
            m.TAG0 = 2;
            m.Position(_GridMap._PathBlockList[402].WorldPosition);
            m.Scale(0.05f, 0.05f, 0.05f);
            m.SetMaterialSettingToAllGroupCastShadow(true);
            mp = m.ComponentMngr.AddComponent(new MoveToPaths(new Vector3[]{
                _GridMap._PathBlockList[402].WorldPosition,
                _GridMap._PathBlockList[550].WorldPosition,                
                _GridMap._PathBlockList[555].WorldPosition,
                _GridMap._PathBlockList[407].WorldPosition}, false, true, 1f, 0, 1f)) as MoveToPaths;
            mp.Rotpaths = new Vector3[4];
            mp.Rotpaths[0] = new Vector3(0f, 270f, 0f);
            mp.Rotpaths[1] = new Vector3(0f, 180f, 0f);
            mp.Rotpaths[2] = new Vector3(0f, 90f, 0f);
            mp.Rotpaths[3] = new Vector3(0f, 0f, 0f);
            m.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(0.04f, 0.04f, 0.04f), new Vector3(0.04f, 0.08f, 0.08f),
                                                             new Vector3(0f, 0f, 0.0001f), false, false, false, 0f));
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(m);

            m = S.DM._ModelMngr.Create(S.GR._SnakeMesh);
            m.TAG0 = 2;
            m.Position(_GridMap._PathBlockList[550].WorldPosition);
            m.Scale(0.05f, 0.05f, 0.05f);
            m.SetMaterialSettingToAllGroupCastShadow(true);
            mp = m.ComponentMngr.AddComponent(new MoveToPaths(new Vector3[]{
                _GridMap._PathBlockList[550].WorldPosition,
                _GridMap._PathBlockList[555].WorldPosition,                                
                _GridMap._PathBlockList[407].WorldPosition,
                _GridMap._PathBlockList[402].WorldPosition}, false, true, 1f, 0, 1f)) as MoveToPaths;
            mp.Rotpaths = new Vector3[4];
            mp.Rotpaths[0] = new Vector3(0f, 180f, 0f);
            mp.Rotpaths[1] = new Vector3(0f, 90f, 0f);
            mp.Rotpaths[2] = new Vector3(0f, 0f, 0f);
            mp.Rotpaths[3] = new Vector3(0f, 270f, 0f);
            m.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(0.04f, 0.04f, 0.04f), new Vector3(0.04f, 0.08f, 0.08f),
                                                             new Vector3(0f, 0f, 0.0001f), false, false, false, 0f));
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(m);

            m = S.DM._ModelMngr.Create(S.GR._SnakeMesh);
            m.TAG0 = 2;
            m.Position(_GridMap._PathBlockList[555].WorldPosition);
            m.Scale(0.05f, 0.05f, 0.05f);
            m.SetMaterialSettingToAllGroupCastShadow(true);
            mp = m.ComponentMngr.AddComponent(new MoveToPaths(new Vector3[]{
                _GridMap._PathBlockList[555].WorldPosition,
                _GridMap._PathBlockList[407].WorldPosition,                
                _GridMap._PathBlockList[402].WorldPosition,
                _GridMap._PathBlockList[550].WorldPosition}, false, true, 1f, 0, 1f)) as MoveToPaths;
            mp.Rotpaths = new Vector3[4];
            mp.Rotpaths[0] = new Vector3(0f, 90f, 0f);
            mp.Rotpaths[1] = new Vector3(0f, 0f, 0f);
            mp.Rotpaths[2] = new Vector3(0f, 270f, 0f);
            mp.Rotpaths[3] = new Vector3(0f, 180f, 0f);
            m.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(0.04f, 0.04f, 0.04f), new Vector3(0.04f, 0.08f, 0.08f),
                                                             new Vector3(0f, 0f, 0.0001f), false, false, false, 0f));
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(m);


            // Four snakes tagged 1, which share region 1 with the bees, on the square 434, 430,
            // 571, 575.
            m = S.DM._ModelMngr.Create(S.GR._SnakeMesh);
            m.TAG0 = 1;
            m.Position(_GridMap._PathBlockList[434].WorldPosition);
            m.Scale(0.05f, 0.05f, 0.05f);
            m.SetMaterialSettingToAllGroupCastShadow(true);
            mp = m.ComponentMngr.AddComponent(new MoveToPaths(new Vector3[]{
                _GridMap._PathBlockList[434].WorldPosition,
                _GridMap._PathBlockList[430].WorldPosition,
                _GridMap._PathBlockList[571].WorldPosition,
                _GridMap._PathBlockList[575].WorldPosition}, false, true, 1f, 0, 1f)) as MoveToPaths;
            mp.Rotpaths = new Vector3[4];
            mp.Rotpaths[0] = new Vector3(0f, 0f, 0f);
            mp.Rotpaths[1] = new Vector3(0f, 270f, 0f);
            mp.Rotpaths[2] = new Vector3(0f, 180f, 0f);
            mp.Rotpaths[3] = new Vector3(0f, 90f, 0f);
            m.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(0.04f, 0.04f, 0.04f), new Vector3(0.04f, 0.08f, 0.08f),
                                                             new Vector3(0f, 0f, 0.0001f), false, false, false, 0f));
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(m);

            m = S.DM._ModelMngr.Create(S.GR._SnakeMesh);
            m.TAG0 = 1;
            m.Position(_GridMap._PathBlockList[430].WorldPosition);
            m.Scale(0.05f, 0.05f, 0.05f);
            m.SetMaterialSettingToAllGroupCastShadow(true);
            mp = m.ComponentMngr.AddComponent(new MoveToPaths(new Vector3[]{
                _GridMap._PathBlockList[430].WorldPosition,
                _GridMap._PathBlockList[571].WorldPosition,
                _GridMap._PathBlockList[575].WorldPosition,
                _GridMap._PathBlockList[434].WorldPosition}, false, true, 1f, 0, 1f)) as MoveToPaths;
            mp.Rotpaths = new Vector3[4];
            mp.Rotpaths[0] = new Vector3(0f, 270f, 0f);
            mp.Rotpaths[1] = new Vector3(0f, 180f, 0f);
            mp.Rotpaths[2] = new Vector3(0f, 90f, 0f);
            mp.Rotpaths[3] = new Vector3(0f, 0f, 0f);
            m.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(0.04f, 0.04f, 0.04f), new Vector3(0.04f, 0.08f, 0.08f),
                                                             new Vector3(0f, 0f, 0.0001f), false, false, false, 0f));
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(m);

            m = S.DM._ModelMngr.Create(S.GR._SnakeMesh);
            m.TAG0 = 1;
            m.Position(_GridMap._PathBlockList[571].WorldPosition);
            m.Scale(0.05f, 0.05f, 0.05f);
            m.SetMaterialSettingToAllGroupCastShadow(true);
            mp = m.ComponentMngr.AddComponent(new MoveToPaths(new Vector3[]{
                _GridMap._PathBlockList[571].WorldPosition,
                _GridMap._PathBlockList[575].WorldPosition,                
                _GridMap._PathBlockList[434].WorldPosition,
                _GridMap._PathBlockList[430].WorldPosition}, false, true, 1f, 0, 1f)) as MoveToPaths;
            mp.Rotpaths = new Vector3[4];
            mp.Rotpaths[0] = new Vector3(0f, 180f, 0f);
            mp.Rotpaths[1] = new Vector3(0f, 90f, 0f);
            mp.Rotpaths[2] = new Vector3(0f, 0f, 0f);
            mp.Rotpaths[3] = new Vector3(0f, 270f, 0f);
            m.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(0.04f, 0.04f, 0.04f), new Vector3(0.04f, 0.08f, 0.08f),
                                                             new Vector3(0f, 0f, 0.0001f), false, false, false, 0f));
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(m);

            m = S.DM._ModelMngr.Create(S.GR._SnakeMesh);
            m.TAG0 = 1;
            m.Position(_GridMap._PathBlockList[575].WorldPosition);
            m.Scale(0.05f, 0.05f, 0.05f);
            m.SetMaterialSettingToAllGroupCastShadow(true);
            mp = m.ComponentMngr.AddComponent(new MoveToPaths(new Vector3[]{
                _GridMap._PathBlockList[575].WorldPosition,                
                _GridMap._PathBlockList[434].WorldPosition,
                _GridMap._PathBlockList[430].WorldPosition,
                _GridMap._PathBlockList[571].WorldPosition}, false, true, 1f, 0, 1f)) as MoveToPaths;
            mp.Rotpaths = new Vector3[4];
            mp.Rotpaths[0] = new Vector3(0f, 90f, 0f);
            mp.Rotpaths[1] = new Vector3(0f, 0f, 0f);
            mp.Rotpaths[2] = new Vector3(0f, 270f, 0f);
            mp.Rotpaths[3] = new Vector3(0f, 180f, 0f);
            m.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(0.04f, 0.04f, 0.04f), new Vector3(0.04f, 0.08f, 0.08f),
                                                             new Vector3(0f, 0f, 0.0001f), false, false, false, 0f));
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(m);

            // Single snake tagged 11 at twice the scale (0.1) and tinted forest green, looping
            // 310, 308, 342, 344. It is the only hazard checked in region 11.
            m = S.DM._ModelMngr.Create(S.GR._SnakeMesh);
            m.TAG0 = 11;
            m.Position(_GridMap._PathBlockList[310].WorldPosition);
            m.Scale(0.1f, 0.1f, 0.1f);
            m.SetMaterialSettingToAllGroupCastShadow(true);
            m.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.ForestGreen.ToVector3();
            mp = m.ComponentMngr.AddComponent(new MoveToPaths(new Vector3[]{
                _GridMap._PathBlockList[310].WorldPosition,
                _GridMap._PathBlockList[308].WorldPosition,
                _GridMap._PathBlockList[342].WorldPosition,
                _GridMap._PathBlockList[344].WorldPosition}, false, true, 1f, 0, 1f)) as MoveToPaths;
            mp.Rotpaths = new Vector3[4];
            mp.Rotpaths[0] = new Vector3(0f, 0f, 0f);
            mp.Rotpaths[1] = new Vector3(0f, 270f, 0f);
            mp.Rotpaths[2] = new Vector3(0f, 180f, 0f);
            mp.Rotpaths[3] = new Vector3(0f, 90f, 0f);
            m.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(0.1f, 0.1f, 0.1f), new Vector3(0.1f, 0.15f, 0.2f),
                                                             new Vector3(0f, 0.00001f, 0.0001f), false, false, false, 0f));
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(m);
            
            #endregion

            #region CATERPITTAR
            // Caterpillars tagged 12 for region 12 move between blocks 52 and 56, 59 and 63, and
            // 66 and 70. The last one is slower at 0.4.
            m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
            m.SetMaterialSettingToAllGroup(S.GR._CaterPiTexture, true);
            m.TAG0 = 12;
            __ObstacleModelList.Add(m);

            m.Scale(0.08f, 0.08f, 0.08f);

            m.Position(_GridMap._PathBlockList[52].WorldPosition);
            m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[52].WorldPosition, _GridMap._PathBlockList[56].WorldPosition
                                                            , new Vector3(0f, 270f, 0f), new Vector3(0f, 90f, 0f), 1f, 0, 1f));
            m.SetMaterialSettingToAllGroupCastShadow(true);
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(m);

            m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
            m.SetMaterialSettingToAllGroup(S.GR._CaterPiTexture, true);
            m.TAG0 = 12;
            __ObstacleModelList.Add(m);

            m.Scale(0.08f, 0.08f, 0.08f);

            m.Position(_GridMap._PathBlockList[59].WorldPosition);
            m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[59].WorldPosition, _GridMap._PathBlockList[63].WorldPosition
                                                            , new Vector3(0f, 270f, 0f), new Vector3(0f, 90f, 0f), 0.4f, 0, 1f));
            m.SetMaterialSettingToAllGroupCastShadow(true);
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(m);

            m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
            m.SetMaterialSettingToAllGroup(S.GR._CaterPiTexture, true);
            m.TAG0 = 12;
            __ObstacleModelList.Add(m);

            m.Scale(0.08f, 0.08f, 0.08f);
            m.SetMaterialSettingToAllGroupCastShadow(true);

            m.Position(_GridMap._PathBlockList[66].WorldPosition);
            m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[66].WorldPosition, _GridMap._PathBlockList[70].WorldPosition
                                                            , new Vector3(0f, 270f, 0f), new Vector3(0f, 90f, 0f), 1f, 0, 1f));
            m.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            __ObstacleModelList.Add(m);
            #endregion

            #region GATES
            // Gate models are only drawn, not put in the obstacle list. Blocking comes from IsOpen
            // on the blocks beneath them.
            _GateLeftA = S.DM._ModelMngr.Create(S.GR._GateMesh);
            _GateLeftA.Scale(0.4f, 0.3f, 0.4f);
            _GateLeftA.rotY = 90f;
            _GateLeftA.Position(_GridMap._PathBlockList[482].WorldPosition);
            // A on its closed corridor sits 10 lower, and B sits 48 lower and 10 back on Z. With
            // the doors closed, block 482 is blocked by DoItemsMarker while block 475 stays open.
            _GateLeftA.posY -= 10f;
            _GateLeftA.SetMaterialSettingToAllGroupCastShadow(true);
            _GateLeftA.GetMeshGroup(0).GetMaterial(0).textureContent0 = S.DM._TextureMngr.GetContent("EG_B_TOP_JPG");
            _GateLeftA.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.DarkSeaGreen.ToVector3();
            

            _GateLeftB = S.DM._ModelMngr.Create(S.GR._GateMesh);
            _GateLeftB.Scale(0.4f, 0.3f, 0.4f);
            _GateLeftB.rotY = 90f;
            _GateLeftB.Position(_GridMap._PathBlockList[475].WorldPosition);
            _GateLeftB.posZ -= 10f;
            _GateLeftB.SetMaterialSettingToAllGroupCastShadow(true);
            _GateLeftB.GetMeshGroup(0).GetMaterial(0).textureContent0 = S.DM._TextureMngr.GetContent("EG_B_TOP_JPG");            
            _GateLeftB.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.DarkSeaGreen.ToVector3();
            _GateLeftB.posY -= 48f;
            
            _QMapModel.Enqueue(_GateLeftA);
            _QMapModel.Enqueue(_GateLeftB);

            _GateRightA = S.DM._ModelMngr.Create(S.GR._GateMesh);
            _GateRightA.Scale(0.4f, 0.3f, 0.4f);
            _GateRightA.rotY = 90f;
            _GateRightA.Position(_GridMap._PathBlockList[456].WorldPosition);
            _GateRightA.posY -= 10f;
            _GateRightA.SetMaterialSettingToAllGroupCastShadow(true);
            _GateRightA.GetMeshGroup(0).GetMaterial(0).textureContent0 = S.DM._TextureMngr.GetContent("EG_B_TOP_JPG");
            _GateRightA.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.DarkSeaGreen.ToVector3();


            _GateRightB = S.DM._ModelMngr.Create(S.GR._GateMesh);
            _GateRightB.Scale(0.4f, 0.3f, 0.4f);
            _GateRightB.rotY = 90f;
            _GateRightB.Position(_GridMap._PathBlockList[463].WorldPosition);
            _GateRightB.posZ -= 10f;
            _GateRightB.SetMaterialSettingToAllGroupCastShadow(true);            
            _GateRightB.GetMeshGroup(0).GetMaterial(0).textureContent0 = S.DM._TextureMngr.GetContent("EG_B_TOP_JPG");
            _GateRightB.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.DarkSeaGreen.ToVector3();
            _GateRightB.posY -= 48f;
                        
            _QMapModel.Enqueue(_GateRightA);
            _QMapModel.Enqueue(_GateRightB);

            // The red diffuse set first is replaced by DarkSeaGreen a few lines later, so the last
            // gate ends up the same colour as the others.
            _GateLast = S.DM._ModelMngr.Create(S.GR._GateMesh);
            _GateLast.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Red.ToVector3();
            _GateLast.Scale(0.4f, 0.3f, 0.4f);
            _GateLast.Position(_GridMap._PathBlockList[7].WorldPosition);
            _GateLast.posZ -= 10f;
            _GateLast.SetMaterialSettingToAllGroupCastShadow(true);            
            _GateLast.GetMeshGroup(0).GetMaterial(0).textureContent0 = S.DM._TextureMngr.GetContent("EG_B_TOP_JPG");
            _GateLast.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.DarkSeaGreen.ToVector3();            
            _QMapModel.Enqueue(_GateLast);

            // Switch marker scaled 5 times on block 326, using the gates' texture and colour.
            _KeyModel = S.DM._ModelMngr.Create(S.GR._CubeMesh);
            _KeyModel.Scale(5f, 5f, 5f);
            _KeyModel.TAG0 = 14;            
            __ObstacleModelList.Add(m);
            _KeyModel.Position(_GridMap._PathBlockList[326].WorldPosition);            
            _KeyModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.UseSphere));
            _KeyModel.GetMeshGroup(0).GetMaterial(0).textureContent0 = S.DM._TextureMngr.GetContent("EG_B_TOP_JPG");
            _KeyModel.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.DarkSeaGreen.ToVector3();
            _QMapModel.Enqueue(_KeyModel);
            #endregion            
        }

        /// <summary>
        /// Builds the hidden burst quads for collections and a pulsing white marker with a particle
        /// emitter on block 4, the block that completes the level.
        /// </summary>
        private void LoadLevelFx()
        {
            // All five start at the origin with size 4. CollectEffectS moves and rescales them
            // each time before use.
            _CollectQuadFx1 = S.DM._QuadMngr.Create(Vector3.Zero, 4f, 4f, S.GR._CollectedSpotFxTexture);
            _CollectQuadFx2 = S.DM._QuadMngr.Create(Vector3.Zero, 4f, 4f, S.GR._CollectedSpotFxTexture);
            _CollectQuadFx3 = S.DM._QuadMngr.Create(Vector3.Zero, 4f, 4f, S.GR._CollectedSpotFxTexture);
            _CollectQuadFx4 = S.DM._QuadMngr.Create(Vector3.Zero, 4f, 4f, S.GR._CollectedSpotFxTexture);
            _CollectQuadFx5 = S.DM._QuadMngr.Create(Vector3.Zero, 4f, 4f, S.GR._CollectedSpotFxTexture);
            _CollectQuadFx1.Material.renderState = RenderState.Transparent;
            _CollectQuadFx2.Material.renderState = RenderState.Transparent;
            _CollectQuadFx3.Material.renderState = RenderState.Transparent;
            _CollectQuadFx4.Material.renderState = RenderState.Transparent;
            _CollectQuadFx5.Material.renderState = RenderState.Transparent;
            _CollectQuadFx1.rotX = 90f;
            // Hidden and disabled until a collection happens.
            _CollectQuadFx1.visible = _CollectQuadFx1.enable = false;
            _CollectQuadFx2.rotX = 90f;
            _CollectQuadFx2.visible = _CollectQuadFx2.enable = false;
            _CollectQuadFx3.rotX = 90f;
            _CollectQuadFx3.visible = _CollectQuadFx3.enable = false;
            _CollectQuadFx4.rotX = 90f;
            _CollectQuadFx4.visible = _CollectQuadFx4.enable = false;
            _CollectQuadFx5.rotX = 90f;
            _CollectQuadFx5.visible = _CollectQuadFx5.enable = false;
            _QQuadModel.Enqueue(_CollectQuadFx1);
            _QQuadModel.Enqueue(_CollectQuadFx2);
            _QQuadModel.Enqueue(_CollectQuadFx3);
            _QQuadModel.Enqueue(_CollectQuadFx4);
            _QQuadModel.Enqueue(_CollectQuadFx5);


            QuadEntity qe = null;
            Emitter ecom = null;            
            ParticlesEntity emitter;

            // Marker on block 4, built like the frog markers but white.
            qe = S.DM._QuadMngr.Create(_GridMap._PathBlockList[4].WorldPosition, 5f, 5f, S.GR._CollectedSpotFxTexture);
            qe.posY += 2f;
            qe.rotX = 90f;
            qe.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4f, 4f, 4f),
                                                new Vector3(20f, 20f, 20f), new Vector3(0.02f, 0.02f, 0.02f), false, false, true, 0.02f));
            qe.Material.renderState = RenderState.Transparent;
            qe.Material.diffuseColor = Color.White.ToVector3();
            _QQuadModel.Enqueue(qe);


            // Particle settings: 128 particles, 96 emitted per second, each living 2000 ms. Size
            // goes from 2 to 0.8, colour from WhiteSmoke to Transparent and opacity from 1 to 0.5,
            // and the particles are billboarded.
            ecom = new Emitter();
            ecom.particlesVolume = 128;
            ecom.particleEmitsPerSec = 96;
            ecom.sizeStart = 2f;
            ecom.sizeEnd = 0.8f;
            ecom.colorStart = Color.WhiteSmoke;
            ecom.colorEnd = Color.Transparent;
            ecom.particleLifeMS = 2000;
            ecom.spreadRadius = 0.2f;
            ecom.speedStart = 0.001f;
            ecom.speedEnd = 0.002f;
            ecom.length = 5f;
            ecom.opacityStart = 1f;
            ecom.opacityEnd = 0.5f;
            ecom.billboarded = true;                        
            // Created at the origin, then scaled 20 times and moved onto block 4. It is lit by
            // ambient and all three directional lights and drawn transparent.
            emitter = S.DM._ParticleMngr.Create(ecom, Vector3.Zero, S.GR._BeeTexture,"p",true);
            emitter.Scale(20f, 20f, 20f);
            emitter.Position(_GridMap._PathBlockList[4].WorldPosition);
            emitter.Material.enabledLighting = true;
            emitter.Material.usePerPixelLighting = false;
            emitter.Material.affectedByAmbientLighting = true;
            emitter.Material.affectedByDirectionalLight1 = true;
            emitter.Material.affectedByDirectionalLight2 = true;
            emitter.Material.affectedByDirectionalLight3 = true;
            emitter.Material.renderState = RenderState.Transparent;
            ecom = null;
            _QPartModel.Enqueue(emitter);
        }

        /// <summary>
        /// Destroys every obstacle not already destroyed, stops the music, then lets the base class
        /// clean up. The _IsCleaned flag makes a second call return at once, which also guards
        /// against the list being null on a repeat call.
        /// </summary>
        public override void CleanUp()
        {
            if (_IsCleaned) return;

            if (__ObstacleModelList != null)
            {
                for (int i = 0; i < __ObstacleModelList.Count; i++)
                {
                    // Skips entries that are null or already destroyed. A spear removed in
                    // UpdateCollision is taken out of this list when it is destroyed, so it is not
                    // destroyed again here.
                    if (__ObstacleModelList[i] != null && !__ObstacleModelList[i].IsDestroyed)
                    {
                        __ObstacleModelList[i].Destroy();
                        __ObstacleModelList[i] = null;
                    }
                }
                __ObstacleModelList.Clear();
                // After this, UpdateEntities and UpdateCollision would fail on the null list, so
                // they must not run once the level is cleaned up.
                __ObstacleModelList = null;
            }

            _Level_MUSIK.Stop();
            _Level_MUSIK = null;

            // Base cleanup runs after the local teardown. The flag is set last, so the early
            // return only applies once everything has finished.
            base.CleanUp();
            _IsCleaned = true;
        }

        /// <summary>
        /// Resets the hero onto block 636 in the starting region 14, facing 270 at scale 0.1.
        /// Target, current and last queued blocks are all set to the same block, so no pending move
        /// survives a restart.
        /// </summary>
        public override void InitializePlayerPosition(HeroEntity pHero)
        {            
            _CurrentRegionID = 14;
            pHero._TargetBlock = _GridMap._PathBlockList[_StartIdx];
            pHero._CurrentBlock = _GridMap._PathBlockList[_StartIdx];
            pHero._LastQueBlock = _GridMap._PathBlockList[_StartIdx];
            pHero._HeroState = HeroState.IDLE;

            pHero._HeroModel.Scale(0.1f, 0.1f, 0.1f);
            pHero._HeroModel.rotY = 270f;
            // Positions the model on the block quad's position, not on the block's WorldPosition
            // used elsewhere.
            pHero._HeroModel.Position(pHero._CurrentBlock.BlockQuad.Position());

            pHero._HeroModel.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.Opaque;

            // On a restart with the side gates open, this closes them and shows the key again.
            // Every start therefore begins with the doors closed.
            if (_BouldersDoorOpen)
            {
                SpecialAction("CLOSE_BOULDERS_DOORS");
                _BouldersDoorOpen = false;
                _KeyModel.visible = true;
            }
        }

        /// <summary>
        /// Aims the free camera from 75 above and 75 behind (negative Z) the start block. It then
        /// turns it 11 steps left and 9 steps down with a rotation thrust of 2.
        /// </summary>
        public override void InitializeCameraPosition()
        {
            Vector3 v2 = _GridMap._PathBlockList[_StartIdx].WorldPosition;
            v2.Y += 75;
            v2.Z -= 75;
            S.DM._CameraFree.Reset();
            S.DM._CameraFree.SetDesiredPosition(v2);
            S.DM._CameraFree.RotationThrustAmount = 2.0f;
            S.DM._CameraFree.LookRotateLeft(11);
            S.DM._CameraFree.RotationThrustAmount = 2.0f;
            S.DM._CameraFree.LookRotateDownward(9);
        }

        /// <summary>
        /// Runs when the hero enters a block. Checks go in order: an 'X' block, then each
        /// uncollected frog, then region 11's switch, then region 12's spear triggers, then the
        /// exit on block 4. The first matching case returns, and the return value says whether the
        /// level handled the block.
        /// </summary>
        public override bool UpdateOnNewBlock(HeroEntity pHero)
        {
            // An 'X' block shows the Crock model next to the hero and calls ApplyDrying. No frog,
            // region or exit check runs after it.
            if (pHero._CurrentBlock.BlockType == 'X')
            {
                SpecialAction("SHOW_CROCK");
                pHero.ApplyDrying();
                return true;
            }

            // A frog is collected only while it is still visible, so walking onto block 127 again
            // after collection falls through to the checks below.
            if (pHero._CurrentBlock.IndexID == 127 && _SmallFrog5.visible)
            {
                S.GM._MyGame._PlayCampaignRoutine.AccumCollected(pHero,_SmallFrog5);
                _CollectQuadSpot5.visible = _CollectQuadSpot5.enable = false;
                // The burst takes the marker's colour, red here, so each collection flashes in its
                // frog's colour.
                CollectEffectS(_CollectQuadSpot5.Position(), _CollectQuadSpot5.Material.diffuseColor);
                return true;
            }
            else if (pHero._CurrentBlock.IndexID == 149 && _SmallFrog4.visible)
            {
                S.GM._MyGame._PlayCampaignRoutine.AccumCollected(pHero, _SmallFrog4);
                _CollectQuadSpot4.visible = _CollectQuadSpot4.enable = false;
                CollectEffectS(_CollectQuadSpot4.Position(), _CollectQuadSpot4.Material.diffuseColor);
                return true;
            }
            else if (pHero._CurrentBlock.IndexID == 453 && _SmallFrog3.visible)
            {
                S.GM._MyGame._PlayCampaignRoutine.AccumCollected(pHero, _SmallFrog3);
                _CollectQuadSpot3.visible = _CollectQuadSpot3.enable = false;
                CollectEffectS(_CollectQuadSpot3.Position(), _CollectQuadSpot3.Material.diffuseColor);
                return true;
            }
            else if (pHero._CurrentBlock.IndexID == 485 && _SmallFrog2.visible)
            {
                S.GM._MyGame._PlayCampaignRoutine.AccumCollected(pHero, _SmallFrog2);
                _CollectQuadSpot2.visible = _CollectQuadSpot2.enable = false;
                CollectEffectS(_CollectQuadSpot2.Position(), _CollectQuadSpot2.Material.diffuseColor);
                return true;
            }
            else if (pHero._CurrentBlock.IndexID == 543 && _SmallFrog1.visible)
            {
                S.GM._MyGame._PlayCampaignRoutine.AccumCollected(pHero, _SmallFrog1);
                _CollectQuadSpot1.visible = _CollectQuadSpot1.enable = false;
                CollectEffectS(_CollectQuadSpot1.Position(), _CollectQuadSpot1.Material.diffuseColor);
                return true;
            }
            else if (_CurrentRegionID == 11)
            {
                // Stepping on block 326 plays the switch sound and flips the gates each time. The
                // first visit opens them and a second visit closes them again. In region 11 every
                // block other than 326 returns false, so the exit check below is not reached from
                // there.
                if (pHero._CurrentBlock.IndexID == 326)
                {
                    S.GR._SND_Switch.Play();

                    if (!_BouldersDoorOpen)
                    {
                        SpecialAction("OPEN_BOULDERS_DOORS");
                        _BouldersDoorOpen = true;
                        _KeyModel.visible = false;
                    }
                    else
                    {
                        SpecialAction("CLOSE_BOULDERS_DOORS");
                        _BouldersDoorOpen = false;
                        _KeyModel.visible = true;
                    }
                    return true;
                }
                else return false;
            }
            else if (_CurrentRegionID == 12)
            {
                // Spear traps fire by direction and position. Moving 'U' through blocks 87 to 91
                // shoots spear 1 and 45 to 49 shoots spear 2. Moving 'D', the ranges are 73 to 77
                // and 31 to 35.
                if (pHero._CurrentDir == 'U')
                {
                    // Each entry into a block in range spawns a new pair of spears, so walking
                    // five blocks through a range can launch five pairs.
                    if (pHero._CurrentBlock.IndexID >= 87 && pHero._CurrentBlock.IndexID <= 91)
                        SpecialAction("SHOOT SPEAR 1");
                    if (pHero._CurrentBlock.IndexID >= 45 && pHero._CurrentBlock.IndexID <= 49)
                        SpecialAction("SHOOT SPEAR 2");
                }
                else if (pHero._CurrentDir == 'D')
                {
                    if (pHero._CurrentBlock.IndexID >= 73 && pHero._CurrentBlock.IndexID <= 77)
                        SpecialAction("SHOOT SPEAR 1");
                    if (pHero._CurrentBlock.IndexID >= 31 && pHero._CurrentBlock.IndexID <= 35)
                        SpecialAction("SHOOT SPEAR 2");
                }
                // Returns false even after launching spears, so spawning a spear does not count as
                // handling the block.
                return false;
            }
            else if (pHero._CurrentBlock.IndexID == 4)
            {
                // Block 4 completes the level and sends the hero into TRANSPORT_OUT. It is only
                // reached outside regions 11 and 12, because those branches return first.
                _LevelCompleted = true;
                S.GM._MyGame._PlayCampaignRoutine._HERO_PLAYER._HeroState = HeroState.TRANSPORT_OUT;
                S.GR._SND_WarpUp.Play();
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Plays a collection burst with the five pooled quads at pPosition, all tinted pColor and
        /// fully opaque. Each quad is stacked at its own height and size.
        /// </summary>
        private void CollectEffectS(Vector3 pPosition, Vector3 pColor)
        {
            _CollectQuadFx1.visible = _CollectQuadFx1.enable = true;
            _CollectQuadFx2.visible = _CollectQuadFx2.enable = true;
            _CollectQuadFx3.visible = _CollectQuadFx3.enable = true;
            _CollectQuadFx4.visible = _CollectQuadFx4.enable = true;
            _CollectQuadFx5.visible = _CollectQuadFx5.enable = true;

            // Clearing the component managers first drops any grow/shrink left from an earlier
            // burst, so components do not pile up when collections repeat.
            _CollectQuadFx1.ComponentMngr.Clear();
            _CollectQuadFx1.Material.diffuseColor = pColor;
            _CollectQuadFx1.Material.Opacity = 1f;
            _CollectQuadFx2.ComponentMngr.Clear();
            _CollectQuadFx2.Material.diffuseColor = pColor;
            _CollectQuadFx2.Material.Opacity = 1f;
            _CollectQuadFx3.ComponentMngr.Clear();
            _CollectQuadFx3.Material.diffuseColor = pColor;
            _CollectQuadFx3.Material.Opacity = 1f;
            _CollectQuadFx4.ComponentMngr.Clear();
            _CollectQuadFx4.Material.diffuseColor = pColor;
            _CollectQuadFx4.Material.Opacity = 1f;
            _CollectQuadFx5.ComponentMngr.Clear();
            _CollectQuadFx5.Material.diffuseColor = pColor;
            _CollectQuadFx5.Material.Opacity = 1f;

            // Heights and starting scales are 8 and 2, 16 and 4, 12 and 8, 18 and 16, and 22 and
            // 32, so the largest quad sits highest.
            _CollectQuadFx1.Position(pPosition);
            _CollectQuadFx1.posY += 8f;
            _CollectQuadFx1.Scale(2f, 2f, 2f);

            _CollectQuadFx2.Position(pPosition);
            _CollectQuadFx2.posY += 16f;
            _CollectQuadFx2.Scale(4f, 4f, 4f);

            _CollectQuadFx3.Position(pPosition);
            _CollectQuadFx3.posY += 12f;
            _CollectQuadFx3.Scale(8f, 8f, 8f);

            _CollectQuadFx4.Position(pPosition);
            _CollectQuadFx4.posY += 18f;
            _CollectQuadFx4.Scale(16f, 16f, 16f);

            _CollectQuadFx5.Position(pPosition);
            _CollectQuadFx5.posY += 22f;
            _CollectQuadFx5.Scale(32f, 32f, 32f);

            GrowShrinkComponent gs = null;

            // Each quad grows from its starting scale to a larger bound at a step of 0.02: 2 to
            // 15, 4 to 20, 8 to 25, 16 to 30 and 32 to 40. The starting value matches the scale
            // set above, so no quad jumps in size when the component takes over.
            gs = _CollectQuadFx1.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(2f, 2f, 2f),
                                                new Vector3(15f, 15f, 15f), new Vector3(0.02f, 0.02f, 0.02f), false, false, false, 0.02f)) as GrowShrinkComponent;
            // disableVisibilityOnGrow is set on every quad's component.
            gs.disableVisibilityOnGrow = true;

            gs = _CollectQuadFx2.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4f, 4f, 4f),
                                                new Vector3(20f, 20f, 20f), new Vector3(0.02f, 0.02f, 0.02f), false, false, false, 0.02f)) as GrowShrinkComponent;
            gs.disableVisibilityOnGrow = true;

            gs = _CollectQuadFx3.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(8f, 8f, 8f),
                                                new Vector3(25f, 25f, 25f), new Vector3(0.02f, 0.02f, 0.02f), false, false, false, 0.02f)) as GrowShrinkComponent;
            gs.disableVisibilityOnGrow = true;

            gs = _CollectQuadFx4.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(16f, 16f, 16f),
                                                new Vector3(30f, 30f, 30f), new Vector3(0.02f, 0.02f, 0.02f), false, false, false, 0.02f)) as GrowShrinkComponent;
            gs.disableVisibilityOnGrow = true;

            gs = _CollectQuadFx5.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(32f, 32f, 32f),
                                                new Vector3(40f, 40f, 40f), new Vector3(0.02f, 0.02f, 0.02f), false, false, false, 0.02f)) as GrowShrinkComponent;
            gs.disableVisibilityOnGrow = true;
        }

        /// <summary>
        /// Per-update animation for the hanging boulders. Tag-3 and tag-6 parents swing between the
        /// angle windows around 345 and 15. Pillars share the tags but are skipped because they are
        /// not parents.
        /// </summary>
        public override void UpdateEntities(HeroEntity pHero)
        {
            ModelEntity m = null;
            
            #region BOULDERHING ROTATE ANIM
            for (int i = 0; i < __ObstacleModelList.Count; i++)
            {
                m = __ObstacleModelList[i];
                                
                // Only tag 3 in this pass. The second loop repeats the same swing for tag 6.
                if ((int)m.TAG0 != 3) continue;

                // Pillars carry the same tag but have no children, so this skips them and leaves
                // only the boulders that own a stem and a pillar.
                if (!m.Relation.IsParent) continue;

                if ((int)m.TAG1 == 0)
                {
                    // TAG1 0 means moving down by 0.4 per update until rotZ lands between 344 and
                    // 346.
                    m.rotZ -= 0.4f;

                    // The 2-degree window is wider than the 0.4 step, so at least one update lands
                    // inside it. Once TAG1 turns 1, the next steps add 0.4 and look for the far
                    // window (14 to 16), so the direction cannot flip back at once.
                    if (m.rotZ < 346f && m.rotZ > 344f)
                    {
                        m.TAG1 = 1;
                    }
                }
                else
                {
                    // TAG1 1 means moving up by 0.4 per update until rotZ lands between 14 and 16.
                    m.rotZ += 0.4f;

                    if (m.rotZ > 14f && m.rotZ < 16f)
                    {
                        m.TAG1 = 0;
                    }
                }
            }

            for (int i = 0; i < __ObstacleModelList.Count; i++)
            {
                m = __ObstacleModelList[i];

                if ((int)m.TAG0 != 6) continue;

                if (!m.Relation.IsParent) continue;

                if ((int)m.TAG1 == 0)
                {
                    m.rotZ -= 0.4f;

                    if (m.rotZ < 346f && m.rotZ > 344f)
                    {
                        m.TAG1 = 1;
                    }
                }
                else
                {
                    m.rotZ += 0.4f;

                    if (m.rotZ > 14f && m.rotZ < 16f)
                    {
                        m.TAG1 = 0;
                    }
                }
            }
           #endregion 
        }

        /// <summary>
        /// Runs the hazard checks for the hero's current region only. It first removes spears that
        /// have finished their flight, then compares the hero's distance to every obstacle whose
        /// TAG0 equals the region. The first hit calls ApplyDrying and returns true. A region
        /// without a branch, such as 4, 7 or 13, always returns false.
        /// </summary>
        public override bool UpdateCollision(HeroEntity pHero)
        {
            ModelEntity m = null;

            //SPEAR DESTRUCTION
            if (__SpearModelList.Count > 0)
            {
                // Walks backward so that RemoveAt on entry i does not shift entries not yet
                // visited.
                for (int i = __SpearModelList.Count - 1; i >= 0; i--)
                {
                    MoveBackAndForth mover = __SpearModelList[i].ComponentMngr.GetComponent<MoveBackAndForth>();
                    // A spear is removed only when its position equals its mover's destination
                    // exactly. A spear that stops short of the destination stays in both lists.
                    if (mover.destination == __SpearModelList[i].Position())
                    {
                        // Takes the spear out of the obstacle list before destroying it, so
                        // CleanUp never sees a destroyed spear.
                        __ObstacleModelList.Remove(__SpearModelList[i]);
                        __SpearModelList[i].Destroy();
                        __SpearModelList[i] = null;
                        __SpearModelList.RemoveAt(i);
                    }
                }
            }

            // Region 12 tests everything tagged 12 within 10 units, which covers the caterpillars
            // and the spears, then tests spears again within 5. If nothing is hit, it falls
            // through to the final return false.
            if (_CurrentRegionID == 12)
            {                
                for (int i = 0; i < __ObstacleModelList.Count; i++)
                {
                    m = __ObstacleModelList[i];

                    if ((int)m.TAG0 != 12) continue;

                    // Distance is in world units from model position to model position. A
                    // caterpillar 9 units from the hero hits, one at 10 does not.
                    if (Math.Abs(Vector3.Distance(m.Position(), pHero._HeroModel.Position())) < 10)
                    {
                        pHero.ApplyDrying();
                        return true;
                    }
                }

                for (int i = 0; i < __SpearModelList.Count; i++)
                {
                    m = __SpearModelList[i];
                    
                    if (Math.Abs(Vector3.Distance(m.Position(), pHero._HeroModel.Position())) < 5)
                    {
                        pHero.ApplyDrying();
                        return true;
                    }
                }
            }
            else if (_CurrentRegionID == 1)
            {                
                // Region 1 checks bees and snakes tagged 1 within 10 units.
                for (int i = 0; i < __ObstacleModelList.Count; i++)
                {
                    m = __ObstacleModelList[i];
                      
                    if ((int)m.TAG0 != 1) continue;

                    if (Math.Abs(Vector3.Distance(m.Position(), pHero._HeroModel.Position())) < 10)
                    {
                        pHero.ApplyDrying();
                        return true;
                    }
                }
                return false;
            }
            else if (_CurrentRegionID == 2)
            {                
                // Region 2 uses a tighter radius of 8 for its snakes.
                for (int i = 0; i < __ObstacleModelList.Count; i++)
                {
                    m = __ObstacleModelList[i];
                    
                    if ((int)m.TAG0 != 2) continue;
                    
                    if (Math.Abs(Vector3.Distance(m.Position(), pHero._HeroModel.Position())) < 8)
                    {
                        pHero.ApplyDrying();
                        return true;
                    }
                }
                return false;
            }
            else if (_CurrentRegionID == 3)
            {                                
                for (int i = 0; i < __ObstacleModelList.Count; i++)
                {
                    m = __ObstacleModelList[i];
                    
                    if ((int)m.TAG0 != 3) continue;

                    // Skips the swinging boulder itself and keeps its pillar. The test is then
                    // made at the pillar's position with a radius of 12 inclusive, so a pillar
                    // exactly 12 away still hits.
                    if (m.Relation.IsParent) continue;

                    if (Math.Abs(Vector3.Distance(m.Position(), pHero._HeroModel.Position())) <= 12)
                    {
                        pHero.ApplyDrying();
                        return true;
                    }
                }
                return false;
            }
            else if (_CurrentRegionID == 5)
            {
                for (int i = 0; i < __ObstacleModelList.Count; i++)
                {
                    m = __ObstacleModelList[i];
                    
                    if ((int)m.TAG0 != 5) continue;
                    
                    if (Math.Abs(Vector3.Distance(m.Position(), pHero._HeroModel.Position())) < 8)
                    {
                        pHero.ApplyDrying();
                        return true;
                    }
                }
                return false;
            }
            else if (_CurrentRegionID == 6)
            {
                for (int i = 0; i < __ObstacleModelList.Count; i++)
                {
                    m = __ObstacleModelList[i];
                    
                    if ((int)m.TAG0 != 6) continue;

                    if (m.Relation.IsParent) continue;

                    // Same pillar-only test as region 3, for the tag-6 boulders.
                    if (Math.Abs(Vector3.Distance(m.Position(), pHero._HeroModel.Position())) <= 12)
                    {
                        pHero.ApplyDrying();
                        return true;
                    }
                }
                return false;
            }
            else if (_CurrentRegionID == 8)
            {
                for (int i = 0; i < __ObstacleModelList.Count; i++)
                {
                    m = __ObstacleModelList[i];

                    if ((int)m.TAG0 != 8) continue;

                    // Rolling boulders use an inclusive radius of 10 in regions 8 and 9.
                    if (Math.Abs(Vector3.Distance(m.Position(), pHero._HeroModel.Position())) <= 10)
                    {
                        pHero.ApplyDrying();
                        return true;
                    }
                }
                return false;
            }
            else if (_CurrentRegionID == 9)
            {
                for (int i = 0; i < __ObstacleModelList.Count; i++)
                {
                    m = __ObstacleModelList[i];

                    if ((int)m.TAG0 != 9) continue;

                    if (Math.Abs(Vector3.Distance(m.Position(), pHero._HeroModel.Position())) <= 10)
                    {
                        pHero.ApplyDrying();
                        return true;
                    }
                }
                return false;
            }
            else if (_CurrentRegionID == 10)
            {
                for (int i = 0; i < __ObstacleModelList.Count; i++)
                {
                    m = __ObstacleModelList[i];

                    if ((int)m.TAG0 != 10) continue;

                    // Region 10 uses a radius of 11, applied to the small boulders and the bees
                    // tagged 10.
                    if (Math.Abs(Vector3.Distance(m.Position(), pHero._HeroModel.Position())) < 11)
                    {
                        pHero.ApplyDrying();
                        return true;
                    }
                }
                return false;
            }
            else if (_CurrentRegionID == 11)
            {
                for (int i = 0; i < __ObstacleModelList.Count; i++)
                {
                    // Only the big snake carries tag 11. The switch on block 326 in the same
                    // region is handled by UpdateOnNewBlock, not here.
                    ModelEntity im = __ObstacleModelList[i];
                    int tag = (int)im.TAG0;
                    if (tag != 11) continue;
                    

                    if (Math.Abs(Vector3.Distance(im.Position(), pHero._HeroModel.Position())) < 10)
                    {
                        pHero.ApplyDrying();
                        return true;
                    }
                }
                return false;
            }
            else if (_CurrentRegionID == 14)
            {
                // Region 14, the starting region, checks the tag-14 bees within 10 units.
                for (int i = 0; i < __ObstacleModelList.Count; i++)
                {
                    m = __ObstacleModelList[i];

                    if ((int)m.TAG0 != 14) continue;

                    if (Math.Abs(Vector3.Distance(m.Position(), pHero._HeroModel.Position())) < 10)
                    {
                        pHero.ApplyDrying();
                        return true;
                    }
                }
                return false;
            }
            return false;
        }
        
        /// <summary>
        /// Carries out a named level command and returns an empty string. Any name not handled here
        /// throws, so callers must use exactly the spellings below, including the space in SHOOT
        /// SPEAR and the underscores elsewhere.
        /// </summary>
        public override string SpecialAction(string pAction)
        {
            ModelEntity m = null;

            // Spawns two spears at block 84 flying to block 80, one at speed 2 and one at 1.5, so
            // they arrive one after the other. Both are tagged 12 and added to both lists, so
            // region 12 tests them until UpdateCollision removes them at their destination.
            if (pAction == "SHOOT SPEAR 1")
            {
                m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
                m.SetMaterialSettingToAllGroup(S.GR._CaterPiTexture, true);
                m.TAG0 = 12;
                __ObstacleModelList.Add(m);

                m.Scale(0.08f, 0.08f, 0.08f);

                m.Position(_GridMap._PathBlockList[84].WorldPosition);
                m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[84].WorldPosition, _GridMap._PathBlockList[80].WorldPosition
                                                                , new Vector3(0f, 90f, 0f), new Vector3(0f, 270f, 0f), 2f, 0, 1f));
                m.SetMaterialSettingToAllGroupCastShadow(true);
                __SpearModelList.Add(m);

                m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
                m.SetMaterialSettingToAllGroup(S.GR._CaterPiTexture, true);
                m.TAG0 = 12;
                __ObstacleModelList.Add(m);

                m.Scale(0.08f, 0.08f, 0.08f);

                m.Position(_GridMap._PathBlockList[84].WorldPosition);
                m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[84].WorldPosition, _GridMap._PathBlockList[80].WorldPosition
                                                                , new Vector3(0f, 90f, 0f), new Vector3(0f, 270f, 0f), 1.5f, 0, 1f));
                m.SetMaterialSettingToAllGroupCastShadow(true);
                __SpearModelList.Add(m);

                return "";
            }
            else if (pAction == "SHOOT SPEAR 2")
            {
                m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
                m.SetMaterialSettingToAllGroup(S.GR._CaterPiTexture, true);
                m.TAG0 = 12;
                __ObstacleModelList.Add(m);

                m.Scale(0.08f, 0.08f, 0.08f);

                m.Position(_GridMap._PathBlockList[42].WorldPosition);
                m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[42].WorldPosition, _GridMap._PathBlockList[38].WorldPosition
                                                                , new Vector3(0f, 90f, 0f), new Vector3(0f, 270f, 0f), 2f, 0, 1f));
                m.SetMaterialSettingToAllGroupCastShadow(true);
                __SpearModelList.Add(m);

                m = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
                m.SetMaterialSettingToAllGroup(S.GR._CaterPiTexture, true);
                m.TAG0 = 12;
                __ObstacleModelList.Add(m);

                m.Scale(0.08f, 0.08f, 0.08f);

                m.Position(_GridMap._PathBlockList[42].WorldPosition);
                m.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[42].WorldPosition, _GridMap._PathBlockList[38].WorldPosition
                                                                , new Vector3(0f, 90f, 0f), new Vector3(0f, 270f, 0f), 1.5f, 0, 1f));
                m.SetMaterialSettingToAllGroupCastShadow(true);
                __SpearModelList.Add(m);
                return "";
            }
            else if (pAction == "SHOW_CROCK")
            {
                // Reads the hero's direction and X position before moving the model. The model
                // appears on the hero's target block, 30 higher, restarting its EATME loop.
                char tempDir = S.DM._MyGame._PlayCampaignRoutine._HERO_PLAYER._CurrentDir;
                float tPX = S.DM._MyGame._PlayCampaignRoutine._HERO_PLAYER._HeroModel.posX;
                _CrockModel.Animation.SetAction("EATME");
                _CrockModel.Animation.LoopBackAndForth = true;
                _CrockModel.visible = _CrockModel.enable = true;
                _CrockModel.Position(S.DM._MyGame._PlayCampaignRoutine._HERO_PLAYER._TargetBlock.WorldPosition);
                _CrockModel.posY += 30;
                // Moving up or down, the side is chosen by the hero's X sign. At X 0 or above the
                // model sits 10 to the right facing 90, otherwise 10 to the left facing 270.
                // Moving 'L' always uses the right side, 'R' the left. Any other direction leaves
                // it centred with its previous rotY.
                if (tempDir == 'U' || tempDir == 'D')
                {
                    if (tPX >= 0)
                    {
                        _CrockModel.rotY = 90;
                        _CrockModel.posX += 10;

                    }
                    else
                    {
                        _CrockModel.rotY = 270;
                        _CrockModel.posX -= 10;
                    }
                }
                else if (tempDir == 'L')
                {
                    _CrockModel.rotY = 90;
                    _CrockModel.posX += 10;
                }
                else if (tempDir == 'R')
                {
                    _CrockModel.rotY = 270;
                    _CrockModel.posX -= 10;
                }                
                return "";
            }
            else if (pAction == "HIDE_CROCK")
            {
                // Hides and disables the model without moving it. The next SHOW_CROCK places it
                // again.
                _CrockModel.visible = _CrockModel.enable = false;
                return "";           
            }
            else if (pAction == "OPEN_BOULDERS_DOORS")
            {
                // Opens both side corridors and closes blocks 475 and 512 on the left and 463 and
                // 500 on the right. Region 1's entry blocks close while the corridors open.
                _GridMap._PathBlockList[445].IsOpen = true;
                _GridMap._PathBlockList[482].IsOpen = true;
                _GridMap._PathBlockList[519].IsOpen = true;
                _GridMap._PathBlockList[475].IsOpen = false;
                _GridMap._PathBlockList[512].IsOpen = false;
                // Moves gate A from 10 to 48 below its block, and gate B from 48 below back to
                // block height, so the visible barrier switches to the other gate.
                _GateLeftA.posY -= 38;
                _GateLeftB.posY += 48;
                _GridMap._PathBlockList[419].IsOpen = true;
                _GridMap._PathBlockList[456].IsOpen = true;
                _GridMap._PathBlockList[493].IsOpen = true;
                _GridMap._PathBlockList[463].IsOpen = false;
                _GridMap._PathBlockList[500].IsOpen = false;
                _GateRightA.posY -= 38;
                _GateRightB.posY += 48;
                return "";
            }
            else if (pAction == "CLOSE_BOULDERS_DOORS")
            {
                // Exact inverse of OPEN_BOULDERS_DOORS. Running it without a matching open would
                // push the gates 38 and 48 past their starting heights, which is why every caller
                // checks _BouldersDoorOpen first.
                _GridMap._PathBlockList[445].IsOpen = false;
                _GridMap._PathBlockList[482].IsOpen = false;
                _GridMap._PathBlockList[519].IsOpen = false;
                _GridMap._PathBlockList[475].IsOpen = true;
                _GridMap._PathBlockList[512].IsOpen = true;
                _GateLeftA.posY += 38;
                _GateLeftB.posY -= 48;

                _GridMap._PathBlockList[419].IsOpen = false;
                _GridMap._PathBlockList[456].IsOpen = false;
                _GridMap._PathBlockList[493].IsOpen = false;
                _GridMap._PathBlockList[463].IsOpen = true;
                _GridMap._PathBlockList[500].IsOpen = true;
                _GateRightA.posY += 38;
                _GateRightB.posY -= 48;

                return "";
            }
            else if (pAction == "OPEN_ENDDOOR")
            {
                // Reopens blocks 8, 7 and 6, closed since DoItemsMarker, and drops the last gate
                // by 48. Nothing here closes them again.
                _GridMap._PathBlockList[8].IsOpen = true;
                _GridMap._PathBlockList[7].IsOpen = true;
                _GridMap._PathBlockList[6].IsOpen = true;
                _GateLast.posY -= 48;
                return "";
            }

            // Reached only by an unknown command name. The message includes that name.
            throw new Exception(pAction + " | SpecialRoutine : Invalid action command");
        }

    }
}
