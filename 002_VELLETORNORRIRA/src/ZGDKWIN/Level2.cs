/*
 * Builds one playable level on the inherited grid of path blocks and then answers the hero's
 * per-step callbacks. The constructor closes blocks 42 to 44 and loads terrain, rock and water
 * models. It places five frogs with matching colored marker quads, five crocks, a gate and four
 * shuttling bees, prepares a hidden five-quad burst and an exit marker at block 18, and enqueues
 * everything into inherited queues. UpdateOnNewBlock handles pickups, 'X' blocks and the exit.
 * UpdateEntities flips the crocks between two animations every 3072 ms, and UpdateCollision reads
 * that phase and the bee distances before calling ApplyDrying. SpecialAction is the string command
 * switch they share.
 */
using System;
using System.IO;
using System.Collections.Generic;

using FENREVIA.Content;
using FENREVIA.Content.Mesh;
using FENREVIA.D3D;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Model;
using FENREVIA.D3D.Quad;
using FENREVIA.D3D.Entity;
using FENREVIA.D3D.Particles;
using FENREVIA.Components;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

//-----------------------------------------------------------------------------

namespace ZGDKWIN
{
//-----------------------------------------------------------------------------

public class Level2 : BaseGameLevel
{
    /// <summary>
    /// The five collectible frogs, one per pickup block (231, 89, 205, 69, 181 in that order);
    /// UpdateOnNewBlock only collects a frog while its visible flag is true.
    /// </summary>
    private ModelEntity _SmallFrog1 = null;
    private ModelEntity _SmallFrog2 = null;
    private ModelEntity _SmallFrog3 = null;
    private ModelEntity _SmallFrog4 = null;
    private ModelEntity _SmallFrog5 = null;

    /// <summary>
    /// Floor markers under each frog, tinted to that frog's color; the color and position are read
    /// back when the frog is collected, so the burst effect matches them.
    /// </summary>
    private QuadEntity _CollectQuadSpot1 = null;
    private QuadEntity _CollectQuadSpot2 = null;
    private QuadEntity _CollectQuadSpot3 = null;
    private QuadEntity _CollectQuadSpot4 = null;
    private QuadEntity _CollectQuadSpot5 = null;
    /// <summary>
    /// Five shared quads that CollectEffectS reuses for every pickup burst; they start hidden, and
    /// each new pickup restarts all five, cutting short any burst still running.
    /// </summary>
    private QuadEntity _CollectQuadFx1 = null;
    private QuadEntity _CollectQuadFx2 = null;
    private QuadEntity _CollectQuadFx3 = null;
    private QuadEntity _CollectQuadFx4 = null;
    private QuadEntity _CollectQuadFx5 = null;

    /// <summary>
    /// Gate model over block 43; OPEN_ENDDOOR lowers it by 30 units while reopening blocks 42 to
    /// 44.
    /// </summary>
    private ModelEntity _GateEnd = null;

    /// <summary>
    /// _Crock0 is the roaming crock that SHOW_CROCK moves to the hero's block; _Crock1 to _Crock4
    /// sit near fixed blocks and are switched between animations together by UpdateEntities.
    /// </summary>
    private ModelEntity _Crock0 = null;
    private ModelEntity _Crock1 = null;
    private ModelEntity _Crock2 = null;
    private ModelEntity _Crock3 = null;
    private ModelEntity _Crock4 = null;

    /// <summary>
    /// Environment.TickCount deadline, in milliseconds, for the next crock animation flip; because
    /// it starts at 0, the first UpdateEntities call with a positive tick count flips at once.
    /// </summary>
    private int _CrockTimer = 0;
    /// <summary>
    /// Crock phase switch, 0 or 1. After the first flip, phase 0 means the crocks play EATME and
    /// UpdateCollision treats their blocks as hits; phase 1 means IDLE and those blocks are
    /// passable.
    /// </summary>
    private int _CrocktSW = 0;

    /// <summary>
    /// Index of the path block the hero and the camera start on; both InitializePlayerPosition and
    /// InitializeCameraPosition read it, so changing it moves both.
    /// </summary>
    private int _StartIdx = 135;

    //FOR ACCESSING COLLISION MODELS
    private List<ModelEntity> _ObstacleModelList = null;

    /// <summary>
    /// Makes CleanUp run once; without it a second call would dereference the nulled _Level_MUSIK
    /// and throw.
    /// </summary>
    private bool _IsCleaned = false;

    //#########################################################################
    public Level2(int levelID,int height,int size,Vector2 posOffset,bool swYtoZ) 
        : base(levelID,height,size,posOffset,swYtoZ)
    {
        // The list must exist before LoadLevelEntites adds bee bodies to it. Every loader indexes
        // the inherited _GridMap._PathBlockList, so the base constructor has to leave that list
        // populated, and LoadLevelFx must run before any CollectEffectS call because it creates
        // the quads that method drives.
        _ObstacleModelList = new List<ModelEntity>();
        DoItemsMarker();
        LoadLevelMap();
        LoadLevelEntites();
        LoadLevelFx();

        // Music starts only after every load step has finished; CleanUp stops it again.
        _Level_MUSIK = S.GR._SND_BG2_Instance;
        _Level_MUSIK.Play();
    }

    /// <summary>
    /// Closes the three blocks around the gate at block 43 so the path stays blocked until
    /// SpecialAction("OPEN_ENDDOOR") reopens the same three indices.
    /// </summary>
    private void DoItemsMarker()
    {
        _GridMap._PathBlockList[42].IsOpen = false;
        _GridMap._PathBlockList[43].IsOpen = false;
        _GridMap._PathBlockList[44].IsOpen = false;
    }

    //#########################################################################
    private void LoadLevelMap()
    {
        //LEFT
        //-------------------------------------
        MeshContent mc = S.DM._MeshMngr.Load(MeshFileFormat.XNA_PIPELINE,
                                         "Content/Content/Levels/Level2/Level02_Left.xnb",
                                         VertexType.VERTEXNORMALTEXTURE, 
                                         MeshGroupType.SINGLEPASS_RENDER,
                                         MeshBufferType.STATIC,
                                         false,false,
                                         true,true,true,//OPTIMIZE VERTEXCACHE,INDEXCACHE,OVERDRAW
                                         false);//RECALC NORMAL

        // The three terrain pieces all get the same transform, turned 180 degrees about Y and
        // scaled to a tenth, so the relative layout stored in the three mesh files is kept.
        ModelEntity me = S.DM._Device.D3DMngr.ModelMngr.Create(mc,"",Vector3.Zero);
        me.rotY = 180;
        me.Scale(0.1f,0.1f,0.1f);

        me.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.BOUNDSPHERE));

        // Each mesh group is styled through its first material, with three outcomes: a group named
        // "Plant" gets the plant texture with alpha blending; a group with no texture keeps only
        // the LawnGreen tint; every other group gets the normal-map shadow effect, and its texture
        // name must be one of four known names or loading throws.
        for (int i = 0; i < me.GroupCount; i++)
        {
            Material m = me.GetMeshGroup(i).GetMaterial(0);
            ModelMeshGroup mmesh = me.GetMeshGroup(i);
            // Every group is tinted LawnGreen first; the Plant branch below replaces this with
            // Green, and untextured groups keep it.
            m.diffuseColor = Color.LawnGreen.ToVector3();

            // The name test comes before the null-texture test, so a Plant group is textured even
            // when its material had no texture of its own.
            if (me.GetMeshGroup(i).Name == "Plant")//CUSTOM GREEN STUFF
            {
                m.textureContent0 = S.GR._PlantDiffuse;
                m.renderState = RenderState.ALPHA;
                m.usePerPixelLighting = true;
                m.diffuseColor = Color.Green.ToVector3();
                continue;
            }
            else
                if (m.textureContent0 == null)//OTHER MESHGROUP STUFF
                    continue;
             
            // Carries the diffuse and normal textures to the custom effect through
            // effectObjectTag; a new instance per group, because each group can pair a different
            // normal map.
            ColorMap many = new ColorMap();
                 
            // Switches the material to the normal-map shadow effect, with
            // NormalMapShadow_EffectsDelegate as its parameter callback and the ColorMap above
            // passed along as its tag.
            m.CustomEffect.enabled = true;
            m.CustomEffect.customEffectContent = S.FX._NormalmapShadow_Effect;
            m.CustomEffect.customEffectMode = EntityCustomEffectMode.NORMAL_RENDER;
            m.CustomEffect.effectParamsDelegate = new EntityCustomEffect.EffectParamsPassDelegate(S.FX.NormalMapShadow_EffectsDelegate);
           
            m.CustomEffect.effectObjectTag = many;
            m.CustomEffect.revertRenderStateAfterDraw = true;

            // Only groups that reach the effect path are set to cast and receive shadows; Plant
            // and untextured groups leave these flags as they were.
            me.GetMeshGroup(i).castShadow = true;
            me.GetMeshGroup(i).receiveShadow = true;


            //NOW FILL UP THE SAMPLERS
            many._DiffuseMap = m.textureContent0.GetTexture(0) as Texture;
                // The normal map is picked by the diffuse texture's name. For example, a group
                // textured "Rock011" gets _ROCK01_Norm, while any name without a branch here
                // throws and aborts the whole level constructor, so adding a texture to the mesh
                // files means adding a branch in all three copies of this chain.
                if (m.textureContent0.name == "EG_WHOLE1")
                {
                    many._NormapMap = S.GR._GRASS_Norm.GetTexture(0) as Texture;
                }
                else
                if (m.textureContent0.name == "EG_B_TOP_JPG1")
                {
                    many._NormapMap = S.GR._EG_B_Top_Norm.GetTexture(0) as Texture;
                }
                else
                if (m.textureContent0.name == "EG_B_BOTTOM_JPG1")
                {
                    many._NormapMap = S.GR._EG_B_Bot_Norm.GetTexture(0) as Texture;
                }
                else
                if (m.textureContent0.name == "Rock011")
                {
                    many._NormapMap = S.GR._ROCK01_Norm.GetTexture(0) as Texture;
                }
                else
                    throw new Exception("NO TEXTURE!!!!");
        }

        // The loaded mesh content and its model go into the inherited queues; the three meshes
        // loaded in this method are the only entries it adds to _QMapMesh.
        _QMapMesh.Enqueue(mc);
        _QMapModel.Enqueue(me);

        //RIGHT
        //----------------------------------------------------------------------
        MeshContent mc2 = S.DM._MeshMngr.Load(MeshFileFormat.XNA_PIPELINE,
                                         "Content/Content/Levels/Level2/Level02_Right.xnb",
                                         VertexType.VERTEXNORMALTEXTURE, 
                                         MeshGroupType.SINGLEPASS_RENDER,
                                         MeshBufferType.STATIC,
                                         false,false,
                                         true,true,true,//OPTIMIZE VERTEXCACHE,INDEXCACHE,OVERDRAW
                                         false);//RECALC NORMAL

        // Same processing as the left piece, applied to the right mesh file; any change to one of
        // the three blocks in this method has to be repeated in the other two.
        ModelEntity me2 = S.DM._Device.D3DMngr.ModelMngr.Create(mc2,"",Vector3.Zero);
        me2.rotY = 180;
        me2.Scale(0.1f,0.1f,0.1f);

        me2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.BOUNDSPHERE));

        for (int i = 0; i < me2.GroupCount; i++)
        {
            Material m = me2.GetMeshGroup(i).GetMaterial(0);
            ModelMeshGroup mmesh = me2.GetMeshGroup(i);
            m.diffuseColor = Color.LawnGreen.ToVector3();

            if (me2.GetMeshGroup(i).Name == "Plant")//CUSTOM GREEN STUFF
            {
                m.textureContent0 = S.GR._PlantDiffuse;
                m.renderState = RenderState.ALPHA;
                m.usePerPixelLighting = true;
                m.diffuseColor = Color.Green.ToVector3();
                continue;
            }
            else
                if (m.textureContent0 == null)//OTHER MESHGROUP STUFF
                    continue;
             
            ColorMap many = new ColorMap();
             
            m.CustomEffect.enabled = true;
            m.CustomEffect.customEffectContent = S.FX._NormalmapShadow_Effect;
            m.CustomEffect.customEffectMode = EntityCustomEffectMode.NORMAL_RENDER;
            m.CustomEffect.effectParamsDelegate = new EntityCustomEffect.EffectParamsPassDelegate(S.FX.NormalMapShadow_EffectsDelegate);
             
            m.CustomEffect.effectObjectTag = many;
            m.CustomEffect.revertRenderStateAfterDraw = true;

            me2.GetMeshGroup(i).castShadow = true;
            me2.GetMeshGroup(i).receiveShadow = true;
            //NOW FILL UP THE SAMPLERS
            many._DiffuseMap = m.textureContent0.GetTexture(0) as Texture;
                if (m.textureContent0.name == "EG_WHOLE1")
                {
                    many._NormapMap = S.GR._GRASS_Norm.GetTexture(0) as Texture;
                }
                else
                if (m.textureContent0.name == "EG_B_TOP_JPG1")
                {
                    many._NormapMap = S.GR._EG_B_Top_Norm.GetTexture(0) as Texture;
                }
                else
                if (m.textureContent0.name == "EG_B_BOTTOM_JPG1")
                {
                    many._NormapMap = S.GR._EG_B_Bot_Norm.GetTexture(0) as Texture;
                }
                else
                if (m.textureContent0.name == "Rock011")
                {
                    many._NormapMap = S.GR._ROCK01_Norm.GetTexture(0) as Texture;
                }
                else
                    throw new Exception("NO TEXTURE!!!!");
        }

        _QMapMesh.Enqueue(mc2);
        _QMapModel.Enqueue(me2);



        //MID
        //--------------------------------------------------------------------------
        MeshContent mc3 = S.DM._MeshMngr.Load(MeshFileFormat.XNA_PIPELINE,
                                         "Content/Content/Levels/Level2/Level02_Mid.xnb",
                                         VertexType.VERTEXNORMALTEXTURE, 
                                         MeshGroupType.SINGLEPASS_RENDER,
                                         MeshBufferType.STATIC,
                                         false,false,
                                         true,true,true,//OPTIMIZE VERTEXCACHE,INDEXCACHE,OVERDRAW
                                         false);//RECALC NORMAL

        // Third and last terrain piece, processed exactly like the left and right pieces.
        ModelEntity me3 = S.DM._Device.D3DMngr.ModelMngr.Create(mc3,"",Vector3.Zero);
        me3.rotY = 180;
        me3.Scale(0.1f,0.1f,0.1f);

        me3.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.BOUNDSPHERE));

        for (int i = 0; i < me3.GroupCount; i++)
        {
            Material m = me3.GetMeshGroup(i).GetMaterial(0);
            ModelMeshGroup mmesh = me3.GetMeshGroup(i);
            m.diffuseColor = Color.LawnGreen.ToVector3();

            if (me3.GetMeshGroup(i).Name == "Plant")//CUSTOM GREEN STUFF
            {
                m.textureContent0 = S.GR._PlantDiffuse;
                m.renderState = RenderState.ALPHA;
                m.usePerPixelLighting = true;
                m.diffuseColor = Color.Green.ToVector3();
                continue;
            }
            else
                if (m.textureContent0 == null)//OTHER MESHGROUP STUFF
                    continue;
             
            ColorMap many = new ColorMap();
             
            m.CustomEffect.enabled = true;
            m.CustomEffect.customEffectContent = S.FX._NormalmapShadow_Effect;
            m.CustomEffect.customEffectMode = EntityCustomEffectMode.NORMAL_RENDER;
            m.CustomEffect.effectParamsDelegate = new EntityCustomEffect.EffectParamsPassDelegate(S.FX.NormalMapShadow_EffectsDelegate);
             
            m.CustomEffect.effectObjectTag = many;
            m.CustomEffect.revertRenderStateAfterDraw = true;

            me3.GetMeshGroup(i).castShadow = true;
            me3.GetMeshGroup(i).receiveShadow = true;


            //NOW FILL UP THE SAMPLERS
            many._DiffuseMap = m.textureContent0.GetTexture(0) as Texture;
                if (m.textureContent0.name == "EG_WHOLE1")
                {
                    many._NormapMap = S.GR._GRASS_Norm.GetTexture(0) as Texture;
                }
                else
                if (m.textureContent0.name == "EG_B_TOP_JPG1")
                {
                    many._NormapMap = S.GR._EG_B_Top_Norm.GetTexture(0) as Texture;
                }
                else
                if (m.textureContent0.name == "EG_B_BOTTOM_JPG1")
                {
                    many._NormapMap = S.GR._EG_B_Bot_Norm.GetTexture(0) as Texture;
                }
                else
                if (m.textureContent0.name == "Rock011")
                {
                    many._NormapMap = S.GR._ROCK01_Norm.GetTexture(0) as Texture;
                }
                else
                    throw new Exception("NO TEXTURE!!!!");
        }

        _QMapMesh.Enqueue(mc3);
        _QMapModel.Enqueue(me3);

        //BEDROCKS
        //---------------------------------------------------------
        ModelEntity me4 = S.DM._Device.D3DMngr.ModelMngr.Create(S.GR._BedRocksMesh,"",Vector3.Zero);
        // Bedrocks and water are built from meshes held in existing fields rather than loaded
        // here, so only their models are enqueued, not mesh content.
        me4.Scale(2.0f,2.0f,2.0f);

        // Per-pixel lighting and the first directional light are switched off for the bedrock
        // material alone.
        me4.GetMeshGroup(0).GetMaterial(0).usePerPixelLighting = false;
        me4.GetMeshGroup(0).GetMaterial(0).affectedByDirectionalLight1 = false;
        _QMapModel.Enqueue(me4);

        //WATER
        //----------------------------------------------------
        ModelEntity me5 = S.DM._Device.D3DMngr.ModelMngr.Create(S.GR._WaterMesh,"",Vector3.Zero);
        // Water plane scaled by 8, lifted to Y 13 and turned 90 degrees about X.
        me5.Scale(8f,8f,8f);
        me5.posY = 13.0f;
        me5.rotX = 90.0f;

        // The water textures reach the water effect through this ColorMap, the same way the
        // terrain groups pass theirs.
        ColorMap other = new ColorMap();
        other._DiffuseMap = S.GR._WaterTexture.GetTexture(0) as Texture2D;
        other._NormapMap = S.GR._WaterNorm.GetTexture(0) as Texture2D;

        Material water = me5.GetMeshGroup(0).GetMaterial(0);
        // Additive blending plus the custom water effect, whose parameters come from
        // WaterFx_Delegate with the ColorMap as tag.
        water.renderState = RenderState.ADDITIVE;
        water.CustomEffect.enabled = true;
        water.CustomEffect.customEffectContent = S.DM._MyGame._GamePlayResources._WaterEffect;
        water.CustomEffect.customEffectMode = EntityCustomEffectMode.NORMAL_RENDER;
        water.CustomEffect.effectParamsDelegate = new EntityCustomEffect.EffectParamsPassDelegate(S.FX.WaterFx_Delegate);
        water.CustomEffect.effectObjectTag = other;

        _QMapModel.Enqueue(me5);
    }

    //#########################################################################
    private void LoadLevelEntites()
    {
        // modelEnt1, modelEnt2 and animEntity1 are reused for each bee, so only _ObstacleModelList
        // and the queues keep references to the earlier ones.
        ModelEntity modelEnt1;
        ModelEntity modelEnt2;
        MoveBackAndForth animEntity1 = null;

        //SMALL FROG 1
        //--------------------------------------------------
        _SmallFrog1 = S.DM._ModelMngr.Create(S.GR._FrogMesh);
        // Frog 1 stands on block 231, the same index UpdateOnNewBlock tests for its pickup; the
        // position and the pickup index must change together.
        _SmallFrog1.Position(_GridMap._PathBlockList[231].WorldPosition);
        _SmallFrog1.Scale(0.05f,0.05f,0.05f);
        _SmallFrog1.Animation.SetAction("JUMPLOOP");
        _SmallFrog1.SetMaterialSettingToAllGroup(S.GR._FrogWhtTexture,true);
        // Only the first mesh group is tinted; the same color is given to the marker quad, which
        // is what the pickup burst later takes its color from.
        _SmallFrog1.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Pink.ToVector3();
        _SmallFrog1.SetMaterialSettingToAllGroupCastShadow(true);
        _SmallFrog1.ComponentMngr.AddComponent(new RotationComponent(0.0f,0.1f,0.0f,true));
        _SmallFrog1.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.BOUNDSPHERE));

        //"COLLECT EFFECT SPOT"
        _CollectQuadSpot1 = S.DM._QuadMngr.Create(_GridMap._PathBlockList[231].WorldPosition,
                                                  5.0f,5.0f,
                                                  S.GR._CollectedSpotFxTexture);
        // The marker is placed on the frog's block and raised 2 units; CollectEffectS later stacks
        // its burst quads on top of this raised position.
        _CollectQuadSpot1.posY += 2.0f;
        _CollectQuadSpot1.rotX = 90.0f;
        // Grows and shrinks between scale 4 and 20 in steps of 0.02; the sixth argument is true
        // here, while the burst quads in CollectEffectS pass false.
        _CollectQuadSpot1.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4.0f,4.0f,4.0f),
                                                                             new Vector3(20.0f,20.0f,20.0f),
                                                                             new Vector3(0.02f,0.02f,0.02f),
                                                                             false,false,
                                                                             true,0.02f));
        _CollectQuadSpot1.Material.renderState = RenderState.ADDITIVE;
        _CollectQuadSpot1.Material.diffuseColor = Color.Pink.ToVector3();

        //SMALL FROG 2
        //---------------------------------------------------
        _SmallFrog2 = S.DM._ModelMngr.Create(S.GR._FrogMesh);
        // Frog 2 on block 89, tinted Green; its pickup test in UpdateOnNewBlock uses the same
        // index.
        _SmallFrog2.Position(_GridMap._PathBlockList[89].WorldPosition);
        _SmallFrog2.Scale(0.05f,0.05f,0.05f);
        _SmallFrog2.Animation.SetAction("JUMPLOOP");
        _SmallFrog2.SetMaterialSettingToAllGroup(S.GR._FrogWhtTexture,true);
        _SmallFrog2.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Green.ToVector3();
        _SmallFrog2.SetMaterialSettingToAllGroupCastShadow(true);
        _SmallFrog2.ComponentMngr.AddComponent(new RotationComponent(0.0f,0.1f,0.0f,true));
        _SmallFrog2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.BOUNDSPHERE));

        //"COLLECT EFFECT SPOT"
        _CollectQuadSpot2 = S.DM._QuadMngr.Create(_GridMap._PathBlockList[89].WorldPosition,
                                                  5.0f,5.0f,
                                                  S.GR._CollectedSpotFxTexture);
        _CollectQuadSpot2.posY += 2.0f;
        _CollectQuadSpot2.rotX = 90.0f;
        _CollectQuadSpot2.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4.0f,4.0f,4.0f),
                                                                             new Vector3(20.0f,20.0f,20.0f),
                                                                             new Vector3(0.02f,0.02f,0.02f),
                                                                             false,false,
                                                                             true,0.02f));
        _CollectQuadSpot2.Material.renderState = RenderState.ADDITIVE;
        _CollectQuadSpot2.Material.diffuseColor = Color.Green.ToVector3();

        //SMALL FROG 3
        //--------------------------------------------------
        _SmallFrog3 = S.DM._ModelMngr.Create(S.GR._FrogMesh);
        // Frog 3 on block 205, tinted Blue, with a 4 by 4 marker instead of 5 by 5.
        _SmallFrog3.Position(_GridMap._PathBlockList[205].WorldPosition);
        _SmallFrog3.Scale(0.05f,0.05f,0.05f);
        _SmallFrog3.Animation.SetAction("JUMPLOOP");
        _SmallFrog3.SetMaterialSettingToAllGroup(S.GR._FrogWhtTexture,true);
        _SmallFrog3.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Blue.ToVector3();
        _SmallFrog3.SetMaterialSettingToAllGroupCastShadow(true);
        _SmallFrog3.ComponentMngr.AddComponent(new RotationComponent(0.0f,0.1f,0.0f,false));
        _SmallFrog3.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.BOUNDSPHERE));

        //"COLLECT EFFECT SPOT"
        _CollectQuadSpot3 = S.DM._QuadMngr.Create(_GridMap._PathBlockList[205].WorldPosition,
                                                  4.0f,4.0f,
                                                  S.GR._CollectedSpotFxTexture);
        _CollectQuadSpot3.posY += 2.0f;
        _CollectQuadSpot3.rotX = 90.0f;
        _CollectQuadSpot3.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4.0f,4.0f,4.0f),
                                                                             new Vector3(20.0f,20.0f,20.0f),
                                                                             new Vector3(0.02f,0.02f,0.02f),
                                                                             false,false,
                                                                             true,0.02f));
        _CollectQuadSpot3.Material.renderState = RenderState.ADDITIVE;
        _CollectQuadSpot3.Material.diffuseColor = Color.Blue.ToVector3();

        //SMALL FROG 4
        //---------------------------------------------------
        _SmallFrog4 = S.DM._ModelMngr.Create(S.GR._FrogMesh);
        // Frog 4 on block 69, tinted Yellow.
        _SmallFrog4.Position(_GridMap._PathBlockList[69].WorldPosition);
        _SmallFrog4.Scale(0.05f,0.05f,0.05f);
        _SmallFrog4.Animation.SetAction("JUMPLOOP");
        _SmallFrog4.SetMaterialSettingToAllGroup(S.GR._FrogWhtTexture,true);
        _SmallFrog4.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Yellow.ToVector3();
        _SmallFrog4.SetMaterialSettingToAllGroupCastShadow(true);
        _SmallFrog4.ComponentMngr.AddComponent(new RotationComponent(0.0f,0.1f,0.0f,false));
        _SmallFrog4.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.BOUNDSPHERE));

        //"COLLECT EFFECT SPOT"
        _CollectQuadSpot4 = S.DM._QuadMngr.Create(_GridMap._PathBlockList[69].WorldPosition,
                                                  5.0f,5.0f,
                                                  S.GR._CollectedSpotFxTexture);
        _CollectQuadSpot4.posY += 2.0f;
        _CollectQuadSpot4.rotX = 90.0f;
        _CollectQuadSpot4.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4.0f,4.0f,4.0f),
                                                                             new Vector3(20.0f,20.0f,20.0f),
                                                                             new Vector3(0.02f,0.02f,0.02f),
                                                                             false,false,
                                                                             true,0.02f));
        _CollectQuadSpot4.Material.renderState = RenderState.ADDITIVE;
        _CollectQuadSpot4.Material.diffuseColor = Color.Yellow.ToVector3();

        //SMALL FROG 5
        //--------------------------------------------------
        _SmallFrog5 = S.DM._ModelMngr.Create(S.GR._FrogMesh);
        // Frog 5 on block 181, tinted Red.
        _SmallFrog5.Position(_GridMap._PathBlockList[181].WorldPosition);
        _SmallFrog5.Scale(0.05f,0.05f,0.05f);
        _SmallFrog5.Animation.SetAction("JUMPLOOP");
        _SmallFrog5.SetMaterialSettingToAllGroup(S.GR._FrogWhtTexture,true);
        _SmallFrog5.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Red.ToVector3();
        _SmallFrog5.SetMaterialSettingToAllGroupCastShadow(true);
        _SmallFrog5.ComponentMngr.AddComponent(new RotationComponent(0.0f,0.1f,0.0f,true));
        _SmallFrog5.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.BOUNDSPHERE));

        //"COLLECT EFFECT SPOT"
        _CollectQuadSpot5 = S.DM._QuadMngr.Create(_GridMap._PathBlockList[181].WorldPosition,
                                                  5.0f,5.0f,
                                                  S.GR._CollectedSpotFxTexture);
        _CollectQuadSpot5.posY += 2.0f;
        _CollectQuadSpot5.rotX = 90.0f;
        _CollectQuadSpot5.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4.0f,4.0f,4.0f),
                                                                             new Vector3(20.0f,20.0f,20.0f),
                                                                             new Vector3(0.02f,0.02f,0.02f),
                                                                             false,false,
                                                                             true,0.02f));
        _CollectQuadSpot5.Material.renderState = RenderState.ADDITIVE;
        _CollectQuadSpot5.Material.diffuseColor = Color.Red.ToVector3();




        // Frogs go into the model queue and markers into the quad queue; the fields keep
        // references so UpdateOnNewBlock can test and hide them later.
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



        //CROCKS
        //-------------------------------------------
        _Crock0 = S.DM._Device.D3DMngr.ModelMngr.Create(S.GR._CrockMesh);
        // _Crock0 has no fixed block: it is raised, turned and left hidden and disabled here, and
        // SHOW_CROCK later moves it to the hero's block and shows it.
        _Crock0.SetMaterialSettingToAllGroup(S.GR._CrockTexture,true);
        _Crock0.Animation.SetAction("EATME");
        _Crock0.Animation.LoopBackAndForth = true;
        _Crock0.Scale(0.15f,0.15f,0.35f);
        _Crock0.rotX = 270f;
        _Crock0.rotY = 90f;
        _Crock0.posY += 20.0f;
        _Crock0.enable = _Crock0.visible = false;
        _Crock0.SetMaterialSettingToAllGroupCastShadow(true);


        // Crock 1 sits on block 140 shifted by -10 in Z; UpdateCollision pairs it with blocks 140
        // and 169.
        _Crock1 = S.DM._Device.D3DMngr.ModelMngr.Create(S.GR._CrockMesh);
        _Crock1.SetMaterialSettingToAllGroup(S.GR._CrockTexture,true);
        _Crock1.Position(_GridMap._PathBlockList[140].WorldPosition);
        _Crock1.Animation.SetAction("EATME");
        _Crock1.Animation.LoopBackAndForth = true;
        _Crock1.Scale(0.15f,0.15f,0.35f);
        _Crock1.rotZ = 180f;
        _Crock1.posZ -= 10;
        _Crock1.SetMaterialSettingToAllGroupCastShadow(true);


        // Crock 2 starts in IDLE while crocks 1 and 3 start in EATME; the first UpdateEntities
        // flip sets all four to IDLE, and from then on they switch together. It sits on block 168,
        // turned 180 about Y and shifted +10 in Z, and is paired with blocks 139 and 168.
        _Crock2 = S.DM._Device.D3DMngr.ModelMngr.Create(S.GR._CrockMesh);
        _Crock2.SetMaterialSettingToAllGroup(S.GR._CrockTexture,true);
        _Crock2.Position(_GridMap._PathBlockList[168].WorldPosition);
        _Crock2.Animation.SetAction("IDLE");
        _Crock2.Animation.LoopBackAndForth = true;
        _Crock2.Scale(0.15f,0.15f,0.35f);
        _Crock2.rotZ = 180f;
        _Crock2.rotY = 180f;
        _Crock2.posZ += 10;
        _Crock2.SetMaterialSettingToAllGroupCastShadow(true);


        // Crock 3 on block 131, paired in UpdateCollision with blocks 131 and 160.
        _Crock3 = S.DM._Device.D3DMngr.ModelMngr.Create(S.GR._CrockMesh);
        _Crock3.SetMaterialSettingToAllGroup(S.GR._CrockTexture,true);
        _Crock3.Position(_GridMap._PathBlockList[131].WorldPosition);
        _Crock3.Animation.SetAction("EATME");
        _Crock3.Animation.LoopBackAndForth = true;
        _Crock3.Scale(0.15f,0.15f,0.35f);
        _Crock3.rotZ = 180f;
        _Crock3.posZ -= 10;
        _Crock3.SetMaterialSettingToAllGroupCastShadow(true);

        // Crock 4 on block 159, turned and shifted like crock 2 and paired with blocks 130 and
        // 159.
        _Crock4 = S.DM._Device.D3DMngr.ModelMngr.Create(S.GR._CrockMesh);
        _Crock4.SetMaterialSettingToAllGroup(S.GR._CrockTexture,true);
        _Crock4.Position(_GridMap._PathBlockList[159].WorldPosition);
        _Crock4.Animation.SetAction("IDLE");
        _Crock4.Animation.LoopBackAndForth = true;
        _Crock4.Scale(0.15f,0.15f,0.35f);
        _Crock4.rotZ = 180f;
        _Crock4.rotY = 180f;
        _Crock4.posZ += 10;
        _Crock4.SetMaterialSettingToAllGroupCastShadow(true);

        // All five crocks are enqueued, including the hidden _Crock0.
        _QMapModel.Enqueue(_Crock0);
        _QMapModel.Enqueue(_Crock1);
        _QMapModel.Enqueue(_Crock2);
        _QMapModel.Enqueue(_Crock3);
        _QMapModel.Enqueue(_Crock4);


        //GATE
        //------------------------------------------------
        _GateEnd = S.DM._ModelMngr.Create(S.GR._GateMesh);
        // Gate model scaled unevenly and set 10 units below block 43's position.
        _GateEnd.Scale(0.4f,0.3f,0.4f);
        _GateEnd.Position(_GridMap._PathBlockList[43].WorldPosition);
        _GateEnd.posY -= 10;
        _GateEnd.SetMaterialSettingToAllGroupCastShadow(true);
        // Its texture is looked up by the name "EG_B_TOP_JPG" in the texture manager and tinted
        // DarkSeaGreen.
        _GateEnd.GetMeshGroup(0).GetMaterial(0).textureContent0 = S.DM._TextureMngr.GetContent("EG_B_TOP_JPG");
        _GateEnd.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.DarkSeaGreen.ToVector3();
        _QMapModel.Enqueue(_GateEnd);

        //FLOATERS
        //-------------------------------------------------
        modelEnt1 = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
        // First bee body, placed at block 86. Bee bodies are not enqueued here; they go into
        // _ObstacleModelList, which UpdateCollision and CleanUp walk, while their wing children
        // are enqueued.
        modelEnt1.SetMaterialSettingToAllGroup(S.GR._BeeTexture,true);
        modelEnt1.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Orange.ToVector3();
        modelEnt1.Scale(0.08f,0.08f,0.08f);
        modelEnt1.Position(_GridMap._PathBlockList[86].WorldPosition);

        // The bee travels between blocks 86 and 202; AddComponent returns the component, cast here
        // so its origin and destination can be changed after construction.
        animEntity1 = modelEnt1.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[86].WorldPosition,
                                                                                _GridMap._PathBlockList[202].WorldPosition,
                                                                                Vector3.Zero,
                                                                                new Vector3(0.0f,180f,0.0f),
                                                                                0.2f,
                                                                                0,
                                                                                1.0f)) as MoveBackAndForth;

        // Both endpoints are raised 8 units; with the 10 unit radius in UpdateCollision, a hero at
        // the endpoint's block height straight below the bee is 8 units away and counts as a hit.
        animEntity1.origin.Y +=8;
        animEntity1.destination.Y += 8;
        modelEnt1.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.BOUNDSPHERE));
        modelEnt1.SetMaterialSettingToAllGroupCastShadow(true);

        // The wings are a separate additive model made a child of the body, with their own
        // rotation and culling components.
        modelEnt2 = S.DM._ModelMngr.Create(S.GR._BeeWingsMesh);
        modelEnt2.Scale(0.08f,0.08f,0.08f);
        modelEnt2.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.ADDITIVE;
        modelEnt1.Relation.AddChild(modelEnt2);
        modelEnt2.ComponentMngr.AddComponent(new RotationComponent(0.0f,0.0f,6.0f,false));
        modelEnt2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.BOUNDSPHERE));
        modelEnt2.SetMaterialSettingToAllGroupCastShadow(true);
        // Only the body is registered as an obstacle; the wing child is what goes into the model
        // queue.
        _ObstacleModelList.Add(modelEnt1);
        _QMapModel.Enqueue(modelEnt2);


        // Second bee, between blocks 85 and 201, set up like the first.
        modelEnt1 = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
        modelEnt1.SetMaterialSettingToAllGroup(S.GR._BeeTexture,true);
        modelEnt1.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Orange.ToVector3();
        modelEnt1.Scale(0.08f,0.08f,0.08f);
        modelEnt1.Position(_GridMap._PathBlockList[85].WorldPosition);

        animEntity1 = modelEnt1.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[85].WorldPosition,
                                                                                _GridMap._PathBlockList[201].WorldPosition,
                                                                                Vector3.Zero,
                                                                                new Vector3(0.0f,180f,0.0f),
                                                                                0.2f,
                                                                                0,
                                                                                1.0f)) as MoveBackAndForth;

        animEntity1.origin.Y +=8;
        animEntity1.destination.Y += 8;
        modelEnt1.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.BOUNDSPHERE));
        modelEnt1.SetMaterialSettingToAllGroupCastShadow(true);

        modelEnt2 = S.DM._ModelMngr.Create(S.GR._BeeWingsMesh);
        modelEnt2.Scale(0.08f,0.08f,0.08f);
        modelEnt2.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.ADDITIVE;
        modelEnt1.Relation.AddChild(modelEnt2);
        modelEnt2.ComponentMngr.AddComponent(new RotationComponent(0.0f,0.0f,6.0f,false));
        modelEnt2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.BOUNDSPHERE));
        modelEnt2.SetMaterialSettingToAllGroupCastShadow(true);

        _ObstacleModelList.Add(modelEnt1);
        _QMapModel.Enqueue(modelEnt2);


        // Third bee, between blocks 73 and 185.
        modelEnt1 = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
        modelEnt1.SetMaterialSettingToAllGroup(S.GR._BeeTexture,true);
        modelEnt1.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Orange.ToVector3();
        modelEnt1.Scale(0.08f,0.08f,0.08f);
        modelEnt1.Position(_GridMap._PathBlockList[73].WorldPosition);

        animEntity1 = modelEnt1.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[73].WorldPosition,
                                                                                _GridMap._PathBlockList[185].WorldPosition,
                                                                                Vector3.Zero,
                                                                                new Vector3(0.0f,180f,0.0f),
                                                                                0.2f,
                                                                                0,
                                                                                1.0f)) as MoveBackAndForth;

        animEntity1.origin.Y +=8;
        animEntity1.destination.Y += 8;
        modelEnt1.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.BOUNDSPHERE));
        modelEnt1.SetMaterialSettingToAllGroupCastShadow(true);

        modelEnt2 = S.DM._ModelMngr.Create(S.GR._BeeWingsMesh);
        modelEnt2.Scale(0.08f,0.08f,0.08f);
        modelEnt2.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.ADDITIVE;
        modelEnt1.Relation.AddChild(modelEnt2);
        modelEnt2.ComponentMngr.AddComponent(new RotationComponent(0.0f,0.0f,6.0f,false));
        modelEnt2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.BOUNDSPHERE));
        modelEnt2.SetMaterialSettingToAllGroupCastShadow(true);

        _ObstacleModelList.Add(modelEnt1);
        _QMapModel.Enqueue(modelEnt2);

        // Fourth bee, between blocks 72 and 184.
        modelEnt1 = S.DM._ModelMngr.Create(S.GR._BeeBodyMesh);
        modelEnt1.SetMaterialSettingToAllGroup(S.GR._BeeTexture,true);
        modelEnt1.GetMeshGroup(0).GetMaterial(0).diffuseColor = Color.Orange.ToVector3();
        modelEnt1.Scale(0.08f,0.08f,0.08f);

        _ObstacleModelList.Add(modelEnt1);

        animEntity1 = modelEnt1.ComponentMngr.AddComponent(new MoveBackAndForth(_GridMap._PathBlockList[72].WorldPosition,
                                                                                _GridMap._PathBlockList[184].WorldPosition,
                                                                                Vector3.Zero,
                                                                                new Vector3(0.0f,180f,0.0f),
                                                                                0.2f,
                                                                                0,
                                                                                1.0f)) as MoveBackAndForth;

        animEntity1.origin.Y +=8;
        animEntity1.destination.Y += 8;
        modelEnt1.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.BOUNDSPHERE));
        modelEnt1.SetMaterialSettingToAllGroupCastShadow(true);

        modelEnt2 = S.DM._ModelMngr.Create(S.GR._BeeWingsMesh);
        modelEnt2.Scale(0.08f,0.08f,0.08f);
        modelEnt2.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.ADDITIVE;
        modelEnt1.Relation.AddChild(modelEnt2);
        modelEnt2.ComponentMngr.AddComponent(new RotationComponent(0.0f,0.0f,6.0f,false));
        modelEnt2.ComponentMngr.AddComponent(new FrustumCullingComponent(FrustumCullingType.BOUNDSPHERE));
        modelEnt2.SetMaterialSettingToAllGroupCastShadow(true);

        _ObstacleModelList.Add(modelEnt1);
        _QMapModel.Enqueue(modelEnt2);
    }

    //#########################################################################
    private void LoadLevelFx()
    {
        //COLLECTED FX-------------------------
        _CollectQuadFx1 = S.DM._QuadMngr.Create(Vector3.Zero,
                                                  4.0f,4.0f,
                                                  S.GR._CollectedSpotFxTexture);

        _CollectQuadFx2 = S.DM._QuadMngr.Create(Vector3.Zero,
                                                  4.0f,4.0f,
                                                  S.GR._CollectedSpotFxTexture);

        _CollectQuadFx3 = S.DM._QuadMngr.Create(Vector3.Zero,
                                                  4.0f,4.0f,
                                                  S.GR._CollectedSpotFxTexture);

        _CollectQuadFx4 = S.DM._QuadMngr.Create(Vector3.Zero,
                                                  4.0f,4.0f,
                                                  S.GR._CollectedSpotFxTexture);

        _CollectQuadFx5 = S.DM._QuadMngr.Create(Vector3.Zero,
                                                  4.0f,4.0f,
                                                  S.GR._CollectedSpotFxTexture);

        // The five burst quads are additive, created at the origin and positioned only when
        // CollectEffectS runs.
        _CollectQuadFx1.Material.renderState = RenderState.ADDITIVE;
        _CollectQuadFx2.Material.renderState = RenderState.ADDITIVE;
        _CollectQuadFx3.Material.renderState = RenderState.ADDITIVE;
        _CollectQuadFx4.Material.renderState = RenderState.ADDITIVE;
        _CollectQuadFx5.Material.renderState = RenderState.ADDITIVE;


        // Hidden and disabled until a pickup; CollectEffectS turns all five on together.
        _CollectQuadFx1.rotX = 90.0f;
            _CollectQuadFx1.visible = _CollectQuadFx1.enable = false;
        _CollectQuadFx2.rotX = 90.0f;
            _CollectQuadFx2.visible = _CollectQuadFx2.enable = false;
        _CollectQuadFx3.rotX = 90.0f;
            _CollectQuadFx3.visible = _CollectQuadFx3.enable = false;
        _CollectQuadFx4.rotX = 90.0f;
            _CollectQuadFx4.visible = _CollectQuadFx4.enable = false;
        _CollectQuadFx5.rotX = 90.0f;
            _CollectQuadFx5.visible = _CollectQuadFx5.enable = false;
        _QQuadModel.Enqueue(_CollectQuadFx1);
        _QQuadModel.Enqueue(_CollectQuadFx2);
        _QQuadModel.Enqueue(_CollectQuadFx3);
        _QQuadModel.Enqueue(_CollectQuadFx4);
        _QQuadModel.Enqueue(_CollectQuadFx5);


        //ENDGAME SPOT----------------------------------------
        //"COLLECT EFFECT SPOT"
        QuadEntity collectQuadSpot = S.DM._QuadMngr.Create(_GridMap._PathBlockList[18].WorldPosition,
                                                           5.0f,5.0f,
                                                           S.GR._CollectedSpotFxTexture);
        // White marker at block 18, the exit block UpdateOnNewBlock checks; it is kept only in the
        // queue, not in a field.
        collectQuadSpot.posY += 2.0f;
        collectQuadSpot.rotX = 90.0f;
        collectQuadSpot.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4.0f,4.0f,4.0f),
                                                                           new Vector3(20.0f,20.0f,20.0f),
                                                                           new Vector3(0.02f,0.02f,0.02f),
                                                                           false,false,
                                                                           true,0.02f));
        collectQuadSpot.Material.renderState = RenderState.ADDITIVE;
        collectQuadSpot.Material.diffuseColor = Color.White.ToVector3();
        _QQuadModel.Enqueue(collectQuadSpot);


        // Particle effect at the exit: particlesVolume 128 with 96 emits per second and a 2000 ms
        // life, shrinking from size 2 to 0.8, fading from opacity 1 to 0.5 and going from
        // WhiteSmoke to Transparent.
        ParticlesEntity parEnt2;
        Emitter emitter = new Emitter();
        emitter.particlesVolume = 128;
        emitter.particleEmitsPerSec = 96;
            emitter.sizeStart = 2.0f;
            emitter.sizeEnd = 0.8f;
        emitter.colorStart = Color.WhiteSmoke;
        emitter.colorEnd = Color.Transparent;
        emitter.particleLifeMS = 2000;
        emitter.spreadRadius = 0.2f;
        emitter.speedStart = 0.001f;
        emitter.speedEnd = 0.002f;
        emitter.length = 5.0f;
            emitter.opacityStart = 1.0f;
            emitter.opacityEnd = 0.5f;
        emitter.billboarded = true;
        
        // Created with the bee texture, then scaled by 20 and moved onto block 18.
        parEnt2 = S.DM._ParticleMngr.Create(emitter,Vector3.Zero,S.GR._BeeTexture,"p",true);
        parEnt2.Scale(20,20,20);
        parEnt2.Position(_GridMap._PathBlockList[18].WorldPosition);
        // Lit by ambient and all three directional lights without per-pixel lighting, and drawn
        // additively.
        parEnt2.Material.enabledLighting = true;
        parEnt2.Material.usePerPixelLighting = false;
        parEnt2.Material.affectedByAmbientLighting = true;
        parEnt2.Material.affectedByDirectionalLight1 = true;
        parEnt2.Material.affectedByDirectionalLight2 = true;
        parEnt2.Material.affectedByDirectionalLight3 = true;
        parEnt2.Material.renderState = RenderState.ADDITIVE;
        // Only drops the local reference; the emitter has already been handed to Create.
        emitter = null;

        _QPartModel.Enqueue(parEnt2);
    }

    //#########################################################################
    private void CollectEffectS(Vector3 pPosition,Vector3 pColor)
    {
        // Plays the pickup burst at pPosition in color pColor using the five shared quads. Each
        // call resets all five (shown, components cleared, color and opacity set, placed, new grow
        // component), so calling it again before a burst finishes restarts it from the beginning.
        GrowShrinkComponent cgs = null;

        _CollectQuadFx1.visible = _CollectQuadFx1.enable = true;
        _CollectQuadFx2.visible = _CollectQuadFx2.enable = true;
        _CollectQuadFx3.visible = _CollectQuadFx3.enable = true;
        _CollectQuadFx4.visible = _CollectQuadFx4.enable = true;
        _CollectQuadFx5.visible = _CollectQuadFx5.enable = true;

        // Clearing removes the GrowShrinkComponent left from an earlier burst; without it each
        // pickup would add another component to the same quad.
        _CollectQuadFx1.ComponentMngr.Clear();
        _CollectQuadFx1.Material.diffuseColor = pColor;
        _CollectQuadFx1.Material.Opacity = 1.0f;
        _CollectQuadFx2.ComponentMngr.Clear();
        _CollectQuadFx2.Material.diffuseColor = pColor;
        _CollectQuadFx2.Material.Opacity = 1.0f;
        _CollectQuadFx3.ComponentMngr.Clear();
        _CollectQuadFx3.Material.diffuseColor = pColor;
        _CollectQuadFx3.Material.Opacity = 1.0f;
        _CollectQuadFx4.ComponentMngr.Clear();
        _CollectQuadFx4.Material.diffuseColor = pColor;
        _CollectQuadFx4.Material.Opacity = 1.0f;
        _CollectQuadFx5.ComponentMngr.Clear();
        _CollectQuadFx5.Material.diffuseColor = pColor;
        _CollectQuadFx5.Material.Opacity = 1.0f;


        // Height and starting scale per quad: +8 at 2, +16 at 4, +12 at 8, +18 at 16, +22 at 32.
        // pPosition is the marker's position, already 2 above the block, so quad 1 ends up 10
        // above the block; each starting scale equals the lower bound of its grow component below.
        _CollectQuadFx1.Position(pPosition);
        _CollectQuadFx1.posY += 8.0f;
        _CollectQuadFx1.Scale(2,2,2);
        _CollectQuadFx2.Position(pPosition);
        _CollectQuadFx2.posY += 16.0f;
        _CollectQuadFx2.Scale(4,4,4);
        _CollectQuadFx3.Position(pPosition);
        _CollectQuadFx3.posY += 12.0f;
        _CollectQuadFx3.Scale(8,8,8);
        _CollectQuadFx4.Position(pPosition);
        _CollectQuadFx4.posY += 18.0f;
        _CollectQuadFx4.Scale(16,16,16);
        _CollectQuadFx5.Position(pPosition);
        _CollectQuadFx5.posY += 22.0f;
        _CollectQuadFx5.Scale(32,32,32);
            

        cgs = null;
        // Grow ranges: 2 to 15, 4 to 20, 8 to 25, 16 to 30 and 32 to 40, all in steps of 0.02,
        // with the sixth argument false.
        cgs = _CollectQuadFx1.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(2.0f,2.0f,2.0f),
                                                                                 new Vector3(15.0f,15.0f,15.0f),
                                                                                 new Vector3(0.02f,0.02f,0.02f),
                                                                                 false,false,
                                                                                 false,0.02f)) as GrowShrinkComponent;
        // Set on every burst quad; the next CollectEffectS call turns the quads back on
        // regardless.
        cgs.disableVisibilityOnGrow = true;

        cgs = _CollectQuadFx2.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(4.0f,4.0f,4.0f),
                                                                                 new Vector3(20.0f,20.0f,20.0f),
                                                                                 new Vector3(0.02f,0.02f,0.02f),
                                                                                 false,false,
                                                                                 false,0.02f)) as GrowShrinkComponent;
        cgs.disableVisibilityOnGrow = true;

        cgs = _CollectQuadFx3.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(8.0f,8.0f,8.0f),
                                                                                 new Vector3(25.0f,25.0f,25.0f),
                                                                                 new Vector3(0.02f,0.02f,0.02f),
                                                                                 false,false,
                                                                                 false,0.02f)) as GrowShrinkComponent;
        cgs.disableVisibilityOnGrow = true;

        cgs = _CollectQuadFx4.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(16.0f,16.0f,16.0f),
                                                                                 new Vector3(30.0f,30.0f,30.0f),
                                                                                 new Vector3(0.02f,0.02f,0.02f),
                                                                                 false,false,
                                                                                 false,0.02f)) as GrowShrinkComponent;
        cgs.disableVisibilityOnGrow = true;

        cgs = _CollectQuadFx5.ComponentMngr.AddComponent(new GrowShrinkComponent(new Vector3(32.0f,32.0f,32.0f),
                                                                                 new Vector3(40.0f,40.0f,40.0f),
                                                                                 new Vector3(0.02f,0.02f,0.02f),
                                                                                 false,false,
                                                                                 false,0.02f)) as GrowShrinkComponent;
        cgs.disableVisibilityOnGrow = true;
    }



    //#########################################################################
    public override void CleanUp()
    {
        // _IsCleaned is set only after base.CleanUp has returned, so the guard holds only for a
        // teardown that ran to the end.
        if(_IsCleaned == true)
            return;

        if (_ObstacleModelList != null)
        {
            // Destroys each bee body not yet destroyed and nulls its slot; the IsDestroyed test
            // means a model listed more than once, or already destroyed elsewhere, is destroyed
            // only once.
            for (int i = 0; i < _ObstacleModelList.Count; i++)
            {
                if (_ObstacleModelList[i] != null)
                    if(_ObstacleModelList[i].IsDestroyed == false)
                    {
                        _ObstacleModelList[i].Destroy();
                        _ObstacleModelList[i] = null;
                    }
            }

            // The list itself is dropped afterwards, so UpdateCollision must not run after
            // CleanUp.
            _ObstacleModelList.Clear();
            _ObstacleModelList = null;
        }

        // The remaining fields are only set to null here; this method destroys none of them.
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

        _Crock0 = null;
        _Crock1 = null;
        _Crock2 = null;
        _Crock3 = null;
        _Crock4 = null;

        // Music is stopped before base.CleanUp runs.
        _Level_MUSIK.Stop();
        _Level_MUSIK = null;

        base.CleanUp();

        _IsCleaned = true;
    }

    //#########################################################################
    public override void InitializePlayerPosition(HeroEntity pHero)
    {
        // Puts the hero on block _StartIdx (135) in region 1, with target, current and last-queued
        // block all pointing at it, and in the IDLE state.
        _CurrentRegionID = 1;
        pHero._TargetBlock = _GridMap._PathBlockList[_StartIdx];

        pHero._CurrentBlock = _GridMap._PathBlockList[_StartIdx];
        pHero._LastQueBlock = _GridMap._PathBlockList[_StartIdx];

        pHero._HeroState = HeroState.IDLE;

        // The hero model is scaled, turned 90 about Y, moved to the start block's quad position
        // and set back to the default render state.
        pHero._HeroModel.Scale(0.1f,0.1f,0.1f);
        pHero._HeroModel.rotY = 90;
        pHero._HeroModel.Position(pHero._CurrentBlock.BlockQuad.Position());
        pHero._HeroModel.GetMeshGroup(0).GetMaterial(0).renderState = RenderState.DEFAULT;

        // Shows crocks 1 to 4 again, undoing any that UpdateCollision hid on an earlier hit.
        SpecialAction("SHOW_ALL_CROCKS");
    }

    public override void InitializeCameraPosition()
    {
        // The camera starts 75 units above and 75 units toward negative Z from the start block; a
        // block at (10, 0, 40) puts it at (10, 75, -35).
        Vector3 camPos = _GridMap._PathBlockList[_StartIdx].WorldPosition;
        camPos.Y += 75;
        camPos.Z -= 75;

        // Reset comes first so the position and rotation steps that follow start from the reset
        // state.
        S.DM._CameraFree.Reset();
        S.DM._CameraFree.SetDesiredPosition(camPos);
        // Thrust is set to 2 before each turn; the left turn takes 11 and the downward turn 9.
        S.DM._CameraFree.RotationThrustAmount = 2.0f;
        S.DM._CameraFree.LookRotateLeft(11);
        S.DM._CameraFree.RotationThrustAmount = 2.0f;
        S.DM._CameraFree.LookRotateDownward(9);
    }

    //#########################################################################
    public override bool UpdateOnNewBlock(HeroEntity pHero)
    {
        // Called when the hero arrives on a block; returns true when the block triggered
        // something. Tests run in a fixed order and the first match returns: an 'X' block first,
        // then the five frog blocks, then the exit at block 18. Because the 'X' test comes first,
        // a frog on an 'X' block could never be collected.
        int currentIndex = pHero._CurrentBlock.IndexID;

        //CROCK COLLISION
        if (pHero._CurrentBlock.BlockType == 'X')
        {
            // SHOW_CROCK places _Crock0 at the hero's block before ApplyDrying runs.
            SpecialAction("SHOW_CROCK");
            pHero.ApplyDrying();

            return true;
        }
        
        //COLLECT
        if (currentIndex == 181 && _SmallFrog5.visible == true)
        {
            // Each pickup is tested only while its frog is visible; this method hides the marker
            // but does not change the frog's visible flag. For example, arriving on block 181 with
            // frog 5 visible hands the frog to AccumCollected, hides the red marker and plays a
            // red burst at the marker's position.
            S.GM._MyGame._PlayCampaignRoutine.AccumCollected(pHero,_SmallFrog5);
            _CollectQuadSpot5.visible = _CollectQuadSpot5.enable = false;
            // The marker's own position and color feed the burst, so moving or retinting a marker
            // moves or retints its burst too.
            CollectEffectS(_CollectQuadSpot5.Position(),_CollectQuadSpot5.Material.diffuseColor);

            return true;
        }

        // Same pattern for frog 4 on block 69, and below for frogs 3, 2 and 1 on blocks 205, 89
        // and 231.
        if (currentIndex == 69 && _SmallFrog4.visible == true)
        {
            S.GM._MyGame._PlayCampaignRoutine.AccumCollected(pHero,_SmallFrog4);
            _CollectQuadSpot4.visible = _CollectQuadSpot4.enable = false;
            CollectEffectS(_CollectQuadSpot4.Position(),_CollectQuadSpot4.Material.diffuseColor);
            return true;
        }

        if (currentIndex == 205 && _SmallFrog3.visible == true)
        {
            S.GM._MyGame._PlayCampaignRoutine.AccumCollected(pHero,_SmallFrog3);
            _CollectQuadSpot3.visible = _CollectQuadSpot3.enable = false;
            CollectEffectS(_CollectQuadSpot3.Position(),_CollectQuadSpot3.Material.diffuseColor);

            return true;
        }

        if (currentIndex == 89 && _SmallFrog2.visible == true)
        {
            S.GM._MyGame._PlayCampaignRoutine.AccumCollected(pHero,_SmallFrog2);
            _CollectQuadSpot2.visible = _CollectQuadSpot2.enable = false;
            CollectEffectS(_CollectQuadSpot2.Position(),_CollectQuadSpot2.Material.diffuseColor);

            return true;
        }

        if (currentIndex == 231 && _SmallFrog1.visible == true)
        {
            S.GM._MyGame._PlayCampaignRoutine.AccumCollected(pHero,_SmallFrog1);
            _CollectQuadSpot1.visible = _CollectQuadSpot1.enable = false;
            CollectEffectS(_CollectQuadSpot1.Position(),_CollectQuadSpot1.Material.diffuseColor);
            return true;
        }

        // Reaching block 18 marks the level complete, switches the hero to TRANSPORT_OUT and plays
        // the warp sound; it only fires when the block is not an 'X' block.
        if (currentIndex == 18)//LEVEL COMPLETED?
        {
            _LevelCompleted = true;
            // The state is set on the campaign routine's hero field rather than on the pHero
            // argument.
            S.GM._MyGame._PlayCampaignRoutine._HERO_PLAYER._HeroState = HeroState.TRANSPORT_OUT;
            S.GR._SND_WarpUp.Play();
            return true;
        }

        

        // false tells the caller the block had no special effect in this level.
        return false;
    }

    //#########################################################################

    public override void UpdateEntities(HeroEntity pHero)
    {
        //CROCK ANIMATOR======
        if (_CrockTimer < Environment.TickCount)
        {
            // Flips the crocks every 3072 ms (3000 + 72); if a flip happens at tick 10000, the
            // next one runs once TickCount passes 13072. Phase 0 switches to 1 and sets IDLE,
            // phase 1 switches to 0 and sets EATME; only crocks 1 to 4 are driven, while _Crock0's
            // animation is set by SHOW_CROCK.
            if (_CrocktSW == 0)
            {
                _CrockTimer = Environment.TickCount + 3000 + 72;
                _CrocktSW = 1;
                _Crock1.Animation.SetAction("IDLE");
                _Crock2.Animation.SetAction("IDLE");
                _Crock3.Animation.SetAction("IDLE");
                _Crock4.Animation.SetAction("IDLE");

            }
            else
            {
                _CrockTimer = Environment.TickCount + 3000 + 72;
                _CrocktSW = 0;
                _Crock1.Animation.SetAction("EATME");
                _Crock2.Animation.SetAction("EATME");
                _Crock3.Animation.SetAction("EATME");
                _Crock4.Animation.SetAction("EATME");

            }
        }
    }

    //#########################################################################
    public override bool UpdateCollision(HeroEntity pHero)
    {
        //COLLISION
       ModelEntity model = null;
        // Bees are checked first: any listed bee body closer than 10 units to the hero model calls
        // ApplyDrying and returns true. A bee at (0, 8, 0) and the hero at (6, 0, 0) are exactly
        // 10 apart and do not count, because the test is strictly less than 10.
        for (int i = 0; i < _ObstacleModelList.Count; i++)
        {
            model = _ObstacleModelList[i];   
            
            if( Math.Abs(Vector3.Distance(model.Position(),pHero._HeroModel.Position())) < 10)
            {
                 pHero.ApplyDrying();
                return true;
            }
        }

        // Crock blocks only count in phase 0, the EATME half of the cycle.
        if (_CrocktSW == 0)
        {
            // Each fixed crock covers two blocks: crock 1 blocks 140 and 169, crock 2 blocks 139
            // and 168, crock 3 blocks 131 and 160, crock 4 blocks 130 and 159. On a hit the fixed
            // crock is hidden and _Crock0 appears at the hero's block instead, until
            // SHOW_ALL_CROCKS shows it again.
            int cnt = pHero._CurrentBlock.IndexID;

            if (cnt == 140)
            {
                SpecialAction("SHOW_CROCK");
                _Crock1.visible = false;
                pHero.ApplyDrying();
                return true;
            }

            if (cnt == 169)
            {
                SpecialAction("SHOW_CROCK");
                _Crock1.visible = false;
                pHero.ApplyDrying();
                return true;
            }


            if (cnt == 139)
            {
                SpecialAction("SHOW_CROCK");
                _Crock2.visible = false;
                pHero.ApplyDrying();
                return true;
            }

            if (cnt == 168)
            {
                SpecialAction("SHOW_CROCK");
                _Crock2.visible = false;
                pHero.ApplyDrying();
                return true;
            }


            if (cnt == 131)
            {
                SpecialAction("SHOW_CROCK");
                _Crock3.visible = false;
                pHero.ApplyDrying();
                return true;
            }

            if (cnt == 160)
            {
                SpecialAction("SHOW_CROCK");
                _Crock3.visible = false;
                pHero.ApplyDrying();
                return true;
            }


            if (cnt == 130)
            {
                SpecialAction("SHOW_CROCK");
                _Crock4.visible = false;
                pHero.ApplyDrying();
                return true;
            }

            if (cnt == 159)
            {
                SpecialAction("SHOW_CROCK");
                _Crock4.visible = false;
                pHero.ApplyDrying();
                return true;
            }


        }

        // No bee was near, and either the crocks are idle or the hero is on none of the listed
        // blocks.
        return false; 
    }

    //#########################################################################
    public override string SpecialAction(string pAction)
    {
        // Returns "" for each of the four known commands and throws for anything else, so callers
        // must pass one of these exact strings. SHOW_CROCK takes direction, x position and block
        // from the campaign routine's hero, not from a parameter.
        if (pAction == "SHOW_CROCK")
        {
            char currDir = S.DM._MyGame._PlayCampaignRoutine._HERO_PLAYER._CurrentDir;
            float posHX = S.DM._MyGame._PlayCampaignRoutine._HERO_PLAYER._HeroModel.posX;

            _Crock0.Animation.SetAction("EATME");
            _Crock0.Animation.LoopBackAndForth = true;
            _Crock0.visible = _Crock0.enable = true;
            // _Crock0 is moved onto the block first, then raised 30 units and shifted 10 along X
            // below, so the offsets never build up across calls.
            _Crock0.Position(S.DM._MyGame._PlayCampaignRoutine._HERO_PLAYER._CurrentBlock.WorldPosition);
            _Crock0.posY += 30f;

            // Facing and side follow the direction: for 'U' or 'D' the sign of the hero's x
            // decides, so x of 5 gives rotY 90 and +10 in X while -5 gives 270 and -10; 'L' always
            // gives 90 and +10, 'R' 270 and -10. Any other direction keeps the previous rotY and
            // adds no X offset.
            if (currDir == 'U' || currDir == 'D')
            {
                if (posHX >= 0)
                {
                    _Crock0.rotY = 90f;
                    _Crock0.posX += 10f;
                }
                else
                {
                    _Crock0.rotY = 270f;
                    _Crock0.posX -= 10f;
                }
            }
            else
                if (currDir == 'L')
                {
                    _Crock0.rotY = 90f;
                    _Crock0.posX += 10f;
                }
                else
                    if (currDir == 'R')
                    {
                        _Crock0.rotY = 270f;
                        _Crock0.posX -= 10f;
                    }

            return "";
        }
        

        // Hides and disables only the roaming crock; crocks 1 to 4 are left alone.
        if (pAction == "HIDE_CROCK")
        {
            _Crock0.visible = _Crock0.enable = false;
            return "";
        }

        // Shows and enables the four fixed crocks, including any that UpdateCollision hid.
        if (pAction == "SHOW_ALL_CROCKS")
        {
            _Crock1.visible = _Crock1.enable = true;
            _Crock2.visible = _Crock2.enable = true;
            _Crock3.visible = _Crock3.enable = true;
            _Crock4.visible = _Crock4.enable = true;
            return "";
        }

        // Reopens blocks 42 to 44 closed by DoItemsMarker and sinks the gate 30 units. Setting the
        // flags again changes nothing, but each further call lowers the gate another 30 units.
        if (pAction == "OPEN_ENDDOOR")
        {
            _GridMap._PathBlockList[42].IsOpen = true;
            _GridMap._PathBlockList[43].IsOpen = true;
            _GridMap._PathBlockList[44].IsOpen = true;
            _GateEnd.posY -= 30f;
            return "";
        }

        // The unknown command text is put at the start of the exception message.
        throw new Exception(pAction + " | SpecialRoutine : Invalid action command");
    }
}
//##############################################################################
}//NAMESPACE
//##############################################################################
