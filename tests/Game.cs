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

    public bool Playing(string clip) =>
        Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip?.name == clip);
}
