/*
 * Describes one texture animation clip: a uint key, a start and end frame, a loop flag and a
 * PlayDT value, all set once by the constructor and read back through get-only properties.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FENREVIA.Content.Texture
{
    public struct TextureAnimationKey
    {
        public TextureAnimationKey
        (
            uint key,
            int frameStart, int frameEnd,
            bool loop,
            int playDT
        )
        {
            _Key = key;
            _FrameStart = frameStart; _FrameEnd = frameEnd;
            _Loop = loop;
            _PlayDT = playDT;
        }

        public uint Key { get { return _Key; } }
        public int FrameStart { get { return _FrameStart; } }
        public int FrameEnd { get { return _FrameEnd; } }
        public bool Loop { get { return _Loop; } }
        public int PlayDT { get { return _PlayDT; } }
        
        /// <summary>
        /// The backing fields are internal, so code in this assembly can still change them after
        /// construction.
        /// </summary>
        internal uint _Key;
        internal int _FrameStart;
        internal int _FrameEnd;
        internal bool _Loop;
        internal int _PlayDT;
    }
}
