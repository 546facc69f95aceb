/*
 * Bundles the settings for drawing an entity with a custom effect: an on/off flag, the effect
 * content and technique names, a mode, a pass count, a flag for restoring render state afterwards,
 * and a free tag object.
 */
using FENREVIA.D3D.Core;
using FENREVIA.Content.Effect;
using FENREVIA.D3D.Camera;
using Microsoft.Xna.Framework.Graphics;

namespace FENREVIA.D3D.Entity
{
    //############################################################################################
    public class EntityCustomEffect
    {
        //########################################################################################
        public delegate void EffectParamsPassDelegate(int passIter, Effect effect, Texture2D texture, Base3DEntity entity, int modelGroupIdx, CameraBase camBase, float elapseTime, object obj);
        //########################################################################################
        public string[]  techniques;
        public bool enabled = false;
        public EffectContent customEffectContent = null;
        public EntityCustomEffectMode customEffectMode = EntityCustomEffectMode.Exclusive;
        public bool revertRenderStateAfterDraw = false;
        /// <summary>
        /// Starts at a single pass.
        /// </summary>
        public int drawPasses = 1;
        /// <summary>
        /// Null by default; its signature hands over the pass number, effect, texture, entity, mesh
        /// group index, camera, elapsed time and an arbitrary object.
        /// </summary>
        public EffectParamsPassDelegate effectParamsDelegate = null;
        public object effectObjectTag = null;
    }
}
