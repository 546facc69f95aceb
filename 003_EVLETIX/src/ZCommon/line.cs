/*
 * Line segments in two, three and four dimensions, each stored as Start and End points of the
 * matching vector struct, where ZeroOut clears both endpoints in place.
 */
namespace ZCommon
{
    public struct LineV2
    {
        public Vec2 Start;
        public Vec2 End;

        public void ZeroOut()
        {
            Start.ZeroOut();
            End.ZeroOut();
        }
    }
    public struct LineV3
    {
        public Vec3 Start;
        public Vec3 End;

        public void ZeroOut()
        {
            Start.ZeroOut();
            End.ZeroOut();
        }
    }
    public struct LineV4
    {
        public Vec4 Start;
        public Vec4 End;

        public void ZeroOut()
        {
            Start.ZeroOut();
            End.ZeroOut();
        }
    }
}
