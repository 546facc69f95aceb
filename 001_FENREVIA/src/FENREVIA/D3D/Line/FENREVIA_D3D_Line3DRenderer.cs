/*
 * Stores batches of coloured line segments under numeric IDs and draws them all in one line-list
 * call. AddLines, Update and RemoveLines change the batch set or mark it edited, and each marks
 * the vertex array stale. Render then rebuilds that array from every batch before it draws. A
 * renderer built disabled allocates no storage, and every entry point returns early. The instance
 * registers itself in ZGLOBAL._LineRenderer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.D3D.Camera;
using FENREVIA.D3D.Line;

namespace FENREVIA.D3D.Line {
    //enable 3D line rendering
    class Line3DRenderer {
        internal object _syncRoot;
        Dictionary<uint, SLinesVpcList> _linesList = null;
        VertexPositionColor[] _vertices = null;
        public int lineCount = 0;
        uint _lastUID = 0;
        bool _enabled = false;
        bool _rebuildVertices = true;
        BasicEffect _effect = null;

        internal Line3DRenderer(bool pEnabled, int pCapacity) {
            _enabled = pEnabled;
            if (_enabled) {
                _linesList = new Dictionary<uint, SLinesVpcList>();
                // The array is sized from the device setting, with two vertices for each segment.
                _vertices = new VertexPositionColor[ZGLOBAL._DeviceSetting.debugLinesMaxCapacity * 2];
            }
            _syncRoot = new object();
            ZGLOBAL._LineRenderer = this;
        }
        /// <summary>
        /// Acts only when the renderer is enabled. It detaches each batch's lines, drops the
        /// storage and the lock object, and marks the renderer disabled, so later calls return
        /// early.
        /// </summary>
        internal void Release() {
            if (_enabled) {
                foreach (KeyValuePair<uint, SLinesVpcList> pair in _linesList) {
                    pair.Value.lines = null;
                }
                _linesList.Clear();
                _linesList = null;
                _vertices = null;
                _enabled = false;
                _syncRoot = null;
            }
        }
        /// <summary>
        /// Returns the next counter value while it stays below UInt32.MaxValue. Once the counter
        /// reaches that value it stays there, and every later call scans keys from 1 upward for the
        /// first free one; it throws only if every key is taken. Zero is never returned, which
        /// keeps 0 free to mean no batch.
        /// </summary>
        uint GenerateLineUID() {
            if (_lastUID < UInt32.MaxValue) {
                _lastUID++;
                if (_lastUID < UInt32.MaxValue) {
                    return _lastUID;
                }
            }
            lock (_syncRoot) {
                for (uint i = 1; i < UInt32.MaxValue; ++i) {
                    if (!_linesList.ContainsKey(i))
                        return i;
                }
            }
            throw new Exception("3DLine.Create | Exceeds 3D line manager maximum collection capacity");
        }

        /// <summary>
        /// A disabled renderer returns 0 and stores nothing. Otherwise the batch is stamped with
        /// its new ID and kept by reference, so later edits to its lines show up once Update marks
        /// a rebuild.
        /// </summary>
        internal uint AddLines(SLinesVpcList pLines) {
            if (!_enabled) {
                return 0;
            }
            uint UID = GenerateLineUID();
            pLines._UID = UID;
            lock (_syncRoot) {
                _linesList.Add(UID, pLines);
            }
            _rebuildVertices = true;
            return UID;
        }

        /// <summary>
        /// Zero and unknown IDs are ignored. A known ID only marks the vertex array for rebuild.
        /// </summary>
        internal void Update(uint pUID) {
            if (!_enabled || pUID == 0) {
                return;
            }
            lock (_syncRoot) {
                if (!_linesList.ContainsKey(pUID))
                    return;
            }
            _rebuildVertices = true;
        }

        internal uint RemoveLines(uint pUID) {
            if (!_enabled || pUID == 0) {
                return 0;
            }
            lock (_syncRoot) {
                while (_linesList.ContainsKey(pUID)) {
                    _linesList.Remove(pUID);
                }
            }
            _rebuildVertices = true; ;
            return 0;
        }

        /// <summary>
        /// Does nothing when the renderer is disabled or holds no batches. The BasicEffect is
        /// created on the first draw with vertex colours on and an identity world matrix. Segment
        /// positions are therefore taken as world coordinates under the current camera view and
        /// projection.
        /// </summary>
        internal void Render() {
            if (!_enabled || _linesList.Count == 0) {
                return;
            }
            if (null == _effect) {
                _effect = new BasicEffect(ZGLOBAL._3GD);
                _effect.FogEnabled = false;
                _effect.LightingEnabled = false;
                _effect.PreferPerPixelLighting = false;
                _effect.TextureEnabled = false;
                _effect.Texture = null;
                _effect.VertexColorEnabled = true;
                _effect.World = Microsoft.Xna.Framework.Matrix.Identity;
            }
            CameraBase _camera = ZGLOBAL._Camera;
            D3DManager _D3DManager = ZGLOBAL._D3DManager;
            Microsoft.Xna.Framework.Graphics.GraphicsDevice DEV = ZGLOBAL._3GD;
            //construct VPC vertices array
            if (_rebuildVertices) {
                // Batches are flattened in dictionary order, writing the start vertex and then the
                // end vertex of each segment. For example, batches of 3 and 2 segments fill
                // vertices 0 to 9 and set lineCount to 5. Only R, G and B are copied into each
                // slot. An exception is thrown once the write index reaches the array length.
                int i = 0;
                SLinesVpcList linesVPC = null;
                lineCount = 0;
                foreach (KeyValuePair<uint, SLinesVpcList> pair in _linesList) {
                    linesVPC = pair.Value;
                    for (int j = 0; j < linesVPC.lines.Length; j++) {
                        _vertices[i].Position.X = linesVPC.lines[j].Start.Position.X;
                        _vertices[i].Position.Y = linesVPC.lines[j].Start.Position.Y;
                        _vertices[i].Position.Z = linesVPC.lines[j].Start.Position.Z;
                        _vertices[i].Color.R = linesVPC.lines[j].Start.Color.R;
                        _vertices[i].Color.G = linesVPC.lines[j].Start.Color.G;
                        _vertices[i].Color.B = linesVPC.lines[j].Start.Color.B;
                        i++;
                        if (i >= _vertices.Length) {
                            throw new Exception("Exceeds debug 3D line maximum capacity declared in device setting.");
                        }
                        _vertices[i].Position.X = linesVPC.lines[j].End.Position.X;
                        _vertices[i].Position.Y = linesVPC.lines[j].End.Position.Y;
                        _vertices[i].Position.Z = linesVPC.lines[j].End.Position.Z;
                        _vertices[i].Color.R = linesVPC.lines[j].End.Color.R;
                        _vertices[i].Color.G = linesVPC.lines[j].End.Color.G;
                        _vertices[i].Color.B = linesVPC.lines[j].End.Color.B;
                        i++;
                        if (i >= _vertices.Length) {
                            throw new Exception("Exceeds debug 3D line maximum capacity declared in device setting.");
                        }
                        lineCount++;
                    }
                    if (i >= _vertices.Length) {
                        throw new Exception("Exceeds debug 3D line maximum capacity declared in device setting.");
                    }
                }
                _rebuildVertices = false;
            }
            // The device states come from the D3D manager and are set before the pass is applied,
            // so this draw does not use whatever the previous draw left behind.
            DEV.DepthStencilState = _D3DManager._depthStencilState;
            DEV.RasterizerState = _D3DManager._rasterizerState;
            DEV.SamplerStates[0] = _D3DManager._samplerState;
            DEV.BlendState = _D3DManager._blendState;
            _effect.Projection = _camera.WorldViewProjMatrix.Projection;
            _effect.View = _camera.WorldViewProjMatrix.View;
            _effect.CurrentTechnique.Passes[0].Apply();
            // With LineList, lineCount is the primitive count, so the call reads 2 × lineCount
            // vertices starting at index 0.
            ZGLOBAL._3GD.DrawUserPrimitives<VertexPositionColor>(Microsoft.Xna.Framework.Graphics.PrimitiveType.LineList, _vertices, 0, lineCount);
        }
    }//class Line3DRenderer
}//namespace
