/*
 * Keeps the shared 3D render states, a unit quad and the entity managers, and draws one frame of
 * 3D entities from them. Update advances the managers and re-arms PreDraw. PreDraw then runs their
 * pre-render steps once, pushes changed directional lights into the shared effect and sets up the
 * quad vertex buffer. Draw sorts every visible model, billboard, quad and active particle into
 * solid, wireframe, alpha-blend, sorted-transparent and additive pass lists, draws those lists in
 * that order with the states built in the constructor, and empties them. Flags such as ZU000000536
 * and ZU000000511 carry state between the collecting and drawing steps of one frame.
 */
using System;
using System.Collections.Generic;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Environment;
using FENREVIA.D3D.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.Device;
using FENREVIA.Content.Mesh;
using FENREVIA.D3D.Entity;
using FENREVIA.D3D.Dummy;
using FENREVIA.D3D.Billboard;
using FENREVIA.D3D.Camera;
using FENREVIA.D3D.Quad;
using FENREVIA.D3D.Particles;
using FENREVIA.Content.Texture;
using FENREVIA.D3D.Trail;
using FENREVIA.D3D.Light;
using FENREVIA.D3D.Line;

namespace FENREVIA.D3D
{
	/// <summary>
	/// The constructor is internal and stores the new instance in ZGLOBAL._D3DManager, so the draw
	/// code below reaches this same instance both directly and through that global.
	/// </summary>
	public class D3DManager
	{
		/// <summary>
		/// Rasterizer states built once in the constructor and swapped onto the device per item:
		/// ZU000000520 culls counter-clockwise faces, ZU000000521 culls clockwise faces,
		/// ZU000000385 and ZU000000496 cull nothing, and ZU000000500 culls nothing and draws
		/// wireframe.
		/// </summary>
		internal RasterizerState ZU000000385;
		internal RasterizerState ZU000000520;
		internal RasterizerState ZU000000521;
		internal RasterizerState ZU000000500;
		internal RasterizerState ZU000000496;
		/// <summary>
		/// Blend states: ZU000000387 is opaque and used for solid and wireframe items, ZU000000522
		/// is non-premultiplied alpha blending for transparent items, and ZU000000498 is additive
		/// and used for second texture layers and custom-effect overdraws.
		/// </summary>
		internal BlendState ZU000000387;
		internal BlendState ZU000000522;
		internal BlendState ZU000000498;
		/// <summary>
		/// Sampler states: ZU000000523 is plain linear wrap, ZU000000386 wraps and takes anisotropy
		/// and mip settings from the device settings (used for models), and ZU000000497 mirrors and
		/// takes the same settings (used for billboards, quads, particles and wireframe).
		/// </summary>
		internal SamplerState ZU000000523;
		internal SamplerState ZU000000386;
		internal SamplerState ZU000000497;
		/// <summary>
		/// Depth states: ZU000000384 tests and writes depth for solid items, ZU000000495 tests
		/// without writing for transparent and additive items, ZU000000524 turns on two-sided
		/// stencil without depth writes, and ZU000000525 turns depth testing and writing off.
		/// </summary>
		internal DepthStencilState ZU000000384;
		internal DepthStencilState ZU000000495;
		internal DepthStencilState ZU000000524;
		internal DepthStencilState ZU000000525;
		// the same states under the names Line3DRenderer and TrailMngr use
		internal DepthStencilState _depthStencilState => ZU000000384;
		/// <summary>
		/// These aliases return the same objects as the fields above, so changing a field at run
		/// time also changes what Line3DRenderer and TrailMngr see.
		/// </summary>
		internal RasterizerState _rasterizerState => ZU000000385;
		internal SamplerState _samplerState => ZU000000386;
		internal BlendState _blendState => ZU000000387;
		internal DepthStencilState trailDepthStencilState => ZU000000495;
		internal RasterizerState trailRasterizerState => ZU000000496;
		internal SamplerState trailSamplerState => ZU000000497;
		internal BlendState trailBlendState => ZU000000498;
		internal RasterizerState wireframeRasterizerState => ZU000000500;
		/// <summary>
		/// Reads ZU000000501. DrawEntities reads the same flag once per frame to skip entities
		/// hidden on render targets and to skip debug line rendering.
		/// </summary>
		internal bool isRenderTargetPass => ZU000000501;
		// BillboardEntity's names
		internal D3DEnvironment _TransparentSorter => ZU000000238;
		/// <summary>
		/// Returns a reference, so callers can read or overwrite ZU000000244 in place.
		/// CheckDirLightChanges refreshes that value on each PreDraw with the world point under the
		/// screen centre.
		/// </summary>
		internal ref Vector3 _CameraPosition => ref ZU000000244;

		/// <summary>
		/// ZU000000507 is the device every draw call and state change below goes through, and
		/// ZU000000508 is the BasicEffect whose World, lighting, texture and fog settings the Apply
		/// methods write before each DrawPass.
		/// </summary>
		internal GraphicsDevice ZU000000507 = null;
		internal BasicEffect ZU000000508 = null;
		/// <summary>
		/// Four-vertex quad filled in the constructor. ZU000000510 is built from it lazily in
		/// CheckDirLightChanges because that needs the graphics device.
		/// </summary>
		internal VertexPNTTB[] ZU000000509 = null;
		internal VertexBuffer ZU000000510 = null;
		/// <summary>
		/// True while the quad buffer ZU000000510 is bound, so ApplyPlaneEntity binds it once for a
		/// run of planes. ApplyModelMesh and ResetDrawFlags set it false because a model buffer or
		/// a new frame may have replaced it.
		/// </summary>
		internal bool ZU000000511 = false;
		
		/// <summary>
		/// The environment and per-kind managers are created in the constructor and exposed
		/// read-only by the properties below. ZU000000512 supplies the View, Projection and
		/// position used for drawing and fog distance checks.
		/// </summary>
		internal D3DEnvironment ZU000000238 = null;
		internal CameraBase ZU000000512 = null;
		internal ModelMngr ZU000000513 = null;
		internal DummyMngr ZU000000514 = null;
		internal BillboardMngr ZU000000515 = null;
		internal QuadMngr ZU000000516 = null;
		internal ParticlesMngr ZU000000517 = null;
		internal TrailMngr ZU000000518 = null;
		internal LineMngr ZU000000519 = null;
		
		/// <summary>
		/// Draws debug lines under its own _syncRoot lock before the solid passes, except on
		/// render-target passes.
		/// </summary>
		internal Line3DRenderer ZU000000021 = null;

		/// <summary>
		/// These values are copied into each RasterizerState in the constructor, so changing them
		/// afterwards does not change the states already built.
		/// </summary>
		private bool multiSampleAntiAlias = false;
		private bool scissorTestEnable = false;
		private float depthBias = 0;
		private float slopeScaleDepthBias = 0;
		private bool depthClipEnable = true;

		/// <summary>
		/// Per-frame pass lists filled by DrawEntities and emptied at its end. solidPassLists holds
		/// one inner list per material slot index, so slot 0 of every mesh group draws before slot
		/// 1 of any.
		/// </summary>
		private List<List<MatDrawPass>> solidPassLists = null;
		private List<MatDrawPass> additivePassList = null;
		private List<MatDrawPass> alphaBlendPassList = null;
		private List<MatDrawPass> sortedTransparentPassList = null;
		private List<MatDrawPass> wireframePassList = null;
		/// <summary>
		/// Set when a sortable alpha-blend item (sorting enabled, no transparentNoSort) exists this
		/// frame. Additive items check it to decide whether they join the sorted list.
		/// ResetDrawFlags clears it at the start of each Draw.
		/// </summary>
		internal bool ZU000000536 = false;

		/// <summary>
		/// Order matters: the sampler states read ZGLOBAL._DeviceSetting, so device settings must
		/// be loaded before construction. The managers are created after all states and the quad,
		/// and the instance is published to ZGLOBAL last.
		/// </summary>
		internal D3DManager() 
		{
            // Each rasterizer state below differs only in CullMode and FillMode. The remaining
            // fields come from the private settings above, which are false, zero and true here.
            ZU000000520 = new RasterizerState();
			ZU000000520.CullMode = CullMode.CullCounterClockwiseFace;
			ZU000000520.FillMode = FillMode.Solid;
			ZU000000520.MultiSampleAntiAlias = multiSampleAntiAlias; 
			ZU000000520.ScissorTestEnable = scissorTestEnable;
			ZU000000520.DepthBias = depthBias;
			ZU000000520.DepthClipEnable = depthClipEnable;
			ZU000000520.SlopeScaleDepthBias = slopeScaleDepthBias;

			ZU000000521 = new RasterizerState();
			ZU000000521.CullMode = CullMode.CullClockwiseFace;
			ZU000000521.FillMode = FillMode.Solid;
			ZU000000521.MultiSampleAntiAlias = multiSampleAntiAlias;
			ZU000000521.ScissorTestEnable = scissorTestEnable;
			ZU000000521.DepthBias = depthBias;
			ZU000000521.DepthClipEnable = depthClipEnable;
			ZU000000521.SlopeScaleDepthBias = slopeScaleDepthBias;

			ZU000000385 = new RasterizerState();
			ZU000000385.CullMode = CullMode.None;
			ZU000000385.FillMode = FillMode.Solid;
			ZU000000385.MultiSampleAntiAlias = multiSampleAntiAlias;
			ZU000000385.ScissorTestEnable = scissorTestEnable;
			ZU000000385.DepthBias = depthBias;
			ZU000000385.DepthClipEnable = depthClipEnable;
            ZU000000385.SlopeScaleDepthBias = slopeScaleDepthBias;

			ZU000000500 = new RasterizerState();
			ZU000000500.CullMode = CullMode.None;
			ZU000000500.FillMode = FillMode.WireFrame;
			ZU000000500.MultiSampleAntiAlias = multiSampleAntiAlias;
			ZU000000500.ScissorTestEnable = scissorTestEnable;
			ZU000000500.DepthBias = depthBias;
			ZU000000500.DepthClipEnable = depthClipEnable;
			ZU000000500.SlopeScaleDepthBias = slopeScaleDepthBias;

			ZU000000496 = new RasterizerState();
			ZU000000496.CullMode = CullMode.None;
			ZU000000496.FillMode = FillMode.Solid;
			ZU000000496.MultiSampleAntiAlias = multiSampleAntiAlias;
			ZU000000496.ScissorTestEnable = scissorTestEnable;
			ZU000000496.DepthBias = depthBias;
			ZU000000496.DepthClipEnable = depthClipEnable;
			ZU000000496.SlopeScaleDepthBias = slopeScaleDepthBias;

			// Built-in shared BlendState and SamplerState objects are reused here rather than new
			// instances.
			ZU000000387 = BlendState.Opaque;
			ZU000000498 = BlendState.Additive;
			ZU000000522 = BlendState.NonPremultiplied;

			ZU000000523 = SamplerState.LinearWrap;
			// Built as a new SamplerState because its mip and anisotropy fields come from device
			// settings. The constructor does not set a filter on it.
			ZU000000386 = new SamplerState();
			ZU000000386.AddressU = TextureAddressMode.Wrap;
			ZU000000386.AddressV = TextureAddressMode.Wrap;
			ZU000000386.MaxAnisotropy = ZGLOBAL._DeviceSetting.maxAnisotropy;
			ZU000000386.MaxMipLevel = ZGLOBAL._DeviceSetting.maxMipLevel;
			ZU000000386.MipMapLevelOfDetailBias = (float)ZGLOBAL._DeviceSetting.mipMapLevelOfDetailBias;
			ZU000000497 = new SamplerState();
			ZU000000497.AddressU = TextureAddressMode.Mirror;
			ZU000000497.AddressV = TextureAddressMode.Mirror;
			ZU000000497.MaxAnisotropy = ZGLOBAL._DeviceSetting.maxAnisotropy;
			ZU000000497.MaxMipLevel = ZGLOBAL._DeviceSetting.maxMipLevel;
			ZU000000497.MipMapLevelOfDetailBias = (float)ZGLOBAL._DeviceSetting.mipMapLevelOfDetailBias;

			// Stencil stays off for the solid state and its depth writes stay on, so later
			// transparent draws still test against solid geometry.
			ZU000000384 = new DepthStencilState();
			ZU000000384.StencilEnable = false;
			ZU000000384.DepthBufferEnable = true;
			ZU000000384.DepthBufferWriteEnable = true;
			// Same depth test as ZU000000384 but without writes, so overlapping transparent and
			// additive items do not hide each other through the depth buffer.
			ZU000000495 = new DepthStencilState();
			ZU000000495.StencilEnable = false;
			ZU000000495.DepthBufferEnable = true;
			ZU000000495.DepthBufferWriteEnable = false;
			ZU000000524 = new DepthStencilState();
			ZU000000524.StencilEnable = true;
			ZU000000524.TwoSidedStencilMode = true;
			ZU000000524.DepthBufferWriteEnable = false;
			ZU000000525 = new DepthStencilState();
			ZU000000525.StencilEnable = false;
			ZU000000525.DepthBufferEnable = false;
			ZU000000525.DepthBufferWriteEnable = false;

			// The lists are created once and reused. DrawEntities adds to them each frame and
			// clears them before it returns.
			solidPassLists = new List<List<MatDrawPass>>();
			alphaBlendPassList = new List<MatDrawPass>();
			additivePassList = new List<MatDrawPass>();
			sortedTransparentPassList = new List<MatDrawPass>();
			wireframePassList = new List<MatDrawPass>();
			ZU000000536 = false;

			// A square from -1 to 1 in X and Y at Z = -1, ordered 0,1,2,3 so that DrawPass can
			// draw it as a two-triangle strip. U is flipped against X: the vertex at X = 1 gets U
			// = 0 and the vertex at X = -1 gets U = 1.
			ZU000000509 = new VertexPNTTB[4];
			ZU000000509[0].Position.X = 1; ZU000000509[0].Position.Y = 1; ZU000000509[0].Position.Z = -1;
			ZU000000509[0].TextureUV.X = 0; ZU000000509[0].TextureUV.Y = 0;
			ZU000000509[1].Position.X = -1; ZU000000509[1].Position.Y = 1; ZU000000509[1].Position.Z = -1;
			ZU000000509[1].TextureUV.X = 1; ZU000000509[1].TextureUV.Y = 0;
			ZU000000509[2].Position.X = 1; ZU000000509[2].Position.Y = -1; ZU000000509[2].Position.Z = -1;
			ZU000000509[2].TextureUV.X = 0; ZU000000509[2].TextureUV.Y = 1;
			ZU000000509[3].Position.X = -1; ZU000000509[3].Position.Y = -1; ZU000000509[3].Position.Z = -1;
			ZU000000509[3].TextureUV.X = 1; ZU000000509[3].TextureUV.Y = 1;
			// Worked: (v1 - v0) = (-2,0,0) and (v2 - v0) = (0,-2,0), whose cross product is
			// (0,0,4), so the shared normal is (0,0,1) after normalising.
			ZU000000509[0].Normal = Vector3.Cross(ZU000000509[1].Position - ZU000000509[0].Position, ZU000000509[2].Position - ZU000000509[0].Position);
			ZU000000509[0].Normal.Normalize();
			ZU000000509[1].Normal = ZU000000509[0].Normal;
			ZU000000509[2].Normal = ZU000000509[0].Normal;
			ZU000000509[3].Normal = ZU000000509[0].Normal;
			// Crossing the normal with whichever axis is least parallel to it gives the longer
			// vector. Here vecX = (0,0,1) x (0,0,1) = 0 and vecY = (0,0,1) x (0,1,0) = (-1,0,0),
			// so the tangent is (-1,0,0). Choosing the longer vector avoids a zero tangent when
			// the normal lies along Z.
			Vector3 vecX = Vector3.Cross(ZU000000509[0].Normal, new Vector3(0f, 0f, 1f));
			Vector3 vecY = Vector3.Cross(ZU000000509[0].Normal, new Vector3(0f, 1f, 0f));
            ZU000000509[0].Tangent = vecX.Length() > vecY.Length() ? Vector3.Normalize(vecX) : Vector3.Normalize(vecY);
			ZU000000509[1].Tangent = ZU000000509[0].Tangent;
			ZU000000509[2].Tangent = ZU000000509[0].Tangent;
			ZU000000509[3].Tangent = ZU000000509[0].Tangent;
			// Worked: normal (0,0,1) crossed with tangent (-1,0,0) gives a binormal of (0,-1,0),
			// shared by all four vertices.
			ZU000000509[0].BiNormal = Vector3.Normalize(Vector3.Cross(ZU000000509[0].Normal, ZU000000509[0].Tangent));
			ZU000000509[1].BiNormal = ZU000000509[0].BiNormal;
			ZU000000509[2].BiNormal = ZU000000509[0].BiNormal;
			ZU000000509[3].BiNormal = ZU000000509[0].BiNormal;

			ZU000000511 = false;
			
			// Each manager keeps its entities in ZU000000158 behind its own lock object.
			// DrawEntities locks these while it walks them.
			ZU000000238 = new D3DEnvironment();
            ZU000000513 = new ModelMngr();
			ZU000000515 = new BillboardMngr();
			ZU000000516 = new QuadMngr();
			ZU000000514 = new DummyMngr();
			ZU000000517 = new ParticlesMngr();
			ZU000000518 = new TrailMngr();
			ZU000000519 = new LineMngr();

			// Takes the enable flag and capacity for debug lines from device settings when it is
			// built.
			ZU000000021 = new Line3DRenderer(ZGLOBAL._DeviceSetting.enableDebugLines, ZGLOBAL._DeviceSetting.debugLinesMaxCapacity);


			ZGLOBAL._D3DManager = this;
        }

		internal void Release()
		{

		}


		public CameraBase Camera
		{
			get { return ZU000000512; }
		}

		public D3DEnvironment Environment
		{
			get { return ZU000000238; }
		}

		public ModelMngr ModelMngr
        {
            get { return ZU000000513; }
        }

		public DummyMngr DummyMngr
		{
			get { return ZU000000514; }
		}

		public BillboardMngr BillboardMngr
		{
			get { return ZU000000515; }
		}

		public QuadMngr QuadMngr
		{
			get { return ZU000000516; }
		}

		public ParticlesMngr ParticlesMngr
		{
			get { return ZU000000517; }
		}

		public TrailMngr TrailMngr
		{
			get { return ZU000000518; }
		}

		public LineMngr LineMngr
		{
			get { return ZU000000519; }
		}

		/// <summary>
		/// Setting true on an unpaused manager stores the current TickCount in ZU000000221. Setting
		/// the value the flag already has returns early, so repeated pauses keep the first time
		/// stamp.
		/// </summary>
		public bool Pause
		{
			get { return _isPaused; }
			set
			{
				if (_isPaused == value) return;
				if (value) ZU000000221 = System.Environment.TickCount;
				_isPaused = value;
			}
		}

		/// <summary>
		/// Advances the managers in a fixed order when 3D is in use. When it returns early,
		/// preDrawDone is not cleared, so PreDraw also stays skipped until an Update runs with 3D
		/// on.
		/// </summary>
		internal void Update(float pElapseTimeMs)
		{
			if (!ZGLOBAL._IsUsing3D) return;

			ZU000000513.Update(pElapseTimeMs);
			ZU000000515.Update(pElapseTimeMs);
			ZU000000516.Update(pElapseTimeMs);
			ZU000000517.Update(pElapseTimeMs);
			ZU000000518.Update(pElapseTimeMs);
			ZU000000514.Update(pElapseTimeMs);

            // Clearing this lets the next PreDraw run once. PreDraw sets it again, so extra
            // PreDraw calls between two Updates do nothing.
            preDrawDone = false;

		}

		internal void PreDraw(float pElapseTimeMs)
		{
			// Guards against doing the pre-render work twice for one Update, for example when
			// several draw calls follow one update.
			if (preDrawDone) return;

            // Must run before Draw: it creates the quad vertex buffer that ApplyPlaneEntity binds,
            // and it pushes light changes into the effect.
            CheckDirLightChanges();

            ZU000000513.PreRender(pElapseTimeMs);
            ZU000000515.Update3D(pElapseTimeMs);
            ZU000000516.PreRender(pElapseTimeMs);
            // The particle manager's Render runs here in the pre-draw step, before DrawEntities
            // reads each particle's isActive flag and transform.
            ZU000000517.Render(pElapseTimeMs);
            ZU000000518.PreRender(pElapseTimeMs);
            ZU000000514.PreRender(pElapseTimeMs);

            preDrawDone = true;
		}

        /// <summary>
        /// Creates the quad vertex buffer on the first call, then copies each directional light
        /// flagged _changed into the matching light of ZGLOBAL._BasicEffect and clears the flag, so
        /// each change is copied once. DirLight1 to DirLight3 map to DirectionalLight0 to
        /// DirectionalLight2.
        /// </summary>
        internal void CheckDirLightChanges()
        {
            // Four vertices in the VertexPNTTB layout, write-only, filled from ZU000000509 once.
            // Later calls reuse the buffer.
            if (ZU000000510 == null)
            {
                ZU000000510 = new VertexBuffer(ZGLOBAL._3GD, VertexPNTTB.VertexDeclaration, 4, BufferUsage.WriteOnly);
                ZU000000510.SetData(ZU000000509);
            }


            DirectionalLightMngr dirLightMngr = ZGLOBAL._D3DManager.ZU000000238.DirectionalLightMngr;
            // DirectionalLight is a class, so setting properties on the local variable changes the
            // effect's light itself.
            if (dirLightMngr.DirLight1._changed)
            {
                DirectionalLight dirLight2 = ZGLOBAL._BasicEffect.DirectionalLight0;
                dirLight2.Direction = dirLightMngr.DirLight1.direction;
                dirLight2.DiffuseColor = dirLightMngr.DirLight1.diffuseColor;
                dirLight2.SpecularColor = dirLightMngr.DirLight1.specularColor;
                dirLightMngr.DirLight1._changed = false;
            }
            if (dirLightMngr.DirLight2._changed)
            {
                DirectionalLight dirLight2 = ZGLOBAL._BasicEffect.DirectionalLight1;
                dirLight2.Direction = dirLightMngr.DirLight2.direction;
                dirLight2.DiffuseColor = dirLightMngr.DirLight2.diffuseColor;
                dirLight2.SpecularColor = dirLightMngr.DirLight2.specularColor;
                dirLightMngr.DirLight2._changed = false;
            }
            if (dirLightMngr.DirLight3._changed)
            {
                DirectionalLight dirLight2 = ZGLOBAL._BasicEffect.DirectionalLight2;
                dirLight2.Direction = dirLightMngr.DirLight3.direction;
                dirLight2.DiffuseColor = dirLightMngr.DirLight3.diffuseColor;
                dirLight2.SpecularColor = dirLightMngr.DirLight3.specularColor;
                dirLight2.SpecularColor = dirLightMngr.DirLight3.specularColor;
                dirLightMngr.DirLight3._changed = false;
            }

            // Worked: with a preferred size of 1280 by 720 the screen point is (640, 360). The
            // resulting world point is the value BillboardEntity reads as _CameraPosition.
            ZU000000244 = Line3D.GetWorldPositionFromScreen(ZGLOBAL._DeviceSetting.preferredScreenWidth * 0.5f, ZGLOBAL._DeviceSetting.preferredScreenHeight * 0.5f, ZGLOBAL._Camera);
        }


        internal Vector3 ZU000000244 = Vector3.Zero;
		internal bool _isPaused = false;
        /// <summary>
        /// Holds the TickCount stored when Pause switches from false to true.
        /// </summary>
        internal long ZU000000221 = 0;
        private bool preDrawDone = false;
        internal bool ZU000000501 = false;
        internal bool ZU000000538 = false;
        internal bool ZU000000539 = false;
        /// <summary>
        /// (1,1,1). Used as a neutral ambient colour for materials not affected by ambient lighting
        /// and as the starting ambient of each pass.
        /// </summary>
        private Vector3 whiteAmbientColor = Color.White.ToVector3();
        /// <summary>
        /// Sky first so that entities draw over it, then flags are reset, the entities are drawn,
        /// and the camera matrices are invalidated so they are rebuilt before the next frame uses
        /// them.
        /// </summary>
        internal void Draw(float pElapseTimeMs)
        {
			if (ZU000000238.SkyBox != null && ZU000000238.SkyBox.visible) ZU000000238.SkyBox.Draw();
			if (ZU000000238.SkySphere != null && ZU000000238.SkySphere.visible) ZU000000238.SkySphere.Draw();

            // Must precede DrawEntities: a stale ZU000000536 would send additive items to the
            // sorted list, and a stale ZU000000511 would skip binding the quad buffer.
            ResetDrawFlags();
            DrawEntities(pElapseTimeMs);
			AfterDraw();
        }


        private void ResetDrawFlags()
        {
            ZU000000536 = false;
            ZU000000511 = false;

        }

		/// <summary>
		/// Invalidating after the frame makes the camera recompute View and Projection the next
		/// time DrawSolidPasses reads them.
		/// </summary>
		private void AfterDraw()
		{
			ZGLOBAL._Camera.InvalidateMatrices();
		}

		/// <summary>
		/// Collects draw items for models, then billboards, quads and particles, into the pass
		/// lists, and then draws them. With transparent sorting off, plane entities are split by
		/// render state in one walk. With it on, a first walk takes only alpha-blend items so that
		/// ZU000000536 is known before a second walk places additive items. Models are collected
		/// first for the same reason.
		/// </summary>
		private void DrawEntities(float pElapseTimeMs)
        {
            ModelEntity modelEntity = null;
            int multipassIndex = 0;
            // Read once so the whole frame uses one value even if the flag changes while drawing.
            bool renderOnTarget = ZGLOBAL._D3DManager.ZU000000501;

			// lastMaterialsCount starts at 1 and rises to the largest MaterialsCount met, so the
			// loop runs once per material slot. Example: mesh groups with 1 and 3 materials give
			// slot passes 0, 1 and 2. Passes 1 and 2 collect only the 3-material group. The count
			// rises before the visibility check, so hidden groups can add passes too.
			int lastMaterialsCount = 1;
			for (; (multipassIndex < lastMaterialsCount); multipassIndex++ )
			{
				// One inner list is added per slot pass, so solidPassLists[i] holds the slot-i
				// materials.
				solidPassLists.Add(new List<MatDrawPass>());
				// The manager's ZU000000158 dictionary is walked under its ZU000000388 lock, so
				// other code taking that lock cannot change it during collection.
				lock (ZU000000513.ZU000000388)
				{
					foreach (KeyValuePair<uint, ModelEntity> pair in ZU000000513.ZU000000158)
					{
						modelEntity = pair.Value;

						// Skips null entries, entries with ZU000000106 true, invisible entries,
						// and entries whose ZU000000019 is false. The same test is repeated for
						// every entity kind below.
						if (!(modelEntity != null && modelEntity.ZU000000106 == false && modelEntity.visible) || modelEntity.ZU000000019 == false) continue;

						foreach (ModelMeshGroup meshGroup in modelEntity.ZU000000502)
						{
                            // On render-target passes, mesh groups that opt out of render-target
                            // visibility are left out.
                            if (renderOnTarget && meshGroup.visibilityOnRenderTarget == false)
                            {
                                continue;
                            }


							if (meshGroup.MaterialsCount > lastMaterialsCount) lastMaterialsCount = meshGroup.MaterialsCount;
							if (meshGroup.visible == false) continue;
							// A group with fewer materials than the current slot index has nothing
							// to draw in this slot.
							if (!(meshGroup.MaterialsCount > multipassIndex)) continue;

							// Only the first sortable alpha-blend model material matters. Once
							// ZU000000536 is set, the check is skipped for the rest of the frame.
							if (ZGLOBAL._D3DManager.ZU000000238.enableTransparentSorting && !ZU000000536)
							{
								if (meshGroup.materials[multipassIndex].renderState == RenderState.TRANSPARENT_ALPHA_BLEND && !meshGroup.materials[multipassIndex].transparentNoSort)
								{
									ZU000000536 = true;
								}
							}

							// Every model material goes into its slot list whatever its render
							// state. DrawSolidPasses later moves transparent and wireframe ones to
							// the lists where they belong.
							solidPassLists[multipassIndex].Add(new MatDrawPass(meshGroup.materials[multipassIndex], null));
						}
					}
				}
			}
			// Sorting slot 0 by mesh group uid puts materials of the same mesh next to each other,
			// so ApplyModelMesh can skip rebinding vertex buffers. At this point the list holds
			// only model entries. Plane entities added below stay after the sorted models.
			solidPassLists[0].Sort((T1, T2) => T1.material.ZU000000418.meshGroup._uid.CompareTo(T2.material.ZU000000418.meshGroup._uid));

			// Without sorting, each visible billboard, quad and particle goes to the additive,
			// alpha-blend or wireframe list by its render state. Any other state goes into solid
			// slot 0.
			if (!ZGLOBAL._D3DManager.ZU000000238.enableTransparentSorting)
			{
				lock (ZU000000515._SyncLocker)
				{
					foreach (KeyValuePair<uint, BillboardEntity> pair in ZU000000515.ZU000000158)
					{
						if (!(pair.Value != null && pair.Value.ZU000000106 == false && pair.Value.visible) || pair.Value.ZU000000019 == false) continue;

                        if (renderOnTarget && pair.Value.visibilityOnRenderTarget == false)
                        {
                            continue;
                        }


                        // A billboard or quad contributes one item with no particle. Its single
                        // material ZU000000224 decides the list.
                        if (pair.Value.ZU000000224.renderState == RenderState.TRANSPARENT_ADDITIVE)
                        {
                            additivePassList.Add(new MatDrawPass(pair.Value.ZU000000224, null));
                        }
                        else if (pair.Value.ZU000000224.renderState == RenderState.TRANSPARENT_ALPHA_BLEND)
						{
							alphaBlendPassList.Add(new MatDrawPass(pair.Value.ZU000000224, null));
						}
                        else if (pair.Value.ZU000000224.renderState == RenderState.WIREFRAME)
                        {
                            wireframePassList.Add(new MatDrawPass(pair.Value.ZU000000224, null));
                        }
						else
						{
							solidPassLists[0].Add(new MatDrawPass(pair.Value.ZU000000224, null));
						}
					}
				}

				lock (ZU000000516.ZU000000388)
				{
					foreach (KeyValuePair<uint, QuadEntity> pair in ZU000000516.ZU000000158)
					{
						if (!(pair.Value != null && pair.Value.ZU000000106 == false && pair.Value.visible) || pair.Value.ZU000000019 == false) continue;

                        if (renderOnTarget && pair.Value.visibilityOnRenderTarget == false)
                        {
                            continue;
                        }


                        if (pair.Value.ZU000000224.renderState == RenderState.TRANSPARENT_ADDITIVE)
                        {
                            additivePassList.Add(new MatDrawPass(pair.Value.ZU000000224, null));
                        }
                        else if (pair.Value.ZU000000224.renderState == RenderState.TRANSPARENT_ALPHA_BLEND)
						{
							alphaBlendPassList.Add(new MatDrawPass(pair.Value.ZU000000224, null));
						}
                        else if (pair.Value.ZU000000224.renderState == RenderState.WIREFRAME)
                        {
                            wireframePassList.Add(new MatDrawPass(pair.Value.ZU000000224, null));
                        }
					    else
					    {
						    solidPassLists[0].Add(new MatDrawPass(pair.Value.ZU000000224, null));
					    }
					}
				}
	
				lock (ZU000000517.ZU000000388)
				{
					foreach (KeyValuePair<uint, ParticlesEntity> pair in ZU000000517.ZU000000158)
					{
						if (!(pair.Value != null && pair.Value.ZU000000106 == false && pair.Value.visible) || pair.Value.ZU000000019 == false) continue;

						if (renderOnTarget && pair.Value.visibilityOnRenderTarget == false)
						{
							continue;
						}


						// One item per active particle, each carrying its Particle, so that
						// ApplyPlaneEntity can use the particle's world matrix and colour and
						// DrawPass its opacity. Inactive particles add nothing.
						foreach (Particle particle in pair.Value.ZU000000451)
						{
							if (!particle.isActive) continue;

							if (pair.Value.ZU000000224.renderState == RenderState.TRANSPARENT_ADDITIVE)
							{
								additivePassList.Add(new MatDrawPass(pair.Value.ZU000000224, particle));
							}
							else if (pair.Value.ZU000000224.renderState == RenderState.TRANSPARENT_ALPHA_BLEND)
							{
								alphaBlendPassList.Add(new MatDrawPass(pair.Value.ZU000000224, particle));
							}
							else if (pair.Value.ZU000000224.renderState == RenderState.WIREFRAME)
							{
								wireframePassList.Add(new MatDrawPass(pair.Value.ZU000000224, particle));
							}
							else
							{
								solidPassLists[0].Add(new MatDrawPass(pair.Value.ZU000000224, particle));
							}
						}
					}
				}
			}

			// Sorting mode, first walk: only alpha-blend items are taken. Those marked
			// transparentNoSort go to the plain alpha list. The rest go to the sorted list and set
			// ZU000000536.
			if (ZGLOBAL._D3DManager.ZU000000238.enableTransparentSorting)
			{
				lock (ZU000000515._SyncLocker)
				{
					foreach (KeyValuePair<uint, BillboardEntity> pair in ZU000000515.ZU000000158)
					{
						if (!(pair.Value != null && pair.Value.ZU000000106 == false && pair.Value.visible) || pair.Value.ZU000000019 == false) continue;

                        if (renderOnTarget && pair.Value.visibilityOnRenderTarget == false)
                        {
                            continue;
                        }


                        // Other render states are handled in the second walk below, after
                        // ZU000000536 is settled.
                        if (pair.Value.ZU000000224.renderState != RenderState.TRANSPARENT_ALPHA_BLEND) continue;

						if (pair.Value.ZU000000224.transparentNoSort)
						{
							alphaBlendPassList.Add(new MatDrawPass(pair.Value.ZU000000224, null));
						}
						else
						{
							sortedTransparentPassList.Add(new MatDrawPass(pair.Value.ZU000000224, null));
							ZU000000536 = true;
						}
					}
				}

				lock (ZU000000516.ZU000000388)
				{
					foreach (KeyValuePair<uint, QuadEntity> pair in ZU000000516.ZU000000158)
					{
						if (!(pair.Value != null && pair.Value.ZU000000106 == false && pair.Value.visible) || pair.Value.ZU000000019 == false) continue;

                        if (renderOnTarget && pair.Value.visibilityOnRenderTarget == false)
                        {
                            continue;
                        }


                        if (pair.Value.ZU000000224.renderState != RenderState.TRANSPARENT_ALPHA_BLEND) continue;

						if (pair.Value.ZU000000224.transparentNoSort)
						{
							alphaBlendPassList.Add(new MatDrawPass(pair.Value.ZU000000224, null));
						}
						else
						{
							sortedTransparentPassList.Add(new MatDrawPass(pair.Value.ZU000000224, null));
							ZU000000536 = true;
						}
					}
				}

				lock (ZU000000517.ZU000000388)
				{
					foreach (KeyValuePair<uint, ParticlesEntity> pair in ZU000000517.ZU000000158)
					{
						if (!(pair.Value != null && pair.Value.ZU000000106 == false && pair.Value.visible) || pair.Value.ZU000000019 == false) continue;

						if (renderOnTarget && pair.Value.visibilityOnRenderTarget == false)
						{
							continue;
						}


						if (pair.Value.ZU000000224.renderState != RenderState.TRANSPARENT_ALPHA_BLEND) continue;

						foreach (Particle particle in pair.Value.ZU000000451)
						{
							if (!particle.isActive) continue;

							if (pair.Value.ZU000000224.transparentNoSort)
							{
								alphaBlendPassList.Add(new MatDrawPass(pair.Value.ZU000000224, particle));
							}
							else
							{
								sortedTransparentPassList.Add(new MatDrawPass(pair.Value.ZU000000224, particle));
								ZU000000536 = true;
							}
						}
					}
				}

				// Second walk: alpha-blend items were taken above and are skipped here. Wireframe
				// goes to its list, solid goes to slot 0, and additive is placed by the rule
				// below.
				lock (ZU000000515._SyncLocker)
				{
					foreach (KeyValuePair<uint, BillboardEntity> pair in ZU000000515.ZU000000158)
					{
						if (!(pair.Value != null && pair.Value.ZU000000106 == false && pair.Value.visible) || pair.Value.ZU000000019 == false) continue;

                        if (renderOnTarget && pair.Value.visibilityOnRenderTarget == false)
                        {
                            continue;
                        }


                        if (pair.Value.ZU000000224.renderState == RenderState.TRANSPARENT_ALPHA_BLEND) continue;

						if (pair.Value.ZU000000224.renderState == RenderState.WIREFRAME)
						{
							wireframePassList.Add(new MatDrawPass(pair.Value.ZU000000224, null));
						}
						else if (pair.Value.ZU000000224.renderState == RenderState.TRANSPARENT_ADDITIVE)
						{
							// Additive items join the sorted list only when some sortable
							// alpha-blend item exists this frame and they are not marked
							// transparentNoSort. Example: one sortable alpha billboard plus one
							// additive quad puts both in the sorted list, where they are ordered
							// together by ZU000000239. Without any sortable alpha item, the quad
							// stays in the additive list.
							if (ZU000000536 && !pair.Value.ZU000000224.transparentNoSort)
							{
                                sortedTransparentPassList.Add(new MatDrawPass(pair.Value.ZU000000224, null));
                            }
							else
							{
                                additivePassList.Add(new MatDrawPass(pair.Value.ZU000000224, null));
                            }
						}
						else
						{
							solidPassLists[0].Add(new MatDrawPass(pair.Value.ZU000000224, null));
                        }
					}
				}

				lock (ZU000000516.ZU000000388)
				{
					foreach (KeyValuePair<uint, QuadEntity> pair in ZU000000516.ZU000000158)
					{
						if (!(pair.Value != null && pair.Value.ZU000000106 == false && pair.Value.visible) || pair.Value.ZU000000019 == false) continue;

                        if (renderOnTarget && pair.Value.visibilityOnRenderTarget == false)
                        {
                            continue;
                        }


                        if (pair.Value.ZU000000224.renderState == RenderState.TRANSPARENT_ALPHA_BLEND) continue;

						if (pair.Value.ZU000000224.renderState == RenderState.WIREFRAME)
						{
							wireframePassList.Add(new MatDrawPass(pair.Value.ZU000000224, null));
						}
						else if (pair.Value.ZU000000224.renderState == RenderState.TRANSPARENT_ADDITIVE)
						{
							if (ZU000000536 && !pair.Value.ZU000000224.transparentNoSort)
							{
                                sortedTransparentPassList.Add(new MatDrawPass(pair.Value.ZU000000224, null));
                            }
							else
							{
                                additivePassList.Add(new MatDrawPass(pair.Value.ZU000000224, null));
                            }
						}
						else
						{
							solidPassLists[0].Add(new MatDrawPass(pair.Value.ZU000000224, null));
                        }
					}
				}

				lock (ZU000000517.ZU000000388)
				{
					foreach (KeyValuePair<uint, ParticlesEntity> pair in ZU000000517.ZU000000158)
					{
						if (!(pair.Value != null && pair.Value.ZU000000106 == false && pair.Value.visible) || pair.Value.ZU000000019 == false) continue;

						if (renderOnTarget && pair.Value.visibilityOnRenderTarget == false)
						{
							continue;
						}


						if (pair.Value.ZU000000224.renderState == RenderState.TRANSPARENT_ALPHA_BLEND) continue;

						foreach (Particle particle in pair.Value.ZU000000451)
						{
							if (!particle.isActive) continue;

							if (pair.Value.ZU000000224.renderState == RenderState.WIREFRAME)
							{
								wireframePassList.Add(new MatDrawPass(pair.Value.ZU000000224, particle));
							}
							else if (pair.Value.ZU000000224.renderState == RenderState.TRANSPARENT_ADDITIVE)
							{
								if (ZU000000536 && !pair.Value.ZU000000224.transparentNoSort)
								{
									sortedTransparentPassList.Add(new MatDrawPass(pair.Value.ZU000000224, particle));
								}
								else
								{
									additivePassList.Add(new MatDrawPass(pair.Value.ZU000000224, particle));
								}
							}
							else
							{
								solidPassLists[0].Add(new MatDrawPass(pair.Value.ZU000000224, particle));
							}
						}
					}
				}
			}


			multipassIndex = 0;
			// Debug lines are drawn only on normal passes, under their renderer's _syncRoot lock,
			// and before any entity pass.
			if (!renderOnTarget)
			{
				lock (ZU000000021._syncRoot)
				{
					ZU000000021.Render();
				}
			}

            multipassIndex = 0;
			// Solid slot lists must be drawn first: DrawSolidPasses moves model transparent items
			// into the alpha, sorted and additive lists that the calls below draw.
			for (; (multipassIndex < solidPassLists.Count); multipassIndex++) DrawSolidPasses(pElapseTimeMs, solidPassLists[multipassIndex]);
			
			// The plain alpha-blend list is drawn before the sorted list. The additive list and
			// then the trails follow.
			DrawAlphaBlendPasses(pElapseTimeMs, false);
			DrawAlphaBlendPasses(pElapseTimeMs, true);
			
			DrawAdditivePasses(pElapseTimeMs);


			// Trails draw last with the same device and effect, after all entity passes.
			ZU000000518.Render(ZU000000507, ZU000000508);
			

			multipassIndex = 0;
			multipassIndex = 0;
			// Empties every list so that the next frame starts with none. solidPassLists loses its
			// inner lists too, so the next DrawEntities adds fresh ones, one per slot.
			for (; (multipassIndex < solidPassLists.Count); multipassIndex++)
			{
				for (int passIndex = 0; passIndex < solidPassLists[multipassIndex].Count; passIndex++) solidPassLists[multipassIndex][passIndex].Clear();
				solidPassLists[multipassIndex].Clear();
				solidPassLists[multipassIndex] = null;
			}
			solidPassLists.Clear();

            multipassIndex = 0;
			multipassIndex = 0;
			for (; (multipassIndex < wireframePassList.Count); multipassIndex++) wireframePassList[multipassIndex].Clear();
			wireframePassList.Clear();

            multipassIndex = 0;
			multipassIndex = 0;
			for (; (multipassIndex < alphaBlendPassList.Count); multipassIndex++) alphaBlendPassList[multipassIndex].Clear();
			alphaBlendPassList.Clear();

            multipassIndex = 0;
			multipassIndex = 0;
			for (; (multipassIndex < sortedTransparentPassList.Count); multipassIndex++) sortedTransparentPassList[multipassIndex].Clear();
			sortedTransparentPassList.Clear();

            multipassIndex = 0;
			multipassIndex = 0;
			for (; (multipassIndex < additivePassList.Count); multipassIndex++) additivePassList[multipassIndex].Clear();
			additivePassList.Clear();
		}

		/// <summary>
		/// Draws one solid slot list, starting from depth read/write, culling clockwise faces, the
		/// wrap sampler and opaque blending. Model transparent items are moved to their later
		/// lists, and non-Android wireframe items are deferred to the wireframe list drawn at the
		/// end. Each item is bound (texture, lighting, mesh or quad), drawn, and then the device is
		/// put back to solid states for the next item.
		/// </summary>
		private void DrawSolidPasses(float pElapseTimeMs, List<MatDrawPass> pMaterialRenderPassList)
		{
			bool isAndroidPlatform = ZGLOBAL._DeviceSetting.devicePlatform == DevicePlatform.Android;
			bool isCustomEffect = false;
			bool isHaveTexture1Content = false;

			// The last-bound texture, mesh and ambient-mode trackers start at zero, so the first
			// item always binds its texture and mesh and sets its ambient.
			uint lastTextureId = 0;
			int lastTextureIndex = 0, lastTextureAnimFrame = 0;
			uint lastModelMeshVerticiesId = 0;
			int lastModelMeshVerticiesAnimIndex = 0, lastModelMeshVerticiesLodIndex = 0;
			int lastSetDirectLayerIndex = 0;
			Material eachMaterial = null;
			MeshVertices meshVertices = null;

			// The per-pass camera and fog settings are set once here. Per-item calls later change
			// lighting, texture and World only.
			ZU000000508.AmbientLightColor = whiteAmbientColor;
			
			ZU000000508.View = ZU000000512.matrices.View; 
			ZU000000508.Projection = ZU000000512.matrices.Projection;

			ZU000000508.TextureEnabled = true;
            ZU000000508.VertexColorEnabled = false;
			ZU000000508.FogEnabled = ZU000000238.Fog.enabled;
			ZU000000508.FogColor = ZU000000238.Fog.color;
			ZU000000508.FogStart = ZU000000238.Fog.fogStart;
			ZU000000508.FogEnd = ZU000000238.Fog.fogEnd;

			// Tracks which rasterizer is bound so that a run of items with the same render state
			// sets it once.
			RenderState lastRenderPassRenderState = RenderState.SOLID_CCW;
			ZU000000507.DepthStencilState = ZU000000384;
			ZU000000507.RasterizerState = ZU000000521;
			ZU000000507.SamplerStates[0] = ZU000000386;
			ZU000000507.BlendState = ZU000000387;

			foreach (MatDrawPass matDrawPass in pMaterialRenderPassList)
			{
				eachMaterial = matDrawPass.material;
				// Items whose material is null or has ZU000000106 set are skipped, and so are
				// items whose owner ZU000000226 is null or has ZU000000106 set.
				if (eachMaterial == null || eachMaterial.ZU000000106) continue;

				if (eachMaterial.ZU000000226 == null || eachMaterial.ZU000000226.ZU000000106) continue;

				// Model items also need a mesh group in ZU000000418, because ApplyModelMesh and
				// the custom-effect calls read it.
				if (eachMaterial.ZU000000225 == EntityType.Model)
				{
					if (eachMaterial.ZU000000418 == null) continue;

					// Model alpha-blend and additive items are appended to the later lists instead
					// of being drawn. With sorting on, a sortable alpha item present this frame,
					// and no transparentNoSort flag, they go to the sorted list, and otherwise to
					// the plain list. Those lists are drawn after every solid slot.
					if (eachMaterial.renderState == RenderState.TRANSPARENT_ALPHA_BLEND)
					{
                        if (ZGLOBAL._D3DManager.ZU000000238.enableTransparentSorting && ZU000000536 && !eachMaterial.transparentNoSort) sortedTransparentPassList.Add(matDrawPass);
						else alphaBlendPassList.Add(matDrawPass);
						
						continue;
					}
					if (eachMaterial.renderState == RenderState.TRANSPARENT_ADDITIVE)
					{
                        if (ZGLOBAL._D3DManager.ZU000000238.enableTransparentSorting && ZU000000536 && !eachMaterial.transparentNoSort) sortedTransparentPassList.Add(matDrawPass);
						else additivePassList.Add(matDrawPass);
						
						continue;
					}
				}


				// SOLID_CCCW binds ZU000000520, which culls counter-clockwise faces. SOLID_CCW
				// binds ZU000000521, which culls clockwise faces. SOLID_ALL culls nothing. Each is
				// set only when it differs from the last item's state.
				switch (eachMaterial.renderState)
				{
					case RenderState.SOLID_CCCW:
						if (lastRenderPassRenderState != RenderState.SOLID_CCCW)
						{
							lastRenderPassRenderState = RenderState.SOLID_CCCW;
							ZU000000507.RasterizerState = ZU000000520;
						}
						break;
					case RenderState.SOLID_CCW:
						if (lastRenderPassRenderState != RenderState.SOLID_CCW)
						{
							lastRenderPassRenderState = RenderState.SOLID_CCW;
							ZU000000507.RasterizerState = ZU000000521;
						}
						break;
					case RenderState.SOLID_ALL:
						if (lastRenderPassRenderState != RenderState.SOLID_ALL)
						{
							lastRenderPassRenderState = RenderState.SOLID_ALL;
							ZU000000507.RasterizerState = ZU000000385;
						}
						break;
					// On Android the wireframe item is drawn here as solid with no culling.
					// Elsewhere it is deferred to the wireframe list drawn after this loop.
					case RenderState.WIREFRAME:
						if (isAndroidPlatform)
						{
							lastRenderPassRenderState = RenderState.SOLID_ALL;
							ZU000000507.RasterizerState = ZU000000385;
						}
						else
						{
							lastRenderPassRenderState = RenderState.WIREFRAME;
							wireframePassList.Add(matDrawPass);
							continue;
						}
						break;
					// Other render states are not drawn in a solid pass.
					default:
						continue;
				}

				// A custom effect counts only when it has content and is enabled.
				isCustomEffect = eachMaterial.CustomEffect.customEffectContent != null && eachMaterial.CustomEffect.enabled;
				isHaveTexture1Content = eachMaterial.textureContent1 != null;

				// Texture and lighting are set up unless a custom effect runs in Exclusive mode,
				// which draws the item by itself.
				if (!isCustomEffect || (isCustomEffect && eachMaterial.CustomEffect.customEffectMode != EntityCustomEffectMode.Exclusive))
				{
					ApplyTexture(eachMaterial, ref lastTextureId, ref lastTextureIndex, ref lastTextureAnimFrame, 0);
					ApplyLighting(ref lastSetDirectLayerIndex, eachMaterial);
				}
				if (eachMaterial.ZU000000225 == EntityType.Model)
				{
					ApplyModelMesh(eachMaterial.ZU000000418, ref meshVertices, 
						ref lastModelMeshVerticiesAnimIndex, 
						ref lastModelMeshVerticiesId, 
						ref lastModelMeshVerticiesLodIndex);
				}
				else
				{
					ApplyPlaneEntity(matDrawPass);
				}


				// BeforeDefaultEffect and Exclusive draw the custom effect first. Planes are drawn
				// as a two-triangle TriangleList with mesh group index 0.
				if (isCustomEffect && (eachMaterial.CustomEffect.customEffectMode == EntityCustomEffectMode.BeforeDefaultEffect || eachMaterial.CustomEffect.customEffectMode == EntityCustomEffectMode.Exclusive))
				{
					if (eachMaterial.ZU000000225 == EntityType.Model)
					{
                        DrawCustomEffect(matDrawPass, eachMaterial.ZU000000418.presetIndex, meshVertices._primitiveType, meshVertices._primitiveCount, pElapseTimeMs);
					}
					else
					{
						DrawCustomEffect(matDrawPass, 0, PrimitiveType.TriangleList, 2, pElapseTimeMs);
					}
					// Exclusive items stop after the custom draw. If revertRenderStateAfterDraw is
					// set, the solid starting states are restored and the texture is cleared, and
					// lastTextureId = 0 forces the next ApplyTexture to bind again.
					if (eachMaterial.CustomEffect.customEffectMode == EntityCustomEffectMode.Exclusive)
					{
						if (eachMaterial.CustomEffect.revertRenderStateAfterDraw)
						{
							lastRenderPassRenderState = RenderState.SOLID_CCW;
							ZU000000507.DepthStencilState = ZU000000384;
							ZU000000507.RasterizerState = ZU000000521;
							ZU000000507.BlendState = ZU000000387;
							ZU000000507.SamplerStates[0] = ZU000000386;
							ZU000000508.Texture = null;
							ZU000000507.Textures[0] = null;
							lastTextureId = 0;
						}
						continue;
					}
					// After a BeforeDefaultEffect draw, the default draw is added on top with
					// additive blending. Recording TRANSPARENT_ADDITIVE makes the check further
					// down put opaque blending back afterwards.
					ZU000000507.BlendState = ZU000000498;
					lastRenderPassRenderState = RenderState.TRANSPARENT_ADDITIVE;
					lastTextureId = 0;
				}


				// Model groups with ZU000000052 set get a second, additive draw from the vertex
				// buffer in ZU000000051 at the current anim index, using texture layer 1. Setting
				// lastModelMeshVerticiesId to 0 makes the next model bind its own buffer again.
				if (eachMaterial.ZU000000225 == EntityType.Model && eachMaterial.ZU000000418.meshGroup.ZU000000052)
				{
					DrawPass(matDrawPass, meshVertices);
					meshVertices = eachMaterial.ZU000000418.meshGroup.ZU000000051[lastModelMeshVerticiesAnimIndex].ZU000000074;
					ZGLOBAL._3GD.SetVertexBuffer(meshVertices._vertexBuffer);

					lastModelMeshVerticiesId = 0;
					ZU000000507.BlendState = ZU000000498;
					lastRenderPassRenderState = RenderState.TRANSPARENT_ADDITIVE;
					ApplyTexture(eachMaterial, ref lastTextureId, ref lastTextureIndex, ref lastTextureAnimFrame, 1);
					DrawPass(matDrawPass, meshVertices);
					ZU000000507.BlendState = ZU000000387;
				}
				else
				{
					DrawPass(matDrawPass, meshVertices);
					// Planes with a second texture get an extra unlit additive draw of layer 1.
					// Fogged materials farther from the camera than fogStart skip it. Example:
					// with fogStart 50, an entity 80 units away draws only its first layer.
					if (isHaveTexture1Content)
					{
						if (ZU000000238.Fog.enabled && eachMaterial.affectedByFog && Vector3.Distance(eachMaterial.ZU000000226.Position(), ZU000000512.Position()) > ZU000000238.Fog.fogStart)
						{
						}
						else
						{
							ZU000000508.LightingEnabled = false;
							ZU000000507.BlendState = ZU000000498;

							lastRenderPassRenderState = RenderState.TRANSPARENT_ADDITIVE;
							ApplyTexture(eachMaterial, ref lastTextureId, ref lastTextureIndex, ref lastTextureAnimFrame, 1);
							DrawPass(matDrawPass, meshVertices);
							ZU000000507.BlendState = ZU000000387;
						}
					}
				}

				
				// AfterDefaultEffect draws the custom effect additively over the finished default
				// draw.
				if (isCustomEffect && eachMaterial.CustomEffect.customEffectMode == EntityCustomEffectMode.AfterDefaultEffect)
				{
					ZU000000507.BlendState = ZU000000498;
					lastRenderPassRenderState = RenderState.TRANSPARENT_ADDITIVE;
					if (eachMaterial.ZU000000225 == EntityType.Model)
					{
                        DrawCustomEffect(matDrawPass, eachMaterial.ZU000000418.presetIndex, meshVertices._primitiveType, meshVertices._primitiveCount, pElapseTimeMs);
					}
					else
					{
						DrawCustomEffect(matDrawPass, 0, PrimitiveType.TriangleList, 2, pElapseTimeMs);
					}
				}


				// Any blend or state change made for this item is undone here, back to opaque and
				// clockwise-culling, so that the next item starts in a solid state.
				if (!(lastRenderPassRenderState == RenderState.SOLID_CCW || lastRenderPassRenderState == RenderState.SOLID_CCCW || lastRenderPassRenderState == RenderState.SOLID_ALL))
				{
					ZU000000507.BlendState = ZU000000387;
					ZU000000507.RasterizerState = ZU000000521;
					lastRenderPassRenderState = RenderState.SOLID_CCW;
				}

				// A custom effect asking for a revert resets all solid starting states and drops
				// the bound texture, and lastTextureId = 0 forces the next item to bind its
				// texture.
				if (isCustomEffect && eachMaterial.CustomEffect.revertRenderStateAfterDraw)
				{
					lastRenderPassRenderState = RenderState.SOLID_CCW;
					ZU000000507.DepthStencilState = ZU000000384;
					ZU000000507.RasterizerState = ZU000000521;
					ZU000000507.BlendState = ZU000000387;
					ZU000000507.SamplerStates[0] = ZU000000386;
					ZU000000508.Texture = null;
					ZU000000507.Textures[0] = null;
					lastTextureId = 0;
				}
			}


			// Wireframe items collected so far are drawn after the solid items with the wireframe
			// rasterizer, opaque blending and the mirror sampler. A one-colour texture gives each
			// item its wireframe colour.
			if (wireframePassList.Count > 0)
			{
                ZU000000508.AmbientLightColor = whiteAmbientColor;
				lastSetDirectLayerIndex = 0;
				lastModelMeshVerticiesAnimIndex = 0;
				lastModelMeshVerticiesId = 0;
				lastModelMeshVerticiesAnimIndex = 0;

                // The mesh and ambient trackers were reset just above, so the first wireframe item
                // binds its mesh and sets its ambient again.
                ZU000000507.RasterizerState = ZU000000500;//wireframe

				ZU000000507.BlendState = ZU000000387;//opaque
				ZU000000507.SamplerStates[0] = ZU000000497;//mirror
				TextureCollection textures = ZU000000507.Textures;
				ZU000000508.Texture = ZGLOBAL._DefaultTextureGreen;
				textures[0] = ZGLOBAL._DefaultTextureGreen;
                RGBY_BGW_Color wireFrameLastColor = RGBY_BGW_Color.Green;
                foreach (MatDrawPass matDrawPass in wireframePassList)
				{
					eachMaterial = matDrawPass.material;
					if (eachMaterial == null || eachMaterial.ZU000000106) continue;
					if (eachMaterial.ZU000000225 == EntityType.Model)
					{
                        if (eachMaterial.ZU000000418 == null) continue;
                        ApplyModelMesh(eachMaterial.ZU000000418, ref meshVertices, ref lastModelMeshVerticiesAnimIndex, ref lastModelMeshVerticiesId, ref lastModelMeshVerticiesLodIndex);
					}
					else
					{
                        ZU000000507.Textures[0] = ZU000000508.Texture = FENREVIA.Helper.Graphics.GetDefaultColoredTexture(RGBY_BGW_Color.Green);
						ApplyPlaneEntity(matDrawPass);
					}

                    // The coloured texture is changed only when the colour differs from the last
                    // one set, starting from green.
                    if (wireFrameLastColor != eachMaterial.wireFrameColor)
                    {
                        wireFrameLastColor = eachMaterial.wireFrameColor;
                        ZU000000507.Textures[0] = ZU000000508.Texture = FENREVIA.Helper.Graphics.GetDefaultColoredTexture(eachMaterial.wireFrameColor);
                    }
                    
					// Fogged wireframe items beyond fogStart are not drawn at all, unlike solid
					// items, which lose only their second layer.
					if (ZU000000238.Fog.enabled && eachMaterial.affectedByFog)
					{
						if (Vector3.Distance(eachMaterial.ZU000000226.Position(), ZU000000512.Position()) > ZU000000238.Fog.fogStart) continue;
					}
					ApplyLighting(ref lastSetDirectLayerIndex, eachMaterial);

					DrawPass(matDrawPass, meshVertices);
				}
			}
		}

		/// <summary>
		/// Draws the sorted list when isPassTransparentSort is true, and the plain alpha-blend list
		/// otherwise, with depth testing but no depth writes, no culling and alpha blending. Each
		/// item switches between alpha and additive blending and between the model and plane
		/// samplers only when those change.
		/// </summary>
		private void DrawAlphaBlendPasses(float pElapseTimeMs, bool isPassTransparentSort)
		{
			List<MatDrawPass> alphaBlendEntityList = isPassTransparentSort ? sortedTransparentPassList : alphaBlendPassList;

			// An empty list draws nothing and changes no device state.
			if (!(alphaBlendEntityList.Count > 0)) return;
			
			bool isAndroidPlatform = ZGLOBAL._DeviceSetting.devicePlatform == DevicePlatform.Android;
			bool isCustomEffect = false;
			bool isHaveTexture1Content = false;
			
			uint lastTextureId = 0;
			int lastTextureIndex = 0, lastTextureAnimFrame = 0;
			
			// Starts at 2 (white ambient) because white ambient is set just below, so a first
			// material that ignores ambient lighting does not set it again.
			int lastSetDirectLayerIndex = 2;

			MeshVertices meshVertices = null;
			Material eachMaterial = null;
			uint lastModelMeshVerticiesId = 0;
			int lastModelMeshVerticiesAnimIndex = 0, lastModelMeshVerticiesLodIndex = 0;

			bool isPass2D = false;
			RenderState lastRenderPassRenderState = RenderState.SOLID_CCW;


			lastRenderPassRenderState = RenderState.TRANSPARENT_ALPHA_BLEND;
			ZU000000508.AmbientLightColor = whiteAmbientColor;
			// Read-only depth lets transparent items be hidden by solid geometry without hiding
			// each other.
			ZU000000507.DepthStencilState = ZU000000495;
            ZU000000507.RasterizerState = ZU000000496;
            
            ZU000000507.BlendState = ZU000000522;
            ZU000000507.SamplerStates[0] = ZU000000497;

			bool isPass3DRenderStates = false;
            // The sorted list is ordered by each material's ZU000000239 before drawing. The three
            // descending axis types negate the comparison, and every other sort type sorts
            // ascending.
            if (ZU000000238.enableTransparentSorting && isPassTransparentSort)
            {
                if (ZU000000238.SortType == TransparentSortType.DistanceToCamera)
                {
                    sortedTransparentPassList.Sort((T1, T2) => T1.material.ZU000000239.CompareTo(T2.material.ZU000000239));
                }
                else if (ZU000000238.SortType == TransparentSortType.EntityXAxisAscending || ZU000000238.SortType == TransparentSortType.EntityYAxisAscending || ZU000000238.SortType == TransparentSortType.EntityZAxisAscending)
                {
                    sortedTransparentPassList.Sort((T1, T2) => T1.material.ZU000000239.CompareTo(T2.material.ZU000000239));
                }
                else if (ZU000000238.SortType == TransparentSortType.EntityXAxisDescending || ZU000000238.SortType == TransparentSortType.EntityYAxisDescending || ZU000000238.SortType == TransparentSortType.EntityZAxisDescending)
                {
                    sortedTransparentPassList.Sort((T1, T2) => -1 * T1.material.ZU000000239.CompareTo(T2.material.ZU000000239));
                }
                else
                {
                    sortedTransparentPassList.Sort((T1, T2) => T1.material.ZU000000239.CompareTo(T2.material.ZU000000239));
                }
            }

			foreach (MatDrawPass matDrawPass in alphaBlendEntityList)
			{
				eachMaterial = matDrawPass.material;
				// Items are skipped when the material is null or has ZU000000106 set, or when its
				// owner is null or has ZU000000106 set. Models without a mesh group are skipped
				// just below.
				if (!(eachMaterial != null && eachMaterial.ZU000000106 == false && eachMaterial.ZU000000226 != null) || eachMaterial.ZU000000226.ZU000000106) continue;

				if (eachMaterial.ZU000000225 == EntityType.Model && eachMaterial.ZU000000418 == null) continue;

				// Fogged items farther than fogStart from the camera are not drawn at all.
				// Example: with fogStart 50, an item 60 units away is dropped.
				if (ZU000000238.Fog.enabled && eachMaterial.affectedByFog)
				{
					if (Vector3.Distance(matDrawPass.material.ZU000000226.Position(), ZU000000512.Position()) > ZU000000238.Fog.fogStart) continue;
				}

				// Models use the wrap sampler and planes the mirror sampler. isPass3DRenderStates
				// records which one is bound so that the sampler changes only at a switch between
				// kinds.
				if (eachMaterial.ZU000000225 == EntityType.Model)
				{
					if (!isPass3DRenderStates)
					{
						isPass3DRenderStates = true;
						ZU000000507.SamplerStates[0] = ZU000000386;
					}
				}
				else
				{
					if (isPass3DRenderStates)
					{
						isPass3DRenderStates = false;
						ZU000000507.SamplerStates[0] = ZU000000497;
					}
				}

				// The blend state follows the item's render state and changes only when it differs
				// from the last item's. Other render states keep the current blend.
				if (eachMaterial.renderState == RenderState.TRANSPARENT_ALPHA_BLEND)
				{
					if (lastRenderPassRenderState != RenderState.TRANSPARENT_ALPHA_BLEND)
					{
						lastRenderPassRenderState = RenderState.TRANSPARENT_ALPHA_BLEND;
						ZU000000507.BlendState = ZU000000522;
					}
				}
				else if (eachMaterial.renderState == RenderState.TRANSPARENT_ADDITIVE)
				{
					if (lastRenderPassRenderState != RenderState.TRANSPARENT_ADDITIVE)
					{
						lastRenderPassRenderState = RenderState.TRANSPARENT_ADDITIVE;
						ZU000000507.BlendState = ZU000000498;
					}
				}

				isCustomEffect = eachMaterial.CustomEffect.customEffectContent != null && eachMaterial.CustomEffect.enabled;
				isHaveTexture1Content = eachMaterial.textureContent1 != null;

				if (!isCustomEffect || (isCustomEffect && eachMaterial.CustomEffect.customEffectMode != EntityCustomEffectMode.Exclusive))
				{
					ApplyTexture(eachMaterial, ref lastTextureId, ref lastTextureIndex, ref lastTextureAnimFrame, 0);
					ApplyLighting(ref lastSetDirectLayerIndex, eachMaterial);
				}

				if (eachMaterial.ZU000000225 == EntityType.Model)
				{
					ApplyModelMesh(eachMaterial.ZU000000418, ref meshVertices, ref lastModelMeshVerticiesAnimIndex, ref lastModelMeshVerticiesId, ref lastModelMeshVerticiesLodIndex);
				}
				else
				{
					ApplyPlaneEntity(matDrawPass);
					// Clearing the mesh tracker makes the next model bind its vertex buffer again,
					// because a plane may have bound the quad buffer.
					lastModelMeshVerticiesId = 0;
				}
				
				//render current custom effect
				if (isCustomEffect && (eachMaterial.CustomEffect.customEffectMode == EntityCustomEffectMode.BeforeDefaultEffect || eachMaterial.CustomEffect.customEffectMode == EntityCustomEffectMode.Exclusive))
				{
					// The custom effect draws first here, for both BeforeDefaultEffect and
					// Exclusive modes.
					if (eachMaterial.ZU000000225 == EntityType.Model)
					{
                        DrawCustomEffect(matDrawPass, eachMaterial.ZU000000418.presetIndex, meshVertices._primitiveType, meshVertices._primitiveCount, pElapseTimeMs);
					}
					else
					{
						DrawCustomEffect(matDrawPass, 0, PrimitiveType.TriangleList, 2, pElapseTimeMs);
					}
					if (eachMaterial.CustomEffect.customEffectMode == EntityCustomEffectMode.Exclusive)
					{
						//revert render states
						if (eachMaterial.CustomEffect.revertRenderStateAfterDraw)
						{
							// The revert keeps the current alpha or additive blend and restores
							// the transparent depth, rasterizer and sampler states for the owner's
							// entity type.
							if (lastRenderPassRenderState == RenderState.TRANSPARENT_ALPHA_BLEND) 
							{
								lastRenderPassRenderState = RenderState.TRANSPARENT_ALPHA_BLEND;
								ZU000000507.BlendState = ZU000000522;
							}
							else if (lastRenderPassRenderState == RenderState.TRANSPARENT_ADDITIVE) 
							{
								lastRenderPassRenderState = RenderState.TRANSPARENT_ADDITIVE;
								ZU000000507.BlendState = ZU000000498;
							}
							ZU000000507.DepthStencilState = ZU000000495;
							ZU000000507.RasterizerState = ZU000000496;
							if (eachMaterial.ZU000000226.ZU000000222 == EntityType.Model)
							{
								ZU000000507.SamplerStates[0] = ZU000000386;
								isPass3DRenderStates = true;
							}
							else
							{
								ZU000000507.SamplerStates[0] = ZU000000497;
								isPass3DRenderStates = false;
							}
							ZU000000508.Texture = null;
							ZU000000507.Textures[0] = null;
							lastTextureId = 0;
						}
						continue;
					}
				}


				//change blend states if needed
				if (isCustomEffect && lastRenderPassRenderState == RenderState.TRANSPARENT_ALPHA_BLEND && eachMaterial.CustomEffect.customEffectMode == EntityCustomEffectMode.BeforeDefaultEffect)
				{
					// After a BeforeDefaultEffect draw on an alpha item, the default draw switches
					// to additive blending so that it adds over the custom result.
					lastRenderPassRenderState = RenderState.TRANSPARENT_ADDITIVE;
					ZU000000507.BlendState = ZU000000498;
				}

				//draw the entity
				if (eachMaterial.ZU000000225 == EntityType.Model)
				{
					// A model is drawn twice, first culling counter-clockwise faces and then
					// clockwise faces, so both sides draw in two separate passes. The culling left
					// set afterwards is CullClockwise, and isPass2D = false makes the next plane
					// set CullNone again.
					ZU000000507.RasterizerState = RasterizerState.CullCounterClockwise;
					DrawPass(matDrawPass, meshVertices);
					ZU000000507.RasterizerState = RasterizerState.CullClockwise;
					DrawPass(matDrawPass, meshVertices);
					isPass2D = false;
				}
				else if (eachMaterial.ZU000000225 == EntityType.Billboard || eachMaterial.ZU000000225 == EntityType.Quad || eachMaterial.ZU000000225 == EntityType.Particles)
				{
					// Planes use no culling. isPass2D records that it is already set.
					if (!isPass2D)
					{
						ZU000000507.RasterizerState = RasterizerState.CullNone;
                        isPass2D = true;
					}
					DrawPass(matDrawPass, null);
				}

				else throw (new Exception("Alpha blend rendering : Unknown entity type"));

				// A second texture layer is drawn additively, unlit and without culling, over the
				// first.
				if (isHaveTexture1Content)
				{
					if (lastRenderPassRenderState != RenderState.TRANSPARENT_ADDITIVE)
					{
						lastRenderPassRenderState = RenderState.TRANSPARENT_ADDITIVE;
						ZU000000507.BlendState = ZU000000498;
					}

					ZU000000508.LightingEnabled = false;
					ApplyTexture(eachMaterial, ref lastTextureId, ref lastTextureIndex, ref lastTextureAnimFrame, 1);

					if (!isPass2D)
					{
						ZU000000507.RasterizerState = RasterizerState.CullNone;
						isPass2D = true;
					}

                    // For plane entities DrawPass ignores meshVertices and draws the bound quad.
                    DrawPass(matDrawPass, meshVertices);
				}
				

				// AfterDefaultEffect draws the custom effect additively after the default layers.
				if (isCustomEffect && eachMaterial.CustomEffect.customEffectMode == EntityCustomEffectMode.AfterDefaultEffect)
				{
					if (lastRenderPassRenderState != RenderState.TRANSPARENT_ADDITIVE)
					{
						lastRenderPassRenderState = RenderState.TRANSPARENT_ADDITIVE;
						ZU000000507.BlendState = ZU000000498;
					}
					if (eachMaterial.ZU000000225 == EntityType.Model)
					{
                        DrawCustomEffect(matDrawPass, eachMaterial.ZU000000418.presetIndex, meshVertices._primitiveType, meshVertices._primitiveCount, pElapseTimeMs);
					}
					else
					{
						DrawCustomEffect(matDrawPass, 0, PrimitiveType.TriangleList, 2, pElapseTimeMs);
					}
				}

				// Same revert as in the Exclusive branch, applied after the item's full draw when
				// the custom effect asks for it.
				if (isCustomEffect && eachMaterial.CustomEffect.revertRenderStateAfterDraw)
				{
					if (lastRenderPassRenderState == RenderState.TRANSPARENT_ALPHA_BLEND) 
					{
						lastRenderPassRenderState = RenderState.TRANSPARENT_ALPHA_BLEND;
						ZU000000507.BlendState = ZU000000522;
					}
					else if (lastRenderPassRenderState == RenderState.TRANSPARENT_ADDITIVE) 
					{
						lastRenderPassRenderState = RenderState.TRANSPARENT_ADDITIVE;
						ZU000000507.BlendState = ZU000000498;
					}
					ZU000000507.DepthStencilState = ZU000000495;
					ZU000000507.RasterizerState = ZU000000496;
					if (eachMaterial.ZU000000226.ZU000000222 == EntityType.Model)
					{
						ZU000000507.SamplerStates[0] = ZU000000386;
						isPass3DRenderStates = true;
					}
					else
					{
						ZU000000507.SamplerStates[0] = ZU000000497;
						isPass3DRenderStates = false;
					}
					ZU000000508.Texture = null;
					ZU000000507.Textures[0] = null;
					lastTextureId = 0;
				}
			}
		}

		/// <summary>
		/// Draws the additive list with depth testing but no depth writes, no culling and additive
		/// blending. The flow per item matches the alpha pass, but blending stays additive
		/// throughout.
		/// </summary>
		private void DrawAdditivePasses(float pElapseTimeMs)
		{
			// An empty list draws nothing and changes no device state.
			if (!(additivePassList.Count > 0)) return;

			bool isAndroidPlatform = ZGLOBAL._DeviceSetting.devicePlatform == DevicePlatform.Android;
			bool isCustomEffect = false;
			bool isHaveTexture1Content = false;
			
			uint lastTextureId = 0;
			int lastTextureIndex = 0, lastTextureAnimFrame = 0;

			// Starts at 0, so the first item sets its ambient colour whichever mode it uses.
			int lastSetDirectLayerIndex = 0;

			MeshVertices meshVertices = null;
			Material eachMaterial = null;
			uint lastModelMeshVerticiesId = 0;
			int lastModelMeshVerticiesAnimIndex = 0, lastModelMeshVerticiesLodIndex = 0;


			ZU000000508.AmbientLightColor = whiteAmbientColor;
			ZU000000507.DepthStencilState = ZU000000495;
            ZU000000507.RasterizerState = ZU000000496;
			ZU000000507.BlendState = ZU000000498;
			ZU000000507.SamplerStates[0] = ZU000000497;

			bool isPass3DRenderStates = false;
			foreach (MatDrawPass matDrawPass in additivePassList)
			{
				eachMaterial = matDrawPass.material;
				if (eachMaterial == null || eachMaterial.ZU000000106) continue;
				
				if (eachMaterial.ZU000000225 == EntityType.Model && eachMaterial.ZU000000418 == null) continue;

				// Items whose owner is null or has ZU000000106 set are skipped, as are fogged ones
				// beyond fogStart just below.
				if (eachMaterial.ZU000000226 == null || eachMaterial.ZU000000226.ZU000000106) continue;

				if (ZU000000238.Fog.enabled && eachMaterial.affectedByFog)
				{
					if (Vector3.Distance(matDrawPass.material.ZU000000226.Position(), ZU000000512.Position()) > ZU000000238.Fog.fogStart) continue;
				}

				if (eachMaterial.ZU000000225 == EntityType.Model)
				{
					if (!isPass3DRenderStates)
					{
						isPass3DRenderStates = true;
						ZU000000507.SamplerStates[0] = ZU000000386;
					}
				}
				else
				{
					if (isPass3DRenderStates)
					{
						isPass3DRenderStates = false;
						ZU000000507.SamplerStates[0] = ZU000000497;
					}
				}

				isCustomEffect = eachMaterial.CustomEffect.customEffectContent != null && eachMaterial.CustomEffect.enabled;
				isHaveTexture1Content = eachMaterial.textureContent1 != null;

				if (!isCustomEffect || (isCustomEffect && eachMaterial.CustomEffect.customEffectMode != EntityCustomEffectMode.Exclusive))
				{
					ApplyTexture(eachMaterial, ref lastTextureId, ref lastTextureIndex, ref lastTextureAnimFrame, 0);
					ApplyLighting(ref lastSetDirectLayerIndex, eachMaterial);
				}

				if (eachMaterial.ZU000000225 == EntityType.Model)
				{
					ApplyModelMesh(eachMaterial.ZU000000418, ref meshVertices, ref lastModelMeshVerticiesAnimIndex, ref lastModelMeshVerticiesId, ref lastModelMeshVerticiesLodIndex);
				}
				else
				{
					// Resetting all three mesh trackers makes the next model bind its mesh again
					// after the quad buffer was bound.
					ApplyPlaneEntity(matDrawPass);
					lastModelMeshVerticiesId = 0;
					lastModelMeshVerticiesLodIndex = 0;
					lastModelMeshVerticiesAnimIndex = 0;
				}

				//render current custom effect
				if (isCustomEffect && (eachMaterial.CustomEffect.customEffectMode == EntityCustomEffectMode.BeforeDefaultEffect || eachMaterial.CustomEffect.customEffectMode == EntityCustomEffectMode.Exclusive))
				{
					if (eachMaterial.ZU000000225 == EntityType.Model)
					{
                        DrawCustomEffect(matDrawPass, eachMaterial.ZU000000418.presetIndex, meshVertices._primitiveType, meshVertices._primitiveCount, pElapseTimeMs);
					}
					else
					{
						DrawCustomEffect(matDrawPass, 0, PrimitiveType.TriangleList, 2, pElapseTimeMs);
					}
					if (eachMaterial.CustomEffect.customEffectMode == EntityCustomEffectMode.Exclusive)
					{
						//revert render states
						if (eachMaterial.CustomEffect.revertRenderStateAfterDraw)
						{
							// The Exclusive revert restores the additive starting states and picks
							// the sampler by this material's own entity type.
							ZU000000507.DepthStencilState = ZU000000495;
							ZU000000507.RasterizerState = ZU000000496;
							ZU000000507.BlendState = ZU000000498;
							if (eachMaterial.ZU000000225 == EntityType.Model)
							{
								ZU000000507.SamplerStates[0] = ZU000000386;
								isPass3DRenderStates = true;
							}
							else
							{
								ZU000000507.SamplerStates[0] = ZU000000497;
								isPass3DRenderStates = false;
							}
							ZU000000508.Texture = null;
							ZU000000507.Textures[0] = null;
							lastTextureId = 0;
						}
						continue;
					}
				}
				// After a BeforeDefaultEffect draw, additive blending is set again in case the
				// custom effect changed it.
				if (isCustomEffect && eachMaterial.CustomEffect.customEffectMode == EntityCustomEffectMode.BeforeDefaultEffect)
				{
					ZU000000507.BlendState = ZU000000498;
				}
				


				// The first texture layer is drawn. A second layer, if present, is added unlit
				// with per-pixel lighting off.
				DrawPass(matDrawPass, meshVertices);
				if (isHaveTexture1Content)
				{
					ZU000000508.LightingEnabled = ZU000000508.PreferPerPixelLighting = false;
					ApplyTexture(eachMaterial, ref lastTextureId, ref lastTextureIndex, ref lastTextureAnimFrame, 1);
					DrawPass(matDrawPass, meshVertices);
				}
				

				// AfterDefaultEffect draws the custom effect on top. Planes use a two-triangle
				// TriangleList.
				if (isCustomEffect && eachMaterial.CustomEffect.customEffectMode == EntityCustomEffectMode.AfterDefaultEffect)
				{
					if (eachMaterial.ZU000000225 == EntityType.Model) DrawCustomEffect(matDrawPass, eachMaterial.ZU000000418.presetIndex, meshVertices._primitiveType, meshVertices._primitiveCount, pElapseTimeMs); 
					else DrawCustomEffect(matDrawPass, 0, PrimitiveType.TriangleList, 2, pElapseTimeMs);
				}
				
				// A custom effect asking for a revert resets the additive starting states and the
				// sampler for this material's entity type, and clears the texture.
				if (isCustomEffect && eachMaterial.CustomEffect.revertRenderStateAfterDraw)
				{
					ZU000000507.DepthStencilState = ZU000000495;
					ZU000000507.RasterizerState = ZU000000496;
					ZU000000507.BlendState = ZU000000498;
					if (eachMaterial.ZU000000225 == EntityType.Model)
					{
						ZU000000507.SamplerStates[0] = ZU000000386;
						isPass3DRenderStates = true;
					}
					else
					{
						ZU000000507.SamplerStates[0] = ZU000000497;
						isPass3DRenderStates = false;
					}
					ZU000000508.Texture = null;
					ZU000000507.Textures[0] = null;
					lastTextureId = 0;
				}
			}
		}

		/// <summary>
		/// Applies each pass of the effect's current technique and draws. Models draw the primitive
		/// type and count of the given mesh vertices. Billboards, quads and particles draw two
		/// strip triangles from the bound quad. Other entity types draw nothing.
		/// </summary>
		private void DrawPass(MatDrawPass pDrawPass, MeshVertices pMeshVertices)
		{
			// Models depend on ApplyModelMesh having bound pMeshVertices' buffer and set World
			// beforehand.
			if (pDrawPass.material.ZU000000225 == EntityType.Model)
			{
				foreach (EffectPass pass in ZU000000508.CurrentTechnique.Passes)
				{
					pass.Apply();
					ZU000000507.DrawPrimitives(pMeshVertices._primitiveType, 0, pMeshVertices._primitiveCount);
				}
			}
			else if (pDrawPass.material.ZU000000225 == EntityType.Billboard)
			{
				// Two strip triangles cover the four quad vertices bound by ApplyPlaneEntity.
				foreach (EffectPass pass in ZU000000508.CurrentTechnique.Passes)
				{
					pass.Apply();
					ZU000000507.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
				}
			}
			else if (pDrawPass.material.ZU000000225 == EntityType.Quad)
			{
				foreach (EffectPass pass in ZU000000508.CurrentTechnique.Passes)
				{
					pass.Apply();
					ZU000000507.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
				}
			}
			else if (pDrawPass.material.ZU000000225 == EntityType.Particles)
			{
				// The particle's opacity replaces the material opacity that ApplyLighting set, so
				// each particle fades on its own. The item must carry a particle here.
				ZU000000508.Alpha = pDrawPass.particle.opacity;
				foreach (EffectPass pass in ZU000000508.CurrentTechnique.Passes)
				{
					pass.Apply();
					
					ZU000000507.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
				}
			}
		}

        /// <summary>
        /// Draws with the material's own Effect instead of the BasicEffect. It binds a base
        /// texture, then applies each chosen technique pass drawPasses times, calling
        /// effectParamsDelegate before each apply with the repeat index so the caller can change
        /// parameters between repeats.
        /// </summary>
        private void DrawCustomEffect(MatDrawPass pDrawPass, int pMeshGroupIndex, PrimitiveType pPrimitiveType, int pPrimitiveCount, float pElapseTimeMs)
		{
			Material eachMaterial = pDrawPass.material;
			Texture2D matCustomEffectBaseTexture2D = null;
			// drawPasses values of 0 or below are treated as 1, so each pass draws at least once.
			int drawPassLength = eachMaterial.CustomEffect.drawPasses > 1 ? eachMaterial.CustomEffect.drawPasses : 1;
			Effect customEffect = eachMaterial.CustomEffect.customEffectContent.effect;
			EntityType entityType = eachMaterial.ZU000000225;

			// Base texture priority: the custom effect's working texture, then layer 0's image at
			// the current animation frame, then the default gray texture.
			if (eachMaterial.CustomEffect.customEffectContent != null && eachMaterial.CustomEffect.customEffectContent.workingTexture2D != null)
			{
				ZU000000507.Textures[0] = matCustomEffectBaseTexture2D = eachMaterial.CustomEffect.customEffectContent.workingTexture2D;
			}
			else
			{
				// The frame index is clamped to the last image. Example: frame 7 with 5 images
				// uses index 4.
				if (eachMaterial.textureContent0 != null && eachMaterial.textureContent0.textureTypeCon[System.Math.Min(eachMaterial.ZU000000241.ZU000000403, eachMaterial.textureContent0.textureTypeCon.Length - 1)] != null)
				{
					ZU000000507.Textures[0] = matCustomEffectBaseTexture2D = (Texture2D)eachMaterial.textureContent0.textureTypeCon[System.Math.Min(eachMaterial.ZU000000241.ZU000000403, eachMaterial.textureContent0.textureTypeCon.Length - 1)];
				}
				else
				{
					ZU000000507.Textures[0] = matCustomEffectBaseTexture2D = ZGLOBAL._DefaultTextureGray;
				}
			}

			// With no technique names given, every technique of the effect is drawn in its own
			// order.
			if (eachMaterial.CustomEffect.techniques == null)
			{
				foreach (EffectTechnique technique in customEffect.Techniques)
				{
					foreach (EffectPass pass in technique.Passes)
					{
						for (int passIndex = 0; passIndex < drawPassLength; passIndex++)
						{
							// Called before each pass.Apply so that the parameters it sets take
							// effect in that apply.
							if (eachMaterial.CustomEffect.effectParamsDelegate != null)
							{
                                eachMaterial.CustomEffect.effectParamsDelegate(passIndex, customEffect, matCustomEffectBaseTexture2D, eachMaterial.ZU000000226, pMeshGroupIndex, ZGLOBAL._Camera, pElapseTimeMs, eachMaterial.CustomEffect.effectObjectTag);
							}
							pass.Apply();

							if (entityType == EntityType.Model)
							{
								ZU000000507.DrawPrimitives(pPrimitiveType, 0, pPrimitiveCount);
							}
                            else if (entityType == EntityType.Billboard)
							{
                                ZU000000507.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                            }
                            else if (entityType == EntityType.Quad)
							{
                                ZU000000507.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                            }
                            else if (entityType == EntityType.Particles)
							{
                                ZU000000507.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                            }
						}
					}
				}
			}
			else
			{
				// With names given, techniques draw in the listed order. A name listed twice draws
				// twice, and a name with no matching technique draws nothing.
				for (int techIndex = 0; techIndex < eachMaterial.CustomEffect.techniques.Length; techIndex++)
				{
					foreach (EffectTechnique technique in customEffect.Techniques)
					{
						// The names are compared with string equality, so case must match.
						if (technique.Name != eachMaterial.CustomEffect.techniques[techIndex]) continue;

						foreach (EffectPass pass in technique.Passes)
						{
							for (int passIndex = 0; passIndex < drawPassLength; passIndex++)
							{
								if (eachMaterial.CustomEffect.effectParamsDelegate != null)
								{
                                    eachMaterial.CustomEffect.effectParamsDelegate(passIndex, customEffect, matCustomEffectBaseTexture2D, eachMaterial.ZU000000226, pMeshGroupIndex, ZGLOBAL._Camera, pElapseTimeMs, eachMaterial.CustomEffect.effectObjectTag);
								}
								pass.Apply();

								if (entityType == EntityType.Model)
								{
									ZU000000507.DrawPrimitives(pPrimitiveType, 0, pPrimitiveCount);
								}
                                else if (entityType == EntityType.Billboard)
								{
                                    ZU000000507.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                                }
                                else if (entityType == EntityType.Quad)
								{
                                    ZU000000507.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                                }
                                else if (entityType == EntityType.Particles)
								{
                                    ZU000000507.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                                }
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets World from the model on every call, then binds the group's vertex buffer unless the
		/// same mesh uid, LOD and animation index are already bound. Non-animated groups and baked
		/// animations reuse the binding. Other animated groups bind again because their vertices
		/// are read from lastVertices.
		/// </summary>
		private void ApplyModelMesh(ModelMeshGroup pMeshGroup, ref MeshVertices pMeshVertices, ref int pLastAnimIndex, ref uint pLastMeshId, ref int pLastLodIndex)
		{
			ZU000000508.World = pMeshGroup.model.ZU000000012;

			// Non-animated models always use frame 0. Animated ones use the animation's current
			// frame index.
			int animIndex = !pMeshGroup.model.ZU000000116 ? 0 : pMeshGroup.model.Animation.ZU000000403;
			// A full match with the trackers means this buffer is already on the device. A
			// mismatch records the new uid, LOD and animation index for the next call.
			if (pLastMeshId == pMeshGroup.meshGroup._uid && pLastLodIndex == pMeshGroup.meshGroup.ZU000000047 && pLastAnimIndex == animIndex)
            {
                if (pMeshGroup.model.ZU000000116)
                {
                    if (pMeshGroup.model.ZU000000414.isBakedAnimation)
                    {
                        return;
                    }
                }
                else return;
            }
			else
			{
				pLastMeshId = pMeshGroup.meshGroup._uid;
				pLastLodIndex = pMeshGroup.meshGroup.ZU000000047;
				pLastAnimIndex = animIndex;
			}

            // When ZU000000414 is animated and not baked, the group's lastVertices are used.
            // Otherwise the vertices of the frame at animIndex in _frames are used.
            if (pMeshGroup.model.ZU000000414.ZU000000116 && !pMeshGroup.model.ZU000000414.isBakedAnimation)
            {
                pMeshVertices = pMeshGroup.lastVertices;
                ZU000000507.SetVertexBuffer(pMeshVertices._vertexBuffer);
            }
            else
            {
                pMeshVertices = pMeshGroup.meshGroup._frames[animIndex].ZU000000074;
                ZU000000507.SetVertexBuffer(pMeshVertices._vertexBuffer);
            }
			// The model buffer has replaced the quad buffer, so the next plane must bind it again.
			ZU000000511 = false;
		}

		/// <summary>
		/// Sets World for a plane entity and binds the quad buffer only when ZU000000511 shows it
		/// is not already bound. Quads and billboards use the entity matrix. Particles use their
		/// own matrix and colour.
		/// </summary>
		private void ApplyPlaneEntity(MatDrawPass pDrawPass)
		{
            if (pDrawPass.material.ZU000000226.ZU000000222 == EntityType.Quad)
            {
                ZU000000508.World = pDrawPass.material.ZU000000226.ZU000000012;
                if (!ZU000000511)
                {
                    ZU000000507.SetVertexBuffer(ZU000000510);
                    ZU000000511 = true;
                }
            }
            else if (pDrawPass.material.ZU000000226.ZU000000222 == EntityType.Billboard)
            {
                ZU000000508.World = pDrawPass.material.ZU000000226.ZU000000012;
                if (!ZU000000511)
                {
                    ZU000000507.SetVertexBuffer(ZU000000510);
                    ZU000000511 = true;
                }
            }
			else if (pDrawPass.material.ZU000000226.ZU000000222 == EntityType.Particles)
			{
				if (pDrawPass.particle != null)
				{
					ZU000000508.World = pDrawPass.particle.worldMatrix;
					// Called after ApplyLighting, so the particle's colour overrides the
					// material's diffuse colour for this draw.
					ZU000000508.DiffuseColor = pDrawPass.particle.ZU000000177.ToVector3();
					if (!ZU000000511)
					{
						ZU000000507.SetVertexBuffer(ZU000000510);
						ZU000000511 = true;
					}
				}
				else
                {
                    ZU000000508.World = pDrawPass.material.ZU000000226.ZU000000012;
                    // A particle item without a particle unbinds the vertex buffer and clears the
                    // flag, so the next plane binds the quad again.
                    ZU000000507.SetVertexBuffer(null);
					ZU000000511 = false;
				}
			}
			else ZU000000511 = false;
		}

		/// <summary>
		/// pLastAmbientMode caches which ambient the effect holds: 1 for the environment ambient, 2
		/// for white. The colour is written only when the mode changes. Example: two
		/// ambient-affected materials in a row set it once. Every other lighting, material and fog
		/// value is written on each call.
		/// </summary>
		private void ApplyLighting(ref int pLastAmbientMode, Material pMaterial)
		{
			ZU000000508.LightingEnabled = pMaterial.enabledLighting;
			ZU000000508.PreferPerPixelLighting = pMaterial.usePerPixelLighting;
			// Each directional light is on only when the environment light is enabled and the
			// material opts into that light. Unlit materials turn all three off.
			if (ZU000000508.LightingEnabled)
			{
				ZU000000508.DirectionalLight0.Enabled = ZU000000238.DirectionalLightMngr.DirLight1.enable && pMaterial.affectedByDirectionalLight1;
				ZU000000508.DirectionalLight1.Enabled = ZU000000238.DirectionalLightMngr.DirLight2.enable && pMaterial.affectedByDirectionalLight2;
				ZU000000508.DirectionalLight2.Enabled = ZU000000238.DirectionalLightMngr.DirLight3.enable && pMaterial.affectedByDirectionalLight3;
			}
			else
			{
				ZU000000508.DirectionalLight0.Enabled = false;
				ZU000000508.DirectionalLight1.Enabled = false;
				ZU000000508.DirectionalLight2.Enabled = false;
			}

			if (pMaterial.affectedByAmbientLighting)
			{
				if (pLastAmbientMode != 1)
				{
					ZU000000508.AmbientLightColor = ZGLOBAL._D3DManager.ZU000000238.ambientLightColor;
					pLastAmbientMode = 1;
				}
			}
			else
			{
				if (pLastAmbientMode != 2)
				{
					ZU000000508.AmbientLightColor = whiteAmbientColor;
					pLastAmbientMode = 2;
				}
			}

			// The material's colours and opacity go into the effect for each item. For particles,
			// DrawPass and ApplyPlaneEntity override Alpha and DiffuseColor later.
			ZU000000508.DiffuseColor = pMaterial.diffuseColor;
			ZU000000508.EmissiveColor = pMaterial.emissiveColor;
			ZU000000508.SpecularColor = pMaterial.specularColor;
			ZU000000508.SpecularPower = pMaterial.specularPower;
			ZU000000508.Alpha = pMaterial.Opacity;
			// Fog applies only when the environment fog is on and the material is affected by fog.
			ZU000000508.FogEnabled = ZGLOBAL._D3DManager.ZU000000238.Fog.enabled && pMaterial.affectedByFog;
		}

		/// <summary>
		/// Binds layer 0 or layer 1 of the material to texture slot 0 and to the effect, skipping
		/// the bind when the same content id, image index and animation frame are already bound.
		/// The three trackers are updated to whatever was bound. A reset to 0 makes the next call
		/// bind again.
		/// </summary>
		private void ApplyTexture(Material pMaterial, ref uint pLastTextureId, ref int pLastTextureIndex, ref int pLastAnimFrame, int pLayer)
		{
			TextureContent textureContent = pLayer == 0 ? pMaterial.textureContent0 : pMaterial.textureContent1;
			EntityTextureAnimation textureAnimation = pLayer == 0 ? pMaterial.Texture0Anim : pMaterial.Texture1Anim;
			int lastTextureIndex = pLayer == 0 ? pMaterial.textureContent0Index : pMaterial.textureContent1Index;

			// Missing or destroyed content binds the default gray texture and resets the trackers.
			if (textureContent == null || textureContent.IsDestroyed)
			{
				ZU000000507.Textures[0] = ZU000000508.Texture = ZGLOBAL._DefaultTextureGray;
				pLastTextureId = 0;
				pLastTextureIndex = 0;
				pLastAnimFrame = 0;
			}
			else
			{
				// A negative frame on an animated texture is reset to 0 in both the animation and
				// the tracker.
				if (textureAnimation.IsAnimated && textureAnimation.ZU000000403 < 0) textureAnimation.ZU000000403 = pLastAnimFrame = 0;
				// The same content, index and frame as the last bind means the device already
				// holds this texture.
				if (pLastTextureId == textureContent.ZU000000020 && pLastTextureIndex == lastTextureIndex && pLastAnimFrame == textureAnimation.ZU000000403)
				{
					return;
				}
				pLastTextureId = textureContent.ZU000000020;
				pLastTextureIndex = lastTextureIndex;
				pLastAnimFrame = textureAnimation.ZU000000403;

				// A custom effect's working texture takes priority. Zeroing the trackers forces
				// the next item to bind its own texture.
				if (pMaterial.CustomEffect.customEffectContent != null && pMaterial.CustomEffect.customEffectContent.workingTexture2D != null)
				{
					ZU000000507.Textures[0] = ZU000000508.Texture = pMaterial.CustomEffect.customEffectContent.workingTexture2D;
					pLastTextureId = 0;
					pLastTextureIndex = 0;
					pLastAnimFrame = 0;
				}
				else if (textureContent._isAnimated) //animated texture
				{
					// Frames past the image count show the last image. Example: 4 images and frame
					// 6 bind index 3 and record 3 as the last frame.
					if (textureAnimation.ZU000000403 < textureContent._imageCount)
					{
						ZU000000507.Textures[0] = ZU000000508.Texture = (Texture2D)textureContent.textureTypeCon[textureAnimation.ZU000000403];
					}
					else
					{
						ZU000000507.Textures[0] = ZU000000508.Texture = (Texture2D)textureContent.textureTypeCon[textureContent.textureTypeCon.Length - 1];
						pLastAnimFrame = textureContent.textureTypeCon.Length - 1;
					}
				}
				else if (lastTextureIndex > 0 && lastTextureIndex < textureContent.textureTypeCon.Length)
				{
					// Static textures use the material's index when it lies in 1 to length - 1.
					// Index 0 or an out-of-range index falls back to image 0.
					ZU000000507.Textures[0] = ZU000000508.Texture = (Texture2D)textureContent.textureTypeCon[lastTextureIndex];
					pLastTextureIndex = lastTextureIndex;
				}
				else
				{
					ZU000000507.Textures[0] = ZU000000508.Texture = (Texture2D)textureContent.textureTypeCon[0];
					pLastTextureIndex = 0;
				}
			}
		}

		/// <summary>
		/// One draw item: a material and, for particle items, the particle it draws. Billboards,
		/// quads and models carry a null particle.
		/// </summary>
		private struct MatDrawPass
		{
			internal Material material;
			internal Particle particle;
			public MatDrawPass(Material pMaterial, Particle pParticle)
			{
				material = pMaterial;
				particle = pParticle;
			}
			internal void Clear()
			{
				material = null;
				particle = null;
			}
		}

		/// <summary>
		/// Steps a texture animation by TickCount milliseconds. ZU000000423 holds the tick when the
		/// next step is due, ZU000000403 the current frame and ZU000000427 the end frame, and
		/// ZU000000428 is the step interval. At the end frame the animation destroys the entity,
		/// hides it, loops from ZU000000426, or sets ZU000000242 false, checked in that order.
		/// </summary>
		internal void UpdateUVMappingFrame(Base3DEntity pBaseEntity, EntityTextureAnimation pTextAnim)
		{
			int tickCount = System.Environment.TickCount;
			// Nothing happens before the due tick, so calling this every frame advances at most
			// one step per interval.
			if (tickCount < pTextAnim.ZU000000423) return;
			// The end handling runs on the step after the end frame is reached, not in the same
			// step.
			if (pTextAnim.ZU000000403 >= pTextAnim.ZU000000427)
			{
				// ZU000000425 is checked first and wins over ZU000000424 and ZU000000091 when
				// several are set.
				if (pTextAnim.ZU000000425)
				{
					pTextAnim.StopAnimating();
					pBaseEntity.Destroy();
				}
				else if (pTextAnim.ZU000000424)
				{
					pTextAnim.StopAnimating();
					pBaseEntity.enable = false;
					pBaseEntity.visible = false;
				}
				else if (pTextAnim.ZU000000091)
				{
					// A loop restarts at frame ZU000000426, and the next step is due one interval
					// later.
					pTextAnim.ZU000000403 = pTextAnim.ZU000000426;
					pTextAnim.ZU000000423 = tickCount + pTextAnim.ZU000000428;
				}
				else
				{
					pTextAnim.ZU000000242 = false;
				}
			}
			else
			{
				// Example: frame 3, end frame 4, interval 100, tick 1000 moves to frame 4 and
				// schedules the next call for 1001. That call runs the end handling instead of
				// waiting a full interval.
				pTextAnim.ZU000000403++;
				if (pTextAnim.ZU000000403 >= pTextAnim.ZU000000427)
					pTextAnim.ZU000000423 = tickCount + 1;
				else
					pTextAnim.ZU000000423 = tickCount + pTextAnim.ZU000000428;
			}
		}
	}
}
