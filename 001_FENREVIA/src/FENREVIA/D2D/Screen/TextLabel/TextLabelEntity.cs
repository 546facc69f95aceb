using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FENREVIA.Content.Font;
using FENREVIA.D2D.Screen.Layer;

namespace FENREVIA.D2D.Screen.TextLabel
{
    public class TextLabelEntity
    {
        internal uint ZU000000020 = 0;                              //  UID
        internal string ZU000000065 = "";                           //  name
        internal bool ZU000000106 = true;                           //  destroyed
        internal bool ZU000000185 = true;                           //  visible
        internal SLayerEntity ZU000000202 = null;                   //  layer
        internal string ZU000000205 = "";                           //  text
        internal FontContent ZU000000206 = null;                    //  font content
        internal Color ZU000000207 = Color.White;                   //  color
        internal float ZU000000208 = 0f;                            //  rotation
        internal float ZU000000209 = 0f;                            //  depth
        internal float ZU000000003 = 1f;                            //  scale
        internal SpriteEffects ZU000000178 = SpriteEffects.None;

        internal Vector2 Position;
        internal Vector2 RotationOrigin;


        internal TextLabelEntity()
        {
        }

        internal FontContent Font { get { return ZU000000206; } }

        internal void Release()
        {
            ZU000000106 = true;
            ZU000000206 = null;
        }

        public void Destroy()
        {
            if (ZU000000106) return;
            ZGLOBAL._TextLabelMngr.Remove(ZU000000020);
        }

        public string textContent
        {
            get { return ZU000000205; }
            set { ZU000000205 = value; }
        }

        public float scale
        {
            get { return ZU000000003; }
            set { ZU000000003 = value; }
        }

    }//  end class

}//  end namespace
