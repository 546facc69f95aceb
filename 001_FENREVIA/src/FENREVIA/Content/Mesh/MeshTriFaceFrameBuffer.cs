/*
 * Stores one triangle face as three position-normal-texture vertices with its own GPU vertex
 * buffer, together with its index, joint and plane data. The calls must come in order:
 * CreateBuffer, then FillBuffer, then Draw. FillBuffer and Draw use Buffer without a null check.
 * AddCount gates all three of them, and a new face starts at 1, so it is drawn. CalculatePlanes
 * derives the face plane from the vertex positions, and UpdateTriPlaneDerived normalizes it.
 */
#region Using Directives

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FENREVIA.D3D.Core;

#endregion

namespace FENREVIA.Content.Mesh
{
    /// <summary>
    /// Contains mesh data. Used by MeshContent and MeshGroup
    /// </summary>
    internal class MeshTriFaceFrameBuffer
    {
        #region Variables (Internal)

        /// <summary>
        /// These indices start at -1, which is outside any valid array index.
        /// </summary>
        internal int      TextureIndex; // holds texture index
        internal int      MaterialIndex;
        internal int      GroupIndex;

        internal int      VertexIndex0;
        internal int      VertexIndex1;
        internal int      VertexIndex2;
        
        internal VertexPNT[]   Vertices;
        internal VertexBuffer  Buffer;

        internal Texture2D     Texture;

        /// <summary>
        /// Joint index for each of the three vertices, in the same order as Vertices.
        /// </summary>
        internal int      P0, P1, P2;     // joint of each vertex
        internal int      SmoothingGroup;
        internal int      Flag;
        internal Plane    TriPlane;       // plane of the face

        internal int      AddCount; // AddCount (Face Count)
        internal int      TotalAdded; // Total Added (Face)

        #endregion

        #region Constructors / Destructor (Public)

        internal MeshTriFaceFrameBuffer()
        {
            this.TextureIndex = -1;
            this.MaterialIndex = -1;
            this.GroupIndex = -1;

            // Starts at 1 so that a new face passes every AddCount > 0 check; setting it to 0
            // skips buffer creation, filling and drawing.
            this.AddCount = 1; 
            this.TotalAdded = 0;

            this.Vertices = new VertexPNT[3];

            this.Buffer = null;
            this.Texture = null;
        }

        #endregion

        #region Methods (Internal)

        /// <summary>
        /// Only clears the references to the buffer, vertex array and texture; after this,
        /// CreateBuffer would fail on the null Vertices.
        /// </summary>
        internal void Release()
        {
            if (this.Buffer != null)
            {
                this.Buffer = null;
            }

            if (this.Vertices != null)
            {
                this.Vertices = null;
            }

            if (this.Texture != null)
            {            
                this.Texture = null;
            }
        }

        internal void CreateBuffer()
        {
            if (this.AddCount > 0)
            {
                if (this.Buffer != null)
                {
                    this.Buffer = null;
                }

                // Sized from Vertices.Length, which is 3 after construction. WriteOnly means the
                // data is written by FillBuffer and not read back.
                this.Buffer = new VertexBuffer(ZGLOBAL._3GD, VertexPNT.VertexDeclaration, this.Vertices.Length, BufferUsage.WriteOnly);
            }
        }

        internal void FillBuffer()
        {
            // Uploads exactly three vertices starting at index 0; CreateBuffer must have run
            // first, or Buffer is null.
            if (this.AddCount > 0)
			    this.Buffer.SetData(0, this.Vertices, 0, 3, 0);
        }

        internal void Draw(int nTweenIndex)
        {
            // Draws only for tween index 0, so any other index draws nothing for this face.
            if (this.AddCount > 0 && nTweenIndex == 0)
            {
                this.Buffer.GraphicsDevice.SetVertexBuffer(this.Buffer);
                // A strip of one primitive uses vertices 0, 1 and 2, which gives exactly one
                // triangle.
                this.Buffer.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 1);
            }
        }

        #endregion

        #region Names the MS3D loader uses

        internal VertexPNT[] VerticesPNT { get { return this.Vertices; } set { this.Vertices = value; } }
        internal int I0 { get { return this.VertexIndex0; } set { this.VertexIndex0 = value; } }
        internal int I1 { get { return this.VertexIndex1; } set { this.VertexIndex1 = value; } }
        internal int I2 { get { return this.VertexIndex2; } set { this.VertexIndex2 = value; } }

        internal void CalculatePlanes()
        {
            // Built from the three positions in order, so swapping two vertices flips the plane's
            // normal.
            this.TriPlane = new Plane(this.Vertices[0].Position, this.Vertices[1].Position, this.Vertices[2].Position);
        }

        internal void UpdateTriPlaneDerived()
        {
            this.TriPlane.Normalize();
        }

        #endregion
    }
}
