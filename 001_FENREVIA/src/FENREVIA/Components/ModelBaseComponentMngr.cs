/*
 * Keeps one entity's components in a dictionary keyed by UID. AddComponent checks each component,
 * assigns a UID, hands it the shared map and wires it to the entity according to its type. Removal
 * goes through the component's own Destroy, which edits that shared map. The entity drives
 * per-frame work through _UpdateComponents and _StartComponents, and Clear and Dispose run
 * OnDestroy on every entry before emptying the map.
 */
using System;
using System.Collections.Generic;

using FENREVIA.D3D.Entity;
using FENREVIA.Components;
using FENREVIA.Helper;

namespace FENREVIA.Components
{
    public class ModelBaseComponentMngr
    {
        internal Base3DEntity _hEntity = null;
        /// <summary>
        /// Highest UID handed out so far; it only grows, and freed UIDs are reused only by the scan
        /// in _GetNextUID.
        /// </summary>
        private uint _mLargestUID = 0;								
        internal Dictionary<uint, Component> _mComponentMap = null;	

        private bool _mDisposed = false;

        internal ModelBaseComponentMngr(Base3DEntity pEntity)
        {
            _hEntity = pEntity;
            _mComponentMap = new Dictionary<uint, Component>();
        }

        /// <summary>
        /// Clear must run before the disposed flag is set, because Clear returns early once
        /// disposed; repeated calls do nothing.
        /// </summary>
        internal void Dispose()
        {
            if (_mDisposed) return;

            Clear();

            _hEntity = null;

            _mComponentMap.Clear();
            _mComponentMap = null;

            _mDisposed = true;
        }

        /// <summary>
        /// Null components and already-registered ones (nonzero UID) are rejected. Rotation and
        /// GrowShrink are refused when the entity's type name is Line or Trail. CollisionBounding
        /// and ChildEntity reach the final throw.
        /// </summary>
        public Component AddComponent(Component component)
        {
            if (component == null)
                throw new Exception("ModelBaseComponentMngr : RegisterComponent : Compnent is null");
            if (component.RegisteredUID != 0)
                throw new Exception("ModelBaseComponentMngr : RegisterComponent : Compnent already registered");

            string sEntType = "";

            if (component.ComponentType == ComponentType.Rotation)
            {
                sEntType = Helper.String.EntityTypeToName(_hEntity._EntityType);
                if ((sEntType == "Line") || (sEntType == "Trail"))
                {
                    throw new Exception(sEntType + " entity : is not compatible with Rotation component.");
                }

                component._CompUID = _GetNextUID();
                component._PtrManagerComponentMap = _mComponentMap;
                (component as RotationComponent)._hEntity = _hEntity;

                _mComponentMap.Add(component._CompUID, component);

                return component;
            }
            else if (component.ComponentType == ComponentType.GrowShrink)
            {
                sEntType = Helper.String.EntityTypeToName(_hEntity._EntityType);
                if ((sEntType == "Line") || (sEntType == "Trail"))
                {
                    throw new Exception(sEntType + " entity : is not compatible with GrowShrink component.");
                }

                component._CompUID = _GetNextUID();
                component._PtrManagerComponentMap = _mComponentMap;

                (component as GrowShrinkComponent)._hEntity = _hEntity;
                (component as GrowShrinkComponent)._Initialize();

                _mComponentMap.Add(component._CompUID, component);
                return component;
            }
            else if (component.ComponentType == ComponentType.FrustumCulling)
            {
                // The culling component is initialized with the entity's bounds as they are at the
                // moment it is added.
                component._CompUID = _GetNextUID();
                component._PtrManagerComponentMap = _mComponentMap;

                (component as FrustumCullingComponent).ownerEntity = _hEntity;
                (component as FrustumCullingComponent)._Initialize(_hEntity._LowBound, _hEntity._HighBound);

                _mComponentMap.Add(component._CompUID, component);
                return component;
            }
            else if (component.ComponentType == ComponentType.Custom)
            {
                component._CompUID = _GetNextUID();
                component._PtrManagerComponentMap = _mComponentMap;

                _mComponentMap.Add(component._CompUID, component);
                return component;
            }


            throw new Exception("ModelBaseComponentMngr : RegisterComponent : Not compatible model base compnent");
        }

        /// <summary>
        /// The counter returns 1, 2, 3 and so on, so 0 and UInt32.MaxValue are never handed out.
        /// For example, after adding 1, 2 and 3 and removing 2, the next UID is 4. UID 2 comes back
        /// only once the counter saturates and the scan for the lowest free key takes over.
        /// </summary>
        private uint _GetNextUID()
        {
            // try incremental numbering
            if (_mLargestUID < UInt32.MaxValue)
            {
                _mLargestUID++;

                // If the increment lands on MaxValue, control falls through to the scan. The
                // counter then stays at MaxValue, so every later call goes straight to the scan.
                if (_mLargestUID < UInt32.MaxValue)
                    return _mLargestUID;
            }

            // Attempt see if any container Id becomes available for use
            for (uint i = 1; i < UInt32.MaxValue; i++)
            {
                if (!_mComponentMap.ContainsKey(i))    // check id availability
                    return i;
            }

            throw new Exception("ModelBaseComponentMngr : Component Registering | Exceeds component manager maximum collection capacity");
        }

        /// <summary>
        /// Returns null when the UID is absent or the stored component has a different type.
        /// Otherwise the component is returned as object.
        /// </summary>
        public object GetComponent(ComponentType pCompType, uint pUID)
        {
            Component _tmpObj;
            if (!_mComponentMap.TryGetValue(pUID, out _tmpObj)) return null;
            if (_tmpObj.ComponentType != pCompType) return null;

            if ((pCompType == ComponentType.Rotation) && (_tmpObj.ComponentType != ComponentType.Rotation))
            {
                throw new Exception("GetComponent ID : " + pUID + " : Not a Rotation component type!");
            }

            if (_tmpObj.ComponentType == ComponentType.Rotation)
                return _tmpObj as RotationComponent;

            return _tmpObj;
        }

        /// <summary>
        /// Ownership is checked against this manager's entity by ID for built-in types and by map
        /// identity for Custom. Unowned, unregistered or unknown-type components return false
        /// without change.
        /// </summary>
        public bool RemoveComponent(Component component)
        {
            if ((component == null) || (component.RegisteredUID == 0)) return false;
            
            Component _tmpObj;

            if (component.ComponentType == ComponentType.Rotation)
            {
                if (((RotationComponent)component)._hEntity.ID !=
                    _hEntity.ID) return false;
                if (!_mComponentMap.TryGetValue(component.RegisteredUID, out _tmpObj)) return false;

                component.Destroy();

                return true;
            }
            else if (component.ComponentType == ComponentType.FrustumCulling)
            {
                if (((FrustumCullingComponent)component).ownerEntity.ID !=
                    _hEntity.ID) return false;
                if (!_mComponentMap.TryGetValue(component.RegisteredUID, out _tmpObj)) return false;

                component.Destroy();

                return true;
            }
            else if (component.ComponentType == ComponentType.GrowShrink)
            {
                if (((GrowShrinkComponent)component)._hEntity.ID !=
                    _hEntity.ID) return false;
                if (!_mComponentMap.TryGetValue(component.RegisteredUID, out _tmpObj)) return false;

                component.Destroy();

                return true;
            }
            else if (component.ComponentType == ComponentType.Custom)
            {
                if (component._PtrManagerComponentMap !=
                    _mComponentMap) return false;
                if (!_mComponentMap.TryGetValue(component.RegisteredUID, out _tmpObj)) return false;

                component.Destroy();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Components keep their nonzero UID and map reference here, so AddComponent will reject
        /// them afterwards.
        /// </summary>
        public void Clear()
        {
            if (_mDisposed) return;

            foreach (KeyValuePair<uint, Component> kvp in _mComponentMap)
                kvp.Value.OnDestroy();

            _mComponentMap.Clear();
        }

        /// <summary>
        /// Hooks must not add or remove components during this loop, since changing a Dictionary
        /// while enumerating it throws InvalidOperationException.
        /// </summary>
        internal void _UpdateComponents(float elapseMs)
        {
            foreach (KeyValuePair<uint, Component> kvp in _mComponentMap)
                kvp.Value.OnUpdate(elapseMs, null);
        }

        /// <summary>
        /// Despite the name, this forwards to each component's OnPreRender with a null tag.
        /// </summary>
        internal void _StartComponents(float elapseMs)
        {
            foreach (KeyValuePair<uint, Component> kvp in _mComponentMap)
                kvp.Value.OnPreRender(elapseMs, null);
        }
    }
}
