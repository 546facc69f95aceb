// Stand-in for MonoGame's effect compiler mgfxc, which needs Windows: writes the game's four effects, with plain
// hand-written GLSL, declaring every parameter that the game (FX.cs) sets, with the types it sets.
// Run from the repo root: dotnet run --project stubs/EffectWriter -- 002_VELLETORNORRIRA/Content
using System;
using System.IO;

namespace EffectWriter
{
    public static class Program
    {
        // a normal from the normal map, around the surface normal n (no tangents in the vertices: a frame made from n)
        const string Bump =
            "vec3 bump(vec3 n, vec2 uv)\n{\n" +
            "    vec3 t = normalize(cross(n, abs(n.y) < 0.99 ? vec3(0.0, 1.0, 0.0) : vec3(1.0, 0.0, 0.0)));\n" +
            "    vec3 m = texture2D(NormalMap, uv).xyz * 2.0 - 1.0;\n" +
            "    return normalize(m.x * t + m.y * cross(n, t) + m.z * n);\n}\n";

        // a directional light: diffuse in .x, specular in .y
        const string Light =
            "vec2 light(vec3 n, vec3 v, vec3 dir)\n{\n" +
            "    vec3 l = -normalize(dir);\n" +
            "    return vec2(max(dot(n, l), 0.0), pow(max(dot(reflect(-l, n), v), 0.0), 16.0));\n}\n";

        const string LitVaryings = "varying vec2 v_uv;\nvarying vec3 v_normal;\nvarying vec3 v_world;\n";

        static string LitVertex(string world, string view, string projection, string extra)
        {
            return LitVaryings + extra +
                "void main()\n{\n" +
                "    vec4 world = a_position * " + world + ";\n" +
                "    gl_Position = world * " + view + " * " + projection + ";\n" +
                "    v_world = world.xyz;\n" +
                "    v_normal = (vec4(a_normal.xyz, 0.0) * " + world + ").xyz;\n" +
                "    v_uv = a_texcoord.xy;\n" +
                (extra == "" ? "" : "    v_light = world * SM_LightViewProj;\n") +
                EffectDef.PosFixup + "}\n";
        }

        static EffectDef Lit(EffectDef e)
        {
            return e.Attr("a_position", 0, 0).Attr("a_normal", 3, 0).Attr("a_texcoord", 2, 0);
        }

        public static EffectDef ShadowMapOnly()
        {
            EffectDef e = new EffectDef().Add(ParamKind.Matrix, "__World", "__LightViewProj").Attr("a_position", 0, 0);
            e.VertexGlsl = "varying float v_depth;\nvoid main()\n{\n" +
                "    gl_Position = a_position * World * LightViewProj;\n" +
                "    v_depth = gl_Position.z / gl_Position.w;\n" +
                EffectDef.PosFixup + "}\n";
            e.PixelGlsl = "varying float v_depth;\nvoid main()\n{\n" +
                "    gl_FragColor = vec4(v_depth, v_depth, v_depth, 1.0);\n}\n";
            return e;
        }

        // NormalMaps (one light, switched by __Light1_Enabled) and NormalShadowMaps2Lights (two lights and the shadow map)
        public static EffectDef NormalMaps(bool shadow2Lights)
        {
            EffectDef e = Lit(new EffectDef());
            e.Add(ParamKind.Matrix, "__World", "__View", "__Projection");
            if (shadow2Lights) e.Add(ParamKind.Matrix, "__SM_LightViewProj");
            e.Add(ParamKind.Vector3, "__ObjectPosition", "__CameraPosition", "__Light1_Direction");
            if (shadow2Lights) e.Add(ParamKind.Vector3, "__Light2_Direction", "__SM_LightDirection");
            e.Add(ParamKind.Vector4, "__ViewAmbientColor", "__ViewDiffuseColor", "__ViewSpecularColor", "__Light1_DiffuseColor", "__Light1_SpecularColor");
            if (shadow2Lights) e.Add(ParamKind.Vector4, "__Light2_DiffuseColor", "__Light2_SpecularColor");
            e.Add(ParamKind.Float, "__ViewAmbientIntensity", "__ViewDiffuseIntensity", "__ViewSpecularColorIntensity", "__Light1_DiffuseIntensity", "__Light1_SpecularColorIntensity");
            if (shadow2Lights) e.Add(ParamKind.Float, "__Light2_DiffuseIntensity", "__Light2_SpecularColorIntensity");
            else e.Add(ParamKind.Int, "__Light1_Enabled");
            e.Add(ParamKind.Texture2D, "__ColorMap", "__NormalMap");
            if (shadow2Lights)
            {
                e.Add(ParamKind.Texture2D, "__ShadowMap");
                e.PointClampTextures.Add("__ShadowMap");
            }
            string shadowVarying = shadow2Lights ? "varying vec4 v_light;\n" : "";
            e.VertexGlsl = LitVertex("World", "View", "Projection", shadowVarying);
            e.PixelGlsl = LitVaryings + shadowVarying + Bump + Light +
                "void main()\n{\n" +
                "    vec4 base = texture2D(ColorMap, v_uv);\n" +
                "    vec3 n = bump(normalize(v_normal), v_uv);\n" +
                "    vec3 v = normalize(CameraPosition - v_world);\n" +
                // the view light shines from the camera onto the object
                "    vec2 lv = light(n, v, ObjectPosition - CameraPosition);\n" +
                "    vec3 ambient = ViewAmbientColor.rgb * ViewAmbientIntensity;\n" +
                "    vec3 diffuse = ViewDiffuseColor.rgb * ViewDiffuseIntensity * lv.x;\n" +
                "    vec3 specular = ViewSpecularColor.rgb * ViewSpecularColorIntensity * lv.y;\n" +
                "    vec2 l1 = light(n, v, Light1_Direction);\n" +
                (shadow2Lights ? "    {\n" : "    if (Light1_Enabled != 0)\n    {\n") +
                "        diffuse += Light1_DiffuseColor.rgb * Light1_DiffuseIntensity * l1.x;\n" +
                "        specular += Light1_SpecularColor.rgb * Light1_SpecularColorIntensity * l1.y;\n    }\n" +
                (shadow2Lights ?
                "    vec2 l2 = light(n, v, Light2_Direction);\n" +
                "    diffuse += Light2_DiffuseColor.rgb * Light2_DiffuseIntensity * l2.x;\n" +
                "    specular += Light2_SpecularColor.rgb * Light2_SpecularColorIntensity * l2.y;\n" +
                // in shadow: behind what the shadow map saw from the light, or turned away from that light
                "    vec3 p = v_light.xyz / v_light.w;\n" +
                "    float seen = texture2D(ShadowMap, vec2(0.5 + 0.5 * p.x, 0.5 - 0.5 * p.y)).r;\n" +
                "    float lit = (p.z - 0.002 > seen || dot(n, SM_LightDirection) < 0.0) ? 0.5 : 1.0;\n" +
                "    diffuse *= lit;\n    specular *= lit;\n" : "") +
                "    gl_FragColor = vec4(base.rgb * (ambient + diffuse) + specular, base.a);\n}\n";
            return e;
        }

        public static EffectDef WaterShader()
        {
            EffectDef e = Lit(new EffectDef());
            e.Add(ParamKind.Matrix, "World", "View", "Projection");
            e.Add(ParamKind.Vector3, "LightDirection", "EyePosition");
            e.Add(ParamKind.Vector4, "AmbientColor", "DiffuseColor", "SpecularColor");
            e.Add(ParamKind.Float, "AmbientIntensity", "DiffuseIntensity", "TotalTime");
            e.Add(ParamKind.Texture2D, "ColorMap", "NormalMap");
            e.VertexGlsl = LitVertex("World", "View", "Projection", "");
            e.PixelGlsl = LitVaryings + Bump + Light +
                "void main()\n{\n" +
                "    vec4 base = texture2D(ColorMap, v_uv);\n" +
                // the waves: the normal map drifts with the time
                "    vec3 n = bump(normalize(v_normal), v_uv + vec2(0.05, 0.03) * TotalTime);\n" +
                "    vec2 l = light(n, normalize(EyePosition - v_world), LightDirection);\n" +
                "    vec3 c = base.rgb * (AmbientColor.rgb * AmbientIntensity + DiffuseColor.rgb * DiffuseIntensity * l.x) + SpecularColor.rgb * l.y;\n" +
                "    gl_FragColor = vec4(c, base.a);\n}\n";
            return e;
        }

        public static void Main(string[] args)
        {
            string root = args.Length > 0 ? args[0] : "002_VELLETORNORRIRA/Content";
            Write(Path.Combine(root, "Content", "System", "ShadowMapOnly.xnb"), ShadowMapOnly().ToXnb());
            Write(Path.Combine(root, "Content", "System", "NormalShadowMaps2Lights.xnb"), NormalMaps(true).ToXnb());
            Write(Path.Combine(root, "Content", "System", "NormalMaps.FxDX"), NormalMaps(false).ToMgfx());
            Write(Path.Combine(root, "Content", "System", "WaterShader.FxDX"), WaterShader().ToMgfx());
        }

        static void Write(string path, byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
            Console.WriteLine(path + " (" + bytes.Length + " bytes)");
        }
    }
}
