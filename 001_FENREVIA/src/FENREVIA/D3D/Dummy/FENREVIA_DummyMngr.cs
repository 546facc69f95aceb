/*
 * Keeps dummy entities in a dictionary keyed by unsigned id. It creates them with a generated id
 * and an optional unique name, finds and removes them by position, id or name, and drives their
 * components each frame. The constructor stores the manager in ZGLOBAL._DummyMngr. Update and
 * PreRender walk every entity's components and restart from the first entity whenever an entity is
 * found released during that walk. Release frees every entity and sets the dictionary to null, so
 * any later member that touches it throws.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FENREVIA.Components.Core;
using FENREVIA.D3D.Entity;


namespace FENREVIA.D3D.Dummy {
    public class DummyMngr {
        /// <summary>
        /// Keyed by UID. GenerateUID never yields 0, and Remove(uint) rejects 0 as an id.
        /// </summary>
        internal Dictionary<uint, DummyEntity> _entities;
        /// <summary>
        /// Highest id handed out by the sequential path of GenerateUID.
        /// </summary>
        internal uint _lastUID;

        /// <summary>
        /// When false, GetUniqueName returns the base name unchanged, so every dummy from Create is
        /// named "Dummy" and names can repeat.
        /// </summary>
        public bool enableUniqueName = false;

        internal DummyMngr() {
            _entities = new Dictionary<uint, DummyEntity>();
            _lastUID = 0;
            ZGLOBAL._DummyMngr = this;
        }
        internal void Release() {
            foreach (KeyValuePair<uint, DummyEntity> pair in _entities) {
                pair.Value.Release();
            }
            _entities.Clear();
            _entities = null;
        }

        public DummyEntity Create(Vector3 position) {
            DummyEntity dummy = new DummyEntity(position);
            dummy._entityUID = GenerateUID();
            // Passes 0 as the skip id because the new dummy is not in the dictionary yet.
            dummy._name = GetUniqueName("Dummy", 0);
            dummy.Update();
            dummy.Refresh(0.0016f);
            // Dictionary.Add throws ArgumentException if this UID is already a key.
            _entities.Add(dummy._entityUID, dummy);
            return dummy;
        }
        /// <summary>
        /// Ids 1 through UInt32.MaxValue-1 come out in sequence. Once the counter reaches MaxValue,
        /// it stays there and every call scans upward from 1 for the first unused key. For example,
        /// with 1 and 2 in use it returns 3. It throws only if no key below MaxValue is free.
        /// </summary>
        uint GenerateUID() {
            if (_lastUID < UInt32.MaxValue) {
                _lastUID++;
                if (_lastUID < UInt32.MaxValue) {
                    return _lastUID;
                }
            }
            for (uint i = 1; i < UInt32.MaxValue; ++i) {
                if (!_entities.ContainsKey(i))
                    return i;
            }
            throw new Exception("DummyMngr.Create | Exceeds text manager maximum collection capacity");
        }

        /// <summary>
        /// Tries pName, then pName1, pName2 and so on, returning the first name no other entity
        /// holds. For example, with "Dummy" and "Dummy1" taken it returns "Dummy2". A nonzero
        /// pSkipMyUID ignores that entity's own name, so an entity keeps its current name instead
        /// of colliding with itself.
        /// </summary>
        internal string GetUniqueName(string pName, uint pSkipMyUID) {
            if (!enableUniqueName)
                return pName;
            int cntr = 0;
            string newName = pName;
            bool nameExist = false;
            while (true) {
                if (cntr > 0) {
                    newName = pName + cntr.ToString();
                }
                nameExist = false;
                foreach (KeyValuePair<uint, DummyEntity> pair in _entities) {
                    if (pair.Value.name == newName) {
                        if (pSkipMyUID > 0) {
                            //skip my own lookup
                            if (pair.Key == pSkipMyUID)
                                continue;
                        }
                        nameExist = true;
                        break;
                    }
                }
                if (!nameExist) {
                    return newName;
                }
                ++cntr;
            }//while
        }

        /// <summary>
        /// Walks the dictionary to the index-th entry in its enumeration order, costing O(n) per
        /// call. Out-of-range indexes give null.
        /// </summary>
        public DummyEntity GetEntity(int index) {
            if (index < 0 || index >= _entities.Count)
                return null;
            int i = 0;
            foreach (KeyValuePair<uint, DummyEntity> pair in _entities) {
                if (i == index)
                    return pair.Value;
                i++;
            }
            return null;
        }

        public DummyEntity GetEntity(uint UID) {
            DummyEntity entity = null;
            if (!_entities.TryGetValue(UID, out entity))
                return null;
            return entity;
        }

        /// <summary>
        /// Returns the first match, since duplicate names are possible when enableUniqueName is
        /// false.
        /// </summary>
        public DummyEntity GetEntity(string name) {
            if (null == name || name == "")
                return null;
            foreach (KeyValuePair<uint, DummyEntity> pair in _entities) {
                if (pair.Value.name == name)
                    return pair.Value;
            }
            return null;
        }

        public bool Remove(int index) {
            if (index < 0 || index >= _entities.Count)
                return false;
            int i = 0;
            foreach (KeyValuePair<uint, DummyEntity> pair in _entities) {
                if (i == index) {
                    pair.Value.Release();
                    // Returning right after the removal keeps the foreach from advancing over the
                    // changed dictionary.
                    _entities.Remove(pair.Key);
                    return true;
                }
                i++;
            }
            return false;
        }

        public bool Remove(uint UID) {
            if (UID == 0)
                return false;
            DummyEntity elem = null;
            // Release runs only for an existing entry. The result reports whether a key was
            // actually removed.
            if (_entities.TryGetValue(UID, out elem))
                elem.Release();
            if (_entities.Remove(UID))
                return true;
            return false;
        }

        public bool Remove(string name) {
            if (null == name || "" == name)
                return false;
            foreach (KeyValuePair<uint, DummyEntity> pair in _entities) {
                if (pair.Value.name == name) {
                    pair.Value.Release();
                    _entities.Remove(pair.Key);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike Release, leaves an empty dictionary the manager can keep using.
        /// </summary>
        public void Clear() {
            foreach (KeyValuePair<uint, DummyEntity> pair in _entities) {
                pair.Value.Release();
            }
            _entities.Clear();
        }
        public int Count {
            get {
                return _entities.Count;
            }
        }

        /// <summary>
        /// Calls OnUpdate on each component with a null second argument. If that entity is marked
        /// released, both loops break and the pass starts again from the first entity, so
        /// components of entities already visited in this pass are called again.
        /// </summary>
        internal void Update(float pElapseTimeMs) {
            bool restart = true;
            while (restart) {
                restart = false;
                foreach (KeyValuePair<uint, DummyEntity> pair in _entities) {
                    if (pair.Value._componentMngr._components.Count > 0) {
                        foreach (KeyValuePair<uint, Component> pairC in pair.Value._componentMngr._components) {
                            pairC.Value.OnUpdate(pElapseTimeMs, null);
                            if (pair.Value._isReleased) {
                                restart = true;
                                break;
                            }
                        }
                    }
                    if (pair.Value._isReleased) {
                        restart = true;
                        break;
                    }
                }//loop-4
            }////while restart
        }

        internal void PreRender(float pElapseTimeMs) {
            // Nothing runs while the 3D manager reports paused.
            if (ZGLOBAL._GameDevice._3DMngr._isPaused)
                return;
            bool restart = true;
            DummyEntity dummy = null;
            while (restart) {
                restart = false;
                foreach (KeyValuePair<uint, DummyEntity> pair in _entities) {
                    dummy = pair.Value;
                    if (dummy._componentMngr._components.Count > 0) {
                        foreach (KeyValuePair<uint, Component> pairC in dummy._componentMngr._components) {
                            pairC.Value.OnPreRender(pElapseTimeMs, null);
                            if (dummy._isReleased) {
                                restart = true;
                                break;
                            }
                        }
                        if (dummy._isReleased) {
                            restart = true;
                            break;
                        }
                    }
                    // Only visible, unreleased dummies are refreshed with the frame's elapsed
                    // time.
                    if (null != dummy && !dummy._isReleased && dummy.visible) {
                        dummy.Refresh(pElapseTimeMs);
                        if (dummy._isReleased) {
                            restart = true;
                            break;
                        }
                    }
                    if (dummy._isReleased) {
                        restart = true;
                        break;
                    }
                    // The updated flag is cleared only for an entity that got through its
                    // components and refresh without being released.
                    pair.Value._isUpdated = false;
                }//loop-4
            }//while restart
        }
    }//class DummyMngr
}//namespace
