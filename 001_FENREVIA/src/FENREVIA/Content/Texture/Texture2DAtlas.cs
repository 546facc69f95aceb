/*
 * Holds one atlas texture with its URI, height and width, plus the ContentManager stored with it,
 * if any. Destroy disposes the texture, then unloads and disposes that manager, and marks the
 * atlas destroyed; later calls return at once. The texture content manager fills the fields
 * through internal aliases.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace FENREVIA.Content.Texture
{
    public class Texture2DAtlas
    {
        internal Int32 _height, _width;
        internal Texture2D _texture2D;
        internal String _uri;

        internal ContentManager _contentManager = null;
        internal Boolean _isDestroyed = true;

        /// <summary>
        /// Although the field defaults to destroyed, an atlas counts as live as soon as it is
        /// constructed.
        /// </summary>
        internal Texture2DAtlas()
        {
            _isDestroyed = false;
        }

        public void Destroy()
        {
            if (_isDestroyed) { return; }
            if(_texture2D != null)
            {
                _texture2D.Dispose();
                _texture2D = null;
            }

            if(_contentManager != null)
            {
                // Unload runs before Dispose so that assets loaded through this manager are
                // disposed as well.
                _contentManager.Unload();
                _contentManager.Dispose();
                _contentManager = null;
            }

            _isDestroyed = true;
        }


        public bool IsDestroyed { get { return _isDestroyed; } }
        public String URI { get { return _uri; } internal set { _uri = value; } }
        public Int32 Height { get { return _height; } }
        public Int32 Width { get { return _width; } }
       

        //  the names TextureContentMngr uses
        internal Texture2D textureTypeCon { get { return _texture2D; } set { _texture2D = value; } }
        internal ContentManager selfContent { get { return _contentManager; } set { _contentManager = value; } }
        internal Int32 memberSpriteHeight { get { return _height; } set { _height = value; } }
        internal Int32 memberSpriteWidth { get { return _width; } set { _width = value; } }
    }
}
