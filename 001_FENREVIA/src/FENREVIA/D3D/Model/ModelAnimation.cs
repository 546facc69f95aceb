using System;
using FENREVIA.Content.Mesh;

namespace FENREVIA.D3D.Model
{
    //############################################################################################
    // Plays the frame range of one action (MeshContent.AnimationKeys) of a model; ModelEntity advances it each frame.
    public class ModelAnimation
    {
        //########################################################################################
        internal MeshContent ZU000000414 = null;    //the mesh holding the frames and action keys
        internal int ZU000000403 = 0;               //current frame
        internal bool isPlaying = false;
        internal int frameStart = 0, frameEnd = 0;  //frame range of the action
        internal bool isLoop = false;
        internal int playDT = 0;                    //ms between frames
        internal int nextTick = 0;                  //tick of the next frame
        internal int direction = 1;                 //+1 forward, -1 backward (LoopBackAndForth)
        internal string actionName = null;

        public bool LoopBackAndForth = false;

        //########################################################################################
        public bool IsPlaying
        {
            get { return isPlaying; }
        }

        //########################################################################################
        // start the action with this key name; an unknown name leaves the animation as it is
        public void SetAction(string name)
        {
            if (ZU000000414 == null || ZU000000414.AnimationKeys == null) return;
            for (int i = 0; i < ZU000000414.AnimationKeys.Length; i++)
            {
                MeshAnimationKey key = ZU000000414.AnimationKeys[i];
                if (key.KeyName != name) continue;

                actionName = name;
                frameStart = key.FrameStart;
                frameEnd = key.FrameEnd;
                isLoop = key.IsLoop;
                playDT = key.PlayDT;
                direction = 1;
                ZU000000403 = frameStart;
                nextTick = System.Environment.TickCount + playDT;
                isPlaying = true;
                return;
            }
        }

        //########################################################################################
        // advance one frame when its time has come; true if the frame changed
        internal bool AdvanceFrame()
        {
            if (!isPlaying) return false;
            int tickCount = System.Environment.TickCount;
            if (tickCount < nextTick) return false;
            nextTick = tickCount + playDT;

            int next = ZU000000403 + direction;
            if (next > frameEnd)
            {
                if (LoopBackAndForth && frameEnd > frameStart) { direction = -1; next = ZU000000403 - 1; }
                else if (isLoop || LoopBackAndForth) next = frameStart;
                else { isPlaying = false; return false; }
            }
            else if (next < frameStart)
            {
                direction = 1;
                next = frameEnd > frameStart ? frameStart + 1 : frameStart;
            }

            if (next == ZU000000403) return false;
            ZU000000403 = next;
            return true;
        }
    }
}
