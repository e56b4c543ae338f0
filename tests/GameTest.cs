using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in keeps its state in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the start program's composed scenes in the engine stand-in's loop, each test with a save
/// folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string saveDir = Path.Combine(Path.GetTempPath(), "TowerNovelTests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Host.Reset();
        Directory.CreateDirectory(saveDir);
        Host.persistentDataPath = saveDir;
    }

    /// <summary>Builds the scenario, registers the scenes and shows the title (a restart when run again).</summary>
    protected static void Boot(string _vnml = null)
    {
        Host.Reset();
        Assert.True(Program.Setup(_vnml));
        Host.Boot();
        Run("wait 0.2");
    }

    /// <summary>Typed input, one command a line.</summary>
    protected static void Run(params string[] _lines)
    {
        foreach (string line in _lines)
        {
            Host.Execute(line);
        }
    }

    /// <summary>What `show` prints.</summary>
    protected static string Show()
    {
        StringWriter writer = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(writer);
        try
        {
            Host.Execute("show");
        }
        finally
        {
            Console.SetOut(old);
        }
        return writer.ToString();
    }

    protected static T Find<T>(string _name) where T : Component
    {
        GameObject go = GameObject.Find(_name);
        return go == null ? null : go.GetComponent<T>();
    }

    protected static string TextOf(string _name)
    {
        Text text = Find<Text>(_name);
        return text == null ? null : text.text;
    }

    public void Dispose()
    {
        Host.Reset();
        try
        {
            Directory.Delete(saveDir, true);
        }
        catch (IOException)
        {
        }
    }
}
