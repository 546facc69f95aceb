/*
 * Owns the layer, sprite and text label managers, creates them together and tears them down in
 * Destroy. A flag makes a second Destroy call do nothing. Draw wraps one SpriteBatch Begin/End
 * around a first pass with layer UID 0, for items with no layer. That is followed by one pass per
 * layer that is not released and has ZU000000185 set, each drawing that layer's text labels and
 * then its sprites.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FENREVIA.D2D.Screen.TextLabel;
using FENREVIA.D2D.Screen.Layer;
using FENREVIA.D2D.Screen.Sprite;
using FENREVIA.D2D.Core;
using FENREVIA.Content.Texture;
using FENREVIA.Content.Font;


namespace FENREVIA.D2D.Screen
{
    public class ScreenManager
    {
        internal SLayerManager _ScreenLayerMngr;
        internal SSpriteManager _ScreenSpriteMngr;
        internal TextLabelMngr _TextLabelMngr;
        private bool _IsDisposed = true;


        public ScreenManager()
        {
            _ScreenLayerMngr = new SLayerManager();
            _ScreenSpriteMngr = new SSpriteManager();
            _TextLabelMngr = new TextLabelMngr();

            // Only the layer and text managers are published to ZGLOBAL here. Sprites reach the
            // sprite manager through ZGLOBAL._ScreenMngr.SpritelMngr.
            ZGLOBAL._ScreenLayerMngr = _ScreenLayerMngr;
            ZGLOBAL._TextLabelMngr = _TextLabelMngr;

            _IsDisposed = false;
        }


        internal void Destroy()
        {
            if (_IsDisposed) return;

            if (_TextLabelMngr != null)
            {
                _TextLabelMngr.Destroy();
                _TextLabelMngr = null;
            }

            if (_ScreenSpriteMngr != null)
            {
                _ScreenSpriteMngr.Dispose();
                _ScreenSpriteMngr = null;
            }

            // Layers go last, after the managers whose entities can hold ZU000000202 layer
            // references.
            if (_ScreenLayerMngr != null)
            {
                _ScreenLayerMngr.Destroy();
                _ScreenLayerMngr = null;
            }

            _IsDisposed = true;
        }


        public SLayerManager LayerMngr { get { return _ScreenLayerMngr; } }
        public TextLabelMngr TextLabelMngr { get { return _TextLabelMngr; } }
        public SSpriteManager SpritelMngr { get { return _ScreenSpriteMngr; } }


        internal void Update(float pElapseTime)
        {
        }
        internal void Draw(float pElapseTime)
        {
            // FrontToBack sorts the whole batch by each draw's depth at End, so the final stacking
            // follows the depths rather than the order of the passes below. The matrix applies the
            // global screen scaling to every draw in the batch.
            ZGLOBAL._2GD.Begin(SpriteSortMode.FrontToBack, null, null, null, null, null, ZGLOBAL._ScreenScalingGlobalTrans);

            _TextLabelMngr.Draw(0);
            _ScreenSpriteMngr.Draw(0);

            uint layerUID = 0;
            foreach (System.Collections.Generic.KeyValuePair<uint, SLayerEntity> e in _ScreenLayerMngr._Entities)
            {
                if (e.Value == null || e.Value.ZU000000106 || !e.Value.ZU000000185) continue;

                layerUID = e.Value.ZU000000020;

                _TextLabelMngr.Draw(layerUID);
                _ScreenSpriteMngr.Draw(layerUID);
            }

            ZGLOBAL._2GD.End();
        }


    }//	end class


}//	end namespace
