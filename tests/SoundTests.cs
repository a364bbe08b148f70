/*
 * Checks the echolocation system: chirps that send waves, how a wave's particles spread, bounce,
 * fade and get drawn as lines, and the bells, amplifier, wavehouse, boulder, grates, echo and
 * music they set off. Waves are read from the WaveManager's active list and told apart by origin,
 * so a test finds what an object sent by matching its position. Most tests load Sandbox, start a
 * wave with Game.Wave at a point and heading, and step time with Game.Run or RunUntil, whose
 * second argument is its time limit. Headings are degrees clockwise from up: 0 goes up, 90 right,
 * 180 down and 270 left.
 */
using System.Collections.Generic;
using System.Linq;
using BatGame;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SoundTests
{
    /// <summary>
    /// The live list is read afresh at each use, so counts taken after a run see waves added or
    /// removed since.
    /// </summary>
    static List<Wave> Waves => WaveManager.wmanager.activeWaves;

    /// <summary>Every wave sent from the origin in the next frames.</summary>
    static HashSet<Wave> WavesFrom(Vector3 origin, int frames)
    {
        // A set, because a wave stays in the active list over many frames and must be counted
        // once.
        var sent = new HashSet<Wave>();
        for (int frame = 0; frame < frames; frame++)
        {
            Engine.Frame(0.02f);
            sent.UnionWith(Waves.Where(w => w.origin == origin));
        }
        return sent;
    }

    [Fact]
    public void AClickPlaysAChirpAndSendsFourWavesTowardTheMouseUnlessCoolingDown()
    {
        Game.Load("_Scenes/Sandbox");
        var chirp = Game.Find<AudioSource>("Bat");
        // Counts waves whose origin is the bat's current position; the bat gets no axis input
        // here, so it stays put.
        int Chirps() => Waves.Count(w => w.origin == chirp.transform.position);
        // The mouse at (3, 8) is straight above the bat at (3, 5), so the wave heads 0.
        Engine.SetMouse(new Vector3(3, 8));
        Engine.PressKey(KeyCode.Mouse0);
        Game.Run(0.02f);
        Assert.True(chirp.isPlaying);
        Assert.NotNull(chirp.clip);
        Assert.Same(PlayerController.chirp_clips[PlayerController.current_chirp_index], chirp.clip);
        Assert.Equal(1, Chirps());
        Assert.Equal(0, Waves.Last().waveParams.angle, 3);
        // Further waves follow the first: 2 by 0.15 s and 4 by 0.41 s.
        Game.Run(0.13f);
        Assert.Equal(2, Chirps());
        Game.Run(0.26f);
        Assert.Equal(4, Chirps());

        // A click at 0.41 s falls in the cooldown and adds nothing; one 0.2 s later sends a fifth
        // wave.
        Engine.PressKey(KeyCode.Mouse0);
        Game.Run(0.1f);
        Assert.Equal(4, Chirps());
        Game.Run(0.1f);
        Engine.PressKey(KeyCode.Mouse0);
        Game.Run(0.02f);
        Assert.Equal(5, Chirps());
    }

    [Fact]
    public void WavesBounceOffWallsWakeReceiversAndFadeUntilTheyAreGone()
    {
        Game.Load("_Scenes/Sandbox");
        var amplifier = Game.Find<AmplifierController>("Amplifier");
        // Heading 270 sends the wave left from (3, 5).
        var wave = Game.Wave(new Vector3(3, 5), 270);
        Game.Run(0.02f);
        var line = Assert.Single(wave.renderers);
        Assert.True(line.enabled);
        // A whole wave draws one line of 30 points, 0.52 wide. The alpha of its second gradient
        // key is kept to see the wave fade.
        Assert.Equal(30, line.numPositions);
        Assert.Equal(0.52f, line.startWidth, 4);
        float alpha = line.colorGradient.alphaKeys[1].alpha;

        // The wall's face is 1.5 units from the fan's start: the middle particle turns back on it.
        Game.Run(0.6f);
        Assert.True(wave.particles[15].direction.x > 0);
        Assert.True(Vector2.right == wave.particles[15].lastHitNormal);
        Assert.True(line.colorGradient.alphaKeys[1].alpha < alpha);
        // By about 1.08 s the wave has left the active list and its line is destroyed, which
        // Unity's == reports as null.
        Game.Run(0.46f);
        Assert.DoesNotContain(wave, Waves);
        Assert.True(line == null);

        // Sent right toward the amplifier, a wave that ignores collision events leaves it unwoken
        // for 1 s; a plain wave wakes it within 1 s.
        Game.Wave(new Vector3(5, 5), 90, ignoreCollisionEvents: true);
        Game.Run(1);
        Assert.False(amplifier.activated);
        Game.Wave(new Vector3(5, 5), 90);
        Game.RunUntil(() => amplifier.activated, 1);
    }

    [Fact]
    public void AWaveStartsAsAFanOfAParticlePerDegreeTurningClockwise()
    {
        Scenes.Setup();
        // A fan 90 degrees wide, one particle per degree, gives 90 particles. Particle i heads 90
        // - 45 + i degrees clockwise from up, so particle 0 heads 45, up and right, and particle
        // 45 heads 90, right.
        var wave = new Wave(new Vector3(1, 1), new Wave.WaveParams { angle = 90, width = 90, radius = 0.5f, maxLifetime = 2 });
        Assert.Equal(90, wave.particles.Length);
        // The first points half the width counterclockwise of the aim, the middle one along it.
        Assert.True(new Vector2(0.70710677f, 0.70710677f) == wave.particles[0].direction);
        Assert.True(Vector2.right == wave.particles[45].direction);
        // Each starts on a circle of the given radius about the origin and lives maxLifetime
        // seconds.
        Assert.All(wave.particles, p => Assert.Equal(0.5f, Vector2.Distance(p.position, new Vector2(1, 1)), 4));
        Assert.All(wave.particles, p => Assert.Equal(2, p.lifespan));
        // A width of half a degree makes no particles.
        Assert.Empty(new Wave(Vector3.zero, new Wave.WaveParams { width = 0.5f }).particles);
    }

    [Fact]
    public void AWaveDrawsALinePerGroupSplitAtGapsAndSkipsGroupsUnderFour()
    {
        Game.Load("_Scenes/Sandbox");
        var wave = Game.Wave(new Vector3(3, 5), 0, width: 11);
        // Speed 0 lets Update redraw without moving the placed particles.
        wave.waveParams.speed = 0;
        // A spacing of 0.5 keeps particles in one group, and jumps of 2 (1.5 to 3.5) and 1.5 (4.5
        // to 6) split them into groups of 4, 3 and 4. The group of 3 is skipped, leaving two
        // lines, the second of 4 points starting at (6, 3).
        float[] xs = { 0, 0.5f, 1, 1.5f, 3.5f, 4, 4.5f, 6, 6.5f, 7, 7.5f };
        for (int i = 0; i < xs.Length; i++) wave.particles[i].position = new Vector2(xs[i], 3);
        wave.Update();
        Assert.Equal(2, wave.renderers.Count);
        Assert.Equal(4, wave.renderers[1].numPositions);
        Assert.Equal(new Vector3(6, 3), wave.renderers[1].GetPosition(0));
    }

    [Fact]
    public void AnEchoPlaysTheLastChirpOncePerHalfSecond()
    {
        Game.Load("_Scenes/Sandbox");
        // The echo is a clone in the scene, and a wave heading up from (13, 5.3) sets it playing.
        var echo = GameObject.Find("Echo(Clone)").GetComponent<AudioSource>();
        Game.Wave(new Vector3(13, 5.3f), 0, lifetime: 0.5f);
        Game.RunUntil(() => echo.isPlaying, 0.5f);
        Assert.Same(PlayerController.chirp_clips[PlayerController.current_chirp_index], echo.clip);

        // Clearing the clip shows whether the echo plays again: a wave within 0.3 s leaves it
        // empty, while one sent 0.6 s later sets it once more.
        echo.clip = null;
        Game.Wave(new Vector3(13, 5.3f), 0, lifetime: 0.5f);
        Game.Run(0.3f);
        Assert.Null(echo.clip);
        Game.Run(0.3f);
        Game.Wave(new Vector3(13, 5.3f), 0, lifetime: 0.5f);
        Game.RunUntil(() => echo.clip != null, 0.5f);
    }

    [Fact]
    public void AnAmplifierCountsItsFirstHitThenSendsTwoWavesASecondThatWakeNothing()
    {
        Game.Load("_Scenes/Sandbox");
        // numHit is static, so it is reset before counting.
        AmplifierController.numHit = 0;
        var amplifier = Game.Find<AmplifierController>("Amplifier");
        var music = Game.Find<StudioEventEmitter>("AudioManager");
        Game.Wave(new Vector3(5, 5), 90);
        Game.RunUntil(() => amplifier.activated, 1);
        Assert.Equal(1, AmplifierController.numHit);
        Assert.Equal(1f, music.parameters["ToLvl1"]);
        Assert.True(amplifier.GetComponent<StudioEventEmitter>().IsPlaying());

        // Over 45 steps of 0.02 s (0.9 s) it sends two waves, both heading down and ignoring
        // collision events, and its hit count stays at one.
        var sent = WavesFrom(amplifier.transform.position, 45);
        Assert.Equal(2, sent.Count);
        Assert.All(sent, w => Assert.True(w.waveParams.ignoreCollisionEvents && w.waveParams.angle == 180));
        Assert.Equal(1, AmplifierController.numHit);
    }

    [Fact]
    public void TheMusicMovesOnAtItsThresholdsAndEndsInTheCredits()
    {
        Game.Load("_Scenes/Sandbox");
        var music = Game.Find<StudioEventEmitter>("AudioManager");
        var manager = Game.Find<AudioManager>("AudioManager");
        Assert.True(music.IsPlaying());
        // As this test shows them, value 1 sets ToLvl1 and 2 changes nothing. By 8, Key Event is
        // 1; 12 adds ToLvl2 and raises Key Event to 2; 16 sets GameEnding.
        manager.UpdateValues(1);
        manager.UpdateValues(2);
        Assert.Equal(new Dictionary<string, float> { { "ToLvl1", 1 } }, music.parameters);
        manager.UpdateValues(4);
        manager.UpdateValues(8);
        Assert.Equal(1f, music.parameters["Key Event"]);
        manager.UpdateValues(12);
        Assert.Equal(new Dictionary<string, float> { { "ToLvl1", 1 }, { "ToLvl2", 1 }, { "Key Event", 2 } }, music.parameters);
        manager.playAmplifierSound();
        Assert.True(Game.Find<StudioEventEmitter>("Amplifier").IsPlaying());

        manager.UpdateValues(16);
        Assert.Equal(1f, music.parameters["GameEnding"]);
        // Credits loads between 11.9 and 12.1 s after GameEnding.
        Game.Run(11.9f);
        Assert.Equal("Sandbox", SceneManager.GetActiveScene().name);
        Game.Run(0.2f);
        Assert.Equal("Credits", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BellsSendTheWaveOnOrTurnItWithAHaloAndACooldown()
    {
        Game.Load("_Scenes/Sandbox");
        var bell = Game.Find<BasicBellController>("BellStraight");
        var halo = bell.GetComponent<Halo>();
        Assert.False(halo.enabled);
        Game.Wave(new Vector3(5, 6), 0);
        Game.RunUntil(() => Waves.Any(w => w.origin == bell.transform.position), 1);
        var sent = Waves.Single(w => w.origin == bell.transform.position);
        // Hit from below, it goes on upward, for twice the bell's distance to the bat over the speed.
        Assert.Equal(0, sent.waveParams.angle, 3);
        // With the bat at (3, 5) and the bell at (5, 8), the distance is sqrt(4 + 9), about 3.606.
        // Twice that over a speed of 3 is about 2.404 s.
        Assert.Equal(Vector2.Distance(new Vector2(3, 5), new Vector2(5, 8)) * 2 / 3, sent.waveParams.maxLifetime, 4);
        Assert.True(halo.enabled);
        // For 0.3 s the same wave does not set the bell off again, and by 0.6 s the halo is off.
        Game.Run(0.3f);
        Assert.Single(Waves, w => w.origin == bell.transform.position);
        Game.Run(0.3f);
        Assert.False(halo.enabled);

        // A clockwise bell turns a wave going up to the left, and one going down to the right.
        var turned = Game.Find<BasicBellController>("BellTurned");
        Game.Wave(new Vector3(11, 6), 0);
        Game.RunUntil(() => Waves.Any(w => w.origin == turned.transform.position), 1);
        Assert.Equal(-90, Waves.Last(w => w.origin == turned.transform.position).waveParams.angle, 3);
        Game.Run(0.6f);
        // Heading 180 sends the second wave down onto the turned bell from above.
        Game.Wave(new Vector3(11, 9.8f), 180, width: 10);
        Game.RunUntil(() => Waves.Count(w => w.origin == turned.transform.position) == 2, 1);
        Assert.Equal(90, Waves.Last(w => w.origin == turned.transform.position).waveParams.angle, 3);
    }

    [Fact]
    public void AWavehouseSendsAFullRingEveryIntervalWhileOn()
    {
        Game.Load("_Scenes/Sandbox");
        var wavehouse = Game.Find<WavehouseController>("Wavehouse");
        // 105 steps of 0.02 s make 2.1 s and yield two rings of 360 particles, one per degree of a
        // full circle.
        var rings = WavesFrom(wavehouse.transform.position, 105);
        Assert.Equal(2, rings.Count);
        Assert.All(rings, w => Assert.Equal(360, w.particles.Length));
        // Once the wavehouse is off, it sends nothing, and within 2 s its earlier rings are gone
        // too.
        wavehouse.waveHouseOn = false;
        Game.Run(2);
        Assert.DoesNotContain(Waves, w => w.origin == wavehouse.transform.position);
    }

    [Fact]
    public void WavesPushABoulderThatEchoesRollsAndBreaksAGrateOnlyWhileMoving()
    {
        Game.Load("_Scenes/Sandbox");
        var boulder = GameObject.Find("Boulder(Clone)");
        var body = boulder.GetComponent<Rigidbody2D>();
        var grate = Game.Find<BoxCollider2D>("GlassGrate");
        // While the boulder is still, its hit on the grate leaves the grate standing.
        boulder.SendMessage("OnCollisionEnter2D", new Collision2D(grate));
        Assert.True(grate.enabled);

        // A wave heading right from (3, 2) sets the boulder rolling right and playing its sound.
        Game.Wave(new Vector3(3, 2), 90);
        Game.RunUntil(() => body.velocity.x > 0, 1);
        Assert.True(boulder.GetComponent<AudioSource>().isPlaying);
        float start = boulder.transform.position.x;
        Game.Run(0.1f);
        Assert.True(boulder.transform.position.x > start);
        // The BoulderVelocity parameter is ten times the body's speed.
        Assert.Equal(body.velocity.magnitude * 10, boulder.GetComponent<StudioEventEmitter>().parameters["BoulderVelocity"], 4);

        // With the clip cleared, a second wave within 1 s does not set it again.
        boulder.GetComponent<AudioSource>().clip = null;
        Game.Wave(new Vector3(3, 2), 90);
        Game.Run(1);
        Assert.Null(boulder.GetComponent<AudioSource>().clip);

        // Hit while the boulder is moving, the grate's collider is turned off.
        boulder.SendMessage("OnCollisionEnter2D", new Collision2D(grate));
        Assert.False(grate.enabled);
    }

    [Fact]
    public void GratesLayTheirTilesAndBrokenStopBlockingWhileGlassShatters()
    {
        Game.Load("_Scenes/Sandbox");
        var glass = GameObject.Find("GlassGrate");
        var steel = GameObject.Find("SteelGrate");
        var tiles = glass.transform.Cast<Transform>().ToList();
        // Laid from the grate at (9, 2), where its collider is.
        Assert.Equal(new[] { new Vector3(9, 2), new Vector3(11, 2), new Vector3(13, 2) }, tiles.Select(t => t.position));
        // The collider is 6 wide and centred on the grate at (9, 2), so it spans x 6 to 12, and
        // the 1-unit ray from x 5.2 on the Opaque layer reaches it.
        Assert.Equal(new Vector2(6, 2.25f), glass.GetComponent<BoxCollider2D>().size);
        Assert.Equal(new Vector2(0, 0), glass.GetComponent<BoxCollider2D>().offset);
        Assert.Equal(2, steel.transform.childCount);
        var ray = Physics2D.Raycast(new Vector2(5.2f, 2.8f), Vector2.right, 1, LayerMask.GetMask("Opaque"));
        Assert.Same(glass.GetComponent<Collider2D>(), ray.collider);

        // GetDestroyed sets off isBroken on each glass tile, leaves the ray hitting nothing, and
        // turns off the steel collider.
        glass.SendMessage("GetDestroyed");
        steel.SendMessage("GetDestroyed");
        Assert.All(tiles, t => Assert.Equal(new[] { "isBroken" }, t.GetComponent<Animator>().triggers));
        Assert.Null(Physics2D.Raycast(new Vector2(5.2f, 2.8f), Vector2.right, 1, LayerMask.GetMask("Opaque")).collider);
        Assert.False(steel.GetComponent<Collider2D>().enabled);
        // The glass tiles are removed between 0.7 and 0.9 s, while the steel keeps its two.
        Game.Run(0.7f);
        Assert.Equal(3, glass.transform.childCount);
        Game.Run(0.2f);
        Assert.Equal(0, glass.transform.childCount);
        Assert.Equal(2, steel.transform.childCount);
    }
}
