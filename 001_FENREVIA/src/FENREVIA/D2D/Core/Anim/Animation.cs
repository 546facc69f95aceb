/*
 * Drives frame-by-frame sprite animation: AnimKey holds a frame range, a loop flag and a per-frame
 * delay, and FrameCut holds one source crop rectangle. Animation steps through an array of cuts
 * and copies the current one onto its sprite draw target. Update advances at most one frame per
 * call, once the supplied tick reaches the stored due time, while SetFrame jumps straight to a
 * frame; both go through ApplyFrameCut. Reset and Dispose null the shared arrays and the draw
 * target, so each stepping method first checks the animated flag and the key array.
 */
using Microsoft.Xna.Framework;
using FENREVIA.Content.Texture;
using FENREVIA.D2D.Screen.Sprite;
using System;

namespace FENREVIA.D2D.Core.Anim
{
    public class AnimKey
    {

        public int Key;             // Animation Unique Key Index Name
        public int FrameStart;      // Start Frame Index
        public int FrameEnd;        // End Frame Index
        public bool Loop;           // Frame( animation) Loop
        public int PlayDT;          // Frame Play Interval

    } // AnimKey class






    public class Animation
    {

        private bool _IsAnimated;       // Is Animated [true/false]
        private AnimKey[] _AnimKeys;    // Animation Key
        private AnimKey _AnimKey;
        private FrameCut _AnimFrameCut;
        private FrameCut[] _AnimFrameCuts;

        private bool _IsPlaying;
        private bool _IsPause;

        private int _PackLenght;
        private int _PackWidth;
        private int _FrameWidth;
        private int _FrameHeight;

        /// <summary>
        /// _MaxFrame bounds indexes into _AnimFrameCuts; the constructor and Reset set it to 1, so
        /// only frame 0 passes SetFrame's range check until it is changed.
        /// </summary>
        private int _MaxFrame;
        private int _Frame;
        /// <summary>
        /// _DT is the absolute tick at which Update may next advance, not an interval.
        /// </summary>
        private int _DT;

        internal ZC000000022 _hSpriteDraw;





        public Animation()
        {
            _AnimKey = new AnimKey();

            _AnimKeys = new AnimKey[1];
            _AnimFrameCut = new FrameCut();
            _AnimFrameCuts = new FrameCut[1];
            _MaxFrame = 1;
        }




        internal void Dispose()
        {
            if (_IsAnimated)
            {
                for (int i = 0; i < _AnimKeys.Length; i++) _AnimKeys[i] = null;
                for (int i = 0; i < _AnimFrameCuts.Length; i++) _AnimFrameCuts[i] = null;
            }


            _hSpriteDraw = null;

            _AnimKeys = null;
            _AnimKey = null;
            _AnimFrameCuts = null;
            _AnimFrameCut = null;

            _IsAnimated = false;
            _IsPlaying = false;
        }



        internal void Reset()
        {
            _IsAnimated = false;
            _AnimKeys = null;
            _AnimKey = null;
            _AnimFrameCut = null;
            _AnimFrameCuts = null;

            _hSpriteDraw = null;

            _IsPlaying = false;
            _IsPause = false;

            _PackLenght = 0;
            _PackWidth = 0;
            _FrameWidth = 0;
            _FrameHeight = 0;

            _MaxFrame = 1;
            _Frame = 0;
            _DT = 0;
        }






        internal void Update(int pTick)
        {
            if (!_IsAnimated || _AnimKeys == null) return;

            // Example: a PlayDT of 100 applied at tick 1000 sets _DT to 1100, so calls with ticks
            // 1000 to 1099 return here.
            if (pTick < _DT) return;



            if (_Frame <= _AnimKey.FrameEnd)
            {
                if (_Frame < _MaxFrame)
                {
                    _AnimFrameCut = _AnimFrameCuts[_Frame];
                    this.ApplyFrameCut();
                }
            }


            _Frame++;
            // With FrameStart 2, FrameEnd 4 and Loop set, frames run 2, 3, 4, 2; without Loop the
            // index stays at 4 and that cut is reapplied on each due tick.
            if (_Frame > _AnimKey.FrameEnd)
            {
                _Frame = _AnimKey.Loop ? _AnimKey.FrameStart : _AnimKey.FrameEnd;
            }

            _DT = pTick + _AnimKey.PlayDT;
        }







        internal void SetFrame(int pFrame)
        {
            if (!_IsAnimated || _AnimKeys == null) return;

            if (pFrame < 0 || pFrame >= _MaxFrame) return;


            _Frame = pFrame;
            _AnimFrameCut = _AnimFrameCuts[pFrame];
            this.ApplyFrameCut();
        }




        internal void ApplyFrameCut()
        {
            if (!_IsAnimated || _AnimKeys == null) return;

            _hSpriteDraw._Cx = _AnimFrameCut._Cx;
            _hSpriteDraw._Cy = _AnimFrameCut._Cy;
            _hSpriteDraw._CWidth = _AnimFrameCut._CWidth;
            _hSpriteDraw._CHeight = _AnimFrameCut._CHeight;
        }






    } // Animation class




    internal class FrameCut
    {

        internal int _Cx;
        internal int _Cy;
        internal int _CWidth;
        internal int _CHeight;

    } // FrameCut class



}
