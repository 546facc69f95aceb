/*
 * Holds one mesh's vertices in one of five typed arrays chosen by the vertex type, together with
 * the primitive type and the primitive counts derived from the vertex count. Loaders fill the
 * array that matches the vertex type through alias properties and then call CountAll, directly or
 * through Define_Indices or InitVerticesIndices, so that _primitiveCount is set. Copy builds new
 * arrays, so replacing entries in the copy leaves the source alone.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.D3D.Core;


namespace FENREVIA.Content.Mesh
{
   internal class MeshVertices
   {
       internal Vector3 _boundsMin;
       internal Vector3 _boundsMax;
       internal VertexType _vertexType = VertexType.PNT;
       internal PrimitiveType _primitiveType = PrimitiveType.TriangleStrip;
       internal VertexBuffer _vertexBuffer = null;  
       internal VertexPNT[] _verticesPNT = null;   
       internal VertexPNTT[] _verticesPNTT = null;
       internal VertexPNTTB[] _verticesPNTTB = null;
       internal VertexPNTTWI[] _verticesPNTTWI = null;
       internal VertexPNTTBWI[] _verticesPNTTBWI = null;
       internal Int32 _triangleListCount = 0;
       internal Int32 _triangleStripCount = 0;
       internal Int32 _lineListCount = 0;
       internal Int32 _lineStripCount = 0;
       /// <summary>
       /// The count for _primitiveType, chosen by CountAll from the four counts above; it stays 0
       /// until CountAll runs.
       /// </summary>
       internal Int32 _primitiveCount = 0;

       /// <summary>
       /// Reset runs here so the arrays and counts start empty; the vertex type is fixed now, and
       /// CountAll and GetPosition use it to decide which array to read.
       /// </summary>
       internal MeshVertices(VertexType vertexType, PrimitiveType primitiveType)
       {
           _vertexType = vertexType;
           _primitiveType = primitiveType; 
           Reset();
       }

       internal void Release()
       {
           Reset();
       }

       private void Reset()
       {
            _vertexBuffer = null;                     
            _verticesPNTT = null;
            _verticesPNTTB = null;
            _verticesPNTTWI = null;
            _verticesPNTTBWI = null;
            _triangleListCount = 0;
            _triangleStripCount = 0;
            _lineListCount = 0;
            _lineStripCount = 0;
            _primitiveCount = 0;
       }
       /// <summary>
       /// Reads the length of the array that _vertexType names, so that array must already be set.
       /// With 12 vertices this gives 4 list triangles, 10 strip triangles, 6 list lines and 11
       /// strip lines; with 13 vertices the integer division still gives 4 triangles, and the extra
       /// vertex is left out.
       /// </summary>
       internal void CountAll()
       {
           Int32 verticesCount = 0;
           if (_vertexType == VertexType.PNT) { verticesCount = _verticesPNT.Length; }
           else if (_vertexType == VertexType.PNTT) { verticesCount = _verticesPNTT.Length; }
           else if (_vertexType == VertexType.PNTTB) { verticesCount = _verticesPNTTB.Length; }
           else if (_vertexType == VertexType.PNTTWI) { verticesCount = _verticesPNTTWI.Length; }
           else if (_vertexType == VertexType.PNTTBWI) { verticesCount = _verticesPNTTBWI.Length; }

           _triangleListCount = verticesCount / 3;
           _triangleStripCount = verticesCount - 2;
           _lineListCount = verticesCount / 2;
           _lineStripCount = verticesCount - 1;

           // Any other primitive type leaves _primitiveCount as it was.
           if (_primitiveType == PrimitiveType.TriangleList) _primitiveCount = _triangleListCount;
           if (_primitiveType == PrimitiveType.TriangleStrip) _primitiveCount = _triangleStripCount;
           if (_primitiveType == PrimitiveType.LineList) _primitiveCount = _lineListCount;
           if (_primitiveType == PrimitiveType.LineStrip) _primitiveCount = _lineStripCount;
       }


       /// <summary>
       /// Only the first non-null array is copied, checked in the order PNT, PNTT, PNTTB, PNTTWI,
       /// PNTTBWI, along with the counts. The vertex buffer is not carried over, so the copy's
       /// buffer is null.
       /// </summary>
       internal MeshVertices Copy()
       {
           MeshVertices verts = new MeshVertices(_vertexType, _primitiveType);
           if (_verticesPNT != null)
           {
               verts._verticesPNT = new VertexPNT[_verticesPNT.Length];
               for (int I = 0; I < _verticesPNT.Length; I++) verts._verticesPNT[I] = _verticesPNT[I];
           }
           else if (_verticesPNTT != null)
           {
               verts._verticesPNTT = new VertexPNTT[_verticesPNTT.Length];
               for (int I = 0; I < _verticesPNTT.Length; I++) verts._verticesPNTT[I] = _verticesPNTT[I];
           }
           else if (_verticesPNTTB != null)
           {
               verts._verticesPNTTB = new VertexPNTTB[_verticesPNTTB.Length];
               for (int I = 0; I < _verticesPNTTB.Length; I++) verts._verticesPNTTB[I] = _verticesPNTTB[I];
           }
           else if (_verticesPNTTWI != null)
           {
               verts._verticesPNTTWI = new VertexPNTTWI[_verticesPNTTWI.Length];
               for (int I = 0; I < _verticesPNTTWI.Length; I++) verts._verticesPNTTWI[I] = _verticesPNTTWI[I];
           }
           else if (_verticesPNTTBWI != null)
           {
               verts._verticesPNTTBWI = new VertexPNTTBWI[_verticesPNTTBWI.Length];
               for (int I = 0; I < _verticesPNTTBWI.Length; I++) verts._verticesPNTTBWI[I] = _verticesPNTTBWI[I];
           }

           verts._triangleListCount = _triangleListCount;
           verts._triangleStripCount = _triangleStripCount;
           verts._lineListCount = _lineListCount;
           verts._lineStripCount = _lineStripCount;
           verts._primitiveCount = _primitiveCount;

           return verts;
       }

       //  the numbered names the loaders and the renderer use
       internal VertexType ZU000000073 { get { return _vertexType; } }
       internal void Destroy() { Release(); }

       //  the names the OBJ loader uses
       internal VertexPNT[] verticesPNT { get { return _verticesPNT; } set { _verticesPNT = value; } }
       internal VertexPNTT[] verticesPNTT { get { return _verticesPNTT; } set { _verticesPNTT = value; } }
       internal VertexPNTTB[] verticesPNTTB { get { return _verticesPNTTB; } set { _verticesPNTTB = value; } }
       internal VertexPNTTWI[] verticesPNTTWI { get { return _verticesPNTTWI; } set { _verticesPNTTWI = value; } }
       internal VertexPNTTBWI[] verticesPNTTBWI { get { return _verticesPNTTBWI; } set { _verticesPNTTBWI = value; } }
       internal void Define_Indices() { CountAll(); }

       //  vertex positions, whatever the vertex type
       internal Vector3 GetPosition(int index)
       {
           // The PNT array is the fallback, used for PNT and for any type not checked above; the
           // index must be inside whichever array is chosen.
           if (_vertexType == VertexType.PNTT) return _verticesPNTT[index].Position;
           if (_vertexType == VertexType.PNTTB) return _verticesPNTTB[index].Position;
           if (_vertexType == VertexType.PNTTWI) return _verticesPNTTWI[index].Position;
           if (_vertexType == VertexType.PNTTBWI) return _verticesPNTTBWI[index].Position;
           return _verticesPNT[index].Position;
       }

       //  the names the MS3D loader uses
       internal VertexType VertexType { get { return _vertexType; } }
       internal VertexPNT[] VerticesPNT { get { return _verticesPNT; } set { _verticesPNT = value; } }
       internal VertexPNTT[] VerticesPNTT { get { return _verticesPNTT; } set { _verticesPNTT = value; } }
       internal VertexPNTTB[] VerticesPNTTB { get { return _verticesPNTTB; } set { _verticesPNTTB = value; } }
       internal VertexPNTTWI[] VerticesPNTTWI { get { return _verticesPNTTWI; } set { _verticesPNTTWI = value; } }
       internal VertexPNTTBWI[] VerticesPNTTBWI { get { return _verticesPNTTBWI; } set { _verticesPNTTBWI = value; } }
       internal void InitVerticesIndices() { CountAll(); }
   }
}
