/*
 * Parses Wavefront OBJ text into engine mesh data. LoadLegacyObj puts every face into one
 * MeshGroup, LoadObj starts a new MeshGroup for each run of consecutive face lines, and
 * LoadStaticObj turns lines the caller has already read into a flat PNTTB vertex array. The two
 * file loaders read the file as compressed or plain text and build per-vertex position, normal,
 * UV, tangent and binormal values. They then fill MeshContent with groups, frame buffers, bounds
 * and a default joint and animation key, and only then call LoadMaterialLibrary. That call has to
 * come last because it matches each group's materialName and writes into that group's
 * materials[0].
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace FENREVIA.Content.Mesh
{
    /// <summary>
    /// Holds no state of its own, since every parsing list lives inside a single call; the only
    /// shared state it touches is the global texture content manager used by LoadMaterialLibrary.
    /// </summary>
    internal static class ObjMeshLoader
    {
        #region Methods (4) 

        // Internal Methods (4) 

        /// <summary>
        /// Load a legacy obj file
        /// </summary>
        internal static Boolean LoadLegacyObj(MeshContent meshContent, String uri,
                                         D3D.Core.VertexType meshVertexType,
                                         Boolean generateTangentBinormal, Boolean flipU,
                                         Boolean flipV, Boolean isCompressed)
        {
            // Only the list that matches meshVertexType is allocated and the rest stay null. Both
            // the vertex-building switch and the copy into the frame buffer select on the same
            // meshVertexType, so only the allocated list is ever touched.
            List<D3D.Core.VertexPNT> _VerticesPNT = null;
            List<D3D.Core.VertexPNTT> _VerticesPNTT = null;
            List<D3D.Core.VertexPNTTB> _VerticesPNTTB = null;
            List<D3D.Core.VertexPNTTWI> _VerticesPNTTWI = null;
            List<D3D.Core.VertexPNTTBWI> _VerticesPNTTBWI = null;
            switch (meshVertexType)
            {
                case D3D.Core.VertexType.PNT:
                    _VerticesPNT = new List<D3D.Core.VertexPNT>(); break;
                case D3D.Core.VertexType.PNTT:
                    _VerticesPNTT = new List<D3D.Core.VertexPNTT>(); break;
                case D3D.Core.VertexType.PNTTB:
                    _VerticesPNTTB = new List<D3D.Core.VertexPNTTB>(); break;
                case D3D.Core.VertexType.PNTTWI:
                    _VerticesPNTTWI = new List<D3D.Core.VertexPNTTWI>(); break;
                case D3D.Core.VertexType.PNTTBWI:
                    _VerticesPNTTBWI = new List<D3D.Core.VertexPNTTBWI>(); break;
            }
            // Raw OBJ attribute pools, kept in file order; face tokens refer into them with
            // one-based indices, so token value 1 means element 0.
            List<Vector3> _PositionObj = new List<Vector3>();
            List<Vector3> _NormalObj = new List<Vector3>();
            List<Vector2> _UVObj = new List<Vector2>();
            List<Vector3> _TangentObj = new List<Vector3>();
            List<Vector3> _BinormalObj = new List<Vector3>(); 

            Vector3 vert, norm, tang;
            Vector2 uv;
            Vector3 tangent, binormal;
            String[] parts;
            String inLine;
            string objName = "";
            string groupName = "";
            string txID = "";
            int facesCount = 0;
            // begin makes the first face vertex seed both _Min and _Max, so the box starts at a
            // real point rather than the origin; otherwise a mesh lying entirely at positive
            // coordinates would still report (0,0,0) as its minimum.
            bool begin = true;
            Vector3 _Min = Vector3.Zero, _Max = Vector3.Zero;

            String[] Data = null;
            // Compressed input is decompressed into lines and plain input is read as text lines;
            // either way each element of Data holds one OBJ statement.
            if (isCompressed)
            {
                Data = FENREVIA.IO.FileHelper.DecompressBytesFileToStringArray(uri);
            }
            else
            {
                Data = FENREVIA.Helper.IO.ReadAllTextLinesFromFile(uri);
            }

            string l = "";
            foreach (var ln in Data)
            {
                // Lines are trimmed first so indentation cannot hide the keyword; blank lines and
                // lines starting with # are skipped.
                l = ln.Trim();
                if (l == string.Empty || l.StartsWith("#")) continue;
                // RemoveEmptyEntries lets several spaces separate fields, so 'v  1 2  3' still
                // gives four tokens, and lowercasing the keyword makes 'V' and 'v' behave alike.
                string[] temp = l.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string str = temp[0].ToLower();
                int index = 0;
                switch (str)
                {
                    case "v":
                        // Coordinates are parsed with the invariant culture so '1.5' reads as one
                        // and a half whatever the system locale; a line with fewer than three
                        // components throws IndexOutOfRangeException.
                        _PositionObj.Add(new Vector3(float.Parse(temp[1], CultureInfo.InvariantCulture), float.Parse(temp[2], CultureInfo.InvariantCulture), float.Parse(temp[3], CultureInfo.InvariantCulture)));
                        break;
                    case "vt":
                        _UVObj.Add(new Vector2(float.Parse(temp[1], CultureInfo.InvariantCulture), float.Parse(temp[2], CultureInfo.InvariantCulture)));
                        break;
                    case "vn":
                        _NormalObj.Add(new Vector3(float.Parse(temp[1], CultureInfo.InvariantCulture), float.Parse(temp[2], CultureInfo.InvariantCulture), float.Parse(temp[3], CultureInfo.InvariantCulture)));
                        break;
                    case "o":
                        // Only the first o, usemtl and g statement is kept because this loader
                        // builds a single group. Substring(2) drops 'o ' and keeps the rest of the
                        // trimmed line, spaces included, so 'o Box 01' gives 'Box 01'.
                        if (objName == "")
                            objName = l.Substring(2, l.Length - 2);
                        break;
                    case "usemtl":
                        if (txID == "")
                            txID = l.Substring(7, l.Length - 7);
                        break;
                    case "g":
                        if (groupName == "")
                            groupName = l.Substring(2, l.Length - 2);
                        break;
                    case "f":
                        facesCount++;
                        // Only triangles are accepted: the keyword plus three vertex tokens makes
                        // four entries, so a quad line such as 'f 1 2 3 4' throws and aborts the
                        // whole load.
                        if (temp.Length != 4)
                            throw new Exception("Invalid obj face count");
                        for (int i = 1; i < temp.Length; i++)
                        {
                            inLine = temp[i];
                            //initialize
                            vert = Vector3.Zero;
                            norm = Vector3.Zero;
                            uv = Vector2.Zero;
                            tang = Vector3.Zero;
                            tangent = Vector3.Zero;
                            binormal = Vector3.Zero;

                            if (inLine.Contains("/"))
                            {
                                // A token has the form position/uv/normal with the later parts
                                // optional; '5/2/7' selects position 4, UV 1 and normal 6 after
                                // the one-based shift.
                                parts = inLine.Split(new char[] { '/' });

                                if (parts.Length >= 1)
                                    if (_PositionObj.Count > 0)
                                    {
                                        index = int.Parse(parts[0]) - 1;
                                        // An index past the end of the pool leaves the value at
                                        // zero instead of throwing.
                                        if (index < _PositionObj.Count)
                                            vert = _PositionObj[index];
                                    }

                                if (parts.Length >= 2)
                                {
                                    // When the file has no vt lines, every vertex whose token has
                                    // a UV slot gets UV (0,1).
                                    if (_UVObj.Count == 0)
                                    {
                                        uv.X = 0;
                                        uv.Y = 1;
                                    }
                                    else
                                    {
                                        index = int.Parse(parts[1]) - 1;
                                        if (index < _UVObj.Count)
                                        {
                                            // Flipping negates the coordinate, so UV (0.25, 0.75)
                                            // with flipV becomes (0.25, -0.75) and with flipU
                                            // becomes (-0.25, 0.75).
                                            if (flipV || flipU)
                                            {
                                                if (flipU) uv.X = -_UVObj[index].X; else uv.X = _UVObj[index].X;
                                                if (flipV) uv.Y = -_UVObj[index].Y; else uv.Y = _UVObj[index].Y;
                                            }
                                            else uv = _UVObj[index];
                                        }
                                    }
                                }
                                if (parts.Length >= 3)
                                    if (_NormalObj.Count > 0)
                                    {
                                        // The normal is read into tang, and tang is what each
                                        // vertex constructor below receives in its second slot, so
                                        // in this method tang carries the normal, not a tangent.
                                        index = int.Parse(parts[2]) - 1;
                                        if (index < _NormalObj.Count)
                                            tang = _NormalObj[index];
                                    }
                            }
                            else
                            {
                                // A bare token such as '5' carries only a position, so uv stays
                                // (0,0) here, whereas LoadObj gives the same case (0,1).
                                index = int.Parse(inLine) - 1;
                                if (index < _PositionObj.Count)
                                    vert = _PositionObj[index];
                            }

                            if (begin)
                            {
                                _Min = vert;
                                _Max = vert;
                                begin = false;
                            }
                            // The vertex and the current bounds go in, and the out arguments
                            // replace _Min and _Max, so the box grows one vertex at a time.
                            FENREVIA.Helper.MinMax.GetMinMaxFromVec(vert, _Min, _Max, out _Min, out _Max);

                            // This test uses the ordering of the VertexType values, so a tangent
                            // is built for PNTT and for every value ordered after it.
                            if (meshVertexType >= D3D.Core.VertexType.PNTT)
                            {
                                // The tangent is the normal crossed with whichever of Forward or
                                // Up gives the longer result, which avoids a near-zero cross
                                // product when the normal lies along one of them. For example,
                                // normal (0,1,0) crossed with Forward (0,0,-1) gives (-1,0,0) of
                                // length 1, while crossed with Up it gives zero, so the tangent is
                                // (-1,0,0).
                                Vector3 cross0 = Vector3.Cross(tang, Vector3.Forward);
                                Vector3 cross1 = Vector3.Cross(tang, Vector3.Up);
                                tangent = cross0.Length() > cross1.Length() ? Vector3.Normalize(cross0) : Vector3.Normalize(cross1);
                            }
                            if (meshVertexType == D3D.Core.VertexType.PNTTB ||
                                meshVertexType == D3D.Core.VertexType.PNTTBWI)
                            {
                                // The binormal completes the frame: normal (0,1,0) crossed with
                                // tangent (-1,0,0) gives (0,0,1).
                                binormal = Vector3.Normalize(Vector3.Cross(tang, tangent));
                            }

                            // Only the list allocated at the top is filled; the two WI types get
                            // zero for their last two vectors.
                            switch (meshVertexType)
                            {
                                case D3D.Core.VertexType.PNT:
                                    _VerticesPNT.Add(new D3D.Core.VertexPNT(vert, tang, uv));
                                    break;
                                case D3D.Core.VertexType.PNTT:
                                    _VerticesPNTT.Add(new D3D.Core.VertexPNTT(vert, tang, uv, tangent));
                                    break;
                                case D3D.Core.VertexType.PNTTB:
                                    _VerticesPNTTB.Add(new D3D.Core.VertexPNTTB(vert, tang, uv, tangent, binormal));
                                    break;
                                case D3D.Core.VertexType.PNTTBWI:
                                    _VerticesPNTTBWI.Add(new D3D.Core.VertexPNTTBWI(vert, tang, uv, tangent, binormal, Vector3.Zero, Vector3.Zero));
                                    break;
                                case D3D.Core.VertexType.PNTTWI:
                                    _VerticesPNTTWI.Add(new D3D.Core.VertexPNTTWI(vert, tang, uv, tangent, Vector3.Zero, Vector3.Zero));
                                    break;
                            }
                        }
                        break;
                }//end switch
            }
            #region Create One FrameBuffer Mesh
            // All faces go into one MeshGroup with one frame. VerticesCount is three per face
            // because every face line must have three corners, so 10 faces give 30 vertices, which
            // matches the list length.
            MeshGroup pMesh = new MeshGroup();
            pMesh.directoryID = meshContent.directoryID;
            // The g name takes precedence over the o name, and if neither appeared the name is
            // empty.
            pMesh.name = groupName == "" ? objName : groupName;
            pMesh.materialName = txID;
            pMesh.indexFrame = 0;
            pMesh.FacesCount = facesCount;
            pMesh.VerticesCount = 3 * facesCount;
            pMesh.frameCount = 1;
            pMesh.numTextures = 1;

            meshContent.meshGroups = new MeshGroup[] { pMesh };

            pMesh.frames = new MeshFrameBuffer[] { new MeshFrameBuffer() };
            MeshFrameBuffer pFrm = pMesh.frames[0];
            // The frame's buffer is a triangle list, so each three consecutive vertices form one
            // face, in file order.
            pFrm.meshVertexType = meshVertexType; pFrm.verticesbuffer = new MeshVertices(meshVertexType, Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList);
            // The pooled list is copied into a new array of exactly its size.
            switch (meshVertexType)
            {
                case D3D.Core.VertexType.PNT:
                    pFrm.verticesbuffer.verticesPNT = new D3D.Core.VertexPNT[_VerticesPNT.Count];
                    _VerticesPNT.CopyTo(pFrm.verticesbuffer.verticesPNT);
                    break;
                case D3D.Core.VertexType.PNTT:
                    pFrm.verticesbuffer.verticesPNTT = new D3D.Core.VertexPNTT[_VerticesPNTT.Count];
                    _VerticesPNTT.CopyTo(pFrm.verticesbuffer.verticesPNTT);
                    break;
                case D3D.Core.VertexType.PNTTB:
                    pFrm.verticesbuffer.verticesPNTTB = new D3D.Core.VertexPNTTB[_VerticesPNTTB.Count];
                    _VerticesPNTTB.CopyTo(pFrm.verticesbuffer.verticesPNTTB);
                    break;
                case D3D.Core.VertexType.PNTTWI:
                    pFrm.verticesbuffer.verticesPNTTWI = new D3D.Core.VertexPNTTWI[_VerticesPNTTWI.Count];
                    _VerticesPNTTWI.CopyTo(pFrm.verticesbuffer.verticesPNTTWI);
                    break;
                case D3D.Core.VertexType.PNTTBWI:
                    pFrm.verticesbuffer.verticesPNTTBWI = new D3D.Core.VertexPNTTBWI[_VerticesPNTTBWI.Count];
                    _VerticesPNTTBWI.CopyTo(pFrm.verticesbuffer.verticesPNTTBWI);
                    break;
            }
            pFrm.minmax = new D3D.Core.MinMax(_Min, _Max);
            // Here indices are defined first, then the optional tangent and binormal pass runs
            // over meshContent.meshGroups, and bounding rings and collision triangles are built
            // from the finished frame last.
            pFrm.verticesbuffer.Define_Indices(); if (generateTangentBinormal) FENREVIA.Helper.Graphics.GenerateTangentBinormalVertexData(meshContent.meshGroups);
            pFrm.Create_3DBoundingRings();
            pFrm.Create_3DCollisionTriangleList();
            #endregion Create One FrameBuffer Mesh
            #region Create Materials
            pMesh.materials = new MeshMaterial[] { new MeshMaterial() };
            MeshMaterial pMat = pMesh.materials[0];
            // Runs after the materials array exists, because it finds groups by materialName and
            // writes the resolved textures into materials[0].
            LoadMaterialLibrary(uri, meshContent, isCompressed);
            #endregion MaterialCreation

            // The remaining fields describe a static, single-LOD, single-frame mesh: no bones, one
            // default joint, one animation key, and one bounds entry equal to the frame's box.
            meshContent.isBone = false;
            meshContent.joints = new MeshJoint[] { new MeshJoint() };
            meshContent.AnimationKeys = new MeshAnimationKey[] { new MeshAnimationKey("", 0,0,false, 0) };
            meshContent.minmaxLOD = new D3D.Core.MinMax[] { new D3D.Core.MinMax(_Min, _Max) };
            meshContent.numLOD = 1;
            meshContent.FacesCount = pMesh.FacesCount;
            meshContent.VerticesCount = pMesh.VerticesCount;
            meshContent.isBone = false;
            meshContent.numBlendImages = 1;
            meshContent.frameCount = 1;

            _PositionObj = null;
            _NormalObj = null;
            _UVObj = null;
            _TangentObj = null;
            Data = null;
            return true;
        }
        /// <summary>
        /// Load an new wavefront Obj file
        /// </summary>
        internal static Boolean LoadObj(MeshContent meshContent, String uri,
                                         D3D.Core.VertexType meshVertexType,
                                         Boolean generateTangentBinormal, Boolean flipU,
                                         Boolean flipV, Boolean isCompressed)
        {
            // Groups and Vertices are parallel lists: element n of each describes, and holds the
            // vertices of, the n-th run of consecutive f lines, and groupIndex points at the
            // current run.
            List<ObjGroupInfo> Groups = new List<ObjGroupInfo>();
            List<ObjGroupVertices> Vertices = new List<ObjGroupVertices>();
            List<Vector3> _PositionObj = new List<Vector3>();
            List<Vector3> _NormalObj = new List<Vector3>();
            List<Vector2> _UVObj = new List<Vector2>();
            List<Color> _ColorObj = new List<Color>();
            List<Vector3> _TangentObj = new List<Vector3>();

            string line;
            Vector3 vert, norm, tang;
            Vector2 uv;
            Vector3 tangent, binormal;
            String[] parts = null;
            bool begin = true;
            // facesCount counts runs of f lines, that is groups, not faces; it sizes
            // meshContent.meshGroups and later becomes numLOD, while the face total for each group
            // is kept in FaceCtr.
            int facesCount = 0;
            // Starts at -1 so the first face run moves it to 0.
            int groupIndex = -1;
            Vector3 _Min = Vector3.Zero, _Max = Vector3.Zero;

            String[] Data = null;
            if (isCompressed)
            {
                Data = FENREVIA.IO.FileHelper.DecompressBytesFileToStringArray(uri);
            }
            else
            {
                Data = FENREVIA.Helper.IO.ReadAllTextLinesFromFile(uri);
            }

            String l = "";
            //
            // Variables For Extraction
            //
            String[] temp = null;
            String str = null;
            int i = 0;
            int index = 0;

            // grouping holds the most recent o, g and usemtl values; every new face run copies
            // them, so a name carries over to later runs until another statement replaces it.
            ObjGroupInfo grouping = new ObjGroupInfo();
            #region Load OBJ File
            // i is advanced by hand rather than with foreach because the face case consumes
            // several lines at once and must leave i on the first line after the run.
            while (i < Data.Length)
            {
                l = Data[i].Trim();
                if (l == string.Empty || l.StartsWith("#"))
                {
                    i++;
                    continue;
                }
                temp = l.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                str = temp[0].ToLower();
                switch (str)
                {
                    case "v":
                        {
                            if(temp[1] == "") temp[1] = "0"; if(temp[2] == "") temp[2] = "0"; if(temp[3] == "") temp[3] = "0";
                            _PositionObj.Add(new Vector3(float.Parse(temp[1], CultureInfo.InvariantCulture), float.Parse(temp[2], CultureInfo.InvariantCulture), float.Parse(temp[3], CultureInfo.InvariantCulture)));
                            i++;
                            break;
                        }
                    case "vt":
                        {
                            if (temp[1] == "") temp[1] = "0"; if (temp[2] == "") temp[2] = "0";
                            _UVObj.Add(new Vector2(float.Parse(temp[1], CultureInfo.InvariantCulture), float.Parse(temp[2], CultureInfo.InvariantCulture)));
                            i++;
                            break;
                        }
                    case "vn":
                        {
                            if (temp[1] == "") temp[1] = "0"; if (temp[2] == "") temp[2] = "0"; if (temp[3] == "") temp[3] = "0";
                            _NormalObj.Add(new Vector3(float.Parse(temp[1], CultureInfo.InvariantCulture), float.Parse(temp[2], CultureInfo.InvariantCulture), float.Parse(temp[3], CultureInfo.InvariantCulture)));
                            i++;
                            break;
                        }
                    case "o":
                        {
                            // Unlike LoadLegacyObj, each o, g and usemtl overwrites the earlier
                            // value, so the last statement seen before a face run names that run.
                            grouping.ObjectName = l.Substring(2, l.Length - 2);
                            i++;
                            break;
                        }
                    case "g":
                        {
                            grouping.GroupName = l.Substring(2, l.Length - 2);
                            i++;
                            break;
                        }
                    case "usemtl":
                        {
                            grouping.TextureID = l.Substring(7, l.Length - 7);
                            i++;
                            break;
                        }
                    case "f":
                        {
                            // Each run resets begin and the bounds, so every group gets its own
                            // box seeded by its own first vertex.
                            begin = true;

                            facesCount++;
                            groupIndex++;
                            _Max = Vector3.Zero;
                            _Min = Vector3.Zero;

                            Groups.Add(new ObjGroupInfo());
                            Vertices.Add(new ObjGroupVertices(meshVertexType));

                            // This inner loop takes in consecutive f lines for the current group
                            // and skips blank and comment lines between them.
                            while (i < Data.Length)
                            {
                                l = Data[i].Trim();
                                if (l == string.Empty || l.StartsWith("#"))
                                {
                                    i++;
                                    continue;
                                }
                                temp = l.Split(new char[] { ' ' });
                                str = temp[0].ToLower();
                                // A non-f line ends the run without advancing i, so the outer loop
                                // reads that same line next and handles it normally.
                                if (str != "f")
                                    break;
                                // Every token becomes one vertex and the face size is not checked:
                                // a triangle adds three vertices and a quad adds four, while
                                // FaceCtr rises by one per line either way.
                                for (int k = 1; k < temp.Length; k++)
                                {
                                    line = temp[k];
                                    //initialize
                                    vert = Vector3.Zero;
                                    norm = Vector3.Zero;
                                    uv = Vector2.Zero;
                                    tang = Vector3.Zero;
                                    tangent = Vector3.Zero;
                                    binormal = Vector3.Zero;

                                    if (line.Contains("/"))
                                    {
                                        parts = line.Split(new char[] { '/' });

                                        if (parts.Length >= 1)
                                            if (_PositionObj.Count > 0)
                                            {
                                                index = int.Parse(parts[0]) - 1;
                                                if (index < _PositionObj.Count)
                                                    vert = _PositionObj[index];
                                            }

                                        if (parts.Length >= 2)
                                        {
                                            if (_UVObj.Count == 0)
                                            {
                                                uv.X = 0; 
                                                uv.Y = 1; 
                                            }
                                            else
                                            {
                                                index = int.Parse(parts[1]) - 1;
                                                if (index < _UVObj.Count)
                                                {
                                                    if (flipV || flipU)
                                                    {
                                                        if(flipU) uv.X = -_UVObj[index].X; else uv.X = _UVObj[index].X;
                                                        if(flipV) uv.Y = -_UVObj[index].Y; else uv.Y = _UVObj[index].Y;
                                                    }
                                                    else
                                                    {
                                                        uv = _UVObj[index];
                                                    }
                                                }
                                            }
                                            // As in LoadLegacyObj, the normal is stored in tang
                                            // and handed to every vertex constructor as its second
                                            // value.
                                            if (parts.Length >= 3)
                                            {
                                                if (_NormalObj.Count > 0)
                                                {
                                                    index = int.Parse(parts[2]) - 1;
                                                    if (index < _NormalObj.Count)
                                                        tang = _NormalObj[index];
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        index = int.Parse(line) - 1;
                                        if (index < _PositionObj.Count)
                                            vert = _PositionObj[index];
                                        // A bare position token gets UV (0,1), the same value used
                                        // when the file has no vt lines.
                                        uv.X = 0;
                                        uv.Y = 1;
                                    }
                                    if (begin)
                                    {
                                        begin = false;
                                        _Min = vert;
                                        _Max = vert;
                                    }
                                    FENREVIA.Helper.MinMax.GetMinMaxFromVec(vert, _Min, _Max, out _Min, out _Max);

                                    if (meshVertexType >= D3D.Core.VertexType.PNTT)
                                    {
                                        Vector3 cross0 = Vector3.Cross(tang, Vector3.Forward);
                                        Vector3 cross1 = Vector3.Cross(tang, Vector3.Up);
                                        tangent = cross0.Length() > cross1.Length() ? Vector3.Normalize(cross0) : Vector3.Normalize(cross1);
                                    }
                                    if (meshVertexType == D3D.Core.VertexType.PNTTB ||
                                        meshVertexType == D3D.Core.VertexType.PNTTBWI)
                                    {
                                        binormal = Vector3.Normalize(Vector3.Cross(tang, tangent));
                                    }

                                    // The vertex goes into the current group's list for the
                                    // requested type; ObjGroupVertices was constructed with
                                    // meshVertexType, and only the list for that type is used.
                                    if (meshVertexType == D3D.Core.VertexType.PNT)
                                    {
                                        Vertices[groupIndex]._VerticesPNT.Add(new D3D.Core.VertexPNT(vert, tang, uv));
                                    }
                                    else if (meshVertexType == D3D.Core.VertexType.PNTT)
                                    {
                                        Vertices[groupIndex]._VerticesPNTT.Add(new D3D.Core.VertexPNTT(vert, tang, uv, tangent));
                                    }
                                    else if (meshVertexType == D3D.Core.VertexType.PNTTB)
                                    {
                                        Vertices[groupIndex]._VerticesPNTTB.Add(new D3D.Core.VertexPNTTB(vert, tang, uv, tangent, binormal));
                                    }
                                    else if (meshVertexType == D3D.Core.VertexType.PNTTWI)
                                    {
                                        Vertices[groupIndex]._VerticesPNTTWI.Add(new D3D.Core.VertexPNTTWI(vert, tang, uv, tangent, Vector3.Zero, Vector3.Zero));
                                    }
                                    else if (meshVertexType == D3D.Core.VertexType.PNTTBWI)
                                    {
                                        Vertices[groupIndex]._VerticesPNTTBWI.Add(new D3D.Core.VertexPNTTBWI(vert, tang, uv, tangent, binormal, Vector3.Zero, Vector3.Zero));
                                    }
                                }
                                // Counts one face per f line, then moves i past the line.
                                Groups[groupIndex].FaceCtr++;
                                i++;
                            }
                            // After the run, the current grouping names and the run's box are
                            // stored. An empty group name falls back to the object name and then
                            // to the material name, so with only 'usemtl Wood' seen the group is
                            // named 'Wood'.
                            Groups[groupIndex].ObjectName = grouping.ObjectName;
                            Groups[groupIndex].GroupName = grouping.GroupName;
                            Groups[groupIndex].TextureID = grouping.TextureID;
                            Groups[groupIndex].Min = _Min;
                            Groups[groupIndex].Max = _Max;
                            if (Groups[groupIndex].GroupName == "" && grouping.ObjectName != "")
                            {
                                Groups[groupIndex].GroupName = grouping.ObjectName;
                            }
                            else if (Groups[groupIndex].GroupName == "" && grouping.TextureID != "")
                            {
                                Groups[groupIndex].GroupName = grouping.TextureID;
                            }
                            break;
                        }
                    default:
                        i++;
                        break;
                }
            }
            #endregion Load OBJ File
            #region Load Mesh
            // Creates one MeshGroup per face run; indexFrame records the group's position in that
            // order.
            meshContent.meshGroups = new MeshGroup[facesCount];
            MeshGroup pMesh = null;
            MeshFrameBuffer pFrm = null;
            for (int o = 0; o < facesCount; o++)
            {
                meshContent.meshGroups[o] = new MeshGroup();
                meshContent.meshGroups[o].directoryID = meshContent.directoryID;
                meshContent.meshGroups[o].indexFrame = o;
                #region Create One FrameBuffer Mesh
                pMesh = meshContent.meshGroups[o];
                pMesh.name = Groups[o].GroupName;
                pMesh.materialName = Groups[o].TextureID;
                pMesh.FacesCount = Groups[o].FaceCtr;
                pMesh.VerticesCount = pMesh.FacesCount * 3;
                pMesh.frameCount = 1;

                pMesh.numTextures = 1;

                // The totals are added onto the existing meshContent counts rather than assigned,
                // so they equal the file's totals only when meshContent starts with zero counts.
                meshContent.VerticesCount += pMesh.VerticesCount;
                meshContent.FacesCount += pMesh.FacesCount;

                pMesh.frames = new MeshFrameBuffer[] { new MeshFrameBuffer() };
                // Each group's frame takes the box collected for its run while parsing.
                pMesh.frames[0].minmax.Min = Groups[o].Min;
                pMesh.frames[0].minmax.Max = Groups[o].Max;
                pFrm = pMesh.frames[0];
                pFrm.meshVertexType = meshVertexType; pFrm.verticesbuffer = new MeshVertices(meshVertexType, Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList);
                switch (meshVertexType)
                {
                    case D3D.Core.VertexType.PNT:
                        pFrm.verticesbuffer.verticesPNT = new D3D.Core.VertexPNT[Vertices[o]._VerticesPNT.Count];
                        Vertices[o]._VerticesPNT.CopyTo(pFrm.verticesbuffer.verticesPNT);
                        break;
                    case D3D.Core.VertexType.PNTT:
                        pFrm.verticesbuffer.verticesPNTT = new D3D.Core.VertexPNTT[Vertices[o]._VerticesPNTT.Count];
                        Vertices[o]._VerticesPNTT.CopyTo(pFrm.verticesbuffer.verticesPNTT);
                        break;
                    case D3D.Core.VertexType.PNTTB:
                        pFrm.verticesbuffer.verticesPNTTB = new D3D.Core.VertexPNTTB[Vertices[o]._VerticesPNTTB.Count];
                        Vertices[o]._VerticesPNTTB.CopyTo(pFrm.verticesbuffer.verticesPNTTB);
                        break;
                    case D3D.Core.VertexType.PNTTWI:
                        pFrm.verticesbuffer.verticesPNTTWI = new D3D.Core.VertexPNTTWI[Vertices[o]._VerticesPNTTWI.Count];
                        Vertices[o]._VerticesPNTTWI.CopyTo(pFrm.verticesbuffer.verticesPNTTWI);
                        break;
                    case D3D.Core.VertexType.PNTTBWI:
                        pFrm.verticesbuffer.verticesPNTTBWI = new D3D.Core.VertexPNTTBWI[Vertices[o]._VerticesPNTTBWI.Count];
                        Vertices[o]._VerticesPNTTBWI.CopyTo(pFrm.verticesbuffer.verticesPNTTBWI);
                        break;
                }
                #endregion Create One FrameBuffer Mesh
                #region Create Materials
                pMesh.materials = new MeshMaterial[] { new MeshMaterial() };
                #endregion Create Materials
            }
            // Tangent regeneration runs once over every group after all vertex arrays are filled
            // and before indices, rings and collision triangles are built per group in the next
            // loop, which is the reverse of the order in LoadLegacyObj.
            if (generateTangentBinormal) FENREVIA.Helper.Graphics.GenerateTangentBinormalVertexData(meshContent.meshGroups);

            for (int o = 0; o < facesCount; o++)
            {
                meshContent.meshGroups[o].frames[0].verticesbuffer.Define_Indices();
                meshContent.meshGroups[o].frames[0].Create_3DBoundingRings();
                meshContent.meshGroups[o].frames[0].Create_3DCollisionTriangleList();
            }

            // Materials are attached once all groups exist, since textures are matched to each
            // group's materialName.
            LoadMaterialLibrary(uri, meshContent, isCompressed);
            #endregion Load Mesh
            // The overall box merges both corners of every group's box, starting from group 0;
            // boxes (0,0,0)-(1,1,1) and (-2,0,0)-(0,3,0) merge to (-2,0,0)-(1,3,1). A file with no
            // f line leaves Groups empty, so Groups[0] throws ArgumentOutOfRangeException.
            Vector3 min = Groups[0].Min, max = Groups[0].Max;
            for (int o = 0; o < Groups.Count; o++)
            {
                FENREVIA.Helper.MinMax.GetMinMaxFromVec(Groups[o].Min, min, max, out min, out max);
                FENREVIA.Helper.MinMax.GetMinMaxFromVec(Groups[o].Max, min, max, out min, out max);
            }

            meshContent.minmaxLOD = new D3D.Core.MinMax[] { new D3D.Core.MinMax(min, max) };
            meshContent.isBone = false;
            meshContent.numBlendImages = 1;
            #region Transfer A Default Bone to The Mesh
            // Adds a single root joint with parentIndex -1 and one frame. That frame's rotation
            // field receives the centre of the overall box, so corners (-2,0,0) and (1,3,1) give
            // (-0.5,1.5,0.5), and its translation is zero.
            meshContent.joints = new MeshJoint[1];
            meshContent.joints[0] = new MeshJoint();
            meshContent.joints[0].jointName = "Joint1";
            meshContent.joints[0].parentIndex = -1;
            meshContent.joints[0].mirrorJoint = true;
            meshContent.joints[0].joints = new MeshJointFrame[1];
            meshContent.joints[0].joints[0] = new MeshJointFrame();
            meshContent.joints[0].joints[0].rotation = (meshContent.minmaxLOD[0].Min + meshContent.minmaxLOD[0].Max) / 2;
            meshContent.joints[0].joints[0].translation = new Vector3(0, 0, 0);
            meshContent.AnimationKeys = new MeshAnimationKey[] { new MeshAnimationKey("", 0, 0, false, 0) };
            #endregion Transfer A Default Bone to The Mesh

            // numLOD is set to the number of groups, while minmaxLOD holds a single merged entry.
            meshContent.numLOD = facesCount;
            meshContent.isBone = false;
            meshContent.numBlendImages = 1;
            meshContent.frameCount = 1;


            Groups = null;
            _PositionObj = null;
            _NormalObj = null;
            _UVObj = null;
            _TangentObj = null;
            _ColorObj = null;
            Vertices = null;

            parts = null;
            Data = null;
            grouping = null;

            return true;
        }
        /// <summary>
        /// Loads the material Library info and puts the data 
        /// into the mesh container if the information is available,
        /// else it skips the task..
        /// </summary>
        internal static void LoadMaterialLibrary(String uri, MeshContent meshContent, Boolean isCompressed)
        {
            String[] tempLines = null; String tempFileInfo = "";

            // The library path is the OBJ path with its extension replaced: .mat for compressed
            // content and .mtl for plain text. Only the plain read is wrapped in try/catch, so a
            // missing .mtl just returns and leaves the groups untextured, while a failure in the
            // compressed read propagates to the caller.
            if (isCompressed)
            {
                tempFileInfo = FENREVIA.Helper.IO.ChangeExtensionName(uri, ".mat");
                tempLines = FENREVIA.IO.FileHelper.DecompressBytesFileToStringArray(tempFileInfo);
            }
            else
            {
                tempFileInfo = FENREVIA.Helper.IO.ChangeExtensionName(uri, ".mtl");
                try
                {
                    tempLines = FENREVIA.Helper.IO.ReadAllTextLinesFromFile(tempFileInfo);
                }
                catch
                {
                    //no problem just return;
                    return;
                }
            }


            // The first pass collects, for each map line inside a newmtl block, one string joining
            // the material name, the file name and the lowercased keyword with '|'.
            if (tempLines != null && tempLines.Length > 0)
            {
                //
                // Get the number of texture setting in the material Library.
                //
                List<String> TextureIDandFileInfoList = new List<String>();
                int i = 0;
                String[] temp = null; String line;
                string name = "";
                string txID = "";
                string fileInfo = "";
                while (i < tempLines.Length)
                {
                    line = tempLines[i].Trim();
                    if (line == string.Empty || line.StartsWith("#"))
                        i++;
                    else if (line.Substring(0, 6).ToLower() == "newmtl")
                    {
                        //GET THE TEXTURE ID
                        temp = line.Split(new char[] { ' ' });
                        // The material name is the second space-separated token, so it has to
                        // equal the text that usemtl gave the group through Substring for the
                        // match later to succeed.
                        txID = temp[1].Trim();

                        i++;
                        // Lines are read up to the next newmtl; that line is not consumed, so the
                        // outer loop starts the next material on it.
                        while (i < tempLines.Length)
                        {
                            line = tempLines[i].Trim();
                            // The length checks keep Substring from throwing on short lines; every
                            // keyword that starts with map is collected, including ones the second
                            // pass never assigns.
                            if (line.Length > 5 && line.Substring(0, 6).ToLower() == "newmtl") break;
                            else if (line.Length > 2 && line.Substring(0, 3).ToLower() == "map")
                            {
                                //GET THE FILE INFO
                                temp = line.Split(new char[] { ' ' });
                                fileInfo = temp[1].Trim();

                                fileInfo = FENREVIA.Helper.IO.GetFileNameFromFilePath(fileInfo, true);
                                // The keyword is lowercased so 'map_Kd' in the file matches the
                                // 'map_kd' comparison during assignment.
                                TextureIDandFileInfoList.Add(txID + "|" + fileInfo + "|" + temp[0].ToLower());
                            }
                            i++;
                        }
                    }
                    else
                        i++;
                }
                //
                // We Have a Qualified Material Library, So Load the Texture and Import it.
                FENREVIA.Content.Texture.TextureContent pTexCont = null;
                String[] materialData; String TextureID;
                uint tempID = 0;
                String URI = null, URI1 = null;
                bool ready = false;
                // The second pass resolves each entry to a texture in a fixed order of attempts.
                // It first tries the manager's cache under the path beside the OBJ, then the cache
                // under that directory with the content root prefix removed, then loading from the
                // first path, then loading from the second. A load that throws is swallowed, ready
                // stays false, and the entry is skipped.
                foreach (String color in TextureIDandFileInfoList)
                {
                    materialData = color.Split(new char[] { '|' });
                    TextureID = materialData[0].Trim();
                    tempID = 0;
                    // URI is the OBJ's directory plus the texture's file name, so the texture is
                    // looked for beside the OBJ whatever directory the library line named.
                    URI = FENREVIA.Helper.IO.GetFilePathFromURI(uri) + FENREVIA.Helper.IO.GetFileNameFromFilePath(materialData[1].Trim(), true);
                    ready = false;
                    pTexCont = null;
                    if (ZGLOBAL._TextureContMngr.GetContent(URI, out tempID))
                    {
                        pTexCont = ZGLOBAL._TextureContMngr.GetContent(tempID);
                        ready = true;
                    }
                    else
                    {
                        String Temp = ZGLOBAL._DeviceSetting.contentRootDirectory + "/";
                        URI1 = FENREVIA.Helper.IO.GetFilePathFromURI(uri);
                        // Removes the first occurrence of the content root plus '/' to form a path
                        // relative to that root; with root 'Content', the directory
                        // 'Content/Models/' becomes 'Models/', and a directory without the prefix
                        // is kept as is.
                        int o = URI1.IndexOf(Temp);
                        URI1 = (o < 0) ? URI1 : URI1.Remove(o, Temp.Length);
                        URI1 += FENREVIA.Helper.IO.GetFileNameFromFilePath(materialData[1].Trim(), false);

                        if (ZGLOBAL._TextureContMngr.GetContent(URI1, out tempID))
                        {
                            pTexCont = ZGLOBAL._TextureContMngr.GetContent(tempID);
                            ready = true;
                        }
                        else
                        {
                            try
                            {
                                pTexCont = ZGLOBAL._TextureContMngr.Load(URI, false);
                                ready = true;
                            }
                            catch { }
                            if (!ready)
                            {
                                try
                                {
                                    pTexCont = ZGLOBAL._TextureContMngr.Load(URI1, false);
                                    ready = true;
                                }
                                catch { }
                            }
                        }
                    }
                    // A resolved texture goes to every group whose materialName equals the entry's
                    // material name. Only map_kd, map_ka and map_bump are assigned, each only into
                    // an empty slot, so the first matching entry for each slot wins.
                    if (ready)
                    {
                        foreach (MeshGroup frame in meshContent.meshGroups)
                        {
                            if (frame.materialName == TextureID)
                            {
                                if (materialData.Length > 2)
                                {
                                    if (materialData[2] == "map_kd" && frame.materials[0].diffuseTextureContent == null)
                                        frame.materials[0].diffuseTextureContent = pTexCont;
                                    if (materialData[2] == "map_ka" && frame.materials[0].ambianceTextureContent == null)
                                        frame.materials[0].ambianceTextureContent = pTexCont;
                                    if (materialData[2] == "map_bump" && frame.materials[0].bumpTextureContent == null)
                                        frame.materials[0].bumpTextureContent = pTexCont;
                                }
                            }
                        }
                    }
                }

                tempLines = null;
                TextureIDandFileInfoList.Clear();
                TextureIDandFileInfoList = null;
            }
        }
        /// <summary>
        /// Load a static Obj
        /// </summary>
        internal static D3D.Core.VertexPNTTB[] LoadStaticObj(String[] lines, Boolean generateTangentBinormal,
                                                    Boolean flipU, Boolean flipV,
                                                    out int o_FacesCount)
        {
            // The caller supplies the text lines. The method always builds PNTTB vertices,
            // deriving tangent and binormal from the normal as the loaders do. It returns them as
            // a flat array with three vertices per face and reports the face count through
            // o_FacesCount.
            o_FacesCount = 0;
            List<D3D.Core.VertexPNTTB> vertices = new List<D3D.Core.VertexPNTTB>();
            List<Vector3> _PositionObj = new List<Vector3>();
            List<Vector3> _NormalObj = new List<Vector3>();
            List<Vector2> _UVObj = new List<Vector2>();
            List<Vector3> _TangentObj = new List<Vector3>();
            List<Vector3> _BinormalObj = new List<Vector3>();

            Vector3 vert, norm, tang;
            Vector2 uv;
            Vector3 tangent, binormal;
            String[] parts;
            String inLine;
            string objName = "";
            string groupName = "";
            string txID = "";
            int facesCount = 0;
            bool begin = true;
            Vector3 _Min = Vector3.Zero, _Max = Vector3.Zero;

            String line;
            foreach (var ln in lines)
            {
                line = ln.Trim();
                if (line == string.Empty || line.StartsWith("#")) continue;
                string[] temp = line.Split(new char[] { ' ' });
                string str = temp[0].ToLower();
                int index = 0;
                switch (str)
                {
                    case "v":
                        _PositionObj.Add(new Vector3(float.Parse(temp[1], CultureInfo.InvariantCulture), float.Parse(temp[2], CultureInfo.InvariantCulture), float.Parse(temp[3], CultureInfo.InvariantCulture)));
                        break;
                    case "vt":
                        _UVObj.Add(new Vector2(float.Parse(temp[1], CultureInfo.InvariantCulture), float.Parse(temp[2], CultureInfo.InvariantCulture)));
                        break;
                    case "vn":
                        _NormalObj.Add(new Vector3(float.Parse(temp[1], CultureInfo.InvariantCulture), float.Parse(temp[2], CultureInfo.InvariantCulture), float.Parse(temp[3], CultureInfo.InvariantCulture)));
                        break;
                    case "o":
                        if (objName != "")
                            objName = line.Substring(2, line.Length - 2);
                        break;
                    case "usemtl":
                        if (txID == "")
                            txID = line.Substring(7, line.Length - 7);
                        break;
                    case "g":
                        if (groupName != "")
                            groupName = line.Substring(2, line.Length - 2);
                        break;
                    case "f":
                        facesCount++;
                        // Triangles only, as in LoadLegacyObj; any other corner count throws and
                        // nothing is returned.
                        if (temp.Length != 4)
                            throw new Exception("Invalid obj face count");
                        for (int i = 1; i < temp.Length; i++)
                        {
                            inLine = temp[i];
                            //initialize
                            vert = Vector3.Zero;
                            norm = Vector3.Zero;
                            uv = Vector2.Zero;
                            tang = Vector3.Zero;
                            tangent = Vector3.Zero;
                            binormal = Vector3.Zero;

                            if (inLine.Contains("/"))
                            {
                                parts = inLine.Split(new char[] { '/' });

                                if (parts.Length >= 1)
                                    if (_PositionObj.Count > 0)
                                    {
                                        index = int.Parse(parts[0]) - 1;
                                        if (index < _PositionObj.Count)
                                            vert = _PositionObj[index];
                                    }

                                if (parts.Length >= 2)
                                {
                                    if (_UVObj.Count == 0)
                                    {
                                        uv.X = 0;
                                        uv.Y = 1;
                                    }
                                    else
                                    {
                                        index = int.Parse(parts[1]) - 1;
                                        if (index < _UVObj.Count)
                                        {
                                            if (flipV || flipU)
                                            {
                                                if (flipU) uv.X = -_UVObj[index].X; else uv.X = _UVObj[index].X;
                                                if (flipV) uv.Y = -_UVObj[index].Y; else uv.Y = _UVObj[index].Y;
                                            }
                                            else uv = _UVObj[index];
                                        }
                                    }
                                }
                                if (parts.Length >= 3)
                                    if (_NormalObj.Count > 0)
                                    {
                                        index = int.Parse(parts[2]) - 1;
                                        if (index < _NormalObj.Count)
                                            tang = _NormalObj[index];
                                    }
                            }
                            else
                            {
                                index = int.Parse(inLine) - 1;
                                if (index < _PositionObj.Count)
                                    vert = _PositionObj[index];
                            }

                            if (begin)
                            {
                                _Min = vert;
                                _Max = vert;
                                begin = false;
                            }
                            FENREVIA.Helper.MinMax.GetMinMaxFromVec(vert, _Min, _Max, out _Min, out _Max);

                            // Tangent and binormal are computed for every vertex because the
                            // output type always carries both. For normal (0,0,1), crossing with
                            // Forward gives zero and crossing with Up gives (-1,0,0), so the
                            // tangent is (-1,0,0).
                            Vector3 cross0 = Vector3.Cross(tang, Vector3.Forward);
                            Vector3 cross1 = Vector3.Cross(tang, Vector3.Up);
                            tangent = cross0.Length() > cross1.Length() ? Vector3.Normalize(cross0) : Vector3.Normalize(cross1);

                            // Continuing the example, normal (0,0,1) crossed with tangent (-1,0,0)
                            // gives binormal (0,-1,0).
                            binormal = Vector3.Normalize(Vector3.Cross(tang, tangent));

                            vertices.Add(new D3D.Core.VertexPNTTB(vert, tang, uv, tangent, binormal));
                        }
                        break;
                }//end switch
            }

            _PositionObj = null;
            _NormalObj = null;
            _UVObj = null;
            _TangentObj = null;

            lines = null;
            // ToArray copies the vertices, so clearing the list afterwards leaves the returned
            // array intact.
            D3D.Core.VertexPNTTB[] result = vertices.ToArray();
            vertices.Clear();
            vertices = null;
            // o_FacesCount is the number of f lines, so result.Length is three times it, for
            // example 12 faces give 36 vertices.
            o_FacesCount = facesCount;

            return result;
        }
        #endregion Methods 
    }
}
