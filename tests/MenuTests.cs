/*
 * Exercises saving, loading, settings and the menus by driving the scene, then reading save files
 * on disk or the stored settings. RemoveSaves clears every save, so each save test begins and ends
 * with none. Row turns a listed save name into the indexed UI path the click command needs. State
 * joins many game values into one string, so a game before a save and after its load can be
 * compared in a single assertion. Tests that change stored settings, quality or resolution put
 * them back in finally blocks, because those outlive the test's own game.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>Save and load (J20), settings and language (J21), the in-game menu (J22), the feedback link (J25).</summary>
public class MenuTests
{
    static void RemoveSaves()
    {
        // Several tests assert the exact list of saves, so saves left from an earlier test would
        // change their results.
        foreach (var save in SaveLoadManager.GetSaves())
            SaveLoadManager.RemoveSave(save);
    }

    /// <summary>The row of a save in the saves window (PATH#N counts active rows, or active delete buttons).</summary>
    static string Row(string name, string child = "")
    {
        // When child is given, only rows whose named child is active are counted, so the index
        // counts the same rows as a "#N" path to that child.
        var rows = Game.Find<SavesWindow>().List.transform.Cast<Transform>()
            .Where(r => child == "" || r.Find(child).gameObject.activeSelf).ToList();
        int n = rows.FindIndex(r => r.Find("Name").GetComponent<Text>().text == name);
        Assert.True(n >= 0, name + " not listed");
        // The index from FindIndex starts at 0 and the path's at 1: if Evidence is the first row
        // with an active Button, this returns "SavesWindow/List/Save(Clone)/Button#1".
        return "SavesWindow/List/Save(Clone)" + (child == "" ? "" : "/" + child) + "#" + (n + 1);
    }

    /// <summary>What a save holds: day and time, money, the camera, the player, tenants, flats, quests, directives, dossiers.</summary>
    static string State()
    {
        // Tenant1's transform supplies the flat he is in (its parent's name), his x position and
        // his dossier.
        var npc = Host.CommandRunner.Resolve("Tenant1").transform;
        // The time is cut to hours and minutes, x to one decimal, and the inactive quest names are
        // sorted, so the string holds no finer detail than these.
        return string.Join(" ", TimeManager.instance.day, TimeManager.instance.DateTime.ToString("HH:mm"), Funds.instance.money,
            Camera.main.transform.localPosition, Player.instance.transform.position, Player.instance.inventory.Find("poster") != null,
            npc.parent.name, npc.position.x.ToString("F1"), Host.CommandRunner.Resolve("Tenant2").transform.parent.name,
            Host.CommandRunner.Resolve("apartment_03").GetComponent<Apartment>().repairing,
            Funds.instance.statePoints, QuestManager.LastCompleteQuest, QuestManager.instance.activeQuests.Count,
            string.Join(",", QuestManager.instance.inactiveQuests.Cast<Quest>().Select(q => q.name).OrderBy(n => n)),
            Directives.instance.activeDirectives.Length, Dossier.instance.GetDossier(npc.GetComponent<Npc>()).forbiddenItems.Count);
    }

    [Fact]
    public void AQuestAutosavesAndSavesAreCopiedLoadedAndDeleted()
    {
        var game = new Game("main_screen");
        RemoveSaves();
        // At ten times speed 18 seconds reach day 2, where the quest autosaves; Exit and Continue
        // then load that autosave.
        game.Do("click Telegram/Send", "click SpeedUp", "wait 18", "key Escape", "click InGameMenu/Exit", "wait 0.1", "click Continue");
        // The day's quest saved as day 2 began, before its telegram opened: it opens on load, with the unpaid 300.
        Assert.Contains("Label \"800$\"", game.Do("show Telegram"));
        game.Do("click Telegram/Send", "click SpeedUp");
        Assert.Equal(2, TimeManager.instance.day);
        Assert.Equal("$9440", QuestManager.LastCompleteQuest);
        // At this point only the autosave exists; file extensions are stripped before the
        // comparison.
        Assert.Equal(new[] { "Autosave" }, SaveLoadManager.GetSaves().Select(Path.GetFileNameWithoutExtension));

        // The quest saves as it completes, before its reward, which the loaded quest pays then.
        game.Do("click Hud/Shop", "click ShopWindow/Furniture/poster/Buy", "click ShopWindow/Close", "key Escape");
        // Adding the eat action to the dossier completes the next quest, whose autosave shows in
        // LastCompleteQuest.
        Dossier.instance.AddAction(Host.CommandRunner.Resolve("Tenant1").GetComponent<Npc>(), Host.Build.Asset<NPCAction>("eat"));
        Assert.Equal("$9446", QuestManager.LastCompleteQuest);
        // The state is taken after the poster was bought and with the menu open, so it records the
        // poster and the paused time.
        string saved = State();
        game.Do("click InGameMenu/Saves", "click SavesWindow/NewSave");
        Assert.Contains("Name \"Evidence\"", game.Do("show SavesWindow"));
        game.Do("key Escape", "key Escape");
        Assert.False(TimeManager.instance.paused);

        // Clicking flat 3 and confirming starts its repair, and Save then writes over the
        // autosave, which Continue loads later.
        game.Do("click apartment_03", "click MessageBox/Window/Ok", "wait 4", "key Escape");
        SaveLoadController.instance.Save();
        string later = State();
        game.Do("click InGameMenu/Saves");
        game.Do("click " + Row("Evidence"));
        Assert.Equal("main_screen", game.Scene);
        // Loading Evidence restores every value in State, including the repair that had not
        // started when it was saved.
        Assert.Equal(saved, State());
        // The day's telegram was answered before this save: none opens.
        Assert.False(TimeManager.instance.paused);

        game.Do("key Escape", "click InGameMenu/Exit", "wait 0.1", "click Continue");
        // Continue loads the autosave written by Save above, so the later state comes back.
        Assert.Equal(later, State());
        game.Do("key Escape", "click InGameMenu/Saves");
        // The row's Button deletes Evidence, leaving the autosave alone.
        game.Do("click " + Row("Evidence", "Button"));
        Assert.Equal(new[] { "Autosave" }, SaveLoadManager.GetSaves().Select(Path.GetFileNameWithoutExtension));
        Assert.DoesNotMatch("Error|Exception", game.Runner.Log);

        // A copy deleted from the middle of a series leaves the next copy a free number.
        string quest = QuestManager.LastCompleteQuest;
        // Three saves of the same quest are named quest, quest (2) and quest (3).
        game.Do("click SavesWindow/NewSave", "click SavesWindow/NewSave", "click SavesWindow/NewSave");
        // Deleting (2) and saving again gives (4): the new number follows the highest copy rather
        // than filling the gap.
        game.Do("click " + Row(quest + " (2)", "Button"), "click SavesWindow/NewSave");
        Assert.Equal(new[] { quest, quest + " (3)", quest + " (4)", "Autosave" },
            SaveLoadManager.GetSaves().Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal));
        RemoveSaves();
    }

    [Fact]
    public void AnActiveQuestsDialogueRunsAfterALoad()
    {
        var game = Game.MainScreen();
        RemoveSaves();
        // Flat 2 let to Anna starts the new tenant's quest; the tool kit's chore saves it active.
        game.Do("click apartment_02", "click MessageBox/Window/Ok", "wait 6", "click apartment_02", "click RentWindow/Ads/Ad(Clone)/Rent", "wait 30");
        // Taking the tool kit from the lodge shelf makes the save that holds the Newcomer quest
        // active.
        game.Do("click Lodge/Props/Shelf", "click Search", "wait 10", "click PropsInventoryWindow/List/toolkit/Select", "click PropsInventoryWindow/Take", "key Escape", "key Escape", "wait 0.1");
        game.Do("key Escape", "click InGameMenu/Exit", "wait 0.1", "click Continue", "wait 1");
        // Exit and Continue reload that save, and the quest must be active again after loading.
        Assert.True(Game.Get<Quest>("Tenants/Newcomer").active);

        // One knock from the lodge: the player goes round to the door's outside.
        game.Do("click apartment_02/Door", "click Knock", "wait 12", "click Tenant2", "wait 3");
        // The quest's dialogue line appears after the load, so its state survived the save.
        Assert.Contains("Could you spare something to read?", game.Do("show Dialogue"));
        Assert.DoesNotMatch("Error|Exception", game.Runner.Log);
        RemoveSaves();
    }

    [Fact]
    public void ASaveNamingATenantAndADeviceTheGameLacksLoadsTheRest()
    {
        var game = Game.MainScreen();
        RemoveSaves();
        SaveLoadController.instance.Save();
        string file = SaveLoadManager.GetSaves().Single();
        // The save is JSON and is edited on disk before Continue loads it.
        var save = JObject.Parse(File.ReadAllText(file));
        // The flat's last entry names a tenant the scene lacks, and the camera slot's first entry
        // names a device it lacks.
        save["apartment_01"].Last["$content"] = "Tenant9";
        save["apartment_01/CameraSlot"].First["$content"] = "camera9";
        File.WriteAllText(file, save.ToString());
        game.Do("key Escape", "click InGameMenu/Exit", "wait 0.1", "click Continue", "wait 1");
        // Loading skips both unknown names: the flat has no roomers, the slot's level is -1, and
        // no exception is logged.
        Assert.Empty(Game.Get<Apartment>("apartment_01").roomers);
        Assert.Equal(-1, Game.Get<CameraDeviceController>("apartment_01/CameraSlot").CurrentLevel());
        Assert.DoesNotContain("Exception", game.Runner.Log);
        RemoveSaves();
    }

    [Fact]
    public void MissingSaveKeepsTheMenuAndNoCopyWithoutAQuest()
    {
        var game = new Game("main_menu");
        RemoveSaves();
        // Clearing LastCompleteQuest leaves no name for a new save, so the NewSave button must be
        // disabled.
        QuestManager.LastCompleteQuest = null;
        game.Do("wait 0.1", "click Continue", "wait 1");
        Assert.Equal("main_menu", game.Scene);
        // With no save, Continue neither changes scene nor shows the load screen.
        Assert.DoesNotContain("LoadScreen", game.Do("show SaveLoadController"));
        game.Do("click MainMenu/Saves");
        Assert.Equal(0, Game.Find<SavesWindow>().List.Length);
        Assert.False(Game.Find<SavesWindow>().NewSaveButton.interactable);
        Assert.DoesNotContain("Exception", game.Runner.Log);
    }

    [Fact]
    public void SettingsAreAppliedStoredAndBackAtTheNextStart()
    {
        try
        {
            var game = new Game("main_menu");
            // Apply after Music 50 and Russian switches the menu text at once.
            game.Do("wait 0.1", "click Settings", "set Music 50", "set Language Русский", "click SettingsWindow/Apply");
            Assert.Equal("Новая игра", Game.Text("NewGame/Text"));
            // The language shows as soon as it is chosen, but Close without Apply brings Russian
            // back and never applies the sound change, so its mixer stays at 0.
            game.Do("click Settings", "set Sound 20", "set Language English");
            Assert.Equal("New game", Game.Text("NewGame/Text"));
            game.Do("click SettingsWindow/Close");
            Assert.Equal("Новая игра", Game.Text("NewGame/Text"));
            float volume;
            Host.Scenes.SoundMixer.GetFloat("Volume", out volume);
            Assert.Equal(0, volume);
            // Sound 0 is applied, and a second Apply with nothing changed must keep the stored
            // values.
            game.Do("click Settings", "set Sound 0", "click SettingsWindow/Apply", "click Settings", "click SettingsWindow/Apply");

            // A new Game from the menu reads the stored settings: music 50 gives -30 on its mixer,
            // and sound 0 gives -80.
            game = new Game("main_menu");
            game.Do("wait 0.1");
            Host.Scenes.MusicMixer.GetFloat("Volume", out volume);
            Assert.Equal(-30, volume);
            Host.Scenes.EnvironmentMixer.GetFloat("Volume", out volume);
            Assert.Equal(-80, volume);
            Assert.Equal("Новая игра", Game.Text("NewGame/Text"));
            game.Do("click Settings");
            Assert.Contains("Music [50]", game.Do("show SettingsWindow"));
            Assert.Equal("50", Game.Text("Music/Value"));
            Assert.Contains("Caption \"Русский\"", game.Do("show SettingsWindow"));
            Assert.DoesNotContain("Exception", game.Runner.Log);
            // A main screen started in Russian must find all its telegram texts.
            Assert.DoesNotContain("not found", new Game("main_screen").Do("wait 0.1", "show Telegram"));
        }
        finally
        {
            // The settings live in a GameSettings file under HOME; writing an empty object and
            // reloading resets them for the tests that follow.
            string home = Environment.GetEnvironmentVariable("HOME");
            File.WriteAllText(Directory.GetFiles(home, "GameSettings", SearchOption.AllDirectories).Single(), "{}");
            SaveLoadManager.GameSettings.Load();
        }
    }

    [Fact]
    public void TheFeedbackLinkOpensTheEnglishFormInEnglishAndTheRussianFormInRussian()
    {
        var game = new Game("main_menu");
        // The click returns the link it opens; after the language switch, the button's text and
        // its link follow the Russian setting.
        Assert.Equal("url https://feedback.example/to/english-form", game.Do("wait 0.1", "click Feedback"));
        game.Do("click Settings", "set Language Русский");
        Assert.Equal("Обратная связь", Game.Text("Feedback/Text"));
        Assert.Equal("url https://feedback.example/to/russian-form", game.Do("click Feedback"));
    }

    [Fact]
    public void QualityKeysAndScreenSettings()
    {
        var game = new Game("main_screen");
        var camera = Camera.main;
        try
        {
            // Two LeftShift+Q presses leave quality level 1, where bloom and ambient occlusion are
            // off and antialiasing is on.
            game.Do("wait 0.1", "key LeftShift+Q", "key LeftShift+Q");
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.False(camera.GetComponent<Bloom>().enabled);
            Assert.False(camera.GetComponent<ScreenSpaceAmbientOcclusion>().enabled);
            Assert.True(camera.GetComponent<Antialiasing>().enabled);

            game.Do("key Escape", "click InGameMenu/Settings");
            Assert.Equal("Medium", Game.Text("Quality/Value1"));
            // From Medium, three Next clicks reach the top level, and Next is then disabled.
            game.Do("click Quality/Next", "click Quality/Next", "click Quality/Next");
            Assert.False(Host.CommandRunner.Resolve("Quality/Next").GetComponent<Button>().interactable);
            // One step back on both fullscreen and resolution gives a window 1600 pixels wide once
            // applied.
            game.Do("click Fullscreen/Previous", "click Resolution/Previous", "click SettingsWindow/Apply");
            Assert.Equal(3, QualitySettings.GetQualityLevel());
            Assert.Equal(1600, Screen.width);
            Assert.False(Screen.fullScreen);
            game.Do("wait 0.1");
            // After the wait the camera effects follow the new level, so bloom is on again at
            // level 3.
            Assert.True(camera.GetComponent<Bloom>().enabled);
        }
        finally
        {
            // Quality and the full-screen resolution are put back for the tests that follow.
            QualitySettings.SetQualityLevel(3);
            Screen.SetResolution(1920, 1080, true);
        }
    }

    [Fact]
    public void EscapeClosesTheTopWindowElseOpensTheMenu()
    {
        var game = new Game("main_screen");
        game.Do("wait 0.1", "click Telegram/Send", "key Escape");
        // Escape with no window open opens the in-game menu and pauses time; the menu offers
        // Continue but not NewGame.
        Assert.True(TimeManager.instance.paused);
        Assert.Contains("Continue", game.Do("show InGameMenu"));
        Assert.DoesNotContain("NewGame", game.Do("show InGameMenu"));
        // Escape closes only the top window, the settings, and leaves the menu; the next Escape
        // closes the menu and resumes time.
        game.Do("click InGameMenu/Settings", "key Escape");
        Assert.Null(Game.Find<SettingsWindow>());
        Assert.NotNull(Game.Find<InGameMenuWindow>());
        game.Do("key Escape");
        Assert.False(TimeManager.instance.paused);
        Assert.Null(Game.Find<InGameMenuWindow>());

        game.Do("key Escape", "click InGameMenu/Continue");
        Assert.False(TimeManager.instance.paused);
        game.Do("key Escape", "click InGameMenu/Exit", "wait 0.1");
        Assert.Equal("main_menu", game.Scene);
        // Exit returns to the main menu with the time scale back at 1.
        Assert.Equal(1, Time.timeScale);
    }
}
