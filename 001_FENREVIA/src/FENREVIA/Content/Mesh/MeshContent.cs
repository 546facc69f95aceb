/*
 * Holds one loaded mesh: its groups, joints, per-frame bounds, totals and animation flags, plus
 * its id and name within a global content registry. Loaders fill the internal fields, either
 * directly or through the alias regions at the end. Those aliases are plain get/set wrappers over
 * the same fields, so a value written through one name is read back through every other. Public
 * code sees the data through read-only properties. It can only remove the mesh from the registry
 * with Destroy, while Release just marks it destroyed.
 */
#region Using Directives

using System;

using Microsoft.Xna.Framework;

using FENREVIA.Content.Texture;
using FENREVIA.D3D.Core;

#endregion

namespace FENREVIA.Content.Mesh
{
    /// <summary>
    /// Contains mesh data. Used by MeshObject
    /// </summary>
    public class MeshContent
    {
        #region Variables (Internal)

        /// <summary>
        /// Key for this mesh: Destroy removes this value from the registry, and the Name setter
        /// passes it to the unique-name lookup.
        /// </summary>
        internal uint                   uid; // UID
        internal string                 name; // Name

        internal string                 referencePath; // Reference Path
        internal bool                   destroyed; // Destroyed (Flag)

        internal ContentStorageType     storageType; // Storage Type
        internal MeshSourceFileFormat   fileFormat; // File Format
        internal VertexType             vertexType; // Vertex Type
        internal MeshSourceFileBuild    builtType; // Built Type
        internal MeshGroupType          meshGroupType; // Mesh Group Type (Frame or Face)
        internal MeshBufferType         meshBufferType;

        /// <summary>
        /// Filled by loaders through MeshGroupList; GetMeshGroup bounds-checks against this array's
        /// length, not against groupsCount.
        /// </summary>
        internal MeshGroup[]            meshGroups; // Mesh Groups
        internal MeshJoint[]            meshJoints; // Mesh Joints                        
        /// <summary>
        /// One bounds entry per frame, read through BaseMinMax, which clamps out-of-range frames to
        /// the first or last entry.
        /// </summary>
        internal MinMax[]               baseMinMax; // Frame Base MinMax

        /// <summary>
        /// Totals stored apart from the arrays; GroupsCount returns this value even if it differs
        /// from meshGroups.Length.
        /// </summary>
        internal int                    groupsCount; // Total mesh groups count
        internal int                    facesCount; // Total mesh faces count
        internal int                    verticesCount; // Total mesh vertices count

        internal bool                   isAnimatedMesh; // Animated Mesh     (Flag)
        internal bool                   isBakedAnimation; // Baked Animation   (Flag)

        internal int                    jointsCount; // Joints Count value
        internal int                    framesCount; // Frame Count value
        #endregion
         
        public MeshAnimationKey[] AnimationKeys;

        #region Variables (Public)

        public object TAG = null;

        #endregion

        #region Constructors / Destructor (Public)

        /// <summary>
        /// Internal, so only code in this assembly can create a mesh.
        /// </summary>
        internal MeshContent()
        {
            this.destroyed = false; // Destroyed
        }

        #endregion

        #region Methods (Internal)

        /// <summary>
        /// Only sets the flag, and a second call does nothing; no arrays or groups are released
        /// here.
        /// </summary>
        internal void Release()
        {
            if (this.destroyed) return;

            this.destroyed = true;
        }

        #endregion

        #region Methods (Public)

        /// <summary>
        /// Skips work once the mesh is marked destroyed, otherwise removes its uid from the
        /// registry. This method leaves the destroyed flag as it is; only Release sets it.
        /// </summary>
        public void Destroy()
        {
            if (this.destroyed) return;

            ZGLOBAL._ContentMngr.MeshContents.Remove(this.uid); 
        }

        #endregion

        #region Properties (Public) 

        public bool IsDestroyed
        {
            get { return this.destroyed; }
        }

        public uint UID
        {
            get { return this.uid; }
            set { this.uid = value; }
        }

        public string Name
        {
            get { return this.name; }
            // The stored name is whatever GetUniqueName returns for the given value and the
            // current uid, so it may differ from what was assigned.
            set { this.name = ZGLOBAL._MeshContMngr.GetUniqueName(value, this.uid); }
        }

        public string URI
        {
            get { return this.referencePath; }
        }

        public ContentStorageType StorageType
        {
            get { return this.storageType; }
        }

        public MeshSourceFileFormat FileFormat
        {
            get { return this.fileFormat; }
        }

        public VertexType VertexType
        {
            get { return this.vertexType; }
        }

        public MeshSourceFileBuild BuiltType
        {
            get { return this.builtType; }
        }

        public MeshBufferType MeshBufferType
        {
            get { return this.meshBufferType; }
        }

        public MeshGroupType MeshGroupType
        {
            get { return this.meshGroupType; }
        }

        /// <summary>
        /// Clamps instead of throwing: with four entries, frame -2 returns entry 0 and frame 7
        /// returns entry 3. It still needs at least one entry.
        /// </summary>
        public MinMax BaseMinMax(int frame)
        {
            if (frame < 0) return this.baseMinMax[0];
            else if (frame >= this.baseMinMax.Length) return this.baseMinMax[this.baseMinMax.Length - 1];
            else return this.baseMinMax[frame];
        }

        /// <summary>
        /// Returns null for an index outside the array, so callers must check the result rather
        /// than catch an exception.
        /// </summary>
        public MeshGroup GetMeshGroup(int index)
        {
            if (index < 0 || index >= this.meshGroups.Length) return null;
            else return this.meshGroups[index];
        }

        public int GroupsCount
        {
            get { return this.groupsCount; }
        }

        public int FacesCount
        {
            get { return this.facesCount; }
            internal set { this.facesCount = value; }
        }

        public int VerticesCount
        {
            get { return this.verticesCount; }
            internal set { this.verticesCount = value; }
        }

        public int FramesCount
        {
            get { return this.framesCount; }
        }

        public bool IsAnimatedMesh
        {
            get { return this.isAnimatedMesh; }
        }

        public bool IsBakedAnimation
        {
            get { return this.isBakedAnimation; }
        }

        public int JointsCount
        {
            get { return this.jointsCount; }
        }

        #endregion      

        #region Numbered names (loaders and renderer)

        /// <summary>
        /// Read and write the same fields as UID, FacesCount, VerticesCount, FramesCount and
        /// IsAnimatedMesh, under the names these callers use.
        /// </summary>
        internal uint ZU000000020 { get { return this.uid; } }
        internal int ZU000000043 { get { return this.facesCount; } set { this.facesCount = value; } }
        internal int ZU000000044 { get { return this.verticesCount; } set { this.verticesCount = value; } }
        internal int ZU000000048 { get { return this.framesCount; } set { this.framesCount = value; } }
        internal bool ZU000000116 { get { return this.isAnimatedMesh; } set { this.isAnimatedMesh = value; } }

        #endregion

        #region Names the OBJ loader uses

        internal string directoryID = "";
        internal bool isBone = false;
        internal int numLOD = 0;
        internal int numBlendImages = 0;
        /// <summary>
        /// Same arrays and frame count as meshJoints, baseMinMax and framesCount; assigning here
        /// replaces what the public members return.
        /// </summary>
        internal MeshJoint[] joints { get { return this.meshJoints; } set { this.meshJoints = value; } }
        internal MinMax[] minmaxLOD { get { return this.baseMinMax; } set { this.baseMinMax = value; } }
        internal int frameCount { get { return this.framesCount; } set { this.framesCount = value; } }

        #endregion

        #region Names the MS3D loader uses

        /// <summary>
        /// Plain field, not a wrapper, and false unless a loader sets it.
        /// </summary>
        internal bool KeepCPUMeshData = false;
        /// <summary>
        /// Returns this mesh itself, so code written for a separate owner object can use the mesh
        /// directly.
        /// </summary>
        internal MeshContent Owner { get { return this; } }
        internal MeshGroup[] MeshGroupList { get { return this.meshGroups; } set { this.meshGroups = value; } }
        internal MeshJoint[] MeshJointList { get { return this.meshJoints; } set { this.meshJoints = value; } }
        /// <summary>
        /// Another name for baseMinMax, shared with minmaxLOD and with what BaseMinMax reads.
        /// </summary>
        internal MinMax[] BoundsAABB { get { return this.baseMinMax; } set { this.baseMinMax = value; } }
        internal int JointCount { get { return this.jointsCount; } set { this.jointsCount = value; } }
        internal int FaceCount { get { return this.facesCount; } set { this.facesCount = value; } }
        internal int VertexCount { get { return this.verticesCount; } set { this.verticesCount = value; } }
        internal int FrameCount { get { return this.framesCount; } set { this.framesCount = value; } }
        internal int GroupCount { get { return this.groupsCount; } set { this.groupsCount = value; } }
        internal bool IsMeshAnimated { get { return this.isAnimatedMesh; } set { this.isAnimatedMesh = value; } }

        #endregion
    }
}
