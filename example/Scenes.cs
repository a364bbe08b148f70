/*
 * Builds, after each scene loads, the objects that scene needs, keyed on the loaded name: a
 * UI_Manager and a Start button for Main_Menu, a PlayAudio for Credits, and the full play area for
 * Sandbox. Setup must run once before any load. It resets Engine, registers the wave-renderer
 * prefab, a material and four chirp clips under the paths the scripts load, and hooks sceneLoaded.
 * Make creates every object with its parent, local position, layer and tag. Objects used only as
 * templates go through Engine.Prefab, which takes them out of the scene so they run no scripts and
 * outlive scene loads.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BatGame
{
    /// <summary>
    /// Builds in code the objects that loading each scene would make, wired as the inspector would, and
    /// registers the Resources assets that the scripts load. Art is a blank placeholder.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Layer number given to the echo, boulder, amplifier, collision grid, bells and grates.
        /// </summary>
        public const int Opaque = 10;

        /// <summary>Resets the world, registers the assets and builds each scene as it loads.</summary>
        public static void Setup()
        {
            // Reset also clears sceneLoaded and destroys every object. Any handler added before
            // Setup is therefore lost.
            Engine.Reset();
            var waveRenderer = new GameObject("WaveRenderer");
            // An alpha of 1 at both ends keeps the whole line opaque.
            waveRenderer.AddComponent<LineRenderer>().colorGradient = new Gradient
            {
                alphaKeys = new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) }
            };
            // Taken out of the scene before it is registered, so Resources hands back an object
            // that takes no part in frames.
            Engine.Prefab(waveRenderer);
            Engine.Register("Prefabs/WaveRenderer", waveRenderer);
            Engine.Register("LitSprite", new Material { name = "LitSprite" });
            // Registers BatChirp_3 to BatChirp_6, each one sample of one channel at 44100 Hz.
            for (int i = 3; i <= 6; i++)
                Engine.Register("Bat Chirps/BatChirp_" + i, AudioClip.Create("BatChirp_" + i, 1, 1, 44100, false));
            // Runs after the old root objects are destroyed. It tests only the last part of the
            // path, so "_Scenes/Main_Menu" arrives as Main_Menu.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == "Main_Menu") MainMenu();
                if (scene.name == "Sandbox") Sandbox();
                if (scene.name == "Credits") Make("PlayAudio").AddComponent<PlayAudio>();
            };
        }

        /// <summary>
        /// SetParent with false keeps the local values, so position is relative to the parent when
        /// one is given. A null parent leaves a root object, which the next scene load destroys.
        /// </summary>
        static GameObject Make(string name, Transform parent = null, Vector3 position = default, int layer = 0, string tag = "Untagged")
        {
            var go = new GameObject(name) { layer = layer, tag = tag };
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            return go;
        }

        /// <summary>
        /// A 1x1 sprite with its pivot at the corner and one pixel per unit, for fields that need a
        /// Sprite but no art.
        /// </summary>
        static Sprite Blank(string name)
        {
            var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero, 1);
            sprite.name = name;
            return sprite;
        }

        /// <summary>
        /// The button's click calls StartGame, which Program triggers by invoking onClick.
        /// </summary>
        static void MainMenu()
        {
            var ui = Make("UI_Manager").AddComponent<UI_Manager>();
            Make("StartButton").AddComponent<Button>().onClick.AddListener(ui.StartGame);
        }

        /// <summary>Tile ids 0 to 5: solid, the four slopes, and a tile that doesn't collide.</summary>
        public static Tileset MakeTileset()
        {
            // The 32x48 source holds 2 columns by 3 rows of 16-pixel tiles, one tile per id.
            var tileset = ScriptableObject.CreateInstance<Tileset>();
            tileset.name = "Cave";
            tileset.tileSize = 16;
            tileset.cols = 2;
            tileset.rows = 3;
            tileset.source = new Texture2D(32, 48);
            tileset.metadata = new List<TileMetadata>();
            var types = new[]
            {
                TileCollisionType.Solid, TileCollisionType.DiagonalBottomRight, TileCollisionType.DiagonalBottomLeft,
                TileCollisionType.DiagonalTopRight, TileCollisionType.DiagonalTopLeft, TileCollisionType.None
            };
            // Ids fill left to right, then move up a row. For example id 3 lands at pixel (16,16)
            // and id 5 at (16,32).
            for (int id = 0; id < types.Length; id++)
            {
                var colors = new Color[16 * 16];
                // Each tile is a flat colour, with green fixed at 0.5, red rising and blue falling
                // with the id. Id 0 is (0, 0.5, 1) and id 5 is (1, 0.5, 0).
                for (int i = 0; i < colors.Length; i++) colors[i] = new Color(id / 5f, 0.5f, 1 - id / 5f);
                tileset.source.SetPixels(id % 2 * 16, id / 2 * 16, 16, 16, colors);
                // Added in id order, so each entry's index in the list equals its id.
                tileset.metadata.Add(new TileMetadata { name = types[id].ToString(), id = id, collisionType = types[id] });
            }
            return tileset;
        }

        /// <summary>A room walled with solid tiles, a slope in each inner corner.</summary>
        public static LevelData MakeLevel(string name, int width, int height, params LevelEntity[] entities)
        {
            var level = ScriptableObject.CreateInstance<LevelData>();
            level.name = name;
            level.width = width;
            level.height = height;
            level.entities = entities;
            level.tiles = new int[width * height];
            // Tiles are stored row by row at index y * width + x. The border is tile 0 (Solid) and
            // the inside is -1, an id the tileset doesn't have.
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    level.tiles[y * width + x] = x == 0 || y == 0 || x == width - 1 || y == height - 1 ? 0 : -1;
            // Puts one slope one tile in from each corner. For Level1 (16x10), index 17 is (1,1)
            // and gets 4, index 30 is (14,1) and gets 3, index 129 is (1,8) and gets 2, and index
            // 142 is (14,8) and gets 1. Below a width or height of 4 the slopes overlap, and below
            // 3 they land on border tiles or outside the array.
            level.tiles[width + 1] = 4;
            level.tiles[2 * width - 2] = 3;
            level.tiles[(height - 2) * width + 1] = 2;
            level.tiles[(height - 1) * width - 2] = 1;
            return level;
        }

        /// <summary>
        /// A scale that is left out is default(Vector3), the zero vector, not Vector3.one.
        /// </summary>
        static LevelEntity Place(int id, float x, float y, float rotation = 0, Vector3 scale = default) =>
            new LevelEntity { id = id, position = new Vector3(x, y), rotation = rotation, scale = scale };

        /// <summary>
        /// Entity ids follow the array order: 0 is GoalZone, 1 is Echo and 2 is Boulder. The Place
        /// calls in Sandbox use these ids.
        /// </summary>
        static EntityLibrary MakeLibrary()
        {
            var goal = Make("GoalZone");
            var goalZone = goal.AddComponent<GoalZone>();
            goalZone.coll = goal.GetComponent<BoxCollider2D>();
            goalZone.coll.isTrigger = true;
            var echo = Make("Echo", layer: Opaque);
            echo.AddComponent<Echo>();
            echo.AddComponent<BoxCollider2D>();
            var boulder = Make("Boulder", layer: Opaque);
            boulder.AddComponent<Rigidbody2D>();
            boulder.AddComponent<BoxCollider2D>();
            boulder.AddComponent<BoulderController>().GetComponent<StudioEventEmitter>().Event = "event:/Boulder/Rolling";
            var library = ScriptableObject.CreateInstance<EntityLibrary>();
            library.entities = new List<EntityLibrary.EntityInfo>();
            var prefabs = new[] { goal, echo, boulder };
            for (int id = 0; id < prefabs.Length; id++)
            {
                // Each template leaves the scene before it is listed, so the library's objects run
                // no scripts and survive scene loads.
                Engine.Prefab(prefabs[id]);
                library.entities.Add(new EntityLibrary.EntityInfo { name = prefabs[id].name, id = id, prefab = prefabs[id] });
            }
            return library;
        }

        static void Sandbox()
        {
            Make("Main Camera", tag: "MainCamera").AddComponent<Camera>();

            // The bat starts at (3,5). The swarm pool below is placed at the same point.
            var bat = Make("Bat", position: new Vector3(3, 5), tag: "Bat");
            bat.AddComponent<Rigidbody2D>();
            bat.AddComponent<AudioSource>();
            bat.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
            bat.AddComponent<StudioEventEmitter>().Event = "event:/Bat/Chirp";
            // Player is the child that carries the animator, the flap sound and the audio manager.
            // The controller's spriteTran points at it.
            var player = Make("Player", bat.transform);
            player.AddComponent<Animator>();
            player.AddComponent<StudioEventEmitter>().Event = "event:/Bat/Flap";
            player.AddComponent<BatAudioManager>();
            // Feet sits 0.5 below Player and FeetGrab 0.8 below, both in Player's local space.
            var feet = Make("Feet", player.transform, new Vector3(0, -0.5f));
            feet.AddComponent<BoxCollider2D>().isTrigger = true;
            feet.AddComponent<PickUpController>();
            Make("FeetGrab", player.transform, new Vector3(0, -0.8f));
            // Added after its children exist, so every reference set on it is filled in. Its Awake
            // runs only at the next frame, after all of this wiring.
            var controller = bat.AddComponent<PlayerController>();
            controller.maxMovSpeed = 4;
            controller.cooldown = 0.5f;
            controller.spriteTran = player.transform;
            controller.soundOrigin = Make("SoundOrigin", bat.transform).transform;

            // The pool's two points sit 1 unit to its left, one 0.5 above and one 0.5 below.
            var pool = Make("SwarmPool", position: bat.transform.position);
            pool.AddComponent<BoxCollider2D>().isTrigger = true;
            pool.AddComponent<SwarmPool>().swarmPoints = new[]
            {
                Make("SwarmPoint0", pool.transform, new Vector3(-1, 0.5f)), Make("SwarmPoint1", pool.transform, new Vector3(-1, -0.5f))
            };

            var waveManager = Make("WaveManager").AddComponent<WaveManager>();
            // Starts as an empty list, not null.
            waveManager.activeWaves = new List<Wave>();
            // The curve goes from 0 at time 0 to 1 at time 1.
            waveManager.fadeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

            // Program moves the mouse to this object's position (7,5) and clicks.
            var amplifier = Make("Amplifier", position: new Vector3(7, 5), layer: Opaque);
            amplifier.AddComponent<BoxCollider2D>();
            amplifier.AddComponent<StudioEventEmitter>().Event = "event:/Amplifier";
            var music = Make("AudioManager");
            music.AddComponent<StudioEventEmitter>().Event = "event:/Music/Main";
            // The manager gets the bat and the amplifier, and the amplifier's controller gets the
            // manager back. The list of ambient event paths is empty rather than null.
            var audioManager = music.AddComponent<AudioManager>();
            audioManager.player = bat;
            audioManager.amplifier = amplifier;
            audioManager.ambient_event_paths = new string[0];
            amplifier.AddComponent<AmplifierController>().manager = audioManager;

            var txt = Make("TxtHandler").AddComponent<TxtHandler>();
            // Three dialogue lines separated by \n. dialogueLines starts as an empty array, not
            // null.
            txt.textFile = new TextAsset("Who goes there?\nA bat, like you.\nThen follow the echoes.");
            txt.dialogueLines = new string[0];
            var display = Make("DialogueUI").AddComponent<DialogueDisplay>();
            // Every part of the dialogue UI is a child of DialogueBox, which is itself a child of
            // DialogueUI.
            display.dialogueBox = Make("DialogueBox", display.transform);
            display.charOne = Make("CharOne", display.dialogueBox.transform).AddComponent<Image>();
            display.charTwo = Make("CharTwo", display.dialogueBox.transform).AddComponent<Image>();
            display.charNameText = Make("CharName", display.dialogueBox.transform).AddComponent<Text>();
            display.dialogueText = Make("DialogueText", display.dialogueBox.transform).AddComponent<Text>();
            display.indicator = Make("Indicator", display.dialogueBox.transform).AddComponent<Image>();

            var pause = Make("PauseMenu").AddComponent<PauseMenu>();
            pause.pauseMenu = Make("PausePanel", pause.transform);
            // Quit and Resume are children of PausePanel, so they belong to that panel's
            // hierarchy.
            pause.quit = Make("Quit", pause.pauseMenu.transform).AddComponent<Button>();
            pause.resume = Make("Resume", pause.pauseMenu.transform).AddComponent<Button>();

            // Entry starts before the grid, so the map is built when the grid first reads it.
            var entry = Make("Entry").AddComponent<Entry>();
            var map = Make("Tilemap").AddComponent<Tilemap>();
            map.tileset = MakeTileset();
            map.entityLibrary = MakeLibrary();
            // Chunks and entities start empty, not null.
            map.chunks = new Tilemap.Chunk[0];
            map.entities = new List<Entity>();
            var grid = Make("CollisionGrid", layer: Opaque).AddComponent<CollisionGrid>();
            grid.coll = grid.GetComponent<PolygonCollider2D>();
            grid.map = map;
            // The route holds the two levels in play order. Level1 places the goal (id 0) at
            // (14,5) scaled 1x2, an echo (id 1) at (13,7) turned 45 degrees, and a boulder (id 2)
            // at (5,2). Level2 places a goal at (10,4) and an echo at (6,6), both with zero scale.
            entry.route = ScriptableObject.CreateInstance<LevelRouter>();
            entry.route.levels = new List<LevelData>
            {
                MakeLevel("Level1", 16, 10, Place(0, 14, 5, 0, new Vector3(1, 2, 1)), Place(1, 13, 7, 45), Place(2, 5, 2)),
                MakeLevel("Level2", 12, 8, Place(0, 10, 4), Place(1, 6, 6))
            };
            entry.map = map;
            entry.grid = grid;

            // BellStraight stands at (5,8) and BellTurned at (11,8). The loop index is also cast
            // to BellType, so the enum's first two values are used in that order.
            string[] bellNames = { "BellStraight", "BellTurned" };
            for (int i = 0; i < bellNames.Length; i++)
            {
                var bell = Make(bellNames[i], position: new Vector3(5 + 6 * i, 8), layer: Opaque);
                bell.AddComponent<BoxCollider2D>();
                bell.AddComponent<Halo>();
                bell.AddComponent<Rigidbody2D>();
                var bellController = bell.AddComponent<BasicBellController>();
                bellController.TheType = (BasicBellController.BellType)i;
                bellController.haloDuration = 0.5f;
                bellController.coolDownTime = 0.5f;
                bell.AddComponent<PickUpObject>().handle = bell.transform;
                // Each bell gets a child tagged PickUp with a 2x2 trigger.
                var pickUp = Make("PickUp", bell.transform, tag: "PickUp");
                pickUp.AddComponent<BoxCollider2D>().isTrigger = true;
                pickUp.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
            }

            var wavehouse = Make("Wavehouse", position: new Vector3(13, 2)).AddComponent<WavehouseController>();
            wavehouse.waveHouseOn = true;
            wavehouse.interval = 2;
            wavehouse.waveSpeed = 3;
            wavehouse.waveMaxLifetime = 1;
            wavehouse.wavePower = 2;
            wavehouse.waveRadius = 0.5f;

            // GrateTile is a template taken out of the scene and shared by both grates.
            var grateTile = Make("GrateTile");
            grateTile.AddComponent<SpriteRenderer>();
            grateTile.AddComponent<Animator>();
            Engine.Prefab(grateTile);
            string[] grateNames = { "GlassGrate", "SteelGrate" };
            for (int i = 0; i < grateNames.Length; i++)
            {
                // The index picks each grate's values: GlassGrate at (9,2) with length 3, and
                // SteelGrate at (9,12) with length 2. The index is also cast to grateType.
                var grate = Make(grateNames[i], position: new Vector3(9, 2 + 10 * i), layer: Opaque, tag: "Grate");
                grate.AddComponent<BoxCollider2D>();
                var grateController = grate.AddComponent<GrateController>();
                grateController.grateMaterial = (GrateController.grateType)i;
                grateController.grateLength = 3 - i;
                grateController.grateTile = grateTile;
            }

            var stray = Make("SwarmBat", position: new Vector3(6, 3), tag: "SwarmBat");
            stray.AddComponent<BoxCollider2D>();
            Make("Sprite", stray.transform).AddComponent<Animator>();
            var swarmBat = stray.AddComponent<SwarmBat>();
            swarmBat.maxDistance = 3;
            swarmBat.batName = "JSB";

            // TalkBat stands at (3,8) with a trigger collider and a buttonIndicator child one unit
            // above it.
            var talker = Make("TalkBat", position: new Vector3(3, 8));
            talker.AddComponent<BoxCollider2D>().isTrigger = true;
            talker.AddComponent<Animator>();
            Make("buttonIndicator", talker.transform, new Vector3(0, 1)).AddComponent<SpriteRenderer>();
            var dialogue = talker.AddComponent<DialogueEntity>();
            dialogue.batName = "Other";
            dialogue.lines = new List<int> { 1, 2, 3 };
            dialogue.charOrder = new List<int> { 2, 1, 2 };
            dialogue.charOneName = "Bat";
            dialogue.charTwoName = "Elder";
            dialogue.charOneSprite = Blank("BatPortrait");
            dialogue.charTwoSprite = Blank("ElderPortrait");

            var decoration = Make("Torch", position: new Vector3(8, 1)).AddComponent<AnimatedDecoration>();
            // The SpriteRenderer is added to the torch's own object and handed to the decoration
            // as rend.
            decoration.rend = decoration.gameObject.AddComponent<SpriteRenderer>();
            decoration.frames = new List<Sprite> { Blank("Torch0"), Blank("Torch1"), Blank("Torch2") };
            decoration.fps = 10;
        }
    }
}
