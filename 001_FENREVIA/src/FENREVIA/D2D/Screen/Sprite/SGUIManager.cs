/*
 * Holds screen sprites in a uint-keyed dictionary and draws them, using the same UID, unique-name,
 * lookup and removal scheme as the layer manager. The two Create overloads fill in position,
 * texture content, source rectangle and bounding-rect size. They take these either from the whole
 * texture or from a caller-given corner pair. When the texture content is null or destroyed, they
 * fall back to a hidden one-pixel sprite. Draw is called once per layer pass inside an open
 * SpriteBatch batch: it picks the sprites belonging to that pass and draws the visible ones with
 * their transform fields. When asked, it also draws a four-strip outline around a sprite's
 * bounding rect.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;


namespace FENREVIA.D2D.Screen.Sprite
{
    public class SGUIManager
    {
        internal Dictionary<uint, SSpriteEntity> _Entities;
        internal uint _LastUID;
        /// <summary>
        /// Guards Destroy so only its first call releases the sprites and nulls the dictionary. No
        /// other member may be called afterwards.
        /// </summary>
        internal bool _IsDestroyed = true;

        internal SGUIManager()
        {
            _Entities = new Dictionary<uint, SSpriteEntity>();
            _LastUID = 0;
            _IsDestroyed = false;
        }
        internal void Destroy()
        {
            if (_IsDestroyed) return;

            foreach (KeyValuePair<uint, SSpriteEntity> e in _Entities) e.Value.Release();

            _Entities.Clear();
            _Entities = null;

            _IsDestroyed = true;
        }


        /// <summary>
        /// Sizes the sprite from the whole texture. A 64x32 texture gives a 64x32 source rectangle
        /// at 0,0 and a 64x32 draw rect at the truncated position, so 10.7, 5.2 becomes 10, 5.
        /// </summary>
        public SSpriteEntity Create(string entityName, float posX, float posY,
                                            FENREVIA.Content.Texture.TextureContent textureCont)
        {
            SSpriteEntity sprite = new SSpriteEntity();
            sprite.ZU000000020 = CreateUID();
            sprite.ZU000000065 = CreateUniqueName(entityName, 0);

            sprite.ZU000000035.X = posX;
            sprite.ZU000000035.Y = posY;
            sprite.ZU000000172 = textureCont;
            sprite.ZU000000174._DrawRect.X = (int)posX;
            sprite.ZU000000174._DrawRect.Y = (int)posY;

            // Missing or destroyed texture content gets a 1x1 size here, and the matching branch
            // below hides the sprite through SetNoTexture.
            if ((textureCont == null) || (textureCont.IsDestroyed))
            {
                sprite.ZU000000174._Height = 1;
                sprite.ZU000000174._Width = 1;

                sprite.ZU000000174._DrawRect.Height = 1;
                sprite.ZU000000174._DrawRect.Width = 1;
            }
            else
            {
                sprite.ZU000000174._Height = textureCont.Height;
                sprite.ZU000000174._Width = textureCont.Width;

                sprite.ZU000000174._DrawRect.Height = textureCont.Height;
                sprite.ZU000000174._DrawRect.Width = textureCont.Width;
            }

            // Runs after the stored size and all four DrawRect fields are set, so it sees their
            // final values.
            sprite.ZU000000174.UpdateRect();

            if ((textureCont == null) || (textureCont.IsDestroyed))
            {
                sprite.SetNoTexture();
            }
            else
            {
                sprite.ZU000000173.X = 0;
                sprite.ZU000000173.Y = 0;
                sprite.ZU000000173.Height = textureCont.Height;
                sprite.ZU000000173.Width = textureCont.Width;
            }

            //----- save to collection
            OnEntityCreated(sprite);
            _Entities.Add(_LastUID, sprite);
            return sprite;
        }
        /// <summary>
        /// Takes a source region by its top-left and bottom-right corners, with the bottom-right
        /// edge exclusive. Top (16, 32) and bottom (48, 64) give a 32x32 region at (16, 32). Equal
        /// corners pass the checks and give a zero-size region.
        /// </summary>
        public SSpriteEntity Create(string entityName, float posX, float posY,
                                            FENREVIA.Content.Texture.TextureContent textureCont,
                                           int imageSourceTopX, int imageSourceTopY, int imageSourceBottomX, int imageSourceBottomY)
        {
            // Negative or reversed corners throw before CreateUID runs, so a failed call leaves
            // the counter and the dictionary unchanged.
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

            SSpriteEntity sprite = new SSpriteEntity();
            sprite.ZU000000020 = CreateUID();
            sprite.ZU000000065 = CreateUniqueName(entityName, 0);

            sprite.ZU000000035.X = posX;
            sprite.ZU000000035.Y = posY;
            sprite.ZU000000172 = textureCont;
            sprite.ZU000000174._DrawRect.X = (int)posX;
            sprite.ZU000000174._DrawRect.Y = (int)posY;

            if ((textureCont == null) || (textureCont.IsDestroyed))
            {
                sprite.ZU000000174._Height = 1;
                sprite.ZU000000174._Width = 1;

                sprite.ZU000000174._DrawRect.Height = 1;
                sprite.ZU000000174._DrawRect.Width = 1;
            }
            else
            {
                sprite.ZU000000174._Height = imageSourceBottomY - imageSourceTopY;
                sprite.ZU000000174._Width = imageSourceBottomX - imageSourceTopX;

                sprite.ZU000000174._DrawRect.Height = imageSourceBottomY - imageSourceTopY;
                sprite.ZU000000174._DrawRect.Width = imageSourceBottomX - imageSourceTopX;
            }

            sprite.ZU000000174.UpdateRect();

            if ((textureCont == null) || (textureCont.IsDestroyed))
            {
                sprite.SetNoTexture();
            }
            else
            {
                sprite.ZU000000173.X = imageSourceTopX;
                sprite.ZU000000173.Y = imageSourceTopY;
                sprite.ZU000000173.Height = imageSourceBottomY - imageSourceTopY;
                sprite.ZU000000173.Width = imageSourceBottomX - imageSourceTopX;
            }

            //----- save to collection
            OnEntityCreated(sprite);
            _Entities.Add(_LastUID, sprite);
            return sprite;
        }

        private void OnEntityCreated(SSpriteEntity pEntity)
        {
        }

        /// <summary>
        /// Same counter-then-scan scheme as the layer manager, over this manager's own keys.
        /// </summary>
        private uint CreateUID()
        {
            if (_LastUID < uint.MaxValue)
            {
                _LastUID++;
                if (_LastUID < uint.MaxValue) return _LastUID;
            }

            for (uint i = 1; i < uint.MaxValue; i++)
            {
                if (!_Entities.ContainsKey(i)) return i;
            }

            throw new Exception("SLayerManager.Create | Exceeds text manager maximum collection capacity");
        }

        /// <summary>
        /// Appends 1, 2, ... to pName until no other sprite uses the name. pSkipMyUID lets the
        /// sprite with that key keep its own name.
        /// </summary>
        internal string CreateUniqueName(string pName, uint pSkipMyUID)
        {
            int i = 0;
            string s = pName;
            bool tagB = false;

            //-----
            while (true)
            {
                if (i > 0) s = pName + i.ToString();

                tagB = false;
                foreach (KeyValuePair<uint, SSpriteEntity> e in _Entities)
                {
                    if (e.Value.ZU000000065 == s)
                    {
                        if ((pSkipMyUID > 0) && (e.Key == pSkipMyUID)) continue;

                        tagB = true;
                        break;
                    }
                }

                if (!tagB) return s;
                i++;
            }
        }
        /// <summary>
        /// Position in dictionary enumeration order, found by walking the entries one at a time.
        /// </summary>
        public SSpriteEntity GetEntity(int index)
        {
            if ((index < 0) || (index >= _Entities.Count)) return null;
            int i = 0;
            foreach (KeyValuePair<uint, SSpriteEntity> e in _Entities)
            {
                if (i == index) return e.Value;
                i++;
            }
            return null;
        }
        public SSpriteEntity GetEntity(uint UID)
        {
            SSpriteEntity e = null;

            if (!_Entities.TryGetValue(UID, out e)) return null;
            return e;
        }
        public SSpriteEntity GetEntity(string name)
        {
            if ((name == null) || (name == "")) return null;
            foreach (KeyValuePair<uint, SSpriteEntity> e in _Entities)
            {
                if (e.Value.ZU000000065 == name) return e.Value;
            }
            return null;
        }
        /// <summary>
        /// Returns right after removing, so the removal inside the foreach never meets a further
        /// enumerator step.
        /// </summary>
        public bool Remove(int index)
        {
            if ((index < 0) || (index >= _Entities.Count)) return false;
            int i = 0;
            foreach (KeyValuePair<uint, SSpriteEntity> e in _Entities)
            {
                if (i == index)
                {
                    e.Value.Release();
                    _Entities.Remove(e.Key);
                    return true;
                }
                i++;
            }
            return false;
        }
        /// <summary>
        /// UIDs start at 1, so 0 is rejected. An unknown UID releases nothing and returns false.
        /// </summary>
        public bool Remove(uint UID)
        {
            if (UID == 0) return false;
            SSpriteEntity e = null;
            if (_Entities.TryGetValue(UID, out e))
                e.Release();
            if (_Entities.Remove(UID)) return true;
            else return false;
        }
        public bool Remove(string name)
        {
            if ((name == null) || (name == "")) return false;

            foreach (KeyValuePair<uint, SSpriteEntity> e in _Entities)
            {
                if (e.Value.ZU000000065 == name)
                {
                    e.Value.Release();
                    _Entities.Remove(e.Key);
                    return true;
                }
            }
            return false;
        }
        public void Clear()
        {
            foreach (KeyValuePair<uint, SSpriteEntity> e in _Entities)
            {
                e.Value.Release();
            }
            _Entities.Clear();
        }

        public int Count { get { return _Entities.Count; } }


        internal void Update()
        {
        }
        //-----
        SSpriteEntity _Draw_SprE = null;
        /// <summary>
        /// Texture index chosen for the current sprite. Draw sets it again for every visible
        /// sprite.
        /// </summary>
        int _Draw_TextIdx = 0;
        /// <summary>
        /// A pLayerUID of 0 draws sprites that have no layer. Any other value draws only sprites
        /// whose layer has that UID and is not released. Sprites flagged with ZU000000106 are
        /// skipped in every pass.
        /// </summary>
        internal void Draw(uint pLayerUID)
        {
            if (_Entities.Count <= 0) return;

            foreach (KeyValuePair<uint, SSpriteEntity> e in _Entities)
            {
                _Draw_SprE = e.Value;
                if (_Draw_SprE == null || _Draw_SprE.ZU000000106) continue;

                if (_Draw_SprE.ZU000000202 == null)
                {
                    if (pLayerUID != 0) continue;
                }
                else
                {
                    if (_Draw_SprE.ZU000000202.ZU000000106 && pLayerUID != 0) continue;
                    if (_Draw_SprE.ZU000000202.ZU000000020 != pLayerUID) continue;
                }

                //-----
                if (_Draw_SprE.visible)
                {
                    // Index 0 is the fallback. A SetTextureContentIndex of 3 on content with 3
                    // textureTypeCon entries is out of range and draws entry 0, as does any
                    // negative value.
                    if ((_Draw_SprE.SetTextureContentIndex > 0) && (_Draw_SprE.SetTextureContentIndex < _Draw_SprE.ZU000000172.textureTypeCon.Length))
                        _Draw_TextIdx = _Draw_SprE.SetTextureContentIndex;
                    else
                        _Draw_TextIdx = 0;
                    // The arguments follow SpriteBatch.Draw(texture, position, source, color,
                    // rotation, origin, scale, effects, layerDepth). So ZU000000177 is the tint,
                    // ZU000000176 the rotation, ZU000000175 the origin, ZU000000003 the scale and
                    // ZU000000180 the depth.
                    ZGLOBAL._2GD.Draw(_Draw_SprE.ZU000000172.GetTexture(_Draw_TextIdx) as Texture2D,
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

                //-----
                if (_Draw_SprE.ZU000000174.IsDrawBoundingRect)
                {
                    // The outline is drawn even when the sprite is not visible, as long as
                    // IsDrawBoundingRect is set.
                    DrawBoundingRect(_Draw_SprE);
                }

            }//	loop

            // Dropping the reference keeps the field from holding a sprite between frames.
            _Draw_SprE = null;
        }//	Draw

        //-----
        Color _LineColor = Color.White;
        /// <summary>
        /// One rectangle, rewritten for each of the four strips.
        /// </summary>
        Rectangle _LineRect = new Rectangle();
        /// <summary>
        /// Draws four strips of thickness t. With top-left (100, 50), bottom-right (132, 82), a
        /// 32x32 size and t of 2, the strips are: top (98, 48, 36, 2), right (132, 48, 2, 36),
        /// bottom (98, 82, 36, 2) and left (98, 48, 2, 36). The strips sit just outside the rect
        /// and overlap at the corners.
        /// </summary>
        void DrawBoundingRect(SSpriteEntity pEntity)
        {
            // Returns with no outline when the texture content is null or has ZU000000106 set.
            if (pEntity.ZU000000172 == null || pEntity.ZU000000172.ZU000000106) return;

            //-----
            Texture2D rect = Helper.Graphics.GetDefaultColoredTexture(pEntity.ZU000000174.RectColorBounding);
            
            int t = pEntity.ZU000000174.boundingRectThickness;
            int tx2 = t * 2;

            int h = pEntity.ZU000000174._Height;
            int w = pEntity.ZU000000174._Width;

            int topX = (int)pEntity.ZU000000174._SpriteRect.TopLeft.X;
            int topY = (int)pEntity.ZU000000174._SpriteRect.TopLeft.Y;
            int botX = (int)pEntity.ZU000000174._SpriteRect.BottomRight.X;
            int botY = (int)pEntity.ZU000000174._SpriteRect.BottomRight.Y;


            //-----
            _LineRect.X = topX - t;
            _LineRect.Y = topY - t;
            _LineRect.Width = w + tx2;
            _LineRect.Height = t;
            // _LineColor is white, so the texture is drawn untinted, in the colour requested
            // through RectColorBounding.
            ZGLOBAL._2GD.Draw(rect, _LineRect, _LineColor);

            _LineRect.X = botX;
            _LineRect.Y = topY - t;
            _LineRect.Width = t;
            _LineRect.Height = h + tx2;
            ZGLOBAL._2GD.Draw(rect, _LineRect, _LineColor);

            _LineRect.X = topX - t;
            _LineRect.Y = botY;
            _LineRect.Width = w + tx2;
            _LineRect.Height = t;
            ZGLOBAL._2GD.Draw(rect, _LineRect, _LineColor);

            _LineRect.X = topX + -t;
            _LineRect.Y = topY - t;
            _LineRect.Width = t;
            _LineRect.Height = h + tx2;
            ZGLOBAL._2GD.Draw(rect, _LineRect, _LineColor);

        }


    }//  end class


}//  end namespace
