using FENREVIA.Content.Texture;

namespace FENREVIA.D3D.Entity
{
    //############################################################################################
    // Frame state of an animated texture on a material; D3DManager.ZM000000052 steps it.
    public class EntityTextureAnimation
    {
        //########################################################################################
        internal TextureContent ZU000000420 = null;     //the animated texture
        internal bool           ZU000000242 = false;    //animating
        internal int            ZU000000403 = 0;        //current frame
        internal int            ZU000000423 = 0;        //tick of the next frame
        internal int            ZU000000426 = 0;        //frame a loop restarts at
        internal int            ZU000000427 = 0;        //frame count
        internal int            ZU000000428 = 0;        //interval between frames (ms)
        internal bool           ZU000000091 = false;    //loop at the end
        internal bool           ZU000000424 = false;    //hide the entity at the end
        internal bool           ZU000000425 = false;    //destroy the entity at the end

        // the names BillboardEntity and TrailMngr use
        internal ref bool Mapping => ref ZU000000242;
        internal ref int Frame => ref ZU000000403;

        //########################################################################################
        public bool IsAnimated
        {
            get { return ZU000000242; }
        }

        public void StopAnimating()
        {
            ZU000000242 = false;
        }
    }
}
