using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace FENREVIA.Content.Mesh
{
    public struct MeshAnimationKey
    {
        /// <summary>
        /// Fields are internal, so code in this assembly can change a key after construction; the
        /// properties below only read.
        /// </summary>
        internal String _keyName; //lets the name of the animation key
        internal Int32 _frameStart, _frameEnd; //starting and ending frame
        internal Boolean _isLoop; //true if loop
        /// <summary>
        /// The count of delta time to add up before the animation moves to the next frame.
        /// </summary>
        internal Int32 _playDT; //delta time count up to switch to next frame    

        /// <summary>
        /// A default value of this struct has a null name, zero frames, no loop and a zero PlayDT.
        /// </summary>
        public MeshAnimationKey(String name, Int32 frameStart, Int32 frameEnd, Boolean loop, Int32 playDT)
        {
            _keyName = name;
            _frameStart = frameStart; _frameEnd = frameEnd;
            _isLoop = loop;
            _playDT = playDT;
        }
        public String KeyName { get { return _keyName; } }  
        public Int32 FrameStart { get { return _frameStart; } }
        public Int32 FrameEnd { get { return _frameEnd; } }
        public Boolean IsLoop { get { return _isLoop; } }
        public Int32 PlayDT { get { return _playDT; } }
    }
}
