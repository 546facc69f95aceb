/*
 * Three- and four-component double vectors, each component a private field behind an unchecked
 * get/set property. As structs they are copied on assignment, and a default instance already has
 * every component at zero.
 */
namespace ZCommon
{
    public struct Vec3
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
        private double _ZZ;
        public double Z
        {
            get { return _ZZ; }
            set { _ZZ = value; }
        }

        /// <summary>
        /// Mutates in place, so it clears only the copy it is called on, such as a variable or
        /// field, and not a value returned from a property or method.
        /// </summary>
        public void ZeroOut()
        {
            _ZX = 0.0;
            _ZY = 0.0;
            _ZZ = 0.0;
        }
    }
    public struct Vec4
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
        private double _ZZ;
        public double Z
        {
            get { return _ZZ; }
            set { _ZZ = value; }
        }
        private double _ZW;
        public double W
        {
            get { return _ZW; }
            set { _ZW = value; }
        }

        public void ZeroOut()
        {
            _ZX = 0.0;
            _ZY = 0.0;
            _ZZ = 0.0;
            _ZW = 0.0;
        }
    }
}
