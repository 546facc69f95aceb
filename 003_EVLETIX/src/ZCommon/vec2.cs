namespace ZCommon
{
    public struct Vec2
    {
        private double _ZX;
        public double X
        {
            get { return _ZX; }
            set { _ZX = value; }
        }
        private double _ZY;
        public double Y
        {
            get { return _ZY; }
            set { _ZY = value; }
        }

        public void ZeroOut()
        {
            _ZX = 0.0;
            _ZY = 0.0;
        }
    }
}
