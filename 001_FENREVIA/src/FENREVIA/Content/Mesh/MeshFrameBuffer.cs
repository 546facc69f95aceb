using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.D3D.Core;

namespace FENREVIA.Content.Mesh
{
    /// <summary>
    /// One frame of a mesh group: its vertices and its bounds
    /// </summary>
    internal class MeshFrameBuffer
    {
        internal VertexType ZU000000073 = VertexType.PNT;   // vertex type
        internal MeshVertices ZU000000074 = null;           // vertices
        internal MinMax ZU000000063;                        // bounds

        internal ref MinMax _minMax { get { return ref ZU000000063; } }

        //  the names the OBJ loader uses
        internal VertexType meshVertexType { get { return ZU000000073; } set { ZU000000073 = value; } }
        internal MeshVertices verticesbuffer { get { return ZU000000074; } set { ZU000000074 = value; } }
        internal ref MinMax minmax { get { return ref ZU000000063; } }

        //  the names the MS3D loader uses
        internal VertexType VertexType { get { return ZU000000073; } set { ZU000000073 = value; } }
        internal MeshVertices VerticesContent { get { return ZU000000074; } set { ZU000000074 = value; } }
        internal ref MinMax ModelMeshBound { get { return ref ZU000000063; } }
        internal MeshVertices Buffer { get { return ZU000000074; } }

        internal Plane[] trianglePlanes;                // plane of each triangle
        internal BoundingSphere boundingRing;           // sphere around the bounds
        internal SFacePoints[] collisionTriangles;      // the frame's triangles

        internal MeshFrameBuffer()
        {
        }

        // primitive counts of the vertices (the "index" of a plain triangle list)
        internal void DefineIndices()
        {
            ZU000000074.Define_Indices();
        }

        // create the vertex buffer of the vertices
        internal void CreateVertexBuffer()
        {
            MeshVertices v = ZU000000074;
            switch (ZU000000073)
            {
                case VertexType.PNT:
                    v._vertexBuffer = new VertexBuffer(ZGLOBAL._3GD, VertexPNT.VertexDeclaration, v._verticesPNT.Length, BufferUsage.WriteOnly);
                    v._vertexBuffer.SetData<VertexPNT>(v._verticesPNT); break;
                case VertexType.PNTT:
                    v._vertexBuffer = new VertexBuffer(ZGLOBAL._3GD, VertexPNTT.VertexDeclaration, v._verticesPNTT.Length, BufferUsage.WriteOnly);
                    v._vertexBuffer.SetData<VertexPNTT>(v._verticesPNTT); break;
                case VertexType.PNTTB:
                    v._vertexBuffer = new VertexBuffer(ZGLOBAL._3GD, VertexPNTTB.VertexDeclaration, v._verticesPNTTB.Length, BufferUsage.WriteOnly);
                    v._vertexBuffer.SetData<VertexPNTTB>(v._verticesPNTTB); break;
                case VertexType.PNTTWI:
                    v._vertexBuffer = new VertexBuffer(ZGLOBAL._3GD, VertexPNTTWI.VertexDeclaration, v._verticesPNTTWI.Length, BufferUsage.WriteOnly);
                    v._vertexBuffer.SetData<VertexPNTTWI>(v._verticesPNTTWI); break;
                case VertexType.PNTTBWI:
                    v._vertexBuffer = new VertexBuffer(ZGLOBAL._3GD, VertexPNTTBWI.VertexDeclaration, v._verticesPNTTBWI.Length, BufferUsage.WriteOnly);
                    v._vertexBuffer.SetData<VertexPNTTBWI>(v._verticesPNTTBWI); break;
            }
        }

        internal void Create_3DBoundingRings()
        {
            boundingRing = BoundingSphere.CreateFromBoundingBox(new BoundingBox(ZU000000063.Min, ZU000000063.Max));
        }

        internal void Create_3DCollisionTriangleList()
        {
            collisionTriangles = new SFacePoints[ZU000000074._triangleListCount];
            for (int t = 0; t < collisionTriangles.Length; t++)
            {
                collisionTriangles[t].P0 = ZU000000074.GetPosition(t * 3);
                collisionTriangles[t].P1 = ZU000000074.GetPosition(t * 3 + 1);
                collisionTriangles[t].P2 = ZU000000074.GetPosition(t * 3 + 2);
            }
        }

        internal void CalculatePlanes()
        {
            trianglePlanes = new Plane[ZU000000074._triangleListCount];
            for (int t = 0; t < trianglePlanes.Length; t++)
                trianglePlanes[t] = new Plane(ZU000000074.GetPosition(t * 3), ZU000000074.GetPosition(t * 3 + 1), ZU000000074.GetPosition(t * 3 + 2));
        }

        internal void UpdateTriPlaneDerived()
        {
            Create_3DCollisionTriangleList();
        }
    }
}
