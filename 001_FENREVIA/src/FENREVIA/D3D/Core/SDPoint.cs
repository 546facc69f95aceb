namespace FENREVIA.D3D.Core
{
    public struct SDPoint
    {
        public double X;
        public double Y;

        public SDPoint(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
