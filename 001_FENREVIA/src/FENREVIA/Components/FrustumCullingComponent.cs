/*
 * Keeps the entity's visibility flag ZU000000019 current from its bounds and the global camera.
 * Registration through the manager sets _hEntity and calls _Initialize, which builds the bounds
 * from local min/max. From then on, OnUpdate recomputes world-space bounds through the ZU000000012
 * matrix whenever the entity's ZU000000022 flag is set. OnPreRender, when the camera matrices
 * changed or that flag is set, runs IsVisible. IsVisible tests the box or sphere against the six
 * frustum planes, or for the Position type projects the entity's ZU000000035 to the screen. With
 * debug draw on, the box edges or sphere axes are pushed to the global line renderer ZU000000021
 * after each bounds update.
 */
using System;
using Microsoft.Xna.Framework;
using FENREVIA.Components.Core;
using FENREVIA.D3D.Camera;
using FENREVIA.D3D.Entity;
using FENREVIA.D3D.Line;
using FENREVIA.D3D.Core;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.Helper;
namespace FENREVIA.Components
{
    /// <summary>
    /// Frustum culling component manages its entity's visibility. An entity that does not have a frustum culling component is visible.
    /// </summary>
    ///
    public class FrustumCullingComponent : Component
    {
        /// <summary>
        /// Eight world-space box corners. Corners 0 to 3 lie at min Z and 4 to 7 at max Z, each
        /// group ordered (maxX,minY), (maxX,maxY), (minX,maxY), (minX,minY).
        /// </summary>
        internal Vector3[]                  _bboxCorners;
        /// <summary>
        /// Six points at plus and minus half the local extent along X, Y and Z from the local
        /// centre, then transformed. Only allocated for the sphere culling type.
        /// </summary>
        internal Vector3[]                  _sphereAxisPoints;
        /// <summary>
        /// Hold the local bounds given to _Initialize, then, after each UpdateBounds, the
        /// world-space values derived from the transformed corners.
        /// </summary>
        internal Vector3                    _min;
        internal Vector3                    _max;
        internal BoundingBox                _bbox;
        /// <summary>
        /// Sphere used for plane tests when the culling type is AxisAlignedBoundingSphere;
        /// UpdateBounds replaces its centre and radius.
        /// </summary>
        internal BoundingSphere             _bsphere;
        internal Base3DEntity               _hEntity        = null;
        internal FrustumCullingType         _cullingType    = FrustumCullingType.AxisAlignedBoundingBox;
        private SLinesVpcList               _bboxLines        = null;
        private SLinesVpcList               _sphereLines        = null;
        internal Color                      _color        = Color.Green;
        internal uint                       _lineUID        = 0;
        internal bool                       _debugDraw   = false;
        /// <summary>
        /// Results of the plane tests. IsVisible stops at the first plane that culls, so the later
        /// fields can still hold values from an earlier call.
        /// </summary>
        private PlaneIntersectionType       _farResult = PlaneIntersectionType.Back;
        private PlaneIntersectionType       _nearResult = PlaneIntersectionType.Back;
        private PlaneIntersectionType       _topResult = PlaneIntersectionType.Back;
        private PlaneIntersectionType       _bottomResult = PlaneIntersectionType.Back;
        private PlaneIntersectionType       _leftResult = PlaneIntersectionType.Back;
        private PlaneIntersectionType       _rightResult = PlaneIntersectionType.Back;
        /// <summary>
        /// Scratch values reused by ProjectToScreen and the on-screen checks on every call.
        /// </summary>
        private Vector4                     _projected        = new Vector4();
        private SFPoint                     _screenPoint        = new SFPoint();
        /// <summary>
        /// The culling type is fixed at construction; no setter exists for it.
        /// </summary>
        public FrustumCullingComponent(FrustumCullingType cullingType)
        {
            _cullingType = cullingType;
        }
        /// <summary>
        /// Must run after _hEntity is set, because the final UpdateBounds reads the entity's
        /// ZU000000012 matrix.
        /// </summary>
        internal void _Initialize(Vector3 pMin, Vector3 pMax)
        {
            _min = pMin;
            _max = pMax;
            _bboxCorners = new Vector3[8];
            for (int i = 0; i < 8; i++)
                _bboxCorners[i] = Vector3.Zero;
            // The corners are zero-filled and seeded from min/max here; UpdateBounds at the end
            // overwrites them in world space.
            BBoxCorners.UpdateCornersFromMinMax(_bboxCorners, ref _min, ref _max);
            _bbox = new BoundingBox(_min, _max);
            if (_cullingType == FrustumCullingType.AxisAlignedBoundingSphere)
            {
                _sphereAxisPoints = new Vector3[6];
                for (int i = 0; i < 6; i++)
                    _sphereAxisPoints[i] = Vector3.Zero;
                // The first radius is the full diagonal length. For min (0,0,0) and max (2,2,2)
                // the centre is (1,1,1) and the radius is about 3.46. UpdateBounds below replaces
                // it with half a diagonal.
                _bsphere = new BoundingSphere(Vector3.Lerp(_min, _max, 0.5f), Vector3.Distance(_min, _max));
            }
            UpdateBounds(ref _hEntity.ZU000000012, ref _min, ref _max);
        }
        internal override void OnDestroy()
        {
            // Turning debug draw off first removes this component's lines from the renderer while
            // the line lists still exist. Setting false is allowed even though Destroy has already
            // reset the UID.
            if (enabledDebugDraw == true)
                enabledDebugDraw = false;
            if (_bboxLines != null)
            {
                _bboxLines.lines = null;
                _bboxLines = null;
            }
            if (_sphereLines != null)
            {
                _sphereLines.lines = null;
                _sphereLines = null;
            }
            _bboxCorners = null;
            _sphereAxisPoints      = null;
            _hEntity        = null;
        }
        public BoundingBox BBox
        {
            get { return _bbox; }
        }
        public Microsoft.Xna.Framework.Color color
        {
            get { return _color; }
            // A colour change rebuilds the lines at once when debug drawing, so the renderer shows
            // the new colour without waiting for a bounds update.
            set {
                _color = value;
                if (_debugDraw == true)
                    UpdateDebugLines();
            }
        }
        public bool IsInsideViewFrustum
        {
            // Reads the flag that OnPreRender writes; it reflects the last test, not the current
            // frame, until PreRender has run.
            get { return _hEntity.ZU000000019; }
        }
        public bool enabledDebugDraw
        {
            get { return _debugDraw; }
            set
            {
                // Debug draw can only be turned on while registered, since drawing needs _hEntity
                // and the bounds arrays that registration sets up.
                if(this._registeredUID == 0 && value == true)
                    throw new Exception("Enabling debug draw while not registered");
                if (_debugDraw == true)
                {
                    // Setting the value the flag already has does nothing.
                    if (value == true)
                        return;
                    if (_bboxLines != null)
                    {
                        // Lines are removed from the renderer by the UID it returned, and the
                        // lists are dropped, so a later enable builds and adds new ones.
                        ZGLOBAL._D3DManager.ZU000000021.RemoveLines(_bboxLines._UID);
                        if (_bboxLines.lines != null)
                            _bboxLines.lines = null;
                    }
                    _bboxLines = null;
                    if (_sphereLines != null)
                    {
                        ZGLOBAL._D3DManager.ZU000000021.RemoveLines(_sphereLines._UID);
                        if (_sphereLines.lines != null)
                            _sphereLines.lines = null;
                    }
                    _sphereLines = null;
                    _debugDraw = false;
                }
                else
                {
                    if (value == false)
                        return;
                    _debugDraw = true;
                    // UpdateDebugLines may return without drawing when there is no renderer or
                    // debug lines are off in device settings. The flag stays true, so a later
                    // bounds update adds the lines once drawing is possible.
                    UpdateDebugLines();
                }
            }
        }
        public FrustumCullingType CullingType
        {
            get
            {
                return _cullingType;
            }
        }
        internal override void OnUpdate(float elapseMs, object objTag)
        {
            // World bounds are recomputed only when the entity's ZU000000022 flag is set, using
            // its ZU000000012 matrix and its ZU000000023/ZU000000024 local min and max.
            if (_hEntity.ZU000000022)
            {
                UpdateBounds(ref _hEntity.ZU000000012, ref _hEntity.ZU000000023, ref _hEntity.ZU000000024);
            }
        }
        internal override void OnPreRender(float elapseMs, object objTag)
        {
            // Visibility is retested only when the camera matrices changed or the entity's
            // ZU000000022 flag is set; otherwise ZU000000019 keeps its last value.
            if (ZGLOBAL._Camera.matricesUpdated || _hEntity.ZU000000022)
            {
                _hEntity.ZU000000019 = IsVisible();
            }
        }
        private bool IsVisible()
        {
            // The Position type skips the plane tests and checks whether the entity's projected
            // ZU000000035 point lands inside the back buffer.
            if (_cullingType == FrustumCullingType.Position)
            {
                if (IsAnyPointOnScreen() == true)
                        return true;
                    else
                        return false;
            }
            else
            {
                // The planes are tested in the order Far, Near, Top, Bottom, Left, Right. A Front
                // result on any of them ends the test as not visible. Intersecting or Back moves
                // on, so a volume crossing a plane counts as visible.
                CameraFrustum frustum = ZGLOBAL._Camera.frustum;
                if (_cullingType == FrustumCullingType.AxisAlignedBoundingSphere)
                    frustum.Far.Intersects(ref _bsphere, out _farResult);
                else
                    frustum.Far.Intersects(ref _bbox, out _farResult);
                if (_farResult == PlaneIntersectionType.Front)
                {
                    return false;
                }
                if (_cullingType == FrustumCullingType.AxisAlignedBoundingSphere)
                    frustum.Near.Intersects(ref _bsphere, out _nearResult);
                else
                    frustum.Near.Intersects(ref _bbox, out _nearResult);
                if (_nearResult == PlaneIntersectionType.Front)
                {
                    return false; // fully outside this plane
                }
                if (_cullingType == FrustumCullingType.AxisAlignedBoundingSphere)
                    frustum.Top.Intersects(ref _bsphere, out _topResult);
                else
                    frustum.Top.Intersects(ref _bbox, out _topResult);
                if (_topResult == PlaneIntersectionType.Front)
                {
                    return false; // fully outside this plane
                }
                if (_cullingType == FrustumCullingType.AxisAlignedBoundingSphere)
                    frustum.Bottom.Intersects(ref _bsphere, out _bottomResult);
                else
                    frustum.Bottom.Intersects(ref _bbox, out _bottomResult);
                if (_bottomResult == PlaneIntersectionType.Front)
                {
                    return false; // fully outside this plane
                }
                if (_cullingType == FrustumCullingType.AxisAlignedBoundingSphere)
                    frustum.Left.Intersects(ref _bsphere, out _leftResult);
                else
                    frustum.Left.Intersects(ref _bbox, out _leftResult);
                if (_leftResult == PlaneIntersectionType.Front)
                {
                    return false; // fully outside this plane
                }
                if (_cullingType == FrustumCullingType.AxisAlignedBoundingSphere)
                    frustum.Right.Intersects(ref _bsphere, out _rightResult);
                else
                    frustum.Right.Intersects(ref _bbox, out _rightResult);
                if (_rightResult == PlaneIntersectionType.Front)
                {
                    return false; // fully outside this plane
                }
            }
            // Reached only when no plane returned Front, or after the Position branch.
            return true; // inside the frustum
        }
        private bool IsAnyPointOnScreen()
        {
            if (_cullingType == FrustumCullingType.AxisAlignedBoundingBox)
            {
                for(int i= 0; i < _bboxCorners.Length; i++)
                {
                    ProjectToScreen(ref _bboxCorners[i], ref _screenPoint);
                    if (IsOnScreen(ref _screenPoint) == true)
                            return true; // inside the frustum
                }
                return false;
            }
            else if (_cullingType == FrustumCullingType.AxisAlignedBoundingSphere)
            {
                for (int i = 0; i < _sphereAxisPoints.Length; i++)
                {
                    ProjectToScreen(ref _sphereAxisPoints[i], ref _screenPoint);
                    if (IsOnScreen(ref _screenPoint) == true)
                        return true; // inside the frustum
                }
                return false;
            }
            else if (_cullingType == FrustumCullingType.Position)
            {
                ProjectToScreen(ref _hEntity.ZU000000035, ref _screenPoint);
                if (IsOnScreen(ref _screenPoint) == true)
                    return true; // inside the frustum
                else
                    return false;
            }
            return false;
        }
        /// <summary>
        /// Multiplies the point as a row vector by the camera's viewProjection, computing only X, Y
        /// and W. Dividing by W gives normalized coordinates in -1..1, which are mapped to
        /// back-buffer pixels with Y flipped. On an 800x600 buffer, normalized (0,0) becomes
        /// (400,300) and (1,1) becomes (800,0).
        /// </summary>
        private void ProjectToScreen(ref Vector3 p3DPoint, ref SFPoint pRPoint)
        {
            CameraBase cam = ZGLOBAL._Camera;
            _projected.X = p3DPoint.X * cam.matrices.viewProjection.M11 + p3DPoint.Y * cam.matrices.viewProjection.M21 + p3DPoint.Z * cam.matrices.viewProjection.M31 + cam.matrices.viewProjection.M41;
            _projected.Y = p3DPoint.X * cam.matrices.viewProjection.M12 + p3DPoint.Y * cam.matrices.viewProjection.M22 + p3DPoint.Z * cam.matrices.viewProjection.M32 + cam.matrices.viewProjection.M42;
            _projected.W = p3DPoint.X * cam.matrices.viewProjection.M14 + p3DPoint.Y * cam.matrices.viewProjection.M24 + p3DPoint.Z * cam.matrices.viewProjection.M34 + cam.matrices.viewProjection.M44;

            _projected.X = _projected.X / _projected.W;
            _projected.Y = _projected.Y / _projected.W;

            _projected.X = (float)((_projected.X + 1d) * 0.5 * ZGLOBAL._GDM.PreferredBackBufferWidth);
            _projected.Y = (float)((1d - _projected.Y) * 0.5 * ZGLOBAL._GDM.PreferredBackBufferHeight);
            pRPoint.X = _projected.X;
            pRPoint.Y = _projected.Y;
        }
        private bool IsOnScreen(ref SFPoint p2DPos)
        {
            // Uses strict inequalities, so a point exactly on an edge, for example x = 0 or x =
            // width, counts as off-screen.
            if (p2DPos.X > 0 && p2DPos.X < ZGLOBAL._GDM.PreferredBackBufferWidth && p2DPos.Y > 0 && p2DPos.Y < ZGLOBAL._GDM.PreferredBackBufferHeight)
                    return true;
            return false;
        }
        /// <summary>
        /// Rebuilds the eight corners from the local min and max, transforms each by the world
        /// matrix, then derives _min and _max from the transformed corners. For example, a unit
        /// cube rotated 45 degrees about Y goes from a half-width of 0.5 to about 0.707 in X and Z.
        /// </summary>
        internal void UpdateBounds(ref Microsoft.Xna.Framework.Matrix world, ref Microsoft.Xna.Framework.Vector3 min, ref Microsoft.Xna.Framework.Vector3 max){
            _bboxCorners[0].X = max.X;
            _bboxCorners[0].Y = min.Y;
            _bboxCorners[0].Z = min.Z;

            _bboxCorners[1].X = max.X;
            _bboxCorners[1].Y = max.Y;
            _bboxCorners[1].Z = min.Z;

            _bboxCorners[2].X = min.X;
            _bboxCorners[2].Y = max.Y;
            _bboxCorners[2].Z = min.Z;

            _bboxCorners[3].X = min.X;
            _bboxCorners[3].Y = min.Y;
            _bboxCorners[3].Z = min.Z;

            _bboxCorners[4].X = max.X;
            _bboxCorners[4].Y = min.Y;
            _bboxCorners[4].Z = max.Z;

            _bboxCorners[5].X = max.X;
            _bboxCorners[5].Y = max.Y;
            _bboxCorners[5].Z = max.Z;

            _bboxCorners[6].X = min.X;
            _bboxCorners[6].Y = max.Y;
            _bboxCorners[6].Z = max.Z;

            _bboxCorners[7].X = min.X;
            _bboxCorners[7].Y = min.Y;
            _bboxCorners[7].Z = max.Z;
            for (int i = 0; i < 8; i++)
                Vector3.Transform(ref _bboxCorners[i], ref world, out _bboxCorners[i]);
            // _min and _max are seeded from a real corner rather than zero, so an all-positive or
            // all-negative box is not stretched to the origin.
            _min = _bboxCorners[0];
            _max = _bboxCorners[0];
            for (int i = 0; i < 8; i++)
                Helper.MinMax.GetMinMaxFromVec(_bboxCorners[i], _min, _max, out _min, out _max);
            _bbox.Min = _min;
            _bbox.Max = _max;
            // The axis points come from the local min/max parameters, not from the world-space
            // fields, and are then transformed. The radius below uses the world-space _min/_max.
            if (_cullingType == FrustumCullingType.AxisAlignedBoundingSphere)
            {
                float halfLength = 0;
                float halfDim = 0;
                Vector3 centerBnd;
                Vector3.Lerp(ref min, ref max, 0.5f, out centerBnd);
                halfDim = (max.X - min.X) / 2f;
                _sphereAxisPoints[0].X = centerBnd.X + halfDim;
                _sphereAxisPoints[0].Y = centerBnd.Y;
                _sphereAxisPoints[0].Z = centerBnd.Z;
                _sphereAxisPoints[1].X = centerBnd.X - halfDim;
                _sphereAxisPoints[1].Y = centerBnd.Y;
                _sphereAxisPoints[1].Z = centerBnd.Z;

                halfDim = (max.Y - min.Y) / 2f;
                _sphereAxisPoints[2].X = centerBnd.X;
                _sphereAxisPoints[2].Y = centerBnd.Y + halfDim;
                _sphereAxisPoints[2].Z = centerBnd.Z;
                _sphereAxisPoints[3].X = centerBnd.X;
                _sphereAxisPoints[3].Y = centerBnd.Y - halfDim;
                _sphereAxisPoints[3].Z = centerBnd.Z;

                halfDim = (max.Z - min.Z) / 2f;
                _sphereAxisPoints[4].X = centerBnd.X;
                _sphereAxisPoints[4].Y = centerBnd.Y;
                _sphereAxisPoints[4].Z = centerBnd.Z + halfDim;
                _sphereAxisPoints[5].X = centerBnd.X;
                _sphereAxisPoints[5].Y = centerBnd.Y;
                _sphereAxisPoints[5].Z = centerBnd.Z - halfDim;
                for (int i = 0; i < 6; i++)
                    Vector3.Transform(ref _sphereAxisPoints[i], ref world, out _sphereAxisPoints[i]);
                // radius          
                Vector3.Lerp(ref _min, ref _max, 0.5f, out centerBnd);
                // The radius is half the world box diagonal. For world bounds (0,0,0)-(2,2,2) the
                // centre is (1,1,1), the diagonal is about 3.464 and the radius about 1.732.
                Vector3.Distance(ref _min, ref _max, out halfLength);
                _bsphere.Center = centerBnd;
                _bsphere.Radius = halfLength * 0.5f;
            }
            // Runs after every bounds recompute; it returns at once unless debug draw is enabled.
            UpdateDebugLines();
        }
        internal void UpdateDebugLines()
        {
            Line3DRenderer line = ZGLOBAL._D3DManager.ZU000000021;
            // Nothing is drawn without a renderer, with debug lines off in device settings, or
            // with debug draw off on this component. The Position type has no shape to draw.
            if (line == null || ZGLOBAL._DeviceSetting.enableDebugLines == false || _debugDraw == false)
                return;
            if (_cullingType == FrustumCullingType.Position)
            {
                return;
            }
            if(_cullingType == FrustumCullingType.AxisAlignedBoundingBox)
            {
                BuildBBoxLines();
                // A _UID of 0 means the list has not been handed to the renderer yet. The first
                // call adds it and stores the returned UID; later calls only ask the renderer to
                // refresh it.
                if (_bboxLines._UID == 0)
                    _bboxLines._UID = line.AddLines(_bboxLines);
                else
                    line.Update(_bboxLines._UID);
            }
            if(_cullingType == FrustumCullingType.AxisAlignedBoundingSphere)
            {
                BuildSphereLines();
                if (_sphereLines._UID == 0)
                    _sphereLines._UID = line.AddLines(_sphereLines);
                else
                    line.Update(_sphereLines._UID);
            }
        }
        internal void BuildBBoxLines() //AxisAlignedBoundingBox
        {
            if (_bboxLines == null)
            {
                _bboxLines = new SLinesVpcList();
                _bboxLines.lines = new SLineVPC[12];
            }
            _bboxLines.lines[0].Start.Position = _bboxCorners[7];
            _bboxLines.lines[0].End.Position = _bboxCorners[4];
            _bboxLines.lines[1].Start.Position = _bboxCorners[6];
            _bboxLines.lines[1].End.Position = _bboxCorners[5];
            _bboxLines.lines[2].Start.Position = _bboxCorners[6];
            _bboxLines.lines[2].End.Position = _bboxCorners[7];
            _bboxLines.lines[3].Start.Position = _bboxCorners[5];
            _bboxLines.lines[3].End.Position = _bboxCorners[4];
            _bboxLines.lines[4].Start.Position = _bboxCorners[7];
            _bboxLines.lines[4].End.Position = _bboxCorners[3];
            _bboxLines.lines[5].Start.Position = _bboxCorners[4];
            _bboxLines.lines[5].End.Position = _bboxCorners[0];
            _bboxLines.lines[6].Start.Position = _bboxCorners[6];
            _bboxLines.lines[6].End.Position = _bboxCorners[2];
            _bboxLines.lines[7].Start.Position = _bboxCorners[5];
            _bboxLines.lines[7].End.Position = _bboxCorners[1];
            _bboxLines.lines[8].Start.Position = _bboxCorners[2];
            _bboxLines.lines[8].End.Position = _bboxCorners[3];
            _bboxLines.lines[9].Start.Position = _bboxCorners[1];
            _bboxLines.lines[9].End.Position = _bboxCorners[0];
            _bboxLines.lines[10].Start.Position = _bboxCorners[2];
            _bboxLines.lines[10].End.Position = _bboxCorners[1];
            _bboxLines.lines[11].Start.Position = _bboxCorners[3];
            _bboxLines.lines[11].End.Position = _bboxCorners[0];
            if (_bboxLines.lines[0].Start.Color != _color)
            {
                for (int i = 0; i < 12; i++)
                {
                    _bboxLines.lines[i].Start.Color = _color;
                    _bboxLines.lines[i].End.Color = _color;
                }
            }
        }
        /// <summary>
        /// Three lines, one per local axis, between opposite transformed axis points. Their colours
        /// (X blue, Y yellow, Z red) are set once when the list is created, and only positions
        /// change afterwards.
        /// </summary>
        internal void BuildSphereLines() //AxisAlignedBoundingSphere
        {            
            if (_sphereLines == null)
            {
                _sphereLines = new SLinesVpcList();
                _sphereLines.lines = new SLineVPC[3];
                // x
                _sphereLines.lines[0].Start.Color = Color.Blue;
                _sphereLines.lines[0].End.Color = Color.Blue;
                // y
                _sphereLines.lines[1].Start.Color = Color.Yellow;
                _sphereLines.lines[1].End.Color = Color.Yellow;
                // z
                _sphereLines.lines[2].Start.Color = Color.Red;
                _sphereLines.lines[2].End.Color = Color.Red;
            }
            _sphereLines.lines[0].Start.Position.X = _sphereAxisPoints[0].X;
            _sphereLines.lines[0].Start.Position.Y = _sphereAxisPoints[0].Y;
            _sphereLines.lines[0].Start.Position.Z = _sphereAxisPoints[0].Z;
            _sphereLines.lines[0].End.Position.X   = _sphereAxisPoints[1].X;
            _sphereLines.lines[0].End.Position.Y   = _sphereAxisPoints[1].Y;
            _sphereLines.lines[0].End.Position.Z   = _sphereAxisPoints[1].Z;

            _sphereLines.lines[1].Start.Position.X = _sphereAxisPoints[2].X;
            _sphereLines.lines[1].Start.Position.Y = _sphereAxisPoints[2].Y;
            _sphereLines.lines[1].Start.Position.Z = _sphereAxisPoints[2].Z;
            _sphereLines.lines[1].End.Position.X   = _sphereAxisPoints[3].X;
            _sphereLines.lines[1].End.Position.Y   = _sphereAxisPoints[3].Y;
            _sphereLines.lines[1].End.Position.Z   = _sphereAxisPoints[3].Z;

            _sphereLines.lines[2].Start.Position.X = _sphereAxisPoints[4].X;
            _sphereLines.lines[2].Start.Position.Y = _sphereAxisPoints[4].Y;
            _sphereLines.lines[2].Start.Position.Z = _sphereAxisPoints[4].Z;
            _sphereLines.lines[2].End.Position.X   = _sphereAxisPoints[5].X;
            _sphereLines.lines[2].End.Position.Y   = _sphereAxisPoints[5].Y;
            _sphereLines.lines[2].End.Position.Z   = _sphereAxisPoints[5].Z;
        }
    }
}
