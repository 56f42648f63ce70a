/*
 * Builds reachability maps for the war grid and turns them into tile lists and routes.
 * GenCanMapRaw is the core flood: from a start tile it stores, for each tile, the most power left
 * on arrival, or Blank where the flood does not reach. Move maps feed it terrain costs with other
 * players' units blocked and scaled by Zoc, and action maps feed it near and far action costs.
 * Every map is a flat array indexed x + y * w, sized from Holder.StageLand.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TalroTix;
using Cysharp.Threading.Tasks;
using Game;
using static UnityEngine.GraphicsBuffer;
using UnityEngine.UIElements;

namespace SceneWar {
  /// <summary>
  /// 行動できる移動マップ、アクションできる範囲マップなどの処理管理
  /// </summary>
  public class UtilMap {
    /// <summary>
    /// Blank marks an unreached tile and sits below every stored value, because remaining power is
    /// never negative; a cost at or above Block makes a tile impassable.
    /// </summary>
    public static readonly int Blank = -1;
    public static readonly int Block = 999;

    private readonly static int[] s_xDirTable = new int[]{ -1, 1, 0, 0 };
    private readonly static int[] s_yDirTable = new int[]{ 0, 0, -1, 1 };

    /// <summary>
    /// Cost multiplier for tiles on or next to another player's unit; scaled costs are truncated to
    /// int, so cost 1 stays 1 and cost 2 becomes 3.
    /// </summary>
    public static readonly float Zoc = 1.5f;

    public static int[] GenCanMap(int[] costMap, int w, int h, int startX, int startY, int startPower) {
      return GenCanMapRaw(costMap, w, h, startX, startY, startPower, false);
    }

    public static int[] GenCanMapWalk(int[] costMap, int w, int h, int startX, int startY, int startPower) {
      return GenCanMapRaw(costMap, w, h, startX, startY, startPower, true);
    }


    /// <summary>
    /// Entries leave the list first in, first out, and a tile is expanded again whenever a larger
    /// remaining power reaches it, so the result holds the best power per tile. Example: with start
    /// power 5, a neighbour costing 2 stores 3, and a cost-1 tile beyond it stores 2.
    /// </summary>
    public static int[] GenCanMapRaw(int[] costMap, int w, int h, int startX, int startY, int startPower, bool useAwayCost) {
      int size = costMap.Length;
      int[] result = new int[size];
      Array.Fill(result, Blank);

      List<Vector3Int> list = new() {
        new Vector3Int(startX, startY, startPower)
      };

      int[] curTable = Game.Holder.StageLand.Lands;
      Dictionary<int, int> awayTable = Game.Holder.AppDataMap.GetLandDicInt("Away");

      // On a 10x10 map the cap is 4000 pops; reaching it returns the map as filled so far.
      int secMax = size * 4 * 10; // 地形毎の移動力増減値(Away)が　適当なので無限ループ防止
      for (int sec = 0; sec < secMax && list.Count > 0; sec++) {
        Vector3Int v = list[0];
        list.RemoveAt(0);

        int x = v[0];
        int y = v[1];
        int curCost = v[2];

        // An entry that does not beat the stored value adds nothing and is dropped. The start
        // entry passes whenever startPower is 0 or more, since Blank is -1.
        if (curCost > result[x + y * w]) {
          result[x + y * w] = curCost;
        }
        else {
          if (list.Count == 0) { break; }
          else { continue; }
        }

        for(int p = 0; p < 4; p++) {
          int x_ = x + s_xDirTable[p];
          int y_ = y + s_yDirTable[p];

          if (!Util.InRange(x_, y_ , 0, 0, w, h)) { continue; }

          int nextCost = costMap[x_ + y_ * w];
          if (nextCost >= Block) { continue; }

          // When walking, a step between land types that SquareCheck.CheckSame treats as different
          // adds the Away value of the land being left. awayTable must hold every land id on the
          // map, or the dictionary lookup throws.
          if (useAwayCost) {
            int curLand = curTable[x + y * w];
            int nextLand = curTable[x_ + y_ * w];
            if (!SquareCheck.CheckSame(curLand, nextLand)) {
              int away = awayTable[curLand];
              nextCost += away;
            }
          }

          int nextPower = curCost - nextCost;
          if (nextPower < 0) { continue; }

          // Queue only an improvement; stale duplicates may still wait in the list and are
          // filtered by the check at the top of the loop.
          if (nextPower > result[x_ + y_ * w]) {
            list.Add(new Vector3Int(x_, y_, nextPower));
          }
        }
      }

      return result;
    }

    public static void OutMap(int[] map) {
      int w = Holder.StageLand.MapW;
      int h = Holder.StageLand.MapH;
      OutMap(w,h,map);
    }

    /// <summary>
    /// Logs the map as right-aligned comma-separated columns, one row per y, reversed so the
    /// highest y prints first; map.Length must equal w*h.
    /// </summary>
    private static void OutMap(int w, int h, int[] map) {
      int maxLength = 0;
      string[] textEach = new string[map.Length];
      for (int i = 0; i < map.Length; i++) {
        textEach[i] = string.Format("{0}", map[i]);
        if(textEach[i].Length > maxLength) {
          maxLength = textEach[i].Length;
        }
      }

      string[] list = new string[h];
      Array.Fill(list, "");
      for(int i = 0; i < map.Length; i++) {
        list[i/w] += textEach[i].PadLeft(maxLength) + ",";
      }

      Array.Reverse(list);

      Debug.Log(string.Join("\n", list));
    }

    public static int[] GenCanRangeMap() {
      int idx = Holder.GetSelUnitIndex();
      string id = Holder.GetSelActionId();
      int range = Holder.GetResolveUnitAction(idx, id).Range;

      int x = Holder.GetUnitMapX( idx );
      int y = Holder.GetUnitMapY( idx );

      return GenCanActionMap(x, y, range);
    }

    public static int[] GenCanAreaMap() {
      int x = Holder.UserData.StageState.SelMapActionX;
      int y = Holder.UserData.StageState.SelMapActionY;

      return GenCanAreaMap(x, y);
    }

    public static int[] GenCanAreaMap(int centerX, int centerY) {
      int idx = Holder.GetSelUnitIndex();
      string id = Holder.GetSelActionId();
      int area = Holder.GetResolveUnitAction(idx, id).Area;

      return GenCanActionMap(centerX, centerY, area);
    }

    /// <summary>
    /// Every tile costs its ActionFar value, except the start tile and its in-bounds neighbours,
    /// which use ActionNear; then the flood runs with range as power. Example: range 3, near cost
    /// 1, far cost 2 leaves 2 on a neighbour and 0 one tile beyond. Both dictionaries must cover
    /// every land id.
    /// </summary>
    public static int[] GenCanActionMap(int startX, int startY, int range) {
      // 隣接と遠距離含めるか
      int[] cost = Holder.StageLand.Lands;

      int w = Holder.StageLand.MapW;
      int h = Holder.StageLand.MapH;

      AppDataMap appDataMap = Holder.AppDataMap;

      int size = cost.Length;

      Dictionary<int, int> dicNear = appDataMap.GetLandDicInt("ActionNear");
      Dictionary<int, int> dicFar = appDataMap.GetLandDicInt("ActionFar");

      int[] costAction = new int[size];
      for (int i = 0; i < size; i++) {
        int curNum = cost[i];
        costAction[i] = dicFar[curNum];
      }

      int startNum = cost[startX + startY * w];
      costAction[startX + startY * w] = dicNear[startNum];

      for (int i = 0; i < 4; i++) {
        int dirX = startX + s_xDirTable[i];
        int dirY = startY + s_yDirTable[i];

        if (Util.InRange(dirX, dirY, 0, 0, w, h)) {
          int curNum = cost[dirX + dirY * w];
          costAction[dirX + dirY * w] = dicNear[curNum];
        }
      }

      int powerWalk = range;

      int[] can = GenCanMap(costAction, w, h, startX, startY, powerWalk);

      return can;
    }

    /// <summary>
    /// Terrain costs come from the Walk or Fly table, and land ids missing from it cost 0. Every
    /// tile on or next to another player's unit is scaled by Zoc unless blocked or negative. Fliers
    /// then use the plain flood, and walkers use the flood that adds Away costs.
    /// </summary>
    public static int[] GenCanMoveMap(int startX, int startY, string moveType, int move, int player) {
      int[] cost = Holder.StageLand.Lands;

      int w = Holder.StageLand.MapW;
      int h = Holder.StageLand.MapH;

      AppDataMap appDataMap = Holder.AppDataMap;

      int size = cost.Length;

      Dictionary<int, int> dic = new();
      if (moveType == AppDataUnitItem.MoveTypeWalk) {
        dic = appDataMap.GetLandDicInt("Walk");
      }
      if (moveType == AppDataUnitItem.MoveTypeFly) {
        dic = appDataMap.GetLandDicInt("Fly");
      }

      int[] costMove = new int[size];
      for (int i = 0; i < size; i++) {
        int curNum = cost[i];
        if (dic.ContainsKey(curNum)) {
          costMove[i] = dic[curNum];
        }
      }

      // Only walkers treat other players' units as walls; fliers may cross those tiles but still
      // pay the Zoc increase.
      if (moveType == AppDataUnitItem.MoveTypeWalk) {
        for (int i = 0; i < Holder.GetUserUnitLen(); i++) {
          if (Holder.GetUnitPlayer(i) != player) {
            int dX = Holder.GetUnitMapX(i);
            int dY = Holder.GetUnitMapY(i);
            costMove[dX + dY * w] = Block;
          }
        }
      }

      float[] modTable = new float[size];
      Array.Fill(modTable, 1.0f);

      for (int i = 0; i < Holder.GetUserUnitLen(); i++) {
        if (Holder.GetUnitPlayer(i) != player) {
          int dX = Holder.GetUnitMapX(i);
          int dY = Holder.GetUnitMapY(i);

          modTable[dX + dY * w] = Zoc;

          for (int p = 0; p < 4; p++) {
            int x = dX + s_xDirTable[p];
            int y = dY + s_yDirTable[p];

            if (!Util.InRange(x, y, 0, 0, w, h)) { continue; }

            modTable[x + y * w] = Zoc;
          }
        }

      }

      for (int i = 0; i < size; i++) {
        if (costMove[i] != Block && costMove[i] >= 0) {
          costMove[i] = (int)(costMove[i] * modTable[i]);
        }
      }

      int powerMove = move;

      int[] can = (moveType == AppDataUnitItem.MoveTypeFly)
        ? GenCanMap(costMove, w, h, startX, startY, powerMove)
        : GenCanMapWalk(costMove, w, h, startX, startY, powerMove);

      return can;
    }    
    /// <summary>
    /// Same terrain costs and flood as GenCanMoveMap, but with no unit blocking and no Zoc scaling,
    /// so other units are ignored.
    /// </summary>
    public static int[] GenMoveMap(int startX, int startY, string moveType, int move, int player) {
      int[] cost = Holder.StageLand.Lands;

      int w = Holder.StageLand.MapW;
      int h = Holder.StageLand.MapH;

      AppDataMap appDataMap = Holder.AppDataMap;

      int size = cost.Length;

      Dictionary<int, int> dic = new();
      if (moveType == AppDataUnitItem.MoveTypeWalk) {
        dic = appDataMap.GetLandDicInt("Walk");
      }
      if (moveType == AppDataUnitItem.MoveTypeFly) {
        dic = appDataMap.GetLandDicInt("Fly");
      }

      int[] costMove = new int[size];
      for (int i = 0; i < size; i++) {
        int curNum = cost[i];
        if (dic.ContainsKey(curNum)) {
          costMove[i] = dic[curNum];
        }
      }

      int powerMove = move;
      int[] can = (moveType == AppDataUnitItem.MoveTypeFly)
        ? GenCanMap(costMove, w, h, startX, startY, powerMove)
        : GenCanMapWalk(costMove, w, h, startX, startY, powerMove);

      return can;
    }

    public static int[] GenSelUnitCanMoveMap() {
      int idx = Holder.GetSelUnitIndex();
      int startX = Holder.GetUnitMapX(idx);
      int startY = Holder.GetUnitMapY(idx);
      string moveType = Holder.GetResolveUnitMoveType(idx);
      int move = Holder.GetResolveUnitMove(idx);

      int player = Holder.UserData.StageState.Player;

      return GenCanMoveMap(startX, startY, moveType, move, player);

    }

    /// <summary>
    /// Returns a copy in which the tile of every unit except the selected one is Blank, so those
    /// tiles drop out as candidates; the input map is left unchanged.
    /// </summary>
    public static int[] DeselectOtherUnit(int[] map) {
      int[] result = new int[map.Length];
      map.CopyTo(result, 0);

      int w = Holder.StageLand.MapW;

      int idxSel = Holder.GetSelUnitIndex();

      int size = Holder.GetUserUnitLen();
      for(int i = 0; i < size; i++) {
        if (i == idxSel) { continue; }

        UserDataStageUnitItem unit = Holder.GetUserUnit(i);
        int x = unit.MapX;
        int y = unit.MapY;
        result[x + y * w] = Blank;
      }

      return result;
    }

    public static int[] DeselectAllUnit(int[] map) {
      int[] result = new int[map.Length];
      map.CopyTo(result, 0);

      int w = Holder.StageLand.MapW;

      int size = Holder.GetUserUnitLen();
      for (int i = 0; i < size; i++) {
        UserDataStageUnitItem unit = Holder.GetUserUnit(i);
        int x = unit.MapX;
        int y = unit.MapY;
        result[x + y * w] = Blank;
      }

      return result;
    }

    /// <summary>
    /// Reached tiles become (i % w, i / w), in index order.
    /// </summary>
    public static List<Vector2Int> GenCanMapList(int[] canMap) {
      List<Vector2Int> result = new();
      int w = Holder.StageLand.MapW;

      for (int i = 0; i < canMap.Length; i++) {
        if(canMap[i] == Blank) { continue; }

        result.Add(new Vector2Int(i % w, i / w));
      }

      return result;
    }


    /// <summary>
    /// From the given tile, steps each time to the neighbour holding the largest value above the
    /// current one, which climbs toward where the flood began, and then reverses the list so the
    /// route ends at the given tile. Equal neighbours keep the first found in table order, and the
    /// walk is capped at map.Length steps.
    /// </summary>
    public static List<Vector2Int> GenRoute(int[] map, int startX, int startY) {
      int w = Holder.StageLand.MapW;
      int h = Holder.StageLand.MapH;

       int x = startX;
       int y = startY;
       int now = map[x + y * w];

      List<Vector2Int> nodeRouteList = new List<Vector2Int>();

      int num = map.Length;
      for (int c = 0; c < num; c++) {
          nodeRouteList.Add(new Vector2Int(x, y));

        int maxX = Blank;
        int maxY = Blank;
        int maxN = Blank;

        for (int i = 0; i < 4; i++) {
            int x_ = x + s_xDirTable[i];
            int y_ = y + s_yDirTable[i];
          if (!Util.InRange(x_, y_, 0, 0, w, h)) { continue; }

          int next = map[x_ + y_ * w];
          if(next <= now) { continue; }
          if(next <= maxN) { continue; }

          maxN = next;
          maxX = x_;
          maxY = y_;
        }

        if(maxN == Blank) { break; }

        x = maxX;
        y = maxY;
        now = maxN;
      }

      nodeRouteList.Reverse();

      return nodeRouteList;
    }

  }
}
