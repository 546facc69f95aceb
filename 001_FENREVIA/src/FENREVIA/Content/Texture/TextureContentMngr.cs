using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System;
using System.IO;
using System.Collections.Generic;

using FENREVIA.IO;
using FENREVIA.Helper;

namespace FENREVIA.Content.Texture
{
    /// <summary>
    /// Owns the lifetime of the TextureContent objects it registers: taking an entry out through
    /// any Remove, Clear or RemoveAll call also calls that entry's unmanagedObject.
    /// </summary>
    public class TextureContentMngr
    {

        #region Internal Definition
        /// <summary>
        /// Every registered content keyed by its UID; only GetContent(uint) and Remove(uint) use
        /// the key directly, all other lookups walk this dictionary linearly.
        /// </summary>
        internal Dictionary<uint, TextureContent> m_textures;
        /// <summary>
        /// Last UID handed out by the counter in GetAvailableUID; it starts at 0, so the first UID
        /// is 1 and 0 is never issued, which Remove(uint) relies on when it rejects 0.
        /// </summary>
        internal uint m_MaxUID;
        #endregion

        #region Con-/Destructor
        /// <summary>
        /// Internal, so only the assembly creates managers; as a side effect the new instance
        /// overwrites ZGLOBAL._TextureContMngr, so the most recently constructed manager is the one
        /// other code reaches there.
        /// </summary>
        internal TextureContentMngr()
        {
            m_textures = new Dictionary<uint, TextureContent>();
            m_MaxUID = 0;

            //Allow direct access by FontLoader without having to cast object to call unmanagedObject
            ZGLOBAL._TextureContMngr = this;
        }

        /// <summary>
        /// Alias for unmanagedObject.
        /// </summary>
        internal void Release() { unmanagedObject(); }

        internal void unmanagedObject() //For Scene Settings Reference Counter management
        {
            // Clear runs first so each TextureContent releases its own resources; the dictionary
            // is then set to null, after which any Load, GetContent, Remove or Count call throws
            // NullReferenceException.
            Clear();
            m_textures.Clear();
            m_textures = null;
    
        }
        #endregion


 
        #region Load with one file pawas
        /*
            * Load from Compiled Content File // Select storage type

            string textureFilePath - Texture's Content Path
            TextureType textureType {Texture2D, Texture3D, TextureCube, Texture} - Type of Texture
            ContentStorageType storageType {Self, Global, Scene} - Storage Type
            bool isStreamFile - Enable streaming when load from non-compiled content file. true - Stream, false - Load from Compiled Content File
            bool isStreamAndCompressed - Enable stream + compressed texture file

          */

        public TextureContent Load(string textureFilePath, TextureType textureType, bool isCompressedBytesFile)
        {

            // A dot in the file name (extension included) marks a raw image file to stream;
            // without one the path is treated as a compiled asset name. Storage is passed as
            // Global here, though the streaming path later records it as Self.
            if (Helper.IO.GetFileNameFromFilePath(textureFilePath, true).Contains("."))        
                return Load(textureFilePath, textureType, ContentStorageType.Global, true, isCompressedBytesFile);
            else
                return Load(textureFilePath, textureType, ContentStorageType.Global, false, isCompressedBytesFile);

        }

        /// <summary>
        /// Shortcut for an uncompressed Texture2D in Global storage.
        /// </summary>
        public TextureContent Load(string textureFilePath) { return Load(textureFilePath, false); }

        public TextureContent Load(string textureFilePath, bool isCompressedBytesFile)
        {

            // Same dot test as above, fixed to Texture2D.
            if (Helper.IO.GetFileNameFromFilePath(textureFilePath, true).Contains("."))
            {
                return Load(textureFilePath, TextureType.Texture2D, ContentStorageType.Global, true, isCompressedBytesFile);
            }
            else
            {
                // For a compiled asset name the compressed flag is dropped and false is passed,
                // because decompression only applies on the streaming path.
                return Load(textureFilePath, TextureType.Texture2D, ContentStorageType.Global, false, false);
            }

        }

        /// <summary>
        /// The caller picks a ContentManager-backed storage type, so only compiled asset names are
        /// accepted; a name with a dot is rejected before anything is loaded.
        /// </summary>
        public TextureContent Load(string textureFilePath, ContentStorageType storageType)
        {
            if (Helper.IO.GetFileNameFromFilePath(textureFilePath, true).Contains("."))
                throw new Exception("Non xnb compiled file path : " + textureFilePath);

            return Load(textureFilePath, TextureType.Texture2D, storageType, false, false);

        }

        // For all
        private TextureContent Load(string textureFilePath, TextureType textureType, ContentStorageType storageType, bool isStreamfile, bool isStreamAndCompressed)
        {
            // Shared worker for the single-file overloads: loads one texture into a one-element
            // textureTypeCon array, then fills metadata and registers it under a fresh UID. Any
            // failure inside a branch surfaces as a plain Exception whose message ends with the
            // path, because each catch discards the original exception.
            TextureContent result = new TextureContent();
            int tempHeight = 0;
            int tempWidth = 0;
            ContentManager tempCont = null;

            // tempCont is the ContentManager for compiled assets: the global one for Global, the
            // scene one for Scene; for Self it stays null here and only the Texture2D and Texture
            // branches create one.
            if (storageType == ContentStorageType.Global)
                tempCont = ZGLOBAL._GCONTENT;
            if (storageType == ContentStorageType.Scene)
                tempCont = ZGLOBAL._SCONTENT;


            // The four branches differ in array element type, in whether streaming is allowed and
            // in how the size is read.
            if (textureType == TextureType.Texture2D)
            {

                try
                {
                    result.textureTypeCon = new Texture2D[1];

                    if (isStreamfile)
                    {
                        // Streamed textures are created directly on the graphics device and belong
                        // to no ContentManager, so the content is recorded as Self whatever
                        // storage type was requested.
                        storageType = ContentStorageType.Self;

                        // Compressed Bytes
                        if (isStreamAndCompressed)
                        {
                            // FileHelper first decompresses the file into a MemoryStream,
                            // FromStream decodes it into a texture, and only then is the stream
                            // closed.
                            MemoryStream ms = FileHelper.DecompressBytesFileToStream(textureFilePath);
                            result.textureTypeCon[0] = Texture2D.FromStream(ZGLOBAL._3GD, ms);
                            ms.Close();
                        }
                        else
                        {
                            // TitleContainer opens the path relative to the title's content
                            // location rather than through a ContentManager.
                            using (Stream stream = TitleContainer.OpenStream(textureFilePath))
                            {
                                result.textureTypeCon[0] = Texture2D.FromStream(ZGLOBAL._3GD, stream);
                                stream.Close();
                            }
                        }
                        


                    }
                    else
                    {
                        if (storageType == ContentStorageType.Self)
                        {
                            // Self storage gets a dedicated ContentManager rooted at the
                            // configured content directory and kept in selfContent for this
                            // content alone.
                            result.selfContent = new ContentManager(ZGLOBAL._GameFramework.Content.ServiceProvider, ZGLOBAL._DeviceSetting.contentRootDirectory);
                            tempCont = result.selfContent;
                        }

                        result.textureTypeCon[0] = tempCont.Load<Texture2D>(textureFilePath);
                    }


                    // Height and width captured here become memberSpriteHeight and
                    // memberSpriteWidth below.
                    tempHeight = (result.textureTypeCon[0] as Texture2D).Height;
                    tempWidth = (result.textureTypeCon[0] as Texture2D).Width;
                }
                catch
                {
                    throw new Exception("Unable to load Texture2D or file does not exist |" + textureFilePath);
                }

            }
            else if (textureType == TextureType.Texture3D)
            {

                try
                {
                    result.textureTypeCon = new Texture3D[1];

                    if (isStreamfile)
                    {
                        // This throw is caught by the catch just below and replaced with the
                        // generic Texture3D message, so callers see that text instead of this one.
                        throw new Exception("Texture3D cannot only be loaded from xnb compiled texture |" + textureFilePath);

                    }
                    else
                    {

                        result.textureTypeCon[0] = tempCont.Load<Texture3D>(textureFilePath);


                    }

                    // Only height and width are recorded; the depth of the volume is not kept.
                    tempHeight = (result.textureTypeCon[0] as Texture3D).Height;
                    tempWidth = (result.textureTypeCon[0] as Texture3D).Width;

                }
                catch
                {
                    throw new Exception("Unable to load Texture3D or file does not exist |" + textureFilePath);

                }
            }
            else if (textureType == TextureType.TextureCube)
            {

                try
                {
                    result.textureTypeCon = new TextureCube[1];

                    if (isStreamfile)
                    {
                        // As with Texture3D, this message is replaced by the catch below.
                        throw new Exception("TextureCube cannot only be loaded from xnb compiled texture |" + textureFilePath);

                    }
                    else
                    {
                        result.textureTypeCon[0] = tempCont.Load<TextureCube>(textureFilePath);
                    }

                    // Cube faces are square, so Size supplies both dimensions.
                    tempHeight = (result.textureTypeCon[0] as TextureCube).Size;
                    tempWidth = (result.textureTypeCon[0] as TextureCube).Size;

                }
                catch
                {
                    throw new Exception("Unable to load TextureCube or file does not exist |" + textureFilePath);

                }
            }
            else // if (texture == TextureType.Texture)
            {

                try
                {
                    // Generic Texture type: streamed files still decode as Texture2D, while
                    // compiled assets load through Load<Texture>.
                    result.textureTypeCon = new Texture2D[1];

                    if (isStreamfile)
                    {
                        storageType = ContentStorageType.Self;

                        // Compressed Bytes
                        if (isStreamAndCompressed)
                        {
                            MemoryStream ms = FileHelper.DecompressBytesFileToStream(textureFilePath);
                            result.textureTypeCon[0] = Texture2D.FromStream(ZGLOBAL._3GD, ms);
                            ms.Close();
                        }
                        else
                        {
                            using (Stream stream = TitleContainer.OpenStream(textureFilePath))
                            {
                                result.textureTypeCon[0] = Texture2D.FromStream(ZGLOBAL._3GD, stream);
                                stream.Close();
                            }
                        }
                        
   
                    }
                    else
                    {
                        if (storageType == ContentStorageType.Self)
                        {
                            result.selfContent = new ContentManager(ZGLOBAL._GameFramework.Content.ServiceProvider, ZGLOBAL._DeviceSetting.contentRootDirectory);
                            tempCont = result.selfContent;
                        }

                        // No size is read in this branch, so memberSpriteHeight and
                        // memberSpriteWidth stay 0 for this type.
                        result.textureTypeCon[0] = tempCont.Load<Microsoft.Xna.Framework.Graphics.Texture>(textureFilePath);
                    }

                }
                catch
                {
                    throw new Exception("Unable to load Texture or file does not exist |" + textureFilePath);
                }


            }


            //Store Etc Details
            string temp = Helper.IO.GetFileNameFromFilePath(textureFilePath, false);

            // The name comes from the path's file name via the helper with false and is made
            // unique by GetAvailableName; e.g. if that yields "grass" and "grass" is already
            // taken, the content is named "grass1".
            result.memberCount = 1;
            // The UID is taken before registration; the name check below scans only already
            // registered entries.
            result.m_UID = GetAvailableUID();

            result.m_name = GetAvailableName(temp, 0);
            result.URI = textureFilePath;
            // storageType may have been switched to Self above by the streaming path.
            result.StorageType = storageType;
            result.textureType = textureType;
            result.isAnimatable = false;
            result.isBytesData = false;
            result.memberSpriteHeight = tempHeight;
            result.memberSpriteWidth = tempWidth;
            // Registration happens only after the texture loaded, so a failed load throws before
            // this and leaves the dictionary unchanged.
            m_textures.Add(result.m_UID, result);

            return result;

        }






        /* Load From Atlas Picture - Multiple Output 
            Texture2DAtlas textureAtlas - Stitched texture atlas contents
            imageSourceTopX - The Left-most position of the texture in the atlas file - The offset position from the left-bottom most corner of the atlas
            imageSourceTopY - The Top-most position of the texture in the atlas file - The offset position from the left-bottom most corner of the atlas
            imageSourceBottomX - The Right-most position of the texture in the atlas file - The offset position from the left-bottom most corner of the atlas
            imageSourceBottomY - The Bottom-most position of the texture in the atlas file - The offset position from the left-bottom most corner of the atlas
                - Picture width = imageSourceBottomX - imageSourceTopX
                - Picture height = imageSourceBottomY - imageSourceTopY

                
            Picture Packing Method
            imagePackingkWidth - Image pixel width
            imagePackingLenght - Image pixel length
                
            bool flipHorizontal - true flip about horizontal
            bool flipVertical - true flip about vertical
       
       
       */

        public TextureContent Load(Texture2DAtlas textureAtlas, int imageSourceTopX, int imageSourceTopY, int imageSourceBottomX, int imageSourceBottomY, int imagePackingLenght, int imagePackingkWidth, bool flipHorizontal)
        {
            // Convenience form with flipVertical false.
            return Load(textureAtlas, imageSourceTopX, imageSourceTopY, imageSourceBottomX, imageSourceBottomY, imagePackingLenght, imagePackingkWidth, flipHorizontal, false);
        }

        public TextureContent Load(Texture2DAtlas textureAtlas, int imageSourceTopX, int imageSourceTopY, int imageSourceBottomX, int imageSourceBottomY, int imagePackingLenght, int imagePackingkWidth, bool flipHorizontal, bool flipVertical)
        {

            // Integer division counts whole tiles only and ignores leftover pixels; e.g. a region
            // 256 wide and 100 high with 64x32 tiles gives 4 columns and 3 rows (100 / 32 = 3), so
            // 12 textures. imagePackingLenght is the tile height and imagePackingkWidth the tile
            // width.
            int rows = (imageSourceBottomY - imageSourceTopY) / imagePackingLenght;
            int columns = (imageSourceBottomX - imageSourceTopX) / imagePackingkWidth;
            // Both pixel buffers hold exactly one tile and are reused for every tile.
            int count = imagePackingkWidth * imagePackingLenght;
            Color[] originalTex = new Color[count];
            Color[] flippedTex = new Color[count];

            TextureContent result = new TextureContent();
            // Tiles are stored row by row: the tile at column x, row y lands at index y * columns
            // + x, which count2 tracks.
            result.textureTypeCon = new Texture2D[rows * columns];

            int count2 = 0;
            for (int y = 0; y < rows; y++)
            {
                for (int x = 0; x < columns; x++)
                {
                    //Not Flipped //Original
                    Rectangle temp = new Rectangle(imageSourceTopX + x * imagePackingkWidth, imageSourceTopY + y * imagePackingLenght, imagePackingkWidth, imagePackingLenght); 
                    // Copies one tile's pixels from mip level 0 of the atlas; tile (x, y) starts
                    // at TopX + x * width, TopY + y * height, e.g. tile (2, 1) of 64x32 tiles from
                    // (0, 0) starts at (128, 32).
                    textureAtlas.textureTypeCon.GetData(0, temp, originalTex, 0, originalTex.Length);


                    // Each tile becomes its own texture on the graphics device, sized to one tile.
                    result.textureTypeCon[count2] = new Texture2D(ZGLOBAL._3GD, imagePackingkWidth, imagePackingLenght);


                    if (flipHorizontal == true & flipVertical == false)
                        (result.textureTypeCon[count2] as Texture2D).SetData(originalTex);
                    else
                    {
                        //Flip Horizontal
                        for (int m = 0; m < imagePackingkWidth; m++)
                        {
                            // Mirrors each row left to right: pixel (m, n) takes the source pixel
                            // at column width - 1 - m in the same row; with width 4, column 0
                            // reads column 3 and column 1 reads column 2.
                            for (int n = 0; n < imagePackingLenght; n++)
                                flippedTex[m + n * imagePackingkWidth] = originalTex[imagePackingkWidth - 1 - m + n * imagePackingkWidth];
                        }

                        // By operator precedence this reads flipHorizontal | (flipVertical ==
                        // true), so it runs when either flag is set and rebuilds flippedTex in
                        // full, overwriting the pass above.
                        if (flipHorizontal | flipVertical == true)
                        {
                            int temp2 = 0;
                            for (int i = 0; i < imagePackingkWidth; i++)
                            {
                                for (int j = 0; j < imagePackingLenght; j++)
                                {
                                    // Source index per mode, for width 4 and height 3 at i = 0, j
                                    // = 0: the column mirror reads index 3, the row mirror reads 0
                                    // + 2 * 4 = 8, and both together read 3 + 8 = 11, the last
                                    // pixel.
                                    if (flipVertical == false & flipHorizontal == true)
                                        temp2 = imagePackingkWidth - 1 - i + j * imagePackingkWidth;


                                    else if (flipVertical == true & flipHorizontal == false)
                                        temp2 = i + (imagePackingLenght - 1 - j) * imagePackingkWidth;


                                    else if (flipVertical == true & flipHorizontal == true)
                                        temp2 = imagePackingkWidth - 1 - i + (imagePackingLenght - 1 - j) * imagePackingkWidth;


                                    // The loop walks column by column but indexes row-major (i + j
                                    // * width), which matches the layout GetData and SetData use.
                                    flippedTex[i + j * imagePackingkWidth] = originalTex[temp2];
                                }
                            }

                        }

                        (result.textureTypeCon[count2] as Texture2D).SetData(flippedTex);
                    }



                    // Each tile texture is named by its grid position, e.g. "x:2 y:1".
                    result.textureTypeCon[count2].Name = "x:" + x + " y:" + y;
                    count2++;
                }
            }

            //Store Etc Details
            string temp_ = Helper.IO.GetFileNameFromFilePath(textureAtlas.URI, false);

            // One member per tile, in the row-major order above.
            result.memberCount = rows * columns;

            result.m_UID = GetAvailableUID();
            result.m_name = GetAvailableName(temp_, 0);

            result.URI = textureAtlas.URI;
            // Recorded as Self because the tiles are new device textures made here, not assets
            // owned by a ContentManager.
            result.StorageType = ContentStorageType.Self;
            result.textureType = TextureType.Texture2D;
            result.isAnimatable = false;
            // Sprite size is read from the first tile; when the region is smaller than one tile,
            // rows or columns is 0, the array is empty and this index throws.
            result.memberSpriteHeight = (result.textureTypeCon[0] as Texture2D).Height;
            result.memberSpriteWidth = (result.textureTypeCon[0] as Texture2D).Width;
            result.isBytesData = false;

            //Set Animations
            result.m_keys = new TextureAnimationKey[1];
            // A single default animation key is attached even though isAnimatable is false.
            result.m_keys[0] = new TextureAnimationKey(1, 0, 1, true, 30);

            //Save to database
            m_textures.Add(result.m_UID, result);
            originalTex = null;
            return result;
        }




        /* Load From Atlas Picture - Single Output 
            Texture2DAtlas textureAtlas - Stitched texture atlas contents
            cutImageTopX - The Left-most position of the texture in the atlas file - The offset position from the left-bottom most corner of the atlas
            cutImageTopY - The Top-most position of the texture in the atlas file - The offset position from the left-bottom most corner of the atlas
            cutImageBottomX - The Right-most position of the texture in the atlas file - The offset position from the left-bottom most corner of the atlas
            cutImageBottomY - The Bottom-most position of the texture in the atlas file - The offset position from the left-bottom most corner of the atlas
                - Picture width = cutImageBottomX - cutImageTopX
                - Picture height = cutImageBottomY - cutImageTopY

                
            bool flipHorizontal - true flip about horizontal
            bool flipVertical - true flip about vertical
       
       
       */
        public TextureContent Load(Texture2DAtlas textureAtlas, int cutImageTopX, int cutImageTopY, int cutImageBottomX, int cutImageBottomY, bool flipHorizontal, bool flipVertical)
        {
            // Target size comes from the corner coordinates, e.g. TopX 10 and BottomX 42 give a
            // width of 32.
            int targetWidth = cutImageBottomX - cutImageTopX;
            int targetHeight = cutImageBottomY - cutImageTopY;
            int count = targetWidth * targetHeight;
            Color[] originalTex = new Color[count];
            Color[] flippedTex = new Color[count];

            TextureContent result = new TextureContent();
            result.textureTypeCon = new Texture2D[1];


            //Not Flipped //Original
            Rectangle temp = new Rectangle(cutImageTopX,
                                            cutImageTopY,
                                            targetWidth,
                                            targetHeight);
            // One GetData call copies the whole cut rectangle from mip level 0 of the atlas.
            textureAtlas.textureTypeCon.GetData(0, temp, originalTex, 0, originalTex.Length);


            result.textureTypeCon[0] = new Texture2D(ZGLOBAL._3GD, targetWidth, targetHeight);


            if (flipHorizontal == true & flipVertical == false)
                (result.textureTypeCon[0] as Texture2D).SetData(originalTex);
            else
            {
                //Flip Horizontal
                for (int m = 0; m < targetWidth; m++)
                {
                    // Same mirror math as the tiled overload, with the cut width as the row
                    // stride.
                    for (int n = 0; n < targetHeight; n++)
                        flippedTex[m + n * targetWidth] = originalTex[targetWidth - 1 - m + n * targetWidth];
                }

                if (flipHorizontal | flipVertical == true)
                {
                    int temp2 = 0;
                    for (int i = 0; i < targetWidth; i++)
                    {
                        for (int j = 0; j < targetHeight; j++)
                        {
                            if (flipVertical == false & flipHorizontal == true)
                                temp2 = targetWidth - 1 - i + j * targetWidth;


                            else if (flipVertical == true & flipHorizontal == false)
                                temp2 = i + (targetHeight - 1 - j) * targetWidth;


                            else if (flipVertical == true & flipHorizontal == true)
                                temp2 = targetWidth - 1 - i + (targetHeight - 1 - j) * targetWidth;


                            // Each destination pixel is written once from the source index chosen
                            // above.
                            flippedTex[i + j * targetWidth] = originalTex[temp2];
                        }
                    }

                }

                (result.textureTypeCon[0] as Texture2D).SetData(flippedTex);
            }



            //Store Etc Details
            string temp_ = Helper.IO.GetFileNameFromFilePath(textureAtlas.URI, false);

            result.memberCount = 1;

            result.m_UID = GetAvailableUID();
            result.m_name = GetAvailableName(temp_, 0);

            result.URI = textureAtlas.URI;
            // Self storage for the same reason as the tiled overload: the texture is created here.
            result.StorageType = ContentStorageType.Self;
            result.textureType = TextureType.Texture2D;
            result.isAnimatable = false;
            result.memberSpriteHeight = (result.textureTypeCon[0] as Texture2D).Height;
            result.memberSpriteWidth = (result.textureTypeCon[0] as Texture2D).Width;
            result.isBytesData = false;

            //Set Animations
            result.m_keys = new TextureAnimationKey[1];
            // Same default key as the tiled overload.
            result.m_keys[0] = new TextureAnimationKey(1, 0, 1, true, 30);

            //Save to database
            m_textures.Add(result.m_UID, result);
            originalTex = null;
            return result;
        }



        /*
       * Load Various Texture Or Animation Sequence
       */

        /*  Load From Database
        
         */
        public TextureContent Load(string[] texturesXnbFilePath, TextureType textureType, ContentStorageType storageType, TextureAnimationKey[] animationKeys)
        {
            // Multi-file loads need at least two paths; a null array or a single path is rejected
            // before LoadMultiple runs.
            if (texturesXnbFilePath == null || texturesXnbFilePath.Length <= 1)
                throw new Exception("Multi textures should contains more than 1 texture files");

            return LoadMultiple(texturesXnbFilePath, textureType, storageType, animationKeys);
        }


        public TextureContent Load(string[] texturesFilePath, ContentStorageType storageType, TextureAnimationKey[] animationKeys)
        {
            if (texturesFilePath.Length <= 1)
                throw new Exception("Multi textures should contains more than 1 texture files");

            // Defaults to Texture2D and keeps the caller's animation keys.
            return LoadMultiple(texturesFilePath, TextureType.Texture2D, storageType, animationKeys);
        }


        public TextureContent Load(string[] texturesFilePath, ContentStorageType storageType)
        {
            if (texturesFilePath == null || texturesFilePath.Length <= 1)
                throw new Exception("Multi textures should contains more than 1 texture files");

            // Null keys make LoadMultiple build one default key that covers every file.
            return LoadMultiple(texturesFilePath, TextureType.Texture2D, storageType, null);
        }


        private TextureContent LoadMultiple(string[] texturesFilePath, TextureType textureType, ContentStorageType storageType, TextureAnimationKey[] animKeys)
        {
            // Loads several files into one content whose textureTypeCon holds one texture per path
            // in path order, marked animatable; the recorded size, name and URI all come from the
            // first path.
            TextureContent result = new TextureContent();
            int size = texturesFilePath.Length;
            int tempHeight = 0;
            int tempWidth = 0;
            bool isBinCompiledContFiles = false;
            bool isUnknownFile = false;

            // Check all files are compiled texture file or not
            for (int i = 0; i < size; i++)
            {
                // isBinCompiledContFiles is set by any path whose file name contains a dot and
                // isUnknownFile by any without one; every path is checked so the mix can be
                // validated before anything loads.
                if (Helper.IO.GetFileNameFromFilePath(texturesFilePath[i], true).Contains("."))
                    isBinCompiledContFiles = true;
                else
                    isUnknownFile = true;

            }

            // A mix of both kinds is rejected, e.g. {"a.png", "b"} throws here.
            if (isUnknownFile & isBinCompiledContFiles)
            {
                throw new Exception("Cannot combined compiled and non-compiled texture images array");
            }
            // Texture3D and TextureCube load only through a ContentManager, so any dotted path is
            // rejected for them.
            if (textureType == TextureType.Texture3D & isBinCompiledContFiles)
                throw new Exception("Cannot load non-compiled texture images array for Texture3D type");

            if (textureType == TextureType.TextureCube & isBinCompiledContFiles)
                throw new Exception("Cannot load non-compiled texture images array for TextureCube type");


            //Load the first picture - width and height references to the others
            ContentManager tempCont = null;
            if (storageType == ContentStorageType.Global)
                tempCont = ZGLOBAL._GCONTENT;
            if (storageType == ContentStorageType.Scene)
                tempCont = ZGLOBAL._SCONTENT;

            if (textureType == TextureType.Texture2D)
            {

                #region Texture 2D
                result.textureTypeCon = new Texture2D[size];
                for (int i = 0; i < size; i++)
                {
                    try
                    {
                        // Each file is routed individually by the same dot test used in the
                        // pre-check.
                        if (Helper.IO.GetFileNameFromFilePath(texturesFilePath[i], true).Contains("."))
                        {
                            using (Stream stream = TitleContainer.OpenStream(texturesFilePath[i]))
                            {
                                // A streamed file switches the recorded storage to Self; mixed
                                // arrays were rejected above, so in that case every file is
                                // streamed.
                                storageType = ContentStorageType.Self;
                                result.textureTypeCon[i] = Texture2D.FromStream(ZGLOBAL._3GD, stream);
                                stream.Close();
                            }
                        }
                        else
                        {
                            if (storageType == ContentStorageType.Self)
                            {
                                result.selfContent = new ContentManager(ZGLOBAL._GameFramework.Content.ServiceProvider, ZGLOBAL._DeviceSetting.contentRootDirectory);
                                tempCont = result.selfContent;
                            }

                            result.textureTypeCon[i] = tempCont.Load<Texture2D>(texturesFilePath[i]);
                        }

                    }
                    catch
                    {
                        throw new Exception("Unable to load Texture2D or file does not exist |" + texturesFilePath[i]);
                    }

                }
                // Height and width come from the first texture; the other files are not compared
                // against it.
                tempHeight = (result.textureTypeCon[0] as Texture2D).Height;
                tempWidth = (result.textureTypeCon[0] as Texture2D).Width;
                #endregion
            }
            else if (textureType == TextureType.Texture3D)
            {
                #region Texture 3D
                result.textureTypeCon = new Texture3D[size];

                // Self storage creates one ContentManager up front, shared by every file in the
                // loop.
                if (storageType == ContentStorageType.Self)
                {
                    result.selfContent = new ContentManager(ZGLOBAL._GameFramework.Content.ServiceProvider, ZGLOBAL._DeviceSetting.contentRootDirectory);
                    tempCont = result.selfContent;
                }

                for (int i = 0; i < size; i++)
                {
                    try
                    {
                        result.textureTypeCon[i] = tempCont.Load<Texture3D>(texturesFilePath[i]);

                    }
                    catch
                    {
                        throw new Exception("Unable to load Texture3D type | non xnb compiled or file does not exist |" + texturesFilePath[i]);

                    }
                }
                // Only the first volume's height and width are kept.
                tempHeight = (result.textureTypeCon[0] as Texture3D).Height;
                tempWidth = (result.textureTypeCon[0] as Texture3D).Width;

                #endregion
            }
            else if (textureType == TextureType.TextureCube)
            {
                #region Texture Cube
                result.textureTypeCon = new TextureCube[size];

                if (storageType == ContentStorageType.Self)
                {
                    result.selfContent = new ContentManager(ZGLOBAL._GameFramework.Content.ServiceProvider, ZGLOBAL._DeviceSetting.contentRootDirectory);
                    tempCont = result.selfContent;
                }

                for (int i = 0; i < size; i++)
                {
                    try
                    {
                        result.textureTypeCon[i] = tempCont.Load<TextureCube>(texturesFilePath[i]);
                    }
                    catch
                    {
                        throw new Exception("Unable to load TextureCube type | non xnb compiled or file does not exist |" + texturesFilePath[i]);

                    }
                }

                // Cube faces are square, so Size supplies both dimensions.
                tempHeight = (result.textureTypeCon[0] as TextureCube).Size;
                tempWidth = (result.textureTypeCon[0] as TextureCube).Size;

                #endregion
            }
            else // if (texture == TextureType.Texture)
            {
                #region Texture
                result.textureTypeCon = new Microsoft.Xna.Framework.Graphics.Texture[size];

                for (int i = 0; i < size; i++)
                {
                    try
                    {
                        if (Helper.IO.GetFileNameFromFilePath(texturesFilePath[i], true).Contains("."))
                        {
                            using (Stream stream = TitleContainer.OpenStream(texturesFilePath[i]))
                            {
                                result.textureTypeCon[i] = Texture2D.FromStream(ZGLOBAL._3GD, stream);
                                stream.Close();
                            }
                        }
                        else
                        {
                            // The selfContent == null test creates one ContentManager for the
                            // first compiled file; tempCont keeps pointing at it for the remaining
                            // files.
                            if (storageType == ContentStorageType.Self && result.selfContent == null)
                            {
                                result.selfContent = new ContentManager(ZGLOBAL._GameFramework.Content.ServiceProvider, ZGLOBAL._DeviceSetting.contentRootDirectory);
                                tempCont = result.selfContent;
                            }

                            result.textureTypeCon[i] = tempCont.Load<Microsoft.Xna.Framework.Graphics.Texture>(texturesFilePath[i]);
                        }

                    }
                    catch
                    {
                        throw new Exception("Unable to load Texture type or file does not exist |" + texturesFilePath[i]);
                    }

                }
                #endregion
            }


            //Store Etc Details
            string temp = Helper.IO.GetFileNameFromFilePath(texturesFilePath[0], false);

            // memberCount equals the number of paths, and the name and URI are derived from the
            // first path only.
            result.memberCount = size;
            result.m_UID = GetAvailableUID();

            result.m_name = GetAvailableName(temp, 0);
            result.URI = texturesFilePath[0];
            result.StorageType = storageType;
            result.textureType = textureType;
            result.isBytesData = false;
            result.memberSpriteHeight = tempHeight;
            result.memberSpriteWidth = tempWidth;
            // Multi-file contents are the only loads in this manager that are marked animatable.
            result.isAnimatable = true;

            //Save to database
            if (animKeys != null)
                result.m_keys = animKeys;
            else
            {
                result.m_keys = new TextureAnimationKey[1];
                // Default key when none is given: the same constructor as the atlas loaders, but
                // with the file count as its third argument, e.g. 5 for five paths.
                result.m_keys[0] = new TextureAnimationKey(1, 0, texturesFilePath.Length, true, 30);
            }
            // Registered only after every file loaded, so one failing path leaves nothing
            // registered.
            m_textures.Add(result.m_UID, result);

            return result;

        }


        #endregion

        #region Internal Create

        /// <summary>
        /// Builds a solid-colour Texture2D through Helper.Graphics; height comes before width in
        /// both this signature and the helper call.
        /// </summary>
        public TextureContent Load(int height, int width, Color color)
        {
            TextureContent result = new TextureContent();

            int tempHeight = height;
            int tempWidth = width;


            result.textureTypeCon = new Texture2D[1];
            result.textureTypeCon[0] = Helper.Graphics.CreateColoredTexture2D(height, width, color);

            //Store Etc Details
            string temp = Helper.IO.GetFileNameFromFilePath(color.ToString(), false);


            // The name comes from the colour's string form passed through the file-name helper, so
            // repeated requests for one colour get numbered names from GetAvailableName; no URI is
            // set.
            result.memberCount = 1;
            result.m_UID = GetAvailableUID();

            result.m_name = GetAvailableName(temp, 0);
            result.StorageType = ContentStorageType.Self;
            result.textureType = TextureType.Texture2D;
            result.isAnimatable = false;
            result.isBytesData = false;
            result.memberSpriteHeight = tempHeight;
            result.memberSpriteWidth = tempWidth;


            //Save to database
            m_textures.Add(result.m_UID, result);

            return result;

        }

        // a texture another content (a compiled model) already holds, under its own name
        internal TextureContent Load(Texture2D texture, string name)
        {
            // If any registered content already holds this exact texture object as member 0 it is
            // returned and name is ignored, so this method does not register one texture twice.
            foreach (var item in m_textures)
            {
                if (item.Value.GetTexture(0) == texture)
                    return item.Value;
            }

            TextureContent result = new TextureContent();

            result.textureTypeCon = new Texture2D[1];
            result.textureTypeCon[0] = texture;

            result.memberCount = 1;
            result.m_UID = GetAvailableUID();

            result.m_name = GetAvailableName(name, 0);
            // The URI is the texture's own Name.
            result.URI = texture.Name;
            // Recorded as Global storage.
            result.StorageType = ContentStorageType.Global;
            result.textureType = TextureType.Texture2D;
            result.isAnimatable = false;
            result.isBytesData = false;
            result.memberSpriteHeight = texture.Height;
            result.memberSpriteWidth = texture.Width;

            m_textures.Add(result.m_UID, result);

            return result;
        }

        /// <summary>
        /// RenderTarget2D derives from Texture2D, so the target itself is stored; the content holds
        /// the live target, and later draws into it show up through this content.
        /// </summary>
        public TextureContent Load(RenderTarget2D renderTarget)
        {
            TextureContent result = new TextureContent();

            result.textureTypeCon = new Texture2D[1];
            result.textureTypeCon[0] = renderTarget;

            //Store Etc Details
            string temp = "RT";

            // Every render target is named from "RT", so successive ones become RT, RT1, RT2 and
            // so on.
            result.memberCount = 1;
            result.m_UID = GetAvailableUID();

            result.m_name = GetAvailableName(temp, 0);
            result.StorageType = ContentStorageType.Self;
            result.textureType = TextureType.Texture2D;
            result.isAnimatable = false;
            result.isBytesData = false;
            result.memberSpriteHeight = renderTarget.Height;
            result.memberSpriteWidth = renderTarget.Width;


            //Save to database
            m_textures.Add(result.m_UID, result);

            return result;

        }



        #endregion

        #region Atlas

        /// <summary>
        /// Load the whole TextureAtlas File. Atlas file cannot be null
        /// </summary>
        public Texture2DAtlas LoadTextureAtlasHandle(string textureFilePath)
        {

            // The atlas handle is neither added to m_textures nor given a UID; the caller keeps it
            // and passes it to the atlas Load overloads.
            Texture2DAtlas result = new Texture2DAtlas();

            try
            {
                // Dotted names are streamed straight into a Texture2D; names without a dot load
                // through a new ContentManager kept in the handle's selfContent.
                if (Helper.IO.GetFileNameFromFilePath(textureFilePath, true).Contains("."))
                { //Stream it


                    using (Stream stream = TitleContainer.OpenStream(textureFilePath))
                    {
                        result.textureTypeCon = Texture2D.FromStream(ZGLOBAL._3GD, stream);
                        stream.Close();
                    }
                }
                else
                {//Compiled file

                    result.selfContent = new ContentManager(ZGLOBAL._GameFramework.Content.ServiceProvider, ZGLOBAL._DeviceSetting.contentRootDirectory);
                    result.textureTypeCon = result.selfContent.Load<Texture2D>(textureFilePath);

                }

            }
            catch
            {
                throw new Exception("Unable to load Texture2D or file does not exist |" + textureFilePath);
            }


            // The URI stored here is what the atlas Load overloads later use to name and tag the
            // cut textures.
            result.URI = textureFilePath;

            // The handle's size is the whole atlas, not one sprite.
            result.memberSpriteHeight = result.textureTypeCon.Height;
            result.memberSpriteWidth = result.textureTypeCon.Width;

            return result;
        }

        #endregion

        #region Get Managed Resources

        /* 
         Get Collection Indexing - One by One
        */
        public TextureContent GetContent(int index)
        {
            // index is a position in the dictionary's enumeration order, not a UID; out-of-range
            // values return null and a hit walks up to index + 1 entries.
            if (index < 0 | index >= m_textures.Count)
                return null;

            int loop = 0;
            foreach (var item in m_textures)
            {
                if (loop == index)
                    return item.Value;

                loop++;
            }

            return null;
        }

        /* 
         Get Managed Resources - By Unique Identifier (UID)
        */
        public TextureContent GetContent(uint UID)
        {

            TextureContent resource = null;

            // Direct hash lookup; a missing UID returns null.
            if (!m_textures.TryGetValue(UID, out resource))
                return null;
            else
                return resource;
        }

        /* 
         Get Managed Resources - By Unique Name
        */
        public TextureContent GetContent(string name)
        {

            // Null or empty names never match; otherwise the first entry whose name is equal is
            // returned after a linear scan.
            if (name == null || name == "")
                return null;


            foreach (var item in m_textures)
            {
                if (item.Value.name == name)
                    return item.Value;
            }

            return null;


        }


        /*
         * Get the UID by URI
         */
        public bool GetContent(string uri, out uint uid)
        {

            // uid is 0 on failure, a value GetAvailableUID never returns, and the first entry with
            // an equal URI wins.
            uid = 0;

            if (uri == null || uri == "")
                return false;


            foreach (var item in m_textures)
            {
                if (item.Value.URI == uri)
                {
                    uid = item.Value.UID;
                    return true;
                }
            }

            return false;


        }

        #endregion

        #region Remove

        /*
         * Remove Resource By Collection Indexing
         */
        public bool Remove(int index)
        {
            // Same index meaning as GetContent(int); returning right after Remove keeps the loop
            // from going on over a dictionary changed during enumeration.
            if (index < 0 | index >= m_textures.Count)
                return false;

            int loop = 0;
            foreach (var item in m_textures)
            {
                if (loop == index)
                {
                    // The content releases its resources before its entry is dropped.
                    item.Value.unmanagedObject();
                    m_textures.Remove(item.Key);
                    return true;

                }
                loop++;
            }

            return false;
        }


        /*
         * Remove Resource By UID
         */
        public bool Remove(uint UID)
        {
            // UID 0 is never issued, so it is rejected outright.
            if (UID == 0)
                return false;


            TextureContent resource = null;
            // An unknown UID skips the release, and the Remove result below then reports false.
            if (m_textures.TryGetValue(UID, out resource))
                resource.unmanagedObject();

            resource = null;

            if (m_textures.Remove(UID))
                return true;
            else
                return false;

        }


        /* 
         Remove Managed Resource - By Unique Name
        */
        public bool Remove(string name)
        {
            if (name == null || name == "")
                return false;

            foreach (var item in m_textures)
            {
                // Only the first entry with a matching name is released and removed, followed by
                // an immediate return.
                if (item.Value.name == name)
                {
                    item.Value.unmanagedObject();
                    m_textures.Remove(item.Key);
                    return true;
                }

            }
            return false;


        }


        /*
         * Remove All Resource 
         */
        public void Clear()
        {

            // Contents are released during enumeration and the dictionary is emptied only
            // afterward, because the loop itself does not change the collection.
            foreach (var item in m_textures)
            {
                item.Value.unmanagedObject();
            }
            m_textures.Clear();

        }


        /*
         * Remove by Storage Type
         */
        internal void RemoveAll(ContentStorageType storageType)
        {
            uint tempuid;
            // After each removal the foreach is abandoned with break and the scan restarts from
            // the start, so the dictionary is never changed under a running enumeration; the loop
            // ends after a full pass that removes nothing. With k matching entries this makes k +
            // 1 passes.
            bool isgoingToRepeat = true;
            while (isgoingToRepeat)
            {
                isgoingToRepeat = false;

                foreach (var item in m_textures)
                {
                    // Only entries whose StorageType equals the requested one are released and
                    // removed; the three branches differ only in the value compared.
                    if (storageType == ContentStorageType.Scene)
                    {
                        if (item.Value.StorageType == ContentStorageType.Scene)
                        {
                            tempuid = item.Key;
                            item.Value.unmanagedObject();
                            m_textures.Remove(tempuid);
                            isgoingToRepeat = true;
                            break;
                        }

                    }

                    else if (storageType == ContentStorageType.Self)
                    {
                        if (item.Value.StorageType == ContentStorageType.Self)
                        {
                            tempuid = item.Key;
                            item.Value.unmanagedObject();
                            m_textures.Remove(tempuid);
                            isgoingToRepeat = true;
                            break;
                        }

                    }
                    else if (storageType == ContentStorageType.Global)
                    {
                        if (item.Value.StorageType == ContentStorageType.Global)
                        {
                            tempuid = item.Key;
                            item.Value.unmanagedObject();
                            m_textures.Remove(tempuid);
                            isgoingToRepeat = true;
                            break;
                        }

                    }

                }
            }


        }


        #endregion

        #region External Tools
        /*
        * IMPORTANT - Unique Management Name for Texture Content Manager
        */

        private uint GetAvailableUID()
        {

            // Fast path: bump the counter, e.g. 41 becomes 42 and 42 is returned. The counter
            // never goes down on removal, so UIDs are not reused while it is below the limit.
            if (m_MaxUID < 4294967295)
            {

                m_MaxUID++;
                if (m_MaxUID < 4294967295)
                    return m_MaxUID;

            }

            // Once the counter has reached 4294967295 (uint.MaxValue), the first unused key from 1
            // upward is returned; neither 0 nor uint.MaxValue is ever returned.
            for (uint i = 1; i < 4294967295; i++)
            {
                if (!m_textures.ContainsKey(i))
                    return i;

            }

            // Reached only when every key from 1 to uint.MaxValue - 1 is in use.
            throw new Exception("TextMngr.Create | Exceeds font content manager maximum collection capacity");

        }

        /// <summary>
        /// Internal alias for GetAvailableName.
        /// </summary>
        internal string GetUniqueName(string pName, uint pSkipMyUID) { return GetAvailableName(pName, pSkipMyUID); }

        internal string GetAvailableName(string pName, uint pSkipMyUID)
        {
            // Tries pName, then pName1, pName2 and so on until no other entry has that name; e.g.
            // with "tree" and "tree1" registered, "tree" yields "tree2". Each candidate is built
            // from the original pName, so suffixes do not pile up.
            int count = 0;
            string tempName = pName;

            bool isTaken = false;
            while (true)
            {
                if (count > 0)
                    tempName = pName + count.ToString();

                isTaken = false;
                foreach (var item in m_textures)
                {
                    if (item.Value.name == tempName)
                    {
                        // When a content is renamed, pSkipMyUID is its own UID so its current name
                        // does not count as taken; 0 turns the skip off, and no entry ever has UID
                        // 0.
                        if (pSkipMyUID > 0 & item.Key == pSkipMyUID) //Skip Checking if it is checking ourselves during name property changing
                        {
                            continue;
                        }
                        isTaken = true;
                        break;
                    }
                }


                if (isTaken == false) //No name is duplicated occured
                    return tempName;

                count++;
            }


        }


        #endregion

        /// <summary>
        /// Number of registered contents; atlas handles are not counted since they are never
        /// registered.
        /// </summary>
        public int Count
        {
            get { return m_textures.Count; }
        }

    }
}
