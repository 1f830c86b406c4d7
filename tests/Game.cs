using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One launch of the game as the example host joins it, on a save folder of its own; frames run
/// without waiting for the clock. The cross-marketing host points at a closed local port unless a
/// test starts the server stand-in. What the game prints is kept in Log.
/// </summary>
public sealed class Game : IDisposable
{
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    private readonly StringWriter log = new StringWriter();
    private readonly TextWriter console = Console.Out;

    public Game(bool launch = true, string crossMarketingHost = "http://127.0.0.1:9")
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("CROSS_MARKETING_HOST", crossMarketingHost);
        Environment.SetEnvironmentVariable("RANDOM_SEED", "7");
        EngineHost.RealTime = false;
        Console.SetOut(log);
        if (launch)
        {
            Launch();
        }
    }

    public string Log { get { return log.ToString(); } }

    /// <summary>Starts the game again on the same save folder, as a new launch does.</summary>
    public void Launch()
    {
        Host.Start();
    }

    public string Do(string command)
    {
        return Host.Execute(command);
    }

    public void Wait(float seconds)
    {
        EngineHost.Run(seconds);
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    public static GameObject Object(string name)
    {
        return GameObject.Find(name);
    }

    public void Dispose()
    {
        EngineHost.Reset();
        Console.SetOut(console);
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
    }
}
