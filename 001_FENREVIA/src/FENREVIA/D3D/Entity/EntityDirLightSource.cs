/*
 * Holds the state of a directional light attached to an entity: its direction, a position and a
 * target point, whether it is on, and an index, with every vector starting at zero and the light
 * off.
 */
using FENREVIA.D3D.Core;
using FENREVIA.Components.Core;
using FENREVIA.D3D.Light;
using FENREVIA.D3D.Camera;
using FENREVIA.Content.Mesh;
using FENREVIA.Content.Effect;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FENREVIA.D3D.Entity
{
    //############################################################################################
    internal class EntityDirLightSource
    {
        //########################################################################################
        internal Vector3 lightDirection = new Vector3();
        internal Vector3 lightPosition = new Vector3();
        internal Vector3 lightTarget = new Vector3();
        internal bool lightEnabled = false;
        internal int  lightIndex = 0;
    }
}
