namespace FENREVIA.D3D.Core
{
    /// <summary>
    /// Box is zero, the value an unset field holds.
    /// </summary>
    public enum EBounding
    {
        Box = 0,
        Sphere,
        Position,
        BoxPlanes     // Used in frustum culling tests
    }
}
