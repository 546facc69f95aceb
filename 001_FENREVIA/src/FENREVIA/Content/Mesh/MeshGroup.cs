/*
 * Holds one mesh group's data: face and vertex counts, per-frame vertex buffers, materials, joints
 * and per-frame bounds. The public members read and extend it. The internal aliases below give the
 * loaders and renderer several names for the same backing fields, so a write under one name shows
 * under all its twins. The material count is kept apart from the materials array, and only some
 * setters keep the two in step.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using FENREVIA.D3D;
using FENREVIA.D3D.Core;
using FENREVIA.Content.Texture;
using FENREVIA.Content.Effect;

namespace FENREVIA.Content.Mesh
{
    public class MeshGroup
    {
        public int FacesCount { get { return _facesCount; } internal set { _facesCount = value; } }

        public int VerticesCount { get { return _verticesCount; } internal set { _verticesCount = value; } }
        public int FramesCount { get { return _framesCount; } }
        public int MaterialsCount { get { return _materialsCount; } }
      
        /// <summary>
        /// Bounds are checked against _materialsCount, not the array length, so the count must not
        /// exceed the array.
        /// </summary>
        public MeshMaterial GetMaterials(int index)
        {
            if (index < 0 || index >= _materialsCount) { return null; }
            return _materials[index];
        }
        /// <summary>
        /// Copies the first _materialsCount entries into an array one longer and appends, so each
        /// add costs a full copy; afterward the count equals the new array length. This works from
        /// an empty group with a null array and a count of 0.
        /// </summary>
        public void AddNewMaterial(MeshMaterial material)
        {
            int len = _materialsCount;
            MeshMaterial[] temp = new MeshMaterial[len + 1];
            for (int I = 0; I < len; I++) { temp[I] = _materials[I]; }
            temp[len] = material;
            _materials = null;
            _materials = temp;
            _materialsCount = _materials.Length;
        }
        /// <summary>
        /// Animated unskinned groups read precomputed per-frame bounds clamped to _framesCount;
        /// others read the bounds stored in each frame buffer, clamped to that array's length. With
        /// 10 frames, frame 12 gives index 9 and frame -1 gives index 0.
        /// </summary>
        public MinMax GroupMinMax(int frame)
        {
            if(_isAnimated && !(_isSkinned))
            {
                if (frame < 0) { return _frameMinMax[0]; }
                else if (frame >= _framesCount) { return _frameMinMax[_framesCount - 1]; }
                else { return _frameMinMax[frame]; }
            }
            else
            {
                if (frame < 0) { return _frames[0]._minMax; }
                else if (frame >= _frames.Length) { return _frames[_frames.Length - 1]._minMax; }
                else { return _frames[frame]._minMax; }
            }
        }

        internal MeshCreationType _creationType = MeshCreationType.GroupMesh;
        internal int _facesCount = 0;
        internal int _verticesCount = 0;
        internal uint _uid = 0;
        internal string _sourcePath = "";
        internal int _activeFrame = 0;
        internal int _framesCount = 0;
        internal MeshTriFaceFrameBuffer[] _triFaceFrames = null;
        internal MeshFrameBuffer[] _frames = null;
        internal MeshFrameBuffer[] _sourceFrames = null;
        internal bool _useWorkingFrame = false;
        internal MeshFrameBuffer _workingFrame = null;
        internal bool _useTexture = false;
        internal TextureContent _textureContent = null;
        internal MeshMaterial[] _materials = null;
        internal int _materialsCount = 0;
        internal MeshJoint[] _joints = null;
        internal int[] _jointIndices = null;
        internal bool _isAnimated = false;
        internal bool _isSkinned = false;
        /// <summary>
        /// GroupMinMax reads this only for animated, unskinned groups, which need at least
        /// _framesCount entries.
        /// </summary>
        internal MinMax[] _frameMinMax = null;
        internal string name = "";

        public MeshGroup()
        {
        }

        //  the numbered names the loaders and the renderer use
        internal int ZU000000043 { get { return _facesCount; } set { _facesCount = value; } }
        internal int ZU000000044 { get { return _verticesCount; } set { _verticesCount = value; } }
        internal string ZU000000046 = "";                                             // texture file name
        internal int ZU000000047 = 0;                                                 // group index
        internal int ZU000000048 { get { return _framesCount; } set { _framesCount = value; } }
        internal MeshFrameBuffer[] ZU000000051 = null;                                // second uv frames
        internal bool ZU000000052 = false;                                            // uses second uv
        /// <summary>
        /// Setting this updates the count too, and assigning null throws because of value.Length.
        /// </summary>
        internal MeshMaterial[] ZU000000056 { get { return _materials; } set { _materials = value; _materialsCount = value.Length; } }

        //  the names the OBJ loader uses
        internal string directoryID = "";
        /// <summary>
        /// materialName and TextureFileName both map to ZU000000046, and indexFrame and
        /// MeshGroupIndex both map to ZU000000047, so each pair holds the same value.
        /// </summary>
        internal string materialName { get { return ZU000000046; } set { ZU000000046 = value; } }
        internal int indexFrame { get { return ZU000000047; } set { ZU000000047 = value; } }
        internal int frameCount { get { return _framesCount; } set { _framesCount = value; } }
        /// <summary>
        /// Unlike materials, this and MeshMaterialCount change only the count and leave the array
        /// as it is.
        /// </summary>
        internal int numTextures { get { return _materialsCount; } set { _materialsCount = value; } }
        internal MeshFrameBuffer[] frames { get { return _frames; } set { _frames = value; } }
        internal MeshMaterial[] materials { get { return ZU000000056; } set { ZU000000056 = value; } }

        //  the names the MS3D loader and Helper.Graphics use
        internal MeshContent MeshOwner = null;
        internal int MeshGroupIndex { get { return ZU000000047; } set { ZU000000047 = value; } }
        internal string TextureFileName { get { return ZU000000046; } set { ZU000000046 = value; } }
        internal MeshCreationType MeshCreationType { get { return _creationType; } set { _creationType = value; } }
        internal int FaceCount { get { return _facesCount; } set { _facesCount = value; } }
        internal int VertexAndIndicesCount { get { return _verticesCount; } set { _verticesCount = value; } }
        internal int FrameCount { get { return _framesCount; } set { _framesCount = value; } }
        internal int MeshMaterialCount { get { return _materialsCount; } set { _materialsCount = value; } }
        /// <summary>
        /// Sets the array without touching the count, unlike materials and ZU000000056, so set
        /// MeshMaterialCount alongside it.
        /// </summary>
        internal MeshMaterial[] MeshMaterials { get { return _materials; } set { _materials = value; } }
        internal int[] AttributeIndex { get { return _jointIndices; } set { _jointIndices = value; } }
        internal bool EnableAnimation { get { return _isAnimated; } set { _isAnimated = value; } }
        internal bool KeepCPUMeshData = false;
        internal MinMax[] ModelMeshBounds { get { return _frameMinMax; } set { _frameMinMax = value; } }
        internal MeshFrameBuffer[] MeshFrameBuffers { get { return _frames; } set { _frames = value; } }
        internal MeshTriFaceFrameBuffer[] MeshTriFaces { get { return _triFaceFrames; } set { _triFaceFrames = value; } }
        internal MeshJoint[] MeshJoints { get { return _joints; } set { _joints = value; } }
        /// <summary>
        /// LOD is a read-only view of the same _frames array, not a separate set of buffers.
        /// </summary>
        internal MeshFrameBuffer[] LOD { get { return _frames; } }
        internal MeshFrameBuffer[] LODUV2 { get { return ZU000000051; } }
        internal bool UseUV2 { get { return ZU000000052; } }
    }
}
