using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using FENREVIA.Content.Texture;

using FENREVIA.D2D.Core;


namespace FENREVIA.D2D.Screen.Sprite
{
    internal class SpriteTileDrawItem
    {
        internal TextureContent _TextureContent = null;
        internal int _OUID = 0;
        internal float _TxUID = 0;
        internal float _TyUID = 0;
        internal float _TAdjX = 0;
        internal float _TAdjY = 0;
        internal int _DType = 0;
        internal int _TType = 0;

        internal float _Px = 0;
        internal float _Py = 0;
        internal float _Pz = 0;
        internal fXY _T1a;
        internal fXY _T1b;
        internal fXY _T1c;
        internal fXY _T2a;
        internal fXY _T2b;
        internal fXY _T2c;
        internal float _SWidth = 0;
        internal float _SHeight = 0;
        internal float _Opacity = 1;
        internal float _Rotation = 0;

        float _rotHH = 0;
        float _rotHW = 0;
        float _rotRot = 0;

        internal bool _IsDrawRect = false;
        internal float _RectTopX = 0;
        internal float _RectTopY = 0;
        internal float _RectWidth = 0;
        internal float _RectHeight = 0;
        internal string _RecColor = "#0ff";
        internal float _Cx = 0;
        internal float _Cy = 0;
        internal float _CWidth = 0;
        internal float _CHeight = 0;

        internal void Draw()
        {
            if (_TextureContent == null || _TextureContent.ZU000000106)
            {
                if (_IsDrawRect) DrawRect();
                return;
            }

            if (_TType == 0)
            {
            }

            //------
            if (_IsDrawRect) DrawRect();
        }
        private void DrawRect()
        {
            if (_TType == 0 || _TType == 2)
            {
            }
            if (_TType == 1)
            {
            }
        }

    }//  end class

}//  end namespace
