/*
 * Keeps named line entities, each a single coloured segment, keyed by the ID the 3D line renderer
 * gives its vertex batch. Create registers the segment with ZGLOBAL._LineRenderer and stores the
 * entity. The Remove overloads and Clear release the entity, unregister its batch from the
 * renderer and drop it from the dictionary. Lookups and removals can go by enumeration position,
 * by ID or by name.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FENREVIA.D3D.Line {
    public class LineMngr {
        internal Dictionary<uint, LineEntity> _entities;
        internal uint _lastUID = 0;
        internal object _entitiesLock;
        /// <summary>
        /// When false, names are stored as given and may repeat. When true, Create appends a
        /// counter to make each name distinct.
        /// </summary>
        public bool enableUniqueName = false;

        internal LineMngr() {
            _entities = new Dictionary<uint, LineEntity>();
            _entitiesLock = new object();
            _lastUID = 0;
            ZGLOBAL._LineEntMngr = this;
        }

        /// <summary>
        /// Releases each entity and then nulls the dictionary and the lock object, so no other
        /// member may be called afterwards.
        /// </summary>
        internal void Release() {
            foreach (KeyValuePair<uint, LineEntity> pair in _entities) {
                pair.Value.Release();
            }
            _entities.Clear();
            _entities = null;
            _entitiesLock = null;
        }

        /// <summary>
        /// The entity's key is whatever AddLines returns, and that is 0 when the renderer is
        /// disabled. The batch holds one segment with the same colour at both ends.
        /// </summary>
        public LineEntity Create(Microsoft.Xna.Framework.Vector3 start, Microsoft.Xna.Framework.Vector3 end, Microsoft.Xna.Framework.Color color, string entityName) {
            LineEntity line = new LineEntity();
            line._entityUID = 0;
            line._name = GetUniqueName(entityName, 0);
            line._start = start;
            line._end = end;
            line._color = color;
            line._needsUpdate = true;
            line._isReleased = false;
            line._vpcList.lines = new SLineVPC[1];
            line._vpcList.lines[0] = new SLineVPC();
            line._vpcList.lines[0].Start.Position = start;
            line._vpcList.lines[0].Start.Color = color;
            line._vpcList.lines[0].End.Position = end;
            line._vpcList.lines[0].End.Color = color;
            line._vpcList._UID = ZGLOBAL._LineRenderer.AddLines(line._vpcList);
            line._entityUID = line._vpcList._UID;
            lock (_entitiesLock) {
                _entities.Add(line._entityUID, line);
            }
            return line;
        }

        /// <summary>
        /// Tries pName, then pName followed by 1, 2 and so on, until no entity other than the one
        /// with ID pSkipMyUID uses the name; a pSkipMyUID of 0 skips no entity. For example, if
        /// "axis" and "axis1" are taken, the result is "axis2". The lock is taken once per attempt,
        /// not for the whole search.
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
                lock (_entitiesLock) {
                    foreach (KeyValuePair<uint, LineEntity> pair in _entities) {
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
                }
                if (!nameExist) {
                    return newName;
                }
                ++cntr;
            }//while
        }

        /// <summary>
        /// The index is a position in dictionary enumeration order, which is not guaranteed to
        /// match creation order once entries have been removed. The count check runs outside the
        /// lock.
        /// </summary>
        public LineEntity GetEntity(int index) {
            if (index < 0 || index >= _entities.Count)
                return null;
            int i = 0;
            lock (_entitiesLock) {
                foreach (KeyValuePair<uint, LineEntity> pair in _entities) {
                    if (i == index)
                        return pair.Value;
                    i++;
                }
            }
            return null;
        }

        public LineEntity GetEntity(uint UID) {
            LineEntity entity = null;
            lock (_entitiesLock) {
                if (!_entities.TryGetValue(UID, out entity))
                    return null;
            }
            return entity;
        }

        public LineEntity GetEntity(string name) {
            if (null == name || name == "")
                return null;
            lock (_entitiesLock) {
                foreach (KeyValuePair<uint, LineEntity> pair in _entities) {
                    if (pair.Value.name == name)
                        return pair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// The matched entity is released, its batch is removed from the renderer and its vpc list
        /// is dropped. The method returns as soon as the entry is removed, so the enumerator is
        /// never advanced over the changed dictionary.
        /// </summary>
        public bool Remove(int index) {
            if (index < 0 || index >= _entities.Count)
                return false;
            int i = 0;
            if (_entities.Count <= 0)
                return false;
            lock (_entitiesLock) {
                foreach (KeyValuePair<uint, LineEntity> pair in _entities) {
                    if (i == index) {
                        pair.Value.Release();
                        if (pair.Value._vpcList._UID > 0) {
                            ZGLOBAL._LineRenderer.RemoveLines(pair.Value._vpcList._UID);
                            pair.Value._vpcList.lines = null;
                            pair.Value._vpcList = null;
                        }
                        _entities.Remove(pair.Key);
                        return true;
                    }
                    i++;
                }
            }
            return false;
        }


        /// <summary>
        /// Release runs under the lock and the renderer removal runs outside it. The result is true
        /// only if the final dictionary removal finds the ID.
        /// </summary>
        public bool Remove(uint UID) {
            if (UID == 0 || _entities.Count <= 0)
                return false;
            LineEntity elem = null;
            lock (_entitiesLock) {
                if (_entities.TryGetValue(UID, out elem))
                    elem.Release();
            }
            if (null != elem && elem._vpcList._UID > 0) {
                ZGLOBAL._LineRenderer.RemoveLines(elem._vpcList._UID);
                elem._vpcList.lines = null;
                elem._vpcList = null;
            }
            lock (_entitiesLock) {
                if (_entities.Remove(UID))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only the first entity with the given name is removed, because names may repeat when
        /// enableUniqueName is false.
        /// </summary>
        public bool Remove(string name) {
            if (null == name || "" == name || _entities.Count <= 0)
                return false;
            lock (_entitiesLock) {
                foreach (KeyValuePair<uint, LineEntity> pair in _entities) {
                    if (pair.Value.name == name) {
                        pair.Value.Release();
                        if (pair.Value._vpcList._UID > 0) {
                            ZGLOBAL._LineRenderer.RemoveLines(pair.Value._vpcList._UID);
                            pair.Value._vpcList.lines = null;
                            pair.Value._vpcList = null;
                        }
                        _entities.Remove(pair.Key);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// All work happens under one lock, and each entity's batch is removed from the renderer
        /// before the entity is released. The dictionary is emptied but kept, so the manager stays
        /// usable afterwards.
        /// </summary>
        public void Clear() {
            lock (_entitiesLock) {
                foreach (KeyValuePair<uint, LineEntity> pair in _entities) {
                    if (pair.Value._vpcList._UID > 0) {
                        ZGLOBAL._LineRenderer.RemoveLines(pair.Value._vpcList._UID);
                        pair.Value._vpcList.lines = null;
                        pair.Value._vpcList = null;
                    }
                    pair.Value.Release();
                }
                _entities.Clear();
            }
        }
        public int Count {
            get {
                lock (_entitiesLock) {
                    return _entities.Count;
                }
            }
        }
    }//class
}//namespace
