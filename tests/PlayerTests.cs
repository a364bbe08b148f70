/*
 * Exercises the bat and the objects around it, mostly in the Sandbox scene: flying and facing, the
 * swarm that strays join, picking up and dropping objects, dialogue, pausing, level goals, bat
 * sounds, decoration frames and single-tile edits. Each test loads a scene and feeds input through
 * Engine as axes, keys and buttons. Physics is faked by sending trigger and collision messages to
 * the objects, and time advances with Game.Run before asserting on transforms, layers, animator
 * triggers and UI state. An axis set with SetAxis stays held across later runs until it is set
 * again, so the order of those calls decides what each run sees.
 */
using System.Collections.Generic;
using System.Linq;
using BatGame;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void TheAxesFlyTheBatWhichFacesItsWayUnlessLocked()
    {
        Game.Load("_Scenes/Sandbox");
        // Facing is read from the scale of the separate Player sprite object, not from the bat's
        // own transform.
        var bat = Game.Find<PlayerController>("Bat");
        var sprite = GameObject.Find("Player").transform;
        Engine.SetAxis("Horizontal", -1);
        Engine.SetAxis("Vertical", 0.5f);
        Game.Run(0.2f);
        // Vector3's == operator allows a tiny tolerance, where Assert.Equal on vectors would need
        // an exact match.
        Assert.True(new Vector3(2.2f, 5.4f) == bat.transform.position);
        Assert.Equal(-1, sprite.localScale.x);
        Engine.SetAxis("Horizontal", 1);
        Game.Run(0.02f);
        Assert.Equal(1, sprite.localScale.x);

        // While isLocked is set, the bat stays put even though the right axis is still held.
        bat.isLocked = true;
        var held = bat.transform.position;
        Game.Run(0.2f);
        Assert.True(held == bat.transform.position);
    }

    [Fact]
    public void AStrayBatTouchingTheSwarmTakesTheNextSlotWhileTheBatIsHeld()
    {
        Game.Load("_Scenes/Sandbox");
        var bat = Game.Find<PlayerController>("Bat");
        var pool = GameObject.Find("SwarmPool");
        var stray = GameObject.Find("SwarmBat");
        // Two copies are made before any joins: one fills the second slot and the other overflows
        // the swarm.
        var extras = new[] { UnityEngine.Object.Instantiate(stray), UnityEngine.Object.Instantiate(stray) };
        Engine.SetAxis("Horizontal", -1);
        Game.Run(0.1f);
        // Stopping, then one more step, lets the pool catch up with the bat.
        Engine.SetAxis("Horizontal", 0);
        Game.Run(0.02f);
        Assert.True(bat.transform.position == pool.transform.position);

        pool.SendMessage("OnTriggerEnter2D", stray.GetComponent<Collider2D>());
        Assert.Equal("Bat", stray.tag);
        Assert.Equal(12, stray.layer);
        Assert.Equal("SwarmPoint0", stray.transform.parent.name);
        Assert.Equal(new[] { "isJohann" }, stray.GetComponentInChildren<Animator>().triggers);
        // The bat faces left, so the new one does too.
        Assert.Equal(-1, stray.transform.localScale.x);
        // With right input held, the bat stays locked for at least 0.9 s after the join and is
        // free by 1.04 s. By then the new bat sits exactly on its slot and stays there.
        Engine.SetAxis("Horizontal", 1);
        var held = bat.transform.position;
        Game.Run(0.9f);
        Assert.True(bat.isLocked && held == bat.transform.position);
        Game.Run(0.14f);
        Assert.False(bat.isLocked);
        Assert.True(stray.transform.parent.position == stray.transform.position);
        Game.Run(0.5f);
        Assert.True(stray.transform.parent.position == stray.transform.position);

        // Two slots: the third bat stays a stray and the bat is not held for it.
        pool.SendMessage("OnTriggerEnter2D", extras[0].GetComponent<Collider2D>());
        Assert.Equal("SwarmPoint1", extras[0].transform.parent.name);
        // 1.04 s lets the second join's hold end before the third stray arrives, so the final
        // unlocked check is about the refused join.
        Game.Run(1.04f);
        pool.SendMessage("OnTriggerEnter2D", extras[1].GetComponent<Collider2D>());
        Assert.Equal("SwarmBat", extras[1].tag);
        Assert.False(bat.isLocked);
    }

    [Fact]
    public void ASwarmBatPushedTooFarFromTheBatLosesItsColliderUntilBackInItsSlot()
    {
        Game.Load("_Scenes/Sandbox");
        var stray = GameObject.Find("SwarmBat");
        GameObject.Find("SwarmPool").SendMessage("OnTriggerEnter2D", stray.GetComponent<Collider2D>());
        // 1.1 s lets the join's hold end and the new bat reach its slot.
        Game.Run(1.1f);
        // Moving it 6 units from its slot disables its collider within two steps.
        stray.transform.position += new Vector3(6, 0);
        Game.Run(0.04f);
        Assert.False(stray.GetComponent<Collider2D>().enabled);
        // Waits up to 2 s for the bat to be back on its slot; the extra step lets its collider be
        // turned back on.
        Game.RunUntil(() => stray.transform.position == stray.transform.parent.position, 2);
        Game.Run(0.02f);
        Assert.True(stray.GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void InReachThePickUpButtonGrabsAnObjectThatFollowsTheFeetUntilDropped()
    {
        Game.Load("_Scenes/Sandbox");
        var feet = Game.Find<PickUpController>("Feet");
        var bell = GameObject.Find("BellStraight");
        var animator = Game.Find<Animator>("Player");
        // The reach is the trigger on the bell's first child, not the bell's own collider, and
        // entering it puts the bell in reach.
        feet.gameObject.SendMessage("OnTriggerEnter2D", bell.transform.GetChild(0).GetComponent<Collider2D>());
        Engine.PressButton("PickUp");
        Game.Run(0.02f);
        Assert.Same(bell, feet.carriedObject);
        // Carried, both the bell and its reach child are on layer 12; dropped, the bell is back on
        // 10.
        Assert.Equal(12, bell.layer);
        Assert.Equal(12, bell.transform.GetChild(0).gameObject.layer);
        Assert.True(animator.GetBool("isCarrying"));
        Engine.SetAxis("Horizontal", 1);
        Game.Run(0.2f);
        Assert.True(GameObject.Find("FeetGrab").transform.position == bell.transform.position);

        // A second press of the same button drops it.
        Engine.PressButton("PickUp");
        Game.Run(0.02f);
        Assert.Null(feet.carriedObject);
        Assert.Equal(10, bell.layer);
        Assert.False(animator.GetBool("isCarrying"));
    }

    [Fact]
    public void OutOfReachNothingIsGrabbedAndACarriedObjectDropsOnHittingLayerTen()
    {
        Game.Load("_Scenes/Sandbox");
        var feet = Game.Find<PickUpController>("Feet");
        var bell = GameObject.Find("BellStraight");
        var reach = bell.transform.GetChild(0).GetComponent<Collider2D>();
        feet.gameObject.SendMessage("OnTriggerEnter2D", reach);
        // Leaving the reach trigger takes the bell out of reach, so the press grabs nothing.
        feet.gameObject.SendMessage("OnTriggerExit2D", reach);
        Engine.PressButton("PickUp");
        Game.Run(0.02f);
        Assert.Null(feet.carriedObject);

        feet.gameObject.SendMessage("OnTriggerEnter2D", reach);
        Engine.PressButton("PickUp");
        Game.Run(0.2f);
        // A hit from a swarm bat keeps the bell carried; a hit from the CollisionGrid drops it and
        // restores layer 10.
        bell.SendMessage("OnCollisionEnter2D", new Collision2D(Game.Find<Collider2D>("SwarmBat")));
        Assert.Same(bell, feet.carriedObject);
        bell.SendMessage("OnCollisionEnter2D", new Collision2D(Game.Find<Collider2D>("CollisionGrid")));
        Assert.Null(feet.carriedObject);
        Assert.Equal(10, bell.layer);
    }

    [Fact]
    public void NearABatSpaceOpensADialogueTypedLineByLineThatCloses()
    {
        Game.Load("_Scenes/Sandbox");
        var talker = GameObject.Find("TalkBat");
        var display = Game.Find<DialogueDisplay>("DialogueUI");
        // Space with no bat in range opens nothing.
        Engine.PressKey(KeyCode.Space);
        Game.Run(0.02f);
        Assert.False(display.dialogueBox.activeSelf);

        // Entering the talker's trigger shows its button indicator. The next Space opens the box
        // with the Elder on charTwo while charOne is hidden.
        talker.SendMessage("OnTriggerEnter2D", Game.Find<Collider2D>("Bat"));
        Assert.True(talker.transform.FindChild("buttonIndicator").GetComponent<SpriteRenderer>().enabled);
        Engine.PressKey(KeyCode.Space);
        Game.Run(0.02f);
        Assert.True(display.dialogueBox.activeSelf);
        Assert.Equal("Elder", display.charNameText.text);
        Assert.True(display.charTwo.enabled && !display.charOne.enabled);
        Assert.Equal("ElderPortrait", display.charTwo.sprite.name);
        Assert.Equal("BatPortrait", display.charOne.sprite.name);
        // 1.3 s types only part of the first line. After another Space and 1.1 s, the whole line
        // is shown and the display's indicator is on.
        Game.Run(1.3f);
        Assert.StartsWith("Who", display.dialogueText.text);
        Assert.NotEqual("Who goes there?", display.dialogueText.text);
        Engine.PressKey(KeyCode.Space);
        Game.Run(1.1f);
        Assert.Equal("Who goes there?", display.dialogueText.text);
        Assert.True(display.indicator.enabled);

        // Each further Space, followed by 2.4 s, moves to the next line and types it in full,
        // recorded with its speaker.
        var said = new List<string>();
        for (int line = 0; line < 2; line++)
        {
            Engine.PressKey(KeyCode.Space);
            Game.Run(2.4f);
            said.Add(display.charNameText.text + ": " + display.dialogueText.text);
        }
        Assert.Equal(new[] { "Bat: A bat, like you.", "Elder: Then follow the echoes." }, said);
        // Space after the last line closes the box. One more Space does not reopen it, though no
        // exit message was sent to the talker.
        Engine.PressKey(KeyCode.Space);
        Game.Run(0.02f);
        Assert.False(display.dialogueBox.activeSelf);
        Engine.PressKey(KeyCode.Space);
        Game.Run(0.02f);
        Assert.False(display.dialogueBox.activeSelf);
    }

    [Fact]
    public void TheSecondSpeakersPortraitIsMirroredOnceWhateverTheNumberOfDialogues()
    {
        Game.Load("_Scenes/Sandbox");
        var talker = Game.Find<DialogueEntity>("TalkBat");
        var portrait = Game.Find<DialogueDisplay>("DialogueUI").charTwo.transform;
        // TriggerDialogue flips the second portrait to x scale -1. Running it again with one line
        // and one speaker leaves it at -1 rather than flipping it back to 1.
        talker.TriggerDialogue();
        Assert.Equal(new Vector3(-1, 1, 1), portrait.localScale);
        talker.lines = new List<int> { 1 };
        talker.charOrder = new List<int> { 1 };
        talker.TriggerDialogue();
        Assert.Equal(new Vector3(-1, 1, 1), portrait.localScale);
    }

    [Fact]
    public void EscapePausesTheGameBehindItsMenuUntilEscapeOrResumeAndQuitQuits()
    {
        Game.Load("_Scenes/Sandbox");
        var menu = Game.Find<PauseMenu>("PauseMenu");
        var bat = GameObject.Find("Bat").transform;
        // Right input is held the whole test, so the bat's x grows only while the game runs.
        Engine.SetAxis("Horizontal", 1);
        Engine.PressKey(KeyCode.Escape);
        Game.Run(0.02f);
        Assert.True(menu.pauseMenu.activeSelf);
        var held = bat.position;
        Game.Run(0.2f);
        Assert.True(held == bat.position);

        // Escape again closes the menu and movement resumes. The Resume button closes it too and
        // sets Time.timeScale back to 1.
        Engine.PressKey(KeyCode.Escape);
        Game.Run(0.2f);
        Assert.False(menu.pauseMenu.activeSelf);
        Assert.True(bat.position.x > held.x);
        Engine.PressKey(KeyCode.Escape);
        Game.Run(0.02f);
        menu.resume.onClick.Invoke();
        Assert.False(menu.pauseMenu.activeSelf);
        Assert.Equal(1, Time.timeScale);

        // Quit is expected to clear Application.isPlaying.
        menu.quit.onClick.Invoke();
        Assert.False(Application.isPlaying);
    }

    [Fact]
    public void TheBatEnteringALevelGoalLoadsTheNextSceneOrTheMainMenu()
    {
        // Loads the scene and builds a goal whose LevelManager lists Level1 then Level2. A new
        // object tagged Bat sends it a trigger entry, and the helper returns the active scene one
        // step later.
        string Enter(string scene)
        {
            Game.Load(scene);
            var goal = new GameObject("Goal");
            goal.AddComponent<BoxCollider2D>().isTrigger = true;
            goal.AddComponent<LevelManager>().level_paths = new[] { "_Scenes/Level1", "_Scenes/Level2" };
            var bat = new GameObject("Bat") { tag = "Bat" }.AddComponent<BoxCollider2D>();
            goal.SendMessage("OnTriggerEnter2D", bat);
            Assert.False(goal.GetComponent<Collider2D>().enabled);
            Game.Run(0.02f);
            return SceneManager.GetActiveScene().name;
        }

        // Level1 moves on to the next path, and Level2, the last one, goes to Main_Menu. Sandbox,
        // which is not in the list, also goes to Main_Menu.
        Assert.Equal("Level2", Enter("_Scenes/Level1"));
        Assert.Equal("Main_Menu", Enter("_Scenes/Level2"));
        Assert.Equal("Main_Menu", Enter("_Scenes/Sandbox"));
    }

    [Fact]
    public void OnlyABatUnderATaggedBatFlapsAndTheChirpPlaysItsParentsEmitter()
    {
        Game.Load("_Scenes/Sandbox");
        var player = GameObject.Find("Player");
        // The player's sound methods start the flap and chirp events in that order.
        player.SendMessage("playFlapSound");
        player.SendMessage("playChirpSound");
        Assert.Equal(new[] { "event:/Bat/Flap", "event:/Bat/Chirp" }, RuntimeManager.started.Where(e => e.StartsWith("event:/Bat")));

        // A Wing with its own emitter and BatAudioManager sits under an untagged Roost; after a
        // step, its flap plays nothing.
        var wing = new GameObject("Wing");
        wing.transform.SetParent(new GameObject("Roost").transform);
        wing.AddComponent<StudioEventEmitter>();
        wing.AddComponent<BatAudioManager>();
        Game.Run(0.02f);
        wing.SendMessage("playFlapSound");
        Assert.False(wing.GetComponent<StudioEventEmitter>().IsPlaying());
    }

    [Fact]
    public void ADecorationShowsItsFramesInTurnAtItsRate()
    {
        Game.Load("_Scenes/Sandbox");
        var torch = Game.Find<AnimatedDecoration>("Torch");
        var shown = new List<string>();
        // Twelve 0.025 s frames: the sprite is null for the first three, then changes every fourth
        // frame (0.1 s), going Torch1, Torch2 and round to Torch0.
        for (int frame = 0; frame < 12; frame++)
        {
            Engine.Frame(0.025f);
            // The null-conditional yields null for an unset sprite, which string.Join writes as an
            // empty field, hence the leading commas.
            shown.Add(torch.rend.sprite?.name);
        }
        Assert.Equal(",,,Torch1,Torch1,Torch1,Torch1,Torch2,Torch2,Torch2,Torch2,Torch0", string.Join(",", shown));
    }

    [Fact]
    public void SetTileChangesOneTileInTheDataAndItsChunkAndMinusOneClearsIt()
    {
        Game.Load("_Scenes/Sandbox");
        var map = Game.Find<Tilemap>("Tilemap");
        // Sandbox is 16 by 10 tiles, so (15, 9) is the last tile in bounds.
        Assert.True(map.IsInBounds(15, 9));
        Assert.False(map.IsInBounds(16, 0) || map.IsInBounds(0, -1));
        // GetTileId takes tileset coordinates: (1, 2) is id 5, and (2, 0) holds no tile, so it
        // gives -1.
        int id = map.tileset.GetTileId(1, 2);
        Assert.Equal(5, id);
        Assert.Equal(-1, map.tileset.GetTileId(2, 0));

        // For (5, 6), the data row is 10 - 1 - 6 = 3, so the index is 3 * 16 + 5. The chunk is
        // column 1, row 1 of a grid four wide, so chunk 5, at pixel ((5 - 4) * 16, (6 - 4) * 16) =
        // (16, 32).
        map.SetTile(id, 5, 6);
        Assert.Equal(5, map.data.tiles[3 * 16 + 5]);
        Assert.Equal(map.tileset.GetTile(5), map.chunks[5].buffer.GetPixels(16, 32, 16, 16));
        // Afterward exactly one tile in the data holds id 5.
        Assert.Equal(1, map.data.tiles.Count(t => t == 5));

        // Id -1 at (0, 0) empties data row 9, index 144, and clears chunk 0's corner to
        // transparent.
        map.SetTile(-1, 0, 0);
        Assert.Equal(-1, map.data.tiles[9 * 16]);
        Assert.All(map.chunks[0].buffer.GetPixels(0, 0, 16, 16), c => Assert.Equal(Color.clear, c));
    }
}
