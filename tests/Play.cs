// Test helper: starts the game as the player does, on a fresh data folder, and finds what is on screen.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    static Play() => Player.Tables.Register();

    /// <summary>A fresh data folder (no SaveData) and the user data loaded from it, then the scene.</summary>
    public static string Start(string scene, string dataDir = null)
    {
        // The tests share one engine and run in any order: the last test's music fades (0.5 + 0.3 + 4 s at
        // most) run out first, or they would change the music this test starts.
        Engine.Wait(5);
        dataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dataDir, "src"));
        Application.dataPath = Path.Combine(dataDir, "src");
        Screen.SetResolution(1920, 1080, true);
        Game.Holder.UserData = new Game.UserData();
        Game.Holder.UserData.Load();
        Engine.LoadSceneNow(scene);
        Engine.Wait(1);
        return dataDir;
    }

    /// <summary>The centre, on screen, of the active object whose Text (or TMP text) reads label.</summary>
    public static Vector2 Label(string label)
    {
        foreach (GameObject root in Engine.AllRoots())
        {
            foreach (Component c in root.GetComponentsInChildren<Component>())
            {
                string text = (c as Text)?.text ?? (c as TMPro.TMP_Text)?.text;
                if (text == label) return Centre(c.transform);
            }
        }
        throw new Xunit.Sdk.XunitException("no label " + label + " on screen:\n" + Player.Program.Tree());
    }

    public static bool Shows(string label)
    {
        try { Label(label); return true; } catch (Xunit.Sdk.XunitException) { return false; }
    }

    public static Vector2 Centre(Transform t)
    {
        var c = new Vector3[4];
        ((RectTransform)t).GetWorldCorners(c);
        return RectTransformUtility.WorldToScreenPoint(null, (c[0] + c[2]) / 2);
    }

    public static void Click(string label, float waitSeconds = 1)
    {
        Engine.Click(Label(label));
        Engine.Wait(waitSeconds);
    }

    public static string Lang(string key) => Game.UtilLang.Find(key);

    /// <summary>A fresh start in English, then the battle of a field, as the story's end would begin it.</summary>
    public static string StartWar(string fieldId, float waitSeconds = 3)
    {
        string dir = Start(SceneTitle.SceneTitle.Path);
        Click("English");
        EnterWar(fieldId, waitSeconds);
        return dir;
    }

    /// <summary>The battle of a field on the current data.</summary>
    public static void EnterWar(string fieldId, float waitSeconds = 3)
    {
        Game.Holder.UserData.Global.SelFieldId = fieldId;
        Game.Holder.UserData.Global.SceneStateNow = Game.UserDataGlobal.SceneStateWar;
        Engine.LoadSceneNow(SceneWar.SceneWar.Path);
        Engine.Wait(waitSeconds);
    }

    /// <summary>The screen point of a map cell.</summary>
    public static Vector2 Cell(int x, int y)
    {
        Vector3 world = Game.Holder.UITilemap.GetCellCenterWorldPer(x, y);
        return RectTransformUtility.WorldToScreenPoint(null, world);
    }

    public static void ClickCell(Vector2Int cell, float waitSeconds = 1)
    {
        Engine.Click(Cell(cell.x, cell.y));
        Engine.Wait(waitSeconds);
    }

    /// <summary>Lets the game run until done() holds, clicking through story messages and closing dialogs on the way.</summary>
    public static void RunUntil(Func<bool> done, float maxSeconds = 120)
    {
        for (float t = 0; t < maxSeconds && !done(); t += 0.5f)
        {
            if (GameObject.Find("Canvas/UIStory/Clickable") != null) Engine.Click(new Vector2(960, 540));
            else if (Shows(Lang(Game.AppLangKey.DialogItemClose))) Engine.Click(Label(Lang(Game.AppLangKey.DialogItemClose)));
            Engine.Wait(0.5f);
        }
        Assert.True(done(), "the game did not get there:\n" + Player.Program.Tree());
    }

    public static string SceneName => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    public static int Phase => Game.Holder.UserData.StageState.Phase;

}
