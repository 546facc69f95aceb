using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace FENREVIA.Content.Mesh
{
    /// <summary>
    /// A default value of this struct has every option false; the constructor sets only the vertex
    /// order from its argument.
    /// </summary>
    public struct MeshManipulator
    {
        /// <summary>
        /// Reverse the face vertex order ?
        /// </summary>
        public Boolean reverseTheVertexOrder;
        /// <summary>
        /// Flip the Vertices uv-coord inversion ?
        /// </summary>
        public Boolean negateView;
        /// <summary>
        /// Auto generate the slave vertices  uvs ?
        /// </summary>
        public Boolean autoGenerateUV;
        /// <summary>
        /// Auto generate the slave vertices normals  ?
        /// </summary>
        public Boolean autoGenerateNormals;
        /// <summary>
        /// Auto generate the slave vertices normals tangents ?
        /// </summary>
        public Boolean autoGenerateTangents;
        /// <summary>
        /// Auto generate the slave vertices normals bi-normals  ?
        /// </summary>
        public Boolean autoGenerateBiNormals;

        /// <summary>
        /// Each other option is set to false by name, since a struct constructor must assign every
        /// field.
        /// </summary>
        public MeshManipulator(Boolean ReverseTheVertexOrder)
        {
            this.reverseTheVertexOrder = ReverseTheVertexOrder;
            this.negateView = false;
            this.autoGenerateUV = false;
            this.autoGenerateNormals = false;
            this.autoGenerateTangents = false;
            this.autoGenerateBiNormals = false;
        }
    }
}
