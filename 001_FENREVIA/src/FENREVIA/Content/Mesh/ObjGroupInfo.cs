/*
 * Holds per-group mesh data: a string paired with an integer, a group's object and group names,
 * texture ID, face counter and Min/Max bounds, and a vertex container that allocates one typed
 * vertex list chosen by the vertex layout.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FENREVIA.D3D.Core;

namespace FENREVIA.Content.Mesh
{
    class StringIntPair
    {
        public String Str;
        public int Int;
        public StringIntPair(String str, int value)
        {
            Str = str;
            Int = value;
        }
    }

    class ObjGroupInfo
    {
        internal String ObjectName = "";
        internal String GroupName = "";
        internal String TextureID = "";
        internal int FaceCtr   = 0;
        internal Vector3 Min   = Vector3.Zero;
        internal Vector3 Max   = Vector3.Zero;
    }
    
    class ObjGroupVertices
    {
        /// <summary>
        /// After construction, at most one of these five lists is non-null.
        /// </summary>
        internal List<VertexPNT>     _VerticesPNT     = null;
        internal List<VertexPNTT>    _VerticesPNTT    = null;
        internal List<VertexPNTTB>   _VerticesPNTTB   = null;
        internal List<VertexPNTTWI>  _VerticesPNTTWI  = null;
        internal List<VertexPNTTBWI> _VerticesPNTTBWI = null;

        /// <summary>
        /// Only the list matching vertexType is created, so callers must read the field for the
        /// type they passed. A VertexType not listed falls to default and leaves all five lists
        /// null.
        /// </summary>
        internal ObjGroupVertices(VertexType vertexType)
        {
            switch (vertexType)
            {
                case VertexType.PNT:     _VerticesPNT     = new List<VertexPNT>();     break;
                case VertexType.PNTT:    _VerticesPNTT    = new List<VertexPNTT>();    break;
                case VertexType.PNTTB:   _VerticesPNTTB   = new List<VertexPNTTB>();   break;
                case VertexType.PNTTWI:  _VerticesPNTTWI  = new List<VertexPNTTWI>();  break;
                case VertexType.PNTTBWI: _VerticesPNTTBWI = new List<VertexPNTTBWI>(); break;
                default: break;
            }
        }

    }
}
