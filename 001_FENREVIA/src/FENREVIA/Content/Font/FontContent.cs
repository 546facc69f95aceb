using System;
using Microsoft.Xna.Framework.Graphics;

namespace FENREVIA.Content.Font
{
    public class FontContent
    {
        internal UInt32 _uid = 0;
        internal String _name;
        internal ContentStorageType _storageType;

        internal SpriteFont ZU000000211 = null;     //  sprite font
        internal Boolean ZU000000106 = true;        //  destroyed

        internal FontContent()
        {

        }

        internal void Release()
        {
            if (ZU000000106) { return; }

            ZU000000211 = null;
            ZU000000106 = true;
        }

        public void Destroy()
        {
            if (ZU000000106) { return; }
            ZGLOBAL._ContentMngr._FontContentMngr.Remove(_uid);
        }

        public string name
        {
            get { return _name; }
            set { _name = ZGLOBAL._ContentMngr._FontContentMngr.GetUniqueName(value, _uid); }
        }

        public ContentStorageType StorageType { get { return _storageType; } }
    }
}
