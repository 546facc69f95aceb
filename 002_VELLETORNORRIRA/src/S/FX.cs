/*
 * Fills shader parameters for three custom effects: a normal-map effect, a water effect and a
 * normal-map effect with a shadow map. Each *_DefaultValues or *Init method sets constant lighting
 * values once. Each *_Delegate method matches the per-draw parameter-delegate signature and pushes
 * the world, view and projection matrices, the camera position and the diffuse and normal textures
 * taken from a ColorMap passed as the tag. For shadows, NormalMapShadow_DefaultFxValuesInit must
 * run once after DM.Initialize. NormalMapShadow_Update then runs per frame: it recomputes the
 * light matrix, switches casters to the depth effect, renders the shadow map and switches
 * receivers to the shadowed effect.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.Content.Effect;
using FENREVIA.Helper;
using Microsoft.Xna.Framework;
using FENREVIA.D3D.Entity;
using FENREVIA.D3D.Camera;
using FENREVIA.D3D.Model;
using FENREVIA.D3D.Quad;
using FENREVIA.Content.Texture;
using ZGDKWIN;

namespace S
{
    public static class FX
    {
        #region NormalMapFX FUNCTION
        /// <summary>
        /// Every parameter name must exist in the effect. A missing name makes the Parameters
        /// indexer return null, and SetValue then throws.
        /// </summary>
        public static void NormalMapFX_DefaultValues(Effect pEffect)
        {
            pEffect.Parameters["__ViewAmbientColor"].SetValue(DM._3DEnvironment.ambientLightColor.V3toV4());
            pEffect.Parameters["__ViewAmbientIntensity"].SetValue(1.4f);
            pEffect.Parameters["__ViewDiffuseColor"].SetValue(Color.Wheat.ToVector4());
            pEffect.Parameters["__ViewDiffuseIntensity"].SetValue(0.02f);
            pEffect.Parameters["__ViewSpecularColor"].SetValue(Color.Black.ToVector4());
            pEffect.Parameters["__ViewSpecularColorIntensity"].SetValue(4.0f);
            pEffect.Parameters["__Light1_Enabled"].SetValue(1);
            // Normalizing removes the factor 3, so the direction is exactly (0, -1, 0).
            pEffect.Parameters["__Light1_Direction"].SetValue(Vector3.Normalize(3f * Vector3.Down));
            pEffect.Parameters["__Light1_DiffuseColor"].SetValue(Color.Gray.ToVector4());
            pEffect.Parameters["__Light1_DiffuseIntensity"].SetValue(0.02f);
            pEffect.Parameters["__Light1_SpecularColor"].SetValue(DM._3DEnvironment.DirectionalLightMngr.DirLight1.specularColor.V3toV4());
            pEffect.Parameters["__Light1_SpecularColorIntensity"].SetValue(4f);
        }
        /// <summary>
        /// Runs for each draw of an entity that uses this effect. pTag must be a ColorMap:
        /// otherwise the `as` cast yields null and reading its maps throws.
        /// </summary>
        public static void NormapMapFX_Delegate(
            int pPass,
            Effect pEffect,
            Texture2D pTexture,
            Base3DEntity pEntity,
            int pMeshGroupNo,
            CameraBase pCamBase,
            float pElapseTime,
            object pTag)
        {
            pEffect.Parameters["__World"].SetValue(pEntity.WorldMatrix);
            pEffect.Parameters["__View"].SetValue(pCamBase.WorldViewProjMatrix.View);
            pEffect.Parameters["__Projection"].SetValue(pCamBase.WorldViewProjMatrix.Projection);
            pEffect.Parameters["__ObjectPosition"].SetValue(pEntity.WorldMatrix.Translation);
            pEffect.Parameters["__CameraPosition"].SetValue(pCamBase.Position());
            ColorMap lColorMap = pTag as ColorMap;
            pEffect.Parameters["__ColorMap"].SetValue(lColorMap._DiffuseMap);
            pEffect.Parameters["__NormalMap"].SetValue(lColorMap._NormapMap);
        }
        #endregion

        #region WATER FILTER

        public static void WaterFx_DefaultValues(Effect pEffect)
        {
            pEffect.Parameters["LightDirection"].SetValue(Vector3.Normalize(3f * Vector3.Down));
            pEffect.Parameters["AmbientColor"].SetValue(Color.Wheat.ToVector4());
            pEffect.Parameters["AmbientIntensity"].SetValue(1.0f);
            pEffect.Parameters["DiffuseColor"].SetValue(Color.WhiteSmoke.ToVector4());
            pEffect.Parameters["DiffuseIntensity"].SetValue(0.02f);
            pEffect.Parameters["SpecularColor"].SetValue(Color.Blue.ToVector4());
        }
        /// <summary>
        /// Shared by every water draw and advanced on each delegate call rather than once per
        /// frame. A mesh drawn in several passes or by several entities therefore speeds the
        /// animation up.
        /// </summary>
        private static float _WaterFxTotalTimeMs = 0;
        public static void WaterFx_Delegate(
            int pPass,
            Effect pEffect,
            Texture2D pTexture,
            Base3DEntity pEntity,
            int pMeshGroupNo,
            CameraBase pCamBase,
            float pElapseTime,
            object pTag)
        {
            // Dividing by 3000 makes 3000 ms of game time count as 1.0. For example, 16 ms adds
            // about 0.00533 per call.
            _WaterFxTotalTimeMs += DM._GT_ElapseGameTimeMs / 3000f;
            pEffect.Parameters["World"].SetValue(pEntity.WorldMatrix);
            pEffect.Parameters["View"].SetValue(pCamBase.WorldViewProjMatrix.View);
            pEffect.Parameters["Projection"].SetValue(pCamBase.WorldViewProjMatrix.Projection);
            pEffect.Parameters["TotalTime"].SetValue(_WaterFxTotalTimeMs);
            pEffect.Parameters["EyePosition"].SetValue(pCamBase.Position());
            ColorMap lColorMap = pTag as ColorMap;
            pEffect.Parameters["ColorMap"].SetValue(lColorMap._DiffuseMap);
            pEffect.Parameters["NormalMap"].SetValue(lColorMap._NormapMap);
        }

        #endregion

        #region NORMALMAPSHADOW FUNCTION

        public static FENREVIA.Content.Effect.EffectContent _ShadowMap_Effect = null;
        public static FENREVIA.Content.Effect.EffectContent _NormalmapShadow_Effect = null;
        public static RenderTarget2D _NormalMapShadow_RenderTarget = null;
        public static Matrix _NormalMapShadow_LightViewProject = Matrix.Identity;
        /// <summary>
        /// Components of (-1/3, 2/3, 2/3) give a squared length of 1/9 + 4/9 + 4/9 = 1, so this is
        /// a unit vector pointing up and away from the origin.
        /// </summary>
        public static Vector3 _NormalMapShadow_LightDir = new Vector3(-0.3333333f, 0.6666667f, 0.6666667f);
        /// <summary>
        /// Starts at zero, so a camera that begins exactly at the origin skips the first matrix
        /// computation and _NormalMapShadow_LightViewProject stays Identity until the camera moves.
        /// </summary>
        public static Vector3 _NormalMapShadow_LastCamPos = Vector3.Zero;
        /// <summary>
        /// Requires DM.Initialize first for _EffectMngr, _Device and the environment lights. It
        /// must also run before NormalMapShadow_Update, which uses both effects and the render
        /// target. The target is 1024x1024 with one float channel and 24-bit depth, and each call
        /// allocates a new one.
        /// </summary>
        public static void NormalMapShadow_DefaultFxValuesInit()
        {
            _ShadowMap_Effect = DM._EffectMngr.Load("Content/System/ShadowMapOnly", false);
            _NormalmapShadow_Effect = DM._EffectMngr.Load("Content/System/NormalShadowMaps2Lights", false);
            _NormalMapShadow_RenderTarget = new RenderTarget2D(DM._Device.Renderer.GraphicDevice, 1024, 1024, false, SurfaceFormat.Single, DepthFormat.Depth24);
            _NormalMapShadow_LightDir = new Vector3(-0.3333333f, 0.6666667f, 0.6666667f);
            _NormalmapShadow_Effect.effect.Parameters["__ViewAmbientColor"].SetValue(Color.Wheat.ToVector4());
            _NormalmapShadow_Effect.effect.Parameters["__ViewAmbientIntensity"].SetValue(0.8f);
            _NormalmapShadow_Effect.effect.Parameters["__ViewDiffuseColor"].SetValue(Color.Green.ToVector4());
            _NormalmapShadow_Effect.effect.Parameters["__ViewDiffuseIntensity"].SetValue(0.02f);
            _NormalmapShadow_Effect.effect.Parameters["__ViewSpecularColor"].SetValue(Color.White.ToVector4());
            _NormalmapShadow_Effect.effect.Parameters["__ViewSpecularColorIntensity"].SetValue(4.0f);
            // The light directions are copied at this moment, so later changes to DirLight1 or
            // DirLight2 do not reach this effect unless this method runs again.
            _NormalmapShadow_Effect.effect.Parameters["__Light1_Direction"].SetValue(DM._3DEnvironment.DirectionalLightMngr.DirLight1.direction);
            _NormalmapShadow_Effect.effect.Parameters["__Light1_DiffuseColor"].SetValue(Color.Black.ToVector4());
            _NormalmapShadow_Effect.effect.Parameters["__Light1_DiffuseIntensity"].SetValue(0.02f);
            _NormalmapShadow_Effect.effect.Parameters["__Light1_SpecularColor"].SetValue(Color.Green.ToVector4());
            _NormalmapShadow_Effect.effect.Parameters["__Light1_SpecularColorIntensity"].SetValue(2f);
            _NormalmapShadow_Effect.effect.Parameters["__Light2_Direction"].SetValue(DM._3DEnvironment.DirectionalLightMngr.DirLight2.direction);
            _NormalmapShadow_Effect.effect.Parameters["__Light2_DiffuseColor"].SetValue(Color.Gray.ToVector4());
            _NormalmapShadow_Effect.effect.Parameters["__Light2_DiffuseIntensity"].SetValue(0.04f);
            _NormalmapShadow_Effect.effect.Parameters["__Light2_SpecularColor"].SetValue(DM._3DEnvironment.DirectionalLightMngr.DirLight2.specularColor.V3toV4());
            _NormalmapShadow_Effect.effect.Parameters["__Light2_SpecularColorIntensity"].SetValue(8f);
        }
        /// <summary>
        /// Runs in three phases whose order matters. First it flags only shadow-casting groups and
        /// quads as visible on the render target, with the depth-only effect. Then it renders the
        /// shadow map. Finally it restores render-target visibility and gives shadow receivers the
        /// shadowed effect.
        /// </summary>
        public static void NormalMapShadow_Update()
        {
            // Check if we need to update the lightviewproj matrix
            if (_NormalMapShadow_LastCamPos != DM._CameraBase.Position())
            {
                // Only a position change triggers a recompute. Turning the camera without moving
                // it keeps the previous light matrix.
                _NormalMapShadow_LastCamPos = DM._CameraBase.Position();
                // Places the light 500 units along the light direction from the world origin,
                // about (-166.7, 333.3, 333.3).
                Vector3 lposCenter = _NormalMapShadow_LightDir * 500f;
                Matrix lLightMatrix = Matrix.CreateLookAt(lposCenter, -_NormalMapShadow_LightDir, Vector3.Up);
                // Calculate the frustum's view boundingbox in light space
                Vector3[] l = DM._CameraBase.CameraViewFrustum.GetCorners();
                Vector3[] lFrustrumCorners = new Vector3[l.Length];
                for (int i = 0; i < lFrustrumCorners.Length; i++)
                {
                    lFrustrumCorners[i] = l[i];
                    lFrustrumCorners[i] = Vector3.Transform(lFrustrumCorners[i], lLightMatrix);
                }
                BoundingBox lFrustrumLightBoundingBox = BoundingBox.CreateFromPoints(lFrustrumCorners);
                Vector3 lSize = lFrustrumLightBoundingBox.Max - lFrustrumLightBoundingBox.Min;
                // Calculate the orthographic project size
                Matrix lLightView = Matrix.CreateLookAt(lposCenter, -_NormalMapShadow_LightDir * 500f, Vector3.Up);
                // The orthographic box uses the light-space extents. It is centred on the light's
                // view axis rather than on the frustum box, and its depth spans -Z to Z.
                Matrix lLightProjectOrthographic = Matrix.CreateOrthographic(lSize.X, lSize.Y, -lSize.Z, lSize.Z);
                // XNA uses row vectors, so view followed by projection is written as view *
                // projection.
                _NormalMapShadow_LightViewProject = lLightView * lLightProjectOrthographic;
            }

            // Prepare the shadow casters for the shadow map
            for (int i = 0; i < DM._ModelMngr.Count; i++)
            {
                ModelEntity m = DM._ModelMngr.GetEntity(i);
                // Hidden or destroyed models have every group excluded from the shadow map.
                if ((m == null) || (m.IsDestroyed) || (m.visible == false))
                {
                    if (m != null)
                        m.SetMaterialSettingToAllGroupVisibiliytyOnRenderTarget(false);
                    continue;
                }
                for (int l = 0; l < m.GroupCount; l++)
                {
                    ModelMeshGroup lGroup = m.GetMeshGroup(l);
                    if (lGroup.castShadow == true)
                    {
                        lGroup.visibilityOnRenderTarget = true;
                        // Only material 0 of each group is switched to the depth effect.
                        Material lMat = m.GetMeshGroup(l).GetMaterial(0);
                        lMat.CustomEffect.enabled = true;
                        lMat.CustomEffect.customEffectContent = _ShadowMap_Effect;
                        lMat.CustomEffect.effectParamsDelegate = ShadowMap_EffectsDelegate;
                    }
                    else
                    {
                        lGroup.visibilityOnRenderTarget = false;
                    }
                }
            }

            for (int l = 0; l < DM._QuadMngr.Count; l++)
            {
                QuadEntity p = DM._QuadMngr.GetEntity(l);
                if ((p == null) || (p.IsDestroyed) || (p.visible == false))
                {
                    if (p != null)
                        p.visibilityOnRenderTarget = false;
                    continue;
                }
                if (p.castShadow == true)
                {
                    p.visibilityOnRenderTarget = true;
                    p.Material.CustomEffect.customEffectContent = _ShadowMap_Effect;
                    p.Material.CustomEffect.effectParamsDelegate = ShadowMap_EffectsDelegate;
                    p.Material.CustomEffect.enabled = true;
                }
                else
                {
                    p.visibilityOnRenderTarget = false;
                }
            }

            // Generate the shadow map
            DM._Device.Renderer.RenderToTexture(_NormalMapShadow_RenderTarget, Color.White);
            
            // Enable NormalMapSHadow filter
            for (int i = 0; i < DM._ModelMngr.Count; i++)
            {
                ModelEntity m = DM._ModelMngr.GetEntity(i);
                // Restored before the visibility check, so hidden or destroyed models are not left
                // excluded from later render-target passes.
                if (m != null)
                    m.SetMaterialSettingToAllGroupVisibiliytyOnRenderTarget(true);
                if ((m == null) || (m.IsDestroyed) || (m.visible == false))
                    continue;
                for (int l = 0; l < m.GroupCount; l++)
                {
                    ModelMeshGroup lGroup = m.GetMeshGroup(l);
                    // Groups that neither cast nor receive shadows keep whatever custom effect
                    // they already had.
                    if ((lGroup.castShadow == false) && (lGroup.receiveShadow == false))
                        continue;
                    Material lMat = m.GetMeshGroup(l).GetMaterial(0);
                    // Casters that do not receive shadows have the custom effect turned off, so
                    // the depth-only effect from the first phase is not used in the normal draw.
                    if (lGroup.receiveShadow == false)
                    {
                        lMat.CustomEffect.enabled = false;
                        continue;
                    }
                    lMat.CustomEffect.enabled = true;
                    lMat.CustomEffect.customEffectContent = _NormalmapShadow_Effect;
                    lMat.CustomEffect.effectParamsDelegate = NormalMapShadow_EffectsDelegate;
                }
            }

            for (int l = 0; l < DM._QuadMngr.Count; l++)
            {
                QuadEntity p = DM._QuadMngr.GetEntity(l);
                // Same restore-then-assign order as the model loop above, applied to quads.
                if (p != null)
                    p.visibilityOnRenderTarget = true;
                if ((p == null) || (p.IsDestroyed) || (p.visible == false))
                    continue;
                if ((p.castShadow == false) && (p.receiveShadow == false))
                    continue;
                if (p.receiveShadow == false)
                {
                    p.Material.CustomEffect.enabled = false;
                    continue;
                }
                p.Material.CustomEffect.enabled = true;
                p.Material.CustomEffect.customEffectContent = _NormalmapShadow_Effect;
                p.Material.CustomEffect.effectParamsDelegate = NormalMapShadow_EffectsDelegate;
            }
        }
        /// <summary>
        /// The depth pass needs only the world matrix and the light view-projection. The camera and
        /// textures are not used.
        /// </summary>
        private static void ShadowMap_EffectsDelegate(
            int pPass, 
            Effect pEffect, 
            Texture2D pTexture, 
            Base3DEntity pEntity, 
            int pMeshGroupNo, 
            CameraBase pCamBase,
            float pElapseTime,
            Object pTag)
        {
            // Set the Material parameters delegate for the shadow map
            pEffect.Parameters["__World"].SetValue(pEntity.WorldMatrix);
            pEffect.Parameters["__LightViewProj"].SetValue(_NormalMapShadow_LightViewProject);
        }
        /// <summary>
        /// Same per-draw inputs as NormapMapFX_Delegate, plus the shadow map. pTag must be a
        /// ColorMap, or the `as` cast gives null and reading its maps throws.
        /// </summary>
        public static void NormalMapShadow_EffectsDelegate(
            int pPass,
            Effect pEffect,
            Texture2D pTexture,
            Base3DEntity pEntity,
            int pMeshGroupNo,
            CameraBase pCamBase,
            float pElapseTime,
            Object pTag)
        {
            // Set the Material parameters delegate for the Normal map Shadow
            ModelEntity lModelEntity = pEntity as ModelEntity;
            pEffect.Parameters["__World"].SetValue(pEntity.WorldMatrix);
            pEffect.Parameters["__View"].SetValue(pCamBase.WorldViewProjMatrix.View);
            pEffect.Parameters["__Projection"].SetValue(pCamBase.WorldViewProjMatrix.Projection);
            pEffect.Parameters["__ObjectPosition"].SetValue(pEntity.WorldMatrix.Translation);
            pEffect.Parameters["__CameraPosition"].SetValue(pCamBase.Position());
            ColorMap lColorMap = pTag as ColorMap;
            pEffect.Parameters["__ColorMap"].SetValue(lColorMap._DiffuseMap);
            pEffect.Parameters["__NormalMap"].SetValue(lColorMap._NormapMap);
            // Quads are not ModelEntity, so for them lModelEntity is null and the shadow
            // parameters are always set. For models, the flag of the mesh group being drawn
            // decides.
            if ((lModelEntity == null) || (lModelEntity.GetMeshGroup(pMeshGroupNo).receiveShadow == true))
            {
                pEffect.Parameters["__ShadowMap"].SetValue(_NormalMapShadow_RenderTarget);
                pEffect.Parameters["__SM_LightViewProj"].SetValue(_NormalMapShadow_LightViewProject);
                pEffect.Parameters["__SM_LightDirection"].SetValue(_NormalMapShadow_LightDir);
            }
        }
        #endregion
    }
}
