/*
 * Runs the 2D screen layer: the constructor creates a ScreenManager and publishes both it and this
 * manager through ZGLOBAL, Update2D and Update3D forward each frame's elapsed time to that screen
 * manager, and CleanUp destroys it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FENREVIA.D2D.Screen;


namespace FENREVIA.D2D
{
    public class D2DManager
    {
        private ScreenManager _ScreenManager;
        internal bool _Pause = false;
        internal long _TempTicks = 0;
        internal D2DManager()
        {
            ZGLOBAL._D2DManager = this;
            _ScreenManager = new ScreenManager();
            ZGLOBAL._ScreenMngr = _ScreenManager;      
        }
        internal void CleanUp()
        {
            if (_ScreenManager != null)
            {
                _ScreenManager.Destroy();
                _ScreenManager = null;
            }
        }
        public ScreenManager ScreenMngr
        {
            get { return _ScreenManager; }
        }
        public bool Pause
        {
            get { return _Pause; }
            set
            {
                // Setting the same value again returns early, so _TempTicks keeps the tick count
                // from when the pause began.
                if (_Pause && value || !_Pause && !value)
                    return;
                if (!_Pause && value)
                {
                    _TempTicks = Environment.TickCount;
                }
                _Pause = value;
            }
        }

        internal void Update2D(int pElapseTime)
        {
            _ScreenManager.Update(pElapseTime);
        }
        /// <summary>
        /// Despite its name, this drives drawing, passing the float elapsed time to Draw.
        /// </summary>
        internal void Update3D(float pElapseTime)
        {
            _ScreenManager.Draw(pElapseTime);
        }
    }
}
