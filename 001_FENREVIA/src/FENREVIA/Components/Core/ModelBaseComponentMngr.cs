/*
 * Keeps the components attached to one 3D entity in a dictionary keyed by a nonzero uint UID.
 * AddComponent checks the component, gives it a UID, and links it to the same dictionary and, for
 * built-in kinds, to the entity. Removal goes through Component.Destroy, which takes the component
 * out of that shared dictionary. Update and PreRender pass over every component and always run a
 * frustum culling component last in each pass. After Destroy the manager is inert: lookups return
 * null and Clear returns at once.
 */
using FENREVIA.Helper;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.D3D.Entity;
using System.Collections.Generic;
using FENREVIA.D3D.Core;


namespace FENREVIA.Components.Core
{
    /// <summary>
    /// Component manager
    /// </summary>
    public class ModelBaseComponentMngr
    {
        /// <summary>
        /// The owning entity; AddComponent gives it to built-in component kinds, and
        /// RemoveComponent compares its ZU000000020 with the component's entity's.
        /// </summary>
        internal Base3DEntity                   _hEntity;
        /// <summary>
        /// Guards Clear and the UID lookup; Destroy sets it to null, so those methods must test
        /// _destroyed before locking.
        /// </summary>
        private object                      _lock      = null;
        /// <summary>
        /// Starts at 0, so the first UID issued is 1; 0 stays reserved to mean "not registered".
        /// </summary>
        private uint                        _lastUID = 0;
        /// <summary>
        /// Each registered component keeps a reference to this same dictionary as its _owner, so
        /// Component.Destroy can remove itself without going through the manager.
        /// </summary>
        internal Dictionary<uint, Component>      _components = null;
        private bool                        _destroyed = false; // true when destroyed 
        // the same collection and destructor under the names the 3D entities and their managers use
        internal ref Dictionary<uint, Component> _Collection => ref _components;
        internal ref Dictionary<uint, Component> componentsList => ref _components;
        internal ref Dictionary<uint, Component> items => ref _components;
        /// <summary>
        /// Every alias forwards to Destroy, so calling several of them, or one of them twice, is
        /// harmless.
        /// </summary>
        internal void Release() { Destroy(); }
        internal void CleanUp() { Destroy(); }
        internal void _CleanUp() { Destroy(); }
        /// <summary>
        /// The entity must not be null, because AddComponent reads ZU000000222, ZU000000023 and
        /// ZU000000024 from it.
        /// </summary>
        internal ModelBaseComponentMngr(Base3DEntity pEntity)
        {
            _lock = new object();
            _hEntity = pEntity;
            _components = new Dictionary<uint, Component>();
        }
        internal void Destroy()
        {
            if (_destroyed)
                return;
            // Clear must run while _components and _lock still exist, because it locks, enumerates
            // the dictionary and calls OnDestroy on each component.
            Clear();
            _hEntity = null;
            if (_components != null)
            {
                _components.Clear();
                _components = null;
            }
            _lock = null;
            _destroyed = true;
        }
        /// <summary>
        /// Add the component
        /// </summary>
        /// <param name="component">The component</param>
		/// <returns>Returns the component itself</returns>
        public Component AddComponent(Component component)
        {
            if (component == null)
                throw new Exception("ModelBaseComponentMngr : RegisterComponent : Compnent is null");
            // A nonzero UID means the component already sits in some manager; adding it a second
            // time is refused instead of giving it a second key.
            if (component._registeredUID != 0)
                throw new Exception("ModelBaseComponentMngr : RegisterComponent : Compnent already registered");
            string value = "";
            // Rotation, MoveBackAndForth, MoveToPaths and GrowShrink all refuse an entity whose
            // ZU000000222 maps to the name "Line" or "Trail", and the message names that kind.
            if (component._componentType == ComponentType.Rotation)
            {
                value = Helper.String.EntityTypeToName(_hEntity.ZU000000222);
                if (value == "Line" || value == "Trail")
                    throw new Exception(value + " entity : is not compatible with Rotation component.");
                // The UID and owner are set before the insert, so the component can already remove
                // itself through Destroy once it is in the dictionary.
                component._registeredUID = NextUID();
                component._owner = _components;
                ((RotationComponent)component)._hEntity = _hEntity;
                _components.Add(component._registeredUID, component);
                return component;
            }
            else if (component._componentType == ComponentType.MoveBackAndForth)
            {
                value = Helper.String.EntityTypeToName(_hEntity.ZU000000222);
                if (value == "Line" || value == "Trail")
                    throw new Exception(value + " entity : is not compatible with MoveBackAndForth component.");
                component._registeredUID = NextUID();
                component._owner = _components;
                ((MoveBackAndForth)component)._hEntity = _hEntity;
                _components.Add(component._registeredUID, component);
                return component;
            }
            else if (component._componentType == ComponentType.MoveToPaths)
            {
                value = Helper.String.EntityTypeToName(_hEntity.ZU000000222);
                if (value == "Line" || value == "Trail")
                    throw new Exception(value + " entity : is not compatible with MoveToPaths component.");
                component._registeredUID = NextUID();
                component._owner = _components;
                ((MoveToPaths)component)._hEntity = _hEntity;
                _components.Add(component._registeredUID, component);
                return component;
            }
            else if (component._componentType == ComponentType.GrowShrink)
            {
                value = Helper.String.EntityTypeToName(_hEntity.ZU000000222);
                if (value == "Line" || value == "Trail")
                    throw new Exception(value + " entity : is not compatible with GrowShrink component.");
                component._registeredUID = NextUID();
                component._owner = _components;
                ((GrowShrinkComponent)component)._hEntity = _hEntity;
                ((GrowShrinkComponent)component).Initialize();
                _components.Add(component._registeredUID, component);
                return component;
            }              
            else if (component._componentType == ComponentType.FrustumCulling)
            {
                // Frustum culling skips the Line/Trail check; its bounds are seeded from the
                // entity's ZU000000023 and ZU000000024 as min and max.
                component._registeredUID = NextUID();
                component._owner = _components;
                ((FrustumCullingComponent)component)._hEntity = _hEntity;
                ((FrustumCullingComponent)component)._Initialize(_hEntity.ZU000000023, _hEntity.ZU000000024);
                _components.Add(component._registeredUID, component);
                return component;
            }
            else if (component._componentType == ComponentType.Custom)
            {
                // Custom components get only a UID and an owner, with no entity reference;
                // RemoveComponent identifies them by that owner.
                component._registeredUID = NextUID();
                component._owner = _components;
                _components.Add(component._registeredUID, component);
                return component;
            }
            else
                throw new Exception("ModelBaseComponentMngr : RegisterComponent : Not compatible model base compnent");
        }
        /// <summary>
        /// Normal calls return 1, 2, 3 and so on. When _lastUID reaches uint.MaxValue - 1, the next
        /// increment gives MaxValue, which is never issued. From then on every call scans upward
        /// from 1 and returns the lowest key not in use. The result is never 0 or uint.MaxValue.
        /// The exception comes only when every key from 1 to MaxValue - 1 is taken.
        /// </summary>
        private uint NextUID()
        {
            if(_lastUID < uint.MaxValue)
            {
                _lastUID++;
                if (_lastUID < uint.MaxValue)
                    return _lastUID;
            }
            for(uint i = 1; i < uint.MaxValue; i++)
            {
                if(_components.ContainsKey(i) == false)
                    return i;
            }
            throw new Exception("ModelBaseComponentMngr : Component Registering | Exceeds component manager maximum collection capacity");
        }
        /// <summary>
        /// Returns the first component of given Template specifier. To get all components use the GetComponentList method.
        /// </summary>
        /// <typeparam name="T">The Tempalte type specifier</typeparam>
        /// <returns>The component or null if there is not any</returns>        
        public T GetComponent<T>() where T : Component
        {
            if (_destroyed)
                return default(T);
            // The match is on the exact runtime type, so a subclass of T is not returned. Which of
            // several equal-typed components counts as "first" follows Dictionary enumeration
            // order.
            foreach (KeyValuePair<uint, Component> kp in _components)
            {
                if (kp.Value.GetType() == typeof(T))
                    return (kp.Value as T);
            }
            return default(T);
        }
        /// <summary>
        /// The unique id specifier is required if the entity has multiple components of the same type that you are looking for
        /// </summary>
        /// <typeparam name="T">The component type</typeparam>
        /// <param name="pUID">The unique id - RegisteredUID</param>
        /// <returns>The component or null if there is not any</returns>        
        public T GetComponent<T>(uint pUID) where T : Component
        {
            if (_destroyed)
                return default(T);
            T result = default(T);
            lock (_lock)
            {
                // The component is returned only when both the key and the exact type match, so a
                // valid UID asked for with the wrong T gives null.
                foreach (KeyValuePair<uint, Component> kp in _components)
                {
                    if (kp.Key == pUID && kp.Value.GetType() == typeof(T))
                    {
                        result = kp.Value as T;
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Removes the component
        /// </summary>
        /// <returns>Returns true if done</returns>
        public bool RemoveComponent(Component component)
        {
            // Null and unregistered (UID 0) components are refused before any cast.
            if (component == null || component._registeredUID == 0)
                return false;
            Component gameComponent;
            if (component._componentType == ComponentType.Rotation)
            {
                // Built-in kinds count as owned when their entity's ZU000000020 equals this
                // manager's entity's, so a component from another entity returns false.
                if (((RotationComponent)component)._hEntity.ZU000000020 != this._hEntity.ZU000000020)
                    return false;
                if (!_components.TryGetValue(component._registeredUID, out gameComponent))
                    return false;
                // Destroy removes the key from the owner dictionary, resets the UID to 0 and then
                // calls OnDestroy, so the same instance could be registered again.
                component.Destroy();
                return true;
            }
            else if (component._componentType == ComponentType.MoveBackAndForth)
            {
                if (((MoveBackAndForth)component)._hEntity.ZU000000020 != this._hEntity.ZU000000020)
                    return false;
                if (!_components.TryGetValue(component._registeredUID, out gameComponent))
                    return false;
                component.Destroy();
                return true;
            }
            else if (component._componentType == ComponentType.MoveToPaths)
            {
                if (((MoveToPaths)component)._hEntity.ZU000000020 != this._hEntity.ZU000000020)
                    return false;
                if (!_components.TryGetValue(component._registeredUID, out gameComponent))
                    return false;
                component.Destroy();
                return true;
            }
            else if (component._componentType == ComponentType.FrustumCulling)
            {
                if (((FrustumCullingComponent)component)._hEntity.ZU000000020 != this._hEntity.ZU000000020)
                    return false;
                if (!_components.TryGetValue(component._registeredUID, out gameComponent))
                    return false;
                component.Destroy();
                return true;
            }
            else if (component._componentType == ComponentType.GrowShrink)
            {
                if (((GrowShrinkComponent)component)._hEntity.ZU000000020 != this._hEntity.ZU000000020)
                    return false;
                if (!_components.TryGetValue(component._registeredUID, out gameComponent))
                    return false;
                component.Destroy();
                return true;
            }
            else if (component._componentType == ComponentType.Custom)
            {
                // Custom components have no entity, so ownership is checked by reference equality
                // of the owner dictionary.
                if (component._owner != _components)
                    return false;
                if (!_components.TryGetValue(component._registeredUID, out gameComponent))
                    return false;
                component.Destroy();
                return true;
            }
            // Unknown component kinds are never removed.
            return false;
        }
        /// <summary>
        /// Removes all components
        /// </summary>
        public void Clear()
        {
            if (_destroyed)
                return;
            lock(_lock)
            {
                // Only OnDestroy runs for each component here, and the dictionary is emptied after
                // the loop, because removing entries while enumerating would make the foreach
                // throw.
                foreach (KeyValuePair<uint, Component> kp in _components)
                {
                    kp.Value.OnDestroy();
                }
                _components.Clear();
            }
        }
        internal void Update(float elapseMs)
        {
            // A frustum culling component is held back and updated after all others, so visibility
            // work sees this pass's changes from the other components; every hook gets a null tag.
            FrustumCullingComponent componentFrustumCulling = null;
            foreach (KeyValuePair<uint, Component> kp in _components)
            {
                if (kp.Value.ComponentType == ComponentType.FrustumCulling)
                {
                    componentFrustumCulling = kp.Value as FrustumCullingComponent;
                    continue;
                }
                kp.Value.OnUpdate(elapseMs, null);
            }
            if (componentFrustumCulling != null)
                componentFrustumCulling.OnUpdate(elapseMs, null);
        }
        internal void PreRender(float elapseMs)
        {
            // Same deferral as Update: the frustum culling component's PreRender, which writes the
            // entity's visibility flag, runs after all other components.
            FrustumCullingComponent componentFrustumCulling = null;
            foreach (KeyValuePair<uint, Component> kp in _components)
            {
                if (kp.Value.ComponentType == ComponentType.FrustumCulling)
                {
                    componentFrustumCulling = kp.Value as FrustumCullingComponent;
                    continue;
                }
                kp.Value.OnPreRender(elapseMs, null);
            }
            if (componentFrustumCulling != null)
                componentFrustumCulling.OnPreRender(elapseMs, null);
        }
    }
    /// <summary>
    /// Base for all attachable components. A UID of 0 means unregistered, and _owner is the
    /// manager's dictionary while registered.
    /// </summary>
    public class Component
    {
        /// <summary>
        /// Returns the unique identity id of this instance (RegisteredUID)
        /// </summary>
        public uint RegisteredUID
        {
            get { return _registeredUID; }
        }
        /// <summary>
        /// Returns the component type
        /// </summary>
        public ComponentType ComponentType
        { get { return _componentType; } }
        /// <summary>
        /// Internal setter for the kind that AddComponent and RemoveComponent branch on; the
        /// default is FrustumCulling until it is set.
        /// </summary>
        internal ComponentType Type { get { return _componentType; } set { _componentType = value; } }
        /// <summary>
        /// Destroys the instance and cleans all resources
        /// </summary>
        public void Destroy() 
        {
            // The key is removed using the current UID before that UID is reset to 0. The
            // component must be registered, since _owner is dereferenced.
            _owner.Remove(_registeredUID);
            _owner = null;
            _registeredUID = 0;
            this.OnDestroy();
        }
        /// <summary>
        /// Default hooks do nothing; the manager calls them once per Update or PreRender pass with
        /// a null tag.
        /// </summary>
        internal virtual void OnUpdate(float elapseMs, object objTag)
        {

        }
        internal virtual void OnPreRender(float elapseMs, object objTag)
        {

        }
        internal virtual void OnDestroy() 
        {

        }
        internal ComponentType                          _componentType = ComponentType.FrustumCulling;
        internal uint                                   _registeredUID = 0;
        internal Dictionary<uint, Component>            _owner;        
    }
}
