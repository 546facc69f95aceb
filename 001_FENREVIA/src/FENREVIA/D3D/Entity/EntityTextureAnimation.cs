using FENREVIA.Content.Texture;

namespace FENREVIA.D3D.Entity
{
    //############################################################################################
    // Frame state of an animated texture on a material; D3DManager.UpdateUVMappingFrame steps it.
    public class EntityTextureAnimation
    {
        //########################################################################################
        internal TextureContent ZU000000420 = null;     //the animated texture
        internal bool           ZU000000242 = false;    //animating
        internal int            ZU000000403 = 0;        //current frame
        internal int            ZU000000423 = 0;        //tick of the next frame
        internal int            ZU000000426 = 0;        //frame a loop restarts at
        internal int            ZU000000427 = 0;        //frame it ends at (its key's FrameEnd)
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

        // the material took this texture: play it from its first animation key, the first frame for one interval
        internal void Start(TextureContent content)
        {
            ZU000000420 = content;
            ZU000000242 = content != null && content.IsAnimated;
            if (!ZU000000242) return;
            TextureAnimationKey key = content.AnimationKeys[0];
            ZU000000403 = ZU000000426 = key.FrameStart;
            ZU000000427 = key.FrameEnd;
            ZU000000428 = key.PlayDT;
            ZU000000091 = key.Loop;
            ZU000000423 = System.Environment.TickCount + key.PlayDT;
        }

        public void StopAnimating()
        {
            ZU000000242 = false;
        }
    }
}
