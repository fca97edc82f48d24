/*
 * Plays whole matches through the Game harness and checks the rules the jobs rely on: meal timing,
 * sector life, the seesaw, cups, gears and check-in puzzles, fat walls, informative texts and
 * audio. Each test starts its own match with Game.Match, advances time and input through Do using
 * string commands such as wait, touch, leave, press and stick, and reads components by scene path
 * with Get or Find. Assertions sit between steps, so the order of commands inside a Do call and
 * between calls is part of what each test checks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Waiting 8.5 seconds and touching the floor brings the first meal. Returning the pipes and
    /// turning the cups clears its puzzles, and StopEating is set within 0.1 s. The meal count is
    /// still 1 after 2.9 s and is 2 by 3.2 s, which brackets the three-second gap.
    /// </summary>
    [Fact]
    public void MealEndsOnceItsSectorsRunNoPuzzleAndTheNextComesThreeSecondsLater()
    {
        var game = Game.Match(1);
        var bigG = game.Get<BigGController>("Map/BigG");
        game.Do("wait 8.5", "touch P1 Map/Floor");
        game.ReturnPipes();
        game.TurnCups();
        game.Do("wait 0.1");
        Assert.True(bigG.animator.GetBool("StopEating"));
        game.Do("wait 2.8");
        Assert.Equal(1, bigG.numOfLanches);
        game.Do("wait 0.3");
        Assert.Equal(2, bigG.numOfLanches);
    }

    /// <summary>
    /// Life is clamped to the range 0 to 1, so 1.5 reads back as 1 and -1 reads back as 0. The
    /// label shows 0.999 as 99, so the percentage is truncated, not rounded.
    /// </summary>
    [Fact]
    public void SectorLifeIsClampedShownTruncatedAndEndsAtTheThreshold()
    {
        var game = Game.Match(1);
        var bar = game.Get<PuzzleLifeBarBehaviour>("Map/Sector2/LifeBar");
        bar.Life = 1.5f;
        Assert.Equal(1, bar.Life);
        bar.Life = -1;
        Assert.Equal(0, bar.Life);
        bar.Life = 0.999f;
        game.Do("wait 0.1");
        Assert.Equal("99", game.Get<Text>("Map/Sector2/LifeBar/Number").text);

        var sector = game.Get<SectorBehaviour>("Map/Sector3");
        // A sector life of 0.011 keeps the damage feedback hidden while 0.01 shows it, which pins
        // the threshold at exactly 0.01.
        sector.SectorLife = 0.011f;
        game.Do("wait 0.1");
        Assert.False(game.Find("Map/Sector3/DamageFeedback").activeSelf);
        sector.SectorLife = 0.01f;
        game.Do("wait 0.1");
        Assert.True(game.Find("Map/Sector3/DamageFeedback").activeSelf);

        // The first meal damages sectors 1 and 3; the dead one is left out.
        game.Do("wait 9");
        // Nine more seconds bring the next meal. Sector 3, already at the threshold, is expected
        // to keep its left cup at half height.
        Assert.True(game.Get<SectorBehaviour>("Map/Sector1").ArePuzzlesRunning);
        Assert.Equal(0.5f, game.Find("Map/Sector3/Cups/LeftContent").transform.localScale.y);

        // Food eaten again while its puzzles run leaves one death watch, which a silent kill stops.
        var running = game.Get<SectorBehaviour>("Map/Sector1");
        running.OnFoodEaten();
        running.KillSector(true);
        game.Do("wait 0.1");
        // Checking after 0.1 s gives any leftover death watch time to fire. Gore staying silent
        // shows that the second OnFoodEaten did not add one.
        Assert.False(game.Playing("Gore"));
    }

    [Fact]
    public void SeesawCountsGlobulesBackWithoutGoingBelowZeroAndTiltsWithinItsLimits()
    {
        var game = Game.Match(1);
        var seesaw = game.Get<PuzzleSeesawBehaviour>("Map/Sector5/Seesaw");
        var sector = game.Get<SectorBehaviour>("Map/Sector5");
        sector.OnFoodEaten();
        // Both globules leaving their areas right after the puzzles start must not end them.
        game.Do("wait 2", "leave Map/Sector5/Globule1 Map/Sector5/Area1", "leave Map/Sector5/Globule2 Map/Sector5/Area2");
        Assert.True(sector.ArePuzzlesRunning);

        // A player left of the middle tilts it up to one limit, right of it down to the other.
        game.Do("touch P1 Map/Sector5/Seesaw", "wait 0.5");
        // 33.73 degrees is one tilt limit. The other limit reads 326.27 because eulerAngles
        // reports -33.73 as 360 - 33.73. Both are compared to 2 decimal places.
        Assert.Equal(33.73f, seesaw.seesawMiddle.eulerAngles.z, 2);
        game.Do("stick 1 left 1 0", "wait 4");
        Assert.Equal(326.27f, seesaw.seesawMiddle.eulerAngles.z, 2);

        // Putting both globules back is what finishes the puzzle.
        game.Do("touch Map/Sector5/Globule1 Map/Sector5/Area1", "touch Map/Sector5/Globule2 Map/Sector5/Area2", "wait 0.1");
        Assert.False(sector.ArePuzzlesRunning);
    }

    [Fact]
    public void CupsStayWithinTheirLimitsAndOneCupInTheBandIsNotEnough()
    {
        var game = Game.Match(1);
        // Opens the cups puzzle: first meal, then P1 at the Sector 3 cups presses X.
        game.Do("wait 8.5", "touch P1 Map/Floor", "touch P1 Map/Sector3/Cups", "press 1 X");
        var cups = game.Get<PuzzleFatLevelsBehaviour>("Map/Sector3/Cups");
        // 199 frames of 0.016 s with growing, opposite stick input push both cups into their
        // limits. The left cup bottoms out at 0.088 and the right cup tops out at 1.3.
        for (int i = 1; i < 200; i++)
        {
            game.Stick("left", i * 0.03f);
            game.Stick("right", -i * 0.03f);
            game.Do("wait 0.016");
        }
        Assert.Equal(0.088f, cups.leftCupTransform.localScale.y, 3);
        Assert.Equal(1.3f, cups.rightCupTransform.localScale.y, 3);
        Assert.False(cups.IsPuzzleDone);

        // Raises the left cup for up to 99 frames, stopping once it passes 0.45. Its line turns
        // correct while the right cup is still out of the band, so the puzzle stays unfinished.
        for (int i = 1; i < 100 && cups.leftCupTransform.localScale.y < 0.45f; i++)
        {
            game.Stick("left", -i * 0.3f);
            game.Do("wait 0.016");
        }
        Assert.Equal("line_correct", cups.leftLine.sprite.name);
        Assert.False(cups.IsPuzzleDone);
    }

    [Fact]
    public void WrongGearPressRerollsTheSequence()
    {
        var game = Game.Match(4);
        game.Do("wait 8.5", "touch P1 Map/Floor", "touch P1 Map/Sector2/Gears", "press 1 X");
        var gears = game.Get<PuzzleGearBehaviour>("Map/Sector2/Gears");
        var first = gears.gearsCenters.Select(g => g.sprite.name).ToList();
        // Presses the first shown button, then any face button other than the second. Exactly one
        // step is right before the mistake: the first gear turns correct and every other gear
        // turns wrong.
        game.Do("press 1 " + first[0], "press 1 " + new[] { "A", "B", "X", "Y" }.First(b => b != first[1]));
        Assert.Equal("gear_correct", gears.gearsCenters[0].sprite.name);
        Assert.All(gears.gearsCenters.Skip(1), g => Assert.Equal("gear_wrong", g.sprite.name));

        // After 1.1 s the sequence is drawn again from A, B, X and Y. Pressing it in order
        // completes the puzzle.
        game.Do("wait 1.1");
        var second = gears.gearsCenters.Select(g => g.sprite.name).ToList();
        Assert.All(second, b => Assert.Contains(b, new[] { "A", "B", "X", "Y" }));
        foreach (var button in second) game.Do("press 1 " + button);
        Assert.True(gears.IsPuzzleDone);
    }

    [Fact]
    public void CheckInRoomCountsEachPlayerOnceAndIsDoneAtTheLastOne()
    {
        var game = Game.Match(2);
        game.Do("wait 8.5");
        var room = game.Get<CheckInRoomBehaviour>("Map/Sector6/CheckInRoom");
        var one = game.Get<PlayerInteractBehaviour>("P1");
        var two = game.Get<PlayerInteractBehaviour>("P2");
        // P1 on button 0 returns true. The same player on button 1 returns false, and so does P2
        // stepping off. Only P2 standing on button 1 completes the room.
        Assert.True(room.SetPlayerOnButton(0, true, one));
        Assert.False(room.SetPlayerOnButton(1, true, one));
        Assert.False(room.SetPlayerOnButton(1, false, two));
        Assert.False(room.IsPuzzleDone);
        Assert.True(room.SetPlayerOnButton(1, true, two));
        Assert.True(room.IsPuzzleDone);
    }

    [Fact]
    public void CheckInRoomForgetsWhoStoodOnItsButtonsWhenASecondPuzzleStopsIt()
    {
        var game = Game.Match(2);
        var room = game.Get<CheckInRoomBehaviour>("Map/Sector6/CheckInRoom");
        game.Do("wait 8.5");
        game.ReturnPipes();
        game.TurnCups();
        // With the meal's puzzles cleared, P2 on button 0 starts the room.
        game.Do("wait 0.1", "touch P2 Map/Sector6/CheckInRoom/Button0", "wait 0.1");
        Assert.True(room.IsPuzzleActive);

        // Feeding sector 3 again starts a second puzzle. After P2 and P1 leave and 0.6 s pass, the
        // room is inactive. Once the cups are turned again, P1 alone does not finish the room,
        // which shows P2's earlier standing was forgotten.
        game.Get<SectorBehaviour>("Map/Sector3").OnFoodEaten();
        game.Do("wait 0.1", "leave P2 Map/Sector6/CheckInRoom/Button0", "leave P1 Map/Sector3/Cups", "wait 0.6");
        Assert.False(room.IsPuzzleActive);
        game.TurnCups();
        game.Do("wait 0.1", "touch P1 Map/Sector6/CheckInRoom/Button1", "wait 0.1");
        Assert.False(room.IsPuzzleDone);
        game.Do("touch P2 Map/Sector6/CheckInRoom/Button0", "wait 0.1");
        Assert.True(room.IsPuzzleDone);
    }

    [Fact]
    public void FatWallsFollowTheirChanceAndABounceCountsAsOneHitAndARisenWallIsWhole()
    {
        var game = Game.Match(1);
        var walls = game.Get<FatWallsController>("Map/FatWalls");
        // A chance of 0 hides every wall, and a chance of 100 shows every wall.
        walls.OnFoodEaten(0);
        Assert.All(walls.fatWalls, w => Assert.False(w.gameObject.activeSelf));
        walls.OnFoodEaten(100);
        Assert.All(walls.fatWalls, w => Assert.True(w.gameObject.activeSelf));

        // Touch, leave and touch with no wait count as one hit: the first globe goes and the
        // second stays. A hit 0.2 s later is ignored, while one after 0.5 s removes the second
        // globe.
        game.Do("touch P1 Map/FatWalls/Wall1", "leave P1 Map/FatWalls/Wall1", "touch P1 Map/FatWalls/Wall1");
        Assert.False(game.Find("Map/FatWalls/Wall1/FirstGlobe").activeSelf);
        Assert.True(game.Find("Map/FatWalls/Wall1/SecondGlobe").activeSelf);
        game.Do("leave P1 Map/FatWalls/Wall1", "wait 0.2", "touch P1 Map/FatWalls/Wall1");
        Assert.True(game.Find("Map/FatWalls/Wall1/SecondGlobe").activeSelf);
        game.Do("leave P1 Map/FatWalls/Wall1", "wait 0.5", "touch P1 Map/FatWalls/Wall1");
        Assert.False(game.Find("Map/FatWalls/Wall1/SecondGlobe").activeSelf);

        // After a further hit and a 0.6 s wait, a new meal at 100 brings both globes back.
        game.Do("leave P1 Map/FatWalls/Wall1", "wait 0.5", "touch P1 Map/FatWalls/Wall1", "leave P1 Map/FatWalls/Wall1", "wait 0.6");
        walls.OnFoodEaten(100);
        Assert.True(game.Find("Map/FatWalls/Wall1/FirstGlobe").activeSelf);
        Assert.True(game.Find("Map/FatWalls/Wall1/SecondGlobe").activeSelf);
    }

    [Fact]
    public void InformativeTextsComeEachOnceARound()
    {
        var manager = InformativeTextManager.Instace;
        // Five draws give five distinct texts, and the next five repeat them in the same order.
        var round = Enumerable.Range(0, 5).Select(_ => manager.GetRandomText()).ToList();
        Assert.Equal(5, round.Distinct().Count());
        Assert.Equal(round, Enumerable.Range(0, 5).Select(_ => manager.GetRandomText()));
    }

    [Fact]
    public void AudioReusesAFinishedPlayerAndStopsOneSoundOfAClipOrAllOfAType()
    {
        var game = new Game();
        var audio = AudioController.Instance;
        audio.Play("SoundEffects/Minigame/Right", AudioController.SoundType.SoundEffect2D);
        // After 0.3 s the first clip has finished. Looping Flow reuses its player and the music
        // gets a new one, leaving two AudioSources.
        game.Do("wait 0.3");
        audio.Play("SoundEffects/BloodFlow/Flow", AudioController.SoundType.SoundEffect2D, 1, true);
        audio.Play("SoundEffects/Music/Unhealthy_Heart", AudioController.SoundType.Music, 1, true);
        Assert.Equal(2, Object.FindObjectsOfType<AudioSource>().Length);
        // Flow is played twice and its clip stopped once, so one Flow keeps playing.
        audio.Play("SoundEffects/BloodFlow/Flow", AudioController.SoundType.SoundEffect2D, 1, true);
        audio.StopSound(Resources.Load<AudioClip>("SoundEffects/BloodFlow/Flow"));
        Assert.True(game.Playing("Flow"));

        // StopAllSounds ends the effects but keeps the music. StopEverything ends the music too.
        audio.StopAllSounds();
        Assert.False(game.Playing("Flow"));
        Assert.True(game.Playing("Unhealthy_Heart"));
        audio.StopEverything();
        Assert.False(game.Playing("Unhealthy_Heart"));

        // The stop a stopped sound left pending does not cut the loop that takes its player.
        audio.Play("SoundEffects/Minigame/Right", AudioController.SoundType.SoundEffect2D);
        audio.StopAllSounds();
        audio.Play("SoundEffects/BloodFlow/Flow", AudioController.SoundType.SoundEffect2D, 1, true);
        game.Do("wait 0.3");
        Assert.True(game.Playing("Flow"));
    }
}
