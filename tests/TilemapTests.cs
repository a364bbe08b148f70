using System.Collections.Generic;
using BatGame;
using UnityEngine;
using Xunit;

public class TilemapTests
{
    [Fact]
    public void BuildPaintsTilesIntoTheirChunksAndTheGridGetsAPathPerExposedTile()
    {
        Scenes.Setup();
        var map = new GameObject("Tilemap").AddComponent<Tilemap>();
        map.tileset = Scenes.MakeTileset();
        map.data = Scenes.MakeLevel("Block", 6, 5);
        map.data.tiles = new[]
        {
            0, 0, 0, 0, 0, -1,
            0, 0, 0, 0, 0, -1,
            0, 0, 0, 0, 0, -1,
            1, -1, 2, 3, 4, 5,
            -1, -1, -1, -1, -1, -1
        };
        map.chunks = new Tilemap.Chunk[0];
        map.entities = new List<Entity>();
        map.Build();

        // 16 px tiles, 4 to a chunk: 96 x 80 px make 2 x 2 chunks, the last column 32 px wide.
        Assert.Equal(4, map.chunks.Length);
        Assert.Equal(32, map.chunks[1].buffer.width);
        // Rows are flipped: the top data row lands in the upper chunks, the bottom one stays clear.
        Assert.All(map.chunks[2].buffer.GetPixels(0, 0, 16, 16), c => Assert.Equal(map.tileset.GetTile(0)[0], c));
        Assert.All(map.chunks[1].buffer.GetPixels(16, 16, 16, 16), c => Assert.Equal(map.tileset.GetTile(5)[0], c));
        Assert.All(map.chunks[0].buffer.GetPixels(0, 0, 64, 16), c => Assert.Equal(Color.clear, c));
        Assert.Same(map.chunks[3].buffer, map.chunks[3].renderer.sprite.texture);

        var grid = new GameObject("Grid").AddComponent<CollisionGrid>();
        grid.coll = grid.GetComponent<PolygonCollider2D>();
        grid.GenerateFromTilemap(map);
        // Eight solid tiles are interior; the None tile gets no path.
        Assert.Equal(11, grid.coll.pathCount);
        Assert.Equal(new[] { new Vector2(4, 4), new Vector2(5, 4), new Vector2(5, 5), new Vector2(4, 5) }, grid.coll.GetPath(0));
    }
}
