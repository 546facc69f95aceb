/*
 * Four bounding kinds for models, from Box (0) through Position (3).
 */
namespace FENREVIA.D3D.Model
{
    public enum ModelBoundingType
    {
        Box = 0,
        Plane,
        Sphere,
        Position
    }
}
