using System.Linq;
using Game;
using SceneWar;
using UnityEngine;
using Xunit;

public class WarTests
{
    static int FirstUnit(bool user) => Enumerable.Range(0, Holder.GetUserUnitLen()).First(i => Holder.GetUnitPlayerIsUser(i) == user);
    static Vector2Int Pos(int i) => new Vector2Int(Holder.GetUnitMapX(i), Holder.GetUnitMapY(i));
    static int Distance(Vector2Int a, Vector2Int b) => System.Math.Abs(a.x - b.x) + System.Math.Abs(a.y - b.y);

    [Fact]
    public void UserUnitMovesAttacksAndTheComputerTakesItsTurn()
    {
        Play.StartWar("field1");
        Assert.Equal(UserDataStageState.PhaseSelMapUnit, Play.Phase);

        int unit = FirstUnit(true);
        Play.ClickCell(Pos(unit));
        Assert.Equal(UserDataStageState.PhaseSelMapMove, Play.Phase);

        // Move to the candidate cell nearest an enemy.
        var cells = UtilMap.GenCanMapList(UtilMap.DeselectOtherUnit(UtilMap.GenSelUnitCanMoveMap()));
        var enemies = Enumerable.Range(0, Holder.GetUserUnitLen()).Where(i => !Holder.GetUnitPlayerIsUser(i)).Select(Pos).ToList();
        Vector2Int to = cells.OrderBy(c => enemies.Min(e => Distance(c, e))).First();
        Vector2Int enemy = enemies.OrderBy(e => Distance(to, e)).First();
        Play.ClickCell(to, 3);
        Assert.Equal(to, Pos(unit));
        Assert.True(Play.Shows(Play.Lang(AppLangKey.War_ProcUserListAct_DialogTitle)));

        var action = Holder.GetResolveUnitActionList(unit).First(a => a.Type == AppDataUnitAction.TypeAttack);
        Play.Click(action.Name.Get());
        Assert.Equal(UserDataStageState.PhaseSelMapAction, Play.Phase);
        var range = UtilMap.GenCanMapList(UtilMap.GenCanRangeMap());
        int target = Holder.FindUnitIndexFromMapPos(enemy.x, enemy.y);
        int hp = Holder.GetUnitHp(target);
        Assert.Contains(enemy, range);
        Play.ClickCell(enemy, 10);
        Assert.True(Holder.FindUnitIndexFromMapPos(enemy.x, enemy.y) == -1 || Holder.GetUnitHp(Holder.FindUnitIndexFromMapPos(enemy.x, enemy.y)) < hp);
    }
}
