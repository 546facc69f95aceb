/*
 * Parses a MilkShape 3D ASCII text file line by line into temporary group, material and joint
 * records, then turns them into a MeshContent with per-group vertex buffers, joint frame matrices
 * and per-frame bounds. Parsing is a small state machine over a line pointer. A descriptor state
 * reads the frame counts, then a single pass reads groups, optionally merges them, reads materials
 * and joints, and leaves the loop with break. When joints exist, MeshAnimationHelper builds bind
 * matrices that move vertices into joint-local space. Each frame's joint matrices are then built
 * parent-before-child from interpolated keyframes, and that frame's vertices are the local
 * positions pushed through their joint's matrix. UpdateAnimation later re-skins positions into a
 * model's vertex arrays from the kept triangle face records, using static scratch fields shared by
 * all calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Model;
using FENREVIA.Content.Texture;

namespace FENREVIA.Content.Mesh
{
    /// <summary>
    /// Holds no instance state; LoadMS3DAsciiFile4MeshContent fills a caller-supplied MeshContent,
    /// and UpdateAnimation later reads the face records and joint frame matrices that the loader
    /// left in that content.
    /// </summary>
    static internal class MeshContentLoader
    {
        #region LoadAscii

        #region NestedClass

        /// <summary>
        /// Holds one list per vertex layout. The constructor creates only the list that matches the
        /// requested VertexType and leaves the other four null, so a user must read the field that
        /// matches the type it passed in.
        /// </summary>
        class VerticesList
        {
            public List<VertexPNT> _VerticesPNT = null;
            public List<VertexPNTT> _VerticesPNTT = null;
            public List<VertexPNTTB> _VerticesPNTTB = null;
            public List<VertexPNTTWI> _VerticesPNTTWI = null;
            public List<VertexPNTTBWI> _VerticesPNTTBWI = null;

            //---------------------------------------------------
            // FuncName : VerticesList
            //---------------------------------------------------
            internal VerticesList(VertexType poVertexType)
            {
                // A VertexType outside the five listed cases leaves every list null.
                switch (poVertexType)
                {
                    case VertexType.PNT:
                        this._VerticesPNT = new List<VertexPNT>();
                        break;

                    case VertexType.PNTT:
                        this._VerticesPNTT = new List<VertexPNTT>();
                        break;

                    case VertexType.PNTTB:
                        this._VerticesPNTTB = new List<VertexPNTTB>();
                        break;

                    case VertexType.PNTTWI:
                        this._VerticesPNTTWI = new List<VertexPNTTWI>();
                        break;

                    case VertexType.PNTTBWI:
                        this._VerticesPNTTBWI = new List<VertexPNTTBWI>();
                        break;
                }
            }
        }

        /// <summary>
        /// Wrapper that lets a TriFaceBuffer sit in an array slot. The field initializer gives each
        /// new wrapper its own buffer, and the face loop then replaces the wrapper with one holding
        /// the parsed buffer.
        /// </summary>
        private class MeshEditableTriFaceBufferLd
        {
            public TriFaceBuffer B = new TriFaceBuffer();
        }

        /// <summary>
        /// One key of a joint track. The time is compared against integer frame indices in
        /// InterpolateKeyFrameVector. The XYZ value is a translation or Euler angles in radians,
        /// depending on which track holds the key.
        /// </summary>
        private class MS3DFGroupJointKeyFrame
        {
            public float KeyFrameTime;
            public Vector3 Value;
        }

        // MS3DGeometryVertex
        private class MS3DVertex
        {
            public int flag = 0;
            /// <summary>
            /// Stays -1 until the vertex row is parsed. A negative id is later treated as joint 0,
            /// both when vertices are moved into bind space and when they are skinned per frame.
            /// </summary>
            public int JointID = -1;
            public Vector3 Vertex = new Vector3(0);
            public float U = 0;
            public float V = 0;
        }

        /// <summary>
        /// Per-group parse record. Its vertex and normal arrays exist only while the group's faces
        /// are read and are then set to null; each face keeps its own copies of the values it
        /// needs.
        /// </summary>
        private class MS3DGroup
        {
            /// <summary>
            /// Bounds of this group's vertices in file space, gathered while the vertex rows are
            /// read. A merged single group takes group 0's values; the built frame buffers later
            /// replace them with skinned bounds.
            /// </summary>
            public Vector3 Min = Vector3.Zero;
            public Vector3 Max = Vector3.Zero;

            public string Name = "";
            /// <summary>
            /// Each count stays -1 until its count line is parsed, and then sizes the matching
            /// array below.
            /// </summary>
            public int VertexLoadCount = -1;
            public int NormalLoadCount = -1;
            public int FaceLoadCount = -1;

            public MS3DVertex[] MS3DVertices = new MS3DVertex[0];
            public Vector3[] Normals = new Vector3[0];
            public MeshEditableTriFaceBufferLd[] Faces = new MeshEditableTriFaceBufferLd[0];

            public int flag = 0;
            /// <summary>
            /// Stays -1 when the group line gives no material. Texture assignment and the built
            /// mesh material both fall back to material 0 in that case.
            /// </summary>
            public int MaterialIndex = -1;
            public string TextureFileName = "";
        }

        /// <summary>
        /// Parsed material record. TextureContent stays null unless pbAutoLoadTexture is set and
        /// the texture is either held by the texture manager or found on disk.
        /// </summary>
        private class MS3DMaterial
        {
            public string Name = "";

            public Color Ambient = Color.White;
            public Color Diffuse = Color.White;
            public Color Specular = Color.White;
            public Color Emissive = Color.White;

            public float Shininess = 0;
            public float Transparency = 0;

            public string TextureFileName = "";
            public string AlphaTextureFileName = "";

            public TextureContent TextureContent = null;
        }

        /// <summary>
        /// Bind-pose matrices for each joint, indexed like the joint array. The loader calls
        /// InitializeJointMatrices twice: first with rotations zeroed to get translation-only bind
        /// matrices, then with the file rotations. It reads the results while building frames.
        /// </summary>
        private class MeshAnimationHelper
        {
            /// <summary>
            /// Each joint's own local rotation followed by its translation, not combined with any
            /// parent. It is multiplied into every animated keyframe matrix of that joint.
            /// </summary>
            public Matrix[] JointFinalMatrix;
            /// <summary>
            /// Bind matrix of a joint chained with its parents as parent * local. It is used as the
            /// per-frame matrix for joints that have no keyframes.
            /// </summary>
            public Matrix[] FinalJointKeyFramesMatrixSaveMatrix;
            /// <summary>
            /// Working matrix for the current frame. It starts as the chained bind matrix and is
            /// overwritten each frame; children read their parent's entry, which is why parents
            /// must be finished first.
            /// </summary>
            public Matrix[] FinalJointKeyFramesMatrix;
            /// <summary>
            /// Chained joint positions only, with no rotation. The loader inverts it to move each
            /// vertex relative to its joint.
            /// </summary>
            public Matrix[] JointBindTranslationMatrix;
            public Matrix[] FinalJointTranslationKeyFrames;


            /// <summary>
            /// Finishes a child only after its parent, whatever order the file lists the joints in.
            /// It starts at the first root; when a non-root's parent is pending it switches to that
            /// parent and retries. The next candidate is the highest-index joint still pending.
            /// With no root at all, the loop never starts and every matrix keeps the all-zero
            /// default.
            /// </summary>
            public void InitializeJointMatrices(MS3DJoint[] pJointList)
            {
                FinalJointKeyFramesMatrixSaveMatrix = new Matrix[pJointList.Length];
                JointFinalMatrix = new Matrix[pJointList.Length];
                FinalJointKeyFramesMatrix = new Matrix[pJointList.Length];
                FinalJointTranslationKeyFrames = new Matrix[pJointList.Length];
                JointBindTranslationMatrix = new Matrix[pJointList.Length];

                int RootIndex = -1;

                // Setup variable to see if a frame is updated
                for (int i = 0; i < pJointList.Length; i++)
                {
                    // Resets the visited flags so a second call redoes every joint.
                    pJointList[i].FrameUpdate = false;

                    if ((pJointList[i].RootJoint) && (RootIndex == -1))
                    {
                        RootIndex = i;
                    }
                }

                while (RootIndex != -1)
                {
                    Matrix lRotationMatrix = new Matrix();
                    Matrix lTranslationMatrix = new Matrix();

                    // Euler X, then Y, then Z, then the joint position, in XNA's row-vector order.
                    // Example: rotation (0,0,0) with position (0,2,0) gives a plain translation by
                    // (0,2,0).
                    lRotationMatrix = Matrix.CreateRotationX(pJointList[RootIndex].Rotation.X);
                    lRotationMatrix *= Matrix.CreateRotationY(pJointList[RootIndex].Rotation.Y);
                    lRotationMatrix *= Matrix.CreateRotationZ(pJointList[RootIndex].Rotation.Z);
                    lRotationMatrix *= Matrix.CreateTranslation(pJointList[RootIndex].Position);

                    lTranslationMatrix = Matrix.CreateTranslation(pJointList[RootIndex].Position);

                    if (!pJointList[RootIndex].RootJoint)
                    {
                        int ParentJoint = pJointList[RootIndex].ParentIndex;

                        // Check to see if your ParentJoint has been updated.
                        // If it has go on fine. if not. set our current RootIndex to the ParentJoint and continue!
                        if (!pJointList[ParentJoint].FrameUpdate)
                        {
                            RootIndex = ParentJoint;
                            continue;
                        }

                        // Parent product first. The parent's entry is filled because its
                        // FrameUpdate flag was checked just above.
                        FinalJointKeyFramesMatrixSaveMatrix[RootIndex] = FinalJointKeyFramesMatrixSaveMatrix[ParentJoint] * lRotationMatrix;
                        JointBindTranslationMatrix[RootIndex] = JointBindTranslationMatrix[ParentJoint] * lTranslationMatrix;
                    }
                    else
                    {
                        // A root has nothing to inherit, so its chained matrices equal its local
                        // ones.
                        JointBindTranslationMatrix[RootIndex] = lTranslationMatrix;
                        FinalJointKeyFramesMatrixSaveMatrix[RootIndex] = lRotationMatrix;
                    }

                    FinalJointTranslationKeyFrames[RootIndex] = lTranslationMatrix;
                    JointFinalMatrix[RootIndex] = lRotationMatrix;
                    FinalJointKeyFramesMatrix[RootIndex] = FinalJointKeyFramesMatrixSaveMatrix[RootIndex];
                    pJointList[RootIndex].FrameUpdate = true;

                    // Rescan for any pending joint; leaving -1 ends the loop once all joints are
                    // done.
                    RootIndex = -1;
                    for (int i = 0; i < pJointList.Length; i++)
                    {
                        if (!pJointList[i].FrameUpdate)
                        {
                            RootIndex = i;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parsed joint. FrameUpdate is a visited flag, reset at the start of every traversal.
        /// ParentIndex is resolved from ParentName only after all joints are read, and is -1 for
        /// roots.
        /// </summary>
        private class MS3DJoint
        {
            public int Flags;
            public string Name;

            public string ParentName;
            public int ParentIndex;
            public bool RootJoint;

            /// <summary>
            /// Rotation read by InitializeJointMatrices. It is zeroed while parsing and later
            /// copied from RotRootSave, which keeps the file's bind rotation.
            /// </summary>
            public Vector3 Rotation;
            public Vector3 RotRootSave;

            public Vector3 Position;

            public bool FrameUpdate;

            public MS3DFGroupJointKeyFrame[] RotationKeyFrames;
            public MS3DFGroupJointKeyFrame[] TranslationKeyFrames;
        }

        #endregion

        //---------------------------------------------------
        // FuncName : LoadMS3DAsciiFile4MeshContent
        //---------------------------------------------------
        static internal bool LoadMS3DAsciiFile4MeshContent(
            MeshContent poMeshContent,
            string psFilePath,
            VertexType poVertexType,
            bool pbCalcVerticesMinMax,
            bool pbInvertMapUVinX,
            bool pbInvertMapUVinY,
            bool pbIsUseCompressionInDataDir,
            bool pbAutoLoadTexture,
            bool pbKeepCPUSideData
            )
        {
            #region Var

            // The method returns true or throws. Malformed numbers raise FormatException from the
            // Parse calls, and a file that ends early raises IndexOutOfRangeException when
            // LinePtrI passes the last line. Results go into poMeshContent, whose MeshGroupType
            // and MeshBufferType are read while filling it.
            MS3DGroup[] MS3DGroups = null;

            MS3DMaterial[] MS3DMaterials = null;
            MS3DJoint[] MS3DJoints = null;

            // Counts as parsed. xGroupCount drops to 1 after a merge, and xFrameCount is forced to
            // 1 for meshes without joints.
            int xGroupCount = 0;
            int xMaterialCount = 0;
            int xJointCount = 0;
            int xFrameCount = 0;
            int xKeyCount = 0;

            // Set true at the start of each group, so each group's Min/Max start from its own
            // first vertex and not from values left by earlier groups.
            bool xInitializeMinMax = false;

            Vector3 xMinPoint = Vector3.Zero;
            Vector3 xMaxPoint = Vector3.Zero;

            MeshAnimationHelper xAnimation = new MeshAnimationHelper();

            // Parse state. FD reads the header and frame counts and GOC reads the group count;
            // everything after GOC runs in the same pass and leaves the loop with break.
            string xMeshFileType = "FD";

            int xCurrentFrame = 0;

            string[] xInputLineArray = null;

            // Find the path separator used in the file path
            string xPathSeparator = "";

            // A forward slash wins when present. With neither separator the string stays empty.
            if (psFilePath.Contains("/"))
            {
                xPathSeparator = "/";
            }
            else
            {
                if (psFilePath.Contains(@"\"))
                    xPathSeparator = @"\";
            }

            #endregion

            // Load InputList
            if (pbIsUseCompressionInDataDir)
                xInputLineArray = IO.FileHelper.DecompressBytesFileToStringArray(psFilePath);
            else
                xInputLineArray = Helper.IO.ReadAllTextLinesFromFile(psFilePath);

            // Holds the current trimmed line at each step.
            string xCurInpuException = "";
            int LinePtrI = 0;

            while (LinePtrI < xInputLineArray.Length)
            {
                xCurInpuException = xInputLineArray[LinePtrI].Trim();

                if (xMeshFileType == "FD")
                {
                    if (xCurInpuException.Length < 0)
                        throw (new Exception(psFilePath + "\r\nCannot read MS3D ASCII text file descriptor"));

                    // After trimming, the first line must equal this header exactly, or loading
                    // stops with an exception.
                    if (xCurInpuException != "// MilkShape 3D ASCII")
                        throw (new Exception(psFilePath + "\r\nNot a valid MS3D ASCII text file type"));

                    // Skips the header and the line after it; the frame count is the second
                    // space-separated token of the next line.
                    ++LinePtrI;
                    ++LinePtrI;

                    xCurInpuException = xInputLineArray[LinePtrI].Trim();
                    string[] xGetList = xCurInpuException.Split(' ');
                    // Fields are split on single spaces, so tokens must be separated by exactly
                    // one space for the fixed token indices used throughout to line up.
                    xFrameCount = int.Parse(xGetList[1]);

                    ++LinePtrI;

                    xCurInpuException = xInputLineArray[LinePtrI].Trim();
                    xGetList = xCurInpuException.Split(' ');
                    xCurrentFrame = int.Parse(xGetList[1]);

                    ++LinePtrI;

                    // LinePtrI is now past the current-frame line; GOC skips one more line before
                    // it reads the group count.
                    xMeshFileType = "GOC";
                    continue;
                }
                else if (xMeshFileType == "GOC")
                {
                    ++LinePtrI;

                    xCurInpuException = xInputLineArray[LinePtrI].Trim();

                    if (xCurInpuException.Length < 0)
                        throw (new Exception(psFilePath + "\r\nCannot read mesh group counts"));

                    string[] xNumTrig = xCurInpuException.Split(' ');
                    xGroupCount = int.Parse(xNumTrig[1]);

                    // Groups are preallocated so the duplicate-name check can read any earlier
                    // entry by index.
                    MS3DGroups = new MS3DGroup[xGroupCount];

                    for (int t = 0; t < MS3DGroups.Length; t++)
                    {
                        MS3DGroups[t] = new MS3DGroup();
                    }
                }

                // Each group is read in this order: header, vertex count and rows, normal count
                // and rows, face count and rows. LinePtrI is advanced before every read.
                for (int GroupItr = 0; GroupItr < MS3DGroups.Length; GroupItr++)
                {
                    ++LinePtrI;

                    xCurInpuException = xInputLineArray[LinePtrI].Trim();
                    if (xCurInpuException.Length < 0)
                        throw (new Exception(psFilePath + "\r\nCannot read mesh group info"));

                    string[] xVerticesDesc = xCurInpuException.Split(' ');
                    // The first token is the quoted name, and dropping its first and last
                    // characters removes the quotes. A name cannot contain a space here, because
                    // the space would split the token and shift flag and material index.
                    MS3DGroups[GroupItr].Name = xVerticesDesc[0].Substring(1, (xVerticesDesc[0].Length - 2));
                    MS3DGroups[GroupItr].flag = int.Parse(xVerticesDesc[1]);
                    MS3DGroups[GroupItr].MaterialIndex = int.Parse(xVerticesDesc[2]);

                    // Each name is compared against every earlier group, so a duplicate throws as
                    // soon as its second copy is read.
                    for (int TempGrpNameptrPtr = 0; TempGrpNameptrPtr < GroupItr; TempGrpNameptrPtr++)
                    {
                        if (MS3DGroups[TempGrpNameptrPtr].Name == MS3DGroups[GroupItr].Name)
                        {
                            throw (new Exception("Unable to load MS3D file with DUPLICATE GROUP NAME!\r\nFileName : " + psFilePath + "\r\nIts not that hard to rename duplicate groups from MilkShape\r\nPlease rename duplicate group name."));
                        }
                    }

                    // At this stage we are ready to scan the Vertices of the group        
                    ++LinePtrI;

                    xCurInpuException = xInputLineArray[LinePtrI].Trim();

                    if (xCurInpuException.Length < 0)
                        throw (new Exception(psFilePath + "\r\nCannot read mesh group vertices count!"));

                    // A bare number line. A count of 0 gives an empty array and no vertex rows to
                    // read.
                    MS3DGroups[GroupItr].VertexLoadCount = int.Parse(xCurInpuException);
                    MS3DGroups[GroupItr].MS3DVertices = new MS3DVertex[MS3DGroups[GroupItr].VertexLoadCount];

                    xInitializeMinMax = true;

                    for (int VertexItr = 0; VertexItr < MS3DGroups[GroupItr].VertexLoadCount; VertexItr++)
                    {
                        ++LinePtrI;

                        xCurInpuException = xInputLineArray[LinePtrI].Trim();

                        if (xCurInpuException.Length < 0)
                            throw (new Exception(psFilePath + "\r\nCannot read mesh group vertice row info!"));

                        xVerticesDesc = xCurInpuException.Split(' ');

                        // F V X YZ U V JOINT
                        // 0 1 2 3  4 5 6
                        MS3DGroups[GroupItr].MS3DVertices[VertexItr] = new MS3DVertex();
                        MS3DGroups[GroupItr].MS3DVertices[VertexItr].flag = int.Parse(xVerticesDesc[0]);
                        MS3DGroups[GroupItr].MS3DVertices[VertexItr].Vertex.X = float.Parse(xVerticesDesc[1], CultureInfo.InvariantCulture);
                        MS3DGroups[GroupItr].MS3DVertices[VertexItr].Vertex.Y = float.Parse(xVerticesDesc[2], CultureInfo.InvariantCulture);
                        MS3DGroups[GroupItr].MS3DVertices[VertexItr].Vertex.Z = float.Parse(xVerticesDesc[3], CultureInfo.InvariantCulture);
                        MS3DGroups[GroupItr].MS3DVertices[VertexItr].U = float.Parse(xVerticesDesc[4], CultureInfo.InvariantCulture);
                        MS3DGroups[GroupItr].MS3DVertices[VertexItr].V = float.Parse(xVerticesDesc[5], CultureInfo.InvariantCulture);
                        MS3DGroups[GroupItr].MS3DVertices[VertexItr].JointID = int.Parse(xVerticesDesc[6]);

                        // The first vertex seeds both corners; later vertices widen them through
                        // GetMinMaxFromVec.
                        if (xInitializeMinMax)
                        {
                            xMinPoint = MS3DGroups[GroupItr].MS3DVertices[VertexItr].Vertex;
                            xMaxPoint = MS3DGroups[GroupItr].MS3DVertices[VertexItr].Vertex;

                            xInitializeMinMax = false;
                        }
                        else
                        {
                            Helper.MinMax.GetMinMaxFromVec(
                                MS3DGroups[GroupItr].MS3DVertices[VertexItr].Vertex,
                                xMinPoint,
                                xMaxPoint,
                                out xMinPoint,
                                out xMaxPoint);
                        }
                    }

                    // Bounds for this group alone, in file space.
                    MS3DGroups[GroupItr].Min = xMinPoint;
                    MS3DGroups[GroupItr].Max = xMaxPoint;

                    // At this stage we are ready to scan the Normals of the group this is just
                    // like scanning the Vertices of the Group.
                    ++LinePtrI;

                    xCurInpuException = xInputLineArray[LinePtrI].Trim();

                    if (xCurInpuException.Length < 0)
                        throw (new Exception(psFilePath + "\r\nCannot read mesh group normals count!"));

                    // Same count-then-rows pattern as the vertices, with three floats per row.
                    MS3DGroups[GroupItr].NormalLoadCount = int.Parse(xCurInpuException);
                    MS3DGroups[GroupItr].Normals = new Vector3[MS3DGroups[GroupItr].NormalLoadCount];

                    for (int NormalItr = 0; NormalItr < MS3DGroups[GroupItr].NormalLoadCount; NormalItr++)
                    {
                        ++LinePtrI;

                        xCurInpuException = xInputLineArray[LinePtrI].Trim();

                        if (xCurInpuException.Length < 0)
                            throw (new Exception(psFilePath + "\r\nCannot read mesh group normal row info!"));

                        xVerticesDesc = xCurInpuException.Split(' ');

                        // XYZ
                        // 0 1 2
                        MS3DGroups[GroupItr].Normals[NormalItr] = new Vector3(0);
                        MS3DGroups[GroupItr].Normals[NormalItr].X = float.Parse(xVerticesDesc[0], CultureInfo.InvariantCulture);
                        MS3DGroups[GroupItr].Normals[NormalItr].Y = float.Parse(xVerticesDesc[1], CultureInfo.InvariantCulture);
                        MS3DGroups[GroupItr].Normals[NormalItr].Z = float.Parse(xVerticesDesc[2], CultureInfo.InvariantCulture);
                    }


                    // We are now reday to scan each Face on each Group
                    ++LinePtrI;

                    xCurInpuException = xInputLineArray[LinePtrI].Trim();

                    // read face count
                    if (xCurInpuException.Length < 0)
                        throw (new Exception(psFilePath + "\r\nCannot read group faces count"));

                    MS3DGroups[GroupItr].FaceLoadCount = int.Parse(xCurInpuException);
                    MS3DGroups[GroupItr].Faces = new MeshEditableTriFaceBufferLd[MS3DGroups[GroupItr].FaceLoadCount];

                    // Pre-filled with empty wrappers; the face loop replaces each one with a
                    // wrapper around the parsed buffer.
                    for (int t = 0; t < MS3DGroups[GroupItr].Faces.Length; t++)
                    {
                        MS3DGroups[GroupItr].Faces[t] = new MeshEditableTriFaceBufferLd();
                    }

                    for (int FaceItr = 0; FaceItr < MS3DGroups[GroupItr].FaceLoadCount; FaceItr++)
                    {
                        ++LinePtrI;

                        xCurInpuException = xInputLineArray[LinePtrI].Trim();

                        if (xCurInpuException.Length < 0)
                            throw (new Exception(psFilePath + "\r\nCannot read group faces row info"));

                        string[] xGetTokenString = xCurInpuException.Split(' ');

                        // F V1 V2 V3 N1 N2 N3 TS
                        // 0 1  2  3  4  5  6  7
                        TriFaceBuffer xFaceBuffer = new TriFaceBuffer();
                        xFaceBuffer.Flag = int.Parse(xGetTokenString[0]);

                        // Vertex indices are local to this group's vertex array. Each face corner
                        // copies position, joint id and UV from it, so faces no longer depend on
                        // that array once it is released.
                        xFaceBuffer.P0.Position = MS3DGroups[GroupItr].MS3DVertices[int.Parse(xGetTokenString[1])].Vertex;
                        xFaceBuffer.P1.Position = MS3DGroups[GroupItr].MS3DVertices[int.Parse(xGetTokenString[2])].Vertex;
                        xFaceBuffer.P2.Position = MS3DGroups[GroupItr].MS3DVertices[int.Parse(xGetTokenString[3])].Vertex;

                        xFaceBuffer.K0 = MS3DGroups[GroupItr].MS3DVertices[int.Parse(xGetTokenString[1])].JointID;
                        xFaceBuffer.K1 = MS3DGroups[GroupItr].MS3DVertices[int.Parse(xGetTokenString[2])].JointID;
                        xFaceBuffer.K2 = MS3DGroups[GroupItr].MS3DVertices[int.Parse(xGetTokenString[3])].JointID;

                        // Normal indices pick from the group's own normal list, independently of
                        // the vertex indices.
                        xFaceBuffer.P0.Normal = MS3DGroups[GroupItr].Normals[int.Parse(xGetTokenString[4])];
                        xFaceBuffer.P1.Normal = MS3DGroups[GroupItr].Normals[int.Parse(xGetTokenString[5])];
                        xFaceBuffer.P2.Normal = MS3DGroups[GroupItr].Normals[int.Parse(xGetTokenString[6])];

                        xFaceBuffer.P0.TextureUV.X = MS3DGroups[GroupItr].MS3DVertices[int.Parse(xGetTokenString[1])].U;
                        xFaceBuffer.P0.TextureUV.Y = MS3DGroups[GroupItr].MS3DVertices[int.Parse(xGetTokenString[1])].V;

                        xFaceBuffer.P1.TextureUV.X = MS3DGroups[GroupItr].MS3DVertices[int.Parse(xGetTokenString[2])].U;
                        xFaceBuffer.P1.TextureUV.Y = MS3DGroups[GroupItr].MS3DVertices[int.Parse(xGetTokenString[2])].V;

                        xFaceBuffer.P2.TextureUV.X = MS3DGroups[GroupItr].MS3DVertices[int.Parse(xGetTokenString[3])].U;
                        xFaceBuffer.P2.TextureUV.Y = MS3DGroups[GroupItr].MS3DVertices[int.Parse(xGetTokenString[3])].V;

                        // Negation flips the sign rather than mirroring into 0..1. Example: U 0.25
                        // becomes -0.25.
                        if (pbInvertMapUVinX || pbInvertMapUVinY)
                        {
                            if (pbInvertMapUVinX)
                            {
                                xFaceBuffer.P0.TextureUV.X = -xFaceBuffer.P0.TextureUV.X;
                                xFaceBuffer.P1.TextureUV.X = -xFaceBuffer.P1.TextureUV.X;
                                xFaceBuffer.P2.TextureUV.X = -xFaceBuffer.P2.TextureUV.X;
                            }

                            if (pbInvertMapUVinY)
                            {
                                xFaceBuffer.P0.TextureUV.Y = -xFaceBuffer.P0.TextureUV.Y;
                                xFaceBuffer.P1.TextureUV.Y = -xFaceBuffer.P1.TextureUV.Y;
                                xFaceBuffer.P2.TextureUV.Y = -xFaceBuffer.P2.TextureUV.Y;
                            }
                        }

                        // Relies on the VertexType enum order, so types at or after PNTT get
                        // tangents. The Y cross is a second candidate for normals parallel to Z.
                        // Example: normal (0,0,1) crossed with unit Z is zero and crossed with
                        // unit Y gives (-1,0,0), so the longer Y result is taken and T0 becomes
                        // (-1,0,0).
                        if (poVertexType >= VertexType.PNTT)
                        {
                            // Compute the normalized Tangent - We do not have this data from MilkShap3D, so we have to compute it
                            // start off by computing the normalized cross product of the Normal and any unit vector.
                            // use the unit Z vector.
                            Vector3 lTemp0 = Vector3.Cross(xFaceBuffer.P0.Normal, new Vector3(0, 0, 1));
                            Vector3 lTemp1 = Vector3.Cross(xFaceBuffer.P0.Normal, new Vector3(0, 1, 0));

                            xFaceBuffer.T0 = lTemp0.Length() > lTemp1.Length() ? Vector3.Normalize(lTemp0) : Vector3.Normalize(lTemp1);

                            lTemp0 = Vector3.Cross(xFaceBuffer.P1.Normal, new Vector3(0, 0, 1));
                            lTemp1 = Vector3.Cross(xFaceBuffer.P1.Normal, new Vector3(0, 1, 0));

                            xFaceBuffer.T1 = lTemp0.Length() > lTemp1.Length() ? Vector3.Normalize(lTemp0) : Vector3.Normalize(lTemp1);

                            lTemp0 = Vector3.Cross(xFaceBuffer.P2.Normal, new Vector3(0, 0, 1));
                            lTemp1 = Vector3.Cross(xFaceBuffer.P2.Normal, new Vector3(0, 1, 0));

                            xFaceBuffer.T2 = lTemp0.Length() > lTemp1.Length() ? Vector3.Normalize(lTemp0) : Vector3.Normalize(lTemp1);
                        }

                        // Only the two layouts with a binormal compute it. Continuing the example,
                        // (0,0,1) crossed with (-1,0,0) gives (0,-1,0).
                        if (poVertexType == VertexType.PNTTB || poVertexType == VertexType.PNTTBWI)
                        {
                            // To compute the normalized bi-normal we have to take the cross product of the computed Tangent and 
                            // the computed Normal
                            xFaceBuffer.B0 = Vector3.Normalize(Vector3.Cross(xFaceBuffer.P0.Normal, xFaceBuffer.T0));
                            xFaceBuffer.B1 = Vector3.Normalize(Vector3.Cross(xFaceBuffer.P1.Normal, xFaceBuffer.T1));
                            xFaceBuffer.B2 = Vector3.Normalize(Vector3.Cross(xFaceBuffer.P2.Normal, xFaceBuffer.T2));
                        }

                        // Every face carries its group's material index, and takes the eighth
                        // token as its smoothing group.
                        xFaceBuffer.MaterialIndex = MS3DGroups[GroupItr].MaterialIndex;
                        xFaceBuffer.SmoothingGroup = int.Parse(xGetTokenString[7]);

                        xFaceBuffer.Calculate();

                        MS3DGroups[GroupItr].Faces[FaceItr] = new MeshEditableTriFaceBufferLd();
                        MS3DGroups[GroupItr].Faces[FaceItr].B = xFaceBuffer;
                    }

                    // Releases the group's vertex and normal arrays once all faces have copied
                    // their values.
                    for (int t = 0; t < MS3DGroups[GroupItr].MS3DVertices.Length; t++) MS3DGroups[GroupItr].MS3DVertices[t] = null;

                    MS3DGroups[GroupItr].MS3DVertices = null;
                    MS3DGroups[GroupItr].Normals = null;
                }

                // Merge all groups into a single group
                if (poMeshContent.MeshGroupType == MeshGroupType.SingleGroup && xGroupCount > 1)
                {
                    MS3DGroup[] t = new MS3DGroup[1];

                    t[0] = new MS3DGroup();

                    int t0 = 0;
                    // Add-Up the total number of faces to add in the new Group
                    for (int u = 0; u < xGroupCount; u++) t0 += MS3DGroups[u].Faces.Length;

                    t[0].FaceLoadCount = t0;

                    t[0].flag = MS3DGroups[0].flag;
                    t[0].MaterialIndex = MS3DGroups[0].MaterialIndex;
                    t[0].Max = MS3DGroups[0].Max;
                    t[0].Min = MS3DGroups[0].Min;
                    t[0].Name = "GroupOne";
                    t[0].TextureFileName = MS3DGroups[0].TextureFileName;

                    t[0].Faces = new MeshEditableTriFaceBufferLd[t0];
                    t[0].Normals = null;
                    t[0].MS3DVertices = null;

                    int u3 = 0;

                    for (int t1 = 0; t1 < xGroupCount; t1++)
                    {
                        for (int t2 = 0; t2 < MS3DGroups[t1].Faces.Length; t2++)
                        {
                            t[0].Faces[u3] = MS3DGroups[t1].Faces[t2];
                            u3++;
                        }
                    }

                    // The old arrays drop their references; the face wrappers themselves live on
                    // in the merged array.
                    for (int u = 0; u < xGroupCount; u++)
                    {
                        for (int v = 0; v < MS3DGroups[u].Faces.Length; v++) MS3DGroups[u].Faces[v] = null;

                        MS3DGroups[u].MS3DVertices = null;
                        MS3DGroups[u].MS3DVertices = null;
                        MS3DGroups[u].Normals = null;
                    }

                    MS3DGroups = null;
                    MS3DGroups = t;
                    xGroupCount = 1;
                    // GroupCount is set on the content here at once; the animated path sets it
                    // again near the end.
                    poMeshContent.GroupCount = 1;
                }

                // Skips one line, then reads the material count from the second token.
                ++LinePtrI;
                ++LinePtrI;

                xCurInpuException = xInputLineArray[LinePtrI].Trim();

                if (xCurInpuException.Length < 0)
                    throw (new Exception(psFilePath + "\r\nCannot read material counts"));

                string[] xMaterialCountStringList = xCurInpuException.Split(' ');
                xMaterialCount = int.Parse(xMaterialCountStringList[1]);

                // A file with zero materials throws, so MS3DMaterials is never empty below and
                // index 0 is valid as a fallback.
                if (xMaterialCount == 0)
                {
                    throw (new Exception("Unable to load MS3D file without TEXTURE MATERIAL!\r\nFileName : " + psFilePath + "\r\nIts not that hard to assign material to mesh under MilkShape\r\nPlease put some texture material to mesh!"));
                }
                else
                {
                    MS3DMaterials = new MS3DMaterial[xMaterialCount];

                    for (int MaterialItr = 0; MaterialItr < xMaterialCount; MaterialItr++)
                    {
                        MS3DMaterials[MaterialItr] = new MS3DMaterial();
                    }

                    for (int MaterialItr = 0; MaterialItr < xMaterialCount; MaterialItr++)
                    {
                        ++LinePtrI;

                        xCurInpuException = xInputLineArray[LinePtrI].Trim();

                        if (xCurInpuException.Length < 0)
                            throw (new Exception(psFilePath + "\r\nCannot read material name"));

                        // The material name line is quoted; stripping its first and last
                        // characters removes the quotes.
                        xCurInpuException = xCurInpuException.Substring(1, xCurInpuException.Length - 2);

                        // Get Material Name
                        MS3DMaterials[MaterialItr].Name = xCurInpuException;

                        // Material Ambient
                        ++LinePtrI;

                        xCurInpuException = xInputLineArray[LinePtrI].Trim();

                        if (xCurInpuException.Length < 0)
                            throw (new Exception(psFilePath + "\r\nCannot read material ambient"));

                        string[] xMaterialColors = xCurInpuException.Split(' ');

                        // Each channel is read as a float and multiplied by 255 before being
                        // packed into a Vector4 for Color. The same four-token layout repeats for
                        // diffuse, specular and emissive.
                        float xColorRed = float.Parse(xMaterialColors[0], CultureInfo.InvariantCulture) * 255;
                        float xColorGreen = float.Parse(xMaterialColors[1], CultureInfo.InvariantCulture) * 255;
                        float xColorBlue = float.Parse(xMaterialColors[2], CultureInfo.InvariantCulture) * 255;
                        float xColorAlpha = float.Parse(xMaterialColors[3], CultureInfo.InvariantCulture) * 255;

                        MS3DMaterials[MaterialItr].Ambient = new Color(new Vector4(xColorRed, xColorGreen, xColorBlue, xColorAlpha));

                        // Material Diffuse
                        ++LinePtrI;

                        xCurInpuException = xInputLineArray[LinePtrI].Trim();

                        if (xCurInpuException.Length < 0)
                            throw (new Exception(psFilePath + "\r\nCannot read material diffuse"));

                        xMaterialColors = xCurInpuException.Split(' ');
                        xColorRed = float.Parse(xMaterialColors[0], CultureInfo.InvariantCulture) * 255;
                        xColorGreen = float.Parse(xMaterialColors[1], CultureInfo.InvariantCulture) * 255;
                        xColorBlue = float.Parse(xMaterialColors[2], CultureInfo.InvariantCulture) * 255;
                        xColorAlpha = float.Parse(xMaterialColors[3], CultureInfo.InvariantCulture) * 255;

                        MS3DMaterials[MaterialItr].Diffuse = new Color(new Vector4(xColorRed, xColorGreen, xColorBlue, xColorAlpha));

                        // Material Specular
                        ++LinePtrI;

                        xCurInpuException = xInputLineArray[LinePtrI].Trim();

                        if (xCurInpuException.Length < 0)
                            throw (new Exception(psFilePath + "\r\nCannot read material specular"));

                        xMaterialColors = xCurInpuException.Split(' ');
                        xColorRed = float.Parse(xMaterialColors[0], CultureInfo.InvariantCulture) * 255;
                        xColorGreen = float.Parse(xMaterialColors[1], CultureInfo.InvariantCulture) * 255;
                        xColorBlue = float.Parse(xMaterialColors[2], CultureInfo.InvariantCulture) * 255;
                        xColorAlpha = float.Parse(xMaterialColors[3], CultureInfo.InvariantCulture) * 255;
                        MS3DMaterials[MaterialItr].Specular = new Color(new Vector4(xColorRed, xColorGreen, xColorBlue, xColorAlpha));

                        // Material Emissive
                        ++LinePtrI;

                        xCurInpuException = xInputLineArray[LinePtrI].Trim();

                        if (xCurInpuException.Length < 0)
                        {
                            throw (new Exception(psFilePath + "\r\nCannot read material emmisive"));
                        }

                        xMaterialColors = xCurInpuException.Split(' ');
                        xColorRed = float.Parse(xMaterialColors[0], CultureInfo.InvariantCulture) * 255;
                        xColorGreen = float.Parse(xMaterialColors[1], CultureInfo.InvariantCulture) * 255;
                        xColorBlue = float.Parse(xMaterialColors[2], CultureInfo.InvariantCulture) * 255;
                        xColorAlpha = float.Parse(xMaterialColors[3], CultureInfo.InvariantCulture) * 255;
                        MS3DMaterials[MaterialItr].Emissive = new Color(new Vector4(xColorRed, xColorGreen, xColorBlue, xColorAlpha));

                        // Material Shininess
                        ++LinePtrI;

                        xCurInpuException = xInputLineArray[LinePtrI].Trim();

                        if (xCurInpuException.Length < 0)
                        {
                            throw (new Exception(psFilePath + "\r\nCannot read material shinines"));
                        }

                        // Shininess and transparency are each a single float on their own line.
                        MS3DMaterials[MaterialItr].Shininess = float.Parse(xCurInpuException, CultureInfo.InvariantCulture);

                        // Material Transparency
                        ++LinePtrI;

                        xCurInpuException = xInputLineArray[LinePtrI].Trim();

                        if (xCurInpuException.Length < 0)
                        {
                            throw (new Exception(psFilePath + "\r\nCannot read material transparency"));
                        }

                        MS3DMaterials[MaterialItr].Transparency = float.Parse(xCurInpuException, CultureInfo.InvariantCulture);

                        // Material TextureFileName
                        ++LinePtrI;

                        xCurInpuException = xInputLineArray[LinePtrI].Trim();

                        if (xCurInpuException.Length < 0)
                        {
                            throw (new Exception(psFilePath + "\r\nCannot read material color map"));
                        }

                        // A one-character line becomes an empty name; otherwise the quotes are
                        // stripped.
                        if (xCurInpuException.Length == 1)
                        {
                            xCurInpuException = "";
                        }
                        else
                        {
                            xCurInpuException = xCurInpuException.Substring(1, xCurInpuException.Length - 2);

                            // Get texture name not path
                            if (xCurInpuException.Length > 2 && xCurInpuException.IndexOf(@"\") >= 0)
                            {
                                while (true)
                                {
                                    int F = xCurInpuException.IndexOf(@"\");

                                    xCurInpuException = xCurInpuException.Substring(F + 1, xCurInpuException.Length - (F + 1));

                                    F = xCurInpuException.IndexOf(@"\");

                                    if (F == -1)
                                        break;
                                }
                            }
                        }
                        MS3DMaterials[MaterialItr].TextureFileName = xCurInpuException;

                        // Material AlphaTextureFileName
                        ++LinePtrI;

                        xCurInpuException = xInputLineArray[LinePtrI].Trim();

                        if (xCurInpuException.Length < 0)
                        {
                            throw (new Exception(psFilePath + "\r\nCannot read material Alpha map"));
                        }

                        // Same stripping as the color map, applied to the alpha map name.
                        if (xCurInpuException.Length == 1)
                        {
                            xCurInpuException = "";
                        }
                        else
                        {
                            xCurInpuException = xCurInpuException.Substring(1, xCurInpuException.Length - 2);

                            // Get texture name not path
                            if (xCurInpuException.Length > 2 && xCurInpuException.IndexOf(@"\") >= 0)
                            {
                                while (true)
                                {
                                    int F = xCurInpuException.IndexOf(@"\");

                                    xCurInpuException = xCurInpuException.Substring(F + 1, xCurInpuException.Length - (F + 1));

                                    F = xCurInpuException.IndexOf(@"\");

                                    if (F == -1)
                                        break;
                                }

                                MS3DMaterials[MaterialItr].AlphaTextureFileName = xCurInpuException;
                            }
                        }

                        MS3DMaterials[MaterialItr].AlphaTextureFileName = xCurInpuException;
                    }

                    // Assign the texture name material to mesh group
                    for (int u = 0; u < xGroupCount; u++)
                    {
                        int v = MS3DGroups[u].MaterialIndex;

                        if (v == -1)
                            v = 0;

                        MS3DGroups[u].TextureFileName = MS3DMaterials[v].TextureFileName;
                    }

                    // Skips one line before the joint count. If that line is empty after trimming,
                    // one more line is read, so an extra blank line is tolerated.
                    ++LinePtrI;
                    ++LinePtrI;

                    xCurInpuException = xInputLineArray[LinePtrI].Trim();

                    if (xCurInpuException.Length < 0)
                    {
                        throw (new Exception(psFilePath + "\r\nCannot read mesh joints count"));
                    }
                    else if (xCurInpuException.Length <= 0)
                    {
                        // Load joints counts again

                        ++LinePtrI;

                        xCurInpuException = xInputLineArray[LinePtrI].Trim();

                        if (xCurInpuException.Length < 0)
                        {
                            throw (new Exception(psFilePath + "\r\nCannot read mesh joints count"));
                        }
                    }

                    string[] breakData = xCurInpuException.Split(' ');
                    xJointCount = int.Parse(breakData[1]);

                    // With no joints the loop ends here and MS3DJoints stays null; the
                    // joint-dependent blocks below are guarded by xJointCount.
                    if (xJointCount == 0)
                    {
                        break;
                    }
                    else
                    {
                        MS3DJoints = new MS3DJoint[xJointCount];

                        xKeyCount = 0;

                        for (int JointItr = 0; JointItr < xJointCount; JointItr++)
                        {
                            MS3DJoints[JointItr] = new MS3DJoint();

                            // Joint Name
                            ++LinePtrI;

                            xCurInpuException = xInputLineArray[LinePtrI].Trim();

                            if (xCurInpuException.Length < 0)
                            {
                                throw (new Exception(psFilePath + "\r\nCannot read joints name"));
                            }

                            // The quoted name is stripped of its quotes and trimmed; duplicates
                            // throw, as with group names.
                            MS3DJoints[JointItr].Name = xCurInpuException.Substring(1, xCurInpuException.Length - 2);

                            MS3DJoints[JointItr].Name = MS3DJoints[JointItr].Name.Trim();

                            for (int TempJ = 0; TempJ < JointItr; TempJ++)
                            {
                                if (MS3DJoints[TempJ].Name == MS3DJoints[JointItr].Name)
                                {
                                    throw (new Exception("FENREVIA will not load MS3D file with DUPLICATE JOINT NAME!\r\nFileName : " + psFilePath + "\r\nIts not that hard to rename duplicate joint name under MS3D\r\nPlease rename duplicate joint name."));
                                }
                            }

                            // Joint Parent Name
                            ++LinePtrI;

                            xCurInpuException = xInputLineArray[LinePtrI].Trim();

                            if (xCurInpuException.Length < 0)
                            {
                                throw (new Exception(psFilePath + "\r\nCannot read joints name"));
                            }

                            MS3DJoints[JointItr].ParentName = xCurInpuException.Substring(1, xCurInpuException.Length - 2);

                            MS3DJoints[JointItr].ParentName = MS3DJoints[JointItr].ParentName.Trim();

                            // An empty parent name marks a root. A file may hold more than one
                            // root.
                            if (MS3DJoints[JointItr].ParentName == "")
                            {
                                MS3DJoints[JointItr].RootJoint = true;
                            }
                            else
                            {
                                MS3DJoints[JointItr].RootJoint = false;
                            }

                            // Joint flag and Joint Position and Rotation both Start Save 
                            ++LinePtrI;

                            xCurInpuException = xInputLineArray[LinePtrI].Trim();

                            if (xCurInpuException.Length < 0)
                            {
                                throw (new Exception(psFilePath + "\r\nCannot read joints info"));
                            }

                            breakData = xCurInpuException.Split(' ');

                            // Flags, then position XYZ, then rotation XYZ, which is kept aside in
                            // RotRootSave.
                            MS3DJoints[JointItr].Flags = int.Parse(breakData[0]);
                            MS3DJoints[JointItr].Position.X = float.Parse(breakData[1], CultureInfo.InvariantCulture);
                            MS3DJoints[JointItr].Position.Y = float.Parse(breakData[2], CultureInfo.InvariantCulture);
                            MS3DJoints[JointItr].Position.Z = float.Parse(breakData[3], CultureInfo.InvariantCulture);
                            MS3DJoints[JointItr].RotRootSave.X = float.Parse(breakData[4], CultureInfo.InvariantCulture);
                            MS3DJoints[JointItr].RotRootSave.Y = float.Parse(breakData[5], CultureInfo.InvariantCulture);
                            MS3DJoints[JointItr].RotRootSave.Z = float.Parse(breakData[6], CultureInfo.InvariantCulture);

                            // Clear rotation
                            MS3DJoints[JointItr].Rotation.X = 0;
                            MS3DJoints[JointItr].Rotation.Y = 0;
                            MS3DJoints[JointItr].Rotation.Z = 0;

                            // Joint Position Key Counts
                            ++LinePtrI;

                            xCurInpuException = xInputLineArray[LinePtrI].Trim();

                            if (xCurInpuException.Length < 0)
                            {
                                throw (new Exception(psFilePath + "\r\nCannot read joints positions key counts"));
                            }

                            // A count line followed by that many rows of time and XYZ. The same
                            // count variable is reused for the rotation track.
                            xKeyCount = int.Parse(xCurInpuException);
                            MS3DJoints[JointItr].TranslationKeyFrames = new MS3DFGroupJointKeyFrame[xKeyCount];

                            for (int PositionKeyItr = 0; PositionKeyItr < xKeyCount; PositionKeyItr++)
                            {
                                // Joint Position Key
                                ++LinePtrI;

                                xCurInpuException = xInputLineArray[LinePtrI].Trim();

                                if (xCurInpuException.Length < 0)
                                {
                                    throw (new Exception(psFilePath + "\r\nCannot read joints position key frames"));
                                }

                                breakData = xCurInpuException.Split(' ');

                                MS3DJoints[JointItr].TranslationKeyFrames[PositionKeyItr] = new MS3DFGroupJointKeyFrame();

                                MS3DJoints[JointItr].TranslationKeyFrames[PositionKeyItr].KeyFrameTime = float.Parse(breakData[0], CultureInfo.InvariantCulture);
                                MS3DJoints[JointItr].TranslationKeyFrames[PositionKeyItr].Value.X = float.Parse(breakData[1], CultureInfo.InvariantCulture);
                                MS3DJoints[JointItr].TranslationKeyFrames[PositionKeyItr].Value.Y = float.Parse(breakData[2], CultureInfo.InvariantCulture);
                                MS3DJoints[JointItr].TranslationKeyFrames[PositionKeyItr].Value.Z = float.Parse(breakData[3], CultureInfo.InvariantCulture);
                            }

                            // Joint Rotation Key Count
                            ++LinePtrI;

                            xCurInpuException = xInputLineArray[LinePtrI].Trim();

                            if (xCurInpuException.Length < 0)
                            {
                                throw (new Exception(psFilePath + "\r\nCannot read joints rotation key counts"));
                            }

                            xKeyCount = int.Parse(xCurInpuException);
                            MS3DJoints[JointItr].RotationKeyFrames = new MS3DFGroupJointKeyFrame[xKeyCount];

                            for (int RotationKeyItr = 0; RotationKeyItr < xKeyCount; RotationKeyItr++)
                            {
                                // Joint Rotation Key
                                ++LinePtrI;

                                xCurInpuException = xInputLineArray[LinePtrI].Trim();

                                if (xCurInpuException.Length < 0)
                                {
                                    throw (new Exception(psFilePath + "\r\nCannot read joints rotation key frames"));
                                }

                                breakData = xCurInpuException.Split(' ');

                                MS3DJoints[JointItr].RotationKeyFrames[RotationKeyItr] = new MS3DFGroupJointKeyFrame();

                                MS3DJoints[JointItr].RotationKeyFrames[RotationKeyItr].KeyFrameTime = float.Parse(breakData[0], CultureInfo.InvariantCulture);
                                MS3DJoints[JointItr].RotationKeyFrames[RotationKeyItr].Value.X = float.Parse(breakData[1], CultureInfo.InvariantCulture);
                                MS3DJoints[JointItr].RotationKeyFrames[RotationKeyItr].Value.Y = float.Parse(breakData[2], CultureInfo.InvariantCulture);
                                MS3DJoints[JointItr].RotationKeyFrames[RotationKeyItr].Value.Z = float.Parse(breakData[3], CultureInfo.InvariantCulture);
                            }
                        }

                        // Each parent name resolves to the first joint with that name, which is
                        // the only match because duplicates threw. A name that matches no joint
                        // leaves ParentIndex at its default of 0.
                        int x = 0;
                        while (x < xJointCount)
                        {
                            if (MS3DJoints[x].RootJoint)
                            {
                                MS3DJoints[x].ParentIndex = -1;
                            }
                            else
                            {
                                for (int TempJoint = 0; TempJoint < xJointCount; TempJoint++)
                                {
                                    if (MS3DJoints[TempJoint].Name == MS3DJoints[x].ParentName)
                                    {
                                        MS3DJoints[x].ParentIndex = TempJoint;
                                        break;
                                    }
                                }
                            }

                            x++;
                        }
                        // Both joint branches break, so the outer while never runs a second group
                        // pass.
                        break;
                    }
                }
            }

            // The line array is dropped once parsing ends.
            xInputLineArray = null;
            xCurInpuException = null;

            //---------------------------------------------------
            // Load materials texture content.
            //---------------------------------------------------
            if (pbAutoLoadTexture)
            {
                #region LoadTexture

                string xOut = "";
                string xTexFilePath = "";

                // The directory is the mesh path cut at its last separator. Example:
                // data/models/box.txt gives data/models.
                string xDataDirectory = psFilePath;

                // Remove the file name.
                int xRemovePtr = xDataDirectory.LastIndexOf(xPathSeparator);
                xDataDirectory = xDataDirectory.Remove(xRemovePtr);

                for (int xMatItr = 0; xMatItr < xMaterialCount; xMatItr++)
                {
                    // by default we first get TextureContent from MeshContent Resource Manager from 
                    // - we now scan through the MeshContentResourceManger to see if the textue is already loaded
                    MS3DMaterials[xMatItr].TextureContent = ZGLOBAL._TextureContMngr.GetContent(MS3DMaterials[xMatItr].TextureFileName);

                    if (MS3DMaterials[xMatItr].TextureContent == null)
                    {
                        // Only when the manager does not already hold the texture is a path built
                        // from the directory and the bare texture name.
                        xOut = xDataDirectory + xPathSeparator + MS3DMaterials[xMatItr].TextureFileName;

                        xTexFilePath = xOut;

                        // Check if texture exist as real, if not file path exist, try to find as *.XNB file.
                        if (System.IO.File.Exists(xTexFilePath))
                        {
                            // Loaded through the shared texture manager using the full path.
                            MS3DMaterials[xMatItr].TextureContent = ZGLOBAL._TextureContMngr.Load(xTexFilePath, false);
                        }
                        else
                        {
                            // Drops the last four characters, which assumes a dot and a
                            // three-letter extension: wood.bmp becomes wood.xnb. If that file
                            // exists, the extension is cut again so the manager receives the name
                            // without it. If neither file exists, TextureContent stays null.
                            xTexFilePath = xTexFilePath.Substring(0, xTexFilePath.Length - 4);
                            xTexFilePath = xTexFilePath + ".xnb";

                            if (System.IO.File.Exists(xTexFilePath))
                            {
                                xTexFilePath = xTexFilePath.Substring(0, xTexFilePath.Length - 4);
                                MS3DMaterials[xMatItr].TextureContent = ZGLOBAL._TextureContMngr.Load(xTexFilePath, false);
                            }
                        }
                    }
                }
                #endregion
            }

            // With joints, vertices are first moved into their joint's bind space, and then the
            // bind matrices are rebuilt with the file rotations.
            if (xJointCount > 0)
            {
                // Every Rotation is still zero here, so JointBindTranslationMatrix holds only
                // chained joint positions.
                xAnimation.InitializeJointMatrices(MS3DJoints);

                for (int FaceGroupItr = 0; FaceGroupItr < xGroupCount; FaceGroupItr++)
                {
                    // Walks every corner of every face in every final group, merged or not.
                    for (int FaceCount = MS3DGroups[FaceGroupItr].FaceLoadCount, FaceCountPtr = 0; FaceCountPtr < FaceCount; FaceCountPtr++)
                    {
                        for (int Vertex = 0; Vertex < 3; Vertex++)
                        {
                            int jIndex = -1;
                            Vector3 VertexPos = new Vector3();

                            Matrix FMat = new Matrix();

                            if (Vertex == 0)
                            {
                                VertexPos = MS3DGroups[FaceGroupItr].Faces[FaceCountPtr].B.P0.Position;
                                jIndex = MS3DGroups[FaceGroupItr].Faces[FaceCountPtr].B.K0;
                            }

                            if (Vertex == 1)
                            {
                                VertexPos = MS3DGroups[FaceGroupItr].Faces[FaceCountPtr].B.P1.Position;
                                jIndex = MS3DGroups[FaceGroupItr].Faces[FaceCountPtr].B.K1;
                            }

                            if (Vertex == 2)
                            {
                                VertexPos = MS3DGroups[FaceGroupItr].Faces[FaceCountPtr].B.P2.Position;
                                jIndex = MS3DGroups[FaceGroupItr].Faces[FaceCountPtr].B.K2;
                            }

                            // A vertex with no joint (negative id) uses joint 0's bind matrix.
                            if (jIndex < 0)
                                FMat = xAnimation.JointBindTranslationMatrix[0];
                            else
                                FMat = xAnimation.JointBindTranslationMatrix[jIndex];

                            // Inverting the bind translation moves the vertex relative to its
                            // joint. Example: with the joint at (0,2,0), vertex (1,3,0) becomes
                            // (1,1,0).
                            FMat = Matrix.Invert(FMat);
                            VertexPos = Vector3.Transform(VertexPos, FMat);

                            // Written back into the face buffers, replacing the file-space
                            // positions; every later step uses these joint-local positions.
                            if (Vertex == 0)
                                MS3DGroups[FaceGroupItr].Faces[FaceCountPtr].B.P0.Position = VertexPos;
                            if (Vertex == 1)
                                MS3DGroups[FaceGroupItr].Faces[FaceCountPtr].B.P1.Position = VertexPos;
                            if (Vertex == 2)
                                MS3DGroups[FaceGroupItr].Faces[FaceCountPtr].B.P2.Position = VertexPos;
                        }
                    }
                }

                // Restores the file rotations so the second pass gives full bind matrices, which
                // JointFinalMatrix then feeds into each keyframe.
                for (int t = 0; t < MS3DJoints.Length; t++)
                {
                    MS3DJoints[t].Rotation = MS3DJoints[t].RotRootSave;
                }
                xAnimation.InitializeJointMatrices(MS3DJoints);
            }
            else
            {
                // So we change the frame count=1 so that it wont try to load joint content
                xFrameCount = 1;
                // vertices without a bone read joint 0 (identity) until the static mesh's joint is made below
                poMeshContent.MeshJointList = new MeshJoint[] { new MeshJoint() };
            }

            #region Create_Content

            // One MeshGroup per final parsed group, so a merged file yields exactly one.
            poMeshContent.MeshGroupList = new MeshGroup[MS3DGroups.Length];

            poMeshContent.KeepCPUMeshData = pbKeepCPUSideData;

            if (xJointCount > 0)
            {
                poMeshContent.JointCount = xJointCount;

                poMeshContent.MeshJointList = new MeshJoint[xJointCount];

                for (int t = 0; t < xJointCount; t++)
                {
                    // FrameMatrices is indexed for every frame below, so it must hold at least
                    // xFrameCount slots. Null slots are created on first visit.
                    poMeshContent.MeshJointList[t] = new MeshJoint(xFrameCount);

                    poMeshContent.MeshJointList[t].JointFlag = MS3DJoints[t].Flags;
                    poMeshContent.MeshJointList[t].JointName = MS3DJoints[t].Name;

                    poMeshContent.MeshJointList[t].ParentIndex = MS3DJoints[t].ParentIndex;
                    poMeshContent.MeshJointList[t].RootJoint = MS3DJoints[t].RootJoint;
                }

                // Each frame repeats the parent-first traversal, because a child's frame matrix is
                // multiplied by its parent's matrix for that same frame.
                for (int xFrameItr = 0; xFrameItr < xFrameCount; xFrameItr++)
                {
                    int RootIndex = -1;

                    // Setup variable to see if a frame is updated
                    for (int xJointItr = 0; xJointItr < xJointCount; xJointItr++)
                    {
                        // Visited flags are reset for every frame; traversal starts at the first
                        // root.
                        MS3DJoints[xJointItr].FrameUpdate = false;

                        if ((MS3DJoints[xJointItr].RootJoint) && (RootIndex == -1))
                        {
                            RootIndex = xJointItr;
                        }
                    }

                    while (RootIndex != -1)
                    {
                        // A slot is created on first visit, so a joint revisited after the switch
                        // to its parent reuses the same entry.
                        if (poMeshContent.MeshJointList[RootIndex].FrameMatrices[xFrameItr] == null)
                        {
                            poMeshContent.MeshJointList[RootIndex].FrameMatrices[xFrameItr] = new MeshJointFrame();
                        }

                        Vector3 xFrameTranslation;
                        Vector3 xFrameRotation;

                        Matrix xFinalKeyFrameMatrix_Pass1;
                        Matrix xTransposedFinalKeyFrameMatrix_Pass1;

                        // A joint missing either key track counts as unanimated and keeps its
                        // chained bind matrix in every frame. This branch does not wait for the
                        // parent.
                        if ((MS3DJoints[RootIndex].RotationKeyFrames.Length == 0) ||
                            (MS3DJoints[RootIndex].TranslationKeyFrames.Length == 0))
                        {
                            // This says the joint has no animation so we take data from the Original Joint Data...
                            xAnimation.FinalJointKeyFramesMatrix[RootIndex] = xAnimation.FinalJointKeyFramesMatrixSaveMatrix[RootIndex];

                            // Store Translation Matrix
                            poMeshContent.MeshJointList[RootIndex].FrameMatrices[xFrameItr].TranslationFrame =
                                xAnimation.FinalJointKeyFramesMatrix[RootIndex].Translation;

                            // We still need to store the rotation though because its a vec3 rather than a matrix
                            poMeshContent.MeshJointList[RootIndex].FrameMatrices[xFrameItr].RotationFrame =
                                MS3DJoints[RootIndex].Rotation;

                            poMeshContent.MeshJointList[RootIndex].FrameMatrices[xFrameItr].FRotationMatrix =
                                xAnimation.FinalJointKeyFramesMatrix[RootIndex];

                            // Now setup for the next loop
                            MS3DJoints[RootIndex].FrameUpdate = true;

                            // The next pending joint is the highest index not yet updated.
                            RootIndex = -1;
                            for (int xJointItr = 0; xJointItr < xJointCount; xJointItr++)
                            {
                                if (!MS3DJoints[xJointItr].FrameUpdate)
                                {
                                    RootIndex = xJointItr;
                                }
                            }
                        }
                        else
                        {
                            xFrameTranslation = Vector3.Zero;
                            xFrameRotation = Vector3.Zero;

                            xFinalKeyFrameMatrix_Pass1 = new Matrix();
                            xTransposedFinalKeyFrameMatrix_Pass1 = new Matrix();

                            // Determine the rotation vector XYZ from the keyframes by interpolating...
                            xFrameRotation = InterpolateKeyFrameVector(MS3DJoints[RootIndex].RotationKeyFrames, xFrameItr);

                            // Determine translation XYZ from the keyframe by interpolating...
                            xFrameTranslation = InterpolateKeyFrameVector(MS3DJoints[RootIndex].TranslationKeyFrames, xFrameItr);

                            // Calc the Local Joint rotation KeyframeMatrix(XYZ) or Orientation
                            xTransposedFinalKeyFrameMatrix_Pass1 = Matrix.Identity;
                            // Rotation-only keyframe matrix, which is stored below as
                            // FInvRotationMatrix.
                            xTransposedFinalKeyFrameMatrix_Pass1 *= ConvertKeyFrameVectorToRotationMatrix(MS3DJoints[RootIndex].RotationKeyFrames, xFrameItr);

                            // Calc the local joint translation keyframe matrix
                            xFinalKeyFrameMatrix_Pass1 = Matrix.Identity;
                            // The product is keyframe rotation, then keyframe translation, then
                            // the joint's local bind matrix, then the parent's matrix for this
                            // frame. The frame index is the time passed to interpolation, so keys
                            // are sampled at whole frames.
                            xFinalKeyFrameMatrix_Pass1 *= ConvertKeyFrameVectorToRotationMatrix(MS3DJoints[RootIndex].RotationKeyFrames, xFrameItr);
                            xFinalKeyFrameMatrix_Pass1 *= ConvertKeyFrameVectorToTransformMatrix(MS3DJoints[RootIndex].TranslationKeyFrames, xFrameItr);
                            xFinalKeyFrameMatrix_Pass1 *= xAnimation.JointFinalMatrix[RootIndex];

                            if (!MS3DJoints[RootIndex].RootJoint)
                            {
                                int xGetParentIndex = MS3DJoints[RootIndex].ParentIndex;

                                // Check to find that hierarchy in asceding order is valid!
                                if (!MS3DJoints[xGetParentIndex].FrameUpdate)
                                {
                                    // The work for this joint is dropped and redone after its
                                    // parent, because the parent's FinalJointKeyFramesMatrix must
                                    // come from this frame and not the previous one.
                                    RootIndex = xGetParentIndex;
                                    continue;
                                }

                                xFinalKeyFrameMatrix_Pass1 *= xAnimation.FinalJointKeyFramesMatrix[xGetParentIndex];
                            }

                            // Store
                            xAnimation.FinalJointKeyFramesMatrix[RootIndex] = xFinalKeyFrameMatrix_Pass1;

                            // Store Unpacked Right Hand Format of keyframed matrix.
                            poMeshContent.MeshJointList[RootIndex].FrameMatrices[xFrameItr].TranslationFrame.X = xFinalKeyFrameMatrix_Pass1.M41;
                            poMeshContent.MeshJointList[RootIndex].FrameMatrices[xFrameItr].TranslationFrame.Y = xFinalKeyFrameMatrix_Pass1.M42;
                            poMeshContent.MeshJointList[RootIndex].FrameMatrices[xFrameItr].TranslationFrame.Z = xFinalKeyFrameMatrix_Pass1.M43;

                            // Store
                            poMeshContent.MeshJointList[RootIndex].FrameMatrices[xFrameItr].RotationFrame = xFrameRotation;

                            // Store Actual Piple-line joint rotation transformation matrix....
                            // We use this only in rendering code to transform the normal properly...
                            poMeshContent.MeshJointList[RootIndex].FrameMatrices[xFrameItr].FRotationMatrix = xFinalKeyFrameMatrix_Pass1;

                            // Store
                            poMeshContent.MeshJointList[RootIndex].FrameMatrices[xFrameItr].FInvRotationMatrix = xTransposedFinalKeyFrameMatrix_Pass1;

                            // Set so we dont do this node again.
                            MS3DJoints[RootIndex].FrameUpdate = true;

                            // Now look for the next join to process... this is because some ms3d files are not organized
                            // in ascending order... so to make our part of the program simple... we make our own.

                            RootIndex = -1;
                            // Same highest-index rescan as the unanimated branch.
                            for (int xJointItr = 0; xJointItr < xJointCount; xJointItr++)
                            {
                                if (!MS3DJoints[xJointItr].FrameUpdate)
                                {
                                    RootIndex = xJointItr;
                                }
                            }
                        }
                    }
                }
            }

            MeshGroup xGroup = null;
            MeshFrameBuffer xBuffer = null;

            //--- Create Mesh Material ---

            // By defaut , there is only one mesh group for MeshContent if its animated mesh. 
            for (int xGroupItr = 0; xGroupItr < MS3DGroups.Length; xGroupItr++)
            {
                // Getting MeshGroup
                poMeshContent.MeshGroupList[xGroupItr] = new MeshGroup();

                // Each group is filled through this local alias.
                xGroup = poMeshContent.MeshGroupList[xGroupItr];

                xGroup.MeshOwner = poMeshContent.Owner;
                xGroup.MeshGroupIndex = xGroupItr;

                xGroup.name = MS3DGroups[xGroupItr].Name;
                // The texture name comes from the group's material and has already been reduced to
                // a bare file name.
                xGroup.TextureFileName = MS3DGroups[xGroupItr].TextureFileName;

                xGroup.MeshCreationType = MeshCreationType.GroupMesh;
                // Vertices are not shared: each face owns three consecutive slots, so the vertex
                // count is faces*3. Example: 10 faces give 30 vertices, and face t uses slots 3t
                // to 3t+2.
                xGroup.FaceCount = MS3DGroups[xGroupItr].FaceLoadCount;
                xGroup.VertexAndIndicesCount = xGroup.FaceCount * 3;

                // Static meshes have a frame count of 1, so EnableAnimation below is false for
                // them.
                xGroup.FrameCount = xFrameCount;

                xGroup.MeshMaterialCount = 1;

                // Build GroupMaterial
                xGroup.MeshMaterials = new MeshMaterial[1];
                xGroup.MeshMaterials[0] = new MeshMaterial();

                // A negative material index falls back to material 0.
                xGroup.MeshMaterials[0].diffuseTextureContent = MS3DMaterials[System.Math.Max(MS3DGroups[xGroupItr].MaterialIndex, 0)].TextureContent;

                xGroup.AttributeIndex = new int[xGroup.VertexAndIndicesCount];

                // Build GroupTransform
                xGroup.EnableAnimation = (xFrameCount > 1) ? true : false;

                xGroup.KeepCPUMeshData = pbKeepCPUSideData;

                xGroup.ModelMeshBounds = new D3D.Core.MinMax[xFrameCount];

                // Build GroupVertices
                xGroup.MeshFrameBuffers = new MeshFrameBuffer[xFrameCount];
                // One complete vertex buffer per frame; the animation is stored here as baked
                // per-frame positions.
                for (int xFrameItr = 0; xFrameItr < xFrameCount; xFrameItr++)
                {
                    xGroup.MeshFrameBuffers[xFrameItr] = new MeshFrameBuffer();

                    xBuffer = xGroup.MeshFrameBuffers[xFrameItr];

                    xBuffer.VertexType = poVertexType;

                    xBuffer.VerticesContent = new MeshVertices(poVertexType, PrimitiveType.TriangleList);

                    // A temporary bound from the parsed group, replaced with the skinned bound
                    // after all faces are processed.
                    xBuffer.ModelMeshBound.Min = MS3DGroups[xGroupItr].Min;
                    xBuffer.ModelMeshBound.Max = MS3DGroups[xGroupItr].Max;

                    switch (poVertexType)
                    {
                        // Initialize Vertices Content & AttributeIndex based on the Vertextype
                        // we have been given. 
                        case VertexType.PNT:
                            {
                                // Only the array for the chosen layout is allocated. The writes
                                // below test the same poVertexType, so they only touch the
                                // allocated array.
                                xBuffer.VerticesContent.VerticesPNT = new VertexPNT[xGroup.FaceCount * 3];
                                xBuffer.VerticesContent.InitVerticesIndices();
                                break;
                            }
                        case VertexType.PNTT:
                            {
                                xBuffer.VerticesContent.VerticesPNTT = new VertexPNTT[xGroup.FaceCount * 3];
                                xBuffer.VerticesContent.InitVerticesIndices();
                                break;
                            }
                        case VertexType.PNTTB:
                            {
                                xBuffer.VerticesContent.VerticesPNTTB = new VertexPNTTB[xGroup.FaceCount * 3];
                                xBuffer.VerticesContent.InitVerticesIndices();
                                break;
                            }
                        case VertexType.PNTTWI:
                            {
                                xBuffer.VerticesContent.VerticesPNTTWI = new VertexPNTTWI[xGroup.FaceCount * 3];
                                xBuffer.VerticesContent.InitVerticesIndices();
                                break;
                            }
                        case VertexType.PNTTBWI:
                            {
                                xBuffer.VerticesContent.VerticesPNTTBWI = new VertexPNTTBWI[xGroup.FaceCount * 3];
                                xBuffer.VerticesContent.InitVerticesIndices();
                                break;
                            }
                    }
                }


                // We need to setup an Initial Min Max point lower and upper extremes for each frame..
                // we need these points for the purpose of Culling.
                Vector3[] lMinBoundExtreme = new Vector3[xFrameCount];
                Vector3[] lMaxBoundExtreme = new Vector3[xFrameCount];

                for (int t = 0; t < xFrameCount; t++)
                {
                    lMinBoundExtreme[t] = new Vector3(0);
                    lMaxBoundExtreme[t] = new Vector3(0);
                }


                // Build Triangle face Buffer
                if (poMeshContent.MeshBufferType == MeshBufferType.TriangleBuffer || pbKeepCPUSideData == false)
                {
                    // Face records are allocated when the content uses a triangle buffer or CPU
                    // data is not kept; each record gets a three-vertex PNT array.
                    xGroup.MeshTriFaces = new MeshTriFaceFrameBuffer[xGroup.FaceCount];

                    for (int t = 0; t < xGroup.FaceCount; t++)
                    {
                        xGroup.MeshTriFaces[t] = new MeshTriFaceFrameBuffer();
                        xGroup.MeshTriFaces[t].VerticesPNT = new VertexPNT[3];
                    }
                }


                // Running vertex slot, advanced by 3 for each face.
                int v3 = 0;

                // Note that polygon Faces is actually computed based on Joints and Keyframes matrices.

                for (int t = 0; t < MS3DGroups[xGroupItr].Faces.Length; t++)
                {
                    // Joint ids of the face's three corners, where -1 means none.
                    int j0 = MS3DGroups[xGroupItr].Faces[t].B.K0;
                    int j1 = MS3DGroups[xGroupItr].Faces[t].B.K1;
                    int j2 = MS3DGroups[xGroupItr].Faces[t].B.K2;

                    // So this indices can point to appropriate vertices location
                    xGroup.AttributeIndex[v3] = j0;
                    xGroup.AttributeIndex[v3 + 1] = j1;
                    xGroup.AttributeIndex[v3 + 2] = j2;

                    // Face records are filled for triangle-buffer content, or for multi-frame
                    // meshes that drop CPU data. UpdateAnimation reads these records to re-skin.
                    if (poMeshContent.MeshBufferType == MeshBufferType.TriangleBuffer || (xFrameCount > 1 && !pbKeepCPUSideData))
                    {
                        // Set primitives data
                        xGroup.MeshTriFaces[t].SmoothingGroup = MS3DGroups[xGroupItr].Faces[t].B.SmoothingGroup;

                        // P0..P2 hold joint ids, which UpdateAnimation reads back as the joint of
                        // each corner. I0..I2 are that corner's slots in the frame vertex arrays.
                        xGroup.MeshTriFaces[t].P0 = j0;
                        xGroup.MeshTriFaces[t].P1 = j1;
                        xGroup.MeshTriFaces[t].P2 = j2;

                        xGroup.MeshTriFaces[t].I0 = v3;
                        xGroup.MeshTriFaces[t].I1 = v3 + 1;
                        xGroup.MeshTriFaces[t].I2 = v3 + 2;

                        xGroup.MeshTriFaces[t].Flag = 1;

                        // Set Polygon data
                        xGroup.MeshTriFaces[t].VerticesPNT[0].Position = MS3DGroups[xGroupItr].Faces[t].B.P0.Position;
                        xGroup.MeshTriFaces[t].VerticesPNT[0].TextureUV = MS3DGroups[xGroupItr].Faces[t].B.P0.TextureUV;
                        xGroup.MeshTriFaces[t].VerticesPNT[0].Normal = MS3DGroups[xGroupItr].Faces[t].B.P0.Normal;

                        xGroup.MeshTriFaces[t].VerticesPNT[1].Position = MS3DGroups[xGroupItr].Faces[t].B.P1.Position;
                        xGroup.MeshTriFaces[t].VerticesPNT[1].TextureUV = MS3DGroups[xGroupItr].Faces[t].B.P1.TextureUV;
                        xGroup.MeshTriFaces[t].VerticesPNT[1].Normal = MS3DGroups[xGroupItr].Faces[t].B.P1.Normal;

                        xGroup.MeshTriFaces[t].VerticesPNT[2].Position = MS3DGroups[xGroupItr].Faces[t].B.P2.Position;
                        xGroup.MeshTriFaces[t].VerticesPNT[2].TextureUV = MS3DGroups[xGroupItr].Faces[t].B.P2.TextureUV;
                        xGroup.MeshTriFaces[t].VerticesPNT[2].Normal = MS3DGroups[xGroupItr].Faces[t].B.P2.Normal;
                    }

                    // Seeds frame 0's extremes from the face buffer; the frame loop below sets
                    // them again while t is 0.
                    if (t == 0)
                    {
                        lMinBoundExtreme[0] = MS3DGroups[xGroupItr].Faces[t].B.MinPoint;
                        lMaxBoundExtreme[0] = MS3DGroups[xGroupItr].Faces[t].B.MaxPoint;
                    }

                    // Each frame writes the same slots v3..v3+2 in its own buffer.
                    for (int p = 0; p < xFrameCount; p++)
                    {
                        xBuffer = xGroup.MeshFrameBuffers[p];

                        // We have to multiply its Positons with its appropriate joints matrices.
                        Vector3 xKeycP0 = MS3DGroups[xGroupItr].Faces[t].B.P0.Position;
                        Vector3 xKeycP1 = MS3DGroups[xGroupItr].Faces[t].B.P1.Position;
                        Vector3 xKeycP2 = MS3DGroups[xGroupItr].Faces[t].B.P2.Position;

                        Vector3 xKeycN0 = MS3DGroups[xGroupItr].Faces[t].B.P0.Normal;
                        Vector3 xKeycN1 = MS3DGroups[xGroupItr].Faces[t].B.P1.Normal;
                        Vector3 xKeycN2 = MS3DGroups[xGroupItr].Faces[t].B.P2.Normal;

                        Vector2 xKeycU0 = MS3DGroups[xGroupItr].Faces[t].B.P0.TextureUV;
                        Vector2 xKeycU1 = MS3DGroups[xGroupItr].Faces[t].B.P1.TextureUV;
                        Vector2 xKeycU2 = MS3DGroups[xGroupItr].Faces[t].B.P2.TextureUV;

                        Vector3 xKeycT0 = MS3DGroups[xGroupItr].Faces[t].B.T0;
                        Vector3 xKeycT1 = MS3DGroups[xGroupItr].Faces[t].B.T1;
                        Vector3 xKeycT2 = MS3DGroups[xGroupItr].Faces[t].B.T2;

                        Vector3 xKeycB0 = MS3DGroups[xGroupItr].Faces[t].B.B0;
                        Vector3 xKeycB1 = MS3DGroups[xGroupItr].Faces[t].B.B1;
                        Vector3 xKeycB2 = MS3DGroups[xGroupItr].Faces[t].B.B2;

                        int lKeylookUp = 0;

                        Vector3 lKeyFramePos = Vector3.Zero;
                        Vector3 lKeyFrameNormal = Vector3.Zero;
                        Vector2 lKeyFrameUV = Vector2.Zero;
                        Vector3 lKeyFrameTangent = Vector3.Zero;
                        Vector3 lKeyFrameBiNormal = Vector3.Zero;
                        Matrix xTransKeyFrameHelperMatrix;

                        for (int v = 0; v < 3; v++)
                        {
                            if (v == 0)
                            {
                                lKeylookUp = j0;
                                lKeyFramePos = xKeycP0;
                                lKeyFrameNormal = xKeycN0;
                                lKeyFrameUV = xKeycU0;
                                lKeyFrameTangent = xKeycT0;
                                lKeyFrameBiNormal = xKeycB0;
                            }

                            if (v == 1)
                            {
                                lKeylookUp = j1;
                                lKeyFramePos = xKeycP1;
                                lKeyFrameNormal = xKeycN1;
                                lKeyFrameUV = xKeycU1;
                                lKeyFrameTangent = xKeycT1;
                                lKeyFrameBiNormal = xKeycB1;
                            }

                            if (v == 2)
                            {
                                lKeylookUp = j2;
                                lKeyFramePos = xKeycP2;
                                lKeyFrameNormal = xKeycN2;
                                lKeyFrameUV = xKeycU2;
                                lKeyFrameTangent = xKeycT2;
                                lKeyFrameBiNormal = xKeycB2;
                            }

                            // Translate(pos) times the joint's frame matrix, keeping only the
                            // translation, equals transforming pos by that matrix. Example: pos
                            // (1,1,0) with a joint matrix translating by (0,2,0) gives (1,3,0).
                            xTransKeyFrameHelperMatrix = Matrix.Identity;
                            xTransKeyFrameHelperMatrix *= Matrix.CreateTranslation(lKeyFramePos);

                            // Determine which value to use
                            if (lKeylookUp < 0)
                                xTransKeyFrameHelperMatrix *= poMeshContent.MeshJointList[0].FrameMatrices[0].FRotationMatrix;
                            else
                                xTransKeyFrameHelperMatrix *= poMeshContent.MeshJointList[lKeylookUp].FrameMatrices[p].FRotationMatrix;

                            // Normal, UV, tangent and binormal are copied as parsed; only the
                            // position is skinned.
                            if (poVertexType == VertexType.PNT)
                            {
                                xBuffer.VerticesContent.VerticesPNT[v3 + v].SetPos(xTransKeyFrameHelperMatrix.Translation);
                                xBuffer.VerticesContent.VerticesPNT[v3 + v].SetNormal(lKeyFrameNormal);
                                xBuffer.VerticesContent.VerticesPNT[v3 + v].SetUV(lKeyFrameUV);
                            }

                            if (poVertexType == VertexType.PNTT)
                            {
                                xBuffer.VerticesContent.VerticesPNTT[v3 + v].Position = xTransKeyFrameHelperMatrix.Translation;
                                xBuffer.VerticesContent.VerticesPNTT[v3 + v].Normal = lKeyFrameNormal;
                                xBuffer.VerticesContent.VerticesPNTT[v3 + v].TextureUV = lKeyFrameUV;
                                xBuffer.VerticesContent.VerticesPNTT[v3 + v].Tangent = lKeyFrameTangent;
                            }

                            if (poVertexType == VertexType.PNTTB)
                            {
                                xBuffer.VerticesContent.VerticesPNTTB[v3 + v].Position = xTransKeyFrameHelperMatrix.Translation;
                                xBuffer.VerticesContent.VerticesPNTTB[v3 + v].Normal = lKeyFrameNormal;
                                xBuffer.VerticesContent.VerticesPNTTB[v3 + v].TextureUV = lKeyFrameUV;
                                xBuffer.VerticesContent.VerticesPNTTB[v3 + v].Tangent = lKeyFrameTangent;
                                xBuffer.VerticesContent.VerticesPNTTB[v3 + v].BiNormal = lKeyFrameBiNormal;
                            }

                            if (poVertexType == VertexType.PNTTWI)
                            {
                                xBuffer.VerticesContent.VerticesPNTTWI[v3 + v].Position = xTransKeyFrameHelperMatrix.Translation;
                                xBuffer.VerticesContent.VerticesPNTTWI[v3 + v].Normal = lKeyFrameNormal;
                                xBuffer.VerticesContent.VerticesPNTTWI[v3 + v].TextureUV = lKeyFrameUV;
                                xBuffer.VerticesContent.VerticesPNTTWI[v3 + v].Tangent = lKeyFrameTangent;
                            }

                            if (poVertexType == VertexType.PNTTBWI)
                            {
                                xBuffer.VerticesContent.VerticesPNTTBWI[v3 + v].Position = xTransKeyFrameHelperMatrix.Translation;
                                xBuffer.VerticesContent.VerticesPNTTBWI[v3 + v].Normal = lKeyFrameNormal;
                                xBuffer.VerticesContent.VerticesPNTTBWI[v3 + v].TextureUV = lKeyFrameUV;
                                xBuffer.VerticesContent.VerticesPNTTBWI[v3 + v].Tangent = lKeyFrameTangent;
                                xBuffer.VerticesContent.VerticesPNTTBWI[v3 + v].BiNormal = lKeyFrameBiNormal;
                            }


                            // We need to setup the min Bounds Extremes
                            if (t == 0)
                            {
                                // While t is 0, each corner sets both extremes to itself. From the
                                // second face on, Min and Max widen them component-wise.
                                lMinBoundExtreme[p] = xTransKeyFrameHelperMatrix.Translation;
                                lMaxBoundExtreme[p] = xTransKeyFrameHelperMatrix.Translation;
                            }
                            else
                            {
                                lMinBoundExtreme[p] = Vector3.Min(xTransKeyFrameHelperMatrix.Translation, lMinBoundExtreme[p]);
                                lMaxBoundExtreme[p] = Vector3.Max(xTransKeyFrameHelperMatrix.Translation, lMaxBoundExtreme[p]);
                            }
                        }
                    }

                    // Per-face plane data is computed only for triangle-buffer content.
                    if (poMeshContent.MeshBufferType == MeshBufferType.TriangleBuffer)
                    {
                        xGroup.MeshTriFaces[t].CalculatePlanes();
                        xGroup.MeshTriFaces[t].UpdateTriPlaneDerived();
                    }

                    // Moves to the next face's three slots.
                    v3 += 3;
                }


                // Process Mesh Tangent and BiNormal with the chosen Model Type.
                if (pbCalcVerticesMinMax)
                {
                    // pbCalcVerticesMinMax gates this tangent and binormal pass, and the whole
                    // MeshGroupList is passed on each group iteration.
                    Helper.Graphics.CalcMesh_TangentAndBiNormal(poMeshContent.MeshGroupList);
                }


                // Process & Store Min,Max in Each Frame Group. and
                // Then cut all the excess data from the MeshContent (only if we choose IndexBuffer type)
                // This is the union of all verticesBuffer
                for (int xFrameItr = 0; xFrameItr < xFrameCount; xFrameItr++)
                {
                    // Stores the skinned per-frame bounds in place of the parsed group bounds.
                    xBuffer = xGroup.MeshFrameBuffers[xFrameItr];

                    xBuffer.ModelMeshBound.Min = lMinBoundExtreme[xFrameItr];
                    xBuffer.ModelMeshBound.Max = lMaxBoundExtreme[xFrameItr];

                    // Plane data goes on the frame buffer only when the content is not a triangle
                    // buffer and CPU data is kept.
                    if (!(poMeshContent.MeshBufferType == MeshBufferType.TriangleBuffer) && pbKeepCPUSideData)
                    {
                        xBuffer.CalculatePlanes();
                        xBuffer.UpdateTriPlaneDerived();
                    }
                }

                // We must cut free all the useless memory allocation used by the triangle buffer
                if (!(poMeshContent.MeshBufferType == MeshBufferType.TriangleBuffer))
                {
                    // Non-triangle-buffer content that keeps CPU data drops the face records and
                    // group joints, since its frame buffers now carry the plane data.
                    if (pbKeepCPUSideData)
                    {
                        xGroup.MeshTriFaces = null;
                        xGroup.MeshJoints = null;
                    }
                }

                // And also the attributes Indices.
                xGroup.AttributeIndex = null;
            }


            #region Calc Min Max

            // Initialized the Bouding Volume Information
            poMeshContent.BoundsAABB = new D3D.Core.MinMax[xFrameCount];

            Vector3 xTopMin = new Vector3(0);
            Vector3 xTopMax = new Vector3(0);

            // Mesh bounds per frame are the union of each group's frame bounds. Group 0 seeds
            // them, and each later group widens them with both its min and max corners.
            for (int p = 0; p < xFrameCount; p++)
            {
                // Reset
                xTopMin = Vector3.Zero;
                xTopMax = Vector3.Zero;

                for (int q = 0; q < xGroupCount; q++)
                {
                    if (q == 0)
                    {
                        // Copy [0] mimimum and maximum values
                        xTopMin = poMeshContent.MeshGroupList[q].MeshFrameBuffers[p].ModelMeshBound.Min;
                        xTopMax = poMeshContent.MeshGroupList[q].MeshFrameBuffers[p].ModelMeshBound.Max;
                    }
                    else
                    {
                        // Allocate the min max of each consecutive groups
                        Helper.MinMax.GetMinMaxFromVec(
                            poMeshContent.MeshGroupList[q].MeshFrameBuffers[p].ModelMeshBound.Min,
                            xTopMin,
                            xTopMax,
                            out xTopMin,
                            out xTopMax);

                        Helper.MinMax.GetMinMaxFromVec(
                            poMeshContent.MeshGroupList[q].MeshFrameBuffers[p].ModelMeshBound.Max,
                            xTopMin,
                            xTopMax,
                            out xTopMin,
                            out xTopMax);
                    }
                }

                // One bound per frame, indexed like the frame buffers.
                poMeshContent.BoundsAABB[p] = new D3D.Core.MinMax(xTopMin, xTopMax);
            }
            #endregion


            // Store Global Material and Mesh Data
            poMeshContent.FaceCount = 0;
            poMeshContent.VertexCount = 0;

            for (int t = 0; t < xGroupCount; t++)
            {
                poMeshContent.FaceCount += MS3DGroups[t].Faces.Length;
            }
            // The face total sums the final groups, so after a merge it counts the single merged
            // group; the vertex count follows the three-slots-per-face layout.
            poMeshContent.VertexCount = poMeshContent.FaceCount * 3;

            if (xJointCount > 0)
            {
                // Animated content reports the parsed frame count and final group count.
                poMeshContent.IsMeshAnimated = true;
                poMeshContent.FrameCount = xFrameCount;
                poMeshContent.GroupCount = xGroupCount;
            }
            else
            {
                // Set as a static mesh.
                poMeshContent.IsMeshAnimated = false;
                // A static mesh gets one root joint named Joint1, whose frame-0 translation is the
                // center of the frame-0 bounds. Example: min (-1,0,-1) and max (1,4,1) give
                // (0,2,0).
                poMeshContent.JointCount = 1;
                poMeshContent.MeshJointList = new MeshJoint[1];
                poMeshContent.MeshJointList[0] = new MeshJoint();

                poMeshContent.MeshJointList[0].JointName = "Joint1";
                poMeshContent.MeshJointList[0].ParentIndex = -1;
                poMeshContent.MeshJointList[0].RootJoint = true;
                poMeshContent.MeshJointList[0].FrameMatrices = new MeshJointFrame[1];
                poMeshContent.MeshJointList[0].FrameMatrices[0] = new MeshJointFrame();

                poMeshContent.MeshJointList[0].FrameMatrices[0].TranslationFrame =
                    (poMeshContent.BoundsAABB[0].Min + poMeshContent.BoundsAABB[0].Max) / 2f;

                poMeshContent.MeshJointList[0].FrameMatrices[0].RotationFrame = new Vector3(0, 0, 0);

                // Fake Animation...
                poMeshContent.AnimationKeys = new MeshAnimationKey[1];
                // Gives a static mesh one animation key with an empty name and zero values.
                poMeshContent.AnimationKeys[0] = new MeshAnimationKey("", 0, 0, false, 0);
            }

            // If the CPU side data is not kept, only the first frame buffer of the first group stays
            // to save space in memory - Dont care about speed issues...
            if (!pbKeepCPUSideData)
            {
                // Only group 0 is cut down to its frame-0 buffer; other groups keep all their
                // frames.
                MeshFrameBuffer xMeshFrame0 = poMeshContent.MeshGroupList[0].MeshFrameBuffers[0];

                for (int t = 0; t < poMeshContent.MeshGroupList[0].MeshFrameBuffers.Length; t++)
                {
                    poMeshContent.MeshGroupList[0].MeshFrameBuffers[t] = null;
                }

                poMeshContent.MeshGroupList[0].MeshFrameBuffers = null;
                poMeshContent.MeshGroupList[0].MeshFrameBuffers = new MeshFrameBuffer[1];
                poMeshContent.MeshGroupList[0].MeshFrameBuffers[0] = xMeshFrame0;
            }

            #endregion
            #region Housekeepcleaning

            // Clear Mesh Group
            for (int t = 0; t < xGroupCount; t++)
            {
                // Drops the references held by the parse records once the content has been built.
                for (int u = 0; u < MS3DGroups[t].Faces.Length; u++) MS3DGroups[t].Faces[u] = null;

                MS3DGroups[t].MS3DVertices = null;
                MS3DGroups[t].MS3DVertices = null;
                MS3DGroups[t].Normals = null;
            }

            // Clear group
            MS3DGroups = null;

            // Clear Material
            for (int t = 0; t < xMaterialCount; t++)
            {
                MS3DMaterials[t] = null;
            }
            MS3DMaterials = null;

            // Clear Joint
            for (int t = 0; t < xJointCount; t++)
            {
                MS3DJoints[t].RotationKeyFrames = null;
                MS3DJoints[t].TranslationKeyFrames = null;
                MS3DJoints[t] = null;
            }
            MS3DJoints = null;

            xAnimation = null;

            #endregion

            // Success is the only return value; each failure above throws.
            return (true);
        }

        #endregion

        #region Animation Structures

        //---------------------------------------------------
        // FuncName : InterpolateKeyFrameVector
        //---------------------------------------------------
        static private Vector3 InterpolateKeyFrameVector(MS3DFGroupJointKeyFrame[] poKeyFrameArray, int pnTimeValue)
        {
            // Finds the first key whose time is at or below pnTimeValue and whose next key is at
            // or above it, then interpolates linearly. The last key pairs with itself, so it
            // matches only at its exact time. Example: keys (0,(0,0,0)) and (10,(1,2,0)) at time 5
            // give ratio 0.5 and (0.5,1,0).
            for (int i = 0; i < poKeyFrameArray.Length; i++)
            {
                int NextKeyFrame = i + 1;

                if (NextKeyFrame >= poKeyFrameArray.Length)
                {
                    NextKeyFrame--;
                }

                if (
                    poKeyFrameArray[i].KeyFrameTime <= pnTimeValue &&
                    poKeyFrameArray[NextKeyFrame].KeyFrameTime >= pnTimeValue)
                {
                    // So this interpolates our Ratio between key frames
                    float t = (poKeyFrameArray[NextKeyFrame].KeyFrameTime == poKeyFrameArray[i].KeyFrameTime) ? 0f : (pnTimeValue - poKeyFrameArray[i].KeyFrameTime) / (poKeyFrameArray[NextKeyFrame].KeyFrameTime - poKeyFrameArray[i].KeyFrameTime);

                    return (
                      poKeyFrameArray[i].Value +
                      ((poKeyFrameArray[NextKeyFrame].Value - poKeyFrameArray[i].Value) * t)
                    );
                }
            }

            // A time before the first key or after the last, or an empty array, yields zero, which
            // acts as no rotation or translation.
            return Vector3.Zero;
        }

        //---------------------------------------------------
        // FuncName : ConvertKeyFrameVectorToTransformMatrix
        //---------------------------------------------------
        static private Matrix ConvertKeyFrameVectorToTransformMatrix(MS3DFGroupJointKeyFrame[] poKeyFrameArray, int pnTimeValue)
        {
            // This converts immediately the time into the Translation Matrix.
            Vector3 ltranslateVec3 = InterpolateKeyFrameVector(poKeyFrameArray, pnTimeValue);
            // Translation by the interpolated vector, e.g. (0.5,1,0) at the example time above.
            return (Matrix.CreateTranslation(ltranslateVec3));
        }

        //---------------------------------------------------
        // FuncName : ConvertKeyFrameVectorToRotationMatrix
        //---------------------------------------------------
        static private Matrix ConvertKeyFrameVectorToRotationMatrix(MS3DFGroupJointKeyFrame[] poKeyFrameArray, int pnTimeValue)
        {
            // This action here will convert the time to a rotation vec3 euler anges
            Vector3 xCalcRotationRadian = InterpolateKeyFrameVector(poKeyFrameArray, pnTimeValue);

            // So this converts the Vector3D SRT XYZ into a Matrix CreateRotationXYZ
            return (Matrix.CreateRotationX(xCalcRotationRadian.X) * Matrix.CreateRotationY(xCalcRotationRadian.Y) * Matrix.CreateRotationZ(xCalcRotationRadian.Z));
        }
        #endregion

        #region AnimationHelper

        //---------------------------------------------------
        // FuncName : UpdateAnimation
        //---------------------------------------------------
        static internal void UpdateAnimation(
            ModelMeshGroup[] poModelMeshGroup,
            MeshContent poMeshContent,
            int pnFrame)
        {
            // Rebuilds vertex positions of each model group for frame pnFrame from the joint-local
            // positions in MeshTriFaces, pairing model group u with content group u. It requires
            // the face records to exist and pnFrame to be within each joint's FrameMatrices.
            // Normals and the other attributes are left as they are.
            for (int u = 0; u < poModelMeshGroup.Length; u++)
            {
                // The vertex slot restarts for each group, matching the loader's layout of three
                // consecutive slots per face.
                bngVertItr = 0;
                MeshVertices xVertices = poModelMeshGroup[u].MeshVertices;
                MeshGroup geom = poMeshContent.MeshGroupList[u];
                for (int t = 0; t < poMeshContent.MeshGroupList[u].MeshTriFaces.Length; t++)
                {
                    bngP0 = geom.MeshTriFaces[t].VerticesPNT[0].Position;
                    bngP1 = geom.MeshTriFaces[t].VerticesPNT[1].Position;
                    bngP2 = geom.MeshTriFaces[t].VerticesPNT[2].Position;

                    // P0..P2 carry joint ids, as the loader wrote them.
                    bngJ0 = geom.MeshTriFaces[t].P0;
                    bngJ1 = geom.MeshTriFaces[t].P1;
                    bngJ2 = geom.MeshTriFaces[t].P2;

                    for (int v = 0; v < 3; v++)
                    {
                        if (v == 0)
                        {
                            bngJoint = bngJ0;
                            bngPos = bngP0;
                        }

                        if (v == 1)
                        {
                            bngJoint = bngJ1;
                            bngPos = bngP1;
                        }

                        if (v == 2)
                        {
                            bngJoint = bngJ2;
                            bngPos = bngP2;
                        }

                        // Create local matrix
                        bngLocalMatrix = Matrix.Identity;
                        // Same skinning as the loader: the translation of Translate(pos) times the
                        // joint's frame matrix, with a negative joint using joint 0 at frame 0.
                        bngLocalMatrix *= Matrix.CreateTranslation(bngPos);

                        // If there is any joint then transform vertex by indicated joint keyframe Translation
                        if (bngJoint < 0)
                            bngLocalMatrix *= poMeshContent.MeshJointList[0].FrameMatrices[0].FRotationMatrix;
                        else
                            bngLocalMatrix *= poMeshContent.MeshJointList[bngJoint].FrameMatrices[pnFrame].FRotationMatrix;

                        // Only the position is written, into the array that matches the model's
                        // vertex type.
                        switch (xVertices.VertexType)
                        {
                            case VertexType.PNT:
                                xVertices.VerticesPNT[bngVertItr + v].SetPos(bngLocalMatrix.Translation);
                                break;

                            case VertexType.PNTT:
                                xVertices.VerticesPNTT[bngVertItr + v].Position = bngLocalMatrix.Translation;
                                break;

                            case VertexType.PNTTB:
                                xVertices.VerticesPNTTB[bngVertItr + v].Position = bngLocalMatrix.Translation;
                                break;

                            case VertexType.PNTTWI:
                                xVertices.VerticesPNTTWI[bngVertItr + v].Position = bngLocalMatrix.Translation;
                                break;

                            case VertexType.PNTTBWI:
                                xVertices.VerticesPNTTBWI[bngVertItr + v].Position = bngLocalMatrix.Translation;
                                break;
                        }

                    } // Triangle Vector

                    // Face t maps to slots 3t to 3t+2.
                    bngVertItr += 3;

                } //GeomTriFace.Lenghth


            }
        }

        /// <summary>
        /// Scratch values for UpdateAnimation, held as static fields, so every call and every
        /// thread shares one set.
        /// </summary>
        static Vector3 bngP0;
        static Vector3 bngP1;
        static Vector3 bngN0;
        static Vector3 bngN1;
        static Vector2 bngU0;
        static Vector2 bngU1;
        static Vector3 bngT0;
        static Vector3 bngT1;
        static Vector3 bngB0;
        static Vector3 bngB1;
        static Vector3 bngP2 = new Vector3();
        static Vector3 bngN2 = new Vector3();
        static Vector2 bngU2 = new Vector2();
        static Vector3 bngT2 = new Vector3();
        static Vector3 bngB2 = new Vector3();
        static Vector3 bngPos = new Vector3();
        static Vector3 bngNorm = new Vector3();
        static Vector2 bngUV = new Vector2();
        static Vector3 bngTan = new Vector3();
        static Vector3 bngBiNo = new Vector3();
        static int bngJoint;
        static int bngJ0;
        static int bngJ1;
        static int bngVertItr = 0;
        static int bngJ2 = 0;
        static Matrix bngLocalMatrix = new Matrix();

        #endregion

    }
}
