/*
 * Plays battles through the war scene on fresh data, started with Play.StartWar. The tests read
 * state through Holder's unit accessors, indexed from 0 to GetUserUnitLen, and through Play.Phase.
 * MoveAndAttack performs one full user action: select, move, attack. Two tests share it, one
 * checking the turn handover and one checking that a restart resumes the battle. Wins and losses
 * are forced through MenuDialog, then followed through the story scene back to the world or the
 * title, with Play.RunUntil clicking through messages. The last test checks that a generated stage
 * is saved and read back rather than generated again.
 */
using System.IO;
using System.Linq;
using Game;
using SceneWar;
using UnityEngine;
using Xunit;

public class WarTests
{
    /// <summary>
    /// The first unit in the list owned by the given side. First throws if that side has none.
    /// </summary>
    static int FirstUnit(bool user) => Enumerable.Range(0, Holder.GetUserUnitLen()).First(i => Holder.GetUnitPlayerIsUser(i) == user);
    static Vector2Int Pos(int i) => new Vector2Int(Holder.GetUnitMapX(i), Holder.GetUnitMapY(i));
    /// <summary>
    /// Grid steps between two cells. For example, (2,3) and (5,1) are 3 + 2 = 5 apart.
    /// </summary>
    static int Distance(Vector2Int a, Vector2Int b) => System.Math.Abs(a.x - b.x) + System.Math.Abs(a.y - b.y);
    /// <summary>
    /// The user's turn, waiting for a unit to be selected.
    /// </summary>
    static bool UserTurnAgain() => Holder.UserData.StageState.Player == UserDataStageState.PlayerUser && Play.Phase == UserDataStageState.PhaseSelMapUnit;

    /// <summary>The first user unit moves next to an enemy and attacks it; returns that enemy's cell.</summary>
    static Vector2Int MoveAndAttack()
    {
        int unit = FirstUnit(true);
        Play.ClickCell(Pos(unit));
        Assert.Equal(UserDataStageState.PhaseSelMapMove, Play.Phase);

        // The cells the selected unit may move to, as a list.
        var cells = UtilMap.GenCanMapList(UtilMap.DeselectOtherUnit(UtilMap.GenSelUnitCanMoveMap()));
        var enemies = Enumerable.Range(0, Holder.GetUserUnitLen()).Where(i => !Holder.GetUnitPlayerIsUser(i)).Select(Pos).ToList();
        // The reachable cell nearest to any enemy. On equal distance, the earlier cell in the list
        // wins.
        Vector2Int to = cells.OrderBy(c => enemies.Min(e => Distance(c, e))).First();
        // The enemy nearest that cell, which must then lie in the attack range checked below.
        Vector2Int enemy = enemies.OrderBy(e => Distance(to, e)).First();
        // Three seconds lets the move finish before the unit's position and the action dialog are
        // checked.
        Play.ClickCell(to, 3);
        Assert.Equal(to, Pos(unit));
        Assert.True(Play.Shows(Play.Lang(AppLangKey.War_ProcUserListAct_DialogTitle)));

        // The attack action is found by its type and clicked by its localized name.
        var action = Holder.GetResolveUnitActionList(unit).First(a => a.Type == AppDataUnitAction.TypeAttack);
        Play.Click(action.Name.Get());
        Assert.Equal(UserDataStageState.PhaseSelMapAction, Play.Phase);
        // The target must be in the range map before it is clicked.
        Assert.Contains(enemy, UtilMap.GenCanMapList(UtilMap.GenCanRangeMap()));
        Play.ClickCell(enemy, 1);
        return enemy;
    }

    [Fact]
    public void SetupShowsTheMapItsUnitsAndMinimapThenUnitInfoAndDragging()
    {
        // A short wait, so the first-turn toast is still on screen.
        Play.StartWar("field1", 0.5f);
        Assert.True(Play.Shows(Play.Lang(AppLangKey.War_ProcUserMapUnit_ToastExecFirst)));
        Engine.Wait(2);
        // One UIStageUnit is drawn on the tilemap for each unit in the list.
        Assert.Equal(Holder.GetUserUnitLen(), Holder.UITilemap.GetComponentsInChildren<UIStageUnit>().Length);
        Assert.NotNull(GameObject.Find("Canvas/UIStageMiniMap"));
        Assert.NotNull(GameObject.Find("Canvas/UIImageButtonMenu"));

        // Any unit's info on a click; an empty cell hides it.
        int enemy = FirstUnit(false);
        Play.ClickCell(Pos(enemy));
        Assert.True(Play.Shows(Play.Lang(AppLangKey.War_ProcUserMapUnit_ToastExecFirst)) == false);
        Assert.Contains(Holder.GetResolveUnitName(enemy), GameObject.Find("Canvas/UIStageUnitInfo/Panel/Text").GetComponent<UnityEngine.UI.Text>().text);
        // Taken to be a spot with no unit on field1's map.
        Vector2 empty = new Vector2(1400, 800);
        Engine.Click(empty);
        Engine.Wait(1);
        Assert.Null(GameObject.Find("Canvas/UIStageUnitInfo"));

        // A drag moves the map, within its limits, and the minimap frame follows.
        Vector3 map = Holder.UITilemap.transform.localPosition;
        Vector3 frame = GameObject.Find("Canvas/UIStageMiniMap").GetComponent<LineRenderer>().GetPosition(0);
        Engine.Drag(empty, empty + new Vector2(-300, -200));
        Engine.Step();
        // The map moves exactly by the drag, here (-300, -200).
        Assert.Equal(map + new Vector3(-300, -200, 0), Holder.UITilemap.transform.localPosition);
        Assert.NotEqual(frame, GameObject.Find("Canvas/UIStageMiniMap").GetComponent<LineRenderer>().GetPosition(0));
        Engine.Drag(empty, empty + new Vector2(-5000, -5000));
        Vector3 far = Holder.UITilemap.transform.localPosition;
        // After a drag far past the limit, dragging further the same way leaves the map where it
        // stopped.
        Engine.Drag(empty, empty + new Vector2(-500, -500));
        Assert.Equal(far, Holder.UITilemap.transform.localPosition);
    }

    [Fact]
    public void UserTurnMovesAndAttacksThenEndTurnHandsOverToTheComputer()
    {
        Play.StartWar("field1");
        Assert.Equal(UserDataStageState.PhaseSelMapUnit, Play.Phase);
        int target = -1, hp = 0;
        Vector2Int enemy = default;
        enemy = MoveAndAttack();
        target = Holder.FindUnitIndexFromMapPos(enemy.x, enemy.y);
        // HP is read one second after the target click and compared once the phase returns to unit
        // selection. An index of -1, no unit found on that cell, also passes.
        hp = Holder.GetUnitHp(target);
        Play.RunUntil(() => Play.Phase == UserDataStageState.PhaseSelMapUnit);
        int now = Holder.FindUnitIndexFromMapPos(enemy.x, enemy.y);
        Assert.True(now == -1 || Holder.GetUnitHp(now) < hp);
        // The unit that acted is marked as done for this turn.
        Assert.True(Holder.GetUnitIsActionEnd(FirstUnit(true)));

        // Menu > End turn: the rest defend, the computer moves, then the user's turn comes again.
        Engine.Click(Player.Program.Centre("Canvas/UIImageButtonMenu"));
        Engine.Wait(1);
        Play.Click(Play.Lang(AppLangKey.Menu_DialogItemFinishPlayer));
        Play.Click(Play.Lang(AppLangKey.DialogItemYes));
        // The turn must first pass to the computer. Otherwise, waiting for the user's turn would
        // succeed at once.
        Play.RunUntil(() => Holder.UserData.StageState.Player == UserDataStageState.PlayerCom);
        Play.RunUntil(UserTurnAgain);
        // On the new turn, every user unit may act again.
        Assert.All(Enumerable.Range(0, Holder.GetUserUnitLen()).Where(Holder.GetUnitPlayerIsUser), i => Assert.False(Holder.GetUnitIsActionEnd(i)));
    }

    [Fact]
    public void WinningMarksTheFieldWonAddsItsUnitAndPlaysTheWinStory()
    {
        Play.StartWar("field1");
        SceneCummon.MenuDialog.ForceWarWin();
        Engine.Wait(1);
        Assert.True(Play.Shows(Play.Lang(AppLangKey.War_ProcOneUnitEnd_EndWinAllUnit)));
        Play.RunUntil(() => Play.SceneName == SceneStory.SceneStory.Name);
        Assert.Equal(UserDataGlobal.SceneStateStoryWin, Holder.UserData.Global.SceneStateNow);
        Assert.True(Holder.UserData.Global.GetField("field1").IsWin);
        // Winning field1 adds the cleric to the joined units.
        Assert.Contains("cleric", Holder.UserData.Global.JoinUnit);
        Play.RunUntil(() => Play.SceneName == SceneWorld.SceneWorld.Name);
        // field2 appears on the world map once field1 is won.
        Assert.NotNull(GameObject.Find("CanvasFront/Fieldfield2"));

        // The unit that joined stands in the next battle.
        Play.EnterWar("field3");
        // EnterWar keeps the current data, so the cleric won here is expected among the user's
        // units.
        Assert.Contains(Enumerable.Range(0, Holder.GetUserUnitLen()), i => Holder.GetUnitUnitId(i) == "cleric" && Holder.GetUnitPlayerIsUser(i));

        // The last field's win story leads back to the title.
        SceneCummon.MenuDialog.ForceWarWin();
        // Winning field3 is expected to end the story at the title.
        Play.RunUntil(() => Play.SceneName == SceneTitle.SceneTitle.Name);
    }

    [Fact]
    public void LosingPlaysTheLoseStoryAndLeadsBackToTheWorld()
    {
        Play.StartWar("field1");
        SceneCummon.MenuDialog.ForceWarLose();
        Engine.Wait(1);
        Assert.True(Play.Shows(Play.Lang(AppLangKey.War_ProcOneUnitEnd_EndLoseAllUnit)));
        Play.RunUntil(() => Play.SceneName == SceneStory.SceneStory.Name);
        Assert.Equal(UserDataGlobal.SceneStateStoryLose, Holder.UserData.Global.SceneStateNow);
        // A field that was never recorded may come back null, which counts as not won.
        Assert.False(Holder.UserData.Global.GetField("field1")?.IsWin ?? false);
        Play.RunUntil(() => Play.SceneName == SceneWorld.SceneWorld.Name);
    }

    [Fact]
    public void ARestartAfterAUnitHasActedResumesTheBattleWithTheUnitsWhereTheyWere()
    {
        string dir = Play.StartWar("field1");
        Vector2Int enemy = MoveAndAttack();
        Play.RunUntil(() => Play.Phase == UserDataStageState.PhaseSelMapUnit);
        // The unit's position after its move, compared after the restart.
        Vector2Int moved = Pos(FirstUnit(true));

        // Restarting on the same data folder, START leads straight back into the battle.
        Play.Start(SceneTitle.SceneTitle.Path, dir);
        Play.Click("【 START 】", 3);
        Assert.Equal(SceneWar.SceneWar.Name, Play.SceneName);
        Assert.Equal(UserDataStageState.PhaseSelMapUnit, Play.Phase);
        Assert.Equal(moved, Pos(FirstUnit(true)));
        Assert.True(Holder.GetUnitIsActionEnd(FirstUnit(true)));
    }

    [Fact]
    public void GeneratedStageIsBuiltFromAutoGenAndSaved()
    {
        string dir = Play.StartWar("field2");
        Assert.Equal(UserDataStageState.PhaseSelMapUnit, Play.Phase);
        // The generated stage of field2 is written to these two files.
        Assert.True(File.Exists(Path.Combine(dir, "SaveData", "auto_data_map.json")));
        Assert.True(File.Exists(Path.Combine(dir, "SaveData", "auto_data_unit.json")));
        Assert.Contains(Enumerable.Range(0, Holder.GetUserUnitLen()), i => !Holder.GetUnitPlayerIsUser(i));

        // Resumed, the stage is read back from the saved files, not generated anew.
        int[] lands = Holder.StageLand.Lands.ToArray();
        string map = File.ReadAllText(Path.Combine(dir, "SaveData", "auto_data_map.json"));
        Play.Start(SceneTitle.SceneTitle.Path, dir);
        Play.Click("【 START 】", 3);
        Assert.Equal(SceneWar.SceneWar.Name, Play.SceneName);
        // On resume, the land tiles match those seen before, and the map file is not rewritten.
        Assert.Equal(lands, Holder.StageLand.Lands);
        Assert.Equal(map, File.ReadAllText(Path.Combine(dir, "SaveData", "auto_data_map.json")));
    }
}
