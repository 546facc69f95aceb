/*
 * Wraps one loaded shader effect with the UID, name and storage type that the effect manager's
 * Load fills in. Release frees the effect only when the content owns it and marks it destroyed, so
 * a repeat call does nothing. Destroy instead asks the manager to drop the entry, which releases
 * it too.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA;
using FENREVIA.Helper;

namespace FENREVIA.Content.Effect
{
    public class EffectContent
    {
        internal UInt32 _uid = 0;
        internal string _name;
        internal ContentStorageType _storageType;

        public Microsoft.Xna.Framework.Graphics.Effect effect;
        internal Boolean _isDestroyed = true;

        public Texture2D workingTexture2D = null;
        public Object TAG = null;

        public EffectContent()
        {

        }

        internal void Release()
        { 
            if (_isDestroyed) { return; }

            if(effect != null)
            {
                if (_storageType == ContentStorageType.Self) effect.Dispose(); // Global and Scene effects are their content manager's, which unloads them
                effect = null;
            }

            _isDestroyed = true;
        }

        public void Destroy()
        {
            if (_isDestroyed) { return; }
            ZGLOBAL._ContentMngr._effectContMngr.Remove(_uid);
        }
       

        public UInt32 UID { get { return _uid; } }
        public string name 
        { 
            get { return _name; }
            // Renaming skips this UID in the clash check. Keeping the current name leaves it
            // unchanged, while taking another content's "glow" gives "glow1".
            set { _name = ZGLOBAL._EffectContMngr.GetUniqueName(value, _uid); }
        }
       
        public ContentStorageType StorageType { get { return _storageType; } }
        public bool IsDestroyed { get { return _isDestroyed; } }
       
       


    }
}
