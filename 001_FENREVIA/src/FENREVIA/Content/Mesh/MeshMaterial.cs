/*
 * Groups the diffuse, ambience and bump texture contents and an optional custom effect for one
 * mesh material. Release only clears these references and disposes nothing, so the shared contents
 * are left to their managers.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.Content.Texture;
using FENREVIA.Content.Effect;


namespace FENREVIA.Content.Mesh
{
   public class MeshMaterial
    {

        internal void Release()
        {
            diffuseTextureContent = null; 
            ambianceTextureContent = null; 
            bumpTextureContent = null; 
            customEffectContent = null;
        }
      
      public TextureContent diffuseTextureContent = null;
      public TextureContent ambianceTextureContent = null;
      public TextureContent bumpTextureContent = null;
      public EffectContent customEffectContent = null;
      public MeshMaterial()
      {
      }
      

    }
}
