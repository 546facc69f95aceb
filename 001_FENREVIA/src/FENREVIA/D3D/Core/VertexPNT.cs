using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENREVIA.D3D.Core
{
    // Vertex of position, normal, texture uv.
    public struct VertexPNT : IVertexType
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureUV;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0));

        public VertexPNT(Vector3 pPosition, Vector3 pNormal, Vector2 pTextureUV)
        {
            Position = pPosition;
            Normal = pNormal;
            TextureUV = pTextureUV;
        }

        public void SetPos(Vector3 pPosition) { Position = pPosition; }
        public void SetNormal(Vector3 pNormal) { Normal = pNormal; }
        public void SetUV(Vector2 pTextureUV) { TextureUV = pTextureUV; }

        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
    }
}
