using UnityEngine;
using System.Collections.Generic;
using System;

namespace BatGame
{
    /// <summary>
    /// Tilemaps lay out a grid of tiles across chunks of sprites.
    /// </summary>
    public class Tilemap : MonoBehaviour
    {
        /// <summary>
        /// A Tilemap is composed of a series of seperated tile chunks. This is
        /// so that when we update the Tilemap we only need to update the related 
        /// chunks once. If we didn't do this, then when changing a pixel on a sprite
        /// you'd have to refresh the entire layout.
        /// </summary>
        [Serializable]
        public class Chunk
        {
            /// <summary>
            /// Chunk grid position; index is row * chunkCols + col.
            /// </summary>
            public int col;
            public int row;
            public int index;
            public Texture2D buffer;
            public Sprite sprite;
            public SpriteRenderer renderer;
            /// <summary>
            /// Measured in tiles, which become world units since sprites use tileSize pixels per
            /// unit.
            /// </summary>
            public Vector2 offset;
        }

        // maximum size of a chunk
        const int MAX_CHUNK_SIZE = 64;

        //We want to hide the editingEnabled checkbox from the inspector
		 // but we need to know if the level editor is running in another script
		[HideInInspector]
        public bool editingEnabled = false;
        /// <summary>
        /// Applied to chunk textures only when they are created in CreateChunks.
        /// </summary>
        public FilterMode textureFiltering = FilterMode.Point;
        public LevelData data;
        public Tileset tileset;
        public EntityLibrary entityLibrary;

        [HideInInspector]
        public int chunkCols;

        [HideInInspector]
        public int chunkRows;

        // how many tiles a chunk holds
        [HideInInspector]
        public int tilesPerChunk;

        [HideInInspector]
        public int width = 0;

        [HideInInspector]
        public int height = 0;

        // Width/Height in pixels
        int pixelWidth = 0;
        /// <summary>
        /// Only CreateChunks sets these two.
        /// </summary>
        int pixelHeight = 0;

        // Zero-index based collection of the chunks
        public Chunk[] chunks;

        // Entities, added at build
        public List<Entity> entities;

        // goal zone the bat ends in
        public GoalZone goalZone;

        // editor setup, pull all us into place
        public void Build()
        {
            // figure out the number of tiles per chunk first!
            tilesPerChunk = MAX_CHUNK_SIZE / tileset.tileSize;

            // The order matters: chunks must exist before painting, and painting must come before
            // the sprites are made from the buffers.
            CreateChunks( data.width, data.height );
            PaintMap();
            RenderSprites();

            // stomp all of the entities on the level no matter what
            // (they're probably just the outdated ones leftover from last
            // build if you built the level manually in the editor)
            TeardownEntities();
            AddEntities();
        }

        /// <summary>
        /// Sets up the chunks for a tilemap with a width/height
        /// </summary>
        public void CreateChunks( int width, int height )
        {
            this.width = width;
            this.height = height;

            // the pixels we have to work with!
            pixelWidth = width * tileset.tileSize;
            pixelHeight = height * tileset.tileSize;

            // the (square) area of tiles that a single chunk represents
            // given chunk size = 64 x 64 and tile size = 32 x 32:

            // our grid is 10 x 16 with n tiles, chunks would be:
            // chunkCols = 10 / (64 / 32) = 5
            // chunkRows = 16 / (64 / 32) = 8
            // so where each chunk represents 2 x 2 tile maps

            chunkCols = Mathf.CeilToInt( ( width  * tileset.tileSize ) / ( float )MAX_CHUNK_SIZE );
            // Divides in floats so a part-filled last chunk still counts; for example 10 tiles of
            // 16 px give 160/64 = 2.5, rounded up to 3.
            chunkRows = Mathf.CeilToInt( ( height * tileset.tileSize ) / ( float )MAX_CHUNK_SIZE );

            // surplus chunks take their renderers with them
            for ( int i = chunkCols * chunkRows; i < chunks.Length; ++i )
                if ( chunks[ i ].renderer != null ) Destroy( chunks[ i ].renderer.gameObject );

            // make the chunk collection a fixed size
            Array.Resize( ref chunks, chunkCols * chunkRows );

            // all the associated textures need to be no larger than 64 x 64,
            // but can be smaller, so iterate over the total bounds sizing
            // them accordingly
            var remainingWidth  = pixelWidth;
            var remainingHeight = pixelHeight;

            int index = 0;
            for ( int row = 0; row < chunkRows; ++row )
            {
                for ( int col = 0; col < chunkCols; ++col )
                {
                    // Existing chunks are reused so they keep their renderers, but each gets a new
                    // texture, and the old one goes.
                    var chunk = chunks[ index ];
                    if ( chunk == null ) chunk = new Chunk();

                    chunk.index  = index;
                    chunk.col    = col;
                    chunk.row    = row;
                    chunk.offset = new Vector2( col * tilesPerChunk, row * tilesPerChunk );

                    // Clamped to tileSize..64 px; the last column or row takes the remainder, for
                    // example 160 px gives 64, 64, 32.
                    int min_width  = Mathf.Max( Mathf.Min( remainingWidth,  MAX_CHUNK_SIZE ), tileset.tileSize );
                    int min_height = Mathf.Max( Mathf.Min( remainingHeight, MAX_CHUNK_SIZE ), tileset.tileSize );

                    if ( chunk.buffer != null ) DestroyImmediate( chunk.buffer );
                    chunk.buffer = new Texture2D( min_width, min_height, TextureFormat.ARGB32, false );
                    chunk.buffer.filterMode = textureFiltering;
                    chunk.buffer.wrapMode = TextureWrapMode.Clamp;

                    chunks[ index ] = chunk;

                    // chunks decrease in width until the last column, which we want
                    // to reset the width and begin decreasing our height...
                    remainingWidth -= min_width;

                    // Height is only used up once per row, on the last column.
                    if ( col == chunkCols - 1 )
                        remainingHeight -= min_height;

                    // next!
                    index++;
                }

                // starting over the next row down, so reset the width
                remainingWidth = pixelWidth;
            }
        }

        public void TeardownEntities()
        {
            // Destroy is for play mode; in the editor the old entities go at once.
            if ( Application.isPlaying )
            {
                // The whole GameObject goes, so no old object stays on screen with its collider.
                foreach ( var entity in GetComponentsInChildren<Entity>() )
                    Destroy( entity.gameObject );
            }
            else
            {
                foreach ( var entity in GetComponentsInChildren<Entity>() )
                    DestroyImmediate( entity.gameObject );
            }

            entities.Clear();
        }

        public void AddEntities()
        {
            foreach ( var entity in data.entities )
            {
                var info = entityLibrary.GetEntity( entity.id );
                // A missing library entry has a null prefab, which makes Instantiate fail.
                var inst = Instantiate( info.prefab );

                // rotation
                inst.transform.rotation = Quaternion.AngleAxis( entity.rotation, Vector3.forward );

                inst.transform.position = entity.position;

                // A scale of exactly (0,0) is taken as unset and becomes 1; z comes from the
                // stored scale.
                if ( entity.scale.x == 0 && entity.scale.y == 0 )
                {
                    // zero is stupid!
                    inst.transform.localScale = Vector3.one;
                }
                else
                {
                    inst.transform.localScale = entity.scale;
                }

                // entity is OWNED by the tilemap baby
                inst.transform.SetParent( this.transform );
                // A prefab without an Entity component adds a null to the list.
                this.entities.Add( inst.GetComponent<Entity>() );

                // grab a reference to the goal for the bat if we have it
                var goal = inst.GetComponent<GoalZone>();
                // If several goals are placed, the last one wins.
                if ( goal != null )
                {
                    this.goalZone = goal;
                }
            }
        }

        /// <summary>
        /// This is the guts of Tilemaps. It's a really exxy function, so we want to call it only when
        /// we actually have the need to, not each and every time update is called -- that's just wasteful!
        /// 
        /// Basically we iterate over every chunk in the Tilemap collection and see if a SpriteRenderer
        /// has been attached to it. If not then we create a new SpriteRenderer; either way we position it,
        /// then (re)create the chunk's sprite from its buffer.
        /// </summary>
        public void RenderSprites()
        {
            // Needs CreateChunks to have filled the chunks array.
            for ( int i = 0; i < this.chunks.Length; ++i )
            {
                var chunk = this.chunks[ i ];

                // retrieve or create our renderer
                if ( chunk.renderer == null )
                {
                    // add a child to the container so that we can scale it down maintain the pixel look!
                    // normally if we just slapped a sprite renderer straight onto the Tilemap object
                    // then the sprite would appear super tiny, which we don't want
                    var container = new GameObject( "Chunk" + chunk.index );
                    container.transform.SetParent( this.gameObject.transform );
                    chunk.renderer = container.AddComponent<SpriteRenderer>();
                    // Loaded from a Resources folder on every new chunk; it has to be named
                    // LitSprite.
                    chunk.renderer.material = Resources.Load<Material>( "LitSprite" );
					chunk.renderer.sortingLayerName = "Tilemap";
                }

                // Every chunk, reused ones too, is placed by its tile-count offset from the bottom
                // left, which matches world units.
                chunk.renderer.transform.localPosition = chunk.offset;

                // create (or update) the sprite (makes for better editor rendering); the old one goes
                if ( chunk.sprite != null ) DestroyImmediate( chunk.sprite );
                chunk.sprite = Sprite.Create(
                   chunk.buffer,
                   new Rect( 0, 0, chunk.buffer.width, chunk.buffer.height ),
                   Vector2.zero, tileset.tileSize
                );

                // render it
                chunk.renderer.sprite = chunk.sprite;

                // overwrite the chunk
                this.chunks[ i ] = chunk;
            }
        }

        /// <summary>
        /// Paints every tile of the level data into the chunk buffers.
        /// 
        /// Rows in the level data run from the top down while the textures
        /// fill from the bottom up, so each row is flipped:
        /// 
        /// loop for 0...height
        ///   loop for 0...width
        ///     paint data.tiles[row * width + col] at (col, height - 1 - row)
        /// </summary>
        public void PaintMap()
        {
            // clear the tilemap (all transparent!)
            ClearMap();

            // iterate through the grid, reversing the row we are looking
            // at to account for the bottom-up textures
            for ( int row = 0; row < height; ++row )
            {
                for ( int col = 0; col < width; ++col )
                {
                    // The data must hold at least width*height entries, or this index runs out of
                    // range.
                    var tileId = this.data.tiles[ row * width + col ];
                    var flippedRow = height - 1 - row;

                    // count generated from the bottom left, per chunk
                    var cellX = col % tilesPerChunk;
                    var cellY = flippedRow % tilesPerChunk;

                    var texX = cellX * tileset.tileSize;
                    var texY = cellY * tileset.tileSize;

                    // Negative ids leave the cell transparent, as ClearMap left it.
                    if ( tileId > -1 )
                    {
                        // wanted the containing chunk...
                        var chunk = GetContainingChunk( col, flippedRow );
                        var tile = tileset.GetTile( tileId );

                        // now we want to place the tile
                        chunk.buffer.SetPixels( texX, texY, tileset.tileSize, tileset.tileSize, tile );
                    }
                }
            }

            // commit our changes
            foreach ( var chunk in chunks )
                chunk.buffer.Apply();
        }

        /// <summary>
        /// Determines if the given xy coords are in the Tilemap
        /// </summary>
        public bool IsInBounds( int x, int y )
        {
            // Bounds are in tiles, not pixels.
            return x > -1 && x < width && y > -1 && y < height;
        }

        /// <summary>
        /// Sets the tile id at the given x/y coords and updates the tileset buffer accordingly.
        /// </summary>
        /// <param name="x">column [0...width]</param>
        /// <param name="y">row [0...height]</param>
        public void SetTile( int tileId, int x, int y )
        {
            var flippedY = height - 1 - y;

            // update the dataset
            data.tiles[ flippedY * width + x ] = tileId;

            // count per chunk
            var cellX = x % tilesPerChunk;
            var cellY = y % tilesPerChunk;

            var texX = cellX * tileset.tileSize;
            var texY = cellY * tileset.tileSize;

            var chunk = GetContainingChunk( x, y );

            // repaint!
            if ( tileId > -1 )
            {
                var pixels = tileset.GetTile( tileId );
                chunk.buffer.SetPixels( texX, texY, tileset.tileSize, tileset.tileSize, pixels );
            }
            else
            {
                var pixels = new Color[tileset.tileSize * tileset.tileSize];
                for ( int i = 0; i < pixels.Length; ++i )
                    pixels[ i ] = Color.clear;

                chunk.buffer.SetPixels( texX, texY, tileset.tileSize, tileset.tileSize, pixels );
            }

            chunk.buffer.Apply();
        }

        /// <summary>
        /// Clears the tilemap in its entirety
        /// </summary>
        void ClearMap()
        {
            foreach ( var chunk in this.chunks )
            {
                var clearColor = new Color[chunk.buffer.width * chunk.buffer.height];
                for ( int i = 0; i < clearColor.Length; ++i )
                    clearColor[ i ] = Color.clear;

                // The one-argument SetPixels fills the whole texture, so the array must match its
                // size.
                chunk.buffer.SetPixels( clearColor );
                chunk.buffer.Apply();
            }
        }

        Chunk GetContainingChunk( int col, int row )
        {
            var chunkX = col / tilesPerChunk;
            var chunkY = row / tilesPerChunk;

            // Row-major over the chunk grid, like the chunk index from CreateChunks.
            return this.chunks[ chunkY * chunkCols + chunkX ];
        }
    }
}
