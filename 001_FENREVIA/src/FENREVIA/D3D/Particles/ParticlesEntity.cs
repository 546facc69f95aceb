/*
 * Runs one particle emitter as a 3D entity. It keeps a fixed pool of particles, emits new ones on
 * a timer, and moves every live particle through its lifetime toward the emitter's end values.
 * Setting a transform flag and calling Update rebuilds the entity's world matrix, by a direct
 * product for a free entity or by walking the parent chain for a mounted one. UpdateFrame then
 * advances the particles and sets each live particle's world matrix, billboarded toward the camera
 * when the emitter asks for it. The matrix routines share scratch matrices on MatVars, so a value
 * left there is only valid until the next routine overwrites it.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FENREVIA.D3D.Entity;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Line;
using FENREVIA.Content.Texture;
using FENREVIA.Components.Core;
using FENREVIA.Helper;

namespace FENREVIA.D3D.Particles
{
    /// <summary>
    /// Holds the cloned emitter settings (ZU000000450) and the particle pool (ZU000000451). The
    /// pool size is fixed by the emitter's particlesVolume, and its slots are reused: a slot whose
    /// particle has gone inactive is filled by the next emission.
    /// </summary>
    public class ParticlesEntity : Base3DEntity
    {
        //Particle emitter data
        internal Emitter ZU000000450 = null;

        //Particles
        internal Particle[] ZU000000451;

        /// <summary>
        /// Overwritten from UPS_FPS.ZU000000002 at the start of every UpdateParticles pass, so
        /// every emission and expiry test in that pass compares against this one value.
        /// </summary>
        internal int ZU000000452 = 0;//total milliseconds for ticking new particles
        /// <summary>
        /// Set to the current time plus 1000 divided by particleEmitsPerSec at the first emission
        /// of a pass. For example, 20 per second gives a 50 ms gap.
        /// </summary>
        internal int ZU000000453 = 0;//time in milliseconds when the next particle may be emitted
        /// <summary>
        /// Reset to zero at the start of each pass and compared with the emitter's
        /// particleEmitsPerDT.
        /// </summary>
        private int emittedCount = 0;//counter for emitted particles per frame
        internal int ZU000000455 = 0;//counter for number of particles currently alive

        public bool receiveShadow = false;
        public bool castShadow = false;
        public bool visibilityOnRenderTarget = false;

        /// <summary>
        /// The material built in the constructor. Its sort key (ZU000000239) is rewritten by Update
        /// and UpdateFrame according to the transparent sort type.
        /// </summary>
        internal Material ZU000000224;

        /// <summary>
        /// Created in the constructor with this entity as its argument. Release clears it, releases
        /// it and nulls it.
        /// </summary>
        internal ModelBaseComponentMngr ZU000000223;
        // the names ParticlesMngr uses
        internal ref ModelBaseComponentMngr componentsHolder => ref ZU000000223;
        /// <summary>
        /// These return references, so a manager that writes through them changes the base fields
        /// directly rather than a copy.
        /// </summary>
        internal ref string uniqueName => ref ZU000000065;
        internal ref bool isDestroyed => ref ZU000000106;
        internal ref bool isChanged => ref ZU000000022;
        /// <summary>
        /// Gives the manager a way to apply pending transform flags. It does nothing unless one of
        /// the flags set by the three overrides below is true.
        /// </summary>
        internal void UpdateTransform() { Update(); }

        /// <summary>
        /// The emitter must be cloned before the pool is allocated and before InitBounds runs,
        /// because both read the clone rather than pEmitter.
        /// </summary>
        internal ParticlesEntity(Emitter pEmitter, Vector3 pPosition, TextureContent pTextureContent)
            : base()
        {
            ZU000000222 = EntityType.Particles;
            ZU000000106 = false;
            ZU000000035 = pPosition;

            this.ZU000000223 = new ModelBaseComponentMngr(this);
            this.ZU000000224 = new Material();
            this.ZU000000224.ZU000000225 = EntityType.Particles;
            this.ZU000000224.ZU000000226 = this;
            // Additive transparent blending, with lighting, per-pixel lighting and fog all
            // switched off for this material.
            this.ZU000000224.renderState = RenderState.TRANSPARENT_ADDITIVE;
            this.ZU000000224.enabledLighting = false;
            this.ZU000000224.usePerPixelLighting = false;
            this.ZU000000224.affectedByFog = false;
            this.ZU000000224.textureContent0 = pTextureContent;

            this.ZU000000450 = pEmitter.Clone();

            // One Particle object per slot is created up front. Emission only toggles isActive and
            // resets fields, so no allocation happens per frame.
            this.ZU000000451 = new Particle[this.ZU000000450.particlesVolume];
            for (int i = 0; i < this.ZU000000450.particlesVolume; i++)
            {
                this.ZU000000451[i] = new Particle();
            }

            this.InitBounds();

            // Links the hierarchy object back to this entity. Update and the matrix routines read
            // isChild, isParent and parent through it.
            this.ZU000000227.owner = this;
        }

        private void InitBounds()
        {
            float offsetInit = this.ZU000000450.sizeEnd > this.ZU000000450.sizeStart ? this.ZU000000450.sizeEnd / 2 : this.ZU000000450.sizeStart / 2;

            // The box is a 0.5-wide column from the emitter origin up to the emitter's length. For
            // example, a length of 4 gives corners (-0.25, 0, -0.25) and (0.25, 4, 0.25).
            this.ZU000000023.X = -0.25f;
            this.ZU000000023.Y = 0f;
            this.ZU000000023.Z = -0.25f;

            this.ZU000000024.X = 0.25f;
            this.ZU000000024.Y = this.ZU000000450.length;
            this.ZU000000024.Z = 0.25f;
        }

        internal void Release()
        {
            // A second call returns at once, because the destroyed flag is only set at the end of
            // a completed release.
            if (this.ZU000000106) return;

            // The entity is detached from its parent and its children are cleared before the
            // hierarchy object is dropped. Once that object is null, these links can no longer be
            // reached.
            if (this.ZU000000227.isChild) this.ZU000000227.RemoveMeFromParent();
            if (this.ZU000000227.isParent) this.ZU000000227.ClearChildren();

            this.ZU000000227 = null;

            // After Release the hierarchy object, pool, material and component manager are null,
            // so Update, UpdateFrame and the matrix routines must not run on this entity again.
            for (int i = 0; i < this.ZU000000450.particlesVolume; i++)
            {
                this.ZU000000451[i] = null;
            }

            this.ZU000000451 = null;

            this.ZU000000224.Release();
            this.ZU000000224 = null;

            this.ZU000000223.Clear();
            this.ZU000000223.Release();
            this.ZU000000223 = null;

            // Set last, so the guard at the top only trips once every step above has run.
            this.ZU000000106 = true;
        }

        public override void Destroy()
        {
            if (this.ZU000000106) return;

            // Destroy does not release anything itself. It hands this entity's UID to the
            // particles manager, and returns early if the entity is already destroyed.
            ZGLOBAL._ParticlesMngr.Remove(this.ZU000000020);
        }

        public bool IsDestroyed
        {
            get
            { return this.ZU000000106; }
        }

        /// <summary>
        /// Marks the position as dirty and applies it right away. Update propagates it to children
        /// as a position change.
        /// </summary>
        internal override void ZU000000181()
        {
            ZU000000230 = true;
            Update();
        }

        /// <summary>
        /// Marks the scale as dirty. Update forces it to be uniform before building the scale
        /// matrix.
        /// </summary>
        internal override void ZU000000182()
        {
            ZU000000231 = true;
            Update();
        }

        /// <summary>
        /// Marks the rotation as dirty. Update rebuilds the rotation matrix and propagates the
        /// change to children.
        /// </summary>
        internal override void ZU000000183()
        {
            ZU000000232 = true;
            Update();
        }

        public ModelBaseComponentMngr ComponentMngr
        {
            get
            {
                return this.ZU000000223;
            }
        }

        public uint UID
        {
            get
            {
                return this.ZU000000020;
            }
        }

        public string name
        {
            get
            {
                return this.ZU000000065;
            }
            set
            {
                // Assigning the current name does nothing, so the manager is not asked again.
                if (this.ZU000000065 == value) return;

                // The stored name is whatever the manager returns for this value and this UID, so
                // reading it back may not give exactly what was assigned.
                this.ZU000000065 = ZGLOBAL._ParticlesMngr.GetUniqueName(value, this.ZU000000020);
            }
        }

        public Material Material
        {
            get
            { return this.ZU000000224; }
        }

        internal void Update()
        {
            // A mounted entity skips this, because CalculateMountedWorld derives its position and
            // translation matrix from the parent chain instead.
            if (ZU000000230 && !ZU000000227.isChild)
            {
                Matrix.CreateTranslation(ref ZU000000035, out ZU000000233);
            }

            if (ZU000000231)
            {
                // Copies the larger of X and Y into both, then copies X into Z. For example, (2,
                // 3, 1) becomes (3, 3, 3), and (5, 5, 9) becomes (5, 5, 5) because Z is never
                // compared.
                if (ZU000000003.X > ZU000000003.Y) ZU000000003.Y = ZU000000003.X;
                else if (ZU000000003.Y > ZU000000003.X) ZU000000003.X = ZU000000003.Y;

                ZU000000003.Z = ZU000000003.X;

                Matrix.CreateScale(ref ZU000000003, out ZU000000234);
            }

            if (ZU000000232)
            {
                // Euler angles are stored in degrees with yaw on Y, pitch on X and roll on Z.
                Matrix.CreateFromYawPitchRoll(
                    MathHelper.ToRadians(ZU000000176.Y),
                    MathHelper.ToRadians(ZU000000176.X),
                    MathHelper.ToRadians(ZU000000176.Z),
                    out ZU000000235
                );
            }

            // The world matrix is rebuilt only if at least one of the three flags is set. A free
            // entity passes scale, rotation and translation to MatMul3 in that order.
            if (ZU000000230 || ZU000000232 || ZU000000231)
            {
                if (ZU000000227.isChild) CalculateMountedWorld();
                else
                {
                    Math.MatMul3(
                        out ZU000000012,
                        ref ZU000000234, ref ZU000000235, ref ZU000000233
                    );
                }

                // Tells UpdateFrame and the renderer that the world matrix changed this frame.
                ZU000000022 = true;
            }

            // Only position and rotation changes are pushed down to children. A scale change is
            // not forwarded here.
            if (ZU000000227.isParent)
            {
                foreach (Base3DEntity entity in ZU000000227.children)
                {
                    if (ZU000000230) entity.ZU000000181();
                    if (ZU000000232) entity.ZU000000183();
                }
            }

            // For axis-based sorting, the sort key is taken straight from one component of the
            // position and is refreshed only when the position changed. Distance-to-camera sorting
            // is handled in UpdateFrame instead.
            if (ZU000000230 && ZGLOBAL._D3DManager.ZU000000238.enableTransparentSorting &&
                ZGLOBAL._D3DManager.ZU000000238.SortType != TransparentSortType.DistanceToCamera
            )
            {
                if (ZGLOBAL._D3DManager.ZU000000238.SortType == TransparentSortType.EntityZAxisAscending ||
                    ZGLOBAL._D3DManager.ZU000000238.SortType == TransparentSortType.EntityZAxisDescending
                )
                {
                    ZU000000224.ZU000000239 = ZU000000035.Z;
                }
                else if (ZGLOBAL._D3DManager.ZU000000238.SortType == TransparentSortType.EntityYAxisAscending ||
                    ZGLOBAL._D3DManager.ZU000000238.SortType == TransparentSortType.EntityYAxisDescending
                )
                {
                    ZU000000224.ZU000000239 = ZU000000035.Y;
                }
                else if (ZGLOBAL._D3DManager.ZU000000238.SortType == TransparentSortType.EntityXAxisAscending ||
                    ZGLOBAL._D3DManager.ZU000000238.SortType == TransparentSortType.EntityXAxisDescending
                )
                {
                    ZU000000224.ZU000000239 = ZU000000035.X;
                }
            }

            // Cleared together, so the next Update only recomputes what changes after this point.
            ZU000000230 = ZU000000232 = ZU000000231 = false;
        }

        /// <summary>
        /// Builds the world matrix of a mounted entity from its parent chain. It places the entity
        /// at the accumulated offset, turns that point toward the camera, and finally applies the
        /// entity's own rotation. The position is then read back out of the result.
        /// </summary>
        private void CalculateMountedWorld()
        {
            //compile your matrices in the correct order here––––
            if(ZU000000227.parent.ZU000000227.isChild)
            {
                 //Normal Vector3 because we're using it to do matrix stuff
                Vector3 posOffset0 = this.ZU000000227.positionOffset;

                //Matrices ToRadians
                Vector3 angles = new Vector3(
                    MathHelper.ToRadians(this.ZU000000227.rotationOffset.X),
                    MathHelper.ToRadians(this.ZU000000227.rotationOffset.Y),
                    MathHelper.ToRadians(this.ZU000000227.rotationOffset.Z)
                );

                // Walks up from the direct parent and adds each ancestor's offsets, the root's
                // included. For example, an own offset of (0, 1, 0) with a parent at (2, 0, 0) and
                // a root at (0, 0, 3) sums to (2, 1, 3). The loop leaves part pointing at the
                // root.
                Base3DEntity part = this.ZU000000227.parent;
                do
                {
                    // Rotation offsets are converted to radians before they are summed, so the sum
                    // below is already in radians and is not converted again.
                    if (part.ZU000000227.positionOffset.X != 0) posOffset0.X += part.ZU000000227.positionOffset.X;
                    if (part.ZU000000227.positionOffset.Y != 0) posOffset0.Y += part.ZU000000227.positionOffset.Y;
                    if (part.ZU000000227.positionOffset.Z != 0) posOffset0.Z += part.ZU000000227.positionOffset.Z;

                    if (part.ZU000000227.rotationOffset.X != 0) angles.X += MathHelper.ToRadians(part.ZU000000227.rotationOffset.X);
                    if (part.ZU000000227.rotationOffset.Y != 0) angles.Y += MathHelper.ToRadians(part.ZU000000227.rotationOffset.Y);
                    if (part.ZU000000227.rotationOffset.Z != 0) angles.Z += MathHelper.ToRadians(part.ZU000000227.rotationOffset.Z);

                    if (part.ZU000000227.isChild) part = part.ZU000000227.parent;
                    else break;
                }
                while (true);

                // The summed offset becomes a translation matrix. The rotation-offset matrix built
                // next is left in MatVars.
                Matrix.CreateTranslation(ref posOffset0, out MatVars._MatPosOffSetToParent);
                Matrix.CreateFromYawPitchRoll(
                    angles.Y,
                    angles.X,
                    angles.Z,
                    out MatVars._MatRotOffSetToParent
                );

                // Offset translation times CMatPos0, then times the root's rotation matrix, gives
                // the point whose translation the billboard is built at.
                Matrix.Multiply(ref MatVars._MatPosOffSetToParent, ref Math.CMatPos0, out MatVars._MatPosRotOffSetWorld);

                Matrix.Multiply(
                    ref MatVars._MatPosRotOffSetWorld,
                    ref part.ZU000000235,
                    out MatVars._MatToWorld
                );
                
                // Only the translation of that product is kept, as the quad position for the
                // billboard.
                Vector3 quadPos = MatVars._MatToWorld.Translation;
                // XNA's CreateBillboard uses the supplied camera forward vector only when the quad
                // position and the camera position are too close to give a direction.
                Matrix.CreateBillboard(
                    ref quadPos,
                    ref ZGLOBAL._Camera.ZU000000035,
                    ref ZGLOBAL._Camera.upVector,
                    ZGLOBAL._Camera.matrices.World.Forward,//Faster than using Vector3.Normalized(CameraPos - QuadPos) I know it's the direction obviously, I just want to be safe that I can expect the correct vector1
                    out MatVars._MatToFace
                );

                // Scale, then the camera-facing billboard, then the root's translation matrix make
                // up _MatToMul1, which the final multiply after the branch consumes.
                Matrix.Multiply(ref ZU000000234, ref MatVars._MatToFace, out MatVars._MatToMul0);

                Matrix.Multiply(
                    ref MatVars._MatToMul0,
                    ref part.ZU000000233,
                    out MatVars._MatToMul1
                );
            }
            else
            {
                // Direct-child case: the same sequence as above, with the parent's own offsets,
                // rotation and translation and no chain walk.
                Matrix.CreateTranslation(ref ZU000000227.positionOffset, out MatVars._MatPosOffSetToParent);
                Matrix.CreateFromYawPitchRoll(
                    MathHelper.ToRadians(this.ZU000000227.rotationOffset.Y),
                    MathHelper.ToRadians(this.ZU000000227.rotationOffset.X),
                    MathHelper.ToRadians(this.ZU000000227.rotationOffset.Z),
                    out MatVars._MatRotOffSetToParent
                );

                Matrix.Multiply(ref MatVars._MatPosOffSetToParent, ref Math.CMatPos0, out MatVars._MatPosRotOffSetWorld);

                Matrix.Multiply(
                    ref MatVars._MatPosRotOffSetWorld,
                    ref this.ZU000000227.parent.ZU000000235,
                    out MatVars._MatToWorld
                );

                Vector3 quadPos = MatVars._MatToWorld.Translation;
                Matrix.CreateBillboard(
                    ref quadPos,
                    ref ZGLOBAL._Camera.ZU000000035,
                    ref ZGLOBAL._Camera.upVector,
                    ZGLOBAL._Camera.matrices.World.Forward,//Faster than using Vector3.Normalized(CameraPos - QuadPos) I know it's the direction obviously, I just want to be safe that I can expect the correct vector1
                    out MatVars._MatToFace
                );

                Matrix.Multiply(ref ZU000000234, ref MatVars._MatToFace, out MatVars._MatToMul0);

                Matrix.Multiply(
                    ref MatVars._MatToMul0,
                    ref this.ZU000000227.parent.ZU000000233,
                    out MatVars._MatToMul1
                );
            }
            
            //world
            Matrix.Multiply(
                ref ZU000000235,
                ref MatVars._MatToMul1,
                out MatVars._MatToWorld
            );

            // The result is stored as the world matrix, and the position is refreshed from its
            // translation so that position and world matrix agree for a mounted entity.
            this.ZU000000012 = MatVars._MatToWorld;
            ZU000000035.X = this.ZU000000012.Translation.X;
            ZU000000035.Y = this.ZU000000012.Translation.Y;
            ZU000000035.Z = this.ZU000000012.Translation.Z;

            // Rebuilds the translation matrix from the derived position. CalculateParticleMatrix
            // and the mounted particle math multiply by it.
            Matrix.CreateTranslation(ref ZU000000035, out ZU000000233);
        }

        /// <summary>
        /// Particles are advanced first, then animated UVs, then the sort key. A release during the
        /// UV step stops the rest.
        /// </summary>
        internal void UpdateFrame(float pElapseTimeMs)
        {
            this.UpdateParticles(pElapseTimeMs);

            // Each texture slot is animated only if it exists, is flagged as animated, and its UV
            // mapping's ZU000000242 flag is set.
            if (ZU000000224.textureContent0 != null && ZU000000224.textureContent0._isAnimated &&
                ZU000000224.ZU000000241.ZU000000242)
            {
                ZGLOBAL._D3DManager.UpdateUVMappingFrame(this, this.ZU000000224.ZU000000241);
                // The destroyed flag is checked after each UV update, so no further work runs on
                // an entity that has been released.
                if (this.ZU000000106) return;
            }

            if (ZU000000224.textureContent1 != null && ZU000000224.textureContent1._isAnimated &&
                ZU000000224.ZU000000243.ZU000000242)
            {
                ZGLOBAL._D3DManager.UpdateUVMappingFrame(this, this.ZU000000224.ZU000000243);
                if (this.ZU000000106) return;
            }

            // The distance key is refreshed only when the camera matrices or this entity changed.
            // UpdateParticles sets the changed flag on every pass.
            if (ZGLOBAL._Camera.matricesUpdated || ZU000000022)
            {
                if (ZGLOBAL._D3DManager.ZU000000238.enableTransparentSorting &&
                    ZGLOBAL._D3DManager.ZU000000238.SortType == TransparentSortType.DistanceToCamera)
                {
                    // Stores the negated distance between ZU000000244 and the entity position, so
                    // the key decreases as the entity moves farther away.
                    ZU000000224.ZU000000239 = -Line3D.CreateDistance(
                        ref ZGLOBAL._D3DManager.ZU000000244,
                        ref ZU000000035
                    );
                }
            }
        }

        /// <summary>
        /// Single pass over the whole pool. An inactive slot may be filled by an emission, and an
        /// active one is either expired or advanced along t = activeTime / lifetime. pElapseTimeMs
        /// is not read; all timing comes from the global clock value copied into ZU000000452.
        /// </summary>
        internal void UpdateParticles(float pElapseTimeMs)
        {
            // Every time stored on a particle (start, expiry, last update) is an absolute value on
            // this clock.
            this.ZU000000452 = UPS_FPS.ZU000000002;

            float t = 0f;
            bool emittingThisFrame = false;
            float curHalfSize = 0f;
            bool incTicks = false;

            this.ZU000000455 = 0;
            this.emittedCount = 0;

            Particle particle = null;
            for (int i = 0; i < this.ZU000000450.particlesVolume; i++)
            {
                particle = this.ZU000000451[i];
                // The first emission pushes the next-emission time past the current time. Later
                // inactive slots in the same pass then fail the time test, so a pass emits at most
                // one particle when the interval is non-negative.
                if (!particle.isActive && !emittingThisFrame && this.ZU000000452 > this.ZU000000453 &&
                    this.emittedCount < this.ZU000000450.particleEmitsPerDT)
                {
                    //Emission phase
                    if (!incTicks) this.ZU000000453 = this.ZU000000452 + (1000 / this.ZU000000450.particleEmitsPerSec);
                    // Ensures that only the first emission in a pass moves the next-emission time.
                    incTicks = true;

                    // Reactivating the slot resets every per-particle value below, so nothing
                    // carries over from the slot's previous life.
                    particle.isActive = true;

                    //Initialize particle variables
                    particle.startTimeMs = this.ZU000000452;
                    // timeLeftMs holds an absolute expiry time, not a remaining duration. For
                    // example, emitted at 5000 with a 2000 ms lifetime, the particle expires once
                    // the clock passes 7000.
                    particle.timeLeftMs = this.ZU000000452 + this.ZU000000450.particleLifeMS;

                    // deltaTime holds the clock value of the particle's last update, and the
                    // running phase measures the elapsed time from it.
                    particle.deltaTime = this.ZU000000452;
                    particle.activeTimeMs = 0;

                    particle.ZU000000368 = this.ZU000000450.direction;
                    particle.speed = this.ZU000000450.speedStart;
                    particle.ZU000000442 = this.ZU000000450.sizeStart;
                    particle.gravityStart = this.ZU000000450.gravityStart;

                    particle.ZU000000177 = this.ZU000000450.colorStart;
                    particle.opacity = this.ZU000000450.opacityStart;

                    //half for each direction
                    float halfSize = particle.ZU000000442 / 2;
                    particle.position.X = 0f;
                    particle.position.Y = 0f;
                    particle.position.Z = 0f;

                    // A particle that is not fixed starts half its size above the origin, raised
                    // by a further half size for each particle already emitted in this pass.
                    if (!this.ZU000000450.fixedPosition) particle.position.Y = halfSize + (this.emittedCount * halfSize);


                    // A positive spreadRadius scatters particles on X within a range from 1% of
                    // the radius up to the full radius. Even pool indices go to +X and odd ones to
                    // -X.
                    if (this.ZU000000450.spreadRadius > 0)
                    {
                        if (Math.IsEvenNumber(i))
                            particle.position.X = Random.RANDOM_F(this.ZU000000450.spreadRadius / 100, this.ZU000000450.spreadRadius, i * 4);
                        else
                            particle.position.X = -Random.RANDOM_F(this.ZU000000450.spreadRadius / 100, this.ZU000000450.spreadRadius, i * 8);
                    }

                    // A mounted emitter captures its full world pose at emission: its own
                    // rotation, its clamped rotation offset, the parent's rotation and its own
                    // translation.
                    if (ZU000000227.isChild)//mounted entity section
                    {
                        Math.MatMul3(
                            out MatVars._MatToWorld,
                            ref Math.CMatScale1,
                            ref ZU000000235,
                            ref Math.CMatPos0
                        );

                        // The offset angles are clamped into MatVars._RotVect first, and only the
                        // clamped copy is converted to radians.
                        Angle.ClampAngles(ref ZU000000227.rotationOffset, out MatVars._RotVect);

                        Matrix.CreateFromYawPitchRoll(
                            MathHelper.ToRadians(MatVars._RotVect.Y),
                            MathHelper.ToRadians(MatVars._RotVect.X),
                            MathHelper.ToRadians(MatVars._RotVect.Z),
                            out MatVars._MatRotOffSetToParent
                        );

                        Math.MatMul3(
                            out MatVars._MatPosRotOffSetWorld,
                            ref Math.CMatScale1,
                            ref MatVars._MatToWorld,
                            ref MatVars._MatRotOffSetToParent
                        );

                        // Combines the offset-rotated pose with the parent's rotation and this
                        // entity's translation to get the particle's starting world pose.
                        Math.MatMul3(
                            out MatVars._MatToWorld,
                            ref MatVars._MatPosRotOffSetWorld,
                            ref ZU000000227.parent.ZU000000235,
                            ref ZU000000233
                        );

                        // The pose is split into a translation-only matrix and a rotation-only
                        // matrix, the rotation taken through a quaternion, and both are stored on
                        // the particle.
                        particle.ZU000000443 = Matrix.CreateTranslation(
                            MatVars._MatToWorld.Translation
                        );

                        particle.ZU000000444 = Matrix.CreateFromQuaternion(Quaternion.CreateFromRotationMatrix(MatVars._MatToWorld));
                    }
                    else
                    {//normal entity section
                        // A free emitter stores its current translation and rotation matrices.
                        // Non-aligned particles keep this birth pose even if the emitter later
                        // moves or turns.
                        particle.ZU000000443 = ZU000000233;
                        particle.ZU000000444 = ZU000000235;
                    }

                    // The particle's world matrix is set in the same pass that emits it, so it can
                    // be drawn right away.
                    if (!ZU000000227.isChild) this.CalculateParticleMatrix(particle);
                    else this.CalculateMountedParticleMatrix(particle);

                    // Records the emission time as the last update, so the first running step
                    // measures from here.
                    particle.deltaTime = this.ZU000000452;

                    ZU000000022 = true;
                    this.emittedCount++;
                }
                else if (particle.isActive)
                {
                    //Running phase
                    if (this.ZU000000452 > particle.timeLeftMs)
                    {
                        // Expired slots are only marked inactive. They become available for
                        // emission in a later pass.
                        particle.isActive = false;
                    }
                    else
                    {
                        // Adds the clock time since the last update. With a 2000 ms lifetime and
                        // 500 ms active, t below is 0.25.
                        particle.activeTimeMs += this.ZU000000452 - particle.deltaTime;
                        t = (float)particle.activeTimeMs / this.ZU000000450.particleLifeMS;

                        #region Speed Calculation
                        // Each property (speed, size, each color channel, opacity) is interpolated
                        // between its start and end by t only while it has not yet reached the end
                        // value. The test is > for a falling range and < for a rising one.
                        if (this.ZU000000450.speedEnd < this.ZU000000450.speedStart)
                        {
                            if(particle.speed > this.ZU000000450.speedEnd)
                                particle.speed = Math.Lerp(ref this.ZU000000450.speedStart, ref this.ZU000000450.speedEnd, ref t);
                        }
                        else
                        {
                            if (particle.speed < this.ZU000000450.speedEnd)
                                particle.speed = Math.Lerp(ref this.ZU000000450.speedStart, ref this.ZU000000450.speedEnd, ref t);
                        }
                        #endregion

                        #region Position Calculation
                        // A fixed-position particle keeps its emission position and only changes
                        // in speed, size, color and opacity.
                        if (!this.ZU000000450.fixedPosition)
                        {
                            // The step is direction times t times speed, added to the running
                            // position, so X and Z drift further each pass.
                            particle.positionDT = this.ZU000000450.direction * t * particle.speed;
                            particle.position += particle.positionDT;

                            // Y is then set outright from t, replacing any Y from the step. For
                            // example, with a length of 10 and t = 0.25, Y is 2.5.
                            particle.position.Y = Math.Lerp(0f, this.ZU000000450.length, t);
                        }
                        #endregion

                        #region Size Calculation
                        if (this.ZU000000450.sizeEnd < this.ZU000000450.sizeStart)
                        {
                            if (particle.ZU000000442 > this.ZU000000450.sizeEnd)
                                particle.ZU000000442 = Math.Lerp(ref this.ZU000000450.sizeStart, ref this.ZU000000450.sizeEnd, ref t);
                        }
                        else
                        {
                            if (particle.ZU000000442 < this.ZU000000450.sizeEnd)
                                particle.ZU000000442 = Math.Lerp(ref this.ZU000000450.sizeStart, ref this.ZU000000450.sizeEnd, ref t);
                        }

                        // curHalfSize is assigned here and not read anywhere else in this method.
                        curHalfSize = particle.ZU000000442 / 2;
                        #endregion

                        #region Color Calculation
                        // Color is handled per channel, so each of R, G, B and A can rise or fall
                        // independently.
                        if (this.ZU000000450.colorEnd.R < this.ZU000000450.colorStart.R)
                        {
                            if(particle.ZU000000177.R > this.ZU000000450.colorEnd.R)
                                particle.ZU000000177.R = Math.Lerp(this.ZU000000450.colorStart.R, this.ZU000000450.colorEnd.R, ref t);
                        }
                        else
                        {
                            if (particle.ZU000000177.R < this.ZU000000450.colorEnd.R)
                                particle.ZU000000177.R = Math.Lerp(this.ZU000000450.colorStart.R, this.ZU000000450.colorEnd.R, ref t);
                        }

                        if (this.ZU000000450.colorEnd.G < this.ZU000000450.colorStart.G) 
                        {
                            if(particle.ZU000000177.G > this.ZU000000450.colorEnd.G)
                                particle.ZU000000177.G = Math.Lerp(this.ZU000000450.colorStart.G, this.ZU000000450.colorEnd.G, ref t);
                        }
                        else
                        {
                            if (particle.ZU000000177.G < this.ZU000000450.colorEnd.G)
                                particle.ZU000000177.G = Math.Lerp(this.ZU000000450.colorStart.G, this.ZU000000450.colorEnd.G, ref t);
                        }

                        if (this.ZU000000450.colorEnd.B < this.ZU000000450.colorStart.B)
                        {
                            if(particle.ZU000000177.B > this.ZU000000450.colorEnd.B)
                                particle.ZU000000177.B = Math.Lerp(this.ZU000000450.colorStart.B, this.ZU000000450.colorEnd.B, ref t);
                        }
                        else
                        {
                            if (particle.ZU000000177.B < this.ZU000000450.colorEnd.B)
                                particle.ZU000000177.B = Math.Lerp(this.ZU000000450.colorStart.B, this.ZU000000450.colorEnd.B, ref t);
                        }

                        if (this.ZU000000450.colorEnd.A < this.ZU000000450.colorStart.A)
                        {
                            if (particle.ZU000000177.A > this.ZU000000450.colorEnd.A)
                                particle.ZU000000177.A = Math.Lerp(this.ZU000000450.colorStart.A, this.ZU000000450.colorEnd.A, ref t);
                        }
                        else
                        {
                            if (particle.ZU000000177.A < this.ZU000000450.colorEnd.A)
                                particle.ZU000000177.A = Math.Lerp(this.ZU000000450.colorStart.A, this.ZU000000450.colorEnd.A, ref t);
                        }
                        #endregion

                        #region Opacity Calculation
                        // Opacity follows the same rule as speed and size.
                        if (this.ZU000000450.opacityEnd < this.ZU000000450.opacityStart)
                        {
                            if (particle.opacity > this.ZU000000450.opacityEnd)
                                particle.opacity = Math.Lerp(ref this.ZU000000450.opacityStart, ref this.ZU000000450.opacityEnd, ref t);
                        }
                        else
                        {
                            if (particle.opacity < this.ZU000000450.opacityEnd)
                                particle.opacity = Math.Lerp(ref this.ZU000000450.opacityStart, ref this.ZU000000450.opacityEnd, ref t);
                        }
                        #endregion

                        //  #####  CALCULATE MATRIX  #####
                        if (!ZU000000227.isChild) this.CalculateParticleMatrix(particle);
                        else this.CalculateMountedParticleMatrix(particle);

                        // Moves the last-update time forward so the next pass adds only the newly
                        // elapsed time.
                        particle.deltaTime = this.ZU000000452;
                    }
                }//if particle alive
            }//for each particle

            // Set after every pass, even one that changed no particle.
            ZU000000022 = true;
        }

        /// <summary>
        /// Sets a particle's world matrix for a free emitter. Aligned particles follow the entity's
        /// current scale, rotation and translation; non-aligned ones use the pose stored on the
        /// particle at emission.
        /// </summary>
        private void CalculateParticleMatrix(Particle pParticle)
        {
            // Billboarded particles keep only the translation of the scaled and rotated local
            // position, then face the camera at that point.
            if (this.ZU000000450.billboarded)
            {
                if (this.ZU000000450.aligned)
                {
                    // Local position, then entity scale, then entity rotation. The entity
                    // translation is applied only after the billboard is built.
                    Matrix.CreateTranslation(ref pParticle.position, out MatVars._MatToFace);
                    Matrix.Multiply(ref MatVars._MatToFace, ref ZU000000234, out MatVars._MatToWorld);
                    Matrix.Multiply(ref MatVars._MatToWorld, ref ZU000000235, out MatVars._MatToMul0);

                    // The facing direction is taken from the camera to the particle's local
                    // position, then normalized.
                    MatVars._FaceForward = pParticle.position - ZGLOBAL._Camera.Position();
                    MatVars._FaceForward.Normalize();

                    MatVars._QuadTrans.X = MatVars._MatToMul0.Translation.X;
                    MatVars._QuadTrans.Y = MatVars._MatToMul0.Translation.Y;
                    MatVars._QuadTrans.Z = MatVars._MatToMul0.Translation.Z;

                    Matrix.CreateBillboard(
                        ref MatVars._QuadTrans,
                        ref ZGLOBAL._Camera.ZU000000035,
                        ref ZGLOBAL._Camera.upVector,
                        MatVars._FaceForward,
                        out MatVars._MatToFace
                    );

                    // Entity translation is applied last, moving the camera-facing quad into
                    // place.
                    Matrix.Multiply(ref MatVars._MatToFace, ref ZU000000233, out pParticle.worldMatrix);
                }
                else
                {
                    // Same as the aligned case, but with the rotation and translation captured at
                    // emission.
                    Matrix.CreateTranslation(ref pParticle.position, out MatVars._MatToFace);
                    Matrix.Multiply(ref MatVars._MatToFace, ref ZU000000234, out MatVars._MatToWorld);
                    Matrix.Multiply(ref MatVars._MatToWorld, ref pParticle.ZU000000444, out MatVars._MatToMul0);

                    MatVars._FaceForward = pParticle.position - ZGLOBAL._Camera.Position();
                    MatVars._FaceForward.Normalize();

                    MatVars._QuadTrans.X = MatVars._MatToMul0.Translation.X;
                    MatVars._QuadTrans.Y = MatVars._MatToMul0.Translation.Y;
                    MatVars._QuadTrans.Z = MatVars._MatToMul0.Translation.Z;

                    Matrix.CreateBillboard(
                        ref MatVars._QuadTrans,
                        ref ZGLOBAL._Camera.ZU000000035,
                        ref ZGLOBAL._Camera.upVector,
                        MatVars._FaceForward,
                        out MatVars._MatToFace
                    );

                    Matrix.Multiply(ref MatVars._MatToFace, ref pParticle.ZU000000443, out pParticle.worldMatrix);
                }
            }
            else
            {
                // Non-billboarded particles get scale, rotation and translation in that order.
                // This path does not use the particle's local position.
                if (this.ZU000000450.aligned)
                    Math.MatMul3(out pParticle.worldMatrix, ref ZU000000234, ref ZU000000235, ref ZU000000233);
                else
                    Math.MatMul3(out pParticle.worldMatrix, ref ZU000000234, ref pParticle.ZU000000444, ref pParticle.ZU000000443);
            }
        }

        /// <summary>
        /// Sets a particle's world matrix for a mounted emitter. It composes the emitter's own
        /// scale and rotation, its rotation offset, the parent's rotation and its translation, or
        /// uses the stored birth pose for non-aligned particles.
        /// </summary>
        private void CalculateMountedParticleMatrix(Particle pParticle)
        {
            if (this.ZU000000450.billboarded)
            {
                if (this.ZU000000450.aligned)
                {
                    // Local position, then scale, then the entity's own rotation. The offset and
                    // parent rotation are applied next.
                    Matrix.CreateTranslation(ref pParticle.position, out MatVars._MatToFace);

                    Math.MatMul3(
                        out MatVars._MatToWorld,
                        ref MatVars._MatToFace,
                        ref ZU000000234,
                        ref this.ZU000000235
                    );

                    Matrix.CreateFromYawPitchRoll(
                        MathHelper.ToRadians(ZU000000227.rotationOffset.Y),
                        MathHelper.ToRadians(ZU000000227.rotationOffset.X),
                        MathHelper.ToRadians(ZU000000227.rotationOffset.Z),
                        out MatVars._MatRotOffSetToParent
                    );
                    // The rotation offset combined with the parent's rotation, multiplied in that
                    // order.
                    Matrix rotMat = MatVars._MatRotOffSetToParent * ZU000000227.parent.ZU000000235;

                    Matrix.Multiply(ref MatVars._MatToWorld, ref rotMat, out MatVars._MatToMul0);
                    // The full product is written to worldMatrix here, but the billboard below
                    // overwrites it.
                    Matrix.Multiply(
                        ref MatVars._MatToMul0,
                        ref ZU000000233,
                        out pParticle.worldMatrix
                    );

                    // Only the translation of the product survives. CreateBillboard replaces
                    // worldMatrix, so the scale and rotation computed above are not kept.
                    MatVars._QuadTrans.X = pParticle.worldMatrix.Translation.X;
                    MatVars._QuadTrans.Y = pParticle.worldMatrix.Translation.Y;
                    MatVars._QuadTrans.Z = pParticle.worldMatrix.Translation.Z;
                    MatVars._FaceForward = MatVars._QuadTrans - ZGLOBAL._Camera.Position();
                    MatVars._FaceForward.Normalize();

                    // Faces the quad toward the camera, using the direction from the camera to the
                    // quad's world position.
                    Matrix.CreateBillboard(
                        ref MatVars._QuadTrans,
                        ref ZGLOBAL._Camera.ZU000000035,
                        ref ZGLOBAL._Camera.upVector,
                        MatVars._FaceForward,
                        out pParticle.worldMatrix
                    );
                }
                else
                {
                    // Uses the particle's stored birth rotation and translation. The billboard
                    // again keeps only the resulting position.
                    Matrix.CreateTranslation(ref pParticle.position, out MatVars._MatToFace);
                    Matrix.Multiply(ref MatVars._MatToFace, ref ZU000000234, out MatVars._MatToWorld);
                    Matrix.Multiply(ref MatVars._MatToWorld, ref pParticle.ZU000000444, out MatVars._MatToMul0);

                    Matrix.Multiply(
                        ref MatVars._MatToMul0,
                        ref pParticle.ZU000000443,
                        out pParticle.worldMatrix
                    );

                    MatVars._QuadTrans.X = pParticle.worldMatrix.Translation.X;
                    MatVars._QuadTrans.Y = pParticle.worldMatrix.Translation.Y;
                    MatVars._QuadTrans.Z = pParticle.worldMatrix.Translation.Z;
                    MatVars._FaceForward = MatVars._QuadTrans - ZGLOBAL._Camera.Position();
                    MatVars._FaceForward.Normalize();

                    Matrix.CreateBillboard(
                        ref MatVars._QuadTrans,
                        ref ZGLOBAL._Camera.ZU000000035,
                        ref ZGLOBAL._Camera.upVector,
                        MatVars._FaceForward,
                        out pParticle.worldMatrix
                    );
                }
            }
            else
            {
                // The aligned non-billboard path repeats the pose composition from emission, but
                // with the entity's scale instead of CMatScale1, so it follows the emitter's
                // current pose each pass.
                if (this.ZU000000450.aligned)
                {
                    Math.MatMul3(
                        out MatVars._MatToWorld,
                        ref Math.CMatScale1,
                        ref this.ZU000000235,
                        ref Math.CMatPos0
                    );

                    // The offset angles are clamped into MatVars._RotVect before conversion, as at
                    // emission.
                    Angle.ClampAngles(ref ZU000000227.rotationOffset, out MatVars._RotVect);

                    Matrix.CreateFromYawPitchRoll(
                        MathHelper.ToRadians(MatVars._RotVect.Y),
                        MathHelper.ToRadians(MatVars._RotVect.X),
                        MathHelper.ToRadians(MatVars._RotVect.Z),
                        out MatVars._MatRotOffSetToParent
                    );

                    Math.MatMul3(
                        out MatVars._MatPosRotOffSetWorld,
                        ref ZU000000234,
                        ref MatVars._MatToWorld,
                        ref MatVars._MatRotOffSetToParent
                    );

                    // Parent rotation and this entity's translation are applied last.
                    Math.MatMul3(
                        out pParticle.worldMatrix,
                        ref MatVars._MatPosRotOffSetWorld,
                        ref ZU000000227.parent.ZU000000235,
                        ref this.ZU000000233
                    );
                }
                else
                {
                    // Non-aligned particles use the birth pose with the entity's current scale.
                    Math.MatMul3(
                        out pParticle.worldMatrix,
                        ref ZU000000234,
                        ref pParticle.ZU000000444,
                        ref pParticle.ZU000000443
                    );
                }
            }
        }
    }
}
