/*
 * Lists the component kinds as integers 0 through 8, with Custom last at 8.
 */
namespace FENREVIA.Components.Core
{
    public enum ComponentType
    {
        FrustumCulling = 0,
        CollisionBounding,
        MoveBackAndForth,
        MoveToPaths,
        Rotation,
        RotateAround,
        ChildEntity,
        GrowShrink,
        Custom
    }
}
