using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FENREVIA.Content.Font
{
    public class FontContentMngr
    {
        internal Dictionary<UInt32, FontContent> _contents;
        internal UInt32 _UIDCtr;

        internal FontContentMngr()
        {
            _contents = new Dictionary<UInt32, FontContent>();
            _UIDCtr = 0;
        }

        internal void Release()
        {
            Clear();
            _contents.Clear();
            _contents = null;
        }

        public FontContent Load(string fontXnbFilePath, ContentStorageType storageType)
        {
            if (storageType == ContentStorageType.Self)
            {
                throw new Exception("Valid storageType are Global or Scene only for font content xnb.");
            }
            SpriteFont font = null;
            try
            {
                if (storageType == ContentStorageType.Global)
                {
                    font = ZGLOBAL._GCONTENT.Load<SpriteFont>(fontXnbFilePath);
                }

                if (storageType == ContentStorageType.Scene)
                {
                    font = ZGLOBAL._SCONTENT.Load<SpriteFont>(fontXnbFilePath);
                }
            }
            catch
            {
                throw new Exception("Unable to load font content or file does not exist |" + fontXnbFilePath);
            }

            string content_origial_name = Helper.IO.GetFileNameFromFilePath(fontXnbFilePath, false);
            FontContent nc = new FontContent();
            nc._uid = this.NextUID();
            nc._name = GetUniqueName(content_origial_name, 0);
            nc._storageType = storageType;
            nc.ZU000000211 = font;
            nc.ZU000000106 = false;
            _contents.Add(nc._uid, nc);
            return nc;
        }

        private UInt32 NextUID()
        {
            if (_UIDCtr < UInt32.MaxValue)
            {
                _UIDCtr += 1;
                if (_UIDCtr < UInt32.MaxValue) { return _UIDCtr; }
            }

            for (UInt32 I = 1; I <= UInt32.MaxValue; I++)
            {
                if (!(_contents.ContainsKey(I))) return I;
            }
            throw new Exception("FontMngr.Create | Exceeds font content manager maximum collection capacity");
        }


        internal String GetUniqueName(String pName, UInt32 pSkipMyUID)
        {
            Int32 ctr = 0;
            String proposedName = pName;
            Boolean dupl = false;
            while (true)
            {
                if (ctr > 0) { proposedName = pName + ctr.ToString(); }
                dupl = false;
                foreach (KeyValuePair<UInt32, FontContent> pair in _contents)
                {
                    if (pair.Value.name == proposedName)
                    {
                        if (pSkipMyUID > 0 && pair.Key == pSkipMyUID) { continue; }
                        dupl = true;
                        break;
                    }

                }

                if (!(dupl)) { break; }
                ctr += 1;
            }

            return proposedName;
        }

        internal Boolean Remove(UInt32 UID)
        {
            if (UID == 0) { return false; }
            FontContent con = null;
            if (_contents.TryGetValue(UID, out con)) { con.Release(); }
            con = null;
            if (_contents.Remove(UID)) { return true; }
            return false;
        }
        internal void Clear()
        {
            foreach (KeyValuePair<UInt32, FontContent> pair in _contents)
            {
                pair.Value.Release();
            }
            _contents.Clear();
        }
        internal void RemoveAll(ContentStorageType storageType)
        {
            List<UInt32> keys = new List<UInt32>();
            foreach (KeyValuePair<UInt32, FontContent> pair in _contents)
            {
                if (pair.Value.StorageType == storageType) { keys.Add(pair.Key); }
            }
            foreach (UInt32 key in keys) { Remove(key); }
        }
    }
}
