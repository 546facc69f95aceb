// Stand-in for MonoGame's effect compiler mgfxc, which needs Windows. Writes MGFX version 10 for the OpenGL
// profile (GLSL inside) and the XNB wrapper that ContentManager.Load<Effect> reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EffectWriter
{
    public enum ParamKind { Float, Int, Vector3, Vector4, Matrix, Texture2D }

    public class Param
    {
        public string Name;
        public ParamKind Kind;
        public int Register; // first vec4 register in the constant buffer; -1 for a texture

        // the GLSL name: the parameter's name without leading underscores (names with "__" are reserved in GLSL)
        public string GlslName { get { return Name.TrimStart('_'); } }
    }

    public class Attribute
    {
        public string Name;
        public byte Usage; // VertexElementUsage: 0 Position, 2 TextureCoordinate, 3 Normal
        public byte UsageIndex;
    }

    // One effect: its parameters, one technique with one pass of a vertex and a pixel shader.
    // Every numeric parameter gets its own vec4 register(s) of one buffer that both shaders share;
    // each shader's source is prefixed with the buffer and a #define per parameter, so the GLSL uses the names.
    public class EffectDef
    {
        const string Buffer = "uniforms_vec4";
        public List<Param> Params = new List<Param>();
        public List<Attribute> Attributes = new List<Attribute>();
        public string VertexGlsl;
        public string PixelGlsl;
        public List<string> PointClampTextures = new List<string>();
        int _registers;

        public EffectDef Add(ParamKind kind, params string[] names)
        {
            foreach (string n in names)
            {
                Param p = new Param { Name = n, Kind = kind, Register = -1 };
                if (kind != ParamKind.Texture2D)
                {
                    p.Register = _registers;
                    _registers += kind == ParamKind.Matrix ? 4 : 1;
                }
                Params.Add(p);
            }
            return this;
        }

        public EffectDef Attr(string name, byte usage, byte usageIndex)
        {
            Attributes.Add(new Attribute { Name = name, Usage = usage, UsageIndex = usageIndex });
            return this;
        }

        string Header(bool pixel)
        {
            StringBuilder s = new StringBuilder();
            s.Append("#ifdef GL_ES\nprecision highp float;\nprecision mediump int;\n#endif\n\n");
            s.Append("uniform vec4 " + Buffer + "[" + Math.Max(_registers, 1) + "];\n");
            foreach (Param p in Params)
            {
                string r = Buffer + "[" + p.Register + "]";
                switch (p.Kind)
                {
                    case ParamKind.Float: s.Append("#define " + p.GlslName + " " + r + ".x\n"); break;
                    case ParamKind.Int: s.Append("#define " + p.GlslName + " int(floor(" + r + ".x + 0.5))\n"); break;
                    case ParamKind.Vector3: s.Append("#define " + p.GlslName + " " + r + ".xyz\n"); break;
                    case ParamKind.Vector4: s.Append("#define " + p.GlslName + " " + r + "\n"); break;
                    case ParamKind.Matrix:
                        // register k holds column k of the XNA matrix, so "rowVector * Name" transforms as XNA does
                        s.Append("#define " + p.GlslName + " mat4(");
                        for (int k = 0; k < 4; k++)
                            s.Append(Buffer + "[" + (p.Register + k) + "]" + (k < 3 ? ", " : ")\n"));
                        break;
                    case ParamKind.Texture2D:
                        if (pixel) s.Append("uniform sampler2D " + p.GlslName + ";\n");
                        break;
                }
            }
            if (!pixel)
            {
                s.Append("uniform vec4 posFixup;\n");
                foreach (Attribute a in Attributes) s.Append("attribute vec4 " + a.Name + ";\n");
            }
            return s.Append('\n').ToString();
        }

        // The end of every vertex shader: MonoGame's GL y flip for render targets and D3D depth [0,w] -> GL [-w,w].
        public const string PosFixup =
            "    gl_Position.y = gl_Position.y * posFixup.y;\n" +
            "    gl_Position.xy += posFixup.zw * gl_Position.ww;\n" +
            "    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n";

        static void Str(BinaryWriter w, string s) { w.Write(s); } // 7-bit length + UTF-8, as the reader expects

        void WriteShader(BinaryWriter w, bool vertex)
        {
            w.Write(vertex);
            byte[] code = Encoding.ASCII.GetBytes(Header(!vertex) + (vertex ? VertexGlsl : PixelGlsl));
            w.Write(code.Length);
            w.Write(code);
            List<Param> textures = vertex ? new List<Param>() : Params.FindAll(p => p.Kind == ParamKind.Texture2D);
            w.Write((byte)textures.Count);
            for (int i = 0; i < textures.Count; i++)
            {
                w.Write((byte)0);           // SamplerType 2D
                w.Write((byte)i);           // texture slot
                w.Write((byte)i);           // sampler slot
                bool state = PointClampTextures.Contains(textures[i].Name);
                w.Write(state);
                if (state)
                {
                    w.Write((byte)1); w.Write((byte)1); w.Write((byte)1);             // TextureAddressMode.Clamp for U, V, W
                    w.Write((byte)255); w.Write((byte)255); w.Write((byte)255); w.Write((byte)255); // BorderColor white
                    w.Write((byte)1);                                                 // TextureFilter.Point
                    w.Write(0);                                                       // MaxAnisotropy
                    w.Write(0);                                                       // MaxMipLevel
                    w.Write(0f);                                                      // MipMapLevelOfDetailBias
                }
                Str(w, textures[i].GlslName);
                w.Write((byte)Params.IndexOf(textures[i]));
            }
            w.Write((byte)1);               // one constant buffer
            w.Write((byte)0);               //   buffer 0
            List<Attribute> attrs = vertex ? Attributes : new List<Attribute>();
            w.Write((byte)attrs.Count);
            foreach (Attribute a in attrs)
            {
                Str(w, a.Name);
                w.Write(a.Usage);
                w.Write(a.UsageIndex);
                w.Write((short)0);
            }
        }

        void WriteParam(BinaryWriter w, Param p)
        {
            byte cls, type, rows, cols;
            switch (p.Kind)
            {
                case ParamKind.Float: cls = 0; type = 3; rows = 1; cols = 1; break;
                case ParamKind.Int: cls = 0; type = 2; rows = 1; cols = 1; break;
                case ParamKind.Vector3: cls = 1; type = 3; rows = 1; cols = 3; break;
                case ParamKind.Vector4: cls = 1; type = 3; rows = 1; cols = 4; break;
                case ParamKind.Matrix: cls = 2; type = 3; rows = 4; cols = 4; break;
                default: cls = 3; type = 7; rows = 0; cols = 0; break;
            }
            w.Write(cls);
            w.Write(type);
            Str(w, p.Name);
            Str(w, "");
            w.Write(0);                     // annotations
            w.Write(rows);
            w.Write(cols);
            w.Write(0);                     // elements
            w.Write(0);                     // struct members
            if (p.Kind != ParamKind.Texture2D)
                for (int i = 0; i < rows * cols; i++)
                    w.Write(p.Kind == ParamKind.Matrix && i % 5 == 0 ? 1f : 0f); // identity matrix, else zeros
        }

        byte[] Body()
        {
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            w.Write(1);                     // constant buffers
            Str(w, Buffer);
            w.Write((short)(Math.Max(_registers, 1) * 16));
            List<Param> numeric = Params.FindAll(p => p.Kind != ParamKind.Texture2D);
            w.Write(numeric.Count);
            foreach (Param p in numeric)
            {
                w.Write(Params.IndexOf(p));
                w.Write((ushort)(p.Register * 16));
            }
            w.Write(2);                     // shaders: 0 vertex, 1 pixel
            WriteShader(w, true);
            WriteShader(w, false);
            w.Write(Params.Count);
            foreach (Param p in Params) WriteParam(w, p);
            w.Write(1);                     // techniques
            Str(w, "Technique1");
            w.Write(0);
            w.Write(1);                     // passes
            Str(w, "Pass1");
            w.Write(0);
            w.Write(0);                     // vertex shader
            w.Write(1);                     // pixel shader
            w.Write(false); w.Write(false); w.Write(false); // no blend, depth-stencil or rasterizer state
            w.Flush();
            return m.ToArray();
        }

        public byte[] ToMgfx()
        {
            byte[] body = Body();
            uint key = 2166136261;          // FNV-1a of the body: effects are cached by this key
            foreach (byte b in body) key = (key ^ b) * 16777619;
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            w.Write(Encoding.ASCII.GetBytes("MGFX"));
            w.Write((byte)10);              // version
            w.Write((byte)0);               // profile OpenGL
            w.Write((int)key);
            w.Write(body);
            w.Write(Encoding.ASCII.GetBytes("MGFX"));
            w.Flush();
            return m.ToArray();
        }

        public byte[] ToXnb()
        {
            byte[] mgfx = ToMgfx();
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            w.Write(Encoding.ASCII.GetBytes("XNBd"));
            w.Write((byte)5);               // version
            w.Write((byte)0);               // flags: not compressed
            w.Write(0);                     // file size, set below
            w.Write7BitEncodedInt(1);       // type readers
            Str(w, "Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework, Version=3.8.3.0, Culture=neutral, PublicKeyToken=null");
            w.Write(0);                     // reader version
            w.Write7BitEncodedInt(0);       // shared resources
            w.Write7BitEncodedInt(1);       // the asset: reader 1
            w.Write(mgfx.Length);
            w.Write(mgfx);
            w.Flush();
            byte[] xnb = m.ToArray();
            BitConverter.GetBytes(xnb.Length).CopyTo(xnb, 6);
            return xnb;
        }
    }
}
