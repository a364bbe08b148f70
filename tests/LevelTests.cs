/*
 * Drives the level loading and tilemap code through the test harness's Game and Engine helpers.
 * Scenes are loaded, trigger entries are sent by hand as messages, and time is advanced in fixed
 * steps before asserting on chunks, collider paths, entities and the active scene. The Built
 * helper makes a tilemap without a scene, so chunk painting and collider generation can be checked
 * on small hand-written tile arrays. FMOD's RuntimeManager is read as lists of started and stopped
 * event paths, which the title test counts across scene loads.
 */
using System.Collections.Generic;
using System.Linq;
using BatGame;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEditor;
using Xunit;

public class LevelTests
{
    [Fact]
    public void EntryBuildsLevelOneAndEachGoalBringsTheNextThenTheCredits()
    {
        Game.Load("_Scenes/Sandbox");
        var map = Game.Find<Tilemap>("Tilemap");
        var grid = Game.Find<CollisionGrid>("CollisionGrid");
        Assert.Equal("Level1", map.data.name);
        Assert.Equal(map.tileset.GetTile(0)[0], map.chunks[0].buffer.GetPixels(0, 0, 1, 1)[0]);
        // 16 x 10 tiles: 4 x 3 chunks; the walls but the corners, and the four slopes, are exposed.
        Assert.Equal(12, map.chunks.Length);
        // The 48 paths: 14 is 16 columns less the two corners, on both the top and bottom walls; 8
        // is 10 rows less the two corners, on each side; 4 is one per slope.
        Assert.Equal(2 * 14 + 2 * 8 + 4, grid.coll.pathCount);
        Assert.Equal(new Vector3(14, 5), map.goalZone.transform.position);
        Assert.Equal(new Vector3(1, 2, 1), map.goalZone.transform.localScale);
        // Entity 1 is turned 45 degrees, so its local right axis maps to (cos 45, sin 45).
        Assert.True(new Vector3(0.70710677f, 0.70710677f) == map.entities[1].transform.rotation * Vector3.right);
        Assert.Equal(Vector3.one, map.entities[2].transform.localScale);
        // Captured before the goal so the old objects can be checked as destroyed, which Unity's
        // == reports as equal to null.
        var levelOne = map.entities.Select(e => e.gameObject).ToList();
        var levelOneChunks = map.chunks.Select(c => c.renderer.gameObject).ToList();

        // Sends the goal the trigger message with the bat's collider, as a physics overlap would,
        // then one 0.02 s step lets the level swap run.
        map.goalZone.gameObject.SendMessage("OnTriggerEnter2D", Game.Find<Collider2D>("Bat"));
        Game.Run(0.02f);
        Assert.Equal("Level2", map.data.name);
        Assert.All(levelOne, e => Assert.True(e == null));
        // 12 x 8 tiles: 3 x 2 chunks; the surplus chunks are gone and a reused one moves to its new place.
        Assert.Equal(6, map.chunks.Length);
        Assert.All(levelOneChunks.Skip(6), c => Assert.True(c == null));
        // In a grid three chunks wide, chunk 3 is column 0, row 1, so it sits one chunk (4 tiles)
        // up, at (0, 4).
        Assert.Equal(new Vector3(0, 4), map.chunks[3].renderer.transform.localPosition);
        // A 12 by 8 room has 10 and 6 exposed wall tiles per side, plus the four slopes: 36 paths.
        Assert.Equal(2 * 10 + 2 * 6 + 4, grid.coll.pathCount);

        map.goalZone.gameObject.SendMessage("OnTriggerEnter2D", Game.Find<Collider2D>("Bat"));
        Game.Run(0.02f);
        Assert.Equal("Credits", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BuiltAgainFromTheEditorALevelKeepsOneSetOfEntities()
    {
        Game.Load("_Scenes/Sandbox");
        var map = Game.Find<Tilemap>("Tilemap");
        // With play mode off, Build runs as it would in the editor, and the counts check that a
        // rebuild leaves three Entity children and three list entries, not a second set.
        EditorApplication.isPlaying = false;
        map.Build();
        Assert.Equal(3, map.GetComponentsInChildren<Entity>().Length);
        Assert.Equal(3, map.entities.Count);
    }

    [Fact]
    public void TitleStartsItsMusicReloadsStartsTheGameAndQuits()
    {
        Game.Load("_Scenes/Main_Menu");
        var title = Game.Find<UI_Manager>("UI_Manager");
        Assert.Equal(new[] { "event:/Ambience/TitleMenu" }, RuntimeManager.started);

        // R reloads the menu: after 0.04 s the old UI_Manager is destroyed and the new one has
        // started the music a second time.
        Engine.PressKey(KeyCode.R);
        Game.Run(0.04f);
        Assert.True(title == null);
        Assert.Equal("Main_Menu", SceneManager.GetActiveScene().name);
        Assert.Equal(2, RuntimeManager.started.Count);
        // The title music left behind stops, so reloads don't stack it.
        Assert.Equal(new[] { "event:/Ambience/TitleMenu" }, RuntimeManager.stopped);
        // QuitGame is expected to clear Application.isPlaying, and the test then carries on in the
        // same menu.
        Game.Find<UI_Manager>("UI_Manager").QuitGame();
        Assert.False(Application.isPlaying);

        Game.Find<Button>("StartButton").onClick.Invoke();
        Game.Run(0.04f);
        Assert.Equal("Sandbox", SceneManager.GetActiveScene().name);
        Assert.Equal(2, RuntimeManager.stopped.Count);

        // The Credits scene starts the same title event, its third start, and returning to the
        // menu stops it once more, making three stops.
        SceneManager.LoadScene("_Scenes/Credits");
        Game.Run(0.04f);
        Assert.Equal(3, RuntimeManager.started.Count(e => e == "event:/Ambience/TitleMenu"));
        SceneManager.LoadScene("_Scenes/Main_Menu");
        Game.Run(0.02f);
        Assert.Equal(3, RuntimeManager.stopped.Count);
    }

    /// <summary>A Tilemap built from the given tiles with the scenes' tileset, and a grid made from it.</summary>
    static (Tilemap, PolygonCollider2D) Built(int width, int height, params int[] tiles)
    {
        Scenes.Setup();
        // Chunk and entity lists start empty so that Build creates every chunk itself; the grid
        // reads the built map, so Build must come first.
        var map = new GameObject("Tilemap").AddComponent<Tilemap>();
        map.tileset = Scenes.MakeTileset();
        map.data = ScriptableObject.CreateInstance<LevelData>();
        map.data.width = width;
        map.data.height = height;
        map.data.tiles = tiles;
        map.data.entities = new LevelEntity[0];
        map.chunks = new Tilemap.Chunk[0];
        map.entities = new List<Entity>();
        map.Build();
        var grid = new GameObject("Grid").AddComponent<CollisionGrid>();
        // coll is taken from the collider on the same object before GenerateFromTilemap gives it
        // its paths.
        grid.coll = grid.GetComponent<PolygonCollider2D>();
        grid.GenerateFromTilemap(map);
        return (map, grid.coll);
    }

    [Fact]
    public void BuildPaintsTilesIntoTheirChunksAndTheGridGetsAPathPerExposedTile()
    {
        var (map, coll) = Built(6, 5,
            0, 0, 0, 0, 0, -1,
            0, 0, 0, 0, 0, -1,
            0, 0, 0, 0, 0, -1,
            1, -1, 2, 3, 4, 5,
            -1, -1, -1, -1, -1, -1);

        // 16 px tiles, 4 to a chunk: 96 x 80 px make 2 x 2 chunks, the last column 32 px wide.
        Assert.Equal(4, map.chunks.Length);
        Assert.Equal(32, map.chunks[1].buffer.width);
        // Rows are flipped: the top data row lands in the upper chunks, the bottom one stays clear.
        Assert.All(map.chunks[2].buffer.GetPixels(0, 0, 16, 16), c => Assert.Equal(map.tileset.GetTile(0)[0], c));
        Assert.All(map.chunks[1].buffer.GetPixels(16, 16, 16, 16), c => Assert.Equal(map.tileset.GetTile(5)[0], c));
        Assert.All(map.chunks[0].buffer.GetPixels(0, 0, 64, 16), c => Assert.Equal(Color.clear, c));
        // The chunk's sprite draws straight from its buffer texture.
        Assert.Same(map.chunks[3].buffer, map.chunks[3].renderer.sprite.texture);

        // Eight solid tiles are interior; the None tile gets no path.
        Assert.Equal(11, coll.pathCount);
        // Path 0 is the unit square of data row 0, column 4, flipped to y 4, listed
        // counterclockwise from its lower-left corner.
        Assert.Equal(new[] { new Vector2(4, 4), new Vector2(5, 4), new Vector2(5, 5), new Vector2(4, 5) }, coll.GetPath(0));
    }

    [Fact]
    public void EachSlopeKeepsThreeCornersOfItsTile()
    {
        // A strip of slopes 1 to 4 and one empty tile gives four three-point paths, one per slope
        // and none for -1.
        var (_, coll) = Built(5, 1, 1, 2, 3, 4, -1);
        Assert.Equal(4, coll.pathCount);
        // Tiles 1 and 2 keep both lower corners plus the upper-right or upper-left one; tiles 3
        // and 4 keep both upper corners plus the lower-right or lower-left one.
        Assert.Equal(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1) }, coll.GetPath(0));
        Assert.Equal(new[] { new Vector2(1, 0), new Vector2(2, 0), new Vector2(1, 1) }, coll.GetPath(1));
        Assert.Equal(new[] { new Vector2(3, 1), new Vector2(3, 0), new Vector2(2, 1) }, coll.GetPath(2));
        Assert.Equal(new[] { new Vector2(4, 1), new Vector2(3, 0), new Vector2(3, 1) }, coll.GetPath(3));
    }
}
