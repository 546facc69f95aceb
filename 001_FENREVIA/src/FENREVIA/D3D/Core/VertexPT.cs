using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENREVIA.D3D.Core
{
    // Vertex of position, texture uv.
    public struct VertexPT : IVertexType
    {
        public Vector3 Position;
        public Vector2 TextureUV;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0));

        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
    }
}
