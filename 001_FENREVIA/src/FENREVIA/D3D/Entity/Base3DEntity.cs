using Microsoft.Xna.Framework;
using FENREVIA.D3D.Core;

namespace FENREVIA.D3D.Entity
{
    //############################################################################################
    // Base of every 3D entity: position/scale/rotation (degrees) with dirty flags, the T/S/R matrices,
    // world = S x R x T, bounds, and the parent/child relation.
    // Subclasses recompute their world matrix in the three change hooks ZU000000181/182/183.
    // The files call the same members under three vocabularies; the plain and _Pascal names are aliases.
    public class Base3DEntity
    {
        //########################################################################################
        internal uint           ZU000000020 = 0;                    //UID
        internal string         ZU000000065 = "";                   //name
        internal bool           ZU000000106 = false;                //destroyed
        internal EntityType     ZU000000222 = EntityType.Unknown;   //entity type
        internal Vector3        ZU000000035 = Vector3.Zero;         //position (world position for a child)
        internal Vector3        ZU000000003 = Vector3.One;          //scale
        internal Vector3        ZU000000176 = Vector3.Zero;         //rotation in degrees, [0, 360)
        internal Matrix         ZU000000233 = Matrix.Identity;      //translation matrix
        internal Matrix         ZU000000234 = Matrix.Identity;      //scale matrix
        internal Matrix         ZU000000235 = Matrix.Identity;      //rotation matrix
        internal Matrix         ZU000000012 = Matrix.Identity;      //world matrix
        internal bool           ZU000000230 = true;                 //position changed (all dirty until the first update)
        internal bool           ZU000000231 = true;                 //scale changed
        internal bool           ZU000000232 = true;                 //rotation changed
        internal bool           ZU000000022 = true;                 //world (bounds) changed
        internal Vector3        ZU000000023 = new Vector3(-1, -1, -1); //local bound min
        internal Vector3        ZU000000024 = new Vector3(1, 1, 1);    //local bound max
        internal bool           ZU000000019 = true;                 //inside the camera frustum
        internal EntityRelation ZU000000227 = null;                 //parent/child relation

        public bool visible = true;
        public bool enable = true;
        public float TAG0 = 0;
        public float TAG1 = 0;

        //########################################################################################
        internal Base3DEntity()
        {
            ZU000000227 = new EntityRelation();
            ZU000000227.owner = this;
        }

        //########################################################################################
        // change hooks: apply position / scale / rotation change and cascade to the children
        internal virtual void ZU000000181() { ZU000000230 = true; ApplyTransform(); }
        internal virtual void ZU000000182() { ZU000000231 = true; ApplyTransform(); }
        internal virtual void ZU000000183() { ZU000000232 = true; ApplyTransform(); }

        private void ApplyTransform()
        {
            if (ZU000000230) Matrix.CreateTranslation(ref ZU000000035, out ZU000000233);
            if (ZU000000231) Matrix.CreateScale(ref ZU000000003, out ZU000000234);
            if (ZU000000232) Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(ZU000000176.Y), MathHelper.ToRadians(ZU000000176.X), MathHelper.ToRadians(ZU000000176.Z), out ZU000000235);
            ZU000000012 = ZU000000234 * ZU000000235 * ZU000000233;
            ZU000000022 = true;
            if (ZU000000227 != null && ZU000000227.isParent)
            {
                foreach (Base3DEntity child in ZU000000227.children)
                {
                    if (ZU000000230) child.ZU000000181();
                    if (ZU000000232) child.ZU000000183();
                }
            }
            ZU000000230 = ZU000000231 = ZU000000232 = false;
        }

        // recompute everything (managers call it once after creating the entity)
        internal void Update()
        {
            ZU000000230 = ZU000000231 = ZU000000232 = true;
            ZU000000181();
        }
        internal void UpdateRelativesPosition() { ZU000000181(); }
        internal void UpdateRelativesRotation() { ZU000000183(); }

        //########################################################################################
        public virtual void Destroy()
        {
        }

        //########################################################################################
        public EntityRelation Relation { get { return ZU000000227; } }
        public Matrix WorldMatrix { get { return ZU000000012; } }

        //########################################################################################
        public Vector3 Position() { return ZU000000035; }
        public void Position(Vector3 position) { ZU000000035 = position; ZU000000181(); }
        public void Position(float x, float y, float z) { ZU000000035.X = x; ZU000000035.Y = y; ZU000000035.Z = z; ZU000000181(); }
        public float posX { get { return ZU000000035.X; } set { ZU000000035.X = value; ZU000000181(); } }
        public float posY { get { return ZU000000035.Y; } set { ZU000000035.Y = value; ZU000000181(); } }
        public float posZ { get { return ZU000000035.Z; } set { ZU000000035.Z = value; ZU000000181(); } }

        public Vector3 Scale() { return ZU000000003; }
        public void Scale(Vector3 scale) { ZU000000003 = scale; ZU000000182(); }
        public void Scale(float x, float y, float z) { ZU000000003.X = x; ZU000000003.Y = y; ZU000000003.Z = z; ZU000000182(); }
        public float scaleX { get { return ZU000000003.X; } set { ZU000000003.X = value; ZU000000182(); } }
        public float scaleY { get { return ZU000000003.Y; } set { ZU000000003.Y = value; ZU000000182(); } }
        public float scaleZ { get { return ZU000000003.Z; } set { ZU000000003.Z = value; ZU000000182(); } }

        public Vector3 Rotation() { return ZU000000176; }
        public void Rotation(Vector3 rotation) { Rotation(rotation.X, rotation.Y, rotation.Z); }
        public void Rotation(float x, float y, float z) { ZU000000176.X = Wrap360(x); ZU000000176.Y = Wrap360(y); ZU000000176.Z = Wrap360(z); ZU000000183(); }
        public float rotX { get { return ZU000000176.X; } set { ZU000000176.X = Wrap360(value); ZU000000183(); } }
        public float rotY { get { return ZU000000176.Y; } set { ZU000000176.Y = Wrap360(value); ZU000000183(); } }
        public float rotZ { get { return ZU000000176.Z; } set { ZU000000176.Z = Wrap360(value); ZU000000183(); } }

        private static float Wrap360(float degrees)
        {
            degrees %= 360f;
            if (degrees < 0) degrees += 360f;
            return degrees;
        }

        //########################################################################################
        // the same members under the plain names (DummyEntity, EntityRelation, components)
        internal ref uint uid => ref ZU000000020;
        internal ref uint uniqueID => ref ZU000000020;
        internal ref string nameTag => ref ZU000000065;
        internal ref bool _destroyed => ref ZU000000106;
        internal ref EntityType type => ref ZU000000222;
        internal ref EntityType EntityType => ref ZU000000222;
        internal ref Vector3 localPos => ref ZU000000035;
        internal ref Vector3 localScale => ref ZU000000003;
        internal ref Vector3 scale => ref ZU000000003;
        internal ref Vector3 localAngle => ref ZU000000176;
        internal ref Matrix translationMatrix => ref ZU000000233;
        internal ref Matrix scaleMatrix => ref ZU000000234;
        internal ref Matrix rotationMatrix => ref ZU000000235;
        internal ref Matrix cummulatedTRS => ref ZU000000012;
        internal ref bool recalcPos => ref ZU000000230;
        internal ref bool positionChanged => ref ZU000000230;
        internal ref bool recalcScale => ref ZU000000231;
        internal ref bool recalcRot => ref ZU000000232;
        internal ref bool rotationChanged => ref ZU000000232;
        internal ref bool wordViewInvert => ref ZU000000022;
        internal ref Vector3 minCoef => ref ZU000000023;
        internal ref Vector3 maxCoef => ref ZU000000024;
        internal ref EntityRelation relation => ref ZU000000227;
        // DummyMngr's names
        internal ref uint _entityUID => ref ZU000000020;
        internal ref string _name => ref ZU000000065;
        internal ref bool _isReleased => ref ZU000000106;
        internal ref bool _isUpdated => ref ZU000000022;

        // the same members under the _Pascal names (BillboardEntity, component manager)
        internal ref uint _UID => ref ZU000000020;
        internal ref string _Name => ref ZU000000065;
        internal ref bool _CleanedUp => ref ZU000000106;
        internal ref EntityType _EntityType => ref ZU000000222;
        internal ref Vector3 _Position => ref ZU000000035;
        internal ref Vector3 _Scaling => ref ZU000000003;
        internal ref Vector3 _Rotation => ref ZU000000176;
        internal ref Matrix _MatToTranslate => ref ZU000000233;
        internal ref Matrix _MatToScale => ref ZU000000234;
        internal ref Matrix _MatToRotate => ref ZU000000235;
        internal ref Matrix _WorldTransformMatrix => ref ZU000000012;
        internal ref bool _IsTransSpatial => ref ZU000000230;
        internal ref bool _IsScaleTransSpatial => ref ZU000000231;
        internal ref bool _IsRotationTransSpatial => ref ZU000000232;
        internal ref bool _IsWordTransformMatrixSet => ref ZU000000022;
        internal ref Vector3 _LocalBoundingBoxMin => ref ZU000000023;
        internal ref Vector3 _LocalBoundingBoxMax => ref ZU000000024;
        internal ref EntityRelation _ParentRelationship => ref ZU000000227;
    }
}
