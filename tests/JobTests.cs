/*
 * Plays the game end to end through Game, which starts a fresh host and feeds it text commands,
 * then checks the world: the menu and loading screen, the match start and countdown, meal timing,
 * drain rates per difficulty, each sector's puzzle, fat walls, movement, game over, audio and the
 * camera. Each test builds its own Game. Most begin with Game.Match, which leaves the clock 0.1 s
 * after Start, and then move simulated time on with wait commands, so every asserted moment below
 * is the sum of the waits before it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>One test for each job the game does, played through the host's scenes and commands.</summary>
public class JobTests
{
    [Fact]
    public void MenuStartsTheMatchThroughTheLoadingScreen()
    {
        var game = new Game();
        // After the menu and pad 2's Start, the choice of 2 players on Hard is already stored on
        // GameManager.instance, and the loading screen is up.
        game.Do("menu 2 Hard", "wait 1", "press 2 Start", "wait 0.1");
        Assert.Equal(2, GameManager.instance.numOfPlayers);
        Assert.Equal(Difficulty.Hard, GameManager.instance.difficulty);
        Assert.NotNull(game.Find("Loader"));

        game.Do("press 1 Start", "wait 0.1");
        Assert.NotNull(game.Find("GameController"));
        // Exactly one GameManager must exist once the game scene is in, so loading that scene
        // leaves no second copy.
        Assert.Single(Object.FindObjectsOfType<GameManager>());
    }

    [Fact]
    public void MatchStartSpawnsEachPlayerOnItsPadThenCountsDown()
    {
        var game = Game.Match(3);
        // The match plays both the background track and the heart music, and makes one input
        // control and one Player-tagged object per player, 3 here.
        Assert.True(game.Playing("BG") && game.Playing("Unhealthy_Heart"));
        Assert.Equal(3, InputSystem.Controls.Count);
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Player").Length);

        // Pad 2's left stick at (1, 0), pointing right, held for 1 s moves P2, and its indicator
        // on the game canvas follows it on x to 3 decimals.
        game.Do("stick 2 left 1 0", "wait 1");
        var player = game.Find("P2").transform.position;
        Assert.True(player.x > -1);
        Assert.Equal(player.x, game.Find("GameCanvas/Indicator2(Clone)").transform.position.x, 3);

        // The countdown is hidden at 1.1 s of match time and shows 3, 2 and 1 at 3.6, 4.6 and 5.6
        // s; at 6.6 s it and the player indicators are gone and the first meal's intro is up.
        Assert.False(game.Find("CountDown").activeSelf);
        game.Do("wait 2.5");
        Assert.Equal("3", game.Get<Text>("CountDown/Number").text);
        game.Do("wait 1");
        Assert.Equal("2", game.Get<Text>("CountDown/Number").text);
        game.Do("wait 1");
        Assert.Equal("1", game.Get<Text>("CountDown/Number").text);
        game.Do("wait 1");
        // Host.Find is expected to throw ArgumentException for an object that no longer exists,
        // rather than return null.
        Assert.Throws<ArgumentException>(() => game.Find("CountDown"));
        Assert.Throws<ArgumentException>(() => game.Find("GameCanvas/Indicator2(Clone)"));
        Assert.NotNull(game.Find("LancheIntro(Clone)"));
    }

    [Fact]
    public void MealsAreServedInOrderAndEndAtTheirTime()
    {
        var game = Game.Match(1);
        var bigG = game.Get<BigGController>("Map/BigG");
        // Match plus 6.5 s puts the clock at 6.6 s, just past the countdown, when the first meal
        // arrives with one of the four names and the first frame of its sprite.
        game.Do("wait 6.5");
        Assert.Equal(1, bigG.numOfLanches);
        Assert.Contains(game.Get<Text>("LancheIntro(Clone)/Name").text, new[] { "LAME BURGER", "FAST BURGER", "TOP BURGER", "LIGA BURGER" });
        Assert.Equal("lanche1_0", game.Sprite("Map/BigG/Lanche"));

        game.Do("wait 2");
        // Two seconds into the first meal, sectors 1 and 3, and only those, are below full life.
        var lives = Enumerable.Range(1, 6).Select(i => game.Get<SectorBehaviour>("Map/Sector" + i).SectorLife).ToArray();
        Assert.Equal(new[] { true, false, true, false, false, false }, lives.Select(l => l < 1).ToArray());

        // The meal sprite steps to frame 1 at 19 s and to frame 2 at 25.5 s of match time.
        game.Do("wait 10.4");
        Assert.Equal("lanche1_1", game.Sprite("Map/BigG/Lanche"));
        game.Do("wait 6.5");
        Assert.Equal("lanche1_2", game.Sprite("Map/BigG/Lanche"));

        // At 32.5 s BigG has stopped eating, sector 1 is still alive on Easy, and the tutorial is
        // still shown.
        game.Do("wait 7");
        Assert.True(bigG.animator.GetBool("StopEating"));
        Assert.True(game.Get<SectorBehaviour>("Map/Sector1").IsAlive);
        Assert.True(game.Find("Tutorial").activeSelf);

        // Once the meal's sectors have died, the next meal comes 3 s later and the tutorial fades.
        game.Do("wait 30");
        Assert.Equal(2, bigG.numOfLanches);
        Assert.Equal("lanche2_0", game.Sprite("Map/BigG/Lanche"));
        game.Do("wait 1");
        Assert.False(game.Find("Tutorial").activeSelf);
    }

    /// <summary>
    /// Each difficulty sets one rate for the two pipe puzzles and twice that rate for the gears,
    /// cups, globes and seesaw; the floats are compared exactly, so each stored rate must equal its
    /// literal.
    /// </summary>
    [Theory]
    [InlineData("Easy", 0.01f, 0.02f)]
    [InlineData("Normal", 0.015f, 0.03f)]
    [InlineData("Hard", 0.02f, 0.04f)]
    public void DifficultySetsTheDrainRates(string difficulty, float pipes, float others)
    {
        var game = Game.Match(1, difficulty);
        Assert.Equal(pipes, game.Get<PuzzlePipeBehaviour>("Map/Sector1/Pipes1").DamagePerSecond);
        Assert.Equal(pipes, game.Get<PuzzlePipeBehaviour>("Map/Sector1/Pipes2").DamagePerSecond);
        Assert.Equal(others, game.Get<PuzzleGearBehaviour>("Map/Sector2/Gears").DamagePerSecond);
        Assert.Equal(others, game.Get<PuzzleFatLevelsBehaviour>("Map/Sector3/Cups").DamagePerSecond);
        Assert.Equal(others, game.Get<PuzzleGlobeBehaviour>("Map/Sector4/Globes").DamagePerSecond);
        Assert.Equal(others, game.Get<PuzzleSeesawBehaviour>("Map/Sector5/Seesaw").DamagePerSecond);
    }

    [Fact]
    public void UnsolvedPuzzlesDrainTheSectorUntilItDies()
    {
        // Hard gives the fastest drain, 0.02 per second for each of sector 1's two pipe puzzles.
        var game = Game.Match(1, "Hard");
        var sector = game.Get<SectorBehaviour>("Map/Sector1");
        var blink = game.Get<PuzzleDamageBlinkBehaviour>("Map/Sector1/DamageBlink");
        game.Do("wait 9");
        // At 9.1 s the sector has taken damage but stays above 0.9; the bar's x scale matches life
        // to 2 decimals, and the label shows life cut down to a whole percent, so 0.967 becomes
        // "96".
        Assert.InRange(sector.SectorLife, 0.9f, 0.99f);
        Assert.Equal(sector.SectorLife, game.Find("Map/Sector1/LifeBar/Bar").transform.localScale.x, 2);
        Assert.Equal(((int)(sector.SectorLife * 100)).ToString(), game.Get<Text>("Map/Sector1/LifeBar/Number").text);
        // While the sector drains, Woop plays and the damage blink starts at rate 1; by 29.1 s the
        // rate has dropped to 0.02.
        Assert.True(game.Playing("Woop"));
        Assert.Equal(1, blink.blinkRate);

        game.Do("wait 20");
        Assert.Equal(0.02f, blink.blinkRate);

        // By 33.6 s the sector is dead: Pipes1 is off, the dead-puzzle art is on, BigG plays a
        // TakeDamage clip and the first heart is hidden; a second later Woop has stopped.
        game.Do("wait 4.5");
        Assert.False(sector.IsAlive);
        Assert.False(game.Find("Map/Sector1/Pipes1").activeSelf);
        Assert.True(game.Find("Map/Sector1/DeadPuzzle").activeSelf);
        Assert.StartsWith("TakeDamage", game.Get<Animator>("Map/BigG").currentClip);
        Assert.False(game.Find("GameCanvas/Heart1").activeSelf);
        game.Do("wait 1");
        Assert.False(game.Playing("Woop"));
    }

    [Fact]
    public void GearsAreSolvedByPressingTheShownButtons()
    {
        // Four players, with P1 sent to the gears at 8.6 s; pressing X there locks P1's movement
        // while the puzzle runs.
        var game = Game.Match(4);
        game.Do("wait 8.5", "touch P1 Map/Floor", "touch P1 Map/Sector2/Gears", "press 1 X");
        var gears = game.Get<PuzzleGearBehaviour>("Map/Sector2/Gears");
        var player = game.Get<PlayerInteractBehaviour>("P1");
        Assert.False(player.CanMove);

        // The button for each gear is the name of its centre sprite. The names are copied before
        // the first press, and pressing them in order solves the puzzle, frees P1 and stops sector
        // 2's puzzles.
        foreach (var button in gears.gearsCenters.Select(g => g.sprite.name).ToList())
        {
            game.Do("press 1 " + button);
        }
        Assert.True(gears.IsPuzzleDone);
        Assert.True(player.CanMove && player.CanInteract);
        Assert.False(game.Get<SectorBehaviour>("Map/Sector2").ArePuzzlesRunning);
    }

    [Fact]
    public void CupsAreSolvedByTurningTheSticksUntilBothSitInTheBand()
    {
        var game = Game.Match(1);
        // P1 lands at 8.6 s, when the cups run unsolved; TurnCups then steers both sticks for at
        // most 300 steps of 0.016 s, 4.8 s in all.
        game.Do("wait 8.5", "touch P1 Map/Floor");
        Assert.False(game.Get<PuzzleFatLevelsBehaviour>("Map/Sector3/Cups").IsPuzzleDone);
        var cups = game.TurnCups();
        Assert.True(cups.IsPuzzleDone);
        // Once the cups are solved, the left line shows its correct sprite and P1 can move again.
        Assert.Equal("line_correct", cups.leftLine.sprite.name);
        Assert.True(game.Get<PlayerInteractBehaviour>("P1").CanMove);
    }

    [Fact]
    public void RedGlobesWalkOffAndAreBroughtBack()
    {
        var game = Game.Match(1);
        var globes = game.Get<PuzzleGlobeBehaviour>("Map/Sector4/Globes");
        // OnFoodEaten is called directly, so the globe puzzle starts without waiting for a meal; 2
        // s later at least one globe is running, and its x changes over the next 0.5 s.
        game.Get<SectorBehaviour>("Map/Sector4").OnFoodEaten();
        game.Do("wait 2");
        Assert.NotEmpty(globes.runningGlobes);
        var walker = globes.runningGlobes[0].transform;
        var x = walker.position.x;
        game.Do("wait 0.5");
        Assert.NotEqual(x, walker.position.x);

        // The list is copied first, so the loop walks the globes that were running before any was
        // returned; each is grabbed by its tooltip and dropped at the puzzle with X, after which
        // three are held and sector 4 stops.
        foreach (var globe in globes.runningGlobes.ToList())
        {
            var path = "Map/Sector4/" + globe.name + "/Tooltip";
            game.Do("touch P1 " + path, "press 1 X", "touch P1 Map/Sector4/Globes", "press 1 X", "leave P1 Map/Sector4/Globes", "leave P1 " + path);
        }
        Assert.True(globes.IsPuzzleDone);
        Assert.Equal(3, globes.heldGlobes.Count);
        Assert.False(game.Get<SectorBehaviour>("Map/Sector4").ArePuzzlesRunning);
    }

    [Fact]
    public void BurstPipesAreCarriedBack()
    {
        var game = Game.Match(1);
        game.Do("wait 8.5", "touch P1 Map/Floor");
        // At 8.6 s Flow plays and Pipes1 holds 1 or 2 of its pipes; the blood object numbered by
        // that count is on, and so is Blood3.
        Assert.True(game.Playing("Flow"));
        var held = game.Get<PuzzlePipeBehaviour>("Map/Sector1/Pipes1").pipesHeld.Count;
        Assert.InRange(held, 1, 2);
        Assert.True(game.Find("Map/Sector1/Pipes1/Blood" + held).activeSelf);
        Assert.True(game.Find("Map/Sector1/Pipes1/Blood3").activeSelf);
        game.ReturnPipes();
        foreach (var name in new[] { "Pipes1", "Pipes2" })
        {
            var puzzle = game.Get<PuzzlePipeBehaviour>("Map/Sector1/" + name);
            Assert.True(puzzle.IsPuzzleDone);
            // After ReturnPipes both puzzles are done, with pipesHeld at the positions of Place2,
            // Place1 and Place0 in that order; sector 1 then stops and Flow is silent.
            Assert.Equal(new[] { 2, 1, 0 }.Select(i => game.Find($"Map/Sector1/{name}/Place{i}").transform.position), puzzle.pipesHeld.Select(p => p.transform.position));
        }
        Assert.False(game.Get<SectorBehaviour>("Map/Sector1").ArePuzzlesRunning);
        Assert.False(game.Playing("Flow"));
    }

    [Fact]
    public void SeesawTipsAndIsDoneWhenEveryGlobuleIsInItsArea()
    {
        var game = Game.Match(1);
        var seesaw = game.Get<PuzzleSeesawBehaviour>("Map/Sector5/Seesaw");
        var sector = game.Get<SectorBehaviour>("Map/Sector5");
        // With no food eaten, the seesaw starts out done; after OnFoodEaten and 2 s it tips, and
        // its z angle, wrapped into [0, 360), reads between 326.27 and 350, a tilt of 10 to 33.73
        // degrees the negative way.
        game.Do("wait 0.5");
        Assert.True(seesaw.IsPuzzleDone);

        sector.OnFoodEaten();
        game.Do("wait 2");
        var tilt = seesaw.seesawMiddle.eulerAngles.z;
        Assert.InRange(tilt, 326.27f, 350f);
        Assert.True(sector.ArePuzzlesRunning);

        // Moving Globule1 out of Area1 undoes the puzzle; P1 on the seesaw for 0.1 s changes the
        // tilt, and putting the globule back solves the puzzle and stops sector 5.
        game.Do("leave Map/Sector5/Globule1 Map/Sector5/Area1");
        Assert.False(seesaw.IsPuzzleDone);
        game.Do("touch P1 Map/Sector5/Seesaw", "wait 0.1");
        Assert.NotEqual(tilt, seesaw.seesawMiddle.eulerAngles.z);

        game.Do("touch Map/Sector5/Globule1 Map/Sector5/Area1", "wait 0.1");
        Assert.True(seesaw.IsPuzzleDone);
        Assert.False(sector.ArePuzzlesRunning);
    }

    [Fact]
    public void CheckInRoomIsDoneWhenEveryPlayerLandsOnAButtonAndShowsATip()
    {
        var game = Game.Match(1);
        var room = game.Get<CheckInRoomBehaviour>("Map/Sector6/CheckInRoom");
        // At 66.1 s the check-in room is active and unsolved; with a single player, P1 landing on
        // and leaving Button0, then 0.6 s, solves it.
        game.Do("wait 66");
        Assert.False(room.IsPuzzleDone);
        Assert.True(room.IsPuzzleActive);

        game.Do("touch P1 Map/Sector6/CheckInRoom/Button0", "leave P1 Map/Sector6/CheckInRoom/Button0", "wait 0.6");
        Assert.True(room.IsPuzzleDone);
        // The shown tip must be one of the quoted strings in Texts.json, read from the test's
        // output folder, and food eaten in sector 6 hides the text within 0.6 s.
        var tips = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/InformativeTexts/Texts.json"));
        var tip = game.Get<Text>("Map/Sector6/InformativeText/Text").text;
        Assert.NotEmpty(tip);
        Assert.Contains("\"" + tip + "\"", tips);

        game.Get<SectorBehaviour>("Map/Sector6").OnFoodEaten();
        game.Do("wait 0.6");
        Assert.False(game.Find("Map/Sector6/InformativeText").activeSelf);
    }

    [Fact]
    public void ThreeHitsBreakAFatWall()
    {
        // With four players every fat wall is up at 8.6 s; P2 touching Wall1 tints it away from
        // white and spawns a particle.
        var game = Game.Match(4);
        game.Do("wait 8.5");
        Assert.All(game.Get<FatWallsController>("Map/FatWalls").fatWalls, w => Assert.True(w.gameObject.activeSelf));

        game.Do("touch P2 Map/FatWalls/Wall1");
        Assert.NotEqual(Color.white, game.Get<SpriteRenderer>("Map/FatWalls/Wall1").color);
        Assert.NotNull(game.Find("Particle(Clone)"));
        // Touches 0.5 s apart count as separate hits; the third switches the wall's animator to
        // Exit, and 0.6 s later the wall is off.
        game.Do("leave P2 Map/FatWalls/Wall1", "wait 0.5", "touch P2 Map/FatWalls/Wall1", "leave P2 Map/FatWalls/Wall1", "wait 0.5", "touch P2 Map/FatWalls/Wall1");
        Assert.Equal("Exit", game.Get<Animator>("Map/FatWalls/Wall1").currentClip);
        game.Do("wait 0.6");
        Assert.False(game.Find("Map/FatWalls/Wall1").activeSelf);
    }

    [Fact]
    public void PlayersMoveJumpAndSeeTooltipsWhereTheyCanAct()
    {
        var game = Game.Match(1);
        // P1 on the floor with the left stick at (1, 0) for 1 s ends near x = 2, to one decimal.
        game.Do("touch P1 Map/Floor", "stick 1 left 1 0", "wait 1", "stick 1 left 0 0");
        var player = game.Get<PlayerMovementBehaviour>("P1");
        Assert.Equal(2, player.transform.position.x, 1);

        // Pressing A and leaving the floor jumps: 0.5 s later P1 is above y = -2 and falling, and
        // landing puts y at exactly -3 with no vertical speed.
        game.Do("press 1 A", "leave P1 Map/Floor", "wait 0.5");
        Assert.True(player.transform.position.y > -2);
        Assert.True(player.Velocity.y < 0);
        game.Do("touch P1 Map/Floor", "wait 0.1");
        Assert.Equal(-3, player.transform.position.y);
        Assert.Equal(0, player.Velocity.y);

        // At 9.2 s P1 touches a pipe and one tooltip appears under TooltipCanvas; X and 0.1 s
        // remove it, and the Space key afterwards must log no engine errors.
        game.Do("wait 7.5", "touch P1 Map/Sector1/Pipe1_0");
        Assert.Equal(1, game.Find("TooltipCanvas").transform.childCount);
        game.Do("press 1 X", "wait 0.1");
        Assert.Equal(0, game.Find("TooltipCanvas").transform.childCount);

        game.Do("key Space");
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GameOverShowsTheMealsServedAndStartGoesBackToTheMenu()
    {
        var game = Game.Match(1);
        // 120 s after the match starts the game is over: the total shows two meals, the map and P1
        // are off, and no audio source plays.
        game.Do("wait 120");
        Assert.True(game.Find("GameOver").activeSelf);
        Assert.Equal("x2", game.Get<Text>("GameOver/Total").text);
        Assert.False(game.Find("Map").activeSelf);
        Assert.False(game.Find("P1").activeSelf);
        Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);

        // Start on pad 2 goes back to the menu, and a new 2-player Normal match has exactly two
        // Player-tagged objects and no engine errors.
        game.Do("press 2 Start", "wait 0.1", "menu 2 Normal", "press 1 Start", "wait 0.1");
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Player").Length);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AudioPlaysByPathOrClipAndStops()
    {
        // No match is started; AudioController.Instance is driven directly, playing by resource
        // path or by a loaded clip.
        var game = new Game();
        var audio = AudioController.Instance;
        var flow = Resources.Load<AudioClip>("SoundEffects/BloodFlow/Flow");
        audio.Play("SoundEffects/Minigame/Right", AudioController.SoundType.SoundEffect2D);
        audio.Play(flow, AudioController.SoundType.SoundEffect2D, 0.5f, true);
        audio.Play("SoundEffects/Music/Unhealthy_Heart", AudioController.SoundType.Music, 0.5f, false, false, 1f);
        audio.ChangeVolume(AudioController.SoundType.Music, 0.5f);
        var music = Object.FindObjectsOfType<AudioSource>().Single(s => s.clip.name == "Unhealthy_Heart");
        // The music was played at 0.5 with the Music channel set to 0.5, and the source is
        // expected at 0.25, their product.
        Assert.Equal(0.25f, music.volume);

        // At 0.5 s the looped Flow and the music still play and Right has ended; by 1.1 s the
        // music, started with 1f as its last argument, has stopped, and StopSound on the Flow clip
        // silences it at once.
        game.Do("wait 0.5");
        Assert.True(game.Playing("Flow") && game.Playing("Unhealthy_Heart"));
        Assert.False(game.Playing("Right"));
        game.Do("wait 0.6");
        Assert.False(game.Playing("Unhealthy_Heart"));
        audio.StopSound(flow);
        Assert.False(game.Playing("Flow"));
    }

    [Fact]
    public void CameraFitsTheWindowFollowsAndShakes()
    {
        var game = new Game();
        // In the first scene, Horizontal at -1 for 0.1 s turns Character to 180 degrees on y, sets
        // its Forward parameter to 1, and leaves the main camera 1 unit above it.
        game.Do("axis Horizontal -1", "wait 0.1");
        var character = game.Find("Character").transform;
        Assert.Equal(180, character.localEulerAngles.y);
        Assert.Equal(1, game.Get<Animator>("Character").GetFloat("Forward"));
        Assert.Equal(character.position.y + 1, game.Find("Main Camera").transform.position.y);

        // In a 960 by 720 window the match camera's orthographic size is 720 / 4 / 19, about 9.47,
        // scaled by (1280/720) / (960/720) = 4/3, which gives about 12.63.
        game.Do("screen 960 720", "menu 1 Easy", "press 1 Start", "wait 0.1");
        Assert.Equal(720f / 4 / 19 * (1280f / 720) / (960f / 720), Camera.main.orthographicSize, 3);
        var camera = Camera.main.transform;
        // A shake moves the camera off x = 0 within 0.1 s and returns it there by 0.6 s.
        Object.FindObjectOfType<CameraShakeBehaviour>().StartShake();
        game.Do("wait 0.1");
        Assert.NotEqual(0, camera.position.x);
        game.Do("wait 0.5");
        Assert.Equal(0, camera.position.x);

        // A shake started during another ends where the first began.
        Object.FindObjectOfType<CameraShakeBehaviour>().StartShake();
        game.Do("wait 0.1");
        Object.FindObjectOfType<CameraShakeBehaviour>().StartShake();
        game.Do("wait 0.6");
        Assert.Equal(0, camera.position.x);
    }
}
