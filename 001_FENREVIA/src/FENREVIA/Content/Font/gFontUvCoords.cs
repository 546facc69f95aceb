/*
 * Pairs an integer width and height with float U and V coordinates.
 */
using System;

namespace FENREVIA.Content.Font
{
    public struct FontUvCoords
    {
        public Int32 Height;

        public Int32 Width;

        public float U; 

        public float V;
    }
}
