/*
 * Builds one playable level on a grid of path blocks and reacts when the hero steps onto a block.
 * The constructor closes three blocks, loads the terrain, bedrock and water models, places five
 * tinted frog collectables with glowing ground spots, a hidden crocodile and an end gate, prepares
 * five reusable burst quads and a particle swarm at the goal, and then starts the music. Every
 * entity it creates is enqueued into the base class's map, quad or particle queues.
 * UpdateOnNewBlock picks one outcome by block type or index, and SpecialAction handles three
 * string commands that show or hide the crocodile and open the end door. CleanUp runs once and
 * releases references.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using FENREVIA.Content.Texture;
using FENREVIA.Content.Mesh;
using FENREVIA.D3D;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Model;
using FENREVIA.D3D.Camera;
using FENREVIA.D3D.Quad;
using FENREVIA.D3D.Particles;
using FENREVIA.D3D.Entity;
using FENREVIA.Components.Core;
using FENREVIA.Components;

namespace ZGDKWIN
{
    /// <summary>
    /// Fills the BaseGameLevel fields _GridMap, _QMapMesh, _QMapModel, _QQuadModel, _QPartModel,
    /// _Level_MUSIK, _LevelCompleted and _CurrentRegionID, and overrides its player, camera, block,
    /// collision, cleanup and action hooks.
    /// </summary>
    public class Level1 : BaseGameLevel
    {
        // vars
        private ModelEntity _SmallFrog1;
        /// <summary>
        /// The frogs stand on path blocks 20, 16, 41, 45 and 50, in field order from 1 to 5.
        /// UpdateOnNewBlock offers a frog for collection only while its visible flag is true.
        /// </summary>
        private ModelEntity _SmallFrog2;
        private ModelEntity _SmallFrog3;
        private ModelEntity _SmallFrog4;
        private ModelEntity _SmallFrog5;
        /// <summary>
        /// Each spot is a flat glowing marker on the same block as the frog with the same number,
        /// and uses the same tint. Collecting the frog hides and disables its spot, and the spot's
        /// position and color then seed the burst effect.
        /// </summary>
        private QuadEntity _CollectQuadSpot1;
        private QuadEntity _CollectQuadSpot2;
        private QuadEntity _CollectQuadSpot3;
        private QuadEntity _CollectQuadSpot4;
        private QuadEntity _CollectQuadSpot5;
        /// <summary>
        /// These five burst quads are shared by every pickup. CollectEffectS resets and restarts
        /// all five each time, so a pickup made while a burst is still playing restarts that burst
        /// at the new spot.
        /// </summary>
        private QuadEntity _CollectQuadFx1;
        private QuadEntity _CollectQuadFx2;
        private QuadEntity _CollectQuadFx3;
        private QuadEntity _CollectQuadFx4;
        private QuadEntity _CollectQuadFx5;
        /// <summary>
        /// Created hidden and disabled. SpecialAction shows it near the hero when the hero lands on
        /// an 'X' block and can hide it again.
        /// </summary>
        private ModelEntity _Crock0;
        /// <summary>
        /// Placed at block 12, one of the three blocks closed at start. OPEN_ENDDOOR lowers it.
        /// </summary>
        private ModelEntity _GateEnd;
        /// <summary>
        /// Index into _GridMap._PathBlockList of the block where the hero starts and around which
        /// the camera is placed. It must be a valid index for that list.
        /// </summary>
        private int _StartIdx = 35;
        /// <summary>
        /// Set by the first CleanUp call, so any later call returns before it touches the music
        /// field, which is null by then, or runs base.CleanUp a second time.
        /// </summary>
        private bool _IsCleaned = false;

        // constructor
        public Level1(int levelID, 
                        int height, 
                        int size,
                        Vector2 posOffset,
                        bool swYtoZ) : base(levelID, height, size, posOffset, swYtoZ)
        {
            // The base constructor runs before this body, so _GridMap is already available to the
            // loaders that read block positions. The music is started only after every entity has
            // been queued.
            DoItemsMarker();
            LoadLevelMap();
            LoadLevelEntites();
            LoadLevelFx();

            // Keeps the shared background sound instance in the base field so that CleanUp can
            // stop it later.
            _Level_MUSIK = S.GR._SND_BG1_Instance;
            _Level_MUSIK.Play();
        }

        private void DoItemsMarker()
        {
            // Blocks 11 to 13 surround the end gate at block 12. They stay closed until
            // SpecialAction("OPEN_ENDDOOR") sets the same three blocks open again.
            _GridMap._PathBlockList[11].IsOpen = false;
            _GridMap._PathBlockList[12].IsOpen = false;
            _GridMap._PathBlockList[13].IsOpen = false;
        }

        private void LoadLevelMap()
        {
            // Level Mesh
            MeshContent levelMapMesh = S.DM._MeshMngr.Load(MeshFileFormat.CUSTOM,
                                                            "Content/Content/Levels/Level1/Level01.xnb",
                                                            VertexType.POSITION_NORMAL_TEXTURE,
                                                            MeshGroupType.ONLY_ONE_GROUP,
                                                            MeshBufferType.OPTIMIZED,
                                                            false);
            // The terrain model is created at the origin. The turn of 180 degrees around Y and the
            // uniform 0.1 scale below fit the loaded mesh to the grid's world positions.
            ModelEntity levelMapModel = S.DM._Device.D3DMngr.ModelMngr.Create(levelMapMesh,
                                                                            "",
                                                                            Vector3.Zero);
            levelMapModel.rotY = 180;
            levelMapModel.Scale(0.1f, 0.1f, 0.1f);
            // HARD frustum culling is added to the terrain, as it is to the frogs below.
            levelMapModel.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.HARD));

            // Do normal mapping for colored shading in level mesh
            for (int i = 0; i < levelMapModel.GroupCount; i++)
            {
                // Each mesh group is styled through its first material only. Every group starts
                // with a LawnGreen diffuse color, and then exactly one of three paths applies: the
                // group named "Plant" gets the plant texture, no culling, per-pixel lighting and
                // plain green; any other group with a texture gets the normal-map shadow effect; a
                // group without a texture keeps LawnGreen and its default material.
                Material   mat = levelMapModel.GetMeshGroup(i).GetMaterial(0);
                ModelMeshGroup meshGrp = levelMapModel.GetMeshGroup(i);
                mat.diffuseColor = Color.LawnGreen.ToVector3();
       
                // The name check comes before the texture check, so the Plant group takes this
                // branch and never gets the normal-map effect, whatever texture it carries.
                if (levelMapModel.GetMeshGroup(i).Name == "Plant")
                {
                    mat.textureContent0 = S.GR._PlantDiffuse;
                    mat.renderState = RenderState.CULL_NONE;
                    mat.usePerPixelLighting = true;
                    mat.diffuseColor = Color.Green.ToVector3();
                }

                else if (mat.textureContent0 != null)
                {                
                    // Holds the diffuse and normal map pair for this group and is attached as
                    // effectObjectTag, beside the effect and its parameter delegate.
                    ColorMap pixObj = new ColorMap();

                    mat.CustomEffect.enabled = true;
                    mat.CustomEffect.customEffectContent = S.FX._NormalmapShadow_Effect;
                    mat.CustomEffect.customEffectMode = EntityCustomEffectMode.PURE_EFFECT;
                    mat.CustomEffect.effectParamsDelegate = S.FX.NormalMapShadow_EffectsDelegate;
                    mat.CustomEffect.effectObjectTag = pixObj;
                    mat.CustomEffect.revertRenderStateAfterDraw = true;
                    // Only groups that take the normal-map effect are set to cast and receive
                    // shadows.
                    levelMapModel.GetMeshGroup(i).castShadow = true;
                    levelMapModel.GetMeshGroup(i).receiveShadow = true;

                    // The diffuse map is taken from the group's own first texture, so only the
                    // normal map has to be chosen below.
                    pixObj._DiffuseMap = mat.textureContent0.GetTexture(0) as Texture;

                    // The name of the group's texture selects the matching normal map. Only four
                    // names are known here; for example, a group textured "Rock01" gets
                    // _ROCK01_Norm, while any other textured group throws while the level is being
                    // built. A texture added to the level mesh therefore needs its own branch in
                    // this chain.
                    if (mat.textureContent0.name == "EG_WHOLE")
                    {
                        pixObj._NormapMap = S.GR._GRASS_Norm.GetTexture(0) as Texture;
                    }
                    else if (mat.textureContent0.name == "EG_B_TOP_JPG")
                    {
                        pixObj._NormapMap = S.GR._EG_B_Top_Norm.GetTexture(0) as Texture;
                    }
                    else if (mat.textureContent0.name == "EG_B_BOTTOM_JPG")
                    {
                        pixObj._NormapMap = S.GR._EG_B_Bot_Norm.GetTexture(0) as Texture;
                    }
                    else if (mat.textureContent0.name == "Rock01")
                    {
                        pixObj._NormapMap = S.GR._ROCK01_Norm.GetTexture(0) as Texture;
                    }
                    else
                        throw new Exception("NO TEXTURE!!!!");
               }
            }
            // The mesh goes into its own queue as well as the model queue, so the base level holds
            // both the loaded content and the entity made from it.
            _QMapMesh.Enqueue(levelMapMesh);
            _QMapModel.Enqueue(levelMapModel);
            
            // Bedrocks
            ModelEntity bedrocksModel = S.DM._Device.D3DMngr.ModelMngr.Create(S.GR._BedRocksMesh, "", Vector3.Zero);
            bedrocksModel.Scale(2f, 2f, 2f);
            bedrocksModel.GetMeshGroup(0).GetMaterial(0).usePerPixelLighting = false;
            bedrocksModel.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight1 = false;
            _QMapModel.Enqueue(bedrocksModel);

            // Water
            ModelEntity waterModel = S.DM._Device.D3DMngr.ModelMngr.Create(S.GR._WaterMesh, "", Vector3.Zero);
            waterModel.Scale(8f, 8f, 8f);
            waterModel.posY = 13;
            waterModel.rotX = 90;
            ColorMap objWaterObj = new ColorMap();
            objWaterObj._DiffuseMap = S.GR._WaterTexture.GetTexture(0) as Texture2D;
            objWaterObj._NormapMap = S.GR._WaterNorm.GetTexture(0) as Texture2D;
            Material objWaterMat = waterModel.GetMeshGroup(0).GetMaterial(0);
            objWaterMat.renderState = RenderState.ALPHA_BLEND;
            objWaterMat.CustomEffect.enabled = true;
            objWaterMat.CustomEffect.customEffectContent = S.DM._MyGame._GamePlayResources._WaterEffect;
            objWaterMat.CustomEffect.customEffectMode = EntityCustomEffectMode.PURE_EFFECT;
            objWaterMat.CustomEffect.effectParamsDelegate = S.FX.WaterFx_Delegate;
            objWaterMat.CustomEffect.effectObjectTag = objWaterObj;
            _QMapModel.Enqueue(waterModel);
        }

        private void LoadLevelEntites()
        {
            // Jumping Frog // Main
            _SmallFrog1 = S.DM._ModelMngr.Create(S.GR._FrogMesh);            
            // Each frog stands at its block's world position. UpdateOnNewBlock checks the same
            // index, so a frog's block here and the index there must be changed together.
            _SmallFrog1.Position(_GridMap._PathBlockList[20].WorldPosition);
            // The frog block below repeats for frogs 2 to 5, changing only the block, the tint and
            // the last RotationComponent argument, which is true for frogs 1, 2 and 5 and false
            // for 3 and 4. The white texture is tinted through the diffuse color of the first
            // material, here pink.
            _SmallFrog1.Scale(0.05f, 0.05f, 0.05f);
            _SmallFrog1.Animation.SetAction("JUMPLOOP");
            _SmallFrog1.SetMaterialSettingToAllGroup(S.GR._FrogWhtTexture, true);
            _SmallFrog1.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Pink.ToVector3();
            _SmallFrog1.SetMaterialSettingToAllGroupCastShadow(true);
            _SmallFrog1.ComponentMngr.AddComponent(new RotationComponent(0f, 0.1f, 0f, true));
            _SmallFrog1.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.HARD));

            // Main Collectable
            _CollectQuadSpot1 = S.DM._QuadMngr.Create(_GridMap._PathBlockList[20].WorldPosition,
                                                            5f,
                                                            5f,
                                                            S.GR._CollectedSpotFxTexture);
            // Lifts the spot 2 units above the block and turns it 90 degrees around X to lie flat.
            // CollectEffectS later builds on this raised position.
            _CollectQuadSpot1.posY += 2;
            _CollectQuadSpot1.rotX = 90;
            // Loops the spot's scale between 4 and 20 in steps of 0.02. Every spot and the goal
            // marker use the same arguments.
            _CollectQuadSpot1.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4f, 4f, 4f),
                                                                                 new Vector3(20f, 20f, 20f),
                                                                                 new Vector3(0.02f, 0.02f, 0.02f),
                                                                                 false,
                                                                                 false,
                                                                                 true));
            // Alpha blending lets the glow texture show the ground beneath it, and the tint
            // matches the frog's color.
            _CollectQuadSpot1.Material.renderState = RenderState.ALPHA_BLEND;
            _CollectQuadSpot1.Material.diffuseColor = Color.Pink.ToVector3();

            // Little Frog Collectables
            _SmallFrog2 = S.DM._ModelMngr.Create(S.GR._FrogMesh);
            _SmallFrog2.Position(_GridMap._PathBlockList[16].WorldPosition);
            _SmallFrog2.Scale(0.05f, 0.05f, 0.05f);
            _SmallFrog2.Animation.SetAction("JUMPLOOP");
            _SmallFrog2.SetMaterialSettingToAllGroup(S.GR._FrogWhtTexture, true);
            _SmallFrog2.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Green.ToVector3();
            _SmallFrog2.SetMaterialSettingToAllGroupCastShadow(true);
            _SmallFrog2.ComponentMngr.AddComponent(new RotationComponent(0f, 0.1f, 0f, true));
            _SmallFrog2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.HARD));
            // Main Collectable
            _CollectQuadSpot2 = S.DM._QuadMngr.Create(_GridMap._PathBlockList[16].WorldPosition,
                                                            5f,
                                                            5f,
                                                            S.GR._CollectedSpotFxTexture);
            _CollectQuadSpot2.posY += 2;
            _CollectQuadSpot2.rotX = 90;
            _CollectQuadSpot2.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4f, 4f, 4f),
                                                                                 new Vector3(20f, 20f, 20f),
                                                                                 new Vector3(0.02f, 0.02f, 0.02f),
                                                                                 false,
                                                                                 false,
                                                                                 true));
            _CollectQuadSpot2.Material.renderState = RenderState.ALPHA_BLEND;
            _CollectQuadSpot2.Material.diffuseColor = Color.Green.ToVector3();

            // Frog 3 is blue on block 41. Unlike the others, its spot quad is created at 4 by 4
            // rather than 5 by 5.
            _SmallFrog3 = S.DM._ModelMngr.Create(S.GR._FrogMesh);
            _SmallFrog3.Position(_GridMap._PathBlockList[41].WorldPosition);
            _SmallFrog3.Scale(0.05f, 0.05f, 0.05f);
            _SmallFrog3.Animation.SetAction("JUMPLOOP");
            _SmallFrog3.SetMaterialSettingToAllGroup(S.GR._FrogWhtTexture, true);
            _SmallFrog3.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Blue.ToVector3();
            _SmallFrog3.SetMaterialSettingToAllGroupCastShadow(true);
            _SmallFrog3.ComponentMngr.AddComponent(new RotationComponent(0f, 0.1f, 0f, false));
            _SmallFrog3.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.HARD));
            _CollectQuadSpot3 = S.DM._QuadMngr.Create(_GridMap._PathBlockList[41].WorldPosition,
                                                            4f,
                                                            4f,
                                                            S.GR._CollectedSpotFxTexture);
            _CollectQuadSpot3.posY += 2;
            _CollectQuadSpot3.rotX = 90;
            _CollectQuadSpot3.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4f, 4f, 4f),
                                                                                 new Vector3(20f, 20f, 20f),
                                                                                 new Vector3(0.02f, 0.02f, 0.02f),
                                                                                 false,
                                                                                 false,
                                                                                 true));
            _CollectQuadSpot3.Material.renderState = RenderState.ALPHA_BLEND;
            _CollectQuadSpot3.Material.diffuseColor = Color.Blue.ToVector3();

            _SmallFrog4 = S.DM._ModelMngr.Create(S.GR._FrogMesh);
            _SmallFrog4.Position(_GridMap._PathBlockList[45].WorldPosition);
            _SmallFrog4.Scale(0.05f, 0.05f, 0.05f);
            _SmallFrog4.Animation.SetAction("JUMPLOOP");
            _SmallFrog4.SetMaterialSettingToAllGroup(S.GR._FrogWhtTexture, true);
            _SmallFrog4.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Yellow.ToVector3();
            _SmallFrog4.SetMaterialSettingToAllGroupCastShadow(true);
            _SmallFrog4.ComponentMngr.AddComponent(new RotationComponent(0f, 0.1f, 0f, false));
            _SmallFrog4.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.HARD));
            _CollectQuadSpot4 = S.DM._QuadMngr.Create(_GridMap._PathBlockList[45].WorldPosition,
                                                            5f,
                                                            5f,
                                                            S.GR._CollectedSpotFxTexture);
            _CollectQuadSpot4.posY += 2;
            _CollectQuadSpot4.rotX = 90;
            _CollectQuadSpot4.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4f, 4f, 4f),
                                                                                 new Vector3(20f, 20f, 20f),
                                                                                 new Vector3(0.02f, 0.02f, 0.02f),
                                                                                 false,
                                                                                 false,
                                                                                 true));
            _CollectQuadSpot4.Material.renderState = RenderState.ALPHA_BLEND;
            _CollectQuadSpot4.Material.diffuseColor = Color.Yellow.ToVector3();

            _SmallFrog5 = S.DM._ModelMngr.Create(S.GR._FrogMesh);
            _SmallFrog5.Position(_GridMap._PathBlockList[50].WorldPosition);
            _SmallFrog5.Scale(0.05f, 0.05f, 0.05f);
            _SmallFrog5.Animation.SetAction("JUMPLOOP");
            _SmallFrog5.SetMaterialSettingToAllGroup(S.GR._FrogWhtTexture, true);
            _SmallFrog5.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Red.ToVector3();
            _SmallFrog5.SetMaterialSettingToAllGroupCastShadow(true);
            _SmallFrog5.ComponentMngr.AddComponent(new RotationComponent(0f, 0.1f, 0f, true));
            _SmallFrog5.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.HARD));        
            _CollectQuadSpot5 = S.DM._QuadMngr.Create(_GridMap._PathBlockList[50].WorldPosition,
                                                            5f,
                                                            5f,
                                                            S.GR._CollectedSpotFxTexture);
            _CollectQuadSpot5.posY += 2;
            _CollectQuadSpot5.rotX = 90;
            _CollectQuadSpot5.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4f, 4f, 4f),
                                                                                 new Vector3(20f, 20f, 20f),
                                                                                 new Vector3(0.02f, 0.02f, 0.02f),
                                                                                 false,
                                                                                 false,
                                                                                 true));
            _CollectQuadSpot5.Material.renderState = RenderState.ALPHA_BLEND;
            _CollectQuadSpot5.Material.diffuseColor = Color.Red.ToVector3();
  
            // queue
            _QMapModel.Enqueue(_SmallFrog1);
            // Frogs go into the model queue, and their spots into the quad queue.
            _QMapModel.Enqueue(_SmallFrog2);
            _QMapModel.Enqueue(_SmallFrog3);
            _QMapModel.Enqueue(_SmallFrog4);
            _QMapModel.Enqueue(_SmallFrog5);
            _QQuadModel.Enqueue(_CollectQuadSpot1);
            _QQuadModel.Enqueue(_CollectQuadSpot2);
            _QQuadModel.Enqueue(_CollectQuadSpot3);
            _QQuadModel.Enqueue(_CollectQuadSpot4);
            _QQuadModel.Enqueue(_CollectQuadSpot5);

            // crock
            _Crock0 = S.DM._Device.D3DMngr.ModelMngr.Create(S.GR._CrockMesh);
            _Crock0.SetMaterialSettingToAllGroup(S.GR._CrockTexture, true);
            _Crock0.Animation.SetAction("EATME");
            _Crock0.Animation.LoopBackAndForth = true;
            _Crock0.Scale(0.15f, 0.15f, 0.35f);
            _Crock0.rotX = 270;
            _Crock0.rotY = 90;
            _Crock0.posY += 20f;
            // The chained assignment sets visible first and then copies the same false into
            // enable.
            _Crock0.enable = _Crock0.visible = false;
            _Crock0.SetMaterialSettingToAllGroupCastShadow(true);

            _QMapModel.Enqueue(_Crock0);

            // end gate
            _GateEnd = S.DM._ModelMngr.Create(S.GR._GateMesh);
            // The gate sits at block 12, sunk 10 units below the block's height.
            _GateEnd.Scale(0.4f, 0.3f, 0.4f);
            _GateEnd.Position(_GridMap._PathBlockList[12].WorldPosition);
            _GateEnd.posY -= 10f;
            _GateEnd.SetMaterialSettingToAllGroupCastShadow(true);
            // Fetches the texture by the same name, "EG_B_TOP_JPG", that the terrain loop maps to
            // a normal map, so the gate looks like the terrain blocks. Its tint is dark sea green.
            _GateEnd.GetMeshGroup(0).GetMaterial(0).textureContent0 = S.DM._TextureMngr.GetContent("EG_B_TOP_JPG");
            _GateEnd.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.DarkSeaGreen.ToVector3();

            _QMapModel.Enqueue(_GateEnd);
        }

        /// <summary>
        /// The five burst quads start at the origin, 4 by 4, alpha blended, lying flat, hidden and
        /// disabled. CollectEffectS moves them and turns them on.
        /// </summary>
        private void LoadLevelFx()
        {
            // Effects
            _CollectQuadFx1 = S.DM._QuadMngr.Create(Vector3.Zero,
                                                          4f,
                                                          4f,
                                                          S.GR._CollectedSpotFxTexture);
            _CollectQuadFx2 = S.DM._QuadMngr.Create(Vector3.Zero,
                                                          4f,
                                                          4f,
                                                          S.GR._CollectedSpotFxTexture);
            _CollectQuadFx3 = S.DM._QuadMngr.Create(Vector3.Zero,
                                                          4f,
                                                          4f,
                                                          S.GR._CollectedSpotFxTexture);
            _CollectQuadFx4 = S.DM._QuadMngr.Create(Vector3.Zero,
                                                          4f,
                                                          4f,
                                                          S.GR._CollectedSpotFxTexture);
            _CollectQuadFx5 = S.DM._QuadMngr.Create(Vector3.Zero,
                                                          4f,
                                                          4f,
                                                          S.GR._CollectedSpotFxTexture);
            _CollectQuadFx1.Material.renderState = RenderState.ALPHA_BLEND;
            _CollectQuadFx2.Material.renderState = RenderState.ALPHA_BLEND;
            _CollectQuadFx3.Material.renderState = RenderState.ALPHA_BLEND;
            _CollectQuadFx4.Material.renderState = RenderState.ALPHA_BLEND;
            _CollectQuadFx5.Material.renderState = RenderState.ALPHA_BLEND;
            _CollectQuadFx1.rotX = 90;
            _CollectQuadFx1.enable = _CollectQuadFx1.visible = false;
            _CollectQuadFx2.rotX = 90;
            _CollectQuadFx2.enable = _CollectQuadFx2.visible = false;
            _CollectQuadFx3.rotX = 90;
            _CollectQuadFx3.enable = _CollectQuadFx3.visible = false;
            _CollectQuadFx4.rotX = 90;
            _CollectQuadFx4.enable = _CollectQuadFx4.visible = false;
            _CollectQuadFx5.rotX = 90;
            _CollectQuadFx5.enable = _CollectQuadFx5.visible = false;
            _QQuadModel.Enqueue(_CollectQuadFx1);
            _QQuadModel.Enqueue(_CollectQuadFx2);
            _QQuadModel.Enqueue(_CollectQuadFx3);
            _QQuadModel.Enqueue(_CollectQuadFx4);
            _QQuadModel.Enqueue(_CollectQuadFx5);

            // show end point
            QuadEntity endGoal = S.DM._QuadMngr.Create(_GridMap._PathBlockList[2].WorldPosition,
                                                            5f,
                                                            5f,
                                                            S.GR._CollectedSpotFxTexture);
            // The goal marker is a white spot on block 2, the block that UpdateOnNewBlock treats
            // as the goal, with the same lift, flat turn and looping grow-shrink as the frog
            // spots.
            endGoal.posY += 2;
            endGoal.rotX = 90;
            endGoal.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4f, 4f, 4f),
                                                                                 new Vector3(20f, 20f, 20f),
                                                                                 new Vector3(0.02f, 0.02f, 0.02f),
                                                                                 false,
                                                                                 false,
                                                                                 true));
            endGoal.Material.renderState = RenderState.ALPHA_BLEND;
            endGoal.Material.diffuseColor = Color.White.ToVector3();
            _QQuadModel.Enqueue(endGoal);

            // PARTICLES
            Emitter objEmitter = new Emitter();
            {
                // Emitter settings for the swarm above the goal: 128 particles, 96 emitted per
                // second, each living 2000 ms, shrinking from size 2 to 0.8 and fading from
                // WhiteSmoke at full opacity toward transparent at half opacity.
                objEmitter.particlesVolume        = 128;
                objEmitter.particleEmitsPerSec    = 96;
                objEmitter.sizeStart              = 2f;
                objEmitter.sizeEnd                = 0.8f;
                objEmitter.colorStart             = Color.WhiteSmoke;
                objEmitter.colorEnd               = Color.Transparent;
                objEmitter.particleLifeMS         = 2000;
                objEmitter.spreadRadius           = 0.2f;
                objEmitter.speedStart             = 0.001f;
                objEmitter.speedEnd               = 0.002f;
                objEmitter.length                 = 5;
                objEmitter.opacityStart           = 1;
                objEmitter.opacityEnd             = 0.5f;
                objEmitter.billboarded            = true;
            }

            // create particle entities
            ParticlesEntity beeParticle = S.DM._ParticleMngr.Create(objEmitter, 
                                                                    Vector3.Zero, 
                                                                    S.GR._BeeTexture,
                                                                    "p", 
                                                                    true);
            // The swarm uses the bee texture, is scaled by 20 and is placed on block 2 with the
            // goal marker. Its material takes ambient light and all three directional lights,
            // without per-pixel lighting.
            beeParticle.Scale(20f, 20f, 20f);
            beeParticle.Position(_GridMap._PathBlockList[2].WorldPosition);
            beeParticle.Material.enabledLighting = true;
            beeParticle.Material.usePerPixelLighting = false;
            beeParticle.Material.affectedByAmbientLighting = true;
            beeParticle.Material.affectedByDirectionalLight1 = true;
            beeParticle.Material.affectedByDirectionalLight2 = true;
            beeParticle.Material.affectedByDirectionalLight3 = true;
            beeParticle.Material.renderState = RenderState.ALPHA_BLEND;
            objEmitter = null;
            _QPartModel.Enqueue(beeParticle);
        }

        // helper
        private void CollectEffectS(Vector3 pPosition, Vector3 pColor)
        {
            // A single chained assignment makes all five burst quads visible and enabled together.
            _CollectQuadFx1.visible = _CollectQuadFx1.enable =
                _CollectQuadFx2.visible = _CollectQuadFx2.enable =
                _CollectQuadFx3.visible = _CollectQuadFx3.enable =
                _CollectQuadFx4.visible = _CollectQuadFx4.enable =
                _CollectQuadFx5.visible = _CollectQuadFx5.enable = true;

            // Clearing first removes the grow-shrink component from the previous burst, so that a
            // restart does not stack a second component. Opacity is reset to 1, and the tint comes
            // from the spot just collected.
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

            // The quads are stacked above the spot at +8, +16, +12, +18 and +22, and scaled by 2,
            // 4, 8, 16 and 32. Because pPosition is the spot's position, which is already 2 above
            // the block, quad 1 on block 50 ends up 10 above that block.
            _CollectQuadFx1.Position(pPosition);
            _CollectQuadFx1.posY += 8;
            _CollectQuadFx1.Scale(2f, 2f, 2f);
            _CollectQuadFx2.Position(pPosition);
            _CollectQuadFx2.posY += 16f;
            _CollectQuadFx2.Scale(4f, 4f, 4f);
            _CollectQuadFx3.Position(pPosition);
            _CollectQuadFx3.posY += 12;
            _CollectQuadFx3.Scale(8f, 8f, 8f);
            _CollectQuadFx4.Position(pPosition);
            _CollectQuadFx4.posY += 18;
            _CollectQuadFx4.Scale(16f, 16f, 16f);
            _CollectQuadFx5.Position(pPosition);
            _CollectQuadFx5.posY += 22;
            _CollectQuadFx5.Scale(32f, 32f, 32f);
            GrowShrinkComponent objGSCompt = null;
            // Each grow-shrink starts at its quad's scale and grows in steps of 0.02 toward its
            // own maximum: 2 to 15, 4 to 20, 8 to 25, 16 to 30 and 32 to 40. All three flags are
            // false here, where the looping spots pass true for the last one.
            objGSCompt = _CollectQuadFx1.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(2f, 2f, 2f),
                                                                                 new Vector3(15f, 15f, 15f),
                                                                                 new Vector3(0.02f, 0.02f, 0.02f),
                                                                                 false,
                                                                                 false,
                                                                                 false)) as GrowShrinkComponent;
            // disableVisibilityOnGrow is set on every burst component and on none of the spot
            // components.
            objGSCompt.disableVisibilityOnGrow = true;
            objGSCompt = _CollectQuadFx2.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4f, 4f, 4f),
                                                                                 new Vector3(20f, 20f, 20f),
                                                                                 new Vector3(0.02f, 0.02f, 0.02f),
                                                                                 false,
                                                                                 false,
                                                                                 false)) as GrowShrinkComponent;
            objGSCompt.disableVisibilityOnGrow = true;
            objGSCompt = _CollectQuadFx3.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(8f, 8f, 8f),
                                                                                 new Vector3(25f, 25f, 25f),
                                                                                 new Vector3(0.02f, 0.02f, 0.02f),
                                                                                 false,
                                                                                 false,
                                                                                 false)) as GrowShrinkComponent;
            objGSCompt.disableVisibilityOnGrow = true;
            objGSCompt = _CollectQuadFx4.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(16f, 16f, 16f),
                                                                                 new Vector3(30f, 30f, 30f),
                                                                                 new Vector3(0.02f, 0.02f, 0.02f),
                                                                                 false,
                                                                                 false,
                                                                                 false)) as GrowShrinkComponent;
            objGSCompt.disableVisibilityOnGrow = true;
            objGSCompt = _CollectQuadFx5.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(32f, 32f, 32f),
                                                                                 new Vector3(40f, 40f, 40f),
                                                                                 new Vector3(0.02f, 0.02f, 0.02f),
                                                                                 false,
                                                                                 false,
                                                                                 false)) as GrowShrinkComponent;
            objGSCompt.disableVisibilityOnGrow = true;
        }

        public override void CleanUp()
        {
            // Returns at once on a repeat call.
            if (_IsCleaned) return;

            // Drops this level's references to the frogs, spots, burst quads and gate.
            _SmallFrog1 = null;
            _SmallFrog2 = null;
            _SmallFrog3 = null;
            _SmallFrog4 = null;
            _SmallFrog5 = null;
            _CollectQuadSpot1 = null;
            _CollectQuadSpot2 = null;
            _CollectQuadSpot3 = null;
            _CollectQuadSpot4 = null;
            _CollectQuadSpot5 = null;
            _CollectQuadFx1 = null;
            _CollectQuadFx2 = null;
            _CollectQuadFx3 = null;
            _CollectQuadFx4 = null;
            _CollectQuadFx5 = null;
            _GateEnd = null;

            // The music must be stopped before its field is cleared, because the stop call goes
            // through that same reference.
            _Level_MUSIK.Stop();
            _Level_MUSIK = null;
            _IsCleaned = true;
            // The base cleanup runs last, after this class's fields and the music have been
            // handled.
            base.CleanUp();
        }
        #region OVERRIDE(s)
        /// <summary>
        /// Sets the region to 1 and points the target, current and last-queued blocks at the start
        /// block, so the hero begins idle with no move pending. The model is scaled by 0.1, turned
        /// 90 degrees around Y, moved to the start block's quad and drawn with normal culling.
        /// </summary>
        public override void InitializePlayerPosition(HeroEntity pHero)
        {
            _CurrentRegionID = 1;
            pHero._TargetBlock = _GridMap._PathBlockList[_StartIdx];
            pHero._CurrentBlock = _GridMap._PathBlockList[_StartIdx];
            pHero._LastQueBlock = _GridMap._PathBlockList[_StartIdx];
            pHero._HeroState = HeroState.IDLE;
            pHero._HeroModel.Scale(0.1f, 0.1f, 0.1f);
            pHero._HeroModel.rotY = 90;
            pHero._HeroModel.Position(pHero._CurrentBlock.BlockQuad.Position());
            pHero._HeroModel.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.CULL_NORMAL;
        }

        public override void InitializeCameraPosition()
        {
            // The camera is placed 75 units above and 75 units toward negative Z from the start
            // block; a block at (10, 0, 40) gives (10, 75, -35).
            Vector3 objPosHolder;
            objPosHolder = _GridMap._PathBlockList[_StartIdx].WorldPosition;
            objPosHolder.Y += 75;
            objPosHolder.Z -= 75;

            // Resetting first makes the turns below start from the camera's default orientation.
            // The thrust amount is set to 2 before each turn, 11 to the left and then 9 downward.
            S.DM._CameraFree.Reset();
            S.DM._CameraFree.SetDesiredPosition(objPosHolder);
            S.DM._CameraFree.RotationThrustAmount = 2f;
            S.DM._CameraFree.LookRotateLeft(11);
            S.DM._CameraFree.RotationThrustAmount = 2f;
            S.DM._CameraFree.LookRotateDownward(9);
        }

        /// <summary>
        /// Returns true when the block the hero just entered triggered something, and false
        /// otherwise. Only the first matching branch runs. The 'X' type is tested first, so it wins
        /// over any index, and a frog's index counts only while that frog is still visible.
        /// </summary>
        public override bool UpdateOnNewBlock(HeroEntity pHero)
        {
            #region BLOCKTYPE "X"/DirtyPond
            // The hero's current block supplies both the index and the type tested below.
            int pBlockIndex = pHero._CurrentBlock.IndexID;
            if (pHero._CurrentBlock.BlockType == 'X')
            {
                // SHOW_CROCK reads the campaign's hero player, not pHero, for the block and
                // direction. Drying is then applied to pHero.
                SpecialAction("SHOW_CROCK");
                pHero.ApplyDrying();
                return true;
            }
            #endregion

            #region  COLLECTIBLE
            else if (pBlockIndex == 50 && _SmallFrog5.visible)
            {
                // The hero and the frog entity are passed to the campaign routine's collection
                // tally. The spot is then hidden, and its position and tint drive the burst.
                S.GM._MyGame._PlayCampaignRoutine.AccumCollected(pHero, _SmallFrog5);
                _CollectQuadSpot5.visible = _CollectQuadSpot5.enable = false;
                CollectEffectS(_CollectQuadSpot5.Position(), _CollectQuadSpot5.Material.diffuseColor);
                return true;
            }
            else if (pBlockIndex == 45 && _SmallFrog4.visible)
            {
                S.GM._MyGame._PlayCampaignRoutine.AccumCollected(pHero, _SmallFrog4);
                _CollectQuadSpot4.visible = _CollectQuadSpot4.enable = false;
                CollectEffectS(_CollectQuadSpot4.Position(), _CollectQuadSpot4.Material.diffuseColor);
                return true;
            }
            else if (pBlockIndex == 41 && _SmallFrog3.visible)
            {
                S.GM._MyGame._PlayCampaignRoutine.AccumCollected(pHero, _SmallFrog3);
                _CollectQuadSpot3.visible = _CollectQuadSpot3.enable = false;
                CollectEffectS(_CollectQuadSpot3.Position(), _CollectQuadSpot3.Material.diffuseColor);
                return true;
            }
            else if (pBlockIndex == 16 && _SmallFrog2.visible)
            {
                S.GM._MyGame._PlayCampaignRoutine.AccumCollected(pHero, _SmallFrog2);
                _CollectQuadSpot2.visible = _CollectQuadSpot2.enable = false;
                CollectEffectS(_CollectQuadSpot2.Position(), _CollectQuadSpot2.Material.diffuseColor);
                return true;
            }
            else if (pBlockIndex == 20 && _SmallFrog1.visible)
            {
                S.GM._MyGame._PlayCampaignRoutine.AccumCollected(pHero, _SmallFrog1);
                _CollectQuadSpot1.visible = _CollectQuadSpot1.enable = false;
                CollectEffectS(_CollectQuadSpot1.Position(), _CollectQuadSpot1.Material.diffuseColor);
                return true;
            }
            #endregion

            // goal
            else if (pBlockIndex == 2)
            {
                // Reaching block 2 marks the level complete, switches the campaign's hero player
                // to TRANSPORT_OUT and plays the warp sound. Nothing here checks how many frogs
                // were collected.
                _LevelCompleted = true;
                S.GM._MyGame._PlayCampaignRoutine._HERO_PLAYER._HeroState = HeroState.TRANSPORT_OUT;
                S.GR._SND_WarpUp.Play();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Per-frame motion in this level comes from the components attached during loading, so
        /// this override does nothing.
        /// </summary>
        public override void UpdateEntities(HeroEntity pHero)
        {
        }

        public override bool UpdateCollision(HeroEntity pHero)
        {
            // This level reports no collisions of its own.
            return false;
        }
        
        /// <summary>
        /// Accepts exactly three commands, each returning an empty string. Any other string throws
        /// an exception whose message includes the command.
        /// </summary>
        public override string SpecialAction(string pAction)
        {
            if (pAction == "SHOW_CROCK")
            {
                // The direction and X position are read from the campaign's hero player to choose
                // the side on which the crocodile appears.
                char pDirection = S.DM._MyGame._PlayCampaignRoutine._HERO_PLAYER._CurrentDir;
                float posX = S.DM._MyGame._PlayCampaignRoutine._HERO_PLAYER._HeroModel.posX;
                // The animation is reset each time the crocodile is shown. The crocodile is then
                // placed 30 units above the hero's current block.
                _Crock0.Animation.SetAction("EATME");
                _Crock0.Animation.LoopBackAndForth = true;
                _Crock0.visible = _Crock0.enable = true;
                _Crock0.Position(S.DM._MyGame._PlayCampaignRoutine._HERO_PLAYER._CurrentBlock.WorldPosition);
                _Crock0.posY += 30;
                // For U or D, the sign of the hero's X decides the side: at X = -3 the crocodile
                // turns to 270 degrees around Y and moves 10 toward negative X. L and R pick a
                // fixed side. For any other direction, the crocodile stays at the block's X and
                // keeps its previous turn.
                if (pDirection == 'U' || pDirection == 'D')
                {
                    if (posX >= 0)
                    {
                        _Crock0.rotY = 90;
                        _Crock0.posX += 10;
                    }
                    else
                    {
                        _Crock0.rotY = 270;
                        _Crock0.posX -= 10;
                    }
                }
                else if (pDirection == 'L')
                {
                    _Crock0.rotY = 90;
                    _Crock0.posX += 10;
                }
                else if (pDirection == 'R')
                {
                    _Crock0.rotY = 270;
                    _Crock0.posX -= 10;
                }
                return "";
            }
            else if (pAction == "HIDE_CROCK")
            {
                // Hides and disables the crocodile. Its position is left where it was.
                _Crock0.visible = _Crock0.enable = false;
                return "";
            }

            else if (pAction == "OPEN_ENDDOOR")
            {
                // Reopens the three blocks that DoItemsMarker closed and lowers the gate by
                // another 30 units, from 10 to 40 below block 12; each further call lowers it 30
                // more.
                _GridMap._PathBlockList[11].IsOpen = true;
                _GridMap._PathBlockList[12].IsOpen = true;
                _GridMap._PathBlockList[13].IsOpen = true;
                _GateEnd.posY -= 30;

                return "";
            }

            else
                throw new System.Exception(pAction + " | SpecialRoutine : Invalid action command");
        }
        #endregion
    }
}
