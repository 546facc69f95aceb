/*
 * Wraps the framework touch panel. Update takes a snapshot of the current touches once per frame,
 * and the public methods look touches up in that snapshot by index or by touch ID. TouchEntity
 * lets a caller follow one finger across frames: create it from an index, then pass it by
 * reference to UpdateTouchEntity each frame, which refreshes it by matching ID or marks it no
 * longer alive. The constructor reads the panel capabilities once and registers the instance in
 * ZGLOBAL._Touch, and Shutdown, also run by the finalizer, removes it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;


namespace FENREVIA.IO
{
    // Entity to handle Touch
    public struct TouchEntity
    {
        public int ID;
        public bool isAlive;
        public Vector2 position;
        public float pressure;
        public TouchLocationState state;

        /// <summary>
        /// Builds an entity for a touch ID that is not yet alive; callers fill in the rest from a
        /// touch location.
        /// </summary>
        public TouchEntity(int pID)
        {
            ID = pID;
            isAlive = false;
            position = new Vector2();
            pressure = 0;
            state = new TouchLocationState();
        }
    }


    public class Touch
    {
        #region Internal Variables

        internal bool _initialized;
        internal bool _disposed;

        internal TouchCollection _TouchStates;

        internal Microsoft.Xna.Framework.Input.Touch.TouchPanelCapabilities _capabilities;

        #endregion

        #region Constructors

        internal Touch()
        {
            // Capabilities are read only here, so IsConnected and MaximumTouchCount reflect the
            // panel as it was at construction.
            _capabilities = TouchPanel.GetCapabilities();
            _initialized = false;
            _disposed = false;

            // Register Global
            ZGLOBAL._Touch = this;
        }

        ~Touch()
        {
            Shutdown();
        }

        #endregion

        #region Internal Methods

        internal void Shutdown()
        {
            if (!_disposed)
            {
                ZGLOBAL._Touch = null;

                _initialized = false;

                _disposed = true;
            }
        }

        internal void Initialize()
        {
            _initialized = true;
            _disposed = false;
        }

        /// <summary>
        /// Replaces the snapshot on each call. Every lookup below reads only the last snapshot, so
        /// its results stay the same until the next Update.
        /// </summary>
        internal void Update()
        {
            _TouchStates = TouchPanel.GetState();
        }

        #endregion

        #region Public Properties

        public bool IsConnected
        {
            get
            {
                return _capabilities.IsConnected;
            }
        }

        public int MaximumTouchCount
        {
            get
            {
                return _capabilities.MaximumTouchCount;
            }
        }

        public int CurrentTouchCount
        {
            get
            {
                return _TouchStates.Count;
            }
        }

        public TouchCollection TouchCollection
        {
            get { return _TouchStates; }
            
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// An index outside the snapshot yields a default entity with ID 0 and isAlive false, so
        /// callers should test isAlive rather than ID.
        /// </summary>
        public TouchEntity CreateTouchEntity(int pIndex)
        {
            if (pIndex < 0 || pIndex >= _TouchStates.Count)
            {
                return new TouchEntity();
            }

            return new TouchEntity(_TouchStates[pIndex].Id)
            {
                position = _TouchStates[pIndex].Position,
                pressure = _TouchStates[pIndex].Pressure,
                state = _TouchStates[pIndex].State,
                isAlive = true
            };
        }

        /// <summary>
        /// Taken by reference because TouchEntity is a struct, so the caller's copy is changed in
        /// place. With no touches or no matching ID, the entity is marked not alive and keeps its
        /// last position and pressure.
        /// </summary>
        public void UpdateTouchEntity(ref TouchEntity pTouchEntity)
        {
            if (!(_TouchStates.Count > 0))
            {
                pTouchEntity.isAlive = false;
                return;
            }

            for (int i = 0; i < _TouchStates.Count; i++)
            {
                if (_TouchStates[i].Id == pTouchEntity.ID)
                {
                    pTouchEntity.isAlive = true;
                    pTouchEntity.position = _TouchStates[i].Position;
                    pTouchEntity.pressure = _TouchStates[i].Pressure;
                    pTouchEntity.state = _TouchStates[i].State;
                    return;
                }
            }

            pTouchEntity.isAlive = false;
        }

        /// <summary>
        /// True when a touch with this ID is in the last snapshot.
        /// </summary>
        public bool IsTouchIdAlive(int pID)
        {
            if (_TouchStates.Count < 0) return false;

            for (int i = 0; i < _TouchStates.Count; i++)
            {
                if(_TouchStates[i].Id == pID) return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the position of the touch with this ID into pPos, or (-1, -1) when no touch in
        /// the snapshot has that ID.
        /// </summary>
        public void TouchIdPos(int pID, ref Vector2 pPos)
        {
            if (_TouchStates.Count < 0)
            {
                pPos.X = -1;
                pPos.Y = -1;
                return;
            }

            for (int i = 0; i < _TouchStates.Count; i++)
            {
                if (_TouchStates[i].Id == pID)
                {
                    pPos.X = _TouchStates[i].Position.X;
                    pPos.Y = _TouchStates[i].Position.Y;
                    return;
                }
            }

            pPos.X = -1;
            pPos.Y = -1;
            return;
        }

        /// <summary>
        /// Returns the position as a new vector, or (-1, -1) when the ID is not in the last
        /// snapshot.
        /// </summary>
        public Vector2 TouchIdPos(int pID)
        {
            for (int i = 0; i < _TouchStates.Count; i++)
            {
                if (_TouchStates[i].Id == pID)
                {
                    return new Vector2(_TouchStates[i].Position.X, _TouchStates[i].Position.Y);

                }
            }

            return new Vector2(-1, -1);
        }

        #endregion
    }
}
