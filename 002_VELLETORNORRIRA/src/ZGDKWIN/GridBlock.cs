/*
 * A map grid cell that can link to up to four neighbouring cells by path and up to four by warp,
 * and can own one drawn quad. ShowPaths switches this cell's quad and every linked cell's quad
 * together, while CleanUp destroys the owned quad and drops all eight links once.
 */
using Microsoft.Xna.Framework;
using FENREVIA.Device;
using FENREVIA.Content.Texture;
using FENREVIA.D3D.Quad;
using FENREVIA.D3D.Entity;

namespace ZGDKWIN
{
    public class GridBlock
    {
        #region GridBlockData
        
        public int IndexID;
        public char BlockType = ' ';
        public int Height = 1;
        public Vector2 MapGridCoords = new Vector2();
        public Vector3 WorldPosition = new Vector3();
        public int RegionMarker = 0;
        public bool IsOpen = true;
        /// <summary>
        /// ShowPaths reads this without a null check, so it must be assigned before ShowPaths runs;
        /// CleanUp destroys it and sets it back to null.
        /// </summary>
        public QuadEntity BlockQuad = null; //Drawn Quad Entity
        public GridBlock UpPath = null; //Up Map Path Link
        public GridBlock DownPath = null; //Down Map Path Link
        public GridBlock LeftPath = null; //Left Map Path Link
        public GridBlock RightPath = null; //Right Map Path Link
        public GridBlock UpWarp = null; //Up Map Warp Point Link
        public GridBlock DownWarp = null; //Down Map Warp Link
        public GridBlock LeftWarp = null; //Left Map Warp Link
        public GridBlock RightWarp = null; //Right Map Warp Link
        public bool IsTunnel = false;
        /// <summary>
        /// Set only at the end of CleanUp, so any later CleanUp call returns at once and does
        /// nothing.
        /// </summary>
        private bool _IsCleanUp = false;
        public int ObjectTagID = 0;
        public object ObjectTag = null;
        public char _Dir = ' ';
        #endregion        
        #region GridBlock

        /**--------------------------------------------------
         // ShowPaths
        *---------------------------------------------------
         * Enables/Disables Path Visuals
         */
        public void ShowPaths(bool show)
        {
            // Both flags get the same value, so a hidden quad is also disabled. Each linked cell's
            // quad is read without a null check too, so every linked cell must still hold its
            // quad.
            BlockQuad.visible = BlockQuad.enable = show;
            if (UpPath != null) UpPath.BlockQuad.visible = UpPath.BlockQuad.enable = show;
            if (DownPath != null) DownPath.BlockQuad.visible = DownPath.BlockQuad.enable = show;
            if (LeftPath != null) LeftPath.BlockQuad.visible = LeftPath.BlockQuad.enable = show;
            if (RightPath != null) RightPath.BlockQuad.visible = RightPath.BlockQuad.enable = show;
            if (UpWarp != null) UpWarp.BlockQuad.visible = UpWarp.BlockQuad.enable = show;
            if (DownWarp != null) DownWarp.BlockQuad.visible = DownWarp.BlockQuad.enable = show;
            if (LeftWarp != null) LeftWarp.BlockQuad.visible = LeftWarp.BlockQuad.enable = show;
            if (RightWarp != null) RightWarp.BlockQuad.visible = RightWarp.BlockQuad.enable = show;
        }

        /**--------------------------------------------------
         * CleanUp
        *---------------------------------------------------*/
        public void CleanUp()
        {
            if (_IsCleanUp) return;
            // The quad is destroyed before the field is cleared, so it is released rather than
            // just dropped.
            if (BlockQuad != null) { BlockQuad.Destroy(); BlockQuad = null; }
            // Only this cell's links are cleared; neighbouring cells keep their own references to
            // this cell.
            UpPath = null; DownPath = null; LeftPath = null; RightPath = null;
            UpWarp = null; DownWarp = null; LeftWarp = null; RightWarp = null;
            _IsCleanUp = true;
        }
        #endregion
    }
}
