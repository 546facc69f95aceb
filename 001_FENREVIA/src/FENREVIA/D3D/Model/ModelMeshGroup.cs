/*
 * Represents one mesh group of a model entity, pairing the shared MeshGroup with this instance's
 * own materials, transformed bounds, last vertex data and flags for visibility and shadows.
 * Materials live in a plain array that AddMaterial and RemoveMaterial replace with a resized copy
 * on each change. Release and Destroy tear the group down, destroying its materials and vertices
 * and dropping the references.
 */
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Entity;
using FENREVIA.Content.Mesh;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENREVIA.D3D.Model
{
    //############################################################################################
    public class ModelMeshGroup
    {
        //########################################################################################
        internal MeshGroup       meshGroup = null;
        internal ModelEntity     model = null; //its model
        internal int             presetIndex = 0; //preset index
        internal float           alphaDistance = 0; //for alpha pass
        internal Material[]      materials = null;
        internal MeshVertices    lastVertices = null; //last vertex pass
        internal EntityBoundings transformedBoundings;
        internal ref MeshVertices    MeshVertices => ref lastVertices; // MeshContentLoader's name
        //########################################################################################
        public bool visibilityOnRenderTarget;
        public bool receiveShadow = false;
        public bool castShadow = false;
        public bool visible = true;
        public object TAG = null; //store your custom data here...
        //########################################################################################
        internal void Release() { Destroy(); } // ModelEntity's name
        internal void Destroy() //destructor
        {
            meshGroup = null;
            model = null; //model
            transformedBoundings.Destroy();
            // Assumes materials is non-null and holds no null entries, since every slot is
            // destroyed without a check.
            for (int k = 0; k < materials.Length; k++)
            {
                materials[k].Destroy(); materials[k] = null;
            }
            materials = null;
            // Vertices are optional, so they are destroyed only when present.
            if (lastVertices != null) lastVertices.Destroy();
        }
        //########################################################################################
        public string Name
        {
            // The name comes from the shared MeshGroup, so it needs meshGroup to be set.
            get { return meshGroup.name; }
        }
        //########################################################################################
        public int MaterialsCount
        {
            get { return materials.Length; }
        }
        //########################################################################################
        public Material GetMaterial(int index)
        {
            // Out-of-range indices return null instead of throwing.
            if (index < 0 || index >= materials.Length) return null;
            return materials[index];
        }
        //########################################################################################
        public void AddMaterial(Material material)
        {
            // Builds an array one slot longer, copies the old entries in order and puts the new
            // material last; e.g. 2 materials become 3, with the new one at index 2.
            int count = materials.Length;
            Material[] temp = new Material[count + 1];
            for (int k = 0; k < count; k++)
            {
                temp[k] = materials[k];
            }
            temp[count] = material;
            materials = null; materials = temp;
        }
        //########################################################################################
        public bool RemoveMaterial(int index)
        {
            // Index 0 is refused along with out-of-range values, so the first material can never
            // be removed this way and a non-empty array never becomes empty through this method.
            if (index <= 0 || index >= materials.Length) return false;
            int count = materials.Length;

            Material[] temp = new Material[count - 1];
            // Copies every entry except the removed one, which is destroyed; e.g. with [A,B,C] and
            // index 1, B is destroyed and the array becomes [A,C].
            for (int k = 0, j = 0; k < count; k++)
            {
                if (k == index)
                {
                    if (materials[k] != null) materials[k].Destroy();
                }
                else temp[j++] = materials[k];
            }
            materials = null; materials = temp;
            return true;
        }
        //########################################################################################
        public EntityBoundings GroupTransformedBoundings
        {
            get { return transformedBoundings; }
        }
    }
}
