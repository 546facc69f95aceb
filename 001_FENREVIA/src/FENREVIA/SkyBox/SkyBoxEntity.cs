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
            string[] z = new string[354];

            z[0] = "# 66 vertices";
            z[1] = "v 1.20922 -4.69846 1.20922";
            z[2] = "v 2.2726 -3.83022 2.2726";
            z[3] = "v 3.06186 -2.5 3.06186";
            z[4] = "v 3.48182 -0.868241 3.48182";
            z[5] = "v 3.48182 0.868241 3.48182";
            z[6] = "v 3.06186 2.5 3.06186";
            z[7] = "v 2.2726 3.83022 2.2726";
            z[8] = "v 1.20922 4.69846 1.20922";
            z[9] = "v 0 -4.92495 0";
            z[10] = "v 0 4.92495 0";
            z[11] = "v 1.20922 4.69846 -1.20922";
            z[12] = "v 2.2726 3.83022 -2.2726";
            z[13] = "v 3.06186 2.5 -3.06186";
            z[14] = "v 3.48182 0.868241 -3.48182";
            z[15] = "v 3.48182 -0.868241 -3.48182";
            z[16] = "v 3.06186 -2.5 -3.06186";
            z[17] = "v 2.2726 -3.83022 -2.2726";
            z[18] = "v 1.20922 -4.69846 -1.20922";
            z[19] = "v 0 4.69846 -1.7101";
            z[20] = "v 0 3.83022 -3.21394";
            z[21] = "v 0 2.5 -4.33013";
            z[22] = "v 0 0.868241 -4.92404";
            z[23] = "v 0 -0.868241 -4.92404";
            z[24] = "v 0 -2.5 -4.33013";
            z[25] = "v 0 -3.83022 -3.21394";
            z[26] = "v 0 -4.69846 -1.7101";
            z[27] = "v -1.20922 4.69846 -1.20922";
            z[28] = "v -2.2726 3.83022 -2.2726";
            z[29] = "v -3.06186 2.5 -3.06186";
            z[30] = "v -3.48182 0.868241 -3.48182";
            z[31] = "v -3.48182 -0.868241 -3.48182";
            z[32] = "v -3.06186 -2.5 -3.06186";
            z[33] = "v -2.2726 -3.83022 -2.2726";
            z[34] = "v -1.20922 -4.69846 -1.20922";
            z[35] = "v -1.7101 4.69846 0";
            z[36] = "v -3.21394 3.83022 0";
            z[37] = "v -4.33013 2.5 0";
            z[38] = "v -4.92404 0.868241 0";
            z[39] = "v -4.92404 -0.868241 0";
            z[40] = "v -4.33013 -2.5 0";
            z[41] = "v -3.21394 -3.83022 0";
            z[42] = "v -1.7101 -4.69846 0";
            z[43] = "v -1.20922 4.69846 1.20922";
            z[44] = "v -2.2726 3.83022 2.2726";
            z[45] = "v -3.06186 2.5 3.06186";
            z[46] = "v -3.48182 0.868241 3.48182";
            z[47] = "v -3.48182 -0.868241 3.48182";
            z[48] = "v -3.06186 -2.5 3.06186";
            z[49] = "v -2.2726 -3.83022 2.2726";
            z[50] = "v -1.20922 -4.69846 1.20922";
            z[51] = "v 0 4.69846 1.7101";
            z[52] = "v 0 3.83022 3.21394";
            z[53] = "v 0 2.5 4.33013";
            z[54] = "v 0 0.868241 4.92404";
            z[55] = "v 0 -0.868241 4.92404";
            z[56] = "v 0 -2.5 4.33013";
            z[57] = "v 0 -3.83022 3.21394";
            z[58] = "v 0 -4.69846 1.7101";
            z[59] = "v 1.7101 4.69846 0";
            z[60] = "v 3.21394 3.83022 0";
            z[61] = "v 4.33013 2.5 0";
            z[62] = "v 4.92404 0.868241 0";
            z[63] = "v 4.92404 -0.868241 0";
            z[64] = "v 4.33013 -2.5 0";
            z[65] = "v 3.21394 -3.83022 0";
            z[66] = "v 1.7101 -4.69846 0";
            z[67] = "# 88 texture vertices";
            z[68] = "vt 0.7685 -0.8865";
            z[69] = "vt 0.8965 -0.7735";
            z[70] = "vt 0.8965 -0.8865";
            z[71] = "vt 0.7685 -0.7735";
            z[72] = "vt 0.9995 -0.7735";
            z[73] = "vt 0.9995 -0.8865";
            z[74] = "vt 0.9995 -0.6605";
            z[75] = "vt 0.8965 -0.6605";
            z[76] = "vt 0.9995 -0.5475";
            z[77] = "vt 0.8965 -0.5475";
            z[78] = "vt 0.9995 -0.4345";
            z[79] = "vt 0.8965 -0.4345";
            z[80] = "vt 0.9995 -0.3215";
            z[81] = "vt 0.8965 -0.3215";
            z[82] = "vt 0.9995 -0.2085";
            z[83] = "vt 0.8965 -0.2085";
            z[84] = "vt 0.9995 -0.0955";
            z[85] = "vt 0.8965 -0.0955";
            z[86] = "vt 0.6405 -0.2085";
            z[87] = "vt 0.7685 -0.0955";
            z[88] = "vt 0.7685 -0.2085";
            z[89] = "vt 0.6405 -0.0955";
            z[90] = "vt -0.003 -0.888889";
            z[91] = "vt 0.1285 -0.7735";
            z[92] = "vt 0.1285 -0.8865";
            z[93] = "vt 0.0005 -0.7735";
            z[94] = "vt 0.1285 -0.6605";
            z[95] = "vt 0.0005 -0.6605";
            z[96] = "vt 0.1285 -0.5475";
            z[97] = "vt 0.0005 -0.5475";
            z[98] = "vt 0.1285 -0.4345";
            z[99] = "vt 0.0005 -0.4345";
            z[100] = "vt 0.1285 -0.3215";
            z[101] = "vt 0.0005 -0.3215";
            z[102] = "vt 0.1285 -0.2085";
            z[103] = "vt 0.0005 -0.2085";
            z[104] = "vt 0.1285 -0.0955";
            z[105] = "vt 0.0005 -0.0955";
            z[106] = "vt 0.6405 -0.3215";
            z[107] = "vt 0.7685 -0.3215";
            z[108] = "vt 0.2565 -0.7735";
            z[109] = "vt 0.2565 -0.8865";
            z[110] = "vt 0.2565 -0.6605";
            z[111] = "vt 0.2565 -0.5475";
            z[112] = "vt 0.2565 -0.4345";
            z[113] = "vt 0.2565 -0.3215";
            z[114] = "vt 0.2565 -0.2085";
            z[115] = "vt 0.2565 -0.0955";
            z[116] = "vt 0.6405 -0.4345";
            z[117] = "vt 0.7685 -0.4345";
            z[118] = "vt 0.3845 -0.7735";
            z[119] = "vt 0.3845 -0.8865";
            z[120] = "vt 0.3845 -0.6605";
            z[121] = "vt 0.3845 -0.5475";
            z[122] = "vt 0.3845 -0.4345";
            z[123] = "vt 0.3845 -0.3215";
            z[124] = "vt 0.3845 -0.2085";
            z[125] = "vt 0.3845 -0.0955";
            z[126] = "vt 0.6405 -0.5475";
            z[127] = "vt 0.7685 -0.5475";
            z[128] = "vt 0.5125 -0.7735";
            z[129] = "vt 0.5125 -0.8865";
            z[130] = "vt 0.5125 -0.6605";
            z[131] = "vt 0.5125 -0.5475";
            z[132] = "vt 0.5125 -0.4345";
            z[133] = "vt 0.5125 -0.3215";
            z[134] = "vt 0.5125 -0.2085";
            z[135] = "vt 0.5125 -0.0955";
            z[136] = "vt 0.6405 -0.6605";
            z[137] = "vt 0.7685 -0.6605";
            z[138] = "vt 0.6405 -0.7735";
            z[139] = "vt 0.6405 -0.8865";
            z[140] = "vt 0.709961 -0.000977";
            z[141] = "vt 0.313477 -0.999023";
            z[142] = "vt 0.194336 -0.000977";
            z[143] = "vt 0.829102 -0.999023";
            z[144] = "vt 0.323242 -0.000977";
            z[145] = "vt 0.581055 -0.000977";
            z[146] = "vt 0.452148 -0.000977";
            z[147] = "vt 0.838867 -0.000977";
            z[148] = "vt 0.06543 -0.000977";
            z[149] = "vt 0.946289 -0.000977";
            z[150] = "vt 0.696289 -0.999023";
            z[151] = "vt 0.563477 -0.999023";
            z[152] = "vt 0.438477 -0.999023";
            z[153] = "vt 0.186523 -0.99707";
            z[154] = "vt 0.049805 -0.999023";
            z[155] = "vt 0.952148 -0.995117";
            z[156] = "# 66 normals";
            z[157] = "vn -0.226254 0.947427 0.226254";
            z[158] = "vn -0.640965 0.76757 0";
            z[159] = "vn -0.319972 0.947427 0";
            z[160] = "vn -0.45323 0.767571 0.45323";
            z[161] = "vn -0.45323 0.767571 -0.45323";
            z[162] = "vn -0.226254 0.947427 -0.226254";
            z[163] = "vn -0.611668 0.501722 -0.611668";
            z[164] = "vn -0.865029 0.501722 0";
            z[165] = "vn -0.696271 0.174398 -0.696271";
            z[166] = "vn -0.984675 0.174398 0";
            z[167] = "vn -0.696271 -0.174398 -0.696271";
            z[168] = "vn -0.984675 -0.174398 0";
            z[169] = "vn -0.611668 -0.501722 -0.611668";
            z[170] = "vn -0.865029 -0.501722 0";
            z[171] = "vn -0.453231 -0.76757 -0.453231";
            z[172] = "vn -0.640965 -0.76757 0";
            z[173] = "vn -0.226254 -0.947427 -0.226254";
            z[174] = "vn -0.319972 -0.947427 0";
            z[175] = "vn 0 -0.76757 0.640965";
            z[176] = "vn -0.226254 -0.947427 0.226254";
            z[177] = "vn -0.453231 -0.76757 0.453231";
            z[178] = "vn 0 -0.947427 0.319972";
            z[179] = "vn 0 0.76757 -0.640965";
            z[180] = "vn 0 0.947427 -0.319972";
            z[181] = "vn 0 0.501722 -0.865029";
            z[182] = "vn 0 0.174398 -0.984675";
            z[183] = "vn 0 -0.174398 -0.984675";
            z[184] = "vn 0 -0.501722 -0.865029";
            z[185] = "vn 0 -0.76757 -0.640965";
            z[186] = "vn 0 -0.947427 -0.319972";
            z[187] = "vn 0 -0.501722 0.865029";
            z[188] = "vn -0.611668 -0.501722 0.611668";
            z[189] = "vn 0.45323 0.767571 -0.45323";
            z[190] = "vn 0.226254 0.947427 -0.226254";
            z[191] = "vn 0.611668 0.501722 -0.611668";
            z[192] = "vn 0.696271 0.174398 -0.696271";
            z[193] = "vn 0.696271 -0.174398 -0.696271";
            z[194] = "vn 0.611668 -0.501722 -0.611668";
            z[195] = "vn 0.453231 -0.76757 -0.453231";
            z[196] = "vn 0.226254 -0.947427 -0.226254";
            z[197] = "vn 0 -0.174398 0.984675";
            z[198] = "vn -0.696271 -0.174398 0.696271";
            z[199] = "vn 0.640965 0.76757 0";
            z[200] = "vn 0.319972 0.947427 0";
            z[201] = "vn 0.865029 0.501722 0";
            z[202] = "vn 0.984675 0.174398 0";
            z[203] = "vn 0.984675 -0.174398 0";
            z[204] = "vn 0.865029 -0.501722 0";
            z[205] = "vn 0.640965 -0.76757 0";
            z[206] = "vn 0.319972 -0.947427 0";
            z[207] = "vn 0 0.174398 0.984675";
            z[208] = "vn -0.696271 0.174398 0.696271";
            z[209] = "vn 0.45323 0.767571 0.45323";
            z[210] = "vn 0.226254 0.947427 0.226254";
            z[211] = "vn 0.611668 0.501722 0.611668";
            z[212] = "vn 0.696271 0.174398 0.696271";
            z[213] = "vn 0.696271 -0.174398 0.696271";
            z[214] = "vn 0.611668 -0.501722 0.611668";
            z[215] = "vn 0.453231 -0.76757 0.453231";
            z[216] = "vn 0.226254 -0.947427 0.226254";
            z[217] = "vn 0 0.501722 0.865029";
            z[218] = "vn -0.611668 0.501722 0.611668";
            z[219] = "vn 0 0.76757 0.640965";
            z[220] = "vn 0 0.947427 0.319972";
            z[221] = "vn 0 -1 0";
            z[222] = "vn 0 1 0";
            z[223] = "usemtl Material";
            z[224] = "g sphere3";
            z[225] = "s off";
            z[226] = "f 18/1/1 66/3/3 65/2/2";
            z[227] = "f 18/1/1 65/2/2 17/4/4";
            z[228] = "f 66/3/3 1/6/6 2/5/5";
            z[229] = "f 66/3/3 2/5/5 65/2/2";
            z[230] = "f 65/2/2 2/5/5 3/7/7";
            z[231] = "f 65/2/2 3/7/7 64/8/8";
            z[232] = "f 64/8/8 3/7/7 4/9/9";
            z[233] = "f 64/8/8 4/9/9 63/10/10";
            z[234] = "f 63/10/10 4/9/9 5/11/11";
            z[235] = "f 63/10/10 5/11/11 62/12/12";
            z[236] = "f 62/12/12 5/11/11 6/13/13";
            z[237] = "f 62/12/12 6/13/13 61/14/14";
            z[238] = "f 61/14/14 6/13/13 7/15/15";
            z[239] = "f 61/14/14 7/15/15 60/16/16";
            z[240] = "f 60/16/16 7/15/15 8/17/17";
            z[241] = "f 60/16/16 8/17/17 59/18/18";
            z[242] = "f 20/19/19 12/21/21 11/20/20";
            z[243] = "f 20/19/19 11/20/20 19/22/22";
            z[244] = "f 12/21/21 60/16/16 59/18/18";
            z[245] = "f 12/21/21 59/18/18 11/20/20";
            z[246] = "f 1/23/6 58/25/24 57/24/23";
            z[247] = "f 1/23/6 57/24/23 2/26/5";
            z[248] = "f 2/26/5 57/24/23 56/27/25";
            z[249] = "f 2/26/5 56/27/25 3/28/7";
            z[250] = "f 3/28/7 56/27/25 55/29/26";
            z[251] = "f 3/28/7 55/29/26 4/30/9";
            z[252] = "f 4/30/9 55/29/26 54/31/27";
            z[253] = "f 4/30/9 54/31/27 5/32/11";
            z[254] = "f 5/32/11 54/31/27 53/33/28";
            z[255] = "f 5/32/11 53/33/28 6/34/13";
            z[256] = "f 6/34/13 53/33/28 52/35/29";
            z[257] = "f 6/34/13 52/35/29 7/36/15";
            z[258] = "f 7/36/15 52/35/29 51/37/30";
            z[259] = "f 7/36/15 51/37/30 8/38/17";
            z[260] = "f 21/39/31 13/40/32 12/21/21";
            z[261] = "f 21/39/31 12/21/21 20/19/19";
            z[262] = "f 13/40/32 61/14/14 60/16/16";
            z[263] = "f 13/40/32 60/16/16 12/21/21";
            z[264] = "f 58/25/24 50/42/34 49/41/33";
            z[265] = "f 58/25/24 49/41/33 57/24/23";
            z[266] = "f 57/24/23 49/41/33 48/43/35";
            z[267] = "f 57/24/23 48/43/35 56/27/25";
            z[268] = "f 56/27/25 48/43/35 47/44/36";
            z[269] = "f 56/27/25 47/44/36 55/29/26";
            z[270] = "f 55/29/26 47/44/36 46/45/37";
            z[271] = "f 55/29/26 46/45/37 54/31/27";
            z[272] = "f 54/31/27 46/45/37 45/46/38";
            z[273] = "f 54/31/27 45/46/38 53/33/28";
            z[274] = "f 53/33/28 45/46/38 44/47/39";
            z[275] = "f 53/33/28 44/47/39 52/35/29";
            z[276] = "f 52/35/29 44/47/39 43/48/40";
            z[277] = "f 52/35/29 43/48/40 51/37/30";
            z[278] = "f 22/49/41 14/50/42 13/40/32";
            z[279] = "f 22/49/41 13/40/32 21/39/31";
            z[280] = "f 14/50/42 62/12/12 61/14/14";
            z[281] = "f 14/50/42 61/14/14 13/40/32";
            z[282] = "f 50/42/34 42/52/44 41/51/43";
            z[283] = "f 50/42/34 41/51/43 49/41/33";
            z[284] = "f 49/41/33 41/51/43 40/53/45";
            z[285] = "f 49/41/33 40/53/45 48/43/35";
            z[286] = "f 48/43/35 40/53/45 39/54/46";
            z[287] = "f 48/43/35 39/54/46 47/44/36";
            z[288] = "f 47/44/36 39/54/46 38/55/47";
            z[289] = "f 47/44/36 38/55/47 46/45/37";
            z[290] = "f 46/45/37 38/55/47 37/56/48";
            z[291] = "f 46/45/37 37/56/48 45/46/38";
            z[292] = "f 45/46/38 37/56/48 36/57/49";
            z[293] = "f 45/46/38 36/57/49 44/47/39";
            z[294] = "f 44/47/39 36/57/49 35/58/50";
            z[295] = "f 44/47/39 35/58/50 43/48/40";
            z[296] = "f 23/59/51 15/60/52 14/50/42";
            z[297] = "f 23/59/51 14/50/42 22/49/41";
            z[298] = "f 15/60/52 63/10/10 62/12/12";
            z[299] = "f 15/60/52 62/12/12 14/50/42";
            z[300] = "f 42/52/44 34/62/54 33/61/53";
            z[301] = "f 42/52/44 33/61/53 41/51/43";
            z[302] = "f 41/51/43 33/61/53 32/63/55";
            z[303] = "f 41/51/43 32/63/55 40/53/45";
            z[304] = "f 40/53/45 32/63/55 31/64/56";
            z[305] = "f 40/53/45 31/64/56 39/54/46";
            z[306] = "f 39/54/46 31/64/56 30/65/57";
            z[307] = "f 39/54/46 30/65/57 38/55/47";
            z[308] = "f 38/55/47 30/65/57 29/66/58";
            z[309] = "f 38/55/47 29/66/58 37/56/48";
            z[310] = "f 37/56/48 29/66/58 28/67/59";
            z[311] = "f 37/56/48 28/67/59 36/57/49";
            z[312] = "f 36/57/49 28/67/59 27/68/60";
            z[313] = "f 36/57/49 27/68/60 35/58/50";
            z[314] = "f 24/69/61 16/70/62 15/60/52";
            z[315] = "f 24/69/61 15/60/52 23/59/51";
            z[316] = "f 16/70/62 64/8/8 63/10/10";
            z[317] = "f 16/70/62 63/10/10 15/60/52";
            z[318] = "f 34/62/54 26/72/64 25/71/63";
            z[319] = "f 34/62/54 25/71/63 33/61/53";
            z[320] = "f 33/61/53 25/71/63 24/69/61";
            z[321] = "f 33/61/53 24/69/61 32/63/55";
            z[322] = "f 32/63/55 24/69/61 23/59/51";
            z[323] = "f 32/63/55 23/59/51 31/64/56";
            z[324] = "f 31/64/56 23/59/51 22/49/41";
            z[325] = "f 31/64/56 22/49/41 30/65/57";
            z[326] = "f 30/65/57 22/49/41 21/39/31";
            z[327] = "f 30/65/57 21/39/31 29/66/58";
            z[328] = "f 29/66/58 21/39/31 20/19/19";
            z[329] = "f 29/66/58 20/19/19 28/67/59";
            z[330] = "f 28/67/59 20/19/19 19/22/22";
            z[331] = "f 28/67/59 19/22/22 27/68/60";
            z[332] = "f 25/71/63 17/4/4 16/70/62";
            z[333] = "f 25/71/63 16/70/62 24/69/61";
            z[334] = "f 17/4/4 65/2/2 64/8/8";
            z[335] = "f 17/4/4 64/8/8 16/70/62";
            z[336] = "f 26/72/64 18/1/1 17/4/4";
            z[337] = "f 26/72/64 17/4/4 25/71/63";
            z[338] = "f 19/22/22 11/20/20 10/73/65";
            z[339] = "f 42/52/44 50/42/34 9/74/66";
            z[340] = "f 51/37/30 43/48/40 10/75/65";
            z[341] = "f 66/3/3 18/1/1 9/76/66";
            z[342] = "f 10/77/65 43/48/40 35/58/50";
            z[343] = "f 27/68/60 19/22/22 10/78/65";
            z[344] = "f 35/58/50 27/68/60 10/79/65";
            z[345] = "f 10/80/65 11/20/20 59/18/18";
            z[346] = "f 8/38/17 51/37/30 10/81/65";
            z[347] = "f 59/18/18 8/17/17 10/82/65";
            z[348] = "f 9/83/66 18/1/1 26/72/64";
            z[349] = "f 9/84/66 26/72/64 34/62/54";
            z[350] = "f 9/85/66 34/62/54 42/52/44";
            z[351] = "f 9/86/66 50/42/34 58/25/24";
            z[352] = "f 9/87/66 58/25/24 1/23/6";
            z[353] = "f 9/88/66 1/6/6 66/3/3";

            return z;
        }
    }
}
