using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.D3D.Core;
using FENREVIA.Content.Texture;

namespace FENREVIA.Content.Mesh
{
    /// <summary>
    /// Loads a compiled XNA model (.xnb) through the ContentManager into a MeshContent:
    /// one mesh group per mesh part, vertices as a triangle list of the asked vertex type
    /// </summary>
    internal static class XnbMeshLoader
    {
        internal static void Load(MeshContent meshContent, string filePath, VertexType vertexType, ContentManager content)
        {
            string assetName = filePath.EndsWith(".xnb", StringComparison.OrdinalIgnoreCase) ? filePath.Substring(0, filePath.Length - 4) : filePath;

            Model model = null;
            try
            {
                model = content.Load<Model>(assetName);
            }
            catch (Exception e)
            {
                throw new Exception("Unable to load XNB model or file does not exist |" + filePath, e);
            }

            Matrix[] bones = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(bones);

            List<MeshGroup> groups = new List<MeshGroup>();
            Vector3 min = new Vector3(float.MaxValue), max = new Vector3(float.MinValue);

            foreach (ModelMesh mesh in model.Meshes)
            {
                Matrix world = bones[mesh.ParentBone.Index];
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    Vector3[] positions, normals; Vector2[] uvs;
                    ReadTriangles(part, ref world, out positions, out normals, out uvs);

                    Vector3 gMin = new Vector3(float.MaxValue), gMax = new Vector3(float.MinValue);
                    for (int i = 0; i < positions.Length; i++)
                    {
                        gMin = Vector3.Min(gMin, positions[i]);
                        gMax = Vector3.Max(gMax, positions[i]);
                    }
                    min = Vector3.Min(min, gMin);
                    max = Vector3.Max(max, gMax);

                    MeshFrameBuffer frame = new MeshFrameBuffer();
                    frame.ZU000000073 = vertexType;
                    frame.ZU000000074 = new MeshVertices(vertexType, PrimitiveType.TriangleList);
                    FillVertices(frame.ZU000000074, vertexType, positions, normals, uvs);
                    frame.ZU000000074.CountAll();
                    frame.ZU000000063 = new MinMax(gMin, gMax);

                    MeshGroup group = new MeshGroup();
                    group.name = mesh.Name;
                    group._uid = meshContent.uid;
                    group.ZU000000047 = groups.Count;
                    group.ZU000000043 = part.PrimitiveCount;
                    group.ZU000000044 = positions.Length;
                    group.ZU000000048 = 1;
                    group._frames = new MeshFrameBuffer[] { frame };
                    Helper.Graphics.CalcMesh_TangentAndBiNormal(new MeshGroup[] { group });
                    frame.CreateVertexBuffer();

                    MeshMaterial material = new MeshMaterial();
                    BasicEffect effect = part.Effect as BasicEffect;
                    if (effect != null && effect.Texture != null)
                    {
                        group.ZU000000046 = TextureName(effect.Texture.Name);
                        material.diffuseTextureContent = ZGLOBAL._TextureContMngr.Load(effect.Texture, group.ZU000000046);
                    }
                    group.AddNewMaterial(material);

                    groups.Add(group);
                    meshContent.facesCount += group.ZU000000043;
                    meshContent.verticesCount += group.ZU000000044;
                }
            }

            meshContent.meshGroups = groups.ToArray();
            meshContent.groupsCount = groups.Count;
            meshContent.framesCount = 1;
            meshContent.baseMinMax = new MinMax[] { new MinMax(min, max) };
            meshContent.isAnimatedMesh = false;
        }

        // the pipeline builds a model's texture "Name.png" as the asset "dir/Name_0": the name is the texture file's own
        internal static string TextureName(string assetName)
        {
            string name = assetName.Replace('\\', '/');
            name = name.Substring(name.LastIndexOf('/') + 1);
            return Regex.Replace(name, @"_\d+$", "");
        }

        // the part's indexed triangles as a plain triangle list, in model space
        private static void ReadTriangles(ModelMeshPart part, ref Matrix world, out Vector3[] positions, out Vector3[] normals, out Vector2[] uvs)
        {
            VertexDeclaration declaration = part.VertexBuffer.VertexDeclaration;
            int stride = declaration.VertexStride;
            byte[] data = new byte[part.VertexBuffer.VertexCount * stride];
            part.VertexBuffer.GetData<byte>(data);

            int posOffset = -1, normalOffset = -1, uvOffset = -1;
            foreach (VertexElement element in declaration.GetVertexElements())
            {
                if (element.VertexElementUsage == VertexElementUsage.Position && element.UsageIndex == 0) posOffset = element.Offset;
                if (element.VertexElementUsage == VertexElementUsage.Normal && element.UsageIndex == 0) normalOffset = element.Offset;
                if (element.VertexElementUsage == VertexElementUsage.TextureCoordinate && element.UsageIndex == 0) uvOffset = element.Offset;
            }

            int count = part.PrimitiveCount * 3;
            int[] indices = new int[count];
            if (part.IndexBuffer.IndexElementSize == IndexElementSize.SixteenBits)
            {
                ushort[] shorts = new ushort[count];
                part.IndexBuffer.GetData<ushort>(part.StartIndex * 2, shorts, 0, count);
                for (int i = 0; i < count; i++) indices[i] = shorts[i];
            }
            else
            {
                part.IndexBuffer.GetData<int>(part.StartIndex * 4, indices, 0, count);
            }

            positions = new Vector3[count];
            normals = new Vector3[count];
            uvs = new Vector2[count];
            for (int i = 0; i < count; i++)
            {
                int at = (indices[i] + part.VertexOffset) * stride;
                if (posOffset >= 0) positions[i] = Vector3.Transform(ReadVector3(data, at + posOffset), world);
                if (normalOffset >= 0) normals[i] = Vector3.Normalize(Vector3.TransformNormal(ReadVector3(data, at + normalOffset), world));
                if (uvOffset >= 0) uvs[i] = new Vector2(BitConverter.ToSingle(data, at + uvOffset), BitConverter.ToSingle(data, at + uvOffset + 4));
            }
        }

        private static Vector3 ReadVector3(byte[] data, int at)
        {
            return new Vector3(BitConverter.ToSingle(data, at), BitConverter.ToSingle(data, at + 4), BitConverter.ToSingle(data, at + 8));
        }

        private static void FillVertices(MeshVertices vertices, VertexType vertexType, Vector3[] p, Vector3[] n, Vector2[] uv)
        {
            int count = p.Length;
            switch (vertexType)
            {
                case VertexType.PNTT:
                    vertices._verticesPNTT = new VertexPNTT[count];
                    for (int i = 0; i < count; i++) vertices._verticesPNTT[i] = new VertexPNTT(p[i], n[i], uv[i], Vector3.Zero);
                    break;
                case VertexType.PNTTB:
                    vertices._verticesPNTTB = new VertexPNTTB[count];
                    for (int i = 0; i < count; i++) vertices._verticesPNTTB[i] = new VertexPNTTB(p[i], n[i], uv[i], Vector3.Zero, Vector3.Zero);
                    break;
                case VertexType.PNTTWI:
                    vertices._verticesPNTTWI = new VertexPNTTWI[count];
                    for (int i = 0; i < count; i++) vertices._verticesPNTTWI[i] = new VertexPNTTWI(p[i], n[i], uv[i], Vector3.Zero, Vector3.Zero, Vector3.Zero);
                    break;
                case VertexType.PNTTBWI:
                    vertices._verticesPNTTBWI = new VertexPNTTBWI[count];
                    for (int i = 0; i < count; i++) vertices._verticesPNTTBWI[i] = new VertexPNTTBWI(p[i], n[i], uv[i], Vector3.Zero, Vector3.Zero, Vector3.Zero, Vector3.Zero);
                    break;
                default:
                    vertices._verticesPNT = new VertexPNT[count];
                    for (int i = 0; i < count; i++) vertices._verticesPNT[i] = new VertexPNT(p[i], n[i], uv[i]);
                    break;
            }
        }
    }
}
