using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENREVIA.D3D.Core
{
    // Vertex of position, normal, texture uv, tangent, binormal, blend weights, blend indices.
    public struct VertexPNTTBWI : IVertexType
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureUV;
        public Vector3 Tangent;
        public Vector3 BiNormal;
        public Vector3 BlendWeights;
        public Vector3 BlendIndices;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(32, VertexElementFormat.Vector3, VertexElementUsage.Tangent, 0),
            new VertexElement(44, VertexElementFormat.Vector3, VertexElementUsage.Binormal, 0),
            new VertexElement(56, VertexElementFormat.Vector3, VertexElementUsage.BlendWeight, 0),
            new VertexElement(68, VertexElementFormat.Vector3, VertexElementUsage.BlendIndices, 0));

        public VertexPNTTBWI(Vector3 pPosition, Vector3 pNormal, Vector2 pTextureUV, Vector3 pTangent, Vector3 pBiNormal, Vector3 pBlendWeights, Vector3 pBlendIndices)
        {
            Position = pPosition;
            Normal = pNormal;
            TextureUV = pTextureUV;
            Tangent = pTangent;
            BiNormal = pBiNormal;
            BlendWeights = pBlendWeights;
            BlendIndices = pBlendIndices;
        }

        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
    }
}
