using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh start of the host, played with its commands.</summary>
public class Game
{
    public readonly StringWriter Output = new StringWriter();
    public readonly Host Host;

    public Game()
    {
        Engine.Out = Output;
        Host = new Host();
    }

    /// <summary>Menu, loading screen and Start: the match has begun.</summary>
    public static Game Match(int players, string difficulty = "Easy")
    {
        var game = new Game();
        game.Do($"menu {players} {difficulty}", "press 1 Start", "wait 0.1");
        return game;
    }

    public void Do(params string[] commands)
    {
        foreach (var command in commands) Host.Execute(command);
    }

    public GameObject Find(string path) => Host.Find(path);

    public T Get<T>(string path) => Find(path).GetComponent<T>();

    public string Sprite(string path) => Get<SpriteRenderer>(path).sprite?.name;

    /// <summary>Holds a stick at an angle, in radians.</summary>
    public void Stick(string side, float angle) =>
        Do(string.Format(CultureInfo.InvariantCulture, "stick 1 {0} {1} {2}", side, Math.Cos(angle), Math.Sin(angle)));

    /// <summary>Player 1 carries every burst pipe back to its puzzle.</summary>
    public void ReturnPipes()
    {
        foreach (var name in new[] { "Pipes1", "Pipes2" })
        {
            foreach (var pipe in Get<PuzzlePipeBehaviour>("Map/Sector1/" + name).pipesOnTheGround.ToList())
            {
                var path = "Map/Sector1/" + pipe.name;
                Do("touch P1 " + path, "press 1 X", "touch P1 Map/Sector1/" + name, "press 1 X", "leave P1 Map/Sector1/" + name, "leave P1 " + path);
            }
        }
    }

    /// <summary>Player 1 starts the cups and turns each stick the way that brings its cup into the band.</summary>
    public PuzzleFatLevelsBehaviour TurnCups()
    {
        Do("touch P1 Map/Sector3/Cups", "press 1 X");
        var cups = Get<PuzzleFatLevelsBehaviour>("Map/Sector3/Cups");
        // Turning toward a smaller angle fills a cup, toward a larger one drains it.
        float Turn(Transform cup) => cup.localScale.y < 0.376f ? -0.3f : cup.localScale.y > 0.633f ? 0.3f : 0;
        float left = 0, right = 0;
        for (int i = 0; i < 300 && !cups.IsPuzzleDone; i++)
        {
            left += Turn(cups.leftCupTransform);
            right += Turn(cups.rightCupTransform);
            Stick("left", left);
            Stick("right", right);
            Do("wait 0.016");
        }
        return cups;
    }

    public bool Playing(string clip) =>
        Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip?.name == clip);
}
