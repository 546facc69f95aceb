/*
 * Groups four content sub-managers, for fonts, textures, effects and meshes, and ties them to the
 * game framework's content manager. The constructor builds the sub-managers, keeps the framework's
 * ContentManager and registers the instance in ZGLOBAL._ContentMngr. Unload clears one storage
 * tier from the font, texture and mesh sub-managers, and for two tiers also unloads a loader.
 * Release tears down all four sub-managers once. Call Unload only before Release, because Release
 * nulls the sub-manager fields.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

using FENREVIA.Content.Effect;
using FENREVIA.Content.Font;
using FENREVIA.Content.Texture;
using FENREVIA.Content.Mesh;

namespace FENREVIA.Content
{
    public class ContentMngr
    {
        internal ContentMngr(FENREVIA.Device.GameFramework gameFramework)
        {
            _FontContentMngr = new FontContentMngr();
            _TextureContentMngr = new TextureContentMngr();
            _EffectContentMngr = new EffectContentMngr();
            _MeshContentMngr = new MeshContentMngr();

            EXPOSE_CONTENT_MNGR = gameFramework.Content;

            // Registration comes last, so code that reaches the instance through ZGLOBAL finds the
            // sub-managers already built.
            ZGLOBAL._ContentMngr = this;
        }

        internal void Release()
        {
            // Later calls return here and do nothing.
            if (_IsDisposed) return;

            // Each field is nulled after its release, so the getters return null from then on.
            if (_FontContentMngr != null) { _FontContentMngr.Release(); _FontContentMngr = null; }
            if (_TextureContentMngr != null) { _TextureContentMngr.Release(); _TextureContentMngr = null; }
            if (_EffectContentMngr != null) { _EffectContentMngr.Release(); _EffectContentMngr = null; }
            if (_MeshContentMngr != null) { _MeshContentMngr.Release(); _MeshContentMngr = null; }

            _IsDisposed = true;
        }

        public FontContentMngr FontContentMngr { get { return _FontContentMngr; } }
        public TextureContentMngr TextureContentMngr { get { return _TextureContentMngr; } }
        /// <summary>
        /// The effect sub-manager is exposed under the name CustomEffectContentMngr.
        /// </summary>
        public EffectContentMngr CustomEffectContentMngr { get { return _EffectContentMngr; } }
        public MeshContentMngr MeshContentMngr { get { return _MeshContentMngr; } }

        /// <summary>
        /// Effects are not cleared for any tier; only Release frees them. A value that matches none
        /// of the three branches does nothing.
        /// </summary>
        public void Unload(ContentStorageType storageType)
        {
            if (storageType == ContentStorageType.Scene)
            {
                _FontContentMngr.RemoveAll(ContentStorageType.Scene);
                _TextureContentMngr.RemoveAll(ContentStorageType.Scene);
                _MeshContentMngr.RemoveAll(ContentStorageType.Scene);
                // After the per-type removal, the Scene tier also unloads ZGLOBAL._SCONTENT.
                ZGLOBAL._SCONTENT.Unload(); 
            }
            else if (storageType == ContentStorageType.Self)
            {
                _FontContentMngr.RemoveAll(ContentStorageType.Self);
                _TextureContentMngr.RemoveAll(ContentStorageType.Self);
                _MeshContentMngr.RemoveAll(ContentStorageType.Self);
            }
            else if (storageType == ContentStorageType.Global)
            {
                _FontContentMngr.RemoveAll(ContentStorageType.Global);
                _TextureContentMngr.RemoveAll(ContentStorageType.Global);
                _MeshContentMngr.RemoveAll(ContentStorageType.Global);
                // This reads the framework through ZGLOBAL._GameFramework rather than through
                // EXPOSE_CONTENT_MNGR.
                ZGLOBAL._GameFramework.Content.Unload();
            }
        }

        public ContentManager EXPOSE_CONTENT_MNGR;

        internal FontContentMngr _FontContentMngr;
        internal TextureContentMngr _TextureContentMngr;
        internal EffectContentMngr _EffectContentMngr;
        internal MeshContentMngr _MeshContentMngr;

        // the names the content classes use
        internal TextureContentMngr _textureContMngr { get { return _TextureContentMngr; } }
        internal EffectContentMngr _effectContMngr { get { return _EffectContentMngr; } }
        internal MeshContentMngr MeshContents { get { return _MeshContentMngr; } }

        /// <summary>
        /// Only Release sets this flag.
        /// </summary>
        internal bool _IsDisposed = false;
    }
}
