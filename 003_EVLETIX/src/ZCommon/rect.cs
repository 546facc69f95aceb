namespace ZCommon
{
    public struct Rect
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
    }
}
