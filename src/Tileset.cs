using System.Collections.Generic;
using UnityEngine;

namespace BatGame
{
    /// <summary>
    /// Tileset's are a collection of sprites of the same square size and their
    /// metadata.
    /// </summary>
    [CreateAssetMenu]
    public class Tileset : ScriptableObject
    {
        /// <summary>
        /// Describes a rect region on a texture.
        /// </summary>
        public struct TextureRect
        {
            /// <summary>
            /// Pixel coordinates, measured from the texture's bottom-left as GetPixels expects.
            /// </summary>
            public int x;
            public int y;
            public int width;
            public int height;

            public TextureRect(int x, int y, int width, int height)
            {
                this.x = x;
                this.y = y;
                this.width = width;
                this.height = height;
            }

            public override string ToString()
            {
                return string.Format("(x:{0}, y:{1}, width:{2}, height:{3})", x, y, width, height);
            }
        }

        /// <summary>
        /// Number of sprite columns
        /// </summary>
        public int cols;

        /// <summary>
        /// Number of sprite rows
        /// </summary>
        public int rows;

        /// <summary>
        /// Texture source
        /// </summary>
        public Texture2D source;

        /// <summary>
        /// Size of the tile sprites (should be square, yeh?)
        /// </summary>
        [Range(1, 1024)]
        public int tileSize;

        /// <summary>
        /// List of tile metadata
        /// </summary>
        public List<TileMetadata> metadata;

        // for pixel bashin'
        public bool cachePixels = true;

        /// <summary>
        /// Keyed by tile id; the cache is never cleared, so changes to the source texture after a
        /// read aren't picked up.
        /// </summary>
        Dictionary<int, Color[]> pixelCache = new Dictionary<int, Color[]>();

        /// <summary>
        /// Nothing calls this, so the field initialiser above is what creates the cache.
        /// </summary>
        void Initialize()
        {
            pixelCache = new Dictionary<int, Color[]>(cols * rows);
        }

        /// <summary>
        /// Retrieves the RGBA pixels for this sprite.
        /// </summary>
        public Color[] GetTile(int tileId)
        {
            // figure out the rectangle chunk this ID represents
            var sourceRect = GetRect(tileId);

            // cache the tile if we aren't already
            if (cachePixels)
            {
                // A cached read hands out the shared array itself, so a caller that changes it
                // changes the cache too.
                if (pixelCache.ContainsKey(tileId))
                {
                    return pixelCache[tileId];
                }
                else
                {
                    // The source texture must be readable, or GetPixels fails.
                    var pixels = source.GetPixels(sourceRect.x, sourceRect.y, sourceRect.width, sourceRect.height);
                    pixelCache[tileId] = pixels;
                    return pixels;
                }
            }
            else
            {
                var pixels = source.GetPixels(sourceRect.x, sourceRect.y, sourceRect.width, sourceRect.height);
                return pixels;
            }
        }

        /// <summary>
        /// Retrieves the Tile ID
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public int GetTileId(int col, int row)
        {
            // Ids run row-major, for example with 4 columns col 1 row 2 gives 9; anything out of
            // range gives -1.
            if (col > -1 && col < cols && row > -1 && row < rows)
                return (row * cols + col);
            else
                return -1;
        }

        /// <summary>
        /// Gets the rectangle, in pixels, of a tile on the texture based off the
        /// given tile id.
        /// </summary>
        TextureRect GetRect(int tileId)
        {
            // Throws for -1, so callers have to screen out empty tiles first.
            if (!IsValidId(tileId))
                throw new UnityException(string.Format("Invalid tile id given: {0}", tileId));

            // given the following three by three grid:
            // [0][1][2]
            // [3][4][5]
            // [6][7][8]
            // (3 % 3    ) * 46 = 0
            // (4 % 3    ) * 46 = 46
            // (8 % 3    ) * 46 = 92
            // ((3 - 0) / 3) * 46 = 46
            // ((4 - 1) / 3) * 46 = 46
            // ((8 - 2) / 3) * 46 = 92
            var tileCol = tileId % cols;
            // The row is counted from the texture's bottom, so id 0 is the bottom-left tile of the
            // sheet.
            var tileRow = (tileId - tileCol) / cols;
            return new TextureRect(tileCol * tileSize, tileRow * tileSize, tileSize, tileSize);
        }

        bool IsValidId(int tileId)
        {
            // The valid range is 0 to cols*rows - 1.
            return tileId > -1 && tileId < (cols * rows);
        }
    }
}
