using Microsoft.Xna.Framework;

namespace FENREVIA.D3D.Particles
{
    public class Emitter
    {
        public int particlesVolume = 100;             // how many particles are in this emitter
        public int particleLifeMS = 1500;             // particle life in milliseconds
        public int particleEmitsPerDT = 8;        // particle emit per deltatime (dt) (default 50ms)
        public int particleEmitsPerSec = 80;     // particle emit per second  overrides dt
        public bool billboarded = true;          // look at camera when emitting particles.
        public bool aligned = false;         // use object rotation in selection to rotate the emitter.
        public bool fixedPosition = false;

        public float speedStart = 1;
        public float speedEnd = 0.2f;
        public int speedDT = 32;     // speed change per deltatime (dt) (default 50ms)

        public float sizeStart = 2;
        public float sizeEnd = 0.05f;
        public int sizeDT = 32;

        public float length = 5;
        public float spreadRadius = 1;

        public Color colorStart = Color.Orange;
        public Color colorEnd = Color.Transparent;
        public float colorDT = 16;

        public float opacityStart = 1;
        public float opacityEnd = 0.01f;
        public float opacityDT = 16;

        // direction and rotation for this particles are the same.
        public Vector3 direction = Vector3.Up;        // default direction(when starting emitter)

        public Vector3 gravityStart = Vector3.Zero;   // can be updated by 'gravityDT'.
        public Vector3 gravityEnd = Vector3.Zero;  // can be updated by 'gravityDT'.
        public float gravityDT = 16;


        public Emitter ()
        {
        }

        internal Emitter Clone()
        {
            Emitter emt = new Emitter();

            emt.particlesVolume = this.particlesVolume;
            emt.particleLifeMS = this.particleLifeMS;
            emt.particleEmitsPerSec = this.particleEmitsPerSec;
            emt.particleEmitsPerDT = this.particleEmitsPerDT;
            emt.billboarded = this.billboarded;
            emt.aligned = this.aligned;

            emt.fixedPosition = fixedPosition;

            emt.speedStart = this.speedStart;
            emt.speedEnd = this.speedEnd;
            emt.speedDT = this.speedDT;

            emt.sizeStart = this.sizeStart;
            emt.sizeEnd = this.sizeEnd;
            emt.sizeDT = this.sizeDT;

            emt.length = this.length;
            emt.spreadRadius = this.spreadRadius;

            emt.colorStart = this.colorStart;
            emt.colorEnd = this.colorEnd;
            emt.colorDT = this.colorDT;

            emt.opacityStart = this.opacityStart;
            emt.opacityEnd = this.opacityEnd;
            emt.opacityDT = this.opacityDT;

            emt.direction = this.direction;

            emt.gravityStart = this.gravityStart;
            emt.gravityEnd = this.gravityEnd;
            emt.gravityDT = this.gravityDT;

            return emt;
        }
    }
}
