using Microsoft.Xna.Framework;

namespace FENREVIA.D3D.Particles
{
    internal class Particle
    {
        internal void Release ()
        {
        }

        internal bool isActive = false;      // particle active?
        internal int startTimeMs = 0;     // start time in milliseconds
        internal int activeTimeMs = 0;       // entity active time
        internal int timeLeftMs = 0;     // particle time left in milliseconds
        internal int deltaTime = 0;        // modified per frame during updating
        internal float speed = 0;        // speed
        internal float speedDT = 0;        // speed per deltaTime

        internal Matrix worldMatrix = Matrix.Identity;    // worldMatrix(position, size)

        internal Matrix toWorld = Matrix.Identity;    // toworld
        internal Matrix originalMatrix = Matrix.Identity;    // save original matrix before manipulating.

        internal Vector3 gravityStart = Vector3.Zero;  // gravityStart
        internal Vector3 gravityEnd = Vector3.Zero;   // gravityEnd * dt
        internal Vector3 position = Vector3.Zero;     // position
        internal Vector3 positionDT = Vector3.Zero;      // positionDT

        internal Color color = new Color ( 255, 0, 0, 255 );        // color
        internal float opacity = 1;        // opacity

        // the same members under the numbered names ParticlesEntity and D3DManager use
        internal float ZU000000442 = 0;                     // size
        internal Matrix ZU000000443 = Matrix.Identity;      // translation at emission
        internal Matrix ZU000000444 = Matrix.Identity;      // rotation at emission
        internal ref Color ZU000000177 => ref color;
        internal Vector3 ZU000000368 = Vector3.Zero;        // direction

        public Particle()
        {
        }
    }
}
