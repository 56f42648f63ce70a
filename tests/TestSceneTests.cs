using System.Collections.Generic;
using System.IO;
using System.Linq;
using EllaVik;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TestSceneTests
{
    static List<string> Logs()
    {
        var logs = new List<string>();
        Application.logMessageReceived += (message, stack, type) => logs.Add(message);
        return logs;
    }

    [Fact]
    public void MainTestSceneShowsEverySample()
    {
        Play.Start(SceneTest.SceneTestMain.Path);
        var logs = Logs();

        // The text button: blue while pressed, red once released, a click logs, a drag snaps back.
        Vector2 button = Play.Label("abcらりる");
        Text label = GameObject.Find("GenerateCanvas/SampleButton/Panel/Text").GetComponent<Text>();
        Engine.PointerDown(button);
        Engine.Step();
        Assert.Equal(new Color(0, 0, 1, 0.75f), label.color);
        Engine.PointerUp(button);
        Engine.Step();
        Assert.Equal(new Color(1, 0, 0, 0.75f), label.color);
        Assert.Contains("タップした時の処理", logs);
        Vector3 before = GameObject.Find("GenerateCanvas/SampleButton").transform.localPosition;
        Engine.PointerDown(button);
        Engine.Step();
        Engine.PointerMove(button + new Vector2(-200, -100));
        Engine.Step();
        Assert.NotEqual(before, GameObject.Find("GenerateCanvas/SampleButton").transform.localPosition);
        Engine.PointerUp(button + new Vector2(-200, -100));
        Engine.Step();
        Assert.Equal(before, GameObject.Find("GenerateCanvas/SampleButton").transform.localPosition);

        // The purple line loop, and the figure that Space turns green and the arrows move by 32.
        LineRenderer line = GameObject.Find("GenerateCanvas/Line").GetComponent<LineRenderer>();
        Assert.True(line.loop);
        Assert.Equal(new Color(0.5f, 0, 1, 1), line.startColor);
        Image figure = GameObject.Find("GenerateCanvas/Image").GetComponent<Image>();
        Vector3 at = figure.transform.localPosition;
        Input.SetKeys(KeyCode.Space, KeyCode.UpArrow);
        Engine.Step();
        Assert.Equal(new Color(0, 1, 0, 0.5f), figure.color);
        Assert.Equal(at.y + 32, figure.transform.localPosition.y);
        Input.SetKeys();
        Engine.Step();
        Assert.Equal(Color.white, figure.color);

        // The generated scroll view's rows lie one under another: a click on a row logs that row, twice, and the
        // view goes (its lower rows lie over the scene's own view).
        Play.Click("Text 3", 1.5f);
        Assert.Equal(2, logs.Count(l => l == "選択 3 です"));

        // A row of the scene's scroll view logs twice, a second apart, then the view is gone.
        Play.Click("Row 2", 0.5f);
        Assert.Single(logs, "選択 2 です");
        Engine.Wait(1);
        Assert.Equal(2, logs.Count(l => l == "選択 2 です"));
        Assert.Null(GameObject.Find("ScrollView"));

        Assert.True(GameObject.Find("AudioSourceBGM").GetComponent<AudioSource>().isPlaying);
        Assert.Equal("bgm1", GameObject.Find("AudioSourceBGM").GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void KeysSwitchScenesSaveLoadAndPlayASound()
    {
        string dir = Play.Start(SceneTest.SceneTestMain.Path);
        Player.Program.Key("I");
        Assert.True(File.Exists(Path.Combine(dir, "SaveData", "game_data.dat")));
        Game.Holder.UserData.Global.Lang = "changed";
        Player.Program.Key("U");
        Assert.NotEqual("changed", Game.Holder.UserData.Global.Lang);

        Input.SetKeys(KeyCode.Y);
        Engine.Step();
        Assert.True(GameObject.Find("AudioSourceSE").GetComponent<AudioSource>().isPlaying);
        Input.SetKeys();

        Player.Program.Key("O");
        Engine.Wait(1);
        Assert.Equal(SceneTest.SceneTestSub.Name, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(Play.Shows("abcらりる"));
        Assert.Equal("bgm2", GameObject.Find("AudioSourceBGM").GetComponent<AudioSource>().clip.name);
        Player.Program.Key("O");
        Engine.Wait(1);
        Assert.Equal(SceneTest.SceneTestMain.Name, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}
