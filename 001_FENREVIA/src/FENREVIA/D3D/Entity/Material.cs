using Microsoft.Xna.Framework;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Model;
using FENREVIA.Content.Texture;

namespace FENREVIA.D3D.Entity
{
    //############################################################################################
    // What D3DManager's render passes read per drawn surface: render state, textures (+ their animation),
    // BasicEffect colours and lighting switches, custom effect, and the sort depth for transparent passes.
    public class Material
    {
        //########################################################################################
        internal bool               ZU000000106 = false;    //destroyed
        internal EntityType         ZU000000225 = EntityType.Unknown; //type of the owner
        internal Base3DEntity       ZU000000226 = null;     //owner entity
        internal ModelMeshGroup     ZU000000418 = null;     //owner mesh group (models)
        internal float              ZU000000239 = 0;        //sort depth (transparent passes)
        internal EntityTextureAnimation ZU000000241 = new EntityTextureAnimation(); //texture 0 animation
        internal EntityTextureAnimation ZU000000243 = new EntityTextureAnimation(); //texture 1 animation

        // the same members under BillboardEntity's names
        internal ref EntityType _EntityType => ref ZU000000225;
        internal ref Base3DEntity _Owner => ref ZU000000226;
        internal ref float _ZAxis => ref ZU000000239;
        internal ref EntityTextureAnimation _UVMapping => ref ZU000000241;
        internal ref EntityTextureAnimation _UVMapping1 => ref ZU000000243;

        //########################################################################################
        public RenderState renderState = RenderState.SOLID_CCW;
        public bool transparentNoSort = false;
        public EntityCustomEffect CustomEffect = new EntityCustomEffect();

        // a texture taken here starts its animation (when it has frames) from its first animation key
        public TextureContent textureContent0 { get { return ZU000000241.ZU000000420; } set { ZU000000241.Start(value); } }
        public TextureContent textureContent1 { get { return ZU000000243.ZU000000420; } set { ZU000000243.Start(value); } }
        public TextureContent textureContent2 = null;
        public int textureContent0Index = 0;
        public int textureContent1Index = 0;

        public Vector3 diffuseColor = Vector3.One;
        public Vector3 emissiveColor = Vector3.Zero;
        public Vector3 specularColor = Vector3.One;
        public float specularPower = 16f;
        public float Opacity = 1f;

        public bool enabledLighting = true;
        public bool usePerPixelLighting = false;
        public bool affectedByFog = true;
        public bool affectedByAmbientLighting = true;
        public bool affectedByDirectionalLight1 = true;
        public bool affectedByDirectionalLight2 = true;
        public bool affectedByDirectionalLight3 = true;
        public RGBY_BGW_Color wireFrameColor = RGBY_BGW_Color.Green;

        //########################################################################################
        public EntityTextureAnimation Texture0Anim { get { return ZU000000241; } }
        public EntityTextureAnimation Texture1Anim { get { return ZU000000243; } }

        //########################################################################################
        internal void Release()
        {
            if (ZU000000106) return;
            ZU000000106 = true;
            ZU000000226 = null;
            ZU000000418 = null;
            textureContent0 = textureContent1 = textureContent2 = null;
        }
        internal void Destroy() { Release(); }
        internal void CleanUp() { Release(); }
    }
}
