using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENREVIA.D2D.Screen.Sprite
{
    /// <summary>
    /// FENREVIA sprite manager class.
    /// 
    /// Manages various sprite entities in the game.
    /// Add sprite entity using the Create method.
    /// Remove sprite entity using the Remove method
    /// </summary>
    public class SSpriteManager
    {

        /// <summary>
        /// SpriteEntity collection
        /// </summary>
        internal Dictionary<uint, SSpriteEntity> _Entities;

        /// <summary>
        /// unique ID seed for the next sprite entity
        /// </summary>
        internal uint _UIDSeed;

        /// <summary>
        /// The class is disposed or not
        /// </summary>
        internal bool _IsDisposed = true;

        /// <summary>
        /// Scratch fields reused by Draw and DrawBoundingRect. _Draw_SprE is cleared after each
        /// Draw so that no entity reference lingers.
        /// </summary>
        private SSpriteEntity _Draw_SprE = null;
        private int _Draw_TextIdx = 0;
        private Color _LineColor = Color.White;
        private Rectangle _LineRect = new Rectangle();


        /// <summary>
        /// Constructor
        /// </summary>
        internal SSpriteManager()
        {
            _Entities = new Dictionary<uint, SSpriteEntity>();
            _UIDSeed = 0u;
            _IsDisposed = false;
        }



        /// <summary>
        /// dispose all internal classes
        /// </summary>
        internal void Dispose()
        {
            // Runs once only. Afterward _Entities is null, so no other member may be called.
            if (_IsDisposed) return;

            // dispose sprite entities
            foreach (var entry in _Entities) entry.Value.Release();
            _Entities.Clear();
            _Entities = null;

            _IsDisposed = true;
        }





        #region Create 1




        /// <summary>
        /// Create and add sprite entity function.
        /// 
        /// @param 1:entity name
        /// @param 2:position X
        /// @param 3:position Y
        /// @param 4:texture content reference
        /// 
        /// @returns sprite entity reference
        /// 
        /// </summary>
        public SSpriteEntity Create(
            string entityName,
            float posX, float posY,
            FENREVIA.Content.Texture.TextureContent textureCont)
        {


            // create new sprite entity
            var entity = new SSpriteEntity();

            // uinque id
            entity.ZU000000020 = this.GetNextUID();

            // check entity name duplication, rename it when 
            // there is already same name in collection
            entity.ZU000000065 = this.GetUniqueName(entityName, 0);

            // position
            entity.ZU000000035.X = posX;
            entity.ZU000000035.Y = posY;

            // texture content
            entity.ZU000000172 = textureCont;

            // Bounding Rect
            entity.ZU000000174._DrawRect.X = (int)(posX);
            entity.ZU000000174._DrawRect.Y = (int)(posY);

            // A missing or destroyed texture still gets a 1x1 box, so the bounding rect is never
            // zero-sized.
            if (textureCont == null || textureCont.IsDestroyed)
            {
                entity.ZU000000174._Height = 1;
                entity.ZU000000174._Width = 1;

                entity.ZU000000174._DrawRect.Height = 1;
                entity.ZU000000174._DrawRect.Width = 1;
            }
            else
            {
                entity.ZU000000174._Height = textureCont.Height;
                entity.ZU000000174._Width = textureCont.Width;

                entity.ZU000000174._DrawRect.Height = textureCont.Height;
                entity.ZU000000174._DrawRect.Width = textureCont.Width;
            }

            // Must follow the _DrawRect writes, because the collision rect is only recomputed
            // here.
            entity.ZU000000174.UpdateRect();

            if (textureCont == null || textureCont.IsDestroyed)
            {
                entity.SetNoTexture();
            }
            else
            {
                // The source rectangle covers the whole texture.
                entity.ZU000000173.X = 0;
                entity.ZU000000173.Y = 0;
                entity.ZU000000173.Height = textureCont.Height;
                entity.ZU000000173.Width = textureCont.Width;
            }

            // Empty hook. It runs before the entity is added to the collection.
            this.OnCreated(entity);

            this._Entities.Add(this._UIDSeed, entity);

            return entity;
        }



        #endregion





        #region Create 2

        /// <summary>
        /// Create and add sprite entity function using a part of the texture
        /// </summary>
        /// <param name="entityName">entity name</param>
        /// <param name="posX">position X</param>
        /// <param name="posY">position Y</param>
        /// <param name="textureCont">texture content reference</param>
        /// <param name="imageSourceTopX">image source top-left X</param>
        /// <param name="imageSourceTopY">image source top-left Y</param>
        /// <param name="imageSourceBottomX">image source bottom-right X</param>
        /// <param name="imageSourceBottomY">image source bottom-right Y</param>
        /// <returns>sprite entity</returns>
        public SSpriteEntity Create(
            string entityName,
            float posX, float posY,
            FENREVIA.Content.Texture.TextureContent textureCont,
            int imageSourceTopX, int imageSourceTopY,
            int imageSourceBottomX, int imageSourceBottomY)
        {


            // Imagee source error Checking
            if (imageSourceTopX < 0)
            {
                throw new Exception("imageSourceTopX should be greater than or equal to 0");
            }

            if (imageSourceTopY < 0)
            {
                throw new Exception("imageSourceTopY should be greater than or equal to 0");
            }

            if (imageSourceBottomX < imageSourceTopX)
            {
                throw new Exception("imageSourceBottomX should be greater than or equal to imageSourceTopX");
            }

            if (imageSourceBottomY < imageSourceTopY)
            {
                throw new Exception("imageSourceBottomY should be greater than or equal to imageSourceTopY");
            }



            // create new sprite entity
            var entity = new SSpriteEntity();

            // uinque id
            entity.ZU000000020 = this.GetNextUID();

            // check entity name duplication, rename it when 
            // there is already same name in collection
            entity.ZU000000065 = this.GetUniqueName(entityName, 0);

            // position
            entity.ZU000000035.X = posX;
            entity.ZU000000035.Y = posY;

            // texture content
            entity.ZU000000172 = textureCont;

            // Bounding Rect
            entity.ZU000000174._DrawRect.X = (int)(posX);
            entity.ZU000000174._DrawRect.Y = (int)(posY);

            // The coordinates are validated even when the texture is missing, though they are
            // unused in that case.
            if (textureCont == null || textureCont.IsDestroyed)
            {
                entity.ZU000000174._Height = 1;
                entity.ZU000000174._Width = 1;

                entity.ZU000000174._DrawRect.Height = 1;
                entity.ZU000000174._DrawRect.Width = 1;
            }
            else
            {
                // The size is bottom minus top, so the bottom-right coordinate is exclusive. For
                // example, top 16 and bottom 48 give 32 pixels.
                entity.ZU000000174._Height = imageSourceBottomY - imageSourceTopY;
                entity.ZU000000174._Width = imageSourceBottomX - imageSourceTopX;

                entity.ZU000000174._DrawRect.Height = imageSourceBottomY - imageSourceTopY;
                entity.ZU000000174._DrawRect.Width = imageSourceBottomX - imageSourceTopX;
            }

            entity.ZU000000174.UpdateRect();

            if (textureCont == null || textureCont.IsDestroyed)
            {
                entity.SetNoTexture();
            }
            else
            {
                entity.ZU000000173.X = imageSourceTopX;
                entity.ZU000000173.Y = imageSourceTopY;
                entity.ZU000000173.Height = imageSourceBottomY - imageSourceTopY;
                entity.ZU000000173.Width = imageSourceBottomX - imageSourceTopX;
            }


            this.OnCreated(entity);

            this._Entities.Add(this._UIDSeed, entity);

            return entity;
        }

        #endregion







        private void OnCreated(SSpriteEntity pEntity)
        {
        }






        /// <summary>
        /// Issues IDs from 1 up to uint.MaxValue - 1, so 0 is never returned; Remove(uint) and
        /// GetUniqueName treat 0 as "none". When the seed is uint.MaxValue - 1, it increments to
        /// uint.MaxValue, fails the second check and falls into the scan. From then on, every call
        /// scans for the first key not in use.
        /// </summary>
        private uint GetNextUID()
        {
            // finding unused seed number from 1 to 4294967295
            if (this._UIDSeed < uint.MaxValue)
            {
                this._UIDSeed += 1;
                if (this._UIDSeed < uint.MaxValue) return this._UIDSeed;
            }

            // seed number reached to maximum(4294967295)
            // need to find unused number from existing entities
            for (uint uid = 1; uid < uint.MaxValue; uid++)
            {
                if (!this._Entities.ContainsKey(uid)) return uid;
            }

            // there is no empty space for add new entity (exceeds capacity)
            throw new Exception("SLayerManager.Create | Exceeds text manager maximum collection capacity");
        }






        /// <summary>
        ///  Check settings object name is existed, rename it
        ///  
        ///  This function ensures each entity name should be unique
        /// 
        /// @param 1:name
        /// @param 2:UID parameter => it will skip check for this UID entry
        /// 
        /// @return return without duplication name
        /// </summary>
        internal string GetUniqueName(string pName, uint pSkipMyUID)
        {
            int suffix = 0;
            string candidate = pName;

            bool isDuplicated = false;

            while (true)
            {

                if (suffix > 0) candidate = pName + suffix.ToString();
                isDuplicated = false;

                foreach (KeyValuePair<uint, SSpriteEntity> pair in _Entities)
                {
                    if (pair.Value.ZU000000065 == candidate)
                    {
                        // A nonzero pSkipMyUID lets an entity being renamed keep its own name
                        // without it counting as a duplicate.
                        if (pSkipMyUID > 0 && pair.Key == pSkipMyUID)
                        {
                            // ignore this.
                            continue;
                        }
                        else
                        {
                            isDuplicated = true;
                            break;
                        }
                    }
                }

                if (!isDuplicated) return candidate;

                suffix += 1;
            }
        }








        /// <summary>
        /// Get entity object from index
        /// ( get Nth entity from existing entities )
        /// 
        /// @param : dictionary collection index ( 0 ~ Count()-1 )
        /// 
        /// @return : SpriteEntity reference or null if there isn't entity for input index
        /// </summary>
        public SSpriteEntity GetEntity(int index)
        {
            // The index follows Dictionary enumeration order, which is not guaranteed to match
            // insertion order once entries have been removed. The lookup is linear.
            if (index < 0 || index >= _Entities.Count) return null;

            int i = 0;
            foreach (var pair in _Entities)
            {
                if (i == index) return pair.Value;
                i += 1;
            }

            return null;
        }



        /// <summary>
        /// Get entity object from unique number ID
        /// 
        /// @param : setting unique number ID
        /// 
        /// @return : SpriteEntity reference or null if there isn't entity for input UID
        /// </summary>
        public SSpriteEntity GetEntity(uint UID)
        {
            SSpriteEntity entity = null;
            if (!_Entities.TryGetValue(UID, out entity)) return null;

            return entity;
        }


        /// <summary>
        /// Get entity object from name
        /// 
        /// @param : entity name
        /// 
        /// @return : SpriteEntity reference or null if there isn't entity for input name
        /// </summary>
        public SSpriteEntity GetEntity(string name)
        {
            // Returns the first match. Create keeps names unique through GetUniqueName.
            if (name == null || name == "") return null;

            foreach (var pair in _Entities)
            {
                if (pair.Value.ZU000000065 == name) return pair.Value;
            }

            return null;
        }







        /// <summary>
        /// Remove entity object from index
        /// ( remove Nth entity from existing entities )
        /// 
        /// @param : dictionary collection index ( 0 ~ Count()-1 )
        /// 
        /// @return : if removed return true, not existed or invalid input will return false
        /// </summary>
        public bool Remove(int index)
        {
            if (index < 0 || index >= _Entities.Count) return false;

            int i = 0;
            foreach (var pair in _Entities)
            {
                if (i == index)
                {
                    // Release happens before removal. The method returns right after Remove, so
                    // the enumeration never continues over the modified dictionary.
                    pair.Value.Release();
                    _Entities.Remove(pair.Key);
                    return true;
                }

                i += 1;
            }

            return false;
        }



        /// <summary>
        /// Remove entity object from unique number ID
        /// 
        /// @param : setting unique number ID, 1
        /// 
        /// @return : if removed return true, not existed or invalid input will return false
        /// </summary>
        public bool Remove(uint UID)
        {
            // 0 is never issued by GetNextUID, so it is rejected without a lookup.
            if (UID == 0) return false;

            SSpriteEntity entity = null;
            if (_Entities.TryGetValue(UID, out entity))
                entity.Release();

            // An unknown UID skips Release and makes Remove return false.
            if (_Entities.Remove(UID)) return true;
            else return false;
        }



        /// <summary>
        /// Remove entity object from name
        /// 
        /// @param : entity name
        /// 
        /// @return : if removed return true, not existed or invalid input will return false
        /// </summary>
        public bool Remove(string name)
        {
            if (name == null || name == "") return false;

            foreach (var pair in _Entities)
            {
                if (pair.Value.ZU000000065 == name)
                {
                    pair.Value.Release();
                    _Entities.Remove(pair.Key);

                    return true;
                }
            }

            return false;
        }





        /// <summary>
        /// Remove all entities
        /// </summary>
        public void Clear()
        {
            // Release every entity first, then clear, so the dictionary is not changed during
            // enumeration.
            foreach (var pair in _Entities)
            {
                pair.Value.Release();
            }

            _Entities.Clear();
        }





        /// <summary>
        /// Exisitng entities count
        /// </summary>
        public int Count { get { return _Entities.Count; } }







        internal void Update()
        {
        }









        /// <summary>
        /// draw sprite entities
        /// </summary>
        /// <param name="pLayerUIModeID">Layer UI Mode ID</param>
        internal void Draw(uint pLayerUIModeID)
        {
            if (_Entities.Count <= 0) return;

            foreach (var pair in _Entities)
            {
                _Draw_SprE = pair.Value;
                // Entities with ZU000000106 set are skipped entirely, bounding rect included.
                if (_Draw_SprE == null || _Draw_SprE.ZU000000106) continue;

                // Without ZU000000202, an entity draws only in mode 0. With it, the entity draws
                // only when ZU000000202.ZU000000020 equals the mode ID, and only in mode 0 if
                // ZU000000202.ZU000000106 is set.
                if (_Draw_SprE.ZU000000202 == null)
                {
                    if (pLayerUIModeID != 0) continue;
                }
                else
                {
                    if (_Draw_SprE.ZU000000202.ZU000000106 && pLayerUIModeID != 0) continue;
                    if (_Draw_SprE.ZU000000202.ZU000000020 != pLayerUIModeID) continue;
                }

                if (_Draw_SprE.visible)
                {
                    // An index of 0 or less, or one past the end of textureTypeCon, falls back to
                    // texture 0.
                    if (_Draw_SprE.SetTextureContentIndex > 0
                       && _Draw_SprE.SetTextureContentIndex < _Draw_SprE.ZU000000172.textureTypeCon.Length)
                        _Draw_TextIdx = _Draw_SprE.SetTextureContentIndex;
                    else
                        _Draw_TextIdx = 0;

                    ZGLOBAL._2GD.Draw(
                        _Draw_SprE.ZU000000172.GetTexture(_Draw_TextIdx) as Texture2D,
                        _Draw_SprE.ZU000000035,
                        _Draw_SprE.ZU000000173,
                        _Draw_SprE.ZU000000177,
                        _Draw_SprE.ZU000000176,
                        _Draw_SprE.ZU000000175,
                        _Draw_SprE.ZU000000003,
                        _Draw_SprE.ZU000000178,
                        _Draw_SprE.ZU000000180
                    );
                }


                // draw bounding rect
                if (_Draw_SprE.ZU000000174.IsDrawBoundingRect)
                {
                    this.DrawBoundingRect(_Draw_SprE);
                }
            }


            _Draw_SprE = null;
        }



        private void DrawBoundingRect(SSpriteEntity pEntity)
        {
            // A missing texture, or one with ZU000000106 set, draws no outline.
            if (pEntity.ZU000000172 == null || pEntity.ZU000000172.ZU000000106) return;

            var lineTexture = FENREVIA.Helper.Graphics.GetDefaultColoredTexture(pEntity.ZU000000174.RectColorBounding);
            int thickness = pEntity.ZU000000174.boundingRectThickness;
            int doubleThickness = thickness * 2;
            int height = pEntity.ZU000000174._Height;
            int width = pEntity.ZU000000174._Width;
            int left = (int)pEntity.ZU000000174._SpriteRect.TopLeft.X;
            int top = (int)pEntity.ZU000000174._SpriteRect.TopLeft.Y;
            int right = (int)pEntity.ZU000000174._SpriteRect.BottomRight.X;
            int bottom = (int)pEntity.ZU000000174._SpriteRect.BottomRight.Y;

            // The strips lie outside the rect. The top and bottom strips extend one thickness past
            // each side to cover the corners. For example, left 10, top 20, width 32 and thickness
            // 1 give a top strip at x 9, y 19, 34 wide and 1 high.
            _LineRect.X = left - thickness;
            _LineRect.Y = top - thickness;
            _LineRect.Width = width + doubleThickness;
            _LineRect.Height = thickness;
            // _LineColor is white, so the visible color comes from lineTexture.
            ZGLOBAL._2GD.Draw(lineTexture, _LineRect, _LineColor);

            _LineRect.X = right;
            _LineRect.Y = top - thickness;
            _LineRect.Width = thickness;
            _LineRect.Height = height + doubleThickness;
            ZGLOBAL._2GD.Draw(lineTexture, _LineRect, _LineColor);

            _LineRect.X = left - thickness;
            _LineRect.Y = bottom;
            _LineRect.Width = width + doubleThickness;
            _LineRect.Height = thickness;
            ZGLOBAL._2GD.Draw(lineTexture, _LineRect, _LineColor);

            _LineRect.X = left + -thickness;
            _LineRect.Y = top - thickness;
            _LineRect.Width = thickness;
            _LineRect.Height = height + doubleThickness;
            ZGLOBAL._2GD.Draw(lineTexture, _LineRect, _LineColor);
        }





    }
}
