/*
 * Builds the whole Title scene in code: one root object carries the app manager and the player,
 * and every screen is built under it, mostly wired to those two components. Compose makes the root
 * and audio, then builds the novel view, each menu, the dialog, the tutorial guide and the
 * transition in that order; uGUI draws later siblings over earlier ones, so this order is also the
 * stacking order. Each builder returns its component, which Compose stores on the app manager, and
 * leaves its object inactive unless it must show at once. Host.Set wires private members by their
 * name strings, so a string that no longer matches a member's spelling breaks that link.
 * ChoiceNames renames active choice clones every frame.
 */
using System.Collections.Generic;
using RAT;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The "Title" scene (build index 0): one root "RatApp" with RatAppManager and RatPlayer (kept
/// across scenes by RatAppManager), holding the novel view, the menus, the confirm dialog, the
/// tutorial guide and the transition, wired as the engine's inspector would.
/// </summary>
public static class TitleScene
{
    /// <summary>Compose the scene (Host.AddScene calls it when the scene loads).</summary>
    public static void Compose()
    {
        // The root covers the whole 1280x720 frame centred on (640, 360); every later position is
        // given in the same frame.
        GameObject root = Ui.Node("RatApp", null, 640, 360, 1280, 720);
        RatAppManager app = root.AddComponent<RatAppManager>();
        RatPlayer player = root.AddComponent<RatPlayer>();
        // The app manager reaches the player only through this field, so it is set before any menu
        // is built.
        app.ratPlayer = player;
        app.plugins = Program.plugins;
        player.runtimeScript = Program.runtimeScript;
        player.selectSe = Resources.Load<AudioClip>("Se/select");
        player.cancelSe = Resources.Load<AudioClip>("Se/cancel");
        player.pageSe = Resources.Load<AudioClip>("Se/page");
        // Each source is made as a separate object and only reparented below, so each has its own
        // transform under the root.
        player.audioBgm = new GameObject("AudioBgm").AddComponent<AudioSource>();
        player.audioSe = new GameObject("AudioSe").AddComponent<AudioSource>();
        player.audioLoopSe = new GameObject("AudioLoopSe").AddComponent<AudioSource>();
        player.audioVoice = new GameObject("AudioVoice").AddComponent<AudioSource>();
        // Reparenting keeps the four sources under the root, so they stay with it wherever
        // RatAppManager keeps it.
        foreach (AudioSource source in new[] { player.audioBgm, player.audioSe, player.audioLoopSe, player.audioVoice })
        {
            source.transform.SetParent(root.transform);
        }

        // The novel is built first, so it sits lowest and every menu drawn afterwards covers it.
        ComposeNovel(player, root.transform);
        app.ratTitleMenu = ComposeTitle(root.transform);
        app.ratSaveLoadMenu = ComposeSaveLoad(app, root.transform);
        app.ratOptionMenu = ComposeOption(root.transform);
        app.ratMemoryMode = ComposeMemory(app, root.transform);
        app.ratAlbumMode = ComposeAlbum(root.transform);
        app.ratConfirmDialog = ComposeDialog(root.transform);
        // The player and the app manager share this one dialog instance instead of each building
        // its own.
        player.confirmDialog = app.ratConfirmDialog;

        // The tutorial guide: a full-screen button (a click ends a click wait), its shadow and frame.
        GameObject guide = Ui.Node("TutorialGuide", root.transform, 640, 360, 1280, 720);
        // The button makes the guide's full-screen area take clicks; it is given no listener here.
        guide.AddComponent<Button>();
        player.tutorialGuide = guide.AddComponent<RatTutorialGuide>();
        RatFocusShadow shadow = Ui.Node("TutorialShadow", guide.transform, 640, 360, 1280, 720).AddComponent<RatFocusShadow>();
        GameObject frame = Ui.Node("TutorialFrame", guide.transform, 640, 360, 200, 100);
        // Shadow and frame are children of the guide, so hiding the guide also hides them.
        Host.Set(player.tutorialGuide, "shadow", shadow);
        Host.Set(player.tutorialGuide, "frame", frame.GetComponent<RectTransform>());
        // The guide stays hidden until the player shows it.
        guide.SetActive(false);

        // The transition covers everything; its object stays active.
        Image cover = Ui.Picture("Transition", root.transform, 640, 360, 1280, 720);
        // Black, and added after every other child, so it draws over all of them.
        cover.color = Color.black;
        app.ratTransition = cover.gameObject.AddComponent<RatTransition>();
    }

    /// <summary>The novel (RatPlayer.novelRoot) with RatNovelView: layers, message window, menu, choices, log.</summary>
    private static void ComposeNovel(RatPlayer _player, Transform _root)
    {
        // This object is the player's novelRoot, so anything built under it shows or hides with
        // the novel as a whole.
        GameObject novel = Ui.Node("Novel", _root, 640, 360, 1280, 720);
        Transform t = novel.transform;
        RatNovelView view = novel.AddComponent<RatNovelView>();
        _player.novelRoot = novel;

        _player.backGround = Ui.Picture("BackGround", t, 640, 360, 1280, 720);
        // The Animator is added without a controller.
        _player.backGround.gameObject.AddComponent<Animator>();
        _player.backSpriteLayer = Ui.Node("BackSpriteLayer", t, 640, 360, 1280, 720);
        _player.charaParent = Ui.Node("CharaParent", t, 640, 360, 1280, 720);
        // The character picture is only a template; it stays inactive here.
        _player.charaObj = Ui.Picture("CharaTemplate", _player.charaParent.transform, 640, 360, 400, 600).gameObject;
        _player.charaObj.SetActive(false);
        // The four event layers sit above the characters and below the front sprite layer, in
        // creation order.
        _player.eventCg = EventLayer("EventCg1", t);
        _player.eventCg2 = EventLayer("EventCg2", t);
        _player.eventCg3 = EventLayer("EventCg3", t);
        _player.eventCg4 = EventLayer("EventCg4", t);
        _player.frontSpriteLayer = Ui.Node("FrontSpriteLayer", t, 640, 360, 1280, 720);
        _player.spriteView = Ui.Node("SpriteView", t, 640, 360, 1280, 720).AddComponent<RatSpriteView>();

        // A click anywhere reads on (or shows the hidden window again).
        Ui.Button("ReadNext", t, 640, 360, 1280, 720, "Next", view.OnReadNext);

        // Message window: text layer (frame, teller, text) and the novel's menu.
        GameObject message = Ui.Node("MessageWindow", t, 640, 140, 1280, 280);
        // The message window is built after the full-screen ReadNext button, so its toggles and
        // buttons draw above it and get clicks in their own area.
        Host.Set(view, "messageWindowRoot", message);
        _player.textLayer = Ui.Node("TextLayer", message.transform, 640, 150, 1200, 220);
        GameObject frame = Ui.Node("WindowFrame", _player.textLayer.transform, 640, 150, 1200, 220);
        // The CanvasGroup on the frame lets one alpha value fade the teller and text together,
        // which the window alpha slider can use.
        _player.windowFrame = frame.AddComponent<CanvasGroup>();
        _player.tellerWindow = Ui.Node("TellerWindow", frame.transform, 180, 240, 240, 40);
        _player.tellerText = Ui.Label("TellerText", _player.tellerWindow.transform, 180, 240, 240, 40, "");
        // The teller box starts hidden.
        _player.tellerWindow.SetActive(false);
        _player.windowText = Ui.Label("WindowText", frame.transform, 640, 140, 1140, 160, "");

        // The novel's menu is a child of the message window, so hiding the window also hides the
        // menu.
        _player.novelMenuRoot = Ui.Node("NovelMenu", message.transform, 640, 20, 1280, 40);
        Transform m = _player.novelMenuRoot.transform;
        // Both mode toggles start off.
        Host.Set(view, "autoModeToggle", Ui.Toggle("NovelAuto", m, 340, 20, 100, 36, "Auto", false, view.OnChangeAutoMode));
        Host.Set(view, "skipModeToggle", Ui.Toggle("NovelSkip", m, 450, 20, 100, 36, "Skip", false, view.OnChangeSkipMode));
        Ui.Button("NovelLog", m, 560, 20, 100, 36, "Log", view.OnOpenLogWindow);
        // Save, Load and Option go to the player rather than the view.
        Ui.Button("NovelSave", m, 670, 20, 100, 36, "Save", _player.OnOpenSaveMenu);
        Ui.Button("NovelLoad", m, 780, 20, 100, 36, "Load", _player.OnOpenLoadMenu);
        Ui.Button("NovelOption", m, 890, 20, 100, 36, "Option", _player.OnOpenOptionMenu);
        Ui.Button("NovelHide", m, 1000, 20, 100, 36, "Hide", view.OnHideWindow);

        // Choices: clones of the inactive template appear under "Choices" (named Choice1, Choice2, ...).
        GameObject choices = Ui.Node("Choices", t, 640, 440, 600, 300);
        choices.AddComponent<ChoiceNames>();
        // The template is passed a null listener.
        _player.originalChoiceItem = Ui.Button("ChoiceItem", choices.transform, 640, 440, 560, 50, "", null).gameObject;
        // Kept inactive so ChoiceNames skips it and it keeps its own name.
        _player.originalChoiceItem.SetActive(false);

        // Log window: clones of the inactive item template appear under "LogContents".
        GameObject log = Ui.Node("LogWindow", t, 640, 360, 1280, 720);
        // The item sits under the contents, which sit under the viewport, matching the viewPort
        // member the item is given.
        GameObject viewport = Ui.Node("LogViewport", log.transform, 640, 400, 1000, 520);
        GameObject contents = Ui.Node("LogContents", viewport.transform, 640, 400, 1000, 520);
        GameObject item = Ui.Node("LogItem", contents.transform, 640, 620, 1000, 80);
        GameObject tellerRoot = Ui.Node("LogItemTellerRoot", item.transform, 240, 640, 300, 30);
        RatLogWindowItem itemView = item.AddComponent<RatLogWindowItem>();
        Host.Set(itemView, "viewPort", viewport);
        Host.Set(itemView, "tellerRoot", tellerRoot);
        Host.Set(itemView, "teller", Ui.Label("LogItemTeller", tellerRoot.transform, 240, 640, 300, 30, ""));
        Host.Set(itemView, "text", Ui.Label("LogItemText", item.transform, 640, 605, 1000, 50, ""));
        // The log item is only a template; it stays inactive.
        item.SetActive(false);
        Ui.Button("LogClose", log.transform, 1160, 80, 160, 50, "Close", view.OnCloseLogWindow);
        Host.Set(view, "logWindowRoot", log);
        Host.Set(view, "logWindowItem", item);
        // The log window starts closed.
        log.SetActive(false);

        // Movie view (a click skips) and the screen effect image.
        GameObject movie = Ui.Picture("MovieView", t, 640, 360, 1280, 720).gameObject;
        // The button makes the movie's area take clicks.
        movie.AddComponent<Button>();
        _player.movieView = movie.AddComponent<RatMovieView>();
        movie.SetActive(false);
        // The screen effect image is built last under the novel, so it draws over the novel's
        // other layers.
        _player.screenImage = Ui.Picture("ScreenImage", t, 640, 360, 1280, 720);
    }

    /// <summary>One inactive full-screen event CG layer.</summary>
    private static Image EventLayer(string _name, Transform _parent)
    {
        // Full-frame, the same size as the background.
        Image image = Ui.Picture(_name, _parent, 640, 360, 1280, 720);
        // Each layer is returned hidden.
        image.gameObject.SetActive(false);
        return image;
    }

    /// <summary>Title menu: Start, the stage buttons, Load, Album, Memory, Option, End.</summary>
    private static RatTitleMenu ComposeTitle(Transform _root)
    {
        GameObject title = Ui.Node("TitleMenu", _root, 640, 360, 1280, 720);
        Transform t = title.transform;
        RatTitleMenu menu = title.AddComponent<RatTitleMenu>();
        // The logo is a plain label, with no member wired to it.
        Ui.Label("TitleLogo", t, 640, 650, 800, 80, "Tower Novel");
        Ui.Button("Start", t, 200, 520, 220, 56, "Start", menu.OnStart);
        Ui.Button("Load", t, 200, 450, 220, 56, "Load", menu.OnLoad);
        Host.Set(menu, "albumButton", Ui.Button("Album", t, 200, 380, 220, 56, "Album", menu.OnAlbum).gameObject);
        Host.Set(menu, "memoryButton", Ui.Button("Memory", t, 200, 310, 220, 56, "Memory", menu.OnMemory).gameObject);
        Ui.Button("Option", t, 200, 240, 220, 56, "Option", menu.OnOption);
        Ui.Button("End", t, 200, 170, 220, 56, "End", menu.OnEnd);

        // One handler per stage, in stage order; the array index plus one is the stage number.
        UnityAction[] starts =
        {
            menu.OnStart001, menu.OnStart002, menu.OnStart003, menu.OnStart004, menu.OnStart005,
            menu.OnStart006, menu.OnStart007, menu.OnStart008, menu.OnStart009, menu.OnStart010,
            menu.OnStart011, menu.OnStart012, menu.OnStart013, menu.OnStart014, menu.OnStart015
        };
        // The 15 stage buttons form 3 rows of 5: x grows by 170 per column and y falls by 90 per
        // row. For i = 7, no = 8, x = 480 + 2 * 170 = 820, y = 520 - 1 * 90 = 430, named
        // "Stage008".
        for (int i = 0; i < starts.Length; ++i)
        {
            int no = i + 1;
            GameObject button = Ui.Button(string.Format("Stage{0:000}", no), t, 480 + (i % 5) * 170, 520 - (i / 5) * 90, 150, 64, "Stage " + no, starts[i]).gameObject;
            // Only stages 2 to 15 are wired to members named like "stage002Button"; stage 1 has
            // none.
            if (no >= 2)
            {
                Host.Set(menu, string.Format("stage{0:000}Button", no), button);
            }
            // StartTitleMenu shows these from the clear flags; it never touches the others.
            if ((no >= 2 && no <= 7) || no == 13)
            {
                // Stages 2 to 7 and 13 start hidden; stage 1, 8 to 12, 14 and 15 start visible.
                button.SetActive(false);
            }
        }
        // The title menu starts inactive.
        title.SetActive(false);
        return menu;
    }

    /// <summary>Save/load menu: page text, four slots, page buttons, back.</summary>
    private static RatSaveLoadMenu ComposeSaveLoad(RatAppManager _app, Transform _root)
    {
        GameObject root = Ui.Node("SaveLoadMenu", _root, 640, 360, 1280, 720);
        Transform t = root.transform;
        RatSaveLoadMenu menu = root.AddComponent<RatSaveLoadMenu>();
        // The page label sits at the top of the menu frame.
        Host.Set(menu, "textPage", Ui.Label("SavePage", t, 640, 670, 200, 40, ""));
        List<RatSaveLoadMenuItemView> slots = new List<RatSaveLoadMenuItemView>();
        // Slots 1 to 4 run 120 apart: i = 1 gives y = 570, i = 4 gives y = 210.
        for (int i = 1; i <= 4; ++i)
        {
            float y = 690 - i * 120;
            // The slot button gets no listener here.
            Button button = Ui.Button("SaveSlot" + i, t, 640, y, 800, 100, "Slot " + i, null);
            RatSaveLoadMenuItemView slot = button.gameObject.AddComponent<RatSaveLoadMenuItemView>();
            // Thumbnail and time stamp share the slot's y, placed left and right inside it.
            Host.Set(slot, "thumbnailImage", Ui.Picture("SaveSlot" + i + "Thumb", button.transform, 340, y, 160, 90));
            Host.Set(slot, "timeStampText", Ui.Label("SaveSlot" + i + "Time", button.transform, 720, y, 500, 40, ""));
            Host.Set(slot, "selectButton", button);
            slots.Add(slot);
        }
        // The list is handed over in slot order 1 to 4.
        Host.Set(menu, "saveSlots", slots);
        Ui.Button("SavePrev", t, 200, 70, 160, 50, "Prev", menu.OnGotoPrevPage);
        Ui.Button("SaveNext", t, 1080, 70, 160, 50, "Next", menu.OnGotoNextPage);
        // Back goes to the app manager, not the menu itself.
        Ui.Button("SaveBack", t, 640, 70, 160, 50, "Back", _app.ReturnToBackMenu);
        // The save/load menu starts inactive.
        root.SetActive(false);
        return menu;
    }

    /// <summary>Option menu: every slider, toggle and button of RatOptionMenu, close and return to title.</summary>
    private static RatOptionMenu ComposeOption(Transform _root)
    {
        GameObject root = Ui.Node("OptionMenu", _root, 640, 360, 1280, 720);
        Transform t = root.transform;
        // Each slider and toggle gets a listener on the menu here as well as a member link via
        // Host.Set.
        RatOptionMenu menu = root.AddComponent<RatOptionMenu>();
        // Sliders (left column); StartOptionMenu sets their values from the player.
        Host.Set(menu, "diffiultySlider", Ui.Slider("OptDifficulty", t, 380, 660, 400, 30, 1f, 0f, menu.OnDifficultyVolumeChange));
        Host.Set(menu, "textSpeedSlider", Ui.Slider("OptTextSpeed", t, 380, 600, 400, 30, 0.2f, 0f, menu.OnTextSpeedChange));
        Host.Set(menu, "autoSpeedSlider", Ui.Slider("OptAutoSpeed", t, 380, 540, 400, 30, 2f, 0f, menu.OnAutoSpeedChange));
        Host.Set(menu, "windowAlphaSlider", Ui.Slider("OptWindowAlpha", t, 380, 480, 400, 30, 1f, 0f, menu.OnTextWindowAlphaChange));
        Host.Set(menu, "bgmVolumeSlider", Ui.Slider("OptBgmVolume", t, 380, 420, 400, 30, 1f, 0f, menu.OnBgmVolumeChanged));
        Host.Set(menu, "seVolumeSlider", Ui.Slider("OptSeVolume", t, 380, 360, 400, 30, 1f, 0f, menu.OnSeVolumeChanged));
        Host.Set(menu, "voiceVolumeSlider", Ui.Slider("OptVoiceVolume", t, 380, 300, 400, 30, 1f, 0f, menu.OnVoiceVolumeChanged));
        Host.Set(menu, "effectSpeedSlider", Ui.Slider("OptEffectSpeed", t, 380, 240, 400, 30, 1f, 0f, menu.OnScreenEffectSpeedChange));
        // Toggles (right column).
        Host.Set(menu, "alreadyReadTextColorChangeToggle", Ui.Toggle("OptReadColor", t, 900, 660, 400, 40, "Read text colour", false, menu.OnAlreadyReadTextColorChange));
        Host.Set(menu, "pageBreakStopVoiceToggle", Ui.Toggle("OptPageBreakStopVoice", t, 900, 600, 400, 40, "Stop voice on page break", false, menu.OnPageBreakStopVoiceChange));
        Host.Set(menu, "voiceWaitToggle", Ui.Toggle("OptVoiceWait", t, 900, 540, 400, 40, "Wait for voice", false, menu.OnVoiceWaitChange));
        Host.Set(menu, "unreadAutoStopToggle", Ui.Toggle("OptUnreadAutoStop", t, 900, 480, 400, 40, "Auto stops at unread", false, menu.OnUnreadAutoStopChange));
        Host.Set(menu, "unreadSkipStopToggle", Ui.Toggle("OptUnreadSkipStop", t, 900, 420, 400, 40, "Skip stops at unread", false, menu.OnUnreadSkipStopChange));
        Host.Set(menu, "stageClear001Toggle", Ui.Toggle("OptStageClear001", t, 900, 360, 400, 40, "Stage 1 cleared", false, menu.OnStageClear001Toggle));
        // Party buttons: StartOptionMenu adds their listeners itself.
        Host.Set(menu, "memberSibiraButton", Ui.Button("OptMemberSibira", t, 800, 260, 200, 44, "Sibira out", null));
        Host.Set(menu, "waitSibiraButton", Ui.Button("OptWaitSibira", t, 1020, 260, 200, 44, "Sibira in", null));
        Host.Set(menu, "memberSuteraButton", Ui.Button("OptMemberSutera", t, 800, 200, 200, 44, "Sutera out", null));
        Host.Set(menu, "waitSuteraButton", Ui.Button("OptWaitSutera", t, 1020, 200, 200, 44, "Sutera in", null));
        Ui.Button("OptionTitle", t, 860, 70, 200, 50, "Title", menu.OnReturnToTitleButtonClick);
        // Title and Close sit at the bottom right, beside each other.
        Ui.Button("OptionClose", t, 1080, 70, 200, 50, "Close", menu.OnCloseButtonClick);
        root.SetActive(false);
        return menu;
    }

    /// <summary>Memory mode: page text, achievement rate, four thumbnails (Image + Button), page buttons, back.</summary>
    private static RatMemoryMode ComposeMemory(RatAppManager _app, Transform _root)
    {
        GameObject root = Ui.Node("MemoryMenu", _root, 640, 360, 1280, 720);
        Transform t = root.transform;
        RatMemoryMode menu = root.AddComponent<RatMemoryMode>();
        Host.Set(menu, "textPage", Ui.Label("MemoryPage", t, 640, 670, 200, 40, ""));
        Host.Set(menu, "achievementRateText", Ui.Label("MemoryRate", t, 1080, 670, 200, 40, ""));
        // Thumbnails returns four new slot objects for this menu alone.
        Host.Set(menu, "thumbnailImages", Thumbnails("MemoryThumb", t));
        Ui.Button("MemoryPrev", t, 200, 70, 160, 50, "Prev", menu.OnGotoPrevPage);
        Ui.Button("MemoryNext", t, 1080, 70, 160, 50, "Next", menu.OnGotoNextPage);
        // Memory mode opens from the title only; after a played memory RatAppManager has no
        // "back" left, so this back button returns to the title.
        Ui.Button("MemoryBack", t, 640, 70, 160, 50, "Back", _app.ReturnToTitleMenu);
        // The memory menu starts inactive.
        root.SetActive(false);
        return menu;
    }

    /// <summary>Album mode: page text, four album thumbnails, the CG viewer, page buttons, back.</summary>
    private static RatAlbumMode ComposeAlbum(Transform _root)
    {
        GameObject root = Ui.Node("AlbumMenu", _root, 640, 360, 1280, 720);
        Transform t = root.transform;
        RatAlbumMode menu = root.AddComponent<RatAlbumMode>();
        Host.Set(menu, "textPage", Ui.Label("AlbumPage", t, 640, 670, 200, 40, ""));
        // The album builds its own four thumbnails, apart from memory mode's.
        Host.Set(menu, "thumbnailImages", Thumbnails("AlbumThumb", t));
        Ui.Button("AlbumPrev", t, 200, 70, 160, 50, "Prev", menu.OnGotoPrevPage);
        Ui.Button("AlbumNext", t, 1080, 70, 160, 50, "Next", menu.OnGotoNextPage);
        // Unlike memory mode, back is handled by the album itself.
        Ui.Button("AlbumBack", t, 640, 70, 160, 50, "Back", menu.OnBack);
        GameObject viewer = Ui.Picture("AlbumViewer", t, 640, 360, 1280, 720).gameObject;
        // The button makes the full-screen viewer take clicks; it gets no listener here.
        viewer.AddComponent<Button>();
        viewer.SetActive(false);
        // The viewer is built after the thumbnails and page buttons, so when shown it covers them.
        Host.Set(menu, "viewer", viewer);
        // The album menu starts inactive.
        root.SetActive(false);
        return menu;
    }

    /// <summary>Four thumbnail slots (Image + Button) in a 2x2 grid, named _prefix1.._prefix4.</summary>
    private static List<GameObject> Thumbnails(string _prefix, Transform _parent)
    {
        List<GameObject> list = new List<GameObject>();
        for (int i = 0; i < 4; ++i)
        {
            // Slots fill a 2x2 grid row by row: column = i % 2, row = i / 2. For i = 3 the slot is
            // named with suffix 4 at x = 440 + 400 = 840, y = 480 - 240 = 240.
            GameObject slot = Ui.Picture(_prefix + (i + 1), _parent, 440 + (i % 2) * 400, 480 - (i / 2) * 240, 320, 180).gameObject;
            // The button makes each picture take clicks; it gets no listener here.
            slot.AddComponent<Button>();
            list.Add(slot);
        }
        return list;
    }

    /// <summary>Confirm dialog (inactive) with text, OK / Yes / No and its Animator.</summary>
    private static RatConfirmDialog ComposeDialog(Transform _root)
    {
        // Unlike the menus, the dialog is 640x300, centred on the frame.
        GameObject root = Ui.Node("ConfirmDialog", _root, 640, 360, 640, 300);
        Transform t = root.transform;
        RatConfirmDialog dialog = root.AddComponent<RatConfirmDialog>();
        // The Animator is added without a controller.
        root.AddComponent<Animator>();
        Host.Set(dialog, "text", Ui.Label("DialogText", t, 640, 420, 600, 120, ""));
        // OK sits where Yes and No are centred, at x = 640 between their 520 and 760.
        Host.Set(dialog, "okButton", Ui.Button("DialogOk", t, 640, 270, 160, 50, "OK", dialog.OnOkButtonClick));
        Host.Set(dialog, "yesButton", Ui.Button("DialogYes", t, 520, 270, 160, 50, "Yes", dialog.OnYesButtonClick));
        Host.Set(dialog, "noButton", Ui.Button("DialogNo", t, 760, 270, 160, 50, "No", dialog.OnNoButtonClick));
        // The dialog starts inactive.
        root.SetActive(false);
        return dialog;
    }
}

/// <summary>
/// Names the choice clones under its object "Choice1", "Choice2", ... in order, so that typed
/// input can click each one (every clone RatPlayer makes is named "ChoiceItem(Clone)").
/// </summary>
public class ChoiceNames : MonoBehaviour
{
    void Update()
    {
        // The count runs over active children only, so numbers stay consecutive however many
        // inactive children there are.
        int no = 0;
        for (int i = 0; i < transform.childCount; ++i)
        {
            // Children are taken in sibling order, the order the clones were added under the
            // object.
            GameObject item = transform.GetChild(i).gameObject;
            // The inactive template is skipped and keeps its name. With children template, clone,
            // clone, the clones become "Choice1" and "Choice2".
            if (item.activeSelf)
            {
                // Renaming runs every frame, so new or removed clones are renumbered on the next
                // frame.
                item.name = "Choice" + (++no);
            }
        }
    }
}
