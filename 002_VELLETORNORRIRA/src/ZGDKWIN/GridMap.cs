/*
 * Reads a compressed text map in which each character is one grid cell and turns it into a list of
 * blocks with world positions, heights and a hidden floor quad each. GenerateMap scans the rows,
 * creates a block for each digit and each X, J or Y cell, and then links every block to its four
 * neighbours in two passes. The first pass links direct neighbours, and the second lets a move go
 * over a jump block to the block beyond it. GetBlockMapCoord applies the rules for closed and jump
 * cells during both passes and for callers. The constructor must run first, then GenerateMap, and
 * CleanUp releases the blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using FENREVIA.Device;
using FENREVIA.IO;
using FENREVIA.Content.Texture;
using FENREVIA.D3D.Quad;

namespace ZGDKWIN
{
    public class GridMap
    { 
        #region GridMap
        
        /// <summary>
        /// One string per map row, filled by the constructor. The row index becomes a block's Y
        /// grid coordinate, and the character index becomes its X.
        /// </summary>
        private string[] _MapRow = null;
        /// <summary>
        /// Holds every block GenerateMap creates, in row-major order. A block's IndexID is its
        /// position in this list, which GetBlockByIndex relies on.
        /// </summary>
        public List<GridBlock> _PathBlockList = null;
        private List<GridBlock> _WallBlockList = null;        
        public GridBlock TopLeftMostBlock = null;
        public GridBlock TopRightMostBlock = null;
        public GridBlock BottomLeftMostBlock = null;
        public GridBlock BottomRightMostBlock = null;
        public GridBlock LunchPadBlock = null;
        /// <summary>
        /// Size is the world spacing per cell on X and Z. Height is the world Y of one height
        /// level.
        /// </summary>
        public int Size = 0;
        public int Height = 0;
        public int LevelID = 0;
        public bool SwYtoZ = true;
        public Vector2 PosOffset = new Vector2();

        /**--------------------------------------------------
        * CleanUp
        *---------------------------------------------------*/
        public void CleanUp()
        {
            // The flag makes repeat calls do nothing, so several owners can call CleanUp safely.
            if (_IsCleanUp) return;

            if (_PathBlockList != null)
            {
                // Each entry is cleaned up and nulled before the list itself is dropped.
                for (int i = 0; i < _PathBlockList.Count; i++)
                {
                    _PathBlockList[i].CleanUp();
                    _PathBlockList[i] = null;
                }
                _PathBlockList.Clear();
                _PathBlockList = null;
            }

            if (_WallBlockList != null)
            {
                for (int i = 0; i < _WallBlockList.Count; i++)
                {
                    _WallBlockList[i].CleanUp();
                    _WallBlockList[i] = null;
                }
                _WallBlockList.Clear();
                _WallBlockList = null;
            }

            if(TopLeftMostBlock != null)
            {
                TopLeftMostBlock.CleanUp();
                TopLeftMostBlock = null;
            }

            if (TopRightMostBlock != null)
            {
                TopRightMostBlock.CleanUp();
                TopRightMostBlock = null;
            }

            if (BottomLeftMostBlock != null)
            {
                BottomLeftMostBlock.CleanUp();
                BottomLeftMostBlock = null;
            }

            if (BottomRightMostBlock != null)
            {
                BottomRightMostBlock.CleanUp();
                BottomRightMostBlock = null;
            }

            if (LunchPadBlock != null)
            {
                LunchPadBlock.CleanUp();
                LunchPadBlock = null;
            }

            _MapRow = null;
            _IsCleanUp = true;
        }

        /// <summary>
        /// Set only at the end of CleanUp.
        /// </summary>
        private bool _IsCleanUp = false;
        #endregion
        #region GridMap

        /**--------------------------------------------------
         * GridMap
        *---------------------------------------------------*/
        public GridMap(int level, int size, int height, bool swYtoZ, Vector2 posOffset, string filemap)
        {
            Size = size;
            Height = height;
            LevelID = level;
            SwYtoZ = swYtoZ;
            PosOffset = posOffset;

            try
            {
                // Any failure while reading or decompressing is replaced by a plain Exception
                // naming the file. The original exception is not kept.
                _MapRow = FileHelper.DecompressBytesFileToStringArray(filemap);
            }
            catch (Exception)
            {
                throw new Exception(filemap + " : Unable to open or file does not exist");
            }

            // The lists start empty, so GetBlockMapCoord finds nothing until GenerateMap has run.
            _PathBlockList = new List<GridBlock>();
            _WallBlockList = new List<GridBlock>();            
        }

        /**--------------------------------------------------
        * GenerateMap
        * Create the grid map ready for gameplay.
        *---------------------------------------------------*/
        public void GenerateMap(GameDevice pDevice)
        {
            // Grid marks ordinary blocks, and GridX marks tunnel and jump blocks.
            TextureContent texNormal = pDevice.Content.TextureContentMngr.Load("Content/Levels/LevelRes/Grid", false);
            TextureContent texRed = pDevice.Content.TextureContentMngr.Load("Content/Levels/LevelRes/GridX", false);           
            const char MAP_SIZE_ONE = '1';
            const char MAP_SIZE_TWO = '2';
            const char MAP_SIZE_THREE = '3';
            const char MAP_SIZE_FOUR = '4';
            const char MAP_SIZE_FIVE = '5';
            const char MAP_CLOSE = 'Y';
            const char MAP_TUNNEL = 'X';
            const char MAP_JUMP = 'J';
            char c = ' ';

            // Create Map Blocks
            for (int row = 0; row < _MapRow.Length; row++)
            {
                for (int col = 0; col < _MapRow[row].Length; col++)
                {
                    // A row that is empty or only one character long is skipped entirely.
                    if (_MapRow[row] == "") break;
                    if (_MapRow[row].Length <= 1) break;
                    c = _MapRow[row][col];
                    // '0', space and '"' are empty cells. Any other character outside the accepted
                    // set is also ignored.
                    if (c != '0' && c != ' ' && c != '"')
                    {
                        // Digits 6 to 9 pass this test but match none of the height branches
                        // below, so their Y and Height stay as GridBlock leaves them. The same is
                        // true of closed 'Y' cells.
                        if ((c >= MAP_SIZE_ONE && c <= '9') || 
                            c == MAP_TUNNEL || c == MAP_JUMP ||c == MAP_CLOSE)
                        {
                            GridBlock gridBlock = new GridBlock();
                            gridBlock.BlockType = c;
                            gridBlock.MapGridCoords.X = col;
                            gridBlock.MapGridCoords.Y = row;
                            gridBlock.WorldPosition.X = (col * Size) + PosOffset.X;
                            // row is always below the row count, so this is (rows - row) * Size
                            // and the first row is furthest along Z. Example: with 10 rows, Size
                            // 10 and a zero offset, row 0 gives Z=100, row 9 gives Z=10, and
                            // column 3 gives X=30.
                            gridBlock.WorldPosition.Z = (System.Math.Abs(row - _MapRow.Length) * Size) + PosOffset.Y;

                            // Digits 1 to 5 set Y to digit * Height. Example: '3' with Height 8
                            // gives Y=24 and Height 3.
                            if (c == MAP_SIZE_ONE) { gridBlock.WorldPosition.Y = 1 * Height; gridBlock.Height = 1; }
                            if (c == MAP_SIZE_TWO) { gridBlock.WorldPosition.Y = 2 * Height; gridBlock.Height = 2; }
                            if (c == MAP_SIZE_THREE) { gridBlock.WorldPosition.Y = 3 * Height; gridBlock.Height = 3; }
                            if (c == MAP_SIZE_FOUR) { gridBlock.WorldPosition.Y = 4 * Height; gridBlock.Height = 4; }
                            if (c == MAP_SIZE_FIVE) { gridBlock.WorldPosition.Y = 5 * Height; gridBlock.Height = 5; }
                            // Integer division: with Height 5 a tunnel sits at Y=2. Its height
                            // level is 0.
                            if (c == MAP_TUNNEL) { gridBlock.WorldPosition.Y = Height / 2; gridBlock.Height = 0; }
                            // A jump stands at level one, and Height 6 marks it apart from the
                            // digit levels.
                            if (c == MAP_JUMP) { gridBlock.WorldPosition.Y = 1 * Height; gridBlock.Height = 6; }
                            
                            if (c == MAP_CLOSE){ gridBlock.IsOpen = false; }

                            // Each quad is 10 by 10 whatever Size is, is turned 90 degrees about
                            // X, and starts hidden and disabled.
                            if(c == MAP_TUNNEL || c == MAP_JUMP) gridBlock.BlockQuad = pDevice.D3DMngr.QuadMngr.Create(gridBlock.WorldPosition, 10.0f, 10.0f, texRed);
                            else gridBlock.BlockQuad = pDevice.D3DMngr.QuadMngr.Create(gridBlock.WorldPosition, 10.0f, 10.0f, texNormal);
                            gridBlock.BlockQuad.rotX = 90.0f;
                            gridBlock.BlockQuad.visible = gridBlock.BlockQuad.enable = false;                            
                            // The block takes the list count before it is added, so IndexID
                            // matches its list position.
                            gridBlock.IndexID = _PathBlockList.Count;
                            _PathBlockList.Add(gridBlock);
                        }
                    }
                }
            }

            // Set Path or WarpLimits
            for (int i = 0; i < _PathBlockList.Count; i++)
            {
                GridBlock gridBlock = _PathBlockList[i];

                // Set path links
                gridBlock.UpPath = GetBlockMapCoord(gridBlock.MapGridCoords.X, gridBlock.MapGridCoords.Y - 1.0f, ' ');
                gridBlock.DownPath = GetBlockMapCoord(gridBlock.MapGridCoords.X, gridBlock.MapGridCoords.Y + 1.0f, ' ');
                gridBlock.LeftPath = GetBlockMapCoord(gridBlock.MapGridCoords.X - 1.0f, gridBlock.MapGridCoords.Y, ' ');
                gridBlock.RightPath = GetBlockMapCoord(gridBlock.MapGridCoords.X + 1.0f, gridBlock.MapGridCoords.Y, ' ');
            }
            
            // Set Path or WarpLimits Again
            for (int i = 0; i < _PathBlockList.Count; i++)
            {
                GridBlock gridBlock = _PathBlockList[i];

                // If another warp link detected.
                if (gridBlock.UpPath == null) gridBlock.UpPath = GetBlockMapCoord(gridBlock.MapGridCoords.X, gridBlock.MapGridCoords.Y - 1.0f, 'U');
                if (gridBlock.DownPath == null) gridBlock.DownPath = GetBlockMapCoord(gridBlock.MapGridCoords.X, gridBlock.MapGridCoords.Y + 1.0f, 'D');
                if (gridBlock.LeftPath == null) gridBlock.LeftPath = GetBlockMapCoord(gridBlock.MapGridCoords.X - 1.0f, gridBlock.MapGridCoords.Y, 'L');
                if (gridBlock.RightPath == null) gridBlock.RightPath = GetBlockMapCoord(gridBlock.MapGridCoords.X + 1.0f, gridBlock.MapGridCoords.Y, 'R');
            }
        } // end of GenerateMap()

        /**--------------------------------------------------
        * GetBlockMapCoord
        * Returns the specific GridBlock from the vector2 x,y
        *---------------------------------------------------*/
        public GridBlock GetBlockMapCoord(float x, float y, char dir)
        {            
            // A linear scan that returns the first block at the exact coordinates. Each link pass
            // in GenerateMap is therefore quadratic in the number of blocks.
            GridBlock gridBlock = null;
            for (int i = 0; i < _PathBlockList.Count; i++)
            {
                gridBlock = _PathBlockList[i];
                if (gridBlock.MapGridCoords.X == x && gridBlock.MapGridCoords.Y == y)
                {
                    // Closed
                    if (gridBlock.BlockType == 'Y') return null;

                    // Jump
                    if (gridBlock.BlockType == 'J')
                    {
                        // If use then only one direction has to exist
                        if (dir != ' ')
                        {
                            // A jump is crossed, not landed on. The move goes on to the jump's
                            // link in the same direction, unless that link is missing or is a
                            // tunnel 'X'.
                            if (dir == 'U' && gridBlock.UpPath != null && gridBlock.UpPath.BlockType != 'X') return gridBlock.UpPath;
                            if (dir == 'D' && gridBlock.DownPath != null && gridBlock.DownPath.BlockType != 'X') return gridBlock.DownPath;
                            if (dir == 'L' && gridBlock.LeftPath != null && gridBlock.LeftPath.BlockType != 'X') return gridBlock.LeftPath;
                            if (dir == 'R' && gridBlock.RightPath != null && gridBlock.RightPath.BlockType != 'X') return gridBlock.RightPath;
                        }
                        return null;
                    }

                    // Open
                    return gridBlock;
                }
            }
            return null;
        } // end of GetBlockMapCoord()

        /**--------------------------------------------------
        * GetBlockByIndex
        *---------------------------------------------------
        * IN  > blockIndexID
        * OUT > Returns the specific GridBlock from the
        *       incremental listed index
        */
        public GridBlock GetBlockByIndex(int blockIndexID)
        {
            // The index must lie between 0 and Count - 1. Anything else, including any index
            // before GenerateMap has filled the list, throws.
            if (blockIndexID < 0 || blockIndexID >= _PathBlockList.Count)
            {
                throw new Exception("Grid block index invalid range!");
            }
            return _PathBlockList.ElementAt(blockIndexID);
        }
        #endregion
    }
}
