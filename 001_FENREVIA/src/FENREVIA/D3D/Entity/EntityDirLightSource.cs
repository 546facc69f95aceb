using FENREVIA.D3D.Core;
using FENREVIA.Components.Core;
using FENREVIA.Components.Graphics;
using FENREVIA.Components.Sound;
using FENREVIA.D3D.Area;
using FENREVIA.D3D.Light;
using FENREVIA.D3D.Shadow;
using FENREVIA.D3D.Camera;
using FENREVIA.Sound;
using FENREVIA.Content.Core;
using FENREVIA.Content.Sound;
using FENREVIA.Content.Mesh;
using FENREVIA.Content.Model;
using FENREVIA.Content.Effect;
using FENREVIA.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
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
