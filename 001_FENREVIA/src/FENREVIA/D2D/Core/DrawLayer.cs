/*
 * Declares an internal type with no state and a constructor that does nothing.
 */
namespace FENREVIA.D2D.Core
{
    class DrawLayer
    {

        public DrawLayer()
        {
        }








    }
}
