/*
 * Keeps loaded effects in a dictionary keyed by a UID counter and hands back EffectContent
 * wrappers. Load takes either raw bytecode read through TitleContainer, which the wrapper owns, or
 * an xnb loaded through a content manager, and records the storage type to match. Lookups and
 * removals work by UID, by name or by position in the dictionary's enumeration. Each removal calls
 * the wrapper's Release before dropping the entry, so Self effects are disposed and managed ones
 * only detached. The constructor publishes itself through ZGLOBAL._EffectContMngr, which
 * EffectContent's name setter uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA;
using System.IO;
using FENREVIA.Helper;

namespace FENREVIA.Content.Effect
{
    public class EffectContentMngr
    {
        internal Dictionary<UInt32, EffectContent> _contents;
        internal UInt32 _UIDCtr;

        internal EffectContentMngr()
        {
            _contents = new Dictionary<UInt32, EffectContent>();
            _UIDCtr = 0;
            ZGLOBAL._EffectContMngr = this;
        }

        /// <summary>
        /// Releases every effect first, then nulls the table, so any later call on this manager
        /// fails with a null reference; this must be the last call made on it.
        /// </summary>
        internal void Release()
        {
            Clear();
            _contents.Clear();
            _contents = null;
        }

        public EffectContent Load(string customFxFilePath, bool streamfile)
        {
            Microsoft.Xna.Framework.Graphics.Effect effect = null;
            // Streamed path: the file holds compiled effect bytecode, which is read whole and
            // built on the shared graphics device, so the result belongs to this content alone.
            if (streamfile == true)
            {
                try
                {
                    using (System.IO.Stream stream = Microsoft.Xna.Framework.TitleContainer.OpenStream(customFxFilePath))
                    {
                        byte[] dat = Helper.IO.StreamToBytes(stream);
                        effect = new Microsoft.Xna.Framework.Graphics.Effect(ZGLOBAL._3GD, dat);
                        stream.Close();
                    }
                }
                catch
                {
                    // Any failure, a missing file or bad bytecode alike, surfaces as one Exception
                    // carrying the path.
                    throw new Exception("Not a valid custom effect content or file does not exist |" + customFxFilePath);
                }
            }
            else
            {
                try
                {
                    effect = ZGLOBAL._ContentMngr.EXPOSE_CONTENT_MNGR.Load<Microsoft.Xna.Framework.Graphics.Effect>(customFxFilePath);
                }
                catch
                {
                    throw new Exception("Not a valid compiled effect content or file does not exist |" + customFxFilePath);
                }

            }



            EffectContent nc = new EffectContent();
            nc._uid = this.NextUID();
            // The name comes straight from the file name without a uniqueness check, so loading
            // the same file twice gives two entries with one name.
            nc._name = Helper.IO.GetFileNameFromFilePath(customFxFilePath, false);
            nc._storageType = streamfile ? ContentStorageType.Self : ContentStorageType.Global; // not streamed: loaded into the global content manager
            nc._isDestroyed = false;
            nc.effect = effect;
            _contents.Add(nc._uid, nc);
            return nc;
        }
        public EffectContent Load(string customEffectXnbFilePath, ContentStorageType storageType)
        {
            // Self is rejected because this overload always loads through a content manager, which
            // owns the result; only the streamed Load produces Self content.
            if(storageType == ContentStorageType.Self)
            {
                throw new Exception("Valid storageType are Global or Scene only for custom effect content xnb.");
            }
            Microsoft.Xna.Framework.Graphics.Effect effect = null;
            try
            {
                if (storageType == ContentStorageType.Global)
                {
                    effect = ZGLOBAL._GCONTENT.Load<Microsoft.Xna.Framework.Graphics.Effect>(customEffectXnbFilePath);
                }

                if (storageType == ContentStorageType.Scene)
                {
                    effect = ZGLOBAL._SCONTENT.Load<Microsoft.Xna.Framework.Graphics.Effect>(customEffectXnbFilePath);
                }
            }
            catch
            {
                throw new Exception("Unable to load custom effect content or file does not exist |" + customEffectXnbFilePath);
            }

            string content_origial_name = Helper.IO.GetFileNameFromFilePath(customEffectXnbFilePath, false);
            EffectContent nc = new EffectContent();
            nc._uid = this.NextUID();
            // Passing 0 skips no UID, and the new wrapper is not in _contents yet, so it cannot
            // clash with itself; a second "water" becomes "water1".
            nc._name = GetUniqueName(content_origial_name, 0);
            nc._storageType = storageType;
            nc.effect = effect;
            nc._isDestroyed = false;
            _contents.Add(nc._uid, nc);
            return nc;
        }
       
        /// <summary>
        /// Hands out counter values 1, 2, 3 and so on until the counter reaches UInt32.MaxValue,
        /// which is never returned. From then on every call scans upward from 1 and returns the
        /// lowest UID not in _contents, for example 3 if the effect with UID 3 was removed.
        /// </summary>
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


        /// <summary>
        /// Tries pName, then pName1, pName2 and so on, rescanning all contents each round until no
        /// other entry has the proposed name. An entry whose key is pSkipMyUID does not count, and
        /// 0 skips none. With "fx" and "fx1" taken, the result is "fx2".
        /// </summary>
        internal string GetUniqueName(string pName, UInt32 pSkipMyUID)
        {
            Int32 ctr = 0;
            string proposedName = pName;
            Boolean dupl = false;
            while (true)
            {
                if (ctr > 0) { proposedName = pName + ctr.ToString(); }
                dupl = false;
                foreach (KeyValuePair<UInt32, EffectContent> pair in _contents)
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

        /// <summary>
        /// An Int32 argument selects this overload, so GetContent(3) means the fourth entry
        /// enumerated, while GetContent(3u) looks up UID 3; an out-of-range index gives null.
        /// </summary>
        public EffectContent GetContent(Int32 index)
        {
            if (index < 0 || index >= _contents.Count) { return null; }
            Int32 i = 0;
            foreach (KeyValuePair<UInt32, EffectContent> k in _contents)
            {
                if (i == index) { return k.Value; }
                i += 1;
            }

            return null;
        }
        public EffectContent GetContent(UInt32 UID)
        {
            EffectContent con = null;
            if (!(_contents.TryGetValue(UID, out con))) { return null; }
            return con;
        }
        public EffectContent GetContent(string name)
        {
            if(name == null || name == "") { return null;  }

            foreach (KeyValuePair<UInt32, EffectContent> pair in _contents)
            {
                if (pair.Value.name == name) { return pair.Value; }
            }
            return null;
        }
        /// <summary>
        /// Uses the same position rule as GetContent(Int32); returning right after the Remove keeps
        /// the modified dictionary from being enumerated further.
        /// </summary>
        public Boolean Remove(Int32 index)
        {
            if (index < 0 || index >= _contents.Count) { return false; }
            Int32 i = 0;
            foreach (KeyValuePair<UInt32, EffectContent> k in _contents)
            {
                if (i == index)
                {
                    k.Value.Release();
                    _contents.Remove(k.Key);
                    return true;
                }
                i += 1;
            }

            return false;
        }
        /// <summary>
        /// UID 0 is never issued, so it is refused up front. The result tells whether an entry was
        /// removed, and Release runs only when one exists.
        /// </summary>
        public Boolean Remove(UInt32 UID)
        {
            if (UID == 0) { return false; }
            EffectContent con = null;
            if (_contents.TryGetValue(UID, out con)) { con.Release(); }
            con = null;
            if (_contents.Remove(UID)) { return true; }
            return false;
        }
        public Boolean Remove(string name)
        {
            if (name == null || name == "") { return false;  }
            foreach (KeyValuePair<UInt32, EffectContent> pair in _contents)
            {
                if (pair.Value.name == name)
                {
                    pair.Value.Release();
                    _contents.Remove(pair.Key);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Releases every wrapper, disposing Self effects, and leaves the manager usable with an
        /// empty table; the UID counter is not reset.
        /// </summary>
        public void Clear()
        {
            foreach (KeyValuePair<UInt32, EffectContent> pair in _contents)
            {
                pair.Value.Release();
            }
            _contents.Clear();
        }
        internal void RemoveAll(ContentStorageType storageType)
        {
            UInt32 key;
          
            Boolean found = true;
            // Removing from a Dictionary during foreach invalidates the enumerator, so each match
            // breaks out and the scan restarts until a full pass finds nothing of the requested
            // storage type.
            while (found)
            {
                found = false;
                foreach (KeyValuePair<UInt32, EffectContent> pair in _contents)
                {
                    if (storageType == ContentStorageType.Scene)
                    {
                        if (pair.Value.StorageType == ContentStorageType.Scene)
                        {
                            key = pair.Key;
                          
                            pair.Value.Release();
                            _contents.Remove(key);
                            found = true;
                            break;
                        }
                    }
                    else if (storageType == ContentStorageType.Self)
                    {
                        if (pair.Value.StorageType == ContentStorageType.Self)
                        {
                            key = pair.Key;
                           
                            pair.Value.Release();
                            _contents.Remove(key);
                            found = true;
                            break;
                        }
                    }
                    else if (storageType == ContentStorageType.Global)
                    {
                        if (pair.Value.StorageType == ContentStorageType.Global)
                        {
                            key = pair.Key;
                          
                            pair.Value.Release();
                            _contents.Remove(key);
                            found = true;
                            break;
                        }

                    }
                }
                
            }

        }

        public int Count { get { return _contents.Count; } }
    }
}
