/*
 * Walks the path from the title to the world map, into a field's story and on to its battle. Tests
 * here also cover the trial notice for a field the trial cannot play, switching the language on an
 * ultrawide screen, and which fields are enabled. Data paths and story loading are checked
 * directly through Holder, AppDataWorld and AppDataStory, without the screen. ToWorld gives each
 * screen test a fresh English start on the world map. ClickField clicks a field through its click
 * object.
 */
using System.Linq;
using Game;
using SceneWorld;
using UnityEngine;
using Xunit;

public class WorldStoryTests
{
    static void ToWorld()
    {
        Play.Start(SceneTitle.SceneTitle.Path);
        Play.Click("English");
        Play.Click("【 START 】", 2);
        Assert.Equal(SceneWorld.SceneWorld.Name, Play.SceneName);
    }

    /// <summary>
    /// The text of every drawn UI Text, in draw order, skipping components that are not Text. A
    /// field dialog's body is matched by its first line, the field's name.
    /// </summary>
    static string[] Texts() => Engine.DrawOrder().Select(d => (d.Item1 as UnityEngine.UI.Text)?.text).Where(t => t != null).ToArray();

    static void ClickField(string id)
    {
        // The click target is the FieldClick object, not the Field object whose presence the tests
        // check.
        Engine.Click(Player.Program.Centre("CanvasFront/FieldClick" + id));
        Engine.Wait(1);
    }

    [Fact]
    public void WorldMapOpensAFieldAndItsStoryLeadsIntoTheBattle()
    {
        ToWorld();
        Assert.True(Play.Shows(Play.Lang(AppLangKey.World_Title_Main)));
        Assert.NotNull(GameObject.Find("CanvasFront/Fieldhome"));
        // field2 stays hidden until field1 is won, and the debug field is not on the world map.
        Assert.Null(GameObject.Find("CanvasFront/Fieldfield2"));
        Assert.Null(GameObject.Find("CanvasFront/Fielddebug"));

        ClickField("field1");
        Assert.Contains(Texts(), t => t.StartsWith("East Village\n"));
        Play.Click(Play.Lang(AppLangKey.DialogItemBack));
        // Back closes the field dialog, so its Back item is no longer shown.
        Assert.False(Play.Shows(Play.Lang(AppLangKey.DialogItemBack)));

        ClickField("field1");
        Play.Click(Play.Lang(AppLangKey.World_DialogField_DialogItemStart), 2);
        Assert.Equal("field1", Holder.UserData.Global.SelFieldId);
        // Starting a field records it and moves the scene state to the story before the battle.
        Assert.Equal(UserDataGlobal.SceneStateStoryBefore, Holder.UserData.Global.SceneStateNow);
        Assert.Equal(SceneStory.SceneStory.Name, Play.SceneName);

        // The Comment item is skipped: the first message is the knight's; a click, Return and Space advance.
        Assert.True(Play.Shows("Bandits are raiding the east village.\nWe ride at once!"));
        Assert.True(Play.Shows("Knight"));
        // The centre of the 1920x1080 screen that Play.Start sets.
        Engine.Click(new Vector2(960, 540));
        Engine.Wait(1);
        Assert.True(Play.Shows("I will cover you from behind."));
        Player.Program.Key("Return");
        Engine.Wait(1);
        Assert.True(Play.Shows("Knights! Get them!"));
        Player.Program.Key("Space");
        // Three seconds lets the last message lead into the battle scene.
        Engine.Wait(3);
        Assert.Equal(SceneWar.SceneWar.Name, Play.SceneName);
        Assert.Equal(UserDataGlobal.SceneStateWar, Holder.UserData.Global.SceneStateNow);
    }

    [Fact]
    public void AFieldThatTheTrialCannotPlayShowsOnlyTheNotice()
    {
        ToWorld();
        ClickField("extra");
        // The notice is the last line of the trial dialog's title text.
        string notice = Play.Lang(AppLangKey.World_DialogTrial_DialogTitle).Split('\n').Last();
        Assert.Contains(Texts(), t => t.StartsWith("North Snowfield\n") && t.EndsWith(notice));
        Assert.False(Play.Shows(Play.Lang(AppLangKey.World_DialogField_DialogItemStart)));
    }

    [Fact]
    public void SwitchingTheLanguageRelabelsTheTitleBar()
    {
        ToWorld();
        Screen.SetResolution(2560, 1080, true);       // ultrawide: the dialog's blocker still covers the edges
        Engine.Click(Player.Program.Centre("CanvasFront/UIImageButtonMenu"));
        Engine.Wait(1);
        // A ray at the far left edge must hit the dialog's Blocker.
        Assert.Equal("Blocker", Engine.RaycastTop(new Vector2(100, 540))?.name);
        Play.Click(Play.Lang(AppLangKey.Menu_DialogItemChangeLang));
        Play.Click("日本語");
        Assert.True(Play.Shows("ワールドマップ"));
        Assert.False(Play.Shows("World Map"));
    }

    [Fact]
    public void FieldsShowOnceTheFieldsTheyNeedAreWon()
    {
        Play.Start(SceneTitle.SceneTitle.Path);
        string[] Shown() => UtilWorldMap.GetEnableFieldList(Holder.AppDataWorld).Select(f => f.Id).ToArray();
        // On fresh data, exactly these three fields are enabled, in this order.
        Assert.Equal(new[] { "home", "field1", "extra" }, Shown());
        Holder.UserData.Global.SetFieldWin("field1", true);
        Assert.Contains("field2", Shown());
        Assert.DoesNotContain("field3", Shown());
        // Taking the win back hides field2 again.
        Holder.UserData.Global.SetFieldWin("field1", false);
        Assert.DoesNotContain("field2", Shown());
    }

    [Fact]
    public void PathsFallBackToTheDefaultThenTheDebugField()
    {
        Assert.Equal("Json/Stage/field1/unit", Holder.AppDataWorld.GetEnablePath("field1", "Unit"));
        // home has no stage files and there is no default field: the debug field's path is used.
        Assert.Equal("Json/Stage/debug/unit", Holder.AppDataWorld.GetEnablePath("home", "Unit"));
    }

    [Fact]
    public void StoriesAreReadInTheCurrentLanguageWithTheDebugStoryLast()
    {
        // The language is set directly on AppLang, with no scene.
        AppLang.Lang = "Ja";
        Assert.Contains(AppDataStory.Load("Json/Stage/field1/story_before").Data, i => i.Name == "騎士");
        AppLang.Lang = "En";
        Assert.Contains(AppDataStory.Load("Json/Stage/field1/story_before").Data, i => i.Name == "Knight");
        int debugItems = TalroTix.UtilJSON.LoadResource<AppDataStory>("Json/Story/story_debug").Data.Length;
        // A field with no story of its own gets the debug story, compared here by item count.
        Assert.True(debugItems == AppDataStory.Load("Json/Stage/nowhere/story_before").Data.Length);
    }
}
