/*
 * Base type for components held by a per-entity manager: it carries the type tag, the
 * manager-assigned UID and a reference to the manager's map. Destroy unregisters the component
 * through that map and then runs the OnDestroy hook that subclasses override, alongside OnUpdate
 * and OnPreRender.
 */
using System.Collections.Generic;

using FENREVIA.D3D.Entity;

namespace FENREVIA.Components
{
    public class Component
    {
        internal ComponentType _CompType = ComponentType.FrustumCulling;

        /// <summary>
        /// Zero means not registered; the manager only ever assigns nonzero values.
        /// </summary>
        internal uint _CompUID = 0;    
        public uint RegisteredUID
        {
            get
            {
                return _CompUID;
            }
        }

        /// <summary>
        /// This is the same dictionary instance the manager owns, so Destroy can remove its own
        /// entry. Destroy therefore expects the component to have been added first.
        /// </summary>
        internal Dictionary<uint, Component> _PtrManagerComponentMap;	
        
        public ComponentType ComponentType
        {
            get
            {
                return _CompType;
            }
        }

        public void Destroy()
        {
            _PtrManagerComponentMap.Remove(_CompUID);

            _PtrManagerComponentMap = null;
            _CompUID = 0;

            OnDestroy();
        }

        internal virtual void OnUpdate(float elapseMs, object objTag) { }
        internal virtual void OnPreRender(float elapseMs, object objTag) { }
        internal virtual void OnDestroy() { }
    }

    public enum ComponentType
    {
        FrustumCulling = 0,
        CollisionBounding = 1,
        Rotation = 2,
        RotateAround = 3,
        ChildEntity = 4,
        GrowShrink = 5,
        Custom = 6
    }
}
