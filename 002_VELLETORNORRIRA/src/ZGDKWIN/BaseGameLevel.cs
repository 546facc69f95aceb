/*
 * Builds one game level from a compressed grid map file and later tears down everything the level
 * owns. The constructor turns the level ID into a map file path, hands it to GridMap and generates
 * the grid at once, so the level is playable as soon as it is constructed. Subclasses add level
 * behaviour by overriding the virtual hooks and fill the public queues with the entities and
 * content the level uses. CleanUp then destroys all queued entities, then meshes and textures, and
 * finally the grid map, leaving every field null.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using FENREVIA.Device;
using FENREVIA.IO;
using FENREVIA.Content.Texture;
using FENREVIA.Content.Mesh;
using FENREVIA.D3D;
using FENREVIA.D3D.Light;
using FENREVIA.D3D.Model;
using FENREVIA.D3D.Quad;
using FENREVIA.D3D.Billboard;
using FENREVIA.D3D.Particles;
using FENREVIA.D3D.Entity;

namespace ZGDKWIN
{
    /// <summary>
    /// The base hooks do nothing: the two bool hooks return false and SpecialAction returns an
    /// empty string, so a level that overrides none of them reports no new-block event, no
    /// collision and no action result.
    /// </summary>
    public class BaseGameLevel
    {
        #region LevelData

        /* Game Grid Map */
        public GridMap _GridMap;

        /* Level Play Mode Logic */
        public int _CurrentRegionID = 0;
        public bool _LevelCompleted = false;

        /* Level Content */
        public Queue<TextureContent> _QTextures = new Queue<TextureContent>();
        /// <summary>
        /// Each queue is an ownership list. CleanUp dequeues every item, calls Destroy on any that
        /// is non-null and not already destroyed, and then sets the queue to null. Nothing may be
        /// enqueued after CleanUp, because the queue reference is gone by then.
        /// </summary>
        public Queue<MeshContent> _QMapMesh = new Queue<MeshContent>();
        public Queue<ModelEntity> _QMapModel = new Queue<ModelEntity>();
        public Queue<QuadEntity> _QQuadModel = new Queue<QuadEntity>();
        public Queue<ParticlesEntity> _QPartModel = new Queue<ParticlesEntity>();
        public Queue<BillboardEntity> _QBillModel = new Queue<BillboardEntity>();
        public SoundEffectInstance _Level_MUSIK;

        #endregion
        #region BaseGameLevel

        /**--------------------------------------------------
           BaseGameLevel
        *---------------------------------------------------*/
        public BaseGameLevel(int levelID, int height, int size, Vector2 posOffset, bool swYtoZ)
        {
            // The ID goes into both the folder name and the file name.
            string levelName = levelID.ToString().Trim();
            // Example: levelID 3 gives Content/Content/Levels/Level3/GridLevel03.map, while
            // levelID 12 gives .../Level12/GridLevel012.map, because the "0" is literal text and
            // not zero padding.
            string filemap = "Content/Content/Levels/Level" + levelName + "/GridLevel0" + levelName + ".map";

            // GridMap reads the file in its constructor and throws an Exception naming the path if
            // that fails, so a level ID without a map file stops here.
            _GridMap = new GridMap(levelID, size, height, swYtoZ, posOffset, filemap);
            // GenerateMap loads the grid textures and creates every block, its quad and its
            // neighbour links. It has to run before any block lookup will find anything.
            _GridMap.GenerateMap(S.DM._Device);  
        }

        /**--------------------------------------------------
           InitializePlayerPosition
        *---------------------------------------------------*/
        public virtual void InitializePlayerPosition(HeroEntity pFrog){}

        /**--------------------------------------------------
           InitializeCameraPosition
        *---------------------------------------------------*/
        public virtual void InitializeCameraPosition() { }
        
        /**--------------------------------------------------
           UpdateEntities
        *---------------------------------------------------*/
        public virtual void UpdateEntities(HeroEntity pHero) { }        
        
        /**--------------------------------------------------
           UpdateOnNewBlock
        *---------------------------------------------------*/
        public virtual bool UpdateOnNewBlock(HeroEntity pHero) { return false; }

        /**--------------------------------------------------
           UpdateCollision
        *---------------------------------------------------*/
        public virtual bool UpdateCollision(HeroEntity pHero) { return false; }

        /**--------------------------------------------------
            SpecialAction
        *---------------------------------------------------*/
        public virtual string SpecialAction(string pAction) { return ""; }

        /**--------------------------------------------------
          CleanUp
        *---------------------------------------------------*/
        public virtual void CleanUp()
        {
            // Level Gameplay Entities
            if (_QMapModel != null)
            {
                // Draining with Dequeue empties the queue while destroying its items. A null
                // entry, or one already destroyed elsewhere, is just dropped. The three queues
                // below follow the same pattern.
                while (_QMapModel.Count > 0)
                {
                    ModelEntity entity = _QMapModel.Dequeue();
                    if (entity != null && !entity.IsDestroyed)
                    {
                        entity.Destroy();
                        entity = null;
                    }
                }
                _QMapModel.Clear();
                _QMapModel = null;
            }

            // Level Gameplay Entities
            if (_QQuadModel != null)
            {
                while (_QQuadModel.Count > 0)
                {
                    QuadEntity entity = _QQuadModel.Dequeue();
                    if (entity != null && !entity.IsDestroyed)
                    {
                        entity.Destroy();
                        entity = null;
                    }
                }
                _QQuadModel.Clear();
                _QQuadModel = null;
            }

            // Level Gameplay Entities
            if (_QBillModel != null)
            {
                while (_QBillModel.Count > 0)
                {
                    BillboardEntity entity = _QBillModel.Dequeue();
                    if (entity != null && !entity.IsDestroyed)
                    {
                        entity.Destroy();
                        entity = null;
                    }
                }
                _QBillModel.Clear();
                _QBillModel = null;
            }

            // Level Gameplay Entities
            if (_QPartModel != null)
            {
                while (_QPartModel.Count > 0)
                {
                    ParticlesEntity entity = _QPartModel.Dequeue();
                    if (entity != null && !entity.IsDestroyed)
                    {
                        entity.Destroy();
                        entity = null;
                    }
                }
                _QPartModel.Clear();
                _QPartModel = null;
            }

            // Level Content
            if (_QMapMesh != null)
            {
                // Mesh and texture content is released only after all gameplay entities have been
                // destroyed.
                while (_QMapMesh.Count > 0)
                {
                    MeshContent mem = _QMapMesh.Dequeue();
                    if (mem != null && !mem.IsDestroyed)
                    {
                        mem.Destroy();
                        mem = null;
                    }
                }
                _QMapMesh.Clear();
                _QMapMesh = null;
            }

            // Level Content
            if (_QTextures != null)
            {
                while (_QTextures.Count > 0)
                {
                    TextureContent tmem = _QTextures.Dequeue();
                    if (tmem != null && !tmem.IsDestroyed)
                    {
                        tmem.Destroy();
                        tmem = null;
                    }
                }
                _QTextures.Clear();
                _QTextures = null;
            }

            // GridMap.CleanUp has its own guard against a second run. Because every field here
            // ends up null, calling this CleanUp again does nothing.
            if (_GridMap != null)
            {
                _GridMap.CleanUp();
                _GridMap = null;
            }
        } // end of CleanUp()
        #endregion
    } // end of class BaseGameLevel
} // end of namespace ZGDKWIN
