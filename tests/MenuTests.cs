/*
 * Drives the title scene's menu as a player would. Each test clicks labels that Play finds on
 * screen, with text looked up through Play.Lang, and checks the save files and engine state
 * afterwards. For export and import, AnswerFileDialog arms a Windows Forms timer before the click
 * that opens the native file dialog. The timer then fills in the dialog and closes it. The tests
 * cover export, import of a good and a bad file, the title menu's items, the enemy speed choice
 * and the trial dialog.
 */
using System.IO;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;
using Forms = System.Windows.Forms;

public class MenuTests
{
    /// <summary>While the next file dialog is open, types a name into it and presses its OK button (or Cancel).</summary>
    static Forms.Timer AnswerFileDialog(string fileName, bool ok = true)
    {
        // Started before the click that opens the dialog, so it is already polling, every 300 ms,
        // when the dialog appears.
        var timer = new Forms.Timer { Interval = 300 };
        timer.Tick += (s, e) =>
        {
            // The most recently opened form is taken as the dialog. While none is open, the tick
            // returns and waits for the next one.
            Forms.Form dialog = Forms.Application.OpenForms.Cast<Forms.Form>().LastOrDefault();
            if (dialog == null) return;
            // Stopped before acting, so each armed timer answers one dialog only.
            timer.Stop();
            var controls = All(dialog).ToList();
            if (ok)
            {
                // The file name box is the one holding the name the game proposes.
                controls.OfType<Forms.ComboBox>().First(c => c.Text == "backup.json").Text = fileName;
            }
            // An export dialog has Save and an import dialog has Open, so one list serves both.
            string[] names = ok ? new[] { "Save", "Open" } : new[] { "Cancel" };
            controls.OfType<Forms.Button>().First(b => names.Contains(b.Text)).PerformClick();
        };
        timer.Start();
        return timer;
    }

    /// <summary>
    /// Depth first: each child comes before its own descendants, so controls nested inside
    /// containers are found too.
    /// </summary>
    static System.Collections.Generic.IEnumerable<Forms.Control> All(Forms.Control c) => c.Controls.Cast<Forms.Control>().SelectMany(x => new[] { x }.Concat(All(x)));

    static void OpenMenu()
    {
        Engine.Click(Player.Program.Centre("Canvas/UIImageButtonMenu"));
        // One second lets the menu dialog open before its items are clicked.
        Engine.Wait(1);
    }

    [Fact]
    public void ExportWritesEverySaveFileIntoTheChosenFile()
    {
        string dir = Play.Start(SceneTitle.SceneTitle.Path);
        Play.Click("English");
        OpenMenu();
        Play.Click(Play.Lang(AppLangKey.Menu_DialogItemData));
        string backup = Path.Combine(dir, "backup.json");
        // Armed before the export click, because that click is what opens the save dialog.
        AnswerFileDialog(backup);
        Play.Click(Play.Lang(AppLangKey.Menu_DialogItemExportData));
        string text = File.ReadAllText(backup);
        Assert.Contains("game_data.dat", text);
        // The backup is JSON with a Data array that names each packed save file.
        Assert.Contains("\"Data\"", text);
    }

    /// <summary>Menu > Data > Import, Yes to the warning, and the file picked in the open dialog.</summary>
    static void Import(string file)
    {
        OpenMenu();
        Play.Click(Play.Lang(AppLangKey.Menu_DialogItemData));
        Play.Click(Play.Lang(AppLangKey.Menu_DialogItemImportData));
        AnswerFileDialog(file);
        Play.Click(Play.Lang(AppLangKey.DialogItemYes));
    }

    [Fact]
    public void ImportReplacesTheSaveDataAndQuitsOrFailsOnAFileThatIsNoBackup()
    {
        string dir = Play.Start(SceneTitle.SceneTitle.Path);
        Play.Click("English");
        string backup = Path.Combine(dir, "backup.json");
        Assert.True(AppDataBackup.PackAndSaveGameData(backup));
        // After the backup is taken, the backup holds En and the save holds Ja. Which one is on
        // disk afterwards tells whether an import replaced the save.
        Holder.UserData.Global.Lang = "Ja";
        Holder.UserData.Save();

        string bad = Path.Combine(dir, "bad.json");
        File.WriteAllText(bad, "not a backup");
        // A file that is not a backup must end in the failure message, with the Ja save left as it
        // was.
        Import(bad);
        Assert.True(Play.Shows(Play.Lang(AppLangKey.ImportDataFail)));
        Play.Click(Play.Lang(AppLangKey.DialogItemClose));
        Assert.Contains("\"Ja\"", File.ReadAllText(Path.Combine(dir, "SaveData", "game_data.dat")));

        Import(backup);
        Assert.True(Play.Shows(Play.Lang(AppLangKey.ImportDataSuccess)));
        Play.Click(Play.Lang(AppLangKey.DialogItemClose), 2);
        // Closing the success dialog is expected to ask the engine to quit. The flag is reset so
        // later tests on the shared engine do not see it.
        Assert.True(Engine.QuitRequested);
        Engine.QuitRequested = false;
        Assert.Contains("\"En\"", File.ReadAllText(Path.Combine(dir, "SaveData", "game_data.dat")));
        // The import also leaves a folder under SaveData_log that is not the extract folder.
        Assert.NotEmpty(Directory.GetDirectories(Path.Combine(dir, "SaveData_log")).Where(d => !d.EndsWith("extract")));
    }

    [Fact]
    public void TitleMenuListsItsItemsAndOpensTheFolderHelpAndLanguage()
    {
        Play.Start(SceneTitle.SceneTitle.Path);
        Play.Click("English");
        OpenMenu();
        // On the title, the battle and world items (end turn, back to title, debug win) must not
        // be offered.
        Assert.False(Play.Shows(Play.Lang(AppLangKey.Menu_DialogItemFinishPlayer)));
        Assert.False(Play.Shows(Play.Lang(AppLangKey.Menu_DialogItemMoveTitle)));
        Assert.False(Play.Shows(Play.Lang(AppLangKey.Menu_DialogItemDebugWarWin)));
        Play.Click(Play.Lang(AppLangKey.Menu_DialogItemOther));
        Play.Click(Play.Lang(AppLangKey.Menu_DialogItemOpenHelp));
        Assert.EndsWith("/../help/help.html", Engine.OpenedUrls.Last());
        // The help URL is relative to Resources, and help.html must exist two folders above the
        // resources root.
        Assert.True(File.Exists(Path.Combine(Engine.ResourcesRoot, "..", "..", "help", "help.html")));

        OpenMenu();
        Play.Click(Play.Lang(AppLangKey.Menu_DialogItemData));
        Play.Click(Play.Lang(AppLangKey.Menu_DialogItemOpenDataDir));
        Assert.Equal(TalroTix.UtilGameData.GetDir(), Engine.OpenedUrls.Last());

        OpenMenu();
        Play.Click(Play.Lang(AppLangKey.Menu_DialogItemChangeLang));
        Play.Click("日本語");
        Assert.Equal("Ja", Holder.UserData.Global.Lang);
        Assert.True(Play.Shows(Play.Lang(AppLangKey.Trial_ButtonLabel)));
        // The same key stays on screen, but its text is no longer the English one.
        Assert.NotEqual("Trial", Play.Lang(AppLangKey.Trial_ButtonLabel));

        bool full = Screen.fullScreen;
        OpenMenu();
        Play.Click(Play.Lang(AppLangKey.Menu_DialogItemSwitchFullScreen));
        Assert.NotEqual(full, Screen.fullScreen);

        OpenMenu();
        Play.Click(Play.Lang(AppLangKey.Menu_DialogItemMoveWorld));
        // Two seconds lets the scene change finish before the active scene is checked.
        Play.Click(Play.Lang(AppLangKey.DialogItemYes), 2);
        Assert.Equal(SceneWorld.SceneWorld.Name, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EnemySpeedMarksTheCurrentChoiceSetsAndSavesTheNewOne()
    {
        string dir = Play.Start(SceneTitle.SceneTitle.Path);
        Play.Click("English");
        // The labels come from one string split on '|' and are paired by index with
        // MoveFastSecArr. For example, with three choices and the current one at index 2, next
        // wraps to 0.
        string[] labels = Play.Lang(AppLangKey.Menu_ChangeEnemyMoveList).Split('|');
        int now = System.Array.IndexOf(SceneWar.UIStageUnit.MoveFastSecArr, SceneWar.UIStageUnit.MoveFastSec);
        int next = (now + 1) % labels.Length;
        string Label(int i) => string.Format("{0} - {1} sec", labels[i], SceneWar.UIStageUnit.MoveFastSecArr[i]);

        OpenMenu();
        Play.Click(Play.Lang(AppLangKey.Menu_DialogItemOther));
        Play.Click(Play.Lang(AppLangKey.Menu_DialogItemEnemyMove));
        // The current choice is marked with a leading "* ".
        Assert.True(Play.Shows("* " + Label(now)));
        Play.Click(Label(next));
        Assert.Equal(SceneWar.UIStageUnit.MoveFastSecArr[next], Holder.UserData.Global.EnemyMoveSpeed);
        Assert.True(Play.Shows("* " + Label(next)));
        // Invariant culture, so the value is written with the same decimal point as the saved
        // JSON.
        Assert.Contains(SceneWar.UIStageUnit.MoveFastSecArr[next].ToString(System.Globalization.CultureInfo.InvariantCulture), File.ReadAllText(Path.Combine(dir, "SaveData", "game_data.dat")));
        Play.Click(Play.Lang(AppLangKey.DialogItemClose));
    }

    [Fact]
    public void TrialButtonOffersExportAndClose()
    {
        Play.Start(SceneTitle.SceneTitle.Path);
        Play.Click("English");
        Play.Click(Play.Lang(AppLangKey.Trial_ButtonLabel));
        Assert.True(Play.Shows(Play.Lang(AppLangKey.Trial_DialogTitle)));
        Assert.True(Play.Shows(Play.Lang(AppLangKey.Menu_DialogItemExportData)));
        // The trial dialog offers export but not import.
        Assert.False(Play.Shows(Play.Lang(AppLangKey.Menu_DialogItemImportData)));
        Play.Click(Play.Lang(AppLangKey.DialogItemClose));
        Assert.False(Play.Shows(Play.Lang(AppLangKey.Trial_DialogTitle)));
    }
}
