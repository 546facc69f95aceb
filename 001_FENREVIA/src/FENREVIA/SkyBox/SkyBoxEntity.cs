using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.Content.Texture;
using FENREVIA.D3D;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Entity;
using FENREVIA.D3D.Camera;

namespace FENREVIA.SkyBox
{
    public class SkyBoxEntity : Base3DEntity
    {
        #region Internal Properties

        internal int _uid;

        internal VertexPNT[] _frontVertices;

        internal VertexPNT[] _backVertices;

        internal VertexPNT[] _leftVertices;

        internal VertexPNT[] _rightVertices;

        internal VertexPNT[] _topVertices;

        internal VertexPNT[] _bottomVertices;

        internal VertexBuffer _frontBuffer;

        internal VertexBuffer _backBuffer;

        internal VertexBuffer _leftBuffer;

        internal VertexBuffer _rightBuffer;

        internal VertexBuffer _topBuffer;

        internal VertexBuffer _bottomBuffer;

        internal Texture2D _frontTexture;

        internal Texture2D _leftTexture;

        internal Texture2D _backTexture;

        internal Texture2D _rightTexture;

        internal Texture2D _topTexture;

        internal Texture2D _bottomTexture;

        internal bool _destroyed = false;

        private Vector3 _cameraOffset;

        #endregion

        internal bool _positionChanged = true;

        internal bool _scaleChanged = true;

        internal bool _rotationChanged = true;

        internal BasicEffect _effect = null;

        public SkyBoxEntity(TextureContent textureContent)
        {
            ZU000000222 = EntityType.SkyBox;

            //Front
            _frontVertices = new VertexPNT[4];

            _frontVertices[0].Position.X = -1.01f;
            _frontVertices[0].Position.Y = 1.01f;
            _frontVertices[0].Position.Z = 1;

            _frontVertices[0].Normal.X = 0;
            _frontVertices[0].Normal.Y = 0;
            _frontVertices[0].Normal.Z = -1;

            _frontVertices[0].TextureUV.X = 1;
            _frontVertices[0].TextureUV.Y = 0;

            _frontVertices[1].Position.X = 1.01f;
            _frontVertices[1].Position.Y = 1.01f;
            _frontVertices[1].Position.Z = 1;

            _frontVertices[1].Normal.X = 0;
            _frontVertices[1].Normal.Y = 0;
            _frontVertices[1].Normal.Z = -1;

            _frontVertices[1].TextureUV.X = 0;
            _frontVertices[1].TextureUV.Y = 0;

            _frontVertices[2].Position.X = -1;
            _frontVertices[2].Position.Y = -1.01f;
            _frontVertices[2].Position.Z = 1;

            _frontVertices[2].Normal.X = 0;
            _frontVertices[2].Normal.Y = 0;
            _frontVertices[2].Normal.Z = -1;

            _frontVertices[2].TextureUV.X = 1;
            _frontVertices[2].TextureUV.Y = 1;

            _frontVertices[3].Position.X = 1;
            _frontVertices[3].Position.Y = -1.01f;
            _frontVertices[3].Position.Z = 1;

            _frontVertices[3].Normal.X = 0;
            _frontVertices[3].Normal.Y = 0;
            _frontVertices[3].Normal.Z = -1;

            _frontVertices[3].TextureUV.X = 0;
            _frontVertices[3].TextureUV.Y = 1;



            _frontBuffer = new VertexBuffer(ZGLOBAL._3GD, VertexPNT.VertexDeclaration, _frontVertices.Length, BufferUsage.WriteOnly);
            _frontBuffer.SetData(_frontVertices);

            //Back
            _backVertices = new VertexPNT[4];

            _backVertices[0].Position.X = 1.01f;
            _backVertices[0].Position.Y = 1.01f;
            _backVertices[0].Position.Z = -1;

            _backVertices[0].Normal.X = 0;
            _backVertices[0].Normal.Y = 0;
            _backVertices[0].Normal.Z = -1;

            _backVertices[0].TextureUV.X = 1;
            _backVertices[0].TextureUV.Y = 0;

            _backVertices[1].Position.X = -1.01f;
            _backVertices[1].Position.Y = 1.01f;
            _backVertices[1].Position.Z = -1;

            _backVertices[1].Normal.X = 0;
            _backVertices[1].Normal.Y = 0;
            _backVertices[1].Normal.Z = -1;

            _backVertices[1].TextureUV.X = 0;
            _backVertices[1].TextureUV.Y = 0;

            _backVertices[2].Position.X = 1;
            _backVertices[2].Position.Y = -1.01f;
            _backVertices[2].Position.Z = -1;

            _backVertices[2].Normal.X = 0;
            _backVertices[2].Normal.Y = 0;
            _backVertices[2].Normal.Z = -1;

            _backVertices[2].TextureUV.X = 1;
            _backVertices[2].TextureUV.Y = 1;

            _backVertices[3].Position.X = -1;
            _backVertices[3].Position.Y = -1.01f;
            _backVertices[3].Position.Z = -1;

            _backVertices[3].Normal.X = 0;
            _backVertices[3].Normal.Y = 0;
            _backVertices[3].Normal.Z = -1;

            _backVertices[3].TextureUV.X = 0;
            _backVertices[3].TextureUV.Y = 1;



            _backBuffer = new VertexBuffer(ZGLOBAL._3GD, VertexPNT.VertexDeclaration, _backVertices.Length, BufferUsage.WriteOnly);
            _backBuffer.SetData(_backVertices);

            //Left 
            _leftVertices = new VertexPNT[4];

            _leftVertices[0].Position.X = -1;
            _leftVertices[0].Position.Y = 1.01f;
            _leftVertices[0].Position.Z = -1;

            _leftVertices[0].Normal.X = 1;
            _leftVertices[0].Normal.Y = 0;
            _leftVertices[0].Normal.Z = 0;

            _leftVertices[0].TextureUV.X = 1;
            _leftVertices[0].TextureUV.Y = 0;

            _leftVertices[1].Position.X = -1;
            _leftVertices[1].Position.Y = 1.01f;
            _leftVertices[1].Position.Z = 1;

            _leftVertices[1].Normal.X = 1;
            _leftVertices[1].Normal.Y = 0;
            _leftVertices[1].Normal.Z = 0;

            _leftVertices[1].TextureUV.X = 0;
            _leftVertices[1].TextureUV.Y = 0;

            _leftVertices[2].Position.X = -1;
            _leftVertices[2].Position.Y = -1.01f;
            _leftVertices[2].Position.Z = -1;

            _leftVertices[2].Normal.X = 1;
            _leftVertices[2].Normal.Y = 0;
            _leftVertices[2].Normal.Z = 0;

            _leftVertices[2].TextureUV.X = 1;
            _leftVertices[2].TextureUV.Y = 1;

            _leftVertices[3].Position.X = -1;
            _leftVertices[3].Position.Y = -1.01f;
            _leftVertices[3].Position.Z = 1;

            _leftVertices[3].Normal.X = 1;
            _leftVertices[3].Normal.Y = 0;
            _leftVertices[3].Normal.Z = 0;

            _leftVertices[3].TextureUV.X = 0;
            _leftVertices[3].TextureUV.Y = 1;



            _leftBuffer = new VertexBuffer(ZGLOBAL._3GD, VertexPNT.VertexDeclaration, _leftVertices.Length, BufferUsage.WriteOnly);
            _leftBuffer.SetData(_leftVertices);

            //Right
            _rightVertices = new VertexPNT[4];

            _rightVertices[0].Position.X = 1;
            _rightVertices[0].Position.Y = 1.01f;
            _rightVertices[0].Position.Z = 1;

            _rightVertices[0].Normal.X = -1;
            _rightVertices[0].Normal.Y = 0;
            _rightVertices[0].Normal.Z = 0;

            _rightVertices[0].TextureUV.X = 1;
            _rightVertices[0].TextureUV.Y = 0;

            _rightVertices[1].Position.X = 1;
            _rightVertices[1].Position.Y = 1.01f;
            _rightVertices[1].Position.Z = -1;

            _rightVertices[1].Normal.X = -1;
            _rightVertices[1].Normal.Y = 0;
            _rightVertices[1].Normal.Z = 0;

            _rightVertices[1].TextureUV.X = 0;
            _rightVertices[1].TextureUV.Y = 0;

            _rightVertices[2].Position.X = 1;
            _rightVertices[2].Position.Y = -1.01f;
            _rightVertices[2].Position.Z = 1;

            _rightVertices[2].Normal.X = -1;
            _rightVertices[2].Normal.Y = 0;
            _rightVertices[2].Normal.Z = 0;

            _rightVertices[2].TextureUV.X = 1;
            _rightVertices[2].TextureUV.Y = 1;

            _rightVertices[3].Position.X = 1;
            _rightVertices[3].Position.Y = -1.01f;
            _rightVertices[3].Position.Z = -1;

            _rightVertices[3].Normal.X = -1;
            _rightVertices[3].Normal.Y = 0;
            _rightVertices[3].Normal.Z = 0;

            _rightVertices[3].TextureUV.X = 0;
            _rightVertices[3].TextureUV.Y = 1;



            _rightBuffer = new VertexBuffer(ZGLOBAL._3GD, VertexPNT.VertexDeclaration, _rightVertices.Length, BufferUsage.WriteOnly);
            _rightBuffer.SetData(_rightVertices);

            //Top
            _topVertices = new VertexPNT[4];

            _topVertices[0].Position.X = -1.01f;
            _topVertices[0].Position.Y = 1;
            _topVertices[0].Position.Z = -1.01f;

            _topVertices[0].Normal.X = 0;
            _topVertices[0].Normal.Y = -1;
            _topVertices[0].Normal.Z = 0;

            _topVertices[0].TextureUV.X = 1;
            _topVertices[0].TextureUV.Y = 0;

            _topVertices[1].Position.X = 1.01f;
            _topVertices[1].Position.Y = 1;
            _topVertices[1].Position.Z = -1.01f;

            _topVertices[1].Normal.X = 0;
            _topVertices[1].Normal.Y = -1;
            _topVertices[1].Normal.Z = 0;

            _topVertices[1].TextureUV.X = 0;
            _topVertices[1].TextureUV.Y = 0;

            _topVertices[2].Position.X = -1.01f;
            _topVertices[2].Position.Y = 1;
            _topVertices[2].Position.Z = 1.01f;

            _topVertices[2].Normal.X = 0;
            _topVertices[2].Normal.Y = -1;
            _topVertices[2].Normal.Z = 0;

            _topVertices[2].TextureUV.X = 1;
            _topVertices[2].TextureUV.Y = 1;

            _topVertices[3].Position.X = 1.01f;
            _topVertices[3].Position.Y = 1;
            _topVertices[3].Position.Z = 1.01f;

            _topVertices[3].Normal.X = 0;
            _topVertices[3].Normal.Y = -1;
            _topVertices[3].Normal.Z = 0;

            _topVertices[3].TextureUV.X = 0;
            _topVertices[3].TextureUV.Y = 1;



            _topBuffer = new VertexBuffer(ZGLOBAL._3GD, VertexPNT.VertexDeclaration, _topVertices.Length, BufferUsage.WriteOnly);
            _topBuffer.SetData(_topVertices);

            //Bottom
            _bottomVertices = new VertexPNT[4];

            _bottomVertices[0].Position.X = -1;
            _bottomVertices[0].Position.Y = -1;
            _bottomVertices[0].Position.Z = 1;

            _bottomVertices[0].Normal.X = 0;
            _bottomVertices[0].Normal.Y = 1;
            _bottomVertices[0].Normal.Z = 0;

            _bottomVertices[0].TextureUV.X = 1;
            _bottomVertices[0].TextureUV.Y = 0;

            _bottomVertices[1].Position.X = 1;
            _bottomVertices[1].Position.Y = -1;
            _bottomVertices[1].Position.Z = 1;

            _bottomVertices[1].Normal.X = 0;
            _bottomVertices[1].Normal.Y = 1;
            _bottomVertices[1].Normal.Z = 0;

            _bottomVertices[1].TextureUV.X = 0;
            _bottomVertices[1].TextureUV.Y = 0;

            _bottomVertices[2].Position.X = -1;
            _bottomVertices[2].Position.Y = -1;
            _bottomVertices[2].Position.Z = -1;

            _bottomVertices[2].Normal.X = 0;
            _bottomVertices[2].Normal.Y = 1;
            _bottomVertices[2].Normal.Z = 0;

            _bottomVertices[2].TextureUV.X = 1;
            _bottomVertices[2].TextureUV.Y = 1;

            _bottomVertices[3].Position.X = 1;
            _bottomVertices[3].Position.Y = -1;
            _bottomVertices[3].Position.Z = -1;

            _bottomVertices[3].Normal.X = 0;
            _bottomVertices[3].Normal.Y = 1;
            _bottomVertices[3].Normal.Z = 0;

            _bottomVertices[3].TextureUV.X = 0;
            _bottomVertices[3].TextureUV.Y = 1;



            _bottomBuffer = new VertexBuffer(ZGLOBAL._3GD, VertexPNT.VertexDeclaration, _bottomVertices.Length, BufferUsage.WriteOnly);
            _bottomBuffer.SetData(_bottomVertices);

            if (textureContent == null || textureContent.textureTypeCon.Length < 1 || textureContent.textureTypeCon[0] == null) _frontTexture = ZGLOBAL._DefaultTextureGray;
            else _frontTexture = (Texture2D)textureContent.textureTypeCon[0];

            if (textureContent == null || textureContent.textureTypeCon.Length < 2 || textureContent.textureTypeCon[1] == null) _backTexture = ZGLOBAL._DefaultTextureYellow;
            else _backTexture = (Texture2D)textureContent.textureTypeCon[1];

            if (textureContent == null || textureContent.textureTypeCon.Length < 3 || textureContent.textureTypeCon[2] == null) _leftTexture = ZGLOBAL._DefaultTextureGreen;
            else _leftTexture = (Texture2D)textureContent.textureTypeCon[2];

            if (textureContent == null || textureContent.textureTypeCon.Length < 4 || textureContent.textureTypeCon[3] == null) _rightTexture = ZGLOBAL._DefaultTextureRed;
            else _rightTexture = (Texture2D)textureContent.textureTypeCon[3];

            if (textureContent == null || textureContent.textureTypeCon.Length < 5 || textureContent.textureTypeCon[4] == null) _topTexture = ZGLOBAL._DefaultTextureWhite;
            else _topTexture = (Texture2D)textureContent.textureTypeCon[4];

            if (textureContent == null || textureContent.textureTypeCon.Length < 6 || textureContent.textureTypeCon[5] == null) _bottomTexture = ZGLOBAL._DefaultTextureBlack;
            else _bottomTexture = (Texture2D)textureContent.textureTypeCon[5];

            _cameraOffset = Vector3.Zero;

            float l_size = ZGLOBAL._Camera.farPlane/ 2f;

            Scale(l_size, l_size, l_size);

            Position(ZGLOBAL._Camera.ZU000000035);

            _effect = new BasicEffect(ZGLOBAL._3GD);
        }

        internal void ReleaseSkyBox()
        {
            if (_destroyed) return;

            enable = false;
            visible = false;

            if (_frontBuffer != null) { _frontBuffer.Dispose(); _frontBuffer = null; }
            if (_backBuffer != null) { _backBuffer.Dispose(); _backBuffer = null; }
            if (_leftBuffer != null) { _leftBuffer.Dispose(); _leftBuffer = null; }
            if (_rightBuffer != null) { _rightBuffer.Dispose(); _rightBuffer = null; }
            if (_topBuffer != null) { _topBuffer.Dispose(); _topBuffer = null; }
            if (_bottomBuffer != null) { _bottomBuffer.Dispose(); _bottomBuffer = null; }

            _frontVertices = null;
            _backVertices = null;
            _leftVertices = null;
            _rightVertices = null;
            _topVertices = null;
            _bottomVertices = null;

            _frontTexture = null;
            _leftTexture = null;
            _backTexture = null;
            _rightTexture = null;
            _topTexture = null;
            _bottomTexture = null;

            if (_effect != null) { _effect.Dispose(); _effect = null; }

            _destroyed = true;
        }
        
        internal override void ZU000000181()
        {
            _positionChanged = true;
            UpdateSkyBoxMatrix();
        }
        internal override void ZU000000182()
        {
            _scaleChanged = true;
            UpdateSkyBoxMatrix();
        }
        internal override void ZU000000183()
        {
            _rotationChanged = true;
            UpdateSkyBoxMatrix();
        }

        internal void UpdateSkyBoxMatrix()
        {
            if (enable == false) return;

            if (_positionChanged)
            {
                if (ZU000000035 != ZGLOBAL._Camera.ZU000000035) ZU000000035 = ZGLOBAL._Camera.ZU000000035 + _cameraOffset;

                Matrix.CreateTranslation(ref ZU000000035, out ZU000000233);
            }
            if (_scaleChanged)
            {
                Matrix.CreateScale(ref ZU000000003, out ZU000000234);
            }
            if (_rotationChanged)
            {
                Matrix.CreateFromYawPitchRoll(
                    MathHelper.ToRadians(ZU000000176.Y),
                    MathHelper.ToRadians(ZU000000176.X),
                    MathHelper.ToRadians(ZU000000176.Z),
                    out ZU000000235);
            }

            ZU000000012 = ZU000000234 * ZU000000235 * ZU000000233;

            _rotationChanged = 
                _scaleChanged = 
                _positionChanged = false;
        }

        internal void Draw() { DrawSkyBox(); } // D3DManager's name
        internal void DrawSkyBox()
        {
            if (visible == false ) return;

            if (ZGLOBAL._D3DManager.ZU000000501 == true) return;

            CameraBase camera = ZGLOBAL._Camera;
            GraphicsDevice device = ZGLOBAL._3GD;
            BasicEffect effect = _effect;
            D3DManager manager = ZGLOBAL._D3DManager;

            //exit if entity is not visible
            if (visible == false) return;

            //follow the camera
            if (ZU000000035 != camera.ZU000000035 + _cameraOffset)
            {
                _positionChanged = true;
                ZU000000035 = camera.ZU000000035 + _cameraOffset;

                UpdateSkyBoxMatrix();
            }

            //render states
            device.DepthStencilState = manager.ZU000000384;
            device.RasterizerState = manager.ZU000000385;
            device.SamplerStates[0] = manager.ZU000000386;
            device.BlendState = manager.ZU000000387;

            //start basicEffect
            effect.FogEnabled = false;
            effect.LightingEnabled = false;
            effect.PreferPerPixelLighting = false;

            effect.TextureEnabled = true;
            effect.VertexColorEnabled = false;

            effect.World = ZU000000012;
            effect.Projection = camera.matrices.projection;
            effect.View = camera.matrices.view;

            Texture2D l_texture;

            if (DisableTop == false)
            {
                device.SetVertexBuffer(_topBuffer);
                device.Textures[0] = l_texture = _topTexture;
                effect.Texture = _topTexture;

                effect.CurrentTechnique.Passes[0].Apply();
                device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
            }

            if (DisableBottom == false)
            {
                device.SetVertexBuffer(_bottomBuffer);
                device.Textures[0] = l_texture = _bottomTexture;
                effect.Texture = _bottomTexture;

                effect.CurrentTechnique.Passes[0].Apply();
                device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
            }

            if (DisableLeft == false)
            {
                device.SetVertexBuffer(_leftBuffer);
                device.Textures[0] = l_texture = _leftTexture;
                effect.Texture = _leftTexture;

                effect.CurrentTechnique.Passes[0].Apply();
                device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
            }

            if (DisableRight == false)
            {
                device.SetVertexBuffer(_rightBuffer);
                device.Textures[0] = l_texture = _rightTexture;
                effect.Texture = _rightTexture;

                effect.CurrentTechnique.Passes[0].Apply();
                device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
            }

            if (DisableFront == false)
            {
                device.SetVertexBuffer(_frontBuffer);
                device.Textures[0] = l_texture = _frontTexture;
                effect.Texture = _frontTexture;

                effect.CurrentTechnique.Passes[0].Apply();
                device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
            }

            if (DisableBack == false)
            {
                device.SetVertexBuffer(_backBuffer);
                device.Textures[0] = l_texture = _backTexture;
                effect.Texture = _backTexture;

                effect.CurrentTechnique.Passes[0].Apply();
                device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
            }
        }

        public Vector3 CameraOffSet
        {
            get { return _cameraOffset; }
            set
            {
                _cameraOffset = value;

                UpdateSkyBoxMatrix();
            }
        }

        public int UID
        {
            get { return _uid; }
            set
            {
                _uid = value;
            }
        }

        public void Destroy()
        {
            if (_destroyed == true) return;

            ReleaseSkyBox();

            _destroyed = true;
        }

        public bool IsDestroyed
        {
            get { return _destroyed; }
        }

        public bool DisableTop = false;
        public bool DisableBottom = false;
        public bool DisableFront = false;
        public bool DisableBack = false;
        public bool DisableLeft = false;
        public bool DisableRight = false;

        internal string[] GetSphereObjLines()
        {
            string[] z = new string[350];

            z[0] = "# 66 vertices";
            z[0] = "v 1.20922 -4.69846 1.20922";
            z[0] = "v 2.2726 -3.83022 2.2726";
            z[0] = "v 3.06186 -2.5 3.06186";
            z[0] = "v 3.48182 -0.868241 3.48182";
            z[0] = "v 3.48182 0.868241 3.48182";
            z[0] = "v 3.06186 2.5 3.06186";
            z[0] = "v 2.2726 3.83022 2.2726";
            z[0] = "v 1.20922 4.69846 1.20922";
            z[0] = "v 0 -4.92495 0";
            z[0] = "v 0 4.92495 0";
            z[0] = "v 1.20922 4.69846 -1.20922";
            z[0] = "v 2.2726 3.83022 -2.2726";
            z[0] = "v 3.06186 2.5 -3.06186";
            z[0] = "v 3.48182 0.868241 -3.48182";
            z[0] = "v 3.48182 -0.868241 -3.48182";
            z[0] = "v 3.06186 -2.5 -3.06186";
            z[0] = "v 2.2726 -3.83022 -2.2726";
            z[0] = "v 1.20922 -4.69846 -1.20922";
            z[0] = "v 0 4.69846 -1.7101";
            z[0] = "v 0 3.83022 -3.21394";
            z[0] = "v 0 2.5 -4.33013";
            z[0] = "v 0 0.868241 -4.92404";
            z[0] = "v 0 -0.868241 -4.92404";
            z[0] = "v 0 -2.5 -4.33013";
            z[0] = "v 0 -3.83022 -3.21394";
            z[0] = "v 0 -4.69846 -1.7101";
            z[0] = "v -1.20922 4.69846 -1.20922";
            z[0] = "v -2.2726 3.83022 -2.2726";
            z[0] = "v -3.06186 2.5 -3.06186";
            z[0] = "v -3.48182 0.868241 -3.48182";
            z[0] = "v -3.48182 -0.868241 -3.48182";
            z[0] = "v -3.06186 -2.5 -3.06186";
            z[0] = "v -2.2726 -3.83022 -2.2726";
            z[0] = "v -1.20922 -4.69846 -1.20922";
            z[0] = "v -1.7101 4.69846 0";
            z[0] = "v -3.21394 3.83022 0";
            z[0] = "v -4.33013 2.5 0";
            z[0] = "v -4.92404 0.868241 0";
            z[0] = "v -4.92404 -0.868241 0";
            z[0] = "v -4.33013 -2.5 0";
            z[0] = "v -3.21394 -3.83022 0";
            z[0] = "v -1.7101 -4.69846 0";
            z[0] = "v -1.20922 4.69846 1.20922";
            z[0] = "v -2.2726 3.83022 2.2726";
            z[0] = "v -3.06186 2.5 3.06186";
            z[0] = "v -3.48182 0.868241 3.48182";
            z[0] = "v -3.48182 -0.868241 3.48182";
            z[0] = "v -3.06186 -2.5 3.06186";
            z[0] = "v -2.2726 -3.83022 2.2726";
            z[0] = "v -1.20922 -4.69846 1.20922";
            z[0] = "v 0 4.69846 1.7101";
            z[0] = "v 0 3.83022 3.21394";
            z[0] = "v 0 2.5 4.33013";
            z[0] = "v 0 0.868241 4.92404";
            z[0] = "v 0 -0.868241 4.92404";
            z[0] = "v 0 -2.5 4.33013";
            z[0] = "v 0 -3.83022 3.21394";
            z[0] = "v 0 -4.69846 1.7101";
            z[0] = "v 1.7101 4.69846 0";
            z[0] = "v 3.21394 3.83022 0";
            z[0] = "v 4.33013 2.5 0";
            z[0] = "v 4.92404 0.868241 0";
            z[0] = "v 4.92404 -0.868241 0";
            z[0] = "v 4.33013 -2.5 0";
            z[0] = "v 3.21394 -3.83022 0";
            z[0] = "v 1.7101 -4.69846 0";
            z[0] = "# 88 texture vertices";
            z[0] = "vt 0.7685 -0.8865";
            z[0] = "vt 0.8965 -0.7735";
            z[0] = "vt 0.8965 -0.8865";
            z[0] = "vt 0.7685 -0.7735";
            z[0] = "vt 0.9995 -0.7735";
            z[0] = "vt 0.9995 -0.8865";
            z[0] = "vt 0.9995 -0.6605";
            z[0] = "vt 0.8965 -0.6605";
            z[0] = "vt 0.9995 -0.5475";
            z[0] = "vt 0.8965 -0.5475";
            z[0] = "vt 0.9995 -0.4345";
            z[0] = "vt 0.8965 -0.4345";
            z[0] = "vt 0.9995 -0.3215";
            z[0] = "vt 0.8965 -0.3215";
            z[0] = "vt 0.9995 -0.2085";
            z[0] = "vt 0.8965 -0.2085";
            z[0] = "vt 0.9995 -0.0955";
            z[0] = "vt 0.8965 -0.0955";
            z[0] = "vt 0.6405 -0.2085";
            z[0] = "vt 0.7685 -0.0955";
            z[0] = "vt 0.7685 -0.2085";
            z[0] = "vt 0.6405 -0.0955";
            z[0] = "vt -0.003 -0.888889";
            z[0] = "vt 0.1285 -0.7735";
            z[0] = "vt 0.1285 -0.8865";
            z[0] = "vt 0.0005 -0.7735";
            z[0] = "vt 0.1285 -0.6605";
            z[0] = "vt 0.0005 -0.6605";
            z[0] = "vt 0.1285 -0.5475";
            z[0] = "vt 0.0005 -0.5475";
            z[0] = "vt 0.1285 -0.4345";
            z[0] = "vt 0.0005 -0.4345";
            z[0] = "vt 0.1285 -0.3215";
            z[0] = "vt 0.0005 -0.3215";
            z[0] = "vt 0.1285 -0.2085";
            z[0] = "vt 0.0005 -0.2085";
            z[0] = "vt 0.1285 -0.0955";
            z[0] = "vt 0.0005 -0.0955";
            z[0] = "vt 0.6405 -0.3215";
            z[0] = "vt 0.7685 -0.3215";
            z[0] = "vt 0.2565 -0.7735";
            z[0] = "vt 0.2565 -0.8865";
            z[0] = "vt 0.2565 -0.6605";
            z[0] = "vt 0.2565 -0.5475";
            z[0] = "vt 0.2565 -0.4345";
            z[0] = "vt 0.2565 -0.3215";
            z[0] = "vt 0.2565 -0.2085";
            z[0] = "vt 0.2565 -0.0955";
            z[0] = "vt 0.6405 -0.4345";
            z[0] = "vt 0.7685 -0.4345";
            z[0] = "vt 0.3845 -0.7735";
            z[0] = "vt 0.3845 -0.8865";
            z[0] = "vt 0.3845 -0.6605";
            z[0] = "vt 0.3845 -0.5475";
            z[0] = "vt 0.3845 -0.4345";
            z[0] = "vt 0.3845 -0.3215";
            z[0] = "vt 0.3845 -0.2085";
            z[0] = "vt 0.3845 -0.0955";
            z[0] = "vt 0.6405 -0.5475";
            z[0] = "vt 0.7685 -0.5475";
            z[0] = "vt 0.5125 -0.7735";
            z[0] = "vt 0.5125 -0.8865";
            z[0] = "vt 0.5125 -0.6605";
            z[0] = "vt 0.5125 -0.5475";
            z[0] = "vt 0.5125 -0.4345";
            z[0] = "vt 0.5125 -0.3215";
            z[0] = "vt 0.5125 -0.2085";
            z[0] = "vt 0.5125 -0.0955";
            z[0] = "vt 0.6405 -0.6605";
            z[0] = "vt 0.7685 -0.6605";
            z[0] = "vt 0.6405 -0.7735";
            z[0] = "vt 0.6405 -0.8865";
            z[0] = "vt 0.709961 -0.000977";
            z[0] = "vt 0.313477 -0.999023";
            z[0] = "vt 0.194336 -0.000977";
            z[0] = "vt 0.829102 -0.999023";
            z[0] = "vt 0.323242 -0.000977";
            z[0] = "vt 0.581055 -0.000977";
            z[0] = "vt 0.452148 -0.000977";
            z[0] = "vt 0.838867 -0.000977";
            z[0] = "vt 0.06543 -0.000977";
            z[0] = "vt 0.946289 -0.000977";
            z[0] = "vt 0.696289 -0.999023";
            z[0] = "vt 0.563477 -0.999023";
            z[0] = "vt 0.438477 -0.999023";
            z[0] = "vt 0.186523 -0.99707";
            z[0] = "vt 0.049805 -0.999023";
            z[0] = "vt 0.952148 -0.995117";
            z[0] = "# 66 normals";
            z[0] = "vn -0.226254 0.947427 0.226254";
            z[0] = "vn -0.640965 0.76757 0";
            z[0] = "vn -0.319972 0.947427 0";
            z[0] = "vn -0.45323 0.767571 0.45323";
            z[0] = "vn -0.45323 0.767571 -0.45323";
            z[0] = "vn -0.226254 0.947427 -0.226254";
            z[0] = "vn -0.611668 0.501722 -0.611668";
            z[0] = "vn -0.865029 0.501722 0";
            z[0] = "vn -0.696271 0.174398 -0.696271";
            z[0] = "vn -0.984675 0.174398 0";
            z[0] = "vn -0.696271 -0.174398 -0.696271";
            z[0] = "vn -0.984675 -0.174398 0";
            z[0] = "vn -0.611668 -0.501722 -0.611668";
            z[0] = "vn -0.865029 -0.501722 0";
            z[0] = "vn -0.453231 -0.76757 -0.453231";
            z[0] = "vn -0.640965 -0.76757 0";
            z[0] = "vn -0.226254 -0.947427 -0.226254";
            z[0] = "vn -0.319972 -0.947427 0";
            z[0] = "vn 0 -0.76757 0.640965";
            z[0] = "vn -0.226254 -0.947427 0.226254";
            z[0] = "vn -0.453231 -0.76757 0.453231";
            z[0] = "vn 0 -0.947427 0.319972";
            z[0] = "vn 0 0.76757 -0.640965";
            z[0] = "vn 0 0.947427 -0.319972";
            z[0] = "vn 0 0.501722 -0.865029";
            z[0] = "vn 0 0.174398 -0.984675";
            z[0] = "vn 0 -0.174398 -0.984675";
            z[0] = "vn 0 -0.501722 -0.865029";
            z[0] = "vn 0 -0.76757 -0.640965";
            z[0] = "vn 0 -0.947427 -0.319972";
            z[0] = "vn 0 -0.501722 0.865029";
            z[0] = "vn -0.611668 -0.501722 0.611668";
            z[0] = "vn 0.45323 0.767571 -0.45323";
            z[0] = "vn 0.226254 0.947427 -0.226254";
            z[0] = "vn 0.611668 0.501722 -0.611668";
            z[0] = "vn 0.696271 0.174398 -0.696271";
            z[0] = "vn 0.696271 -0.174398 -0.696271";
            z[0] = "vn 0.611668 -0.501722 -0.611668";
            z[0] = "vn 0.453231 -0.76757 -0.453231";
            z[0] = "vn 0.226254 -0.947427 -0.226254";
            z[0] = "vn 0 -0.174398 0.984675";
            z[0] = "vn -0.696271 -0.174398 0.696271";
            z[0] = "vn 0.640965 0.76757 0";
            z[0] = "vn 0.319972 0.947427 0";
            z[0] = "vn 0.865029 0.501722 0";
            z[0] = "vn 0.984675 0.174398 0";
            z[0] = "vn 0.984675 -0.174398 0";
            z[0] = "vn 0.865029 -0.501722 0";
            z[0] = "vn 0.640965 -0.76757 0";
            z[0] = "vn 0.319972 -0.947427 0";
            z[0] = "vn 0 0.174398 0.984675";
            z[0] = "vn -0.696271 0.174398 0.696271";
            z[0] = "vn 0.45323 0.767571 0.45323";
            z[0] = "vn 0.226254 0.947427 0.226254";
            z[0] = "vn 0.611668 0.501722 0.611668";
            z[0] = "vn 0.696271 0.174398 0.696271";
            z[0] = "vn 0.696271 -0.174398 0.696271";
            z[0] = "vn 0.611668 -0.501722 0.611668";
            z[0] = "vn 0.453231 -0.76757 0.453231";
            z[0] = "vn 0.226254 -0.947427 0.226254";
            z[0] = "vn 0 0.501722 0.865029";
            z[0] = "vn -0.611668 0.501722 0.611668";
            z[0] = "vn 0 0.76757 0.640965";
            z[0] = "vn 0 0.947427 0.319972";
            z[0] = "vn 0 -1 0";
            z[0] = "vn 0 1 0";
            z[0] = "usemtl Material";
            z[0] = "g sphere3";
            z[0] = "s off";
            z[0] = "f 18/1/1 66/3/3 65/2/2";
            z[0] = "f 18/1/1 65/2/2 17/4/4";
            z[0] = "f 66/3/3 1/6/6 2/5/5";
            z[0] = "f 66/3/3 2/5/5 65/2/2";
            z[0] = "f 65/2/2 2/5/5 3/7/7";
            z[0] = "f 65/2/2 3/7/7 64/8/8";
            z[0] = "f 64/8/8 3/7/7 4/9/9";
            z[0] = "f 64/8/8 4/9/9 63/10/10";
            z[0] = "f 63/10/10 4/9/9 5/11/11";
            z[0] = "f 63/10/10 5/11/11 62/12/12";
            z[0] = "f 62/12/12 5/11/11 6/13/13";
            z[0] = "f 62/12/12 6/13/13 61/14/14";
            z[0] = "f 61/14/14 6/13/13 7/15/15";
            z[0] = "f 61/14/14 7/15/15 60/16/16";
            z[0] = "f 60/16/16 7/15/15 8/17/17";
            z[0] = "f 60/16/16 8/17/17 59/18/18";
            z[0] = "f 20/19/19 12/21/21 11/20/20";
            z[0] = "f 20/19/19 11/20/20 19/22/22";
            z[0] = "f 12/21/21 60/16/16 59/18/18";
            z[0] = "f 12/21/21 59/18/18 11/20/20";
            z[0] = "f 1/23/6 58/25/24 57/24/23";
            z[0] = "f 1/23/6 57/24/23 2/26/5";
            z[0] = "f 2/26/5 57/24/23 56/27/25";
            z[0] = "f 2/26/5 56/27/25 3/28/7";
            z[0] = "f 3/28/7 56/27/25 55/29/26";
            z[0] = "f 3/28/7 55/29/26 4/30/9";
            z[0] = "f 4/30/9 55/29/26 54/31/27";
            z[0] = "f 4/30/9 54/31/27 5/32/11";
            z[0] = "f 5/32/11 54/31/27 53/33/28";
            z[0] = "f 5/32/11 53/33/28 6/34/13";
            z[0] = "f 6/34/13 53/33/28 52/35/29";
            z[0] = "f 6/34/13 52/35/29 7/36/15";
            z[0] = "f 7/36/15 52/35/29 51/37/30";
            z[0] = "f 7/36/15 51/37/30 8/38/17";
            z[0] = "f 21/39/31 13/40/32 12/21/21";
            z[0] = "f 21/39/31 12/21/21 20/19/19";
            z[0] = "f 13/40/32 61/14/14 60/16/16";
            z[0] = "f 13/40/32 60/16/16 12/21/21";
            z[0] = "f 58/25/24 50/42/34 49/41/33";
            z[0] = "f 58/25/24 49/41/33 57/24/23";
            z[0] = "f 57/24/23 49/41/33 48/43/35";
            z[0] = "f 57/24/23 48/43/35 56/27/25";
            z[0] = "f 56/27/25 48/43/35 47/44/36";
            z[0] = "f 56/27/25 47/44/36 55/29/26";
            z[0] = "f 55/29/26 47/44/36 46/45/37";
            z[0] = "f 55/29/26 46/45/37 54/31/27";
            z[0] = "f 54/31/27 46/45/37 45/46/38";
            z[0] = "f 54/31/27 45/46/38 53/33/28";
            z[0] = "f 53/33/28 45/46/38 44/47/39";
            z[0] = "f 53/33/28 44/47/39 52/35/29";
            z[0] = "f 52/35/29 44/47/39 43/48/40";
            z[0] = "f 52/35/29 43/48/40 51/37/30";
            z[0] = "f 22/49/41 14/50/42 13/40/32";
            z[0] = "f 22/49/41 13/40/32 21/39/31";
            z[0] = "f 14/50/42 62/12/12 61/14/14";
            z[0] = "f 14/50/42 61/14/14 13/40/32";
            z[0] = "f 50/42/34 42/52/44 41/51/43";
            z[0] = "f 50/42/34 41/51/43 49/41/33";
            z[0] = "f 49/41/33 41/51/43 40/53/45";
            z[0] = "f 49/41/33 40/53/45 48/43/35";
            z[0] = "f 48/43/35 40/53/45 39/54/46";
            z[0] = "f 48/43/35 39/54/46 47/44/36";
            z[0] = "f 47/44/36 39/54/46 38/55/47";
            z[0] = "f 47/44/36 38/55/47 46/45/37";
            z[0] = "f 46/45/37 38/55/47 37/56/48";
            z[0] = "f 46/45/37 37/56/48 45/46/38";
            z[0] = "f 45/46/38 37/56/48 36/57/49";
            z[0] = "f 45/46/38 36/57/49 44/47/39";
            z[0] = "f 44/47/39 36/57/49 35/58/50";
            z[0] = "f 44/47/39 35/58/50 43/48/40";
            z[0] = "f 23/59/51 15/60/52 14/50/42";
            z[0] = "f 23/59/51 14/50/42 22/49/41";
            z[0] = "f 15/60/52 63/10/10 62/12/12";
            z[0] = "f 15/60/52 62/12/12 14/50/42";
            z[0] = "f 42/52/44 34/62/54 33/61/53";
            z[0] = "f 42/52/44 33/61/53 41/51/43";
            z[0] = "f 41/51/43 33/61/53 32/63/55";
            z[0] = "f 41/51/43 32/63/55 40/53/45";
            z[0] = "f 40/53/45 32/63/55 31/64/56";
            z[0] = "f 40/53/45 31/64/56 39/54/46";
            z[0] = "f 39/54/46 31/64/56 30/65/57";
            z[0] = "f 39/54/46 30/65/57 38/55/47";
            z[0] = "f 38/55/47 30/65/57 29/66/58";
            z[0] = "f 38/55/47 29/66/58 37/56/48";
            z[0] = "f 37/56/48 29/66/58 28/67/59";
            z[0] = "f 37/56/48 28/67/59 36/57/49";
            z[0] = "f 36/57/49 28/67/59 27/68/60";
            z[0] = "f 36/57/49 27/68/60 35/58/50";
            z[0] = "f 24/69/61 16/70/62 15/60/52";
            z[0] = "f 24/69/61 15/60/52 23/59/51";
            z[0] = "f 16/70/62 64/8/8 63/10/10";
            z[0] = "f 16/70/62 63/10/10 15/60/52";
            z[0] = "f 34/62/54 26/72/64 25/71/63";
            z[0] = "f 34/62/54 25/71/63 33/61/53";
            z[0] = "f 33/61/53 25/71/63 24/69/61";
            z[0] = "f 33/61/53 24/69/61 32/63/55";
            z[0] = "f 32/63/55 24/69/61 23/59/51";
            z[0] = "f 32/63/55 23/59/51 31/64/56";
            z[0] = "f 31/64/56 23/59/51 22/49/41";
            z[0] = "f 31/64/56 22/49/41 30/65/57";
            z[0] = "f 30/65/57 22/49/41 21/39/31";
            z[0] = "f 30/65/57 21/39/31 29/66/58";
            z[0] = "f 29/66/58 21/39/31 20/19/19";
            z[0] = "f 29/66/58 20/19/19 28/67/59";
            z[0] = "f 28/67/59 20/19/19 19/22/22";
            z[0] = "f 28/67/59 19/22/22 27/68/60";
            z[0] = "f 25/71/63 17/4/4 16/70/62";
            z[0] = "f 25/71/63 16/70/62 24/69/61";
            z[0] = "f 17/4/4 65/2/2 64/8/8";
            z[0] = "f 17/4/4 64/8/8 16/70/62";
            z[0] = "f 26/72/64 18/1/1 17/4/4";
            z[0] = "f 26/72/64 17/4/4 25/71/63";
            z[0] = "f 19/22/22 11/20/20 10/73/65";
            z[0] = "f 42/52/44 50/42/34 9/74/66";
            z[0] = "f 51/37/30 43/48/40 10/75/65";
            z[0] = "f 66/3/3 18/1/1 9/76/66";
            z[0] = "f 10/77/65 43/48/40 35/58/50";
            z[0] = "f 27/68/60 19/22/22 10/78/65";
            z[0] = "f 35/58/50 27/68/60 10/79/65";
            z[0] = "f 10/80/65 11/20/20 59/18/18";
            z[0] = "f 8/38/17 51/37/30 10/81/65";
            z[0] = "f 59/18/18 8/17/17 10/82/65";
            z[0] = "f 9/83/66 18/1/1 26/72/64";
            z[0] = "f 9/84/66 26/72/64 34/62/54";
            z[0] = "f 9/85/66 34/62/54 42/52/44";
            z[0] = "f 9/86/66 50/42/34 58/25/24";
            z[0] = "f 9/87/66 58/25/24 1/23/6";
            z[0] = "f 9/88/66 1/6/6 66/3/3";

            return z;
        }
    }
}
