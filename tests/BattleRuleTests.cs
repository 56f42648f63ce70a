// Rules of battle on field1 (y 0 is the bottom row; forest x15-19 y13-17, lake x24-28 y4-7, hill (13,3)).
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
    const int B = -1, User = 0, Com = 1;

    // field1 with every unit parked on plain, out of the way.
    static void Battle()
    {
        Play.StartWar("field1");
        Put("knight", 33, 0); Put("archer", 32, 0); Put("bandit_boss", 33, 10); Put("bandit", 32, 10); Put("harpy", 31, 10);
    }

    static void Select(string id, string action, int player) { State.SelUnitIndex = U(id); State.SelActionId = action; State.Player = player; }

    [Fact]
    public void MoveRangeAndRouteMaps()
    {
        Battle();
        Assert.Equal(new[] { 4, 3, 2, 1, 0 }, UtilMap.GenCanMap(new[] { 1, 1, 1, 1, 1 }, 5, 1, 0, 0, 4));
        Assert.Equal(new[] { 4, 2, 0, B, B }, UtilMap.GenCanMapWalk(new[] { 2, 2, 2, 2, 2 }, 5, 1, 0, 0, 4));
        Assert.Equal(new[] { B, B, 5000, B, B }, UtilMap.GenCanMapRaw(new[] { 1, 999, 1, 1000, 1 }, 5, 1, 2, 0, 5000, false));

        int[] walk = UtilMap.GenCanMoveMap(14, 15, "walk", 4, User), fly = UtilMap.GenCanMoveMap(14, 15, "fly", 4, User);
        Assert.Equal((0, B), (At(walk, 16, 15), At(walk, 17, 15)));   // 2 forest cells of 4 moves
        Assert.Equal(0, At(fly, 18, 15));             // forest costs a flier 1
        Assert.Equal(B, At(UtilMap.GenCanMoveMap(23, 5, "walk", 4, User), 24, 5));
        Assert.Equal(3, At(UtilMap.GenCanMoveMap(23, 5, "fly", 4, User), 24, 5));
        Put("bandit", 16, 14);                        // its zone makes forest (16,15) cost 3
        Put("bandit_boss", 12, 15);                   // its cell is closed to walkers only
        walk = UtilMap.GenCanMoveMap(14, 15, "walk", 4, User);
        Assert.Equal((2, B, B), (At(walk, 15, 15), At(walk, 16, 15), At(walk, 12, 15)));
        Assert.Equal(2, At(UtilMap.GenCanMoveMap(14, 15, "fly", 4, User), 12, 15));
        Put("bandit", 32, 10); Put("bandit_boss", 33, 10);

        // Range 3: the start's neighbours cost ActionNear (forest 1), farther cells ActionFar (forest 2).
        Put("archer", 14, 15);
        Select("archer", "shot", User);
        int[] range = UtilMap.GenCanRangeMap();
        Assert.Equal((0, B, 0, B), (At(range, 11, 15), At(range, 10, 15), At(range, 16, 15), At(range, 17, 15)));
        Holder.GetUserUnit(U("archer")).ModRange = 1;
        Assert.Equal(0, At(UtilMap.GenCanRangeMap(), 10, 15));
        Assert.Equal(new[] { V(5, 11) }, UtilMap.GenCanMapList(UtilMap.GenCanAreaMap(5, 11)));
        State.SelActionId = "eagle_eye";              // area 1
        Assert.Equal(new[] { V(5, 10), V(4, 11), V(5, 11), V(6, 11), V(5, 12) }, UtilMap.GenCanMapList(UtilMap.GenCanAreaMap(5, 11)));

        var route = UtilMap.GenRoute(UtilMap.GenCanMoveMap(14, 15, "walk", 4, User), 12, 13);
        Assert.Equal((5, V(14, 15), V(12, 13)), (route.Count, route.First(), route.Last()));
        for (int i = 1; i < route.Count; i++) Assert.Equal(1, UtilCom.GetDistance(route[i - 1].x, route[i - 1].y, route[i].x, route[i].y));
    }

    [Fact]
    public void ResolvedStatsGrowthAndExp()
    {
        Battle();
        int k = U("knight"), a = U("archer");
        var growth = Holder.UserData.Global.GetGrowthUnit("knight");
        // knight: ExpBase 2, ExpStep 2, LevelMax 3, so level 2 at 2 exp and 3 at 4; Hp 30..42, Defense 5..9.
        Assert.Equal((false, true), (Holder.AddExp(k, 1), Holder.AddExp(k, 1)));
        Assert.Equal((2, 36, 7), (growth.Level, Holder.GetResolveUnitHpMax(k), Holder.GetRawUnitDefense(k)));
        Assert.Equal((false, true), (Holder.AddExp(k, 1), Holder.AddExp(k, 1)));
        Assert.Equal((3, 42, 9), (growth.Level, growth.Hp, growth.Defense));
        Assert.False(Holder.AddExp(k, 10));           // at LevelMax: no more exp
        Assert.Equal(4, growth.Exp);
        Assert.True(Holder.AddExp(a, 4));             // one gain passes two thresholds
        Assert.Equal(3, Holder.UserData.Global.GetGrowthUnit("archer").Level);
        var beyond = Holder.GetGrowthUnitFromLevel("archer", 9);
        Assert.Equal((28, 5), (beyond.Hp, beyond.Defense));
        growth.Level = 2; growth.Hp = 1; growth.Defense = 1;
        Holder.ReCalcGrowth("knight");
        Assert.Equal((36, 7), (growth.Hp, growth.Defense));

        // Defence: ModDefense % and land Defense both apply to the base; defending adds 100%.
        growth.Defense = 10;
        var knight = Holder.GetUserUnit(k);
        knight.ModDefense = 50;
        Assert.Equal(15, Holder.GetResolveUnitDefense(k));
        knight.ModDefense = 0;
        Holder.UnitExecDefense(k);
        Assert.Equal(20, Holder.GetResolveUnitDefense(k));
        Put("knight", 15, 15);                       // forest x1.2
        Assert.Equal(22, Holder.GetResolveUnitDefense(k));

        // Hill: power x1.2 and +1 range for far actions only; ModRange adds.
        Put("archer", 13, 3); Put("knight", 13, 3);
        var shot = Holder.GetResolveUnitAction(a, "shot");
        var slash = Holder.GetResolveUnitAction(k, "slash");
        Assert.Equal((13, 4, 16, 1), (shot.Power, shot.Range, slash.Power, slash.Range));
        Holder.GetUserUnit(a).ModRange = 1;
        Assert.Equal(5, Holder.GetResolveUnitAction(a, "shot").Range);
    }

    [Fact]
    public void ExecResultDamageHealAndEffects()
    {
        Battle();
        var exec = new ProcExecAction();
        int k = U("knight"), a = U("archer"), boss = U("bandit_boss"), b = U("bandit");
        Holder.GetUserUnit(b).Hp = 30;
        // slash 14 x light-on-dark 1.5 = 21, minus bandit defence 1.
        var slash = Holder.GetResolveUnitAction(k, "slash");
        Assert.Equal(new[] { (ActionResult.NameDamage, 20) }, exec.ExecResult(slash, k, b).Select(x => (x.Name, x.Param)));
        Assert.Equal(10, Holder.GetUnitHp(b));
        Assert.Equal(new[] { ActionResult.NameDamage, ActionResult.NameRemove }, exec.ExecResult(slash, k, b).Select(x => x.Name));
        Assert.Equal(0, Holder.GetUnitHp(b));
        // shot (int)(11 x 1.5) = 16, minus (int)(defence 5 x (1 - penetrate 0.3)) = 3.
        Holder.UserData.Global.GetGrowthUnit("bandit_boss").Defense = 5;
        Holder.GetUserUnit(boss).Hp = 30;
        Assert.Equal(13, exec.ExecResult(Holder.GetResolveUnitAction(a, "shot"), a, boss)[0].Param);
        Assert.Equal(17, Holder.GetUnitHp(boss));
        // axe 10 x dark-on-light 0.8 = 8, minus (int)(5 x 0.9) = 4; more defence deals 0, never heals.
        var axe = Holder.GetResolveUnitAction(boss, "axe");
        Assert.Equal(4, exec.ExecResult(axe, boss, k)[0].Param);
        Holder.GetUserUnit(k).ModDefense = 200;
        Assert.Equal(0, exec.ExecResult(axe, boss, k)[0].Param);
        Assert.Equal(26, Holder.GetUnitHp(k));

        var cleric = Holder.AppDataUnit.GetItem("cleric").Action;
        var heal = cleric.First(x => x.Id == "heal"); // power 12
        Holder.GetUserUnit(k).Hp = 10;
        Assert.Equal(ActionResult.NameHeal, exec.ExecResult(heal, a, k)[0].Name);
        Assert.Equal(22, Holder.GetUnitHp(k));
        exec.ExecResult(heal, a, k);
        Assert.Equal(30, Holder.GetUnitHp(k));        // capped at HP max

        exec.ExecResult(Holder.GetResolveUnitAction(k, "guard"), k, a);
        exec.ExecResult(Holder.GetResolveUnitAction(a, "eagle_eye"), a, a);
        Assert.Equal(ActionResult.NameEffectGood, exec.ExecResult(cleric.First(x => x.Id == "haste"), a, a)[0].Name);
        Assert.Equal((50, 1, 2, 5), (Holder.GetUnitModDefense(a), Holder.GetUnitModRange(a), Holder.GetUnitModMove(a), Holder.GetResolveUnitMove(a)));
    }

    [Fact]
    public void ComputerTargetChoice()
    {
        Battle();
        Put("harpy", 5, 5);                           // feather: range 2, area 0
        Put("archer", 6, 5).Hp = 20;
        var knight = Put("knight", 5, 7);             // the user's leader, Hp 30
        Select("harpy", "feather", Com);
        var harpy = Holder.GetUnitCom(U("harpy"));
        harpy.Target = AppDataStageUnitItem.TargetLeader;
        Assert.Equal(V(5, 7), AlgoCom.SelMapAction());
        harpy.Target = AppDataStageUnitItem.TargetMinHp;
        Assert.Equal(V(6, 5), AlgoCom.SelMapAction());
        knight.Hp = 5;
        Assert.Equal(V(5, 7), AlgoCom.SelMapAction());
        harpy.Target = AppDataStageUnitItem.TargetNear;
        Assert.Equal(V(6, 5), AlgoCom.SelMapAction());
        Put("knight", 5, 3);                          // weaker but farther, and listed first
        Assert.Equal(V(6, 5), AlgoCom.SelMapAction());
        Put("knight", 5, 7);
        knight.AppDataStageUnitItem.IsLeader = false; // no leader in range: leader falls back to min HP
        harpy.Target = AppDataStageUnitItem.TargetLeader;
        Assert.Equal(V(5, 7), AlgoCom.SelMapAction());

        // Where to head: min_hp prefers a unit it can attack this turn over a weaker one farther off.
        Put("knight", 5, 16);
        var seen = UtilCom.FindUnitIndexInSearch(U("harpy"), 100, User);
        int[] now = UtilMap.DeselectOtherUnit(UtilMap.GenSelUnitCanMoveMap());
        Assert.Equal(U("archer"), UtilCom.SearchTarget_MinHp(seen, now, UtilCom.GenMapCanMoveMaxPos()));
        Put("knight", 5, 10);
        Assert.Equal(U("knight"), UtilCom.SearchTarget_MinHp(seen, now, UtilCom.GenMapCanMoveMaxPos()));

        // Where to stand: a cell at the edge of the action range, even when a nearer inner cell is listed first.
        Put("harpy", 5, 3); Put("archer", 5, 5); Put("bandit", 4, 6); Put("bandit_boss", 6, 6); Put("knight", 5, 7);
        int[] toward = UtilCom.GetTargetMap(U("knight"), UtilCom.GenMapCanMoveMaxPos());
        int best = System.Array.IndexOf(toward, toward.Max()), w = Holder.StageLand.MapW;
        Assert.Equal(2, UtilCom.GetDistance(best % w, best / w, 5, 7));
    }

    [Fact]
    public void PatrolLoopStopAndRelease()
    {
        Battle();
        Select("harpy", "feather", Com);
        int h = U("harpy");
        var unit = Holder.GetUserUnit(h);
        var patrol = Holder.GetUnitCom(h).Patrol;
        Assert.Equal(new[] { V(4, 2), V(10, 6) }, Holder.GetUnitComPatrolPathPos(h));
        Put("harpy", 10, 6);
        Holder.UpdatePatrol();
        Assert.Equal(0, unit.PatrolIndex);            // not on its patrol point: no advance
        Put("harpy", 4, 2);
        Holder.UpdatePatrol();
        Assert.Equal(1, unit.PatrolIndex);

        // At the last point, then 2 cells off it: Loop flies 5 cells back toward (4,2), Stop returns, Release stays.
        foreach (string type in new[] { "Loop", "Stop", "Release" })
        {
            patrol.Type = type; unit.PatrolIndex = 1; unit.PatrolEnd = false;
            Put("harpy", 10, 6);
            Holder.UpdatePatrol();
            Put("harpy", 12, 6);
            Vector2Int to = AlgoCom.SelMapMove();
            bool use = Holder.GetUnitComPatrolUse(h);
            if (type == "Loop") Assert.Equal((0, true, 7), (unit.PatrolIndex, use, UtilCom.GetDistance(to.x, to.y, 4, 2)));
            if (type == "Stop") Assert.Equal((1, true, V(10, 6)), (unit.PatrolIndex, use, to));
            if (type == "Release") Assert.Equal((true, false, 0f, V(12, 6)), (unit.PatrolEnd, use, Holder.GetUnitComFixRate(h), to));
        }
    }

    static void OneUnitEnd(params string[] removed)
    {
        foreach (string id in removed) Holder.RemoveUnit(U(id));
        Holder.Proc.NextPhase(UserDataStageState.PhaseOneUnitEnd);
        Engine.Wait(1);
    }

    [Fact]
    public void WinAndLossConditions()
    {
        foreach (var (removed, key) in new[] {
            (new[] { "bandit_boss", "bandit", "harpy" }, AppLangKey.War_ProcOneUnitEnd_EndWinAllUnit),
            (new[] { "bandit_boss" }, AppLangKey.War_ProcOneUnitEnd_EndWinAllLeader),
            (new[] { "knight", "archer" }, AppLangKey.War_ProcOneUnitEnd_EndLoseAllUnit),
            (new[] { "knight" }, AppLangKey.War_ProcOneUnitEnd_EndLoseOneLeader) })
        {
            Play.StartWar("field1");
            OneUnitEnd(removed);
            Assert.True(Play.Shows(Play.Lang(key)), key);
        }

        // Leaders count against the numbers at the start: with none there, losing one ends nothing.
        Play.StartWar("field1");
        Holder.UserData.StageUnit.countLeaderCom = 0;
        Holder.UserData.StageUnit.countLeaderUser = 0;
        OneUnitEnd("bandit_boss", "knight");
        Assert.Equal(UserDataStageState.PhaseSelMapUnit, Play.Phase);    // the turn goes on
        Holder.UnitActionEnd(U("archer"));            // the last user unit is done: the computer's turn
        OneUnitEnd();
        Assert.Equal(UserDataStageState.PlayerCom, State.Player);
    }
}
