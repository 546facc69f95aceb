/*
 * Static helpers for an XNA-framework renderer. They project world points to screen pixels and
 * cast a screen point back onto the ground plane. They build textures, either by copying a source
 * rectangle or by filling one colour. They also edit vertex arrays in place: flipping triangle
 * winding across LOD buffers, laying out billboard quads around a centre, building normals, and
 * deriving per-vertex tangents and binormals through GenerateTangent. Several methods read ZGLOBAL
 * (camera, ZGLOBAL._3GD, ZGLOBAL._GDM back buffer size, default textures) instead of taking
 * parameters, so those globals must be set before the call. The mesh methods change the caller's
 * arrays directly and return nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.D3D;
using FENREVIA.D3D.Core;
using FENREVIA.Content.Mesh;
using FENREVIA.D3D.Camera;

namespace FENREVIA.Helper
{
#region << GRAPHICS >>
    /// <summary>
    /// Holds no fields of its own; any state it depends on lives in ZGLOBAL or in the arrays and
    /// camera objects passed in.
    /// </summary>
    public static class Graphics
    {
#region << 3D TO 2D >>
        /// <summary>
        /// NOT WORKING CORRECT VALUES ARE NOT OK
        /// </summary>
        /// <param name="pScreenPoint"></param>
        /// <param name="pCamBase"></param>
        /// <returns></returns>
        internal static Vector3 GetScreenPointTo3DPoint_NOT_WORKING_MaybeLeftHanded(ref Vector3 pScreenPoint, CameraBase pCamBase)
        {
            // The Identity value is only a placeholder, because Matrix.Multiply overwrites
            // viewProjection through its out parameter.
            var viewProjection = Matrix.Identity;
            
            // The product is Projection times View, in that order; Matrix.Multiply is not
            // commutative, so swapping the two refs gives a different matrix.
            Matrix.Multiply(ref pCamBase._Matrices._Projection, ref pCamBase._Matrices._View, out viewProjection);

            var pos = Vector3.Zero;
            // Vector3.Transform treats the point as (x, y, z, 1) and returns only x, y and z, with
            // no division by w, so w is computed by hand on the next line.
            Vector3.Transform(ref pScreenPoint, ref viewProjection, out pos);

            // w is the fourth column of the matrix dotted with (x, y, z, 1), using the same
            // row-vector layout as the transform above.
            var w = pScreenPoint.X * viewProjection.M14 + pScreenPoint.Y * viewProjection.M24 + pScreenPoint.Z * viewProjection.M34 + viewProjection.M44;
            // The perspective divide is skipped when w is within one float epsilon of 1, since
            // dividing by 1 changes nothing; for example w = 2 halves pos, while w = 1 leaves it
            // as is.
            float f = w - 1f;
            if (!((-1E-45f <= f) && (f <= float.Epsilon)))
            {
                pos /= w;
            }
            
            // Maps normalized X from -1..1 to viewport pixels: with ViewPort.X = 0 and Width =
            // 800, x = -1 gives 0, x = 0 gives 400 and x = 1 gives 800.
            pos.X = (pos.X + 1f) * .5f * pCamBase._ViewPort.Width + pCamBase._ViewPort.X;
            // Y is negated because normalized +1 is the top while screen Y grows downward; with
            // Height = 600, y = 1 gives ViewPort.Y and y = -1 gives ViewPort.Y + 600.
            pos.Y = (-pos.Y + 1f) * .5f * pCamBase._ViewPort.Height + pCamBase._ViewPort.Y;
            // The depth result is discarded and Z is replaced with the camera's own Z position.
            pos.Z = (pCamBase._Position.Z);
            

            return pos;
        }

        /// <summary>
        /// TRANSFORMS 3D POINT TO SCREEN POINT
        /// </summary>
        /// <param name="point3D">Position</param>
        /// <param name="camViewProj">Camera.View * Camera.Projection</param>
        /// <param name="screenWidth">Screen Width</param>
        /// <param name="screenHeight">Screen Height</param>
        /// <returns></returns>
        public static Vector2 Position3DToScreenPoint(Vector3 point3D,
            Matrix camViewProj, float screenWidth, float screenHeight)
        {
            // Expands (x, y, z, 1) times the matrix in row-vector form: column 1 gives clip X,
            // column 2 clip Y, column 4 clip W; column 3 (depth) is not needed for a 2D result.
            float X = point3D.X * camViewProj.M11 + point3D.Y * camViewProj.M21 + point3D.Z * camViewProj.M31 + camViewProj.M41;
            float Y = point3D.X * camViewProj.M12 + point3D.Y * camViewProj.M22 + point3D.Z * camViewProj.M32 + camViewProj.M42;
            float W = point3D.X * camViewProj.M14 + point3D.Y * camViewProj.M24 + point3D.Z * camViewProj.M34 + camViewProj.M44;
            // Using the absolute value means a negative w does not flip the signs of X and Y after
            // the divide; a w of exactly 0 still divides by zero and gives infinity or NaN.
            W = (float)Math.Abs(W);
            X /= W;
            // Normalized X to pixels, computed in double and cast back: x = 0.5 with screenWidth
            // 1280 gives (1.5) * 0.5 * 1280 = 960.
            X = (float)((X + 1d) * .5d * screenWidth);
            Y /= W;
            // Normalized Y to top-origin pixels: y = 0.5 with screenHeight 720 gives (0.5) * 0.5 *
            // 720 = 180, so positive Y lands in the upper half.
            Y = (float)((1d - Y) * .5d * screenHeight);
            return new Vector2(X, Y);
        }

        /// <summary>
        /// TRANSFORMS 3D POINT TO SCREEN POINT
        /// </summary>
        /// <param name="point3D">Position</param>
        /// <param name="camViewProj">Camera.View * Camera.Projection</param>
        /// <param name="screenWidth">Screen Width</param>
        /// <param name="screenHeight">Screen Height</param>
        /// <returns></returns>
        public static Vector2 Position3DToScreenPoint(Vector3 point3D, 
            ref Matrix camViewProj, float screenWidth, float screenHeight)
        {
            // Same arithmetic as the overload above; the only difference is that the 16-float
            // Matrix struct is passed by reference instead of by value.
            float X = point3D.X * camViewProj.M11 + point3D.Y * camViewProj.M21 + point3D.Z * camViewProj.M31 + camViewProj.M41;
            float Y = point3D.X * camViewProj.M12 + point3D.Y * camViewProj.M22 + point3D.Z * camViewProj.M32 + camViewProj.M42;
            float W = point3D.X * camViewProj.M14 + point3D.Y * camViewProj.M24 + point3D.Z * camViewProj.M34 + camViewProj.M44;
            W = (float)Math.Abs(W);
            X /= W;
            X = (float)((X + 1d) * .5d * screenWidth);
            Y /= W;
            Y = (float)((1d - Y) * .5d * screenHeight);
            return new Vector2(X, Y);
        }

        /// <summary>
        /// CONVERTS SCREEN POSITION TO WORLD POSITION
        /// </summary>
        /// <param name="screenPosX">X Position on Screen</param>
        /// <param name="screenPosY">Y Position on Screen</param>
        /// <param name="camBase"></param>
        /// <param name="direction">View Vector</param>
        /// <returns></returns>
        public static Vector3 ScreenPointTo3DPoint(float screenPosX, float screenPosY, CameraBase camBase, out Vector3 direction)
        {
          
            // Unprojecting at depth 0 yields the world point on the near end of the view under the
            // given pixel; the world matrix is Identity, so the result is already in world space.
            Vector3 nearsource = camBase.ViewPort.Unproject(new Vector3(screenPosX, screenPosY, 0f),
                camBase.WorldViewProjMatrix.Projection, camBase.WorldViewProjMatrix.View, Matrix.Identity);

            // Depth 1 is the far end of the default viewport depth range, so near and far together
            // span the pick line through the pixel.
            Vector3 farsource = camBase.ViewPort.Unproject(new Vector3(screenPosX, screenPosY, 1f),
                camBase.WorldViewProjMatrix.Projection, camBase.WorldViewProjMatrix.View, Matrix.Identity);

            // The near-to-far direction is also handed back through the out parameter, so callers
            // get the view ray as well as the hit point.
            direction = farsource - nearsource;

            direction.Normalize();

            // The Ray only bundles origin and direction for the plane test below; the returned
            // point is rebuilt from nearsource and direction.
            Ray pickRay = new Ray(nearsource, direction);

            Vector3 normal = new Vector3(0, 1, 0);
            // The ground plane is y = 0: normal straight up and distance D of zero.
            Plane plane = new Plane(normal, 0.0f);
            
            float denom = Vector3.Dot(plane.Normal, pickRay.Direction);
            float numer = Vector3.Dot(plane.Normal, pickRay.Position) + plane.D;
            // Ray/plane intersection t = -(n·p + D) / (n·d). Example: nearsource.y = 10 and
            // direction.y = -0.5 give numer 10, denom -0.5, t = 20, and y = 10 - 0.5 * 20 = 0. A
            // horizontal ray makes denom 0, so t becomes infinite or NaN.
            float t = -(numer / denom);

            // The returned point lies on the y = 0 plane up to float rounding, at distance t along
            // the normalized direction.
            return ((nearsource + (direction * t)));
        }
#endregion

#region << TEST >>
        /// <summary>
        /// ONLY FOR TEST PURPOSES
        /// </summary>
        /// <param name="p3DPoint"></param>
        /// <returns></returns>
        internal static Vector3 Get3DPointToScreenPoint(Vector3 p3DPoint)
        {
            // Only X and Y are filled from the projection; Z stays at the zero from Vector3.Zero's
            // counterpart below.
            var returns = Vector3.Zero;

            // Reads the shared ZGLOBAL._Camera instead of taking a camera parameter, so the result
            // follows whichever camera is current.
            var cam = ZGLOBAL._Camera;

            var vector = Vector4.Zero;
            // Same row-vector expansion as Position3DToScreenPoint, applied to
            // ViewProjection_Normal: column 1 for X, column 2 for Y and column 4 for W.
            vector.X = p3DPoint.X * cam._Matrices.ViewProjection_Normal.M11 + p3DPoint.Y * cam._Matrices.ViewProjection_Normal.M21 +
                      p3DPoint.Z * cam._Matrices.ViewProjection_Normal.M31 + cam._Matrices.ViewProjection_Normal.M41;
            vector.Y = p3DPoint.X * cam._Matrices.ViewProjection_Normal.M12 + p3DPoint.Y * cam._Matrices.ViewProjection_Normal.M22 +
                      p3DPoint.Z * cam._Matrices.ViewProjection_Normal.M32 + cam._Matrices.ViewProjection_Normal.M42;
            vector.W = p3DPoint.X * cam._Matrices.ViewProjection_Normal.M14 + p3DPoint.Y * cam._Matrices.ViewProjection_Normal.M24 +
                      p3DPoint.Z * cam._Matrices.ViewProjection_Normal.M34 + cam._Matrices.ViewProjection_Normal.M44;

            // As in Position3DToScreenPoint, the absolute W keeps the divide from flipping the
            // signs of X and Y.
            vector.W = Math.Abs(vector.W);
            vector.X /= vector.W;
            vector.Y /= vector.W;

            // Pixel size comes from the preferred back buffer size on ZGLOBAL._GDM, not from a
            // viewport, so the result is in full back-buffer pixels.
            vector.X = (float)((vector.X + 1d) * .5 * ZGLOBAL._GDM.PreferredBackBufferWidth);
            vector.Y = (float)((1d - vector.Y) * .5 * ZGLOBAL._GDM.PreferredBackBufferHeight);

            returns.X = vector.X;
            returns.Y = vector.Y;
            // vector.Z is never assigned and stays 0 from Vector4.Zero, so the returned Z is
            // always 0.
            returns.Z = vector.Z;
            return returns;
        }

#endregion

#region << TEXTURE >>
        /// <summary>
        /// CREATES A NEW TEXTURE 
        /// </summary>
        /// <param name="pSourceRect"></param>
        /// <param name="pSourceTexture"></param>
        /// <returns></returns>
        public static Texture2D CreateTexture2DFromTexture2D(Rectangle pSourceRect, Texture2D pSourceTexture)
        {
            // The new texture is created on ZGLOBAL._3GD with the size of the rectangle, not of
            // the source.
            var pNewTexture = new Texture2D(ZGLOBAL._3GD, pSourceRect.Width, pSourceRect.Height);
            // The whole source texture is read into one flat row-major array, Width texels per
            // row.
            var pC2DSource = new Color[pSourceTexture.Height * pSourceTexture.Width];
            var pC2DNew = new Color[pSourceRect.Height * pSourceRect.Width];

            pSourceTexture.GetData(pC2DSource);

            // Walks rows rect.Y through rect.Y + Height - 1; the rectangle must lie inside the
            // source, or the flat index leaves the source array and throws
            // IndexOutOfRangeException.
            for (int ySource = pSourceRect.Y; ySource < pSourceRect.Height + pSourceRect.Y; ySource++)
            {
                for (int xSource = pSourceRect.X; xSource < pSourceRect.Width + pSourceRect.X; xSource++)
                {
                    // Example with source width 256 and rect (10, 20, 32, 32): source texel (10,
                    // 20) at 10 + 20 * 256 = 5130 goes to target 0, and texel (41, 51) goes to
                    // target 31 + 31 * 32 = 1023.
                    pC2DNew[(xSource - pSourceRect.X) + ((ySource - pSourceRect.Y) * pSourceRect.Width)] = pC2DSource[xSource + ySource * pSourceTexture.Width];
                }
            }

            // SetData writes the copied texels into the new texture, whose size matches the array
            // length exactly.
            pNewTexture.SetData(pC2DNew);

            return pNewTexture;
        }

        /// <summary>
        /// CREATES A NEW TEXTURE 
        /// </summary>
        /// <param name="pHeight"></param>
        /// <param name="pWidth"></param>
        /// <param name="pColor"></param>
        /// <returns></returns>
        public static Texture2D CreateColoredTexture2D(int pHeight, int pWidth, Color pColor)
        {
            // The parameters come height first, but the Texture2D constructor takes width then
            // height, so they are passed swapped to match.
            var pNewTexture = new Texture2D(ZGLOBAL._3GD, pWidth, pHeight);
            var pC2DNew = new Color[pHeight * pWidth];

            // Every texel gets the same colour; pHeight * pWidth is computed once into iEnd.
            for (int i = 0, iEnd = pHeight * pWidth; i < iEnd; i++)
            {
                pC2DNew[i] = pColor;
            }

            pNewTexture.SetData(pC2DNew);

            return pNewTexture;
        }


        /// <summary>
        /// Maps each enum value to one of the default textures prepared on ZGLOBAL; any value not
        /// tested here falls back to the gray texture, the same one Gray returns.
        /// </summary>
        public static Texture2D GetDefaultColoredTexture(RGBY_BGW_Color color)
        {
            if (color == RGBY_BGW_Color.Red)
                return ZGLOBAL._DefaultTextureRed;
            else if (color == RGBY_BGW_Color.Green)
                return ZGLOBAL._DefaultTextureGreen;
            else if (color == RGBY_BGW_Color.Blue)
                return ZGLOBAL._DefaultTextureBlue;
            else if (color == RGBY_BGW_Color.Yellow)
                return ZGLOBAL._DefaultTextureYellow;
            else if (color == RGBY_BGW_Color.Black)
                return ZGLOBAL._DefaultTextureBlack;
            else if (color == RGBY_BGW_Color.Gray)
                return ZGLOBAL._DefaultTextureGray;
            else if (color == RGBY_BGW_Color.White)
                return ZGLOBAL._DefaultTextureWhite;
            else
                return ZGLOBAL._DefaultTextureGray;
        }
#endregion

#region << VERTEX MANAGMENT >>
        /// <summary>
        ///   REVERSES THE VERTEX ORDER
        /// **NOTE** - NEEDED FOR 3D ENVIRONMENTS (RIGHT HANDED -> LEFT HANDED)
        /// 
        /// </summary>
        /// <param name="pMeshGroup"></param>
        internal static void ReverseVertexOrder(MeshGroup[] pMeshGroup)
        {
            // Treats each buffer as a non-indexed triangle list and swaps the first and third
            // vertex of every triple. This turns (A, B, C) into (C, B, A) and reverses the
            // winding, so running it twice restores the original order. A length that is not a
            // multiple of 3 makes i + 2 run past the end on the last partial triple and throws.
            foreach (var mMeshGroup in pMeshGroup)
            {
                foreach (var mMeshFrameBuffer in mMeshGroup.LOD)
                {
                    // The five checks are independent ifs, but VertexType holds one value, so only
                    // the array matching it is touched; a buffer whose type matches none of the
                    // five is left unchanged.
                    if (mMeshFrameBuffer.Buffer.VertexType == VertexType.PNT)
                    {
                        for (int i = 0, iEnd = mMeshFrameBuffer.Buffer.VerticesPNT.Length; i < iEnd; i += 3)
                        {
                            // The middle vertex (i + 1) stays put; only the outer two trade
                            // places.
                            var pVertex1 = mMeshFrameBuffer.Buffer.VerticesPNT[i];
                            var pVertex2 = mMeshFrameBuffer.Buffer.VerticesPNT[i + 2];

                            mMeshFrameBuffer.Buffer.VerticesPNT[i] = pVertex2;
                            mMeshFrameBuffer.Buffer.VerticesPNT[i + 2] = pVertex1;
                        }
                    }

                    if (mMeshFrameBuffer.Buffer.VertexType == VertexType.PNTT)
                    {
                        for (int i = 0, iEnd = mMeshFrameBuffer.Buffer.VerticesPNTT.Length; i < iEnd; i += 3)
                        {
                            var pVertex1 = mMeshFrameBuffer.Buffer.VerticesPNTT[i];
                            var pVertex2 = mMeshFrameBuffer.Buffer.VerticesPNTT[i + 2];

                            mMeshFrameBuffer.Buffer.VerticesPNTT[i] = pVertex2;
                            mMeshFrameBuffer.Buffer.VerticesPNTT[i + 2] = pVertex1;
                        }
                    }

                    if (mMeshFrameBuffer.Buffer.VertexType == VertexType.PNTTB)
                    {
                        for (int i = 0, iEnd = mMeshFrameBuffer.Buffer.VerticesPNTTB.Length; i < iEnd; i += 3)
                        {
                            var pVertex1 = mMeshFrameBuffer.Buffer.VerticesPNTTB[i];
                            var pVertex2 = mMeshFrameBuffer.Buffer.VerticesPNTTB[i + 2];

                            mMeshFrameBuffer.Buffer.VerticesPNTTB[i] = pVertex2;
                            mMeshFrameBuffer.Buffer.VerticesPNTTB[i + 2] = pVertex1;
                        }
                    }

                    if (mMeshFrameBuffer.Buffer.VertexType == VertexType.PNTTBWI)
                    {
                        for (int i = 0, iEnd = mMeshFrameBuffer.Buffer.VerticesPNTTBWI.Length; i < iEnd; i += 3)
                        {
                            var pVertex1 = mMeshFrameBuffer.Buffer.VerticesPNTTBWI[i];
                            var pVertex2 = mMeshFrameBuffer.Buffer.VerticesPNTTBWI[i + 2];

                            mMeshFrameBuffer.Buffer.VerticesPNTTBWI[i] = pVertex2;
                            mMeshFrameBuffer.Buffer.VerticesPNTTBWI[i + 2] = pVertex1;
                        }
                    }

                    if (mMeshFrameBuffer.Buffer.VertexType == VertexType.PNTTWI)
                    {
                        for (int i = 0, iEnd = mMeshFrameBuffer.Buffer.VerticesPNTTWI.Length; i < iEnd; i += 3)
                        {
                            var pVertex1 = mMeshFrameBuffer.Buffer.VerticesPNTTWI[i];
                            var pVertex2 = mMeshFrameBuffer.Buffer.VerticesPNTTWI[i + 2];

                            mMeshFrameBuffer.Buffer.VerticesPNTTWI[i] = pVertex2;
                            mMeshFrameBuffer.Buffer.VerticesPNTTWI[i + 2] = pVertex1;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///   REVERSES THE VERTEX ORDER BY USING SECONDARY BUFFERS
        /// **NOTE** - NEEDED FOR 3D ENVIRONMENTS (RIGHT HANDED -> LEFT HANDED)
        /// </summary>
        /// <param name="pMeshGroup"></param>
        public static void ReverseVertexOrderUV2(MeshGroup[] pMeshGroup)
        {
            foreach (var mMeshGroup in pMeshGroup)
            {
                // Groups with UseUV2 off are skipped before LODUV2 is read at all.
                if (!mMeshGroup.UseUV2)
                {
                    continue;
                }
                foreach (var MeshFrameBuffer in mMeshGroup.LODUV2)
                {
                    // Same triple swap as ReverseVertexOrder, applied to the LODUV2 buffers; here
                    // the type checks form an else-if chain, which gives the same result since
                    // only one type can match.
                    if (MeshFrameBuffer.Buffer.VertexType == VertexType.PNT)
                    {
                        for (int i = 0, iEnd = MeshFrameBuffer.Buffer.VerticesPNT.Length; i < iEnd; i += 3)
                        {
                            var mMeshFrameBufferVertex = MeshFrameBuffer.Buffer.VerticesPNT[i];
                            var vertex2 = MeshFrameBuffer.Buffer.VerticesPNT[i + 2];

                            MeshFrameBuffer.Buffer.VerticesPNT[i] = vertex2;
                            MeshFrameBuffer.Buffer.VerticesPNT[i + 2] = mMeshFrameBufferVertex;
                        }
                    }
                    else if (MeshFrameBuffer.Buffer.VertexType == VertexType.PNTT)
                    {
                        for (int i = 0, iEnd = MeshFrameBuffer.Buffer.VerticesPNTT.Length; i < iEnd; i += 3)
                        {
                            var pVertex1 = MeshFrameBuffer.Buffer.VerticesPNTT[i];
                            var pVertex2 = MeshFrameBuffer.Buffer.VerticesPNTT[i + 2];

                            MeshFrameBuffer.Buffer.VerticesPNTT[i] = pVertex2;
                            MeshFrameBuffer.Buffer.VerticesPNTT[i + 2] = pVertex1;
                        }
                    }

                    else if (MeshFrameBuffer.Buffer.VertexType == VertexType.PNTTB)
                    {
                        for (int i = 0, iEnd = MeshFrameBuffer.Buffer.VerticesPNTTB.Length; i < iEnd; i += 3)
                        {
                            var pVertex1 = MeshFrameBuffer.Buffer.VerticesPNTTB[i];
                            var pVertex2 = MeshFrameBuffer.Buffer.VerticesPNTTB[i + 2];

                            MeshFrameBuffer.Buffer.VerticesPNTTB[i] = pVertex2;
                            MeshFrameBuffer.Buffer.VerticesPNTTB[i + 2] = pVertex1;
                        }
                    }

                    else if (MeshFrameBuffer.Buffer.VertexType == VertexType.PNTTBWI)
                    {
                        for (int i = 0, iEnd = MeshFrameBuffer.Buffer.VerticesPNTTBWI.Length; i < iEnd; i += 3)
                        {
                            var pVertex1 = MeshFrameBuffer.Buffer.VerticesPNTTBWI[i];
                            var pVertex2 = MeshFrameBuffer.Buffer.VerticesPNTTBWI[i + 2];

                            MeshFrameBuffer.Buffer.VerticesPNTTBWI[i] = pVertex2;
                            MeshFrameBuffer.Buffer.VerticesPNTTBWI[i + 2] = pVertex1;
                        }
                    }

                    else if (MeshFrameBuffer.Buffer.VertexType == VertexType.PNTTWI)
                    {
                        for (int i = 0, iEnd = MeshFrameBuffer.Buffer.VerticesPNTTWI.Length; i < iEnd; i += 3)
                        {
                            var pVertex1 = MeshFrameBuffer.Buffer.VerticesPNTTWI[i];
                            var pVertex2 = MeshFrameBuffer.Buffer.VerticesPNTTWI[i + 2];

                            MeshFrameBuffer.Buffer.VerticesPNTTWI[i] = pVertex2;
                            MeshFrameBuffer.Buffer.VerticesPNTTWI[i + 2] = pVertex1;
                        }
                    }

                }

            }
        }

        /// <summary>
        ///  CREATES A NEW QUAD VERTEX
        /// </summary>
        /// <returns></returns>
        public static VertexPNT[] CreateVertexQuad()
        {
            // Builds a unit square centred on the origin in the XY plane: 0 top-right, 1 top-left,
            // 2 bottom-right, 3 bottom-left. U is 0 on the +X side and 1 on the -X side, and V is
            // 0 at the top. UpdateQuadVertexPos later writes positions in the same corner order.
            var pVertices = new VertexPNT[4];

            //LEFT HANDED

            pVertices[0].Position.X = 0.5f;
            pVertices[0].Position.Y = .5f;
            pVertices[0].Position.Z = 0.0f;
            pVertices[0].TextureUV.X = 0.0f;
            pVertices[0].TextureUV.Y = 0.0f;

            pVertices[1].Position.X = -0.5f;
            pVertices[1].Position.Y = .5f;
            pVertices[1].Position.Z = 0.0f;
            pVertices[1].TextureUV.X = 1.0f;
            pVertices[1].TextureUV.Y = 0.0f;

            pVertices[2].Position.X = 0.5f;
            pVertices[2].Position.Y = -.5f;
            pVertices[2].Position.Z = 0.0f;
            pVertices[2].TextureUV.X = 0.0f;
            pVertices[2].TextureUV.Y = 1.0f;

            pVertices[3].Position.X = -0.5f;
            pVertices[3].Position.Y = -.5f;
            pVertices[3].Position.Z = 0.0f;
            pVertices[3].TextureUV.X = 1.0f;
            pVertices[3].TextureUV.Y = 1.0f;

            // (v1 - v0) x (v2 - v0) = (-1, 0, 0) x (0, -1, 0) = (0, 0, 1), so the quad faces +Z
            // before normalizing.
            var normalL = Vector3.Cross(pVertices[1].Position - pVertices[0].Position, pVertices[2].Position - pVertices[0].Position);
            normalL.Normalize();

            // All four corners share one face normal, since the quad is flat.
            pVertices[0].Normal = normalL;
            pVertices[1].Normal = normalL;
            pVertices[2].Normal = normalL;
            pVertices[3].Normal = normalL;

            return pVertices;
        }

        /// <summary>
        ///  UPDATES A QUAD VERTEX REF WITH A GIVEN POSTION
        /// </summary>
        /// <param name="pVerticesPNT"></param>
        /// <param name="pPos"></param>
        /// <param name="pHalfSize"></param>
        /// <param name="pScale"></param>
        internal static void UpdateQuadVertexPos(VertexPNT[] pVerticesPNT, ref Vector3 pPos, ref float pHalfSize, ref float pScale)
        {
            //LEFT HANDED
            var mHalfSize = (pScale > 0.0f) ? pHalfSize * pScale : pHalfSize;

            // Only positions are rewritten; normals and UVs must already be set, for example by
            // CreateVertexQuad. A scale above zero multiplies the half size, while zero or a
            // negative scale uses it unscaled: half size 2 with scale 1.5 puts corner 0 at pPos +
            // (3, 3, 0).
            pVerticesPNT[0].Position.X = pPos.X + mHalfSize;
            pVerticesPNT[0].Position.Y = pPos.Y + mHalfSize;
            pVerticesPNT[0].Position.Z = pPos.Z;

            pVerticesPNT[1].Position.X = pPos.X - mHalfSize;
            pVerticesPNT[1].Position.Y = pPos.Y + mHalfSize;
            pVerticesPNT[1].Position.Z = pPos.Z;

            pVerticesPNT[2].Position.X = pPos.X + mHalfSize;
            pVerticesPNT[2].Position.Y = pPos.Y - mHalfSize;
            pVerticesPNT[2].Position.Z = pPos.Z;

            pVerticesPNT[3].Position.X = pPos.X - mHalfSize;
            pVerticesPNT[3].Position.Y = pPos.Y - mHalfSize;
            pVerticesPNT[3].Position.Z = pPos.Z;
        }

        /// <summary>
        ///  UPDATES A QUAD VERTEX REF WITH A GIVEN POSTION
        /// </summary>
        /// <param name="pVerticesPNT"></param>
        /// <param name="pPos"></param>
        /// <param name="pHalfSize"></param>
        internal static void UpdateQuadVertexPos(VertexPNT[] pVerticesPNT, ref Vector3 pPos, ref float pHalfSize)
        {
            //LEFT HANDED
            var mHalfSize = pHalfSize;

            // Same corner layout as the scaled overload, with the half size used directly.
            pVerticesPNT[0].Position.X = pPos.X + mHalfSize;
            pVerticesPNT[0].Position.Y = pPos.Y + mHalfSize;            
            pVerticesPNT[0].Position.Z = pPos.Z;

            pVerticesPNT[1].Position.X = pPos.X - mHalfSize;
            pVerticesPNT[1].Position.Y = pPos.Y + mHalfSize;
            pVerticesPNT[1].Position.Z = pPos.Z;

            pVerticesPNT[2].Position.X = pPos.X + mHalfSize;
            pVerticesPNT[2].Position.Y = pPos.Y - mHalfSize;
            pVerticesPNT[2].Position.Z = pPos.Z;

            pVerticesPNT[3].Position.X = pPos.X - mHalfSize;
            pVerticesPNT[3].Position.Y = pPos.Y - mHalfSize;
            pVerticesPNT[3].Position.Z = pPos.Z;
        }

        /// <summary>
        ///  UPDATES A QUAD VERTEX REF WITH A GIVEN POSTION
        /// </summary>
        /// <param name="pVerticesPNT"></param>
        /// <param name="pPos"></param>
        /// <param name="pHalfSize"></param>
        internal static void UpdateQuadVertexPos(VertexPNT[] pVerticesPNT, ref Vector3 pPos, ref float pHalfSize, float pRotDegree)
        {
            //LEFT HANDED
            var mHalfSize = pHalfSize;

            // Writes the same four corners around pPos as the other UpdateQuadVertexPos overloads.
            pVerticesPNT[0].Position.X = pPos.X + mHalfSize;
            pVerticesPNT[0].Position.Y = pPos.Y + mHalfSize;
            pVerticesPNT[0].Position.Z = pPos.Z;

            pVerticesPNT[1].Position.X = pPos.X - mHalfSize;
            pVerticesPNT[1].Position.Y = pPos.Y + mHalfSize;
            pVerticesPNT[1].Position.Z = pPos.Z;

            pVerticesPNT[2].Position.X = pPos.X + mHalfSize;
            pVerticesPNT[2].Position.Y = pPos.Y - mHalfSize;
            pVerticesPNT[2].Position.Z = pPos.Z;

            pVerticesPNT[3].Position.X = pPos.X - mHalfSize;
            pVerticesPNT[3].Position.Y = pPos.Y - mHalfSize;
            pVerticesPNT[3].Position.Z = pPos.Z;
        }

        /// <summary>
        ///  UPDATES A QUAD VERTEX REF WITH A GIVEN POSTION
        /// </summary>
        /// <param name="pVertices"></param>
        /// <param name="pIndex"></param>
        /// <param name="pPos"></param>
        /// <param name="pColor"></param>
        /// <param name="pHalfSize"></param>
        /// <param name="pScale"></param>
        internal static void UpdateTriQuadGroupVertexPosPNTC(VertexPNTC[] pVertices, int pIndex, ref Vector3 pPos, ref Color pColor, ref float pHalfSize, ref float pScale)
        {
            //LEFT HANDED
            var mHalfSize = (pScale > 0.0f) ? pHalfSize * pScale : pHalfSize;

            //0
            pVertices[pIndex].Position.X = pPos.X + mHalfSize;
            // Six vertices from pIndex form two triangles of a non-indexed list: (top-right,
            // top-left, bottom-right) and (bottom-right, top-left, bottom-left). The array must
            // hold at least pIndex + 6 elements, and quad k in a group would start at 6 * k. A
            // scale above zero multiplies the half size; otherwise it is used as is.
            pVertices[pIndex].Position.Y = pPos.Y + mHalfSize;
            pVertices[pIndex].Position.Z = pPos.Z;
            // Color.ToVector3 drops alpha and maps each byte channel to 0..1, so 255 becomes 1.0.
            pVertices[pIndex].Color = pColor.ToVector3();

            //1
            pVertices[1 + pIndex].Position.X = pPos.X - mHalfSize;
            pVertices[1 + pIndex].Position.Y = pPos.Y + mHalfSize;
            pVertices[1 + pIndex].Position.Z = pPos.Z;
            pVertices[1 + pIndex].Color = pColor.ToVector3();

            //2
            pVertices[2 + pIndex].Position.X = pPos.X + mHalfSize;
            pVertices[2 + pIndex].Position.Y = pPos.Y - mHalfSize;
            pVertices[2 + pIndex].Position.Z = pPos.Z;
            pVertices[2 + pIndex].Color = pColor.ToVector3();

            //3
            pVertices[3 + pIndex].Position.X = pPos.X + mHalfSize;
            // Vertex 3 repeats vertex 2's position and vertex 4 repeats vertex 1's, so the two
            // triangles share the top-left to bottom-right diagonal.
            pVertices[3 + pIndex].Position.Y = pPos.Y - mHalfSize;
            pVertices[3 + pIndex].Position.Z = pPos.Z;
            pVertices[3 + pIndex].Color = pColor.ToVector3();

            //4
            pVertices[4 + pIndex].Position.X = pPos.X - mHalfSize;
            pVertices[4 + pIndex].Position.Y = pPos.Y + mHalfSize;
            pVertices[4 + pIndex].Position.Z = pPos.Z;
            pVertices[4 + pIndex].Color = pColor.ToVector3();

            //5
            pVertices[5 + pIndex].Position.X = pPos.X - mHalfSize;
            pVertices[5 + pIndex].Position.Y = pPos.Y - mHalfSize;
            pVertices[5 + pIndex].Position.Z = pPos.Z;
            pVertices[5 + pIndex].Color = pColor.ToVector3();
        }

        /// <summary>
        ///  UPDATES A QUAD VERTEX REF WITH A GIVEN POSTION
        /// </summary>
        /// <param name="pVertices"></param>
        /// <param name="pIndex"></param>
        /// <param name="pPos"></param>
        /// <param name="pColor"></param>
        /// <param name="pHalfSize"></param>
        internal static void UpdateTriQuadGroupVertexPosPNTC(VertexPNTC[] pVertices, int pIndex, ref Vector3 pPos, ref Color pColor, ref float pHalfSize)
        {
            //LEFTHANDED
            var mHalfSize = pHalfSize;

            //0
            pVertices[pIndex].Position.X = pPos.X + mHalfSize;
            // Same six-vertex layout as the scaled overload, with the half size used directly.
            pVertices[pIndex].Position.Y = pPos.Y + mHalfSize;
            pVertices[pIndex].Position.Z = pPos.Z;
            pVertices[pIndex].Color = pColor.ToVector3();

            //1
            pVertices[1 + pIndex].Position.X = pPos.X - mHalfSize;
            pVertices[1 + pIndex].Position.Y = pPos.Y + mHalfSize;
            pVertices[1 + pIndex].Position.Z = pPos.Z;
            pVertices[1 + pIndex].Color = pColor.ToVector3();

            //2
            pVertices[2 + pIndex].Position.X = pPos.X + mHalfSize;
            pVertices[2 + pIndex].Position.Y = pPos.Y - mHalfSize;
            pVertices[2 + pIndex].Position.Z = pPos.Z;
            pVertices[2 + pIndex].Color = pColor.ToVector3();

            //3
            pVertices[3 + pIndex].Position.X = pPos.X + mHalfSize;
            pVertices[3 + pIndex].Position.Y = pPos.Y - mHalfSize;
            pVertices[3 + pIndex].Position.Z = pPos.Z;
            pVertices[3 + pIndex].Color = pColor.ToVector3();

            //4
            pVertices[4 + pIndex].Position.X = pPos.X - mHalfSize;
            pVertices[4 + pIndex].Position.Y = pPos.Y + mHalfSize;
            pVertices[4 + pIndex].Position.Z = pPos.Z;
            pVertices[4 + pIndex].Color = pColor.ToVector3();

            //5
            pVertices[5 + pIndex].Position.X = pPos.X - mHalfSize;
            pVertices[5 + pIndex].Position.Y = pPos.Y - mHalfSize;
            pVertices[5 + pIndex].Position.Z = pPos.Z;
            pVertices[5 + pIndex].Color = pColor.ToVector3();

        }


        /// <summary>
        ///  UPDATES A QUAD VERTEX REF WITH A GIVEN POSTION
        /// </summary>
        /// <param name="pVertices"></param>
        /// <param name="pIndex"></param>
        /// <param name="pPos"></param>
        /// <param name="pColor"></param>
        /// <param name="pHalfSize"></param>
        internal static void UpdateTriQuadGroupVertexPosPNTC(VertexPNTC[] pVertices, int pIndex, ref Vector3 pPos, ref Color pColor, ref float pHalfSize, float pRotDegree)
        {
            //LEFT HAND DRAWING
            var mHalfSize = pHalfSize;

            //0
            pVertices[pIndex].Position.X = pPos.X + mHalfSize;
            // This overload writes only four vertices, pIndex through pIndex + 3, in the
            // UpdateQuadVertexPos corner order. Its vertex 3 is bottom-left, while in the
            // six-vertex overloads it is bottom-right, so the two layouts cannot share one buffer
            // region.
            pVertices[pIndex].Position.Y = pPos.Y + mHalfSize;
            pVertices[pIndex].Position.Z = pPos.Z;
            pVertices[pIndex].Color = pColor.ToVector3();

            //1
            pVertices[1 + pIndex].Position.X = pPos.X - mHalfSize;
            pVertices[1 + pIndex].Position.Y = pPos.Y + mHalfSize;
            pVertices[1 + pIndex].Position.Z = pPos.Z;
            pVertices[1 + pIndex].Color = pColor.ToVector3();

            //2
            pVertices[2 + pIndex].Position.X = pPos.X + mHalfSize;
            pVertices[2 + pIndex].Position.Y = pPos.Y - mHalfSize;
            pVertices[2 + pIndex].Position.Z = pPos.Z;
            pVertices[2 + pIndex].Color = pColor.ToVector3();

            //3
            pVertices[3 + pIndex].Position.X = pPos.X - mHalfSize;
            pVertices[3 + pIndex].Position.Y = pPos.Y - mHalfSize;
            pVertices[3 + pIndex].Position.Z = pPos.Z;
            pVertices[3 + pIndex].Color = pColor.ToVector3();
        }

        /// <summary>
        /// CALCULATES VERTEX NORMALS FROM A GIVEN VERTEX PNT ARRAY
        /// </summary>
        /// <param name="pIndices"></param>
        /// <param name="pVertices"></param>
        public static void GenerateVertexPntNormals(ref short[] pIndices, ref VertexPNT[] pVertices)
        {
            // локальные переменные:
            var v0 = Vector3.Zero; 
            // Builds smooth normals. Each indexed triangle's normalized face normal is added to
            // its three vertices, and the sums are then normalized, so a vertex shared by several
            // triangles ends up with their averaged direction, each face weighted equally whatever
            // its area.
            var v1 = Vector3.Zero; 
            var vNormal = Vector3.Zero; 

            // обнуляем
            for (int index = 0; index < pVertices.Length; index++)
            {
                // Normals are cleared first because the loop below accumulates with +=; without
                // this, old normals would bias the result.
                pVertices[index].Normal.X = 0;
                pVertices[index].Normal.Y = 0;
                pVertices[index].Normal.Z = 0;
            }

            // получаем нормали
            for (var index = 0; index < pIndices.Length / 3; ++index)
            {
                // Integer division drops trailing indices, so 10 indices give 3 triangles. An
                // index outside the vertex array throws inside the try, and that triangle is
                // skipped while the rest continue.
                try
                {
                    // v0 = B - A and v1 = A - C; for A (0,0,0), B (1,0,0), C (0,1,0) this gives
                    // (1,0,0) x (0,-1,0) = (0,0,-1), so the normal's side follows the index order.
                    v0 = pVertices[pIndices[index * 3 + 1]].Position - pVertices[pIndices[index * 3]].Position;
                    v1 = pVertices[pIndices[index * 3]].Position - pVertices[pIndices[index * 3 + 2]].Position;
                    vNormal = Vector3.Cross(v0, v1);

                    // A zero-area triangle gives a zero cross product, and normalizing a
                    // zero-length vector divides by zero.
                    vNormal.Normalize();

                    // All three corners receive the same face normal, so a vertex's sum grows with
                    // the number of triangles that use it.
                    pVertices[pIndices[index * 3]].Normal += vNormal;
                    pVertices[pIndices[index * 3 + 1]].Normal += vNormal;
                    pVertices[pIndices[index * 3 + 2]].Normal += vNormal;
                }
                catch
                { }
            }

            // нормализуем векторные суммы в индексах вершин 
            for (int index = 0; index < pVertices.Length; index++)
                pVertices[index].Normal.Normalize();
        }


        /// <summary>
        /// Works on consecutive vertices without indices. The loop advances i by 1 and the body
        /// adds 2, so groups start at 0, 3, 6 and so on, but each group writes four vertices, i
        /// through i + 3. The last vertex of one group is therefore overwritten by the next. With 7
        /// vertices, groups start at 0 and 3; with 3 or fewer, nothing is written.
        /// </summary>
        public static void GenerateVertexPntNormals(VertexPNT[] pVertices)
        {
            Vector3 lSum = Vector3.Zero;
            Vector3 lLastSum = Vector3.Zero;

            for (int i = 0, iEnd = pVertices.Length; i + 3 < iEnd; i++)
            {
                // The first group takes the plain face normal of vertices i, i + 1 and i + 2.
                if (i == 0)
                {
                    //LEFT HANDED
                    lSum = Vector3.Cross(pVertices[i + 1].Position - pVertices[i].Position, pVertices[i + 2].Position - pVertices[i].Position);
                    lSum.Normalize();

                    pVertices[i].Normal = lSum;
                    pVertices[i + 1].Normal = lSum;
                    pVertices[i + 2].Normal = lSum;
                    pVertices[i + 3].Normal = lSum;

                    lLastSum = lSum;
                }
                else
                {
                    //LEFT HANDED
                    lSum = Vector3.Cross(pVertices[i + 1].Position - pVertices[i].Position, pVertices[i + 2].Position - pVertices[i].Position);

                    // After the first group, the face normal is crossed with the previous group's
                    // result and normalized, so the stored normal is perpendicular to both. When
                    // the two are parallel, the cross product is zero.
                    lSum.Normalize();
                    lSum = Vector3.Cross(lSum, lLastSum);
                    lSum.Normalize();

                    pVertices[i].Normal = lSum;
                    pVertices[i + 1].Normal = lSum;
                    pVertices[i + 2].Normal = lSum;
                    pVertices[i + 3].Normal = lSum;

                    lLastSum = lSum;
                }

                // Together with the loop's own i++, this moves to the next group three vertices
                // later.
                i += 2;
            }
        }

        /// <summary>
        /// Same grouping and normal rule as the VertexPNT overload; only Position is read and only
        /// Normal is written, so Tangent and BiNormal are left as they are.
        /// </summary>
        public static void GenerateVertexPntNormals(VertexPNTTB[] pVertices)
        {
            Vector3 lSum = Vector3.Zero;
            Vector3 lLastSum = Vector3.Zero;

            for (int i = 0, iEnd = pVertices.Length; i + 3 < iEnd; i++)
            {


                if (i == 0)
                {
                    //LEFT HANDED
                    lSum = Vector3.Cross(pVertices[i + 1].Position - pVertices[i].Position, pVertices[i + 2].Position - pVertices[i].Position);
                    lSum.Normalize();

                    pVertices[i].Normal = lSum;
                    pVertices[i + 1].Normal = lSum;
                    pVertices[i + 2].Normal = lSum;
                    pVertices[i + 3].Normal = lSum;

                    lLastSum = lSum;
                }
                else
                {
                    //LEFT HANDED
                    lSum = Vector3.Cross(pVertices[i + 1].Position - pVertices[i].Position, pVertices[i + 2].Position - pVertices[i].Position);

                    lSum.Normalize();
                    lSum = Vector3.Cross(lSum, lLastSum);
                    lSum.Normalize();

                    pVertices[i].Normal = lSum;
                    pVertices[i + 1].Normal = lSum;
                    pVertices[i + 2].Normal = lSum;
                    pVertices[i + 3].Normal = lSum;

                    lLastSum = lSum;
                }

                i += 2;
            }
        }

        /// <summary>
        /// Computes a tangent frame for the corner at pos1. edge1 and edge2 run from pos1 to pos3
        /// and pos2, each paired with the matching UV delta. The edges and UV deltas are normalized
        /// before solving, so only their directions count, not their lengths.
        /// </summary>
        public static void GenerateTangent(ref Vector3 pos1, ref Vector3 pos2, ref Vector3 pos3, ref Vector2 texCoord1,
            ref Vector2 texCoord2, ref Vector2 texCoord3, ref Vector3 normal, out Vector4 tangent)
        {
            Vector3 edge1 = pos3 - pos1;
            Vector3 edge2 = pos2 - pos1;

            edge1.Normalize();
            edge2.Normalize();

            Vector2 tempVec5 = texCoord3 - texCoord1;
            Vector2 tempVec6 = texCoord2 - texCoord1;

            tempVec5.Normalize();
            tempVec6.Normalize();

            Vector3 tan0;
            Vector3 tan1;

            // det is the 2x2 determinant of the two UV deltas, with tempVec5 paired with edge1 and
            // tempVec6 with edge2.
            float det = tempVec5.X * tempVec6.Y - tempVec5.Y * tempVec6.X;

            // When the UV deltas are parallel or zero, no unique solution exists, so fixed axes
            // are used instead: X as the tangent and Y as the bitangent.
            if (Math.Abs(det) < 1e-06f)
            {
                tan0 = Vector3.UnitX;
                tan1 = Vector3.UnitY;
            }
            else
            {
                det = 1.0f / det;

                // tan0 follows increasing U and tan1 follows increasing V. Example: edge1 (1,0,0)
                // with UV delta (1,0) and edge2 (0,1,0) with UV delta (0,1) give det 1, tan0
                // (1,0,0) and tan1 (0,1,0).
                tan0.X = (tempVec6.Y * edge1.X - tempVec5.Y * edge2.X) * det;
                tan0.Y = (tempVec6.Y * edge1.Y - tempVec5.Y * edge2.Y) * det;
                tan0.Z = (tempVec6.Y * edge1.Z - tempVec5.Y * edge2.Z) * det;

                tan1.X = (-tempVec6.X * edge1.X + tempVec5.X * edge2.X) * det;
                tan1.Y = (-tempVec6.X * edge1.Y + tempVec5.X * edge2.Y) * det;
                tan1.Z = (-tempVec6.X * edge1.Z + tempVec5.X * edge2.Z) * det;

                tan0.Normalize();
                tan1.Normalize();
            }

            Vector3 tempVec7 = Vector3.Cross(normal, tan0);

            // w is the handedness sign: +1 when normal x tangent points the same way as the V
            // direction, -1 when the UVs are mirrored. In the example above, (0,0,1) x (1,0,0) =
            // (0,1,0), and its dot with tan1 is 1, so w = 1.
            var w = Vector3.Dot(tempVec7, tan1) < 0.0f ? -1.0f : 1.0f;

            tangent.X = tan0.X;
            tangent.Y = tan0.Y;
            tangent.Z = tan0.Z;
            tangent.W = w;
        }

        /// <summary>
        /// Forwards directly to CalcMesh_TangentAndBiNormal.
        /// </summary>
        internal static void GenerateTangentBinormalVertexData(MeshGroup[] pMeshGroup) { CalcMesh_TangentAndBiNormal(pMeshGroup); }

        /// <summary>
        /// tangent (and binormal) of every triangle vertex of the mesh groups, from positions, uvs and normals
        /// </summary>
        internal static void CalcMesh_TangentAndBiNormal(MeshGroup[] pMeshGroup)
        {
            // t4 is reused as GenerateTangent's out value for every vertex.
            Vector4 t4;
            foreach (var mMeshGroup in pMeshGroup)
            {
                foreach (var mFrame in mMeshGroup.LOD)
                {
                    MeshVertices v = mFrame.Buffer;
                    // count is the length of the array matching VertexType. PNT buffers and any
                    // other type get 0, so their triangle loop never runs.
                    int count = v.VertexType == VertexType.PNTT ? v.VerticesPNTT.Length : v.VertexType == VertexType.PNTTB ? v.VerticesPNTTB.Length
                              : v.VertexType == VertexType.PNTTWI ? v.VerticesPNTTWI.Length : v.VertexType == VertexType.PNTTBWI ? v.VerticesPNTTBWI.Length : 0;
                    // Only full triples are used: with count 8, triangles start at 0 and 3, and
                    // vertices 6 and 7 are left unchanged.
                    for (int i = 0; i + 2 < count; i += 3)
                    {
                        for (int k = 0; k < 3; k++)
                        {
                            // Rotates the corners so each vertex in turn is the pivot: k = 0 gives
                            // (i, i+1, i+2), k = 1 gives (i+1, i+2, i), k = 2 gives (i+2, i, i+1).
                            // Each vertex gets a tangent from its own triangle and its own normal,
                            // with nothing averaged across triangles.
                            int a = i + k, b = i + (k + 1) % 3, c = i + (k + 2) % 3;
                            // The type is tested again per vertex. The final else branch can only
                            // be reached for PNTTBWI, because count is 0 for every type outside
                            // the four tested here.
                            if (v.VertexType == VertexType.PNTT)
                            {
                                var p = v.VerticesPNTT;
                                GenerateTangent(ref p[a].Position, ref p[b].Position, ref p[c].Position, ref p[a].TextureUV, ref p[b].TextureUV, ref p[c].TextureUV, ref p[a].Normal, out t4);
                                // Vertex types without a BiNormal keep only X, Y and Z, so the
                                // handedness sign in t4.W is dropped.
                                p[a].Tangent = new Vector3(t4.X, t4.Y, t4.Z);
                            }
                            else if (v.VertexType == VertexType.PNTTB)
                            {
                                var p = v.VerticesPNTTB;
                                GenerateTangent(ref p[a].Position, ref p[b].Position, ref p[c].Position, ref p[a].TextureUV, ref p[b].TextureUV, ref p[c].TextureUV, ref p[a].Normal, out t4);
                                p[a].Tangent = new Vector3(t4.X, t4.Y, t4.Z);
                                // The binormal is normal x tangent scaled by the handedness sign,
                                // so mirrored UVs flip it: N (0,0,1) and T (1,0,0) with w = 1 give
                                // (0,1,0).
                                p[a].BiNormal = Vector3.Cross(p[a].Normal, p[a].Tangent) * t4.W;
                            }
                            else if (v.VertexType == VertexType.PNTTWI)
                            {
                                var p = v.VerticesPNTTWI;
                                GenerateTangent(ref p[a].Position, ref p[b].Position, ref p[c].Position, ref p[a].TextureUV, ref p[b].TextureUV, ref p[c].TextureUV, ref p[a].Normal, out t4);
                                p[a].Tangent = new Vector3(t4.X, t4.Y, t4.Z);
                            }
                            else
                            {
                                var p = v.VerticesPNTTBWI;
                                GenerateTangent(ref p[a].Position, ref p[b].Position, ref p[c].Position, ref p[a].TextureUV, ref p[b].TextureUV, ref p[c].TextureUV, ref p[a].Normal, out t4);
                                p[a].Tangent = new Vector3(t4.X, t4.Y, t4.Z);
                                p[a].BiNormal = Vector3.Cross(p[a].Normal, p[a].Tangent) * t4.W;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds an orthonormal basis from forward and up: right = up x forward and up' = forward
        /// x right. The three rows become a 3x3 rotation, which is converted to a quaternion from
        /// its trace, or from its largest diagonal entry when the trace is not positive.
        /// </summary>
        private static Quaternion QuaternionLookRotation(Vector3 forward, Vector3 up)
        {
            // Ensure that forward and up vectors are normalized
            forward.Normalize();
            // forward has already been normalized in place, so this second normalize returns the
            // same unit vector.
            Vector3 vector = Vector3.Normalize(forward);
            // If up is parallel to forward, the cross product is zero, and normalizing it divides
            // by zero.
            Vector3 vector2 = Vector3.Normalize(Vector3.Cross(up, vector));
            Vector3 vector3 = Vector3.Cross(vector, vector2);
            var m00 = vector2.X;
            var m01 = vector2.Y;
            var m02 = vector2.Z;

            var m10 = vector3.X;
            var m11 = vector3.Y;
            var m12 = vector3.Z;

            var m20 = vector.X;
            var m21 = vector.Y;
            var m22 = vector.Z;

            // num8 is the trace m00 + m11 + m22 of the rotation matrix.
            float num8 = (m00 + m11) + m22;
            var quaternion = new Quaternion();
            if (num8 > 0f)
            {
                // Example: forward (0,0,1) with up (0,1,0) gives right (1,0,0) and up' (0,1,0).
                // The trace is 3, so num = sqrt(4) = 2, W = 1, and X, Y and Z are 0: the identity
                // rotation.
                float num = (float)Math.Sqrt(num8 + 1f);
                quaternion.W = num * 0.5f;
                num = 0.5f / num;
                quaternion.X = (m12 - m21) * num;
                quaternion.Y = (m20 - m02) * num;
                quaternion.Z = (m01 - m10) * num;
                return quaternion;
            }

            // With a non-positive trace, the largest diagonal entry picks the component to solve
            // first. This keeps the square root's argument large, so the divisions by num7, num6
            // or num5 stay well conditioned.
            if ((m00 >= m11) && (m00 >= m22))
            {
                float num7 = (float)Math.Sqrt(((1f + m00) - m11) - m22);
                float num4 = 0.5f / num7;
                quaternion.X = 0.5f * num7;
                quaternion.Y = (m01 + m10) * num4;
                quaternion.Z = (m02 + m20) * num4;
                quaternion.W = (m12 - m21) * num4;
                return quaternion;
            }
            // m00 is not the largest here, so Y is taken when m11 exceeds m22.
            if (m11 > m22)
            {
                float num6 = (float)Math.Sqrt(((1f + m11) - m00) - m22);
                float num3 = 0.5f / num6;
                quaternion.X = (m10 + m01) * num3;
                quaternion.Y = 0.5f * num6;
                quaternion.Z = (m21 + m12) * num3;
                quaternion.W = (m20 - m02) * num3;
                return quaternion;
            }
            // Otherwise m22 is the largest diagonal entry, and Z is solved first.
            float num5 = (float)Math.Sqrt(((1f + m22) - m00) - m11);
            float num2 = 0.5f / num5;
            quaternion.X = (m20 + m02) * num2;
            quaternion.Y = (m21 + m12) * num2;
            quaternion.Z = 0.5f * num5;
            quaternion.W = (m01 - m10) * num2;
            return quaternion;
        }

#endregion
    }
#endregion
}
