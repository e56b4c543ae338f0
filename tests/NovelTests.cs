using System.IO;
using System.Linq;
using RAT;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vnml;
using Xunit;

/// <summary>Helpers shared by the novel, VNML and adventure tests.</summary>
public abstract class PlayTest : GameTest
{
    protected static RatPlayer P { get { return RatAppManager.GetPlayer(); } }

    protected static string Msg { get { return TextOf("WindowText"); } }

    /// <summary>A scenario whose first command the title's Start plays.</summary>
    protected static string Vnml(string _body)
    {
        return "<Vnml initialStartType='LabelStart'>" + _body + "</Vnml>";
    }

    protected string Saved(string _file)
    {
        return Path.Combine(saveDir, _file);
    }

    /// <summary>Stage 8 from the title: its two pages are read, then the title comes back.</summary>
    protected static void PlayStage8()
    {
        Run("click Stage008", "wait 1.5", "key Submit", "key Submit", "wait 1", "key Submit", "wait 2");
    }
}

public class NovelTests : PlayTest
{
    [Fact]
    public void TitleMenu()
    {
        // End quits: the input after it is not run.
        Host.Reset();
        Program.Setup();
        Host.Run(new StringReader("wait 0.5\nclick End\nwait 60"));
        Assert.True(Time.time < 10);

        Boot();
        string title = Show();
        Assert.Contains("TitleMenu/Stage001:", title);
        Assert.DoesNotContain("TitleMenu/Stage002:", title);
        Assert.Contains("TitleMenu/Album:", title);
        Assert.Equal("Bgm/title", Find<AudioSource>("AudioBgm").clip.name);
        // A second manager goes as a duplicate and leaves the first one in place.
        RatAppManager app = RatAppManager.instance;
        new GameObject("Copy").AddComponent<RatAppManager>();
        Run("wait 0.1");
        Assert.Same(app, RatAppManager.instance);
        // Stage 1 cleared (option toggle): Stage002 shows when the title comes back.
        Run("click Option", "wait 1", "click OptStageClear001", "click OptionClose", "wait 1.5");
        Assert.Contains("TitleMenu/Stage002:", Show());
        // A script without albums has no album button.
        Boot(Vnml("<End/>"));
        Assert.DoesNotContain("TitleMenu/Album:", Show());
    }

    [Fact]
    public void ReadTheStory()
    {
        const string first = "塔の魔物が動き出しました。出陣します！";
        Boot();
        Run("click Stage001", "wait 1");
        Assert.True(Msg.Length > 0 && Msg.Length < first.Length && first.StartsWith(Msg));
        Assert.Equal("アリシア", TextOf("TellerText"));
        Run("key Submit");
        Assert.Equal(first, Msg);
        Run("click ReadNext", "wait 1.5");
        Assert.Equal("わたしも行くよ、アリシア。", Msg);
        Assert.Equal("シビラ", TextOf("TellerText"));
        // Cancel hides the window, a click brings it back without reading on.
        Run("key Cancel");
        Assert.Null(Msg);
        Run("click ReadNext");
        Assert.Equal("わたしも行くよ、アリシア。", Msg);
        Run("click NovelLog");
        Assert.Contains("LogItemText: " + first, Show());
        Run("click LogClose");
        Assert.DoesNotContain("LogItem", Show());
    }

    [Fact]
    public void ScriptCommands()
    {
        Boot();
        Run("click Stage001", "wait 1");
        string s = Show();
        Assert.Contains("BackGround: Bg/castle", s);
        Assert.Contains("CharaParent/arisia: Chara/arisia", s);
        Assert.Equal("Bgm/story", Find<AudioSource>("AudioBgm").clip.name);
        Assert.Equal("Voice/arisia01", Find<AudioSource>("AudioVoice").clip.name);
        Next(3);
        s = Show();
        Assert.Contains("BackSpriteLayer/banner: Sprite/banner", s);
        Assert.Contains("FrontSpriteLayer/flag: Sprite/flag", s);
        Assert.True(Find<AudioSource>("AudioLoopSe").isPlaying);
        Next(1);
        s = Show();
        for (int i = 0; i < 4; ++i)
        {
            Assert.Contains("EventCg" + (i + 1) + ": EventCG/cg01" + "abcd"[i], s);
        }
        Assert.DoesNotContain("CharaParent/arisia", s);
        Assert.True(Find<Animator>("BackGround").GetCurrentAnimatorStateInfo(0).normalizedTime < 1);
        Assert.All(P.GetCommand<RatCommandEventCG>().albums[1], a => Assert.True(a.isOpen));
        // The movie holds the story until it is clicked.
        Next(2);
        Assert.NotNull(GameObject.Find("MovieView"));
        Assert.Equal("", Msg);
        Run("click MovieView", "wait 1.5");
        Assert.Equal("どちらの道を行く？", Msg);
        Assert.Equal(1, P.GetCommand<VnmlCmdFlag>().GetValue("Stage1Talked"));
        Next(1);
        Run("click Choice2", "wait 1.5");
        Assert.Equal("川沿いを行こう。", Msg);
        Next(1);
        Assert.NotNull(GameObject.Find("TutorialGuide"));
    }

    /// <summary>Reads on _count times, 1.5 s apart.</summary>
    private static void Next(int _count)
    {
        for (int i = 0; i < _count; ++i)
        {
            Run("key Submit", "wait 1.5");
        }
    }

    [Fact]
    public void SaveAndLoad()
    {
        Boot();
        Run("click Stage001", "wait 1", "click NovelSave", "wait 1", "click SaveSlot1");
        Assert.True(File.Exists(Saved("save0000.png")));
        Assert.NotEqual("", TextOf("SaveSlot1Time"));
        Assert.DoesNotContain("SaveSlot1Thumb: none", Show());
        // Overwrite asks: No keeps the slot, Yes writes it.
        File.WriteAllBytes(Saved("save0000.dat"), new byte[1]);
        Run("click SaveSlot1", "wait 1.1");
        Assert.Equal("上書きしてもよろしいですか？", TextOf("DialogText"));
        Run("click DialogNo", "wait 1.1");
        Assert.Single(File.ReadAllBytes(Saved("save0000.dat")));
        Run("click SaveSlot1", "wait 1.1", "click DialogYes", "wait 1.1");
        Assert.True(File.ReadAllBytes(Saved("save0000.dat")).Length > 1);
        // A page change lets the slot's old thumbnail go.
        Sprite thumb = Find<Image>("SaveSlot1Thumb").sprite;
        Run("click SaveNext", "click SaveSlot1");
        Assert.True(thumb == null);
        Assert.Equal("2/10", TextOf("SavePage"));
        Assert.True(File.Exists(Saved("save0004.dat")));
        // A LoadScene script: a story save (no save point recorded) loads the start scene.
        // Back twice goes back once.
        Run("click SaveBack", "click SaveBack", "wait 1");
        Assert.Null(GameObject.Find("SaveLoadMenu"));
        Run("click NovelLoad", "wait 1", "click SaveSlot1", "wait 2");
        Assert.Equal("AdvSample", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Options()
    {
        Boot();
        Run("click Option", "wait 1", "set OptWindowAlpha 0.5", "set OptBgmVolume 0.3", "set OptTextSpeed 0.1",
            "click OptUnreadAutoStop", "click OptVoiceWait", "set OptDifficulty 0.7", "click OptionClose", "wait 1.5");
        Assert.Equal(0.3f, Find<AudioSource>("AudioBgm").volume, 3);
        Assert.Equal(0.5f, P.windowFrame.alpha, 3);
        Assert.True(File.Exists(Saved("global.dat")));
        // After a restart, in stage 1's story (Sibira joins): the settings, and Sibira out of the party.
        Boot();
        Run("click Stage001", "wait 1", "click NovelOption", "wait 1", "click OptMemberSibira");
        Assert.False(P.memberSibira);
        string s = Show();
        foreach (string line in new[] { "OptWindowAlpha: 0.5", "OptBgmVolume: 0.3", "OptTextSpeed: 0.1", "OptDifficulty: 0.7", "OptUnreadAutoStop: on", "OptVoiceWait: off", "OptWaitSibira: interactable" })
        {
            Assert.Contains(line, s);
        }
        Run("click OptionTitle", "wait 1.5");
        Assert.Contains("TitleMenu/Start:", Show());
    }

    [Fact]
    public void MemoryMode()
    {
        Boot();
        Run("click Memory", "wait 1");
        Assert.Equal("0%", TextOf("MemoryRate"));
        Assert.Equal("1/2", TextOf("MemoryPage"));
        Assert.Contains("MemoryThumb2: none", Show());
        Run("click MemoryBack", "wait 1.5");
        PlayStage8();
        Run("click Memory", "wait 1");
        Assert.Equal("16%", TextOf("MemoryRate"));
        Assert.Contains("MemoryThumb2: Thumbnail/memory02", Show());
        Run("click MemoryThumb2", "wait 1.5");
        Assert.Equal("今夜は星がきれいだね。", Msg);
        Run("key Submit", "key Submit", "wait 1", "key Submit", "wait 1.5");
        Assert.Equal("1/2", TextOf("MemoryPage"));
        Run("click MemoryNext");
        Assert.Equal("2/2", TextOf("MemoryPage"));
    }

    [Fact]
    public void AlbumMode()
    {
        Boot();
        PlayStage8();
        Run("click Album", "wait 1");
        string s = Show();
        Assert.Contains("AlbumThumb1: EventCG/cg08", s);
        Assert.DoesNotContain("AlbumThumb2", s);
        Run("click AlbumThumb1");
        Assert.Contains("AlbumViewer: EventCG/cg08", Show());
        Run("click AlbumViewer", "click AlbumBack", "wait 1.5");
        Assert.Contains("TitleMenu/Start:", Show());
    }

    [Fact]
    public void GlobalSaveData()
    {
        Boot();
        Run("click Option", "wait 1", "click OptReadColor", "click OptionClose", "wait 1.5");
        PlayStage8();
        Boot();
        Assert.True(P.stageClear008);
        Assert.True(P.GetCommand<RatCommandEventCG>().albums[2][0].isOpen);
        Assert.True(P.GetCommand<RatCommandMemory>().memories.Find(m => m.no == 2).isOpen);
        // The read mark and the read-colour setting: stage 8's page shows in the read colour.
        Run("click Stage008", "wait 1.5");
        Assert.Equal(P.alreadyReadTextColor, Find<Text>("WindowText").color);
    }

    [Fact]
    public void WindowSizeOnStart()
    {
        Host.Reset();
        Program.Setup();
        Host.Boot();
        Assert.Equal(1280, Screen.width);
        Assert.Equal(720, Screen.height);
    }

    [Fact]
    public void ReadingRules()
    {
        Boot(Vnml("<Text Teller='T'>abcdefghij</Text><Text>second</Text><Text>third</Text><End/>"));
        Run("click Option", "wait 1", "click OptUnreadSkipStop", "click OptUnreadAutoStop", "click OptReadColor", "click OptionClose", "wait 1");
        // Typewriter, then Submit shows the whole page.
        Run("click Start", "wait 0.5");
        Assert.InRange(Msg.Length, 1, 9);
        Assert.Equal("T", TextOf("TellerText"));
        Run("key Submit");
        Assert.Equal("abcdefghij", Msg);
        // Auto goes on after its wait, and stops at the unread page.
        Run("click NovelAuto", "wait 1.4");
        Assert.Equal("abcdefghij", Msg);
        Run("wait 0.6");
        Assert.Equal("second", Msg);
        Run("wait 2");
        Assert.Equal("second", Msg);
        Assert.Contains("NovelAuto: off", Show());
        // Skip passes the page and stops at the unread one.
        Run("click NovelSkip", "wait 0.1");
        Assert.StartsWith("t", Msg);
        Assert.NotEqual("third", Msg);
        Assert.Contains("NovelSkip: off", Show());
        Run("key Submit", "key Submit", "wait 1");
        Assert.Contains("TitleMenu/Start:", Show());
        // Read pages: the read colour, and Ctrl skip passes them all.
        Run("click Start", "wait 0.7");
        Assert.Equal(Color.gray, Find<Text>("WindowText").color);
        Run("hold LeftControl 0.3", "wait 1");
        Assert.Contains("TitleMenu/Start:", Show());
    }

    [Fact]
    public void VoiceWaitHoldsAutoUntilTheVoiceEnds()
    {
        Boot(Vnml("<Voice Name='arisia01'/><Text>a</Text><Text>bbbbbbbbbb</Text><End/>"));
        Run("click Option", "wait 1", "set OptAutoSpeed 0.1", "click OptionClose", "wait 1");
        Run("click Start", "wait 0.45", "click NovelAuto", "wait 0.2");
        Assert.Equal("a", Msg);
        Run("wait 0.4");
        Assert.StartsWith("b", Msg);
    }

    [Fact]
    public void ChoicesShowTogetherAndWait()
    {
        Boot(Vnml("<Text>Q</Text><Choice Caption='a' Label='A'/><Choice Caption='b' Label='B'/>" +
            "<Label Name='A'/><Text>in A</Text><Jump Label='C'/><Label Name='B'/><Text>in B</Text><Label Name='C'/><Text>after</Text><End/>"));
        Run("click Start", "wait 1", "key Submit", "wait 2", "key Submit");
        string s = Show();
        Assert.Contains("Choice1/Label: a", s);
        Assert.Contains("Choice2/Label: b", s);
        Run("click Choice1", "wait 0.5");
        Assert.Equal("in A", Msg);
        Assert.DoesNotContain("Choice", Show());
        // The Jump after the chosen branch passes the other one.
        Run("key Submit", "wait 0.5");
        Assert.Equal("after", Msg);
        Assert.DoesNotContain(P.player.textLogs, _log => _log.text == "in B");
    }

    [Fact]
    public void WaitHoldsUntilItsTimeAndSkipEndsIt()
    {
        Boot(Vnml("<Fade FadeOut='' Duration='1'/><Text>a</Text><Fade FadeIn='' Duration='1'/><Text>b</Text><End/>"));
        // Effect speed 0.5: the fade's wait is 0.5 s.
        Run("click Option", "wait 1", "set OptEffectSpeed 0.5", "click OptionClose", "wait 1");
        Run("click Start", "wait 0.6");
        Assert.Equal("", Msg);
        Run("wait 0.4");
        Assert.Equal("a", Msg);
        Run("key Submit", "click NovelSkip", "wait 0.1");
        Assert.Equal("b", P.player.textLogs.Last().text);
    }

    [Fact]
    public void SaveDataRoundTripResumesTheStory()
    {
        string vnml = Vnml("<Bg Name='castle'/><Sprite Name='flag' Z='2'/><Sprite Name='banner' Z='1'/><Flag Name='f' Value='7'/>" +
            "<EventCG Name='cg01b' Sabun='2'/><Focus Show='' Path='AudioBgm' W='10' H='10'/><Text>one</Text><Choice Caption='c' Label='L'/><Label Name='L'/><Text>two</Text><End/>");
        Boot(vnml);
        Run("click Start", "wait 1", "key Submit", "wait 0.5", "click NovelSave", "wait 1", "click SaveSlot1");
        // Read on to "two", then load: the page that was showing goes.
        Run("click SaveBack", "wait 1", "click Choice1", "wait 1", "click NovelLoad", "wait 1", "click SaveSlot1", "wait 1");
        Assert.Equal("", Msg);
        string s = Show();
        Assert.Contains("BackGround: Bg/castle", s);
        Assert.Contains("Choice1/Label: c", s);
        // Sprites come back ordered by z.
        Assert.InRange(s.IndexOf("FrontSpriteLayer/banner: Sprite/banner"), 0, s.IndexOf("FrontSpriteLayer/flag: Sprite/flag"));
        Assert.Equal(7, P.GetCommand<VnmlCmdFlag>().GetValue("f"));
        Run("click Choice1", "wait 0.5");
        Assert.Equal("two", Msg);
        // After a restart: the event image in its own layer, the focus on an object that is no UI.
        Boot(vnml);
        Run("click Load", "wait 1", "click SaveSlot1", "wait 1");
        Assert.Contains("EventCg2: EventCG/cg01b", Show());
        Assert.NotNull(GameObject.Find("TutorialGuide"));
    }
}
