/*
 * Describes one texture asset: id, name, URI, storage kind, size, image count, optional animation
 * keys, and the images themselves, kept in one of four arrays by texture kind. Instances are live
 * from construction. Release disposes each image below _imageCount and, for Self storage with 2D
 * images, unloads and disposes the content manager; Destroy asks the texture manager to remove
 * this id. The internal textureTypeCon setter sorts an incoming array into the right field by its
 * runtime type, and GetTexture reads only the field that matches _textureType.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace FENREVIA.Content.Texture
{
    public class TextureContent
    {
        internal UInt32 _uid = 0;
        internal String _name;
        internal String _uri;
        internal ContentStorageType _storageType;

        internal TextureContentCreationType _creationType;
        internal TextureType _textureType;
        /// <summary>
        /// _imageCount serves as the loop and index bound in Release and GetTexture, so it must not
        /// exceed the length of the array being held, and every slot below it must hold an image
        /// for Release.
        /// </summary>
        internal Int32 _height, _width, _imageCount;
        internal Boolean _isDestroyed = true;

        internal ContentManager _contentManager = null;
        internal Microsoft.Xna.Framework.Graphics.Texture[] _textures = null;
        internal Texture2D[] _texture2D = null;
        internal Texture3D[] _texture3D = null;
        internal TextureCube[] _textureCube = null;
        internal Boolean _isAnimated = false;
        internal TextureAnimationKey[] _animationKeys = null;


        public Object TAG;


        internal TextureContent()
        {
            _isDestroyed = false; 
        }

        internal void Release()
        {
            if (_isDestroyed) { return; }
            int I = 0;

            if(_textures != null)
            {
                for (I = 0; I < _imageCount; I++)
                {
                    _textures[I].Dispose();
                    _textures[I] = null;
                }

                _textures = null;
            }

            if (_texture2D != null)
            {
                // For Global or Scene storage the content manager is left as it is.
                if (_storageType == ContentStorageType.Self && _contentManager != null)
                {
                    _contentManager.Unload();
                    _contentManager.Dispose();
                    _contentManager = null;
                }

                for (I = 0; I < _imageCount; I++)
                {
                    _texture2D[I].Dispose();
                    _texture2D[I] = null;
                }

                _texture2D = null;
            }

            if (_texture3D != null)
            {
                for (I = 0; I < _imageCount; I++)
                {
                    _texture3D[I].Dispose();
                    _texture3D[I] = null;
                }

                _texture3D = null;
            }


            if (_textureCube != null)
            {
                for (I = 0; I < _imageCount; I++)
                {
                    _textureCube[I].Dispose();
                    _textureCube[I] = null;
                }

                _textureCube = null;
            }

            // Animation keys are only dropped, since they hold no graphics resources.
            if(_animationKeys != null)
            {
                _animationKeys = null;
            }
            
            _isDestroyed = true;
        }

        /// <summary>
        /// Does nothing once destroyed; otherwise it hands this id to the texture manager's Remove.
        /// </summary>
        public void Destroy()
        {
            if (_isDestroyed) { return; }
            ZGLOBAL._ContentMngr._textureContMngr.Remove(_uid);
        }

        public bool IsDestroyed { get { return _isDestroyed; } }
        public UInt32 UID { get { return _uid; } }
        public string name 
        { 
            get { return _name; }
            // The manager is given this content's own id so its current name does not count as a
            // clash.
            set { _name = ZGLOBAL._TextureContMngr.GetUniqueName(value, _uid); }
        }
        public String URI { get { return _uri; } internal set { _uri = value; } }
        public Int32 Height { get { return _height; } }
        public Int32 Width { get { return _width; } }
        public ContentStorageType StorageType { get { return _storageType; } internal set { _storageType = value; } }
        public TextureType TextureType { get { return _textureType; } }
        public TextureContentCreationType CreationType { get { return _creationType; } }
        /// <summary>
        /// Returns null for an index outside 0 to _imageCount-1, or when the array for _textureType
        /// is null. The result is typed Object, so callers cast it to Texture2D, Texture3D,
        /// TextureCube or Texture as TextureType says.
        /// </summary>
        public Object GetTexture(Int32 index)
        {
            if (index < 0 || index >= _imageCount) { return null; }
            else if (_textureType == TextureType.Texture2D && _texture2D != null) { return _texture2D[index]; }
            else if (_textureType == TextureType.Texture3D && _texture3D != null) { return _texture3D[index]; }
            else if (_textureType == TextureType.Texture && _textures != null) { return _textures[index]; }
            else if (_textureType == TextureType.TextureCube && _textureCube != null) { return _textureCube[index]; }
            else { return null; }
        }
        public Int32 ImageCount { get { return _imageCount; } }
        public Boolean IsAnimated { get { return _isAnimated; } }
        public TextureAnimationKey[] AnimationKeys { get { return _animationKeys; } }

        //  the names TextureContentMngr and the engine use
        internal Microsoft.Xna.Framework.Graphics.Texture[] textureTypeCon
        {
            get
            {
                // The getter returns the first non-null array in the order 2D, 3D, cube, plain.
                if (_texture2D != null) { return _texture2D; }
                if (_texture3D != null) { return _texture3D; }
                if (_textureCube != null) { return _textureCube; }
                return _textures;
            }
            set
            {
                // Example: a Texture2D[] fills _texture2D and sets the other three to null; an
                // array created as Texture[] matches none of the casts and ends up in _textures.
                _texture2D = value as Texture2D[];
                _texture3D = value as Texture3D[];
                _textureCube = value as TextureCube[];
                _textures = (_texture2D == null && _texture3D == null && _textureCube == null) ? value : null;
            }
        }
        internal Int32 memberCount { get { return _imageCount; } set { _imageCount = value; } }
        internal UInt32 m_UID { get { return _uid; } set { _uid = value; } }
        internal UInt32 ZU000000020 { get { return _uid; } }
        internal String m_name { get { return _name; } set { _name = value; } }
        internal TextureType textureType
        {
            get { return _textureType; }
            //  a plain Texture content keeps its images where GetTexture looks for them
            set { _textureType = value; if (value == TextureType.Texture && _textures == null) { _textures = _texture2D; _texture2D = null; } }
        }
        internal Boolean isAnimatable { get { return _isAnimated; } set { _isAnimated = value; } }
        internal Boolean isBytesData = false;
        internal Int32 memberSpriteHeight { get { return _height; } set { _height = value; } }
        internal Int32 memberSpriteWidth { get { return _width; } set { _width = value; } }
        internal ContentManager selfContent { get { return _contentManager; } set { _contentManager = value; } }
        internal TextureAnimationKey[] m_keys { get { return _animationKeys; } set { _animationKeys = value; } }
        internal Boolean ZU000000106 { get { return _isDestroyed; } }
        internal Boolean _IsLoaded { get { return !_isDestroyed; } }
        internal void unmanagedObject() { Release(); }
    }
}
