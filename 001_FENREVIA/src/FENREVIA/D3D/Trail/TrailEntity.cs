/*
 * Keeps a fixed array of sampled positions for a trail that follows a moving entity.
 * AddTrailPosition records a new sample once the entity has moved at least the segment length from
 * the last sample, and recycles the oldest slot when the array is full. UpdatePositions drops one
 * sample per lifetime interval while the entity stands still or stays close, so the trail shrinks
 * toward its head. UpdateFrame resets the counters of the entity's own GroupTrailVB, refills it
 * through TrailMngr.BuildGroupVertices and advances animated UVs. In group mode no GroupTrailVB is
 * created here, and the ref aliases let TrailMngr read and write the fields directly.
 */
namespace FENREVIA.D3D.Trail
{
    using System;
    using Microsoft.Xna.Framework;
    using Components.Core;
    using Content.Texture;
    using Entity;
    using Line;

    /// <summary>
    /// Holds head and body vertex arrays, their textures and fill counters for one trail or one
    /// group of trails. TrailMngr sizes the arrays, and UpdateFrame and UpdatePositions reset the
    /// four counters to 0 and -1 before a rebuild or when the trail is emptied.
    /// </summary>
    internal class GroupTrailVB
    {
        internal uint ZU000000457 = 0;
        internal uint ZU000000458 = 0;
        internal Microsoft.Xna.Framework.Graphics.Texture2D ZU000000459 = null;
        internal Microsoft.Xna.Framework.Graphics.Texture2D ZU000000460 = null;
        internal int ZU000000461 = 0;
        internal FENREVIA.D3D.Core.VertexPT[] ZU000000462 = null;
        internal int ZU000000463 = 0;
        internal FENREVIA.D3D.Core.VertexPT[] ZU000000464 = null;
        internal int ZU000000465 = 0;
        internal int ZU000000466 = -1;
        internal int ZU000000467 = 0;
        internal int ZU000000468 = -1;
        // the same members under the names TrailMngr uses
        internal ref uint headTextureUID => ref ZU000000457;
        internal ref uint bodyTextureUID => ref ZU000000458;
        internal ref Microsoft.Xna.Framework.Graphics.Texture2D headTexture => ref ZU000000459;
        internal ref Microsoft.Xna.Framework.Graphics.Texture2D bodyTexture => ref ZU000000460;
        internal ref int headQuadCapacity => ref ZU000000461;
        internal ref FENREVIA.D3D.Core.VertexPT[] headVertices => ref ZU000000462;
        internal ref int bodyQuadCapacity => ref ZU000000463;
        internal ref FENREVIA.D3D.Core.VertexPT[] bodyVertices => ref ZU000000464;
        internal ref int headQuadCount => ref ZU000000465;
        internal ref int headQuadIndex => ref ZU000000466;
        internal ref int bodyQuadCount => ref ZU000000467;
        internal ref int bodyQuadIndex => ref ZU000000468;

        /// <summary>
        /// Drops only the texture and vertex array references; the UIDs and counters keep their
        /// values.
        /// </summary>
        internal void Release()
        {
            ZU000000459 = null;
            ZU000000462 = null;
            ZU000000460 = null;
            ZU000000464 = null;
        }
    }

    /// <summary>
    /// One trail sample. Dir starts as Vector3.Up rather than zero, and the constructor without
    /// arguments leaves Pos at the origin.
    /// </summary>
    internal class TrailPos
    {
        public Vector3 Pos = Vector3.Zero;
        public Vector3 Dir = Vector3.Up;
        public float Dis = 0;
        public Vector3 PathPos = Vector3.Zero;
        public TrailPos() { }
        public TrailPos(Vector3 pPos) { Pos = pPos; }
    }

    /// <summary>
    /// SetPos(n) fills six consecutive vertex indices starting at n * 6; for example SetPos(3)
    /// gives 18 through 23.
    /// </summary>
    internal struct Verts6Pos
    {
        public int V1, V2, V3, V4, V5, V6;
        public void SetPos(int pos)
        {
            V1 = pos * 6;
            V2 = V1 + 1;
            V3 = V1 + 2;
            V4 = V1 + 3;
            V5 = V1 + 4;
            V6 = V1 + 5;
        }
    }


    public class TrailEntity : Base3DEntity
    {
        public bool visibilityOnRenderTarget = false;
        /// <summary>
        /// All maxTrailsCount samples are allocated once in the constructor and then reused by
        /// rotating them inside the array, never reallocated.
        /// </summary>
        internal TrailPos[] ZU000000469 = null;
        internal int ZU000000470 = 0;
        /// <summary>
        /// Minimum distance the entity must travel from ZU000000479 before a new sample is stored;
        /// Update refreshes it from ZU000000003.Y when a scale flag is handled.
        /// </summary>
        internal float ZU000000471 = 0;
        internal float ZU000000472 = 0;
        internal float ZU000000473 = 0;
        internal int ZU000000474 = 0;
        /// <summary>
        /// Setting orientation to Vector3.Zero turns ZU000000476 on; any other vector turns it off.
        /// </summary>
        internal Vector3 ZU000000475 = Vector3.Zero;
        internal bool ZU000000476 = false;
        internal int ZU000000477 = 0;
        internal bool ZU000000478 = false;
        /// <summary>
        /// Position of the last stored sample; every distance and direction in AddTrailPosition and
        /// UpdatePositions is measured from here.
        /// </summary>
        internal Vector3 ZU000000479 = Vector3.Zero;
        int _G_LastTimeTrim = 0;
        /// <summary>
        /// Lifetime in Environment.TickCount milliseconds, used as the interval both for shrink
        /// checks and for dropping samples.
        /// </summary>
        internal int ZU000000480 = 0;
        /// <summary>
        /// Tick of the last add, drop or clear; AddTrailPosition refreshes it on every call.
        /// </summary>
        internal int ZU000000316 = 0;
        internal GroupTrailVB ZU000000481 = null;
        internal uint ZU000000457 = 0;
        internal uint ZU000000458 = 0;
        internal ModelBaseComponentMngr ZU000000223 = null;
        internal bool ZU000000482 = false;
        internal TextureContent ZU000000483 = null;
        internal TextureContent ZU000000485 = null;
        internal EntityTextureAnimation ZU000000484 = null;
        internal EntityTextureAnimation ZU000000486 = null;
        Verts6Pos _vertsPos = new Verts6Pos();

        // the same members under the names TrailMngr uses
        internal ref TrailPos[] positions => ref ZU000000469;
        internal ref int maxTrailsCount => ref ZU000000470;
        internal ref float startWidth => ref ZU000000472;
        internal ref float endWidth => ref ZU000000473;
        internal ref int maxHeadCount => ref ZU000000474;
        internal ref Vector3 normal => ref ZU000000475;
        internal ref bool faceCamera => ref ZU000000476;
        internal ref int positionCount => ref ZU000000477;
        internal ref bool isFull => ref ZU000000478;
        internal ref GroupTrailVB groupVB => ref ZU000000481;
        internal ref uint headTextureUID => ref ZU000000457;
        internal ref uint bodyTextureUID => ref ZU000000458;
        internal ref ModelBaseComponentMngr components => ref ZU000000223;
        internal ref bool groupMode => ref ZU000000482;
        internal ref TextureContent headTextureContent => ref ZU000000483;
        internal ref EntityTextureAnimation headAnimation => ref ZU000000484;
        internal ref TextureContent bodyTextureContent => ref ZU000000485;
        internal ref EntityTextureAnimation bodyAnimation => ref ZU000000486;
        internal ref bool isDisposed => ref ZU000000106;
        internal ref bool isChanged => ref ZU000000022;
        /// <summary>
        /// False in group mode and after Release, since ZU000000481 is only created for non-group
        /// trails.
        /// </summary>
        internal bool isInitialized => ZU000000481 != null; // its own vertex group exists (not group mode)
        internal void UpdateVertices(float pElapseTimeMs) { UpdateFrame(pElapseTimeMs); }

        public bool receiveShadow = false;
        public bool castShadow = false;
        public float opacity = 1;
        public bool soloTextureHeader = false;
        public bool enableTextureHead = true;

        public float DistanceToShrink = 50;
        public bool IsGrowToLength = true;

        #region | Constructors |

        /// <summary>
        /// bodyTexture must not be null because its UID is read unconditionally; headTexture may be
        /// null, which leaves ZU000000457 at 0 and skips the head vertices.
        /// </summary>
        internal TrailEntity(
            Vector3 position,
            int maxTrailsCount,
            int maxHeadCount,
            float lenght,
            float maxWidth,
            float minWidth,
            int lifetime,
            TextureContent headTexture,
            TextureContent bodyTexture,
            bool groupMode
            )
        {
            ZU000000222 = EntityType.Trail;
            ZU000000106 = false;

            ZU000000482 = groupMode;
            ZU000000457 = (headTexture == null) ? 0 : headTexture.UID;
            ZU000000458 = bodyTexture.UID;

            ZU000000479 = position;
            ZU000000470 = maxTrailsCount;
            ZU000000471 = lenght;
            ZU000000472 = maxWidth;
            ZU000000473 = minWidth;
            ZU000000476 = true;
            ZU000000480 = lifetime;
            ZU000000474 = maxHeadCount;
            ZU000000316 = Environment.TickCount;
            ZU000000469 = new TrailPos[maxTrailsCount];
            for (int a = 0; a < maxTrailsCount; a++) ZU000000469[a] = new TrailPos();

            // The scale vector carries the width in X and the segment length in Y, which is how
            // Update later reads them back.
            ZU000000035 = position;
            ZU000000003.X = maxWidth;
            ZU000000003.Y = lenght;
            ZU000000003.Z = 0;
            ZU000000223 = new ModelBaseComponentMngr(this);

            if (!groupMode)
            {
                ZU000000483 = headTexture;
                ZU000000484 = new EntityTextureAnimation();
                ZU000000484.ZU000000420 = ZU000000483;
                ZU000000485 = bodyTexture;
                ZU000000486 = new EntityTextureAnimation();
                ZU000000486.ZU000000420 = ZU000000485;

                ZU000000481 = new GroupTrailVB();

                // Head vertices are sized only when there is a head texture and maxHeadCount is
                // positive; otherwise only body vertices are allocated.
                if (headTexture != null && maxHeadCount > 0)
                {
                    TrailMngr.ResizeHeadVertices(ZU000000481, maxHeadCount, false, false);
                    TrailMngr.ResizeBodyVertices(ZU000000481, maxTrailsCount, false, false);
                    ZU000000481.ZU000000457 = headTexture.UID;
                    ZU000000481.ZU000000459 = headTexture.GetTexture(0) as Microsoft.Xna.Framework.Graphics.Texture2D;
                    ZU000000481.ZU000000458 = bodyTexture.UID;
                    ZU000000481.ZU000000460 = bodyTexture.GetTexture(0) as Microsoft.Xna.Framework.Graphics.Texture2D;
                }
                else
                {
                    TrailMngr.ResizeBodyVertices(ZU000000481, maxTrailsCount, false, false);
                    ZU000000481.ZU000000458 = bodyTexture.UID;
                    ZU000000481.ZU000000460 = bodyTexture.GetTexture(0) as Microsoft.Xna.Framework.Graphics.Texture2D;
                }
            }

            // Fixed small bounds that do not follow the trail's actual extent.
            ZU000000023 = new Vector3(-1f, -1f, -0.1f);
            ZU000000024 = new Vector3(1f, 1f, 0.1f);

            ZU000000227.owner = this;
            _G_LastTimeTrim = Environment.TickCount;
        }
        #endregion | Constructors |

        #region | Methods |

        /// <summary>
        /// Returns early when already released. The entity is detached from its parent and children
        /// before ZU000000227 is nulled, and in group mode only the component manager is torn down
        /// here.
        /// </summary>
        internal void Release()
        {
            if (ZU000000106) return;
            if (ZU000000227.isChild) ZU000000227.RemoveMeFromParent();
            if (ZU000000227.isParent) ZU000000227.ClearChildren();
            ZU000000227 = null;

            if (!ZU000000482)
            {
                ZU000000481.Release();
                ZU000000481 = null;
                ZU000000483 = null;
                ZU000000485 = null;
                ZU000000484 = null;
                ZU000000486 = null;
            }

            ZU000000223.Clear();
            ZU000000223.Release();
            ZU000000223 = null;

            ZU000000106 = true;
        }

        /// <summary>
        /// Removal goes through TrailMngr by UID instead of calling Release directly, and is
        /// skipped once released.
        /// </summary>
        public override void Destroy()
        {
            if (ZU000000106) return;
            ZGLOBAL._TrailMngr.Remove(ZU000000020);
        }

        public bool IsDestroyed
        {
            get { return ZU000000106; }
        }

        public float minWidth
        {
            get { return ZU000000473; }
            set { ZU000000473 = value; }
        }

        public float maxWidth
        {
            get { return ZU000000472; }
            set { ZU000000472 = value; }
        }

        public EntityTextureAnimation HeadTextureAnim
        {
            get { return ZU000000484; }
        }

        public EntityTextureAnimation BodyTextureAnim
        {
            get { return ZU000000486; }
        }

        /// <summary>
        /// A zero vector means no fixed normal; any other value becomes the fixed normal and clears
        /// ZU000000476.
        /// </summary>
        public Vector3 orientation
        {
            get { return ZU000000475; }
            set
            {
                ZU000000475 = value;
                ZU000000476 = (ZU000000475 == Vector3.Zero);
            }
        }

        public int CurrentTrailsCount()
        {
            return ZU000000477;
        }

        public ModelBaseComponentMngr ComponentMngr
        {
            get { return ZU000000223; }
        }


        public uint UID
        {
            get { return ZU000000020; }
        }

        /// <summary>
        /// Assigning the current name does nothing; any other value is replaced by whatever unique
        /// name TrailMngr returns for this UID.
        /// </summary>
        public string name
        {
            get { return ZU000000065; }
            set
            {
                if (ZU000000065 == value) return;
                ZU000000065 = ZGLOBAL._TrailMngr.GetUniqueName(value, ZU000000020);
            }
        }

        #region | Basic transforms |

        /// <summary>
        /// Each hook sets one dirty flag and runs Update at once, so each call handles a single
        /// flag.
        /// </summary>
        internal override void ZU000000181()
        {
            ZU000000230 = true;
            Update();
        }

        internal override void ZU000000182()
        {
            ZU000000231 = true;
            Update();
        }

        internal override void ZU000000183()
        {
            ZU000000232 = true;
            Update();
        }

        /// <summary>
        /// A position flag copies the parent's position when this entity is a child and then tries
        /// to record a sample. A scale flag copies length and width from the scale vector and
        /// zeroes Z. A rotation flag zeroes the rotation, so the trail never keeps one.
        /// </summary>
        internal void Update()
        {
            if (ZU000000230)
            {
                if (ZU000000227.isChild)
                {
                    ZU000000035.X = ZU000000227.parent.ZU000000035.X;
                    ZU000000035.Y = ZU000000227.parent.ZU000000035.Y;
                    ZU000000035.Z = ZU000000227.parent.ZU000000035.Z;
                }

                AddTrailPosition();

            }

            if (ZU000000231)
            {
                ZU000000471 = ZU000000003.Y;
                ZU000000472 = ZU000000003.X;
                ZU000000003.Z = 0;
            }

            if (ZU000000232)
            {
                ZU000000176.Y = 0;
                ZU000000176.X = 0;
                ZU000000176.Z = 0;
            }
            // Equivalent to any of the three flags being set.
            if (!(!ZU000000230 && !ZU000000232) ||
                    ZU000000231)
            {
                ZU000000022 = true;
            }

            // Clearing all flags also lets UpdatePositions run, since it returns while a position
            // or rotation flag is pending.
            ZU000000230 = ZU000000231 = ZU000000232 = false;
        }
        #endregion | Basic transforms |

        internal void UpdatePositions()
        {
            // Nothing happens with no samples, while a position or rotation flag is pending, or
            // without an own vertex group, so group-mode trails are never shrunk here.
            if (!(ZU000000477 > 0 && !ZU000000230 && !ZU000000232) ||
                ZU000000481 == null)
                return;

            TrailPos tp = null;
            Vector3 tDir = ZU000000035 - ZU000000479;
            float tDis = tDir.Length();

            int ti = Environment.TickCount;
            bool forceHeadFollow = false;

            #region | Trail trim |

            // Once per lifetime interval the head's distance from the last sample is checked; with
            // DistanceToShrink 50, a distance of 30 forces shrinking even though the entity is
            // moving.
            if (ti > _G_LastTimeTrim + ZU000000480)
            {
                float preventDis = Math.Abs(Vector3.Distance(ZU000000479, ZU000000035));
                if (preventDis < DistanceToShrink)
                    forceHeadFollow = true;
                _G_LastTimeTrim = ti;
            }

            #endregion | Trail trim |

            if (ZU000000479 == ZU000000035 | forceHeadFollow)
            {
                // At most one sample is dropped per lifetime interval, measured from the last add
                // or drop.
                if (ti > ZU000000316 + ZU000000480)
                {
                    // With six or fewer samples the whole trail is cleared at once; for example, a
                    // count of 5 goes straight to 0 and both counters are reset.
                    if (ZU000000477 <= 6)
                    {
                        ZU000000481.ZU000000465 = 0;
                        ZU000000481.ZU000000466 = -1;
                        ZU000000481.ZU000000467 = 0;
                        ZU000000481.ZU000000468 = -1;

                        ZU000000477 = 0;
                    }
                    else
                    {
                        // The oldest sample at index 0 is overwritten with the current position,
                        // the array is shifted left and the slot is parked at the end. With count
                        // 10 and max 20, the live samples end up in 0..8 and the parked slot sits
                        // at 19.
                        tp = ZU000000469[0];

                        VertTrailSave(ref tp.Pos, ref ZU000000035);
                        VertTrailSave(ref tp.Dir, ref tDir);
                        tp.Dis = tDis;
                        tp.PathPos = ZU000000035;
                        for (int a = 0; a < ZU000000470 - 1; a++) ZU000000469[a] = ZU000000469[a + 1];
                        ZU000000469[ZU000000470 - 1] = tp;
                        ZU000000478 = false;
                        ZU000000477 -= 1;
                    }
                    ZU000000316 = ti;
                }
            }
            else if (ti > ZU000000316 + (ZU000000480 * 4))
                ZU000000479 = ZU000000035;
        }

        internal void AddTrailPosition()
        {
            TrailPos tp = null;
            Vector3 tDir = ZU000000035 - ZU000000479;
            float tDis = tDir.Length();

            int ti = Environment.TickCount;
            // A segment is closed only after the full length is covered; with length 2, a move of
            // 2.5 stores a sample and a move of 1.5 does not.
            if (tDis >= ZU000000471)
            {
                // When the array is full, the oldest slot is reused, the array is shifted left and
                // the newest sample goes last, so the count stays at the maximum.
                if (ZU000000478)
                {
                    tp = ZU000000469[0];

                    VertTrailSave(ref tp.Pos, ref ZU000000035);
                    VertTrailSave(ref tp.Dir, ref tDir);
                    tp.Dis = tDis;
                    tp.PathPos = ZU000000035;
                    for (int a = 0; a < ZU000000470 - 1; a++) ZU000000469[a] = ZU000000469[a + 1];
                    ZU000000469[ZU000000470 - 1] = tp;
                }
                else
                {
                    // When the array is not full, the next free slot is filled, and the full flag
                    // is raised when the count reaches the array size.
                    tp = ZU000000469[ZU000000477];

                    VertTrailSave(ref tp.Pos, ref ZU000000035);
                    VertTrailSave(ref tp.Dir, ref tDir);
                    tp.Dis = tDis;
                    tp.PathPos = ZU000000035;
                    ZU000000477 += 1;
                    if (ZU000000477 >= ZU000000470) ZU000000478 = true;
                }
                // The reference point moves only when a sample is stored, so small steps add up
                // until they reach the segment length.
                VertTrailSave(ref ZU000000479, ref ZU000000035);
            }
            else
            {
                // For short moves with at least two samples, the newest sample is dragged to the
                // current position so the trail end follows the entity between samples; its Dir
                // and Dis keep their stored values.
                if (ZU000000477 > 1 && IsGrowToLength)
                {
                    tp = ZU000000478 ? ZU000000469[ZU000000470 - 1] : ZU000000469[ZU000000477 - 1];
                    VertTrailSave(ref tp.Pos, ref ZU000000035);
                    tp.PathPos = ZU000000035;
                }
            }
            ZU000000316 = ti;
        }

        /// <summary>
        /// Vertex data is rebuilt only for a non-group trail that is visible and has samples; a
        /// hidden or empty trail keeps its last vertex data.
        /// </summary>
        internal void UpdateFrame(float pElapseTimeMs)
        {
            // While the 3D manager is paused, neither vertices nor UV animation advance.
            if (ZGLOBAL._GameDevice._3DMngr._isPaused) return;

            if (!ZU000000482)
            {
                if (visible && ZU000000477 > 0)
                {
                    // The counters are reset before every rebuild, so BuildGroupVertices refills
                    // the buffers from the start instead of appending.
                    ZU000000481.ZU000000465 = 0;
                    ZU000000481.ZU000000466 = -1;
                    ZU000000481.ZU000000467 = 0;
                    ZU000000481.ZU000000468 = -1;
                    TrailMngr.BuildGroupVertices(this, ZU000000481, ref _vertsPos);
                }
            }

            if (!ZU000000482)
            {
                // The UV update can end in this entity being destroyed, so the method returns
                // right away instead of touching the body animation.
                if (ZU000000483 != null && ZU000000483._isAnimated)
                {
                    if (ZU000000484.ZU000000242)
                    {
                        ZGLOBAL._D3DManager.UpdateUVMappingFrame(this, ZU000000484);
                        if (ZU000000106) return;
                    }
                }
                if (ZU000000485 != null && ZU000000485._isAnimated)
                {
                    if (ZU000000486.ZU000000242)
                    {
                        ZGLOBAL._D3DManager.UpdateUVMappingFrame(this, ZU000000486);
                        if (ZU000000106) return;
                    }
                }
            }
        }
        #endregion | Methods |

        /// <summary>
        /// Copies the components into the existing target vector through the reference instead of
        /// assigning a new value.
        /// </summary>
        private static void VertTrailSave(ref Vector3 pVertTarget, ref Vector3 pVertSource)
        {
            pVertTarget.X = pVertSource.X;
            pVertTarget.Y = pVertSource.Y;
            pVertTarget.Z = pVertSource.Z;
        }
    }
}
