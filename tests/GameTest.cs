using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the example host (as `dotnet run --project example` does) with its own
/// data folder, types commands and keeps what the game logged.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly StringWriter _log = new StringWriter();
    private readonly TextWriter _stdout = Console.Out;

    protected readonly Host Host = new Host();
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Console.SetOut(_log);
    }

    protected string Log => _log.ToString();

    /// <summary>Starts (or restarts, keeping the data folder) the game with the example's arguments.</summary>
    protected void Start(params string[] args)
    {
        Host.Start(args.Concat(new[] { "--data", DataPath }).ToArray());
    }

    /// <summary>Runs the commands in order and returns the host's answers, one a line.</summary>
    protected string Run(params string[] commands)
    {
        return string.Join("\n", commands.Select(Host.Run));
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    public void Dispose()
    {
        Console.SetOut(_stdout);
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
    }
}
