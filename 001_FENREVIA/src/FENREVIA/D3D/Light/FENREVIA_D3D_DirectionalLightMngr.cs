/*
 * Models directional lights that set a change flag whenever their direction or colours are
 * assigned, and a manager that owns three of them. The manager fills each light with fixed
 * defaults when it is built. Its getters hand out the same instances, so edits made through a
 * getter change the manager's own lights.
 */
using Microsoft.Xna.Framework;

namespace FENREVIA.D3D.Light {
    public class LightEntity {
        Vector3 _direction;
        Vector3 _diffuseColor;
        Vector3 _specularColor;
        /// <summary>
        /// The flag starts true and every property setter sets it again, so a new light and any
        /// later edit both count as changed. Setting enable does not touch it.
        /// </summary>
        internal bool _changed = true;
        public bool enable = true;
        internal LightEntity() {
        }
        public Vector3 direction {
            set {
                _direction = value;
                _changed = true;
            }
            get {
                return _direction;
            }
        }
        public Vector3 diffuseColor {
            set {
                _diffuseColor = value;
                _changed = true;
            }
            get {
                return _diffuseColor;
            }
        }
        public Vector3 specularColor {
            set {
                _specularColor = value;
                _changed = true;
            }
            get {
                return _specularColor;
            }
        }
    }//class

    public class DirectionalLightMngr {
        internal LightEntity _dirLight1 = null;
        internal LightEntity _dirLight2 = null;
        internal LightEntity _dirLight3 = null;

        /// <summary>
        /// Only the first light is enabled by default, and the other two carry preset values so
        /// that enabling them needs no further setup. Each default direction has length 1; for
        /// example 0.5265² + 0.5736² + 0.6275² ≈ 1.
        /// </summary>
        internal DirectionalLightMngr() {
            _dirLight1 = new LightEntity();
            _dirLight1.enable = true;
            _dirLight1.direction = new Vector3(-0.5265408f, -0.5735765f, -0.6275069f);
            _dirLight1.diffuseColor = new Vector3(1f, 0.9607844f, 0.8078432f);
            _dirLight1.specularColor = new Vector3(1f, 0.9607844f, 0.8078432f);

            _dirLight2 = new LightEntity();
            _dirLight2.enable = false;
            _dirLight2.direction = new Vector3(0.4545195f, -0.7660444f, 0.4545195f);
            _dirLight2.diffuseColor = new Vector3(0.3231373f, 0.3607844f, 0.3937255f);
            _dirLight2.specularColor = new Vector3(0.3231373f, 0.3607844f, 0.3937255f);

            _dirLight3 = new LightEntity();
            _dirLight3.enable = false;
            _dirLight3.direction = new Vector3(0.7198464f, 0.3420201f, 0.6040227f);
            _dirLight3.diffuseColor = new Vector3(0.9647059f, 0.7607844f, 0.4078432f);
            _dirLight3.specularColor = new Vector3(0f, 0f, 0f);
        }
        public LightEntity DirLight1 {
            get {
                return _dirLight1;
            }
        }
        public LightEntity DirLight2 {
            get {
                return _dirLight2;
            }
        }
        public LightEntity DirLight3 {
            get {
                return _dirLight3;
            }
        }
    }//class DirectionalLightMngr
}//namespace
