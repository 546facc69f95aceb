/*
 * Builds a textured sphere from built-in OBJ text and draws it centered on the camera with a
 * BasicEffect of its own. The constructor parses the mesh lines, copies the vertices into a GPU
 * vertex buffer, picks a texture, scales the mesh so its radius is half the camera's far plane and
 * places it at the camera. Each DrawSkySphere call re-centers the sphere on the camera position
 * plus _cameraOffset, then draws it. UpdateWorldMatrix keeps separate translation, scale and
 * rotation matrices behind three dirty flags and rebuilds only the marked ones before multiplying
 * them. Destroy and ReleaseResources drop the mesh, buffer and texture references, so drawing must
 * stop once they have run.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using FENREVIA;
using FENREVIA.D3D;
using FENREVIA.IO;
using FENREVIA.Content;
using FENREVIA.D3D.Camera;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Entity;
using FENREVIA.Content.Mesh;
using FENREVIA.Content.Texture;


namespace FENREVIA.SkyBox
{
    /// <summary>
    /// The sky sphere is a D3D-based BasicEntity that wraps around your camera in all directions.
    /// This object will only draw at an infintite minimum and maximium distance from the camera's
    ///  position, in order for the sphere to properly envelope your viewpoint and appear to extend to
    ///  the distance of your draw distance, without actually being within the draw distance of your 3D
    ///  world.
    /// You can create a SkySphereEntity using the Sphere mesh model included with the original ZEngine 3,
    ///  or you can use your own modelled sky sphere. If you wish to use your own sky sphere mesh, please be sure
    ///  your mesh is large enough to extend past your draw distance, and that it is in wireframe or otherwise
    ///  null of any objects.
    /// You should not emply SceneGraph operations or any other D3D state managment on the sky sphere.
    /// The sky sphere is drawn using basic monogame effects, and not the ZEngine state managment.
    /// </summary>
	public class SkySphereEntity : Base3DEntity
    {
        #region Variables

        /// <summary>
        /// Stored and returned only by the UID property; nothing in this class reads it.
        /// </summary>
        internal int _uid = 0;
        internal bool _isDestroyed = false;
        /// <summary>
        /// Flat array of loaded vertices, three per triangle; its length, not _vertexCount, sets
        /// the primitive count in DrawSkySphere.
        /// </summary>
        internal VertexPNTTB[] _vertices = null;
        /// <summary>
        /// Filled by the loader's out parameter in the constructor and used to derive _vertexCount.
        /// </summary>
        internal int _faceCount = 0;
        /// <summary>
        /// Set in the constructor from _faceCount; nothing else in this class reads it.
        /// </summary>
        internal int _vertexCount = 0;
        internal VertexBuffer _vertexBuffer = null;
        
        /// <summary>
        /// Added to the camera position each time the sphere is re-centered, so a value of (2,0,0)
        /// keeps the sphere two units along X from the camera.
        /// </summary>
        private Vector3 _cameraOffset = Vector3.Zero;
        internal Texture2D _texture = null;
        internal BasicEffect _basicEffect = null;

        /// <summary>
        /// All three flags start true, so the first UpdateWorldMatrix call builds every component
        /// matrix instead of multiplying unset ones.
        /// </summary>
        internal bool _positionChanged = true;
        internal bool _scaleChanged = true;
        internal bool _rotationChanged = true;

        #endregion

        #region Constructor

        /// <summary>
        /// Needs ZGLOBAL._3GD and ZGLOBAL._Camera to be set before it runs, because it creates GPU
        /// objects on that device and reads the camera's far plane and position. The texture check
        /// relies on short-circuit order: a null content object is tested before its textureTypeCon
        /// is read, and the length is tested before element zero is indexed, so any of the three
        /// missing cases falls back to the gray default.
        /// </summary>
        public SkySphereEntity(TextureContent pSkySphereTextureContent)
        {

            //Basic D3DEntity Setup//

            ZU000000222 = EntityType.SkySphere;

            // The mesh comes from the built-in OBJ lines; the loader returns the expanded vertex
            // array and reports the number of faces through the out parameter.
            String[] ma = GetSphereMeshLines();
            _vertices = ObjMeshLoader.LoadStaticObj(ma, false, false, false, out _faceCount);

            //copy mesh parts into Graphics Buffers
            _vertexBuffer = new VertexBuffer(ZGLOBAL._3GD, VertexPNTTB.VertexDeclaration, _vertices.Length, BufferUsage.WriteOnly);
            // Copies every loaded vertex into the buffer once; WriteOnly tells the device the CPU
            // will not read it back.
            _vertexBuffer.SetData<VertexPNTTB>(0, _vertices, 0, _vertices.Length, 0);

            //Texture Setup
            if ((pSkySphereTextureContent == null) || (pSkySphereTextureContent.textureTypeCon.Length < 1) || (pSkySphereTextureContent.textureTypeCon[0] == null))
                _texture = ZGLOBAL._DefaultTextureGray;
            else
                _texture = (Texture2D)pSkySphereTextureContent.textureTypeCon[0];

            // Three vertices per triangle, so for example 128 faces give 384 vertices.
            _vertexCount = _faceCount * 3;

            // Drops the reference to the text lines; GetSphereMeshLines builds a fresh array on
            // each call, so nothing else holds it.
            ma = null;


            //Programmatic Positioning
            _cameraOffset = Vector3.Zero;

            // Worked example: a far plane of 1000 gives 1000 / 2 / 5 = 100, so a vertex at
            // distance 5 ends up 500 units from the sphere's center.
            float ms = ZGLOBAL._Camera.farPlane / 2.0f / _vertices[0].Position.Length(); // over the mesh's own radius (about 5): the radius is half the far plane, as the sky box's half size
            // Uniform factor on all three axes keeps the mesh spherical.
            Scale(ms, ms, ms);
            // Starts the sphere at the camera's current value; DrawSkySphere keeps it there
            // afterwards.
            Position(ZGLOBAL._Camera.ZU000000035);

            // Created last and disposed in ReleaseResources; DrawSkySphere sets all of its state
            // on every call.
            _basicEffect = new BasicEffect(ZGLOBAL._3GD);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Drops the references to vertices, buffer and texture and disposes the BasicEffect. The
        /// early return makes a second call do nothing, which also keeps Dispose from running on a
        /// null effect.
        /// </summary>
        internal void ReleaseResources()
        {
            if (_isDestroyed == true) return;

            _vertices = null;
            _vertexBuffer = null;
            _texture = null;
            _basicEffect.Dispose();
            _basicEffect = null;

            // Set here as well as in Destroy, so calling ReleaseResources alone also marks the
            // entity as destroyed.
            _isDestroyed = true;
        }

        /// <summary>
        /// Marks only the translation as stale and rebuilds at once, so scale and rotation stay
        /// cached.
        /// </summary>
        internal override void ZU000000181()
        {
            _positionChanged = true;
            UpdateWorldMatrix();
        }

        /// <summary>
        /// Marks only the scale matrix as stale before rebuilding.
        /// </summary>
        internal override void ZU000000182()
        {
            _scaleChanged = true;
            UpdateWorldMatrix();
        }

        /// <summary>
        /// Marks only the rotation matrix as stale before rebuilding.
        /// </summary>
        internal override void ZU000000183()
        {
            _rotationChanged = true;
            UpdateWorldMatrix();
        }

        /// <summary>
        /// Each flagged component is rebuilt into its own cached matrix, and the product in
        /// ZU000000012 is recomputed on every call, so a call with no flag set still refreshes the
        /// combined matrix from the cached parts.
        /// </summary>
        internal void UpdateWorldMatrix()
        {
            if (_positionChanged == true)
            {
                // When the value differs from the camera's, it is snapped to the camera value plus
                // _cameraOffset before the translation is built from it.
                if (ZU000000035 != ZGLOBAL._Camera.ZU000000035)
                    ZU000000035 = ZGLOBAL._Camera.ZU000000035 + _cameraOffset;
                // The ref/out overload writes straight into the cached translation matrix.
                Matrix.CreateTranslation(ref ZU000000035, out ZU000000233);
            }

            if (_scaleChanged == true)
            {
                Matrix.CreateScale(ref ZU000000003, out ZU000000234);
            }

            if (_rotationChanged == true)
            {
                
                // The components are treated as degrees: Y drives yaw, X drives pitch and Z drives
                // roll, so Y = 90 becomes a yaw of π/2 radians.
                Matrix.CreateFromYawPitchRoll(
                    MathHelper.ToRadians(ZU000000176.Y),
                    MathHelper.ToRadians(ZU000000176.X),
                    MathHelper.ToRadians(ZU000000176.Z),
                    out ZU000000235);
            }

            // XNA uses row vectors, so a vertex is scaled first, then rotated, then translated.
            // For example, with scale 100, no rotation and the camera at (10,0,0), the vertex
            // (5,0,0) lands at (510,0,0).
            ZU000000012 = ZU000000234 * ZU000000235 * ZU000000233;
            
            // Clearing the flags means the next call rebuilds only what is marked stale again in
            // the meantime.
            _rotationChanged = _scaleChanged = _positionChanged = false;
        }

        internal void Draw() { DrawSkySphere(); } // D3DManager's name
        internal void DrawSkySphere()
        {
            // When this D3DManager flag is true the sphere is skipped for the frame, before any
            // device state is touched.
            if (ZGLOBAL._D3DManager.ZU000000501 == true) return;

            //Asignments //
            CameraBase rcam = ZGLOBAL._Camera;
            // Local aliases for the shared globals; they refer to the same objects, so the state
            // set through them persists on the device.
            GraphicsDevice rgd = ZGLOBAL._3GD;
            BasicEffect rebe = _basicEffect;
            D3DManager rdm = ZGLOBAL._D3DManager;


            //since the sky sphere wraps around you, we must check the entity position against the camera
            // if the positions do not match we must recompute the World Matrix.

            if(ZU000000035 != rcam.ZU000000035 + _cameraOffset)
            {
                // Only the translation is marked, so the cached scale and rotation matrices are
                // reused. For example, a camera that moves to (10,0,5) with an offset of (2,0,0)
                // moves the sphere to (12,0,5).
                _positionChanged = true;
                // Assigning before UpdateWorldMatrix means the translation is built from the new
                // centered value.
                ZU000000035 = rcam.ZU000000035 + _cameraOffset;
                UpdateWorldMatrix();
            }

            // Device states persist from one draw to the next, so all four are set on every draw;
            // otherwise the sphere would inherit whatever the previous draw left behind.
            rgd.DepthStencilState = rdm.ZU000000384;
            rgd.RasterizerState = rdm.ZU000000385;
            rgd.SamplerStates[0] = rdm.ZU000000386;
            rgd.BlendState = rdm.ZU000000387;

            // With fog and lighting off and vertex color disabled, the sphere's color comes only
            // from the texture, whatever the scene's lights or fog are.
            rebe.FogEnabled = false;
            rebe.LightingEnabled = false;
            rebe.PreferPerPixelLighting = false;
            rebe.TextureEnabled = true;
            rebe.VertexColorEnabled = false;

            // World comes from UpdateWorldMatrix, and view and projection come from the current
            // camera, so the three must be current before Apply.
            rebe.World = ZU000000012;
            rebe.Projection = rcam.matrices.projection;
            rebe.View = rcam.matrices.view;

            rgd.SetVertexBuffer(_vertexBuffer);
            // The same texture is bound to device slot 0 and to the effect; it is read from
            // _texture on each draw, so SetNewTexture takes effect on the next frame.
            rgd.Textures[0] = rebe.Texture = _texture; //just single texture per mesh
            
            // Apply pushes the effect parameters set above to the device, so any parameter changed
            // after this line would not affect this draw.
            rebe.CurrentTechnique.Passes[0].Apply();
            
            // Non-indexed triangle list: the primitive count is the vertex count over three, so
            // 384 vertices draw 128 triangles. This line needs _vertices and _vertexBuffer, which
            // ReleaseResources sets to null, so it must not run after Destroy.
            rgd.DrawPrimitives(PrimitiveType.TriangleList, 0, _vertices.Length / 3);
            
        }

        /// <summary>
        /// Releases the graphics resources held by the sky sphere.
        /// </summary>
        public void Destroy()
        {
            // Returns at once on a repeat call, so resources are released only one time.
            if (_isDestroyed == true) return;

            // ReleaseResources has its own guard and sets _isDestroyed itself, so the following
            // line only repeats that state.
            ReleaseResources();
            _isDestroyed = true;
        }

        /// <summary>
        /// Replaces the texture of the sky sphere. A missing texture falls back to the default gray texture.
        /// </summary>
        public void SetNewTexture(TextureContent pSkySphereTextureContent)
        {
            // Uses the same fallback as the constructor: null content, an empty textureTypeCon or
            // a null first element gives the gray default. Otherwise element zero is cast to
            // Texture2D, and the cast throws InvalidCastException if the element is some other
            // type.
            if ((pSkySphereTextureContent == null) || (pSkySphereTextureContent.textureTypeCon.Length < 1) || (pSkySphereTextureContent.textureTypeCon[0] == null))
                _texture = ZGLOBAL._DefaultTextureGray;
            else
                _texture = (Texture2D)pSkySphereTextureContent.textureTypeCon[0];
        }

        /// <summary>
        /// Returns the sphere mesh as OBJ-format text: "v" lines are positions, "vt" lines texture
        /// coordinates, "vn" lines normals, and each "f" line is one triangle of 1-based
        /// position/texture/normal indices; lines starting with "#" are comments.
        /// </summary>
        internal String[] GetSphereMeshLines()
        {
            // A new array is built on each call, so the constructor can drop its reference after
            // loading.
            return new String[]
            {
                "# 66 vertices",
                "v 1.20922 -4.69846 1.20922",
                "v 2.2726 -3.83022 2.2726",
                "v 3.06186 -2.5 3.06186",
                "v 3.48182 -0.868241 3.48182",
                "v 3.48182 0.868241 3.48182",
                "v 3.06186 2.5 3.06186",
                "v 2.2726 3.83022 2.2726",
                "v 1.20922 4.69846 1.20922",
                "v 0 -4.92495 0",
                "v 0 4.92495 0",
                "v 1.20922 4.69846 -1.20922",
                "v 2.2726 3.83022 -2.2726",
                "v 3.06186 2.5 -3.06186",
                "v 3.48182 0.868241 -3.48182",
                "v 3.48182 -0.868241 -3.48182",
                "v 3.06186 -2.5 -3.06186",
                "v 2.2726 -3.83022 -2.2726",
                "v 1.20922 -4.69846 -1.20922",
                "v 0 4.69846 -1.7101",
                "v 0 3.83022 -3.21394",
                "v 0 2.5 -4.33013",
                "v 0 0.868241 -4.92404",
                "v 0 -0.868241 -4.92404",
                "v 0 -2.5 -4.33013",
                "v 0 -3.83022 -3.21394",
                "v 0 -4.69846 -1.7101",
                "v -1.20922 4.69846 -1.20922",
                "v -2.2726 3.83022 -2.2726",
                "v -3.06186 2.5 -3.06186",
                "v -3.48182 0.868241 -3.48182",
                "v -3.48182 -0.868241 -3.48182",
                "v -3.06186 -2.5 -3.06186",
                "v -2.2726 -3.83022 -2.2726",
                "v -1.20922 -4.69846 -1.20922",
                "v -1.7101 4.69846 0",
                "v -3.21394 3.83022 0",
                "v -4.33013 2.5 0",
                "v -4.92404 0.868241 0",
                "v -4.92404 -0.868241 0",
                "v -4.33013 -2.5 0",
                "v -3.21394 -3.83022 0",
                "v -1.7101 -4.69846 0",
                "v -1.20922 4.69846 1.20922",
                "v -2.2726 3.83022 2.2726",
                "v -3.06186 2.5 3.06186",
                "v -3.48182 0.868241 3.48182",
                "v -3.48182 -0.868241 3.48182",
                "v -3.06186 -2.5 3.06186",
                "v -2.2726 -3.83022 2.2726",
                "v -1.20922 -4.69846 1.20922",
                "v 0 4.69846 1.7101",
                "v 0 3.83022 3.21394",
                "v 0 2.5 4.33013",
                "v 0 0.868241 4.92404",
                "v 0 -0.868241 4.92404",
                "v 0 -2.5 4.33013",
                "v 0 -3.83022 3.21394",
                "v 0 -4.69846 1.7101",
                "v 1.7101 4.69846 0",
                "v 3.21394 3.83022 0",
                "v 4.33013 2.5 0",
                "v 4.92404 0.868241 0",
                "v 4.92404 -0.868241 0",
                "v 4.33013 -2.5 0",
                "v 3.21394 -3.83022 0",
                "v 1.7101 -4.69846 0",
                "# 88 texture vertices",
                "vt 0.7685 -0.8865",
                "vt 0.8965 -0.7735",
                "vt 0.8965 -0.8865",
                "vt 0.7685 -0.7735",
                "vt 0.9995 -0.7735",
                "vt 0.9995 -0.8865",
                "vt 0.9995 -0.6605",
                "vt 0.8965 -0.6605",
                "vt 0.9995 -0.5475",
                "vt 0.8965 -0.5475",
                "vt 0.9995 -0.4345",
                "vt 0.8965 -0.4345",
                "vt 0.9995 -0.3215",
                "vt 0.8965 -0.3215",
                "vt 0.9995 -0.2085",
                "vt 0.8965 -0.2085",
                "vt 0.9995 -0.0955",
                "vt 0.8965 -0.0955",
                "vt 0.6405 -0.2085",
                "vt 0.7685 -0.0955",
                "vt 0.7685 -0.2085",
                "vt 0.6405 -0.0955",
                "vt -0.003 -0.888889",
                "vt 0.1285 -0.7735",
                "vt 0.1285 -0.8865",
                "vt 0.0005 -0.7735",
                "vt 0.1285 -0.6605",
                "vt 0.0005 -0.6605",
                "vt 0.1285 -0.5475",
                "vt 0.0005 -0.5475",
                "vt 0.1285 -0.4345",
                "vt 0.0005 -0.4345",
                "vt 0.1285 -0.3215",
                "vt 0.0005 -0.3215",
                "vt 0.1285 -0.2085",
                "vt 0.0005 -0.2085",
                "vt 0.1285 -0.0955",
                "vt 0.0005 -0.0955",
                "vt 0.6405 -0.3215",
                "vt 0.7685 -0.3215",
                "vt 0.2565 -0.7735",
                "vt 0.2565 -0.8865",
                "vt 0.2565 -0.6605",
                "vt 0.2565 -0.5475",
                "vt 0.2565 -0.4345",
                "vt 0.2565 -0.3215",
                "vt 0.2565 -0.2085",
                "vt 0.2565 -0.0955",
                "vt 0.6405 -0.4345",
                "vt 0.7685 -0.4345",
                "vt 0.3845 -0.7735",
                "vt 0.3845 -0.8865",
                "vt 0.3845 -0.6605",
                "vt 0.3845 -0.5475",
                "vt 0.3845 -0.4345",
                "vt 0.3845 -0.3215",
                "vt 0.3845 -0.2085",
                "vt 0.3845 -0.0955",
                "vt 0.6405 -0.5475",
                "vt 0.7685 -0.5475",
                "vt 0.5125 -0.7735",
                "vt 0.5125 -0.8865",
                "vt 0.5125 -0.6605",
                "vt 0.5125 -0.5475",
                "vt 0.5125 -0.4345",
                "vt 0.5125 -0.3215",
                "vt 0.5125 -0.2085",
                "vt 0.5125 -0.0955",
                "vt 0.6405 -0.6605",
                "vt 0.7685 -0.6605",
                "vt 0.6405 -0.7735",
                "vt 0.6405 -0.8865",
                "vt 0.709961 -0.000977",
                "vt 0.313477 -0.999023",
                "vt 0.194336 -0.000977",
                "vt 0.829102 -0.999023",
                "vt 0.323242 -0.000977",
                "vt 0.581055 -0.000977",
                "vt 0.452148 -0.000977",
                "vt 0.838867 -0.000977",
                "vt 0.06543 -0.000977",
                "vt 0.946289 -0.000977",
                "vt 0.696289 -0.999023",
                "vt 0.563477 -0.999023",
                "vt 0.438477 -0.999023",
                "vt 0.186523 -0.99707",
                "vt 0.049805 -0.999023",
                "vt 0.952148 -0.995117",
                "# 66 normals",
                "vn -0.226254 0.947427 0.226254",
                "vn -0.640965 0.76757 0",
                "vn -0.319972 0.947427 0",
                "vn -0.45323 0.767571 0.45323",
                "vn -0.45323 0.767571 -0.45323",
                "vn -0.226254 0.947427 -0.226254",
                "vn -0.611668 0.501722 -0.611668",
                "vn -0.865029 0.501722 0",
                "vn -0.696271 0.174398 -0.696271",
                "vn -0.984675 0.174398 0",
                "vn -0.696271 -0.174398 -0.696271",
                "vn -0.984675 -0.174398 0",
                "vn -0.611668 -0.501722 -0.611668",
                "vn -0.865029 -0.501722 0",
                "vn -0.453231 -0.76757 -0.453231",
                "vn -0.640965 -0.76757 0",
                "vn -0.226254 -0.947427 -0.226254",
                "vn -0.319972 -0.947427 0",
                "vn 0 -0.76757 0.640965",
                "vn -0.226254 -0.947427 0.226254",
                "vn -0.453231 -0.76757 0.453231",
                "vn 0 -0.947427 0.319972",
                "vn 0 0.76757 -0.640965",
                "vn 0 0.947427 -0.319972",
                "vn 0 0.501722 -0.865029",
                "vn 0 0.174398 -0.984675",
                "vn 0 -0.174398 -0.984675",
                "vn 0 -0.501722 -0.865029",
                "vn 0 -0.76757 -0.640965",
                "vn 0 -0.947427 -0.319972",
                "vn 0 -0.501722 0.865029",
                "vn -0.611668 -0.501722 0.611668",
                "vn 0.45323 0.767571 -0.45323",
                "vn 0.226254 0.947427 -0.226254",
                "vn 0.611668 0.501722 -0.611668",
                "vn 0.696271 0.174398 -0.696271",
                "vn 0.696271 -0.174398 -0.696271",
                "vn 0.611668 -0.501722 -0.611668",
                "vn 0.453231 -0.76757 -0.453231",
                "vn 0.226254 -0.947427 -0.226254",
                "vn 0 -0.174398 0.984675",
                "vn -0.696271 -0.174398 0.696271",
                "vn 0.640965 0.76757 0",
                "vn 0.319972 0.947427 0",
                "vn 0.865029 0.501722 0",
                "vn 0.984675 0.174398 0",
                "vn 0.984675 -0.174398 0",
                "vn 0.865029 -0.501722 0",
                "vn 0.640965 -0.76757 0",
                "vn 0.319972 -0.947427 0",
                "vn 0 0.174398 0.984675",
                "vn -0.696271 0.174398 0.696271",
                "vn 0.45323 0.767571 0.45323",
                "vn 0.226254 0.947427 0.226254",
                "vn 0.611668 0.501722 0.611668",
                "vn 0.696271 0.174398 0.696271",
                "vn 0.696271 -0.174398 0.696271",
                "vn 0.611668 -0.501722 0.611668",
                "vn 0.453231 -0.76757 0.453231",
                "vn 0.226254 -0.947427 0.226254",
                "vn 0 0.501722 0.865029",
                "vn -0.611668 0.501722 0.611668",
                "vn 0 0.76757 0.640965",
                "vn 0 0.947427 0.319972",
                "vn 0 -1 0",
                "vn 0 1 0",
                "usemtl Material",
                "g sphere3",
                "s off",
                "f 18/1/1 66/3/3 65/2/2",
                "f 18/1/1 65/2/2 17/4/4",
                "f 66/3/3 1/6/6 2/5/5",
                "f 66/3/3 2/5/5 65/2/2",
                "f 65/2/2 2/5/5 3/7/7",
                "f 65/2/2 3/7/7 64/8/8",
                "f 64/8/8 3/7/7 4/9/9",
                "f 64/8/8 4/9/9 63/10/10",
                "f 63/10/10 4/9/9 5/11/11",
                "f 63/10/10 5/11/11 62/12/12",
                "f 62/12/12 5/11/11 6/13/13",
                "f 62/12/12 6/13/13 61/14/14",
                "f 61/14/14 6/13/13 7/15/15",
                "f 61/14/14 7/15/15 60/16/16",
                "f 60/16/16 7/15/15 8/17/17",
                "f 60/16/16 8/17/17 59/18/18",
                "f 20/19/19 12/21/21 11/20/20",
                "f 20/19/19 11/20/20 19/22/22",
                "f 12/21/21 60/16/16 59/18/18",
                "f 12/21/21 59/18/18 11/20/20",
                "f 1/23/6 58/25/24 57/24/23",
                "f 1/23/6 57/24/23 2/26/5",
                "f 2/26/5 57/24/23 56/27/25",
                "f 2/26/5 56/27/25 3/28/7",
                "f 3/28/7 56/27/25 55/29/26",
                "f 3/28/7 55/29/26 4/30/9",
                "f 4/30/9 55/29/26 54/31/27",
                "f 4/30/9 54/31/27 5/32/11",
                "f 5/32/11 54/31/27 53/33/28",
                "f 5/32/11 53/33/28 6/34/13",
                "f 6/34/13 53/33/28 52/35/29",
                "f 6/34/13 52/35/29 7/36/15",
                "f 7/36/15 52/35/29 51/37/30",
                "f 7/36/15 51/37/30 8/38/17",
                "f 21/39/31 13/40/32 12/21/21",
                "f 21/39/31 12/21/21 20/19/19",
                "f 13/40/32 61/14/14 60/16/16",
                "f 13/40/32 60/16/16 12/21/21",
                "f 58/25/24 50/42/34 49/41/33",
                "f 58/25/24 49/41/33 57/24/23",
                "f 57/24/23 49/41/33 48/43/35",
                "f 57/24/23 48/43/35 56/27/25",
                "f 56/27/25 48/43/35 47/44/36",
                "f 56/27/25 47/44/36 55/29/26",
                "f 55/29/26 47/44/36 46/45/37",
                "f 55/29/26 46/45/37 54/31/27",
                "f 54/31/27 46/45/37 45/46/38",
                "f 54/31/27 45/46/38 53/33/28",
                "f 53/33/28 45/46/38 44/47/39",
                "f 53/33/28 44/47/39 52/35/29",
                "f 52/35/29 44/47/39 43/48/40",
                "f 52/35/29 43/48/40 51/37/30",
                "f 22/49/41 14/50/42 13/40/32",
                "f 22/49/41 13/40/32 21/39/31",
                "f 14/50/42 62/12/12 61/14/14",
                "f 14/50/42 61/14/14 13/40/32",
                "f 50/42/34 42/52/44 41/51/43",
                "f 50/42/34 41/51/43 49/41/33",
                "f 49/41/33 41/51/43 40/53/45",
                "f 49/41/33 40/53/45 48/43/35",
                "f 48/43/35 40/53/45 39/54/46",
                "f 48/43/35 39/54/46 47/44/36",
                "f 47/44/36 39/54/46 38/55/47",
                "f 47/44/36 38/55/47 46/45/37",
                "f 46/45/37 38/55/47 37/56/48",
                "f 46/45/37 37/56/48 45/46/38",
                "f 45/46/38 37/56/48 36/57/49",
                "f 45/46/38 36/57/49 44/47/39",
                "f 44/47/39 36/57/49 35/58/50",
                "f 44/47/39 35/58/50 43/48/40",
                "f 23/59/51 15/60/52 14/50/42",
                "f 23/59/51 14/50/42 22/49/41",
                "f 15/60/52 63/10/10 62/12/12",
                "f 15/60/52 62/12/12 14/50/42",
                "f 42/52/44 34/62/54 33/61/53",
                "f 42/52/44 33/61/53 41/51/43",
                "f 41/51/43 33/61/53 32/63/55",
                "f 41/51/43 32/63/55 40/53/45",
                "f 40/53/45 32/63/55 31/64/56",
                "f 40/53/45 31/64/56 39/54/46",
                "f 39/54/46 31/64/56 30/65/57",
                "f 39/54/46 30/65/57 38/55/47",
                "f 38/55/47 30/65/57 29/66/58",
                "f 38/55/47 29/66/58 37/56/48",
                "f 37/56/48 29/66/58 28/67/59",
                "f 37/56/48 28/67/59 36/57/49",
                "f 36/57/49 28/67/59 27/68/60",
                "f 36/57/49 27/68/60 35/58/50",
                "f 24/69/61 16/70/62 15/60/52",
                "f 24/69/61 15/60/52 23/59/51",
                "f 16/70/62 64/8/8 63/10/10",
                "f 16/70/62 63/10/10 15/60/52",
                "f 34/62/54 26/72/64 25/71/63",
                "f 34/62/54 25/71/63 33/61/53",
                "f 33/61/53 25/71/63 24/69/61",
                "f 33/61/53 24/69/61 32/63/55",
                "f 32/63/55 24/69/61 23/59/51",
                "f 32/63/55 23/59/51 31/64/56",
                "f 31/64/56 23/59/51 22/49/41",
                "f 31/64/56 22/49/41 30/65/57",
                "f 30/65/57 22/49/41 21/39/31",
                "f 30/65/57 21/39/31 29/66/58",
                "f 29/66/58 21/39/31 20/19/19",
                "f 29/66/58 20/19/19 28/67/59",
                "f 28/67/59 20/19/19 19/22/22",
                "f 28/67/59 19/22/22 27/68/60",
                "f 25/71/63 17/4/4 16/70/62",
                "f 25/71/63 16/70/62 24/69/61",
                "f 17/4/4 65/2/2 64/8/8",
                "f 17/4/4 64/8/8 16/70/62",
                "f 26/72/64 18/1/1 17/4/4",
                "f 26/72/64 17/4/4 25/71/63",
                "f 19/22/22 11/20/20 10/73/65",
                "f 42/52/44 50/42/34 9/74/66",
                "f 51/37/30 43/48/40 10/75/65",
                "f 66/3/3 18/1/1 9/76/66",
                "f 10/77/65 43/48/40 35/58/50",
                "f 27/68/60 19/22/22 10/78/65",
                "f 35/58/50 27/68/60 10/79/65",
                "f 10/80/65 11/20/20 59/18/18",
                "f 8/38/17 51/37/30 10/81/65",
                "f 59/18/18 8/17/17 10/82/65",
                "f 9/83/66 18/1/1 26/72/64",
                "f 9/84/66 26/72/64 34/62/54",
                "f 9/85/66 34/62/54 42/52/44",
                "f 9/86/66 50/42/34 58/25/24",
                "f 9/87/66 58/25/24 1/23/6",
                "f 9/88/66 1/6/6 66/3/3"
            };
        }

        #endregion

        #region Properties

        /// <summary>
        /// The CameraOffSet is an additional position adjustment for the Sky Sphere location.
        /// Use this to create a wind effect by slowly offsetting the skysphere by a few units
        ///  every 12-24 second.
        /// The camera offset is given in absolute world coordinates. Do not animate the Sphere
        ///  directly with position manipulations, since these positions will be replaced with every
        ///  frame update to properly center the sphere.
        /// </summary>
        public Vector3 CameraOffSet
        {
            // Returns the offset as last set; it is applied at the next re-centering, not read
            // back from the current position.
            get { return _cameraOffset; } 
            // UpdateWorldMatrix runs without setting _positionChanged, so it only recombines the
            // cached matrices. The new offset reaches the translation on the next DrawSkySphere,
            // where the comparison with camera position plus offset then fails and the sphere is
            // re-centered.
            set { _cameraOffset = value; UpdateWorldMatrix(); }
        }

        /// <summary>
        /// The Sky Sphere should have a unique Unique Identifier, to be
        /// ready for when the D3D Entity Manager has UID data storage.
        /// </summary>
        public int UID
        {
            // Plain storage; setting it has no other effect in this class.
            get { return _uid; }
            set { _uid = value; }
        }

        /// <summary>
        /// Gets whether the sky sphere has been destroyed.
        /// </summary>
        public bool IsDestroyed
        {
            // Becomes true once Destroy or ReleaseResources has run, after which the sphere must
            // not be drawn.
            get { return _isDestroyed; }
        }

        #endregion

	}

}
