namespace ZCommon
{
    public struct Point
    {
        public int X;
        public int Y;
    }
}
