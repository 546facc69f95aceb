using System;
using System.Collections.Generic;
using FENREVIA.D3D.Core;

namespace FENREVIA.Content.Mesh
{
    public class MeshContentMngr
    {
        internal Dictionary<UInt32, MeshContent> _contents;
        internal UInt32 _UIDCtr;
        internal Microsoft.Xna.Framework.Content.ContentManager _xnbContent;   // compiled models, by file path

        internal MeshContentMngr()
        {
            _contents = new Dictionary<UInt32, MeshContent>();
            _UIDCtr = 0;
            ZGLOBAL._MeshContMngr = this;
        }

        internal void Release()
        {
            Clear();
            _contents = null;
            if (_xnbContent != null) { _xnbContent.Dispose(); _xnbContent = null; }
        }

        public MeshContent Load(MeshFileFormat fileFormat, string meshFilePath, VertexType vertexType)
        {
            return Load(fileFormat, meshFilePath, vertexType, MeshGroupType.MultiGroup, MeshBufferType.GroupBuffer, false, false, false, false, false, false);
        }

        public MeshContent Load(MeshFileFormat fileFormat, string meshFilePath, VertexType vertexType,
            MeshGroupType meshGroupType, MeshBufferType meshBufferType, bool isCompressed)
        {
            return Load(fileFormat, meshFilePath, vertexType, meshGroupType, meshBufferType, isCompressed, false, false, false, false, false);
        }

        public MeshContent Load(MeshFileFormat fileFormat, string meshFilePath, VertexType vertexType,
            MeshGroupType meshGroupType, MeshBufferType meshBufferType, bool isCompressed, bool keepCPUSideData,
            bool optimizeVertexCache, bool optimizeIndexCache, bool optimizeOverdraw, bool recalculateNormals)
        {
            MeshContent mc = new MeshContent();
            mc.uid = NextUID();
            mc.referencePath = meshFilePath;
            mc.storageType = ContentStorageType.Global;
            mc.vertexType = vertexType;
            mc.meshGroupType = meshGroupType;
            mc.meshBufferType = meshBufferType;

            bool tangents = vertexType >= VertexType.PNTT;
            bool singleGroup = meshGroupType == MeshGroupType.SingleGroup;
            mc.builtType = MeshSourceFileBuild.Text;
            switch (fileFormat)
            {
                case MeshFileFormat.Xnb:
                    mc.builtType = MeshSourceFileBuild.Compiled;
                    //  one ContentManager for every model: a model loaded again gets the same textures, so the same texture contents and names
                    if (_xnbContent == null) _xnbContent = new Microsoft.Xna.Framework.Content.ContentManager(ZGLOBAL._GCONTENT.ServiceProvider, "");
                    XnbMeshLoader.Load(mc, meshFilePath, vertexType, _xnbContent);
                    break;
                case MeshFileFormat.MS3D:
                    mc.fileFormat = MeshSourceFileFormat.MS3D;
                    MeshContentLoader.LoadMS3DAsciiFile4MeshContent(mc, meshFilePath, vertexType, tangents, false, false, isCompressed, true, keepCPUSideData);
                    break;
                case MeshFileFormat.OBJ:
                    mc.fileFormat = MeshSourceFileFormat.OBJ;
                    if (singleGroup) ObjMeshLoader.LoadLegacyObj(mc, meshFilePath, vertexType, tangents, false, false, isCompressed);
                    else ObjMeshLoader.LoadObj(mc, meshFilePath, vertexType, tangents, false, false, isCompressed);
                    break;
                case MeshFileFormat.DMF:
                    mc.fileFormat = MeshSourceFileFormat.DMF;
                    if (singleGroup) DmfLoader.LoadDmfSingleGroup(mc, meshFilePath, vertexType, false, false, false);
                    else DmfLoader.LoadDmf(mc, meshFilePath, vertexType, false, false, false);
                    break;
                default:
                    throw new Exception("MeshContentMngr.Load | Mesh file format not supported |" + fileFormat);
            }

            //  every group counted, every frame drawable
            mc.groupsCount = mc.meshGroups.Length;
            foreach (MeshGroup group in mc.meshGroups)
            {
                group._uid = mc.uid;
                foreach (MeshFrameBuffer frame in group._frames)
                {
                    if (frame == null || frame.ZU000000074 == null || frame.ZU000000074._vertexBuffer != null) continue;
                    frame.DefineIndices();
                    frame.CreateVertexBuffer();
                }
            }

            mc.name = GetUniqueName(Helper.IO.GetFileNameFromFilePath(meshFilePath, false), 0);
            _contents.Add(mc.uid, mc);
            return mc;
        }

        private UInt32 NextUID()
        {
            if (_UIDCtr < UInt32.MaxValue)
            {
                _UIDCtr += 1;
                if (_UIDCtr < UInt32.MaxValue) { return _UIDCtr; }
            }

            for (UInt32 I = 1; I < UInt32.MaxValue; I++)
            {
                if (!(_contents.ContainsKey(I))) return I;
            }
            throw new Exception("MeshContentMngr.Load | Exceeds mesh content manager maximum collection capacity");
        }

        internal string GetUniqueName(string pName, UInt32 pSkipMyUID)
        {
            Int32 ctr = 0;
            string proposedName = pName;
            Boolean dupl = false;
            while (true)
            {
                if (ctr > 0) { proposedName = pName + ctr.ToString(); }
                dupl = false;
                foreach (KeyValuePair<UInt32, MeshContent> pair in _contents)
                {
                    if (pair.Value.name == proposedName)
                    {
                        if (pSkipMyUID > 0 && pair.Key == pSkipMyUID) { continue; }
                        dupl = true;
                        break;
                    }
                }

                if (!(dupl)) { break; }
                ctr += 1;
            }

            return proposedName;
        }

        internal Boolean Remove(UInt32 UID)
        {
            MeshContent con = null;
            if (_contents.TryGetValue(UID, out con)) { con.Release(); }
            return _contents.Remove(UID);
        }

        internal void Clear()
        {
            foreach (KeyValuePair<UInt32, MeshContent> pair in _contents)
            {
                pair.Value.Release();
            }
            _contents.Clear();
        }

        internal void RemoveAll(ContentStorageType storageType)
        {
            List<UInt32> keys = new List<UInt32>();
            foreach (KeyValuePair<UInt32, MeshContent> pair in _contents)
            {
                if (pair.Value.storageType == storageType) { keys.Add(pair.Key); }
            }
            foreach (UInt32 key in keys) { Remove(key); }
        }
    }
}
