/*
 * Checks that Program.Setup rejects faulty VNML with readable errors, and that a plugin in the
 * shared Program.plugins list can supply a command the build would otherwise reject. Errors
 * captures Console.Error around an action so the messages can be checked.
 */
using System;
using System.IO;
using RAT;
using UnityEngine;
using Vnml;
using Xunit;

public class VnmlTests : PlayTest
{
    /// <summary>A command that only plugins know.</summary>
    private class Hello : VnmlCommand
    {
        public override string GetCommandName() { return "Hello"; }

        public override VnmlArg[] GetCommandArgs() { return new VnmlArg[0]; }
    }

    private class HelloPlugin : RatPlugin
    {
        /// <summary>
        /// Counts OnCreateDummyFile calls.
        /// </summary>
        public int files;

        public override void OnRegisterCommandOnBuild(VnmlEngine _engine) { _engine.RegisterCommand(new Hello()); }

        public override void OnRegisterCommandOnRuntime(VnmlEngine _engine) { _engine.RegisterCommand(new Hello()); }

        public override void OnCreateDummyFile(VnmlRuntimeScript.Command _command) { files++; }
    }

    /// <summary>What _action prints as errors.</summary>
    private static string Errors(Action _action)
    {
        StringWriter writer = new StringWriter();
        TextWriter old = Console.Error;
        Console.SetError(writer);
        try
        {
            _action();
        }
        finally
        {
            // Restored in finally, so a failing assertion inside the action still leaves
            // Console.Error as it was.
            Console.SetError(old);
        }
        return writer.ToString();
    }

    [Fact]
    public void BuildWithPluginHooks()
    {
        string vnml = Vnml("<Hello/><Text>hi</Text><End/>");
        Assert.Contains("Hello", Errors(() => Assert.False(Program.Setup(vnml))));
        HelloPlugin plugin = ScriptableObject.CreateInstance<HelloPlugin>();
        Program.plugins.Add(plugin);
        try
        {
            Boot(vnml);
            // The script has three tags, and the test expects one call for each.
            Assert.Equal(3, plugin.files);
            Run("click Start", "wait 1");
            Assert.Equal("hi", Msg);
        }
        finally
        {
            // Removed in finally, so the plugin never stays in the shared list for later tests.
            Program.plugins.Remove(plugin);
        }
    }

    [Fact]
    public void MemoryNoMissingOrRepeatedStopsTheBuild()
    {
        string errors = Errors(() => Assert.False(Program.Setup(Vnml("\n<Memory Title='a'/>\n<Memory No='1'/>\n<Memory No='1'/>"))));
        Assert.Contains("2行目: Memory の No は省略できません。", errors);
        Assert.Contains("4行目: Memory の No が重複しています: 1", errors);
        // An End needs no No.
        Assert.True(Program.Setup(Vnml("<Memory No='1'/><Memory End=''/><Memory No='2'/><Memory End=''/>")));
    }
}
