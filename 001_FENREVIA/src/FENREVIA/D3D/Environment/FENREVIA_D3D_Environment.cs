/*
 * Groups per-scene render settings: ambient colour, fog, a set of directional lights, an optional
 * sky box or sky sphere, and whether and how transparent objects are sorted. Only code in the same
 * assembly can build a D3DEnvironment. Its constructor creates the fog and light objects, and
 * callers reach them only through getters, so they edit them in place rather than replace them.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FENREVIA.D3D.Entity;
using FENREVIA.D3D.Light;
using FENREVIA.SkyBox;

namespace FENREVIA.D3D.Environment {
    public class D3DEnvironment {
        internal EnvironmentFog _fog;
        internal DirectionalLightMngr _directionalLightMngr = null;

        public Vector3 ambientLightColor = Microsoft.Xna.Framework.Color.White.ToVector3();

        public SkyBoxEntity SkyBox = null;
        public SkySphereEntity SkySphere = null;

        public bool enableTransparentSorting = true;
        public TransparentSortType SortType = TransparentSortType.DistanceToCamera;

        internal D3DEnvironment() {
            _fog = new EnvironmentFog();
            _directionalLightMngr = new DirectionalLightMngr();
        }
        public DirectionalLightMngr DirectionalLightMngr {
            get {
                return _directionalLightMngr;
            }
        }
        public EnvironmentFog Fog {
            get {
                return _fog;
            }
        }
    }//class

    public class EnvironmentFog {
        public bool enabled;
        /// <summary>
        /// Fog is off by default. When it is turned on, the default start value is 350 and the
        /// default end value is 500.
        /// </summary>
        public Vector3 color = Color.CornflowerBlue.ToVector3();
        public float fogStart = 350f;
        public float fogEnd = 500f;
        public EnvironmentFog() {
        }
    }
}
