using UnityEngine;

namespace BatGame
{
    /// <summary>
    /// Generates a PolygonCollider2D for a given Tilemap's exposed tiles.
    /// Each exposed tile becomes its own path on the collider.
    /// </summary>
    [RequireComponent(typeof(PolygonCollider2D))]
    public class CollisionGrid : MonoBehaviour
    {
        /// <summary>
        /// Left as assigned in the inspector; GenerateFromTilemap writes its paths here and
        /// replaces any paths already present.
        /// </summary>
        public PolygonCollider2D coll;
        public Tilemap map;

        /// <summary>
        /// Runs once at start, so the map's data and size must already be set, since width and
        /// height are filled in by CreateChunks rather than read from the level data.
        /// </summary>
        private void Start()
        {
            // For demonstration purposes: builds it's mesh from the attached Tilemap at game start.
            // In your actual project, you probably will want to call this once to build your collider
            // when the level has been loaded.
            GenerateFromTilemap(map);
        }

        /// <summary>
        /// Generates a PolygonCollider from a given Tilemap.
        /// 
        /// In the interests of being faster, this does not merge overlapping
        /// geometry: every exposed tile is added as a separate path, shaped
        /// by its collision type.
        /// </summary>
        /// <param name="tilemap"></param>
        public void GenerateFromTilemap(Tilemap tilemap)
        {
            // One array per exposed tile, each becoming one collider path in the same order.
            var points = new System.Collections.Generic.List<Vector2[]>();
            
            // TLDR: only generate shapes for tiles that are exposed to the outside world.
            // If all four direct neighbors are solid, the tile is "interior" and can be ignored,
            // while any tile with a non-solid neighbor is "exposed" and the generator needs
            // to take note.
            for (int y = 0; y < tilemap.height; y++)
            {
                // Scans the level data row-major from the top row down, matching the index y *
                // width + x.
                for (int x = 0; x < tilemap.width; x++)
                {
                    // look up this tile's metadata
                    var tileId = tilemap.data.tiles[y * tilemap.width + x];
                    // Find returns a default TileMetadata when no entry has this id, so an
                    // unlisted id, including -1 for an empty cell, gets the enum's default
                    // collision type.
                    var metadata = tilemap.tileset.metadata.Find(t => t.id == tileId);
                    
                    // if any of the adjacent tiles ain't getting touched, we 
                    // have a collidable side
                    var touchingAny = true;
                    // A neighbour outside the map never clears touchingAny, so edge tiles count as
                    // interior on that side and the map border gets no shape of its own.
                    if (tilemap.IsInBounds(x - 1, y))
                    {
                        var neighborId = tilemap.data.tiles[y * tilemap.width + (x - 1)];
                        var neighborMetadata = tilemap.tileset.metadata.Find(t => t.id == neighborId);

                        if (neighborMetadata.collisionType != TileCollisionType.Solid)
                            touchingAny = false;
                    }

                    // Each later check is skipped once a non-solid neighbour has been found,
                    // because one open side is enough to keep the tile.
                    if (touchingAny && tilemap.IsInBounds(x + 1, y))
                    {
                        var neighborId = tilemap.data.tiles[y * tilemap.width + (x + 1)];
                        var neighborMetadata = tilemap.tileset.metadata.Find(t => t.id == neighborId);

                        if (neighborMetadata.collisionType != TileCollisionType.Solid)
                            touchingAny = false;
                    }

                    // y - 1 is the row above in the data, since rows run top down here.
                    if (touchingAny && tilemap.IsInBounds(x, y - 1))
                    {
                        var neighborId = tilemap.data.tiles[(y - 1) * tilemap.width + x];
                        var neighborMetadata = tilemap.tileset.metadata.Find(t => t.id == neighborId);

                        if (neighborMetadata.collisionType != TileCollisionType.Solid)
                            touchingAny = false;
                    }

                    if (touchingAny && tilemap.IsInBounds(x, y + 1))
                    {
                        var neighborId = tilemap.data.tiles[(y + 1) * tilemap.width + x];
                        var neighborMetadata = tilemap.tileset.metadata.Find(t => t.id == neighborId);

                        if (neighborMetadata.collisionType != TileCollisionType.Solid)
                            touchingAny = false;
                    }

                    // Interior tiles are dropped entirely; for example a 3x3 block of solid tiles
                    // yields eight paths, not nine.
                    if (touchingAny)
                        continue;

                    // add an exposed quad
                    Vector2 
                        topLeft, topRight, 
                        bottomLeft, bottomRight;

                    // Data rows count from the top but world y grows upward, so row 0 of a 5-high
                    // map sits at y = 4 to 5.
                    var flippedY = tilemap.height - 1 - y;
                    bottomLeft  = new Vector2(x,     flippedY);
                    bottomRight = new Vector2(x + 1, flippedY);
                    topLeft     = new Vector2(x,     flippedY + 1);
                    topRight    = new Vector2(x + 1, flippedY + 1);

                    // The switch uses this tile's own type, so an exposed None tile is still
                    // skipped here after the neighbour test.
                    switch (metadata.collisionType)
                    {
                        case TileCollisionType.Solid:
                            Vector2[] path = { bottomLeft, bottomRight, topRight, topLeft };
                            points.Add(path);
                            break;

                        // The slopes keep three of the four corners, the dropped corner giving
                        // each shape its name; Solid keeps all four, counter-clockwise from bottom
                        // left.
                        case TileCollisionType.DiagonalBottomRight:
                            Vector2[] path1 = { bottomLeft, bottomRight, topRight };
                            points.Add(path1);
                            break;

                        case TileCollisionType.DiagonalBottomLeft:
                            Vector2[] path2 = { bottomLeft, bottomRight, topLeft };
                            points.Add(path2);
                            break;

                        case TileCollisionType.DiagonalTopRight:
                            Vector2[] path3 = { topRight, bottomRight, topLeft };
                            points.Add(path3);
                            break;

                        case TileCollisionType.DiagonalTopLeft:
                            Vector2[] path4 = { topRight, bottomLeft, topLeft };
                            points.Add(path4);
                            break;

                        // The continue moves to the next x, the same as a break would do here,
                        // since nothing follows the switch in the loop.
                        case TileCollisionType.None:
                            continue;
                    }
                }
            }

            // An empty result throws before the collider is touched, so its old paths stay as they
            // were.
            if (points.Count == 0)
                throw new UnityException("None of your tiles are marked as solid! Did you mean to do that?");

            // Setting pathCount first sizes the collider so every index passed to SetPath below
            // exists.
            coll.pathCount = points.Count;
            for (int i = 0; i < points.Count; i++)
            {
                coll.SetPath(i, points[i]);
            }
        }
    }
}
