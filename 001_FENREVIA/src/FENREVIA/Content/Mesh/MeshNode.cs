/*
 * Plain data holders for mesh content, with no behaviour beyond one constructor. A MeshNode
 * carries a name, parent and bone indices, bounds, positions, a list of MeshPart entries and two
 * optional MeshVertexData sets. Each MeshPart records a start index, primitive count, material,
 * technique and two buffers. MeshVertexData allocates only the list for its vertex layout.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FENREVIA.D3D.Core;

namespace FENREVIA.Content.Mesh
{
    class MeshPart
    {
        public int StartIndex = 0;
        public int PrimitiveCount = 0;
        public int MaterialIndex = 0;
        public string MaterialName = "";
        public int TechniqueIndex = 0;
        public string TechniqueName = "";
        public FENREVIA.D3D.Core.ZC000000002 VertexBuffer = null;
        public FENREVIA.D3D.Core.ZC000000002 IndexBuffer = null;
    }

    class MeshVertexData
    {
        internal List<VertexPNT> _VerticesPNT = null;
        internal List<VertexPNTT> _VerticesPNTT = null;
        internal List<VertexPNTTB> _VerticesPNTTB = null;
        internal List<VertexPNTTWI> _VerticesPNTTWI = null;
        internal List<VertexPNTTBWI> _VerticesPNTTBWI = null;

        /// <summary>
        /// The switch allocates only the list matching vertexType and leaves the other four null,
        /// so callers must use the non-null one. A VertexType value with no case here leaves all
        /// five lists null.
        /// </summary>
        internal MeshVertexData(VertexType vertexType)
        {
            switch (vertexType)
            {
                case VertexType.PNT: _VerticesPNT = new List<VertexPNT>(); break;
                case VertexType.PNTT: _VerticesPNTT = new List<VertexPNTT>(); break;
                case VertexType.PNTTB: _VerticesPNTTB = new List<VertexPNTTB>(); break;
                case VertexType.PNTTWI: _VerticesPNTTWI = new List<VertexPNTTWI>(); break;
                case VertexType.PNTTBWI: _VerticesPNTTBWI = new List<VertexPNTTBWI>(); break;
            }
        }
    }

    class MeshNode
    {
        public Vector3 BoundsMin;
        public Vector3 BoundsMax;

        public string Name = "";
        /// <summary>
        /// These node indices default to -1, while MeshPart's indices default to 0.
        /// </summary>
        public int ParentIndex = -1;
        public int BoneIndex = -1;
        /// <summary>
        /// Empty arrays rather than null let a freshly created node be looped over without null
        /// checks.
        /// </summary>
        public Vector3[] Positions = new Vector3[0];
        public MeshPart[] Parts = new MeshPart[0];
        public int MaterialIndex = -1;
        public string MaterialName = "";
        public int TechniqueIndex = -1;
        public string Tag = "";
        /// <summary>
        /// Neither vertex set is allocated here, so both stay null until assigned.
        /// </summary>
        public MeshVertexData Vertices = null;
        public MeshVertexData SkinnedVertices = null;
    }
}
