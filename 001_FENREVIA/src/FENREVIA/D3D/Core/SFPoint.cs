namespace FENREVIA.D3D.Core
{
    public struct SFPoint
    {
        public float X;
        public float Y;

        public SFPoint(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
}
