// Rules of battle: move/range maps, resolved stats and growth, the computer's target and patrol choice,
// action results and the win/loss check, on field1 (y = 0 is the bottom row; forest x15-19 y13-17,
// lake x24-28 y4-7, hill (13,3), water (10,2)).
using System.Collections.Generic;
using System.Linq;
using Game;
using SceneWar;
using UnityEngine;
using Xunit;

public class BattleRuleTests
{
    static int U(string id) => Enumerable.Range(0, Holder.GetUserUnitLen()).First(i => Holder.GetUnitUnitId(i) == id);
    static UserDataStageUnitItem Put(string id, int x, int y) { var u = Holder.GetUserUnit(U(id)); u.MapX = x; u.MapY = y; return u; }
    static int At(int[] map, int x, int y) => map[x + y * Holder.StageLand.MapW];
    static Vector2Int V(int x, int y) => new Vector2Int(x, y);
    static UserDataStageState State => Holder.UserData.StageState;

    /// <summary>A battle on field1 with every unit parked on plain, far from the others' business.</summary>
    static void Battle()
    {
        Play.StartWar("field1");
        Put("knight", 33, 0); Put("archer", 32, 0); Put("bandit_boss", 33, 10); Put("bandit", 32, 10); Put("harpy", 31, 10);
    }

    static void Select(string id, string action, int player)
    {
        State.SelUnitIndex = U(id); State.SelActionId = action; State.Player = player;
    }

    [Fact]
    public void MoveRangeAndRouteMaps()
    {
        Battle();
        int B = UtilMap.Blank;
        Assert.Equal(new[] { 4, 3, 2, 1, 0 }, UtilMap.GenCanMap(new[] { 1, 1, 1, 1, 1 }, 5, 1, 0, 0, 4));
        Assert.Equal(new[] { 4, 2, 0, B, B }, UtilMap.GenCanMapWalk(new[] { 2, 2, 2, 2, 2 }, 5, 1, 0, 0, 4));
        Assert.Equal(new[] { 5000, B, B, B }, UtilMap.GenCanMap(new[] { 1, 999, 1, 1 }, 4, 1, 0, 0, 5000));
        Assert.Equal(new[] { 50, B, B }, UtilMap.GenCanMapRaw(new[] { 1, 1000, 1 }, 3, 1, 0, 0, 50, false));
        // A wall in the middle of a 3x3 is walked around.
        int[] ring = UtilMap.GenCanMap(new[] { 1, 1, 1, 1, 999, 1, 1, 1, 1 }, 3, 3, 0, 0, 4);
        Assert.Equal(B, ring[4]);
        Assert.Equal(0, ring[8]);

        int user = UserDataStageState.PlayerUser;
        int[] walk = UtilMap.GenCanMoveMap(14, 15, "walk", 4, user);
        Assert.Equal(0, At(walk, 10, 15));           // four plain cells
        Assert.Equal(0, At(walk, 16, 15));           // two forest cells
        Assert.Equal(B, At(walk, 17, 15));
        int[] fly = UtilMap.GenCanMoveMap(14, 15, "fly", 4, user);
        Assert.Equal(0, At(fly, 18, 15));            // forest costs a flier what plain does
        Assert.Equal(B, At(UtilMap.GenCanMoveMap(23, 5, "walk", 4, user), 24, 5));
        Assert.Equal(3, At(UtilMap.GenCanMoveMap(23, 5, "fly", 4, user), 24, 5));

        Put("bandit", 16, 14);                       // its zone makes (16,15) cost 3 instead of 2
        Put("bandit_boss", 12, 15);                  // its cell is closed to walkers, not to fliers
        walk = UtilMap.GenCanMoveMap(14, 15, "walk", 4, user);
        Assert.Equal(2, At(walk, 15, 15));
        Assert.Equal(B, At(walk, 16, 15));
        Assert.Equal(B, At(walk, 12, 15));
        Assert.Equal(2, At(UtilMap.GenCanMoveMap(14, 15, "fly", 4, user), 12, 15));
        Put("bandit", 32, 10); Put("bandit_boss", 33, 10);

        // Range: the start and its neighbours cost ActionNear (forest 1), cells beyond ActionFar (forest 2).
        Put("archer", 14, 15);
        Select("archer", "shot", user);
        int[] range = UtilMap.GenCanRangeMap();
        Assert.Equal(0, At(range, 11, 15));
        Assert.Equal(B, At(range, 10, 15));
        Assert.Equal(0, At(range, 16, 15));
        Assert.Equal(B, At(range, 17, 15));
        Holder.GetUserUnit(U("archer")).ModRange = 1;
        Assert.Equal(0, At(UtilMap.GenCanRangeMap(), 10, 15));
        Assert.Equal(new[] { V(5, 11) }, UtilMap.GenCanMapList(UtilMap.GenCanAreaMap(5, 11)));
        State.SelActionId = "eagle_eye";             // area 1
        Assert.Equal(new[] { V(5, 10), V(4, 11), V(5, 11), V(6, 11), V(5, 12) }, UtilMap.GenCanMapList(UtilMap.GenCanAreaMap(5, 11)));

        // Route: from the mover's cell to the target, one step at a time.
        List<Vector2Int> route = UtilMap.GenRoute(UtilMap.GenCanMoveMap(14, 15, "walk", 4, user), 12, 13);
        Assert.Equal(5, route.Count);
        Assert.Equal(V(14, 15), route.First());
        Assert.Equal(V(12, 13), route.Last());
        for (int i = 1; i < route.Count; i++) Assert.Equal(1, UtilCom.GetDistance(route[i - 1].x, route[i - 1].y, route[i].x, route[i].y));
    }
}
