using RAT;
using UnityEngine;
using Vnml;
using Xunit;

public class AdvTests : PlayTest
{
    /// <summary>Start from the title and read the start tutorial through.</summary>
    private static void StartAdventure()
    {
        Run("click Start", "wait 2", "key Submit", "wait 0.5", "click TutorialGuide", "wait 1.5", "key Submit", "wait 1");
    }

    private static bool Shown(string _name)
    {
        return GameObject.Find(_name) != null;
    }

    [Fact]
    public void Tutorial()
    {
        Boot();
        Run("click Start", "wait 2");
        GameObject field = GameObject.Find("Player");
        Assert.Equal("案内", TextOf("TellerText"));
        // The focus guide holds the story until it is clicked.
        Run("key Submit", "wait 2");
        Assert.Equal("", Msg);
        Assert.Equal(new Vector3(640, 360, 0), Find<RectTransform>("TutorialFrame").position);
        Run("click TutorialGuide", "wait 1.5");
        Assert.Equal("セーブポイントに触れるとセーブできます。", Msg);
        Run("key Submit", "wait 1");
        Assert.False(Shown("TutorialGuide"));
        Assert.Null(Msg);
        // The tutorial's LoadScene starts the field anew.
        Assert.NotSame(field, GameObject.Find("Player"));
        // Its read mark is global: it does not play after a restart.
        Boot();
        Run("click Start", "wait 2");
        Assert.Null(Msg);
    }

    [Fact]
    public void AdventureScene()
    {
        Boot();
        StartAdventure();
        Transform player = Find<Transform>("Player");
        Run("hold UpArrow 0.8");
        Assert.True(player.position.z > 3);
        Assert.Equal(new Vector3(0, 3, -6), Camera.main.transform.position - player.position);
        Assert.False(Shown("Wall"));
        Assert.True(Shown("Bridge"));
        // The camera turned right: up walks right, to the save point.
        Run("hold DownArrow 0.8");
        Camera.main.transform.rotation = Quaternion.Euler(20, 90, 0);
        Run("hold UpArrow 1", "wait 1");
        Assert.Equal("1/10", TextOf("SavePage"));
        // A save there loads back at the save point after a restart.
        Run("click SaveSlot1", "click SaveBack", "wait 1");
        Assert.False(Shown("SaveLoadMenu"));
        Boot();
        Run("click Load", "wait 1", "click SaveSlot1", "wait 2");
        Assert.Equal(Find<Transform>("SavePoint1").position, Find<Transform>("Player").position);
    }

    [Fact]
    public void UnlockTriggerFlagRule()
    {
        Boot();
        StartAdventure();
        RatUnlockTrigger trigger = Find<RatUnlockTrigger>("UnlockTrigger");
        VnmlCmdFlag flags = P.GetCommand<VnmlCmdFlag>();
        // Its enabled flag unset: nothing happens.
        trigger.enabledFlagName = "Open";
        Run("hold UpArrow 0.8");
        Assert.True(Shown("Wall"));
        flags.SetValue("Open", 1);
        Reenter();
        Assert.Equal(1, flags.GetValue(trigger.GetFlagName()));
        Assert.False(Shown("Wall"));
        // Once: entering again keeps it.
        Reenter();
        Assert.False(Shown("Wall"));
        // Repeat: entering again flips it back.
        trigger.repeat = true;
        Reenter();
        Assert.Equal(0, flags.GetValue(trigger.GetFlagName()));
        Assert.True(Shown("Wall"));
        Assert.False(Shown("Bridge"));
    }

    private static void Reenter()
    {
        Run("hold DownArrow 0.8", "hold UpArrow 0.8");
    }
}
