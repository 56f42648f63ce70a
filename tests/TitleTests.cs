using System.IO;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

public class TitleTests
{
    [Fact]
    public void FirstStartAsksTheLanguageOnceThenStartLeadsToTheWorld()
    {
        string dir = Play.Start(SceneTitle.SceneTitle.Path);
        Assert.True(Play.Shows("Language"));
        Play.Click("English");
        Assert.True(Play.Shows("【 START 】"));
        Assert.Equal("En", Holder.UserData.Global.Lang);
        Assert.Contains("\"En\"", File.ReadAllText(Path.Combine(dir, "SaveData", "game_data.dat")));
        Assert.True(Play.Shows(Play.Lang(AppLangKey.Trial_ButtonLabel)));

        // A second start on the same data asks nothing.
        Play.Start(SceneTitle.SceneTitle.Path, dir);
        Assert.False(Play.Shows("Language"));

        Play.Click("【 START 】", 2);
        Assert.Equal(SceneWorld.SceneWorld.Name, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ScreenshotKeyWritesAPngAndAltReturnTogglesFullScreen()
    {
        string dir = Play.Start(SceneTitle.SceneTitle.Path);
        Play.Click("English");
        bool full = Screen.fullScreen;
        Player.Program.Key("P");
        Player.Program.Key("LeftAlt+Return");
        Assert.NotEqual(full, Screen.fullScreen);
        Player.Program.Key("LeftAlt+Return");
        Assert.Equal(full, Screen.fullScreen);
        string png = Directory.GetFiles(Path.Combine(dir, "Screenshot")).Single();
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(png).Take(4));

        // The Debug.Log line of the screenshot reaches the system log (the one file the logger opened at its
        // start, in the first test's data folder), written off the loop's thread.
        string log = GameObject.Find("UtilLog").GetComponent<TalroTix.UtilLog>().LogPath;
        Assert.Contains("/SaveData/system_log_", log);
        for (int i = 0; i < 50 && !File.ReadAllText(log).Contains("Screenshot: " + Path.GetFileName(png)); i++) System.Threading.Thread.Sleep(100);
        Assert.Contains("Screenshot: " + Path.GetFileName(png), File.ReadAllText(log));
    }
}
