using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENREVIA.D3D.Core
{
    // Vertex of position, normal, texture uv, tangent.
    public struct VertexPNTT : IVertexType
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureUV;
        public Vector3 Tangent;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(32, VertexElementFormat.Vector3, VertexElementUsage.Tangent, 0));

        public VertexPNTT(Vector3 pPosition, Vector3 pNormal, Vector2 pTextureUV, Vector3 pTangent)
        {
            Position = pPosition;
            Normal = pNormal;
            TextureUV = pTextureUV;
            Tangent = pTangent;
        }

        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
    }
}
