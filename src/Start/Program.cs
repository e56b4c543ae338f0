using System;
using System.Collections.Generic;
using System.IO;
using RAT;
using UnityEngine;
using Vnml;

/// <summary>
/// The start: builds the scenario, registers the scenes in build order and hands standard input
/// to the engine stand-in's frame loop.
/// </summary>
public static class Program
{
    /// <summary>The title's plugin list (empty): the build hooks and RatAppManager.plugins use this one list.</summary>
    public static readonly List<RatPlugin> plugins = new List<RatPlugin>();

    /// <summary>The runtime script built by Setup; the title gives it to RatPlayer.</summary>
    public static VnmlRuntimeScript runtimeScript { get; private set; }

    /// <summary>The scenario file copied beside the program.</summary>
    public static string ScenarioPath()
    {
        return Path.Combine(AppContext.BaseDirectory, "Resources", "Scenario.xml");
    }

    static int Main(string[] _args)
    {
        if (!Setup())
        {
            return 1;
        }
        Host.Run(Console.In);
        return 0;
    }

    /// <summary>
    /// Builds the scenario (the file's text when _vnmlText is null) and registers the scenes;
    /// false when the build failed (the parser has printed the errors) and nothing is registered.
    /// </summary>
    public static bool Setup(string _vnmlText = null)
    {
        runtimeScript = Build(_vnmlText ?? File.ReadAllText(ScenarioPath()));
        if (runtimeScript == null)
        {
            return false;
        }
        Host.AddScene("Title", TitleScene.Compose);
        for (int i = 1; i <= 15; ++i)
        {
            int stage = i;
            Host.AddScene("Stage" + stage, () => StageScenes.Compose(stage));
        }
        Host.AddScene("AdvSample", AdvScene.Compose);
        return true;
    }

    /// <summary>VNML text to runtime script, with the plugins' build hooks; null on errors.</summary>
    private static VnmlRuntimeScript Build(string _vnmlText)
    {
        RatEngine rat = RatEngine.CreateForBuild();
        foreach (RatPlugin plugin in plugins)
        {
            plugin.OnRegisterCommandOnBuild(rat.vnmlEngine);
        }
        VnmlRuntimeScript script = rat.vnmlEngine.Build(_vnmlText);
        if (script == null)
        {
            return null;
        }
        foreach (VnmlRuntimeScript.Command command in script.commands)
        {
            foreach (RatPlugin plugin in plugins)
            {
                plugin.OnCreateDummyFile(command);
            }
        }
        return script;
    }
}
