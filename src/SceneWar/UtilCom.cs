/*
 * Provides helpers for the computer player's placement and targeting on the grid. Distances are
 * Manhattan, cells are flat indices x + y*MapW, and value maps treat negative entries as invalid
 * and non-negative ones as power values. NormalizeMap rescales a map to 0..NormalizeBase, and
 * ReverseMap inverts it. The GetPosMap_* methods build a normalized move map outward from one
 * point: the current cell, the patrol cell, or a formation slot beside a parent unit. The
 * SearchTarget_* methods choose an enemy that can be brought within action range. GetTargetMap
 * turns that enemy into a normalized move map centered on the best attack cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalroTix;
using EllaVik;
using Game;

namespace SceneWar
{
 public class UtilCom {
  /// <summary>
  /// Serves as an effectively unlimited move budget, and GetMinPower starts its search one above
  /// it.
  /// </summary>
  static readonly public int PowerMax = 1000000000;
  /// <summary>
  /// Top of the normalized scale: NormalizeMap sends the smallest non-negative entry to 0 and the
  /// largest to this value.
  /// </summary>
  static readonly public int NormalizeBase = 10000;

  /// <summary>
  /// Returns, in index order, the units owned by player that lie within Manhattan distance search
  /// of unitIndex, leaving out unitIndex itself.
  /// </summary>
  static public List<int> FindUnitIndexInSearch(int unitIndex, int search, int player) {
   var result = new List<int>();

   int x = Holder.GetUnitMapX(unitIndex);
   int y = Holder.GetUnitMapY(unitIndex);

   for(int i=0; i<Holder.GetUserUnitLen(); i++) {
    if (i != unitIndex) {
     if (Holder.GetUnitPlayer(i) == player) {
      int x1 = Holder.GetUnitMapX(i);
      int y1 = Holder.GetUnitMapY(i);
      if (GetDistance(x, y, x1, y1) <= search) {
       result.Add(i);
      }
     }
    }
   }
   return result;
  }
  static public int GetDistance(int x0, int y0, int x1, int y1) {
   return Math.Abs(x0 - x1) + Math.Abs(y0 - y1);
  }
  static public Vector2Int GetAveragePos(List<int> unitIndexList) {
   var result = new Vector2Int(0,0);
   foreach(var unitIndex in unitIndexList) {
    result.x += Holder.GetUnitMapX(unitIndex);
    result.y += Holder.GetUnitMapY(unitIndex);
   }
   // Rounds the mean half away from zero; e.g. x positions 1 and 2 average 1.5 and give 2.
   result.x = (int)Math.Round(1f*result.x / unitIndexList.Count, MidpointRounding.AwayFromZero);
   result.y = (int)Math.Round(1f*result.y / unitIndexList.Count, MidpointRounding.AwayFromZero);
   return result;
  }

  /// <summary>
  /// Lists as (x, y) the cells that are non-negative in both maps, using MapW to split the index.
  /// Maps of different length give an empty list.
  /// </summary>
  static public List<Vector2Int> GetOverlapValidPos(int[] map0, int[] map1) {
   var result = new List<Vector2Int>();

   int w = Holder.StageLand.MapW;
   if (map0.Length != map1.Length) {
    return result;
   }
   for(int i=0; i<map0.Length; i++) {
    if (0 <= map0[i]) {
     if (0 <= map1[i]) {
      result.Add(new Vector2Int(i%w, i/w));
     }
    }
   }
   return result;
  }
  /// <summary>
  /// Example: entries 5, 10, 15 and -1 give min 5, max 15 and rate 10, so the results are 0, 5000,
  /// 10000 and -1. If all valid entries are equal, rate is 0 and each valid cell becomes 0.
  /// </summary>
  static public int[] NormalizeMap(int[] map) {
   int mapLen = map.Length;
   var res = new int[mapLen];
   int max = GetMaxPower(map);
   int min = GetMinPower(map);
   int rate = max-min;
   for(int i=0; i<mapLen; i++) {
    if (map[i] < 0) {
     res[i] = map[i];
    } else {
     int pass = map[i] - min;
     // Integer division truncates, so results fall on whole steps of the 0..NormalizeBase scale.
     res[i] = 0 < rate ? (NormalizeBase * pass / rate) : 0;
    }
   }
   return res;
  }
  /// <summary>
  /// Starts at 0, so a map with no positive entry returns 0.
  /// </summary>
  static public int GetMaxPower(int[] map) {
   int max = 0;
   for(int i=0; i<map.Length; i++) {
    if (max < map[i]) {
     max = map[i];
    }
   }
   return max;
  }
  /// <summary>
  /// Skips negative entries and returns PowerMax+1 when no entry is non-negative.
  /// </summary>
  static public int GetMinPower(int[] map) {
   int min = PowerMax + 1;
   for(int i=0; i<map.Length; i++) {
    if (0 <= map[i]) {
     if (map[i] < min) {
      min = map[i];
     }
    }
   }
   return min;
  }
  /// <summary>
  /// Flips valid entries about the map maximum, e.g. 0, 3 and 5 become 5, 2 and 0. Negative entries
  /// are kept.
  /// </summary>
  static public int[] ReverseMap(int[] map) {
   int mapLen = map.Length;
   var res = new int[mapLen];
   int max = GetMaxPower(map);
   for(int i=0; i<mapLen; i++) {
    if (map[i] < 0) {
     res[i] = map[i];
    } else {
     res[i] = max - map[i];
    }
   }
   return res;
  }

  static public Vector2Int CloneVector2Int(Vector2Int vec) {
   var res = new Vector2Int(vec.x, vec.y);
   return res;
  }
  /// <summary>
  /// Holds the eight compass offsets counterclockwise from +x, listed twice so that i+2, i+4 and
  /// i+6 stay in bounds for a match among the first eight.
  /// </summary>
  static readonly private Vector2Int[] s_formationLayout = {
    new Vector2Int( 1, 0),
    new Vector2Int( 1, 1),
    new Vector2Int( 0, 1),
    new Vector2Int(-1, 1),
    new Vector2Int(-1, 0),
    new Vector2Int(-1,-1),
    new Vector2Int( 0,-1),
    new Vector2Int( 1,-1),
    new Vector2Int( 1, 0),
    new Vector2Int( 1, 1),
    new Vector2Int( 0, 1),
    new Vector2Int(-1, 1),
    new Vector2Int(-1, 0),
    new Vector2Int(-1,-1),
    new Vector2Int( 0,-1),
    new Vector2Int( 1,-1),
  };
  static public Formation GetFormation(int parentX, int parentY, int enemyX, int enemyY) {
   var formation = new Formation(parentX, parentY);
   var action = new Vector2Int(parentX, parentY);

   int mapW = Holder.StageLand.MapW;
   int mapH = Holder.StageLand.MapH;

   // Atan2 takes dx first, so 0 degrees points along +y and 90 along +x; e.g. an enemy two cells
   // to the right gives 90 and picks (1,0). An enemy on the parent's own cell gives 0 and faces
   // (0,1).
   double deg = Math.Atan2(1f*(enemyX - parentX), 1f*(enemyY - parentY)) * 180 / Math.PI;

   if (deg < - 157.5) {
    action = new Vector2Int( 0,-1);
   }
   else if (deg < - 112.5) {
    action = new Vector2Int(-1,-1);
   }
   else if (deg < - 67.5) {
    action = new Vector2Int(-1, 0);
   }
   else if (deg < - 22.5) {
    action = new Vector2Int(-1, 1);
   }
   else if (deg < 22.5) {
    action = new Vector2Int( 0, 1);
   }
   else if (deg < 67.5) {
    action = new Vector2Int( 1, 1);
   }
   else if (deg < 112.5) {
    action = new Vector2Int( 1, 0);
   }
   else if (deg < 157.5) {
    action = new Vector2Int( 1,-1);
   }
   else if (deg < 202.5) {
    action = new Vector2Int( 0,-1);
   }
   // Left, back and right sit 2, 4 and 6 ring steps after front, i.e. 90, 180 and 270 degrees
   // counterclockwise.
   for(int i=0; i<s_formationLayout.Length; i++) {
    if (action == s_formationLayout[i]) {
     formation.Front = CloneVector2Int(s_formationLayout[i]);
     formation.Left  = CloneVector2Int(s_formationLayout[i+2]);
     formation.Back  = CloneVector2Int(s_formationLayout[i+4]);
     formation.Right = CloneVector2Int(s_formationLayout[i+6]);
     break;
    }
   }
   // Offsets become absolute cells clamped to the map, so near an edge a slot can fall on the
   // parent's own cell.
   formation.Front.x = Util.MinMax(0, parentX + formation.Front.x, mapW-1);
   formation.Front.y = Util.MinMax(0, parentY + formation.Front.y, mapH-1);
   formation.Left.x  = Util.MinMax(0, parentX + formation.Left.x , mapW-1);
   formation.Left.y  = Util.MinMax(0, parentY + formation.Left.y , mapH-1);
   formation.Back.x  = Util.MinMax(0, parentX + formation.Back.x , mapW-1);
   formation.Back.y  = Util.MinMax(0, parentY + formation.Back.y , mapH-1);
   formation.Right.x = Util.MinMax(0, parentX + formation.Right.x, mapW-1);
   formation.Right.y = Util.MinMax(0, parentY + formation.Right.y, mapH-1);
   return formation;
  }
  /// <summary>
  /// Four slot cells around a parent unit, each starting at the parent position.
  /// </summary>
  public class Formation {
   public Vector2Int Front;
   public Vector2Int Back;
   public Vector2Int Right;
   public Vector2Int Left;
   public Formation(int parentX, int parentY) {
    Front = new Vector2Int(parentX, parentY);
    Back  = new Vector2Int(parentX, parentY);
    Right = new Vector2Int(parentX, parentY);
    Left  = new Vector2Int(parentX, parentY);
   }
  }
  /// <summary>
  /// Move map from the selected unit's current cell within its own move value, passed through
  /// DeselectOtherUnit and then normalized.
  /// </summary>
  static public int[] GetPosMap_CurrentPos() {
   int unitIndex = Holder.GetSelUnitIndex();
   string moveType = Holder.GetResolveUnitMoveType(unitIndex);
   int move = Holder.GetResolveUnitMove(unitIndex);
   int player = Holder.GetUnitPlayer(unitIndex);
   int unitX = Holder.GetUnitMapX(unitIndex);
   int unitY = Holder.GetUnitMapY(unitIndex);
   var mapMove = UtilMap.GenCanMoveMap(unitX, unitY, moveType, move, player);
   mapMove = UtilMap.DeselectOtherUnit(mapMove);
   mapMove = NormalizeMap(mapMove);
   return mapMove;
  }
  /// <summary>
  /// Like GetPosMap_CurrentPos, but built from the unit's patrol cell with GenMoveMap and a
  /// PowerMax budget.
  /// </summary>
  static public int[] GetPosMap_PatrolPos() {
   int unitIndex = Holder.GetSelUnitIndex();
   string moveType = Holder.GetResolveUnitMoveType(unitIndex);
   int player = Holder.GetUnitPlayer(unitIndex);
   var comPatrolPos = Holder.GetUnitComPatrolPos(unitIndex);
   var mapMove = UtilMap.GenMoveMap(comPatrolPos.x, comPatrolPos.y, moveType, PowerMax, player);
   mapMove = UtilMap.DeselectOtherUnit(mapMove);
   mapMove = NormalizeMap(mapMove);
   return mapMove;
  }
  /// <summary>
  /// Averages the enemies within the parent's search distance of the parent, builds a formation
  /// facing that point, and lets the unit's position type pick the slot. With no enemies in range
  /// the front faces +y. A position type matching none of the four keeps the parent's cell. The map
  /// is then built from that cell.
  /// </summary>
  static public int[] GetPosMap_ParentPos() {
   int unitIndex = Holder.GetSelUnitIndex();
   string moveType = Holder.GetResolveUnitMoveType(unitIndex);
   int player = Holder.GetUnitPlayer(unitIndex);
   int parentIndex = Holder.FindUnitIndexFromMapId(Holder.GetUnitComParent(unitIndex));
   int enemyPlayer = Holder.GetUnitEnemyPlayer(unitIndex);
   int search = Holder.GetUnitComSearch(parentIndex);
   int parentX = Holder.GetUnitMapX(parentIndex);
   int parentY = Holder.GetUnitMapY(parentIndex);
   var inSearchList = UtilCom.FindUnitIndexInSearch(parentIndex, search, enemyPlayer);
   var enemyPos = new Vector2Int(parentX, parentY);
   if (0 < inSearchList.Count) {
    enemyPos = UtilCom.GetAveragePos(inSearchList);
   }
   var form = UtilCom.GetFormation(parentX, parentY, enemyPos.x, enemyPos.y);
   var moveEndPos = new Vector2Int(parentX, parentY);
   string posType = Holder.GetUnitComPosType(unitIndex);
   if (posType == AppDataStageUnitItem.PosTypeFront) {
    moveEndPos = form.Front;
   }
   if (posType == AppDataStageUnitItem.PosTypeLeft) {
    moveEndPos = form.Left;
   }
   if (posType == AppDataStageUnitItem.PosTypeBack) {
    moveEndPos = form.Back;
   }
   if (posType == AppDataStageUnitItem.PosTypeRight) {
    moveEndPos = form.Right;
   }
   var mapMove = UtilMap.GenCanMoveMap(moveEndPos.x, moveEndPos.y, moveType, PowerMax, player);
   mapMove = UtilMap.DeselectOtherUnit(mapMove);
   mapMove = NormalizeMap(mapMove);
   return mapMove;
  }

  /// <summary>
  /// Marks every cell reachable from the selected unit with a PowerMax budget. It is left
  /// unnormalized, so the raw values stay.
  /// </summary>
  static public int[] GenMapCanMoveMaxPos() {
   int unitIndex = Holder.GetSelUnitIndex();
   int unitX = Holder.GetUnitMapX(unitIndex);
   int unitY = Holder.GetUnitMapY(unitIndex);
   string moveType = Holder.GetResolveUnitMoveType(unitIndex);
   int player = Holder.GetUnitPlayer(unitIndex);
   var mapCanMoveMaxPos = UtilMap.GenCanMoveMap(unitX, unitY, moveType, PowerMax, player);
   mapCanMoveMaxPos = UtilMap.DeselectOtherUnit(mapCanMoveMaxPos);
   return mapCanMoveMaxPos;
  }
  /// <summary>
  /// Picks the leader nearest the selected unit, among leaders whose action range around them
  /// overlaps the unit's reachable cells. Ties keep the earlier entry, and -1 means none qualified.
  /// </summary>
  static public int SearchTarget_Leader(List<int> unitInSearchList, int[] mapCanMoveMaxPos) {
   int targetUnitIndex = -1;
   int unitIndex = Holder.GetSelUnitIndex();
   int unitX = Holder.GetUnitMapX(unitIndex);
   int unitY = Holder.GetUnitMapY(unitIndex);
   int minDistance = 999999;
   string selActionId = Holder.GetSelActionId();
   var action = Holder.GetNonResolveUnitAction(unitIndex, selActionId);
   int range = action.Range;
   foreach(int enemyUnitIndex in unitInSearchList) {
    if (Holder.GetResolveUnitIsLeader(enemyUnitIndex)) {
     int eneX = Holder.GetUnitMapX(enemyUnitIndex);
     int eneY = Holder.GetUnitMapY(enemyUnitIndex);
     int[] mapCanActionCurPos = UtilMap.GenCanActionMap(eneX, eneY, range);
     var overlap = GetOverlapValidPos(mapCanMoveMaxPos, mapCanActionCurPos);
     if (0 < overlap.Count) {
      int dis = GetDistance(unitX, unitY, eneX, eneY);
      if (dis < minDistance) {
       minDistance = dis;
       targetUnitIndex = enemyUnitIndex;
      }
     }
    }
   }
   return targetUnitIndex;
  }
  /// <summary>
  /// First looks for the lowest-HP enemy reachable through this turn's move map. If none qualifies,
  /// it repeats the search over the full reachable map. Ties keep the first found, and -1 is
  /// returned when both passes fail.
  /// </summary>
  static public int SearchTarget_MinHp(List<int> unitInSearchList, int[] mapCanMove, int[] mapCanMoveMaxPos) {
   int targetUnitIndex = -1;
   int minHp = 999999;
   int unitIndex = Holder.GetSelUnitIndex();
   string selActionId = Holder.GetSelActionId();
   var action = Holder.GetNonResolveUnitAction(unitIndex, selActionId);
   int range = action.Range;
   foreach(int enemyUnitIndex in unitInSearchList) {
    int eneX = Holder.GetUnitMapX(enemyUnitIndex);
    int eneY = Holder.GetUnitMapY(enemyUnitIndex);
    int[] mapCanActionCurPos = UtilMap.GenCanActionMap(eneX, eneY, range);
    var overlap = GetOverlapValidPos(mapCanMove, mapCanActionCurPos);
    if (0 < overlap.Count) {
     int hp = Holder.GetUnitHp(enemyUnitIndex);
     if (hp < minHp) {
      minHp = hp;
      targetUnitIndex = enemyUnitIndex;
     }
    }
   }
   if (targetUnitIndex == -1) {
    minHp = 999999;
    foreach(int enemyUnitIndex in unitInSearchList) {
     int eneX = Holder.GetUnitMapX(enemyUnitIndex);
     int eneY = Holder.GetUnitMapY(enemyUnitIndex);
     int[] mapCanActionCurPos = UtilMap.GenCanActionMap(eneX, eneY, range);
     var overlap = GetOverlapValidPos(mapCanMoveMaxPos, mapCanActionCurPos);
     if (0 < overlap.Count) {
      int hp = Holder.GetUnitHp(enemyUnitIndex);
      if (hp < minHp) {
       minHp = hp;
       targetUnitIndex = enemyUnitIndex;
      }
     }
    }
   }
   return targetUnitIndex;
  }
  /// <summary>
  /// Picks the enemy nearest the selected unit among those the full reachable map can bring within
  /// action range. The tie and -1 rules match SearchTarget_Leader.
  /// </summary>
  static public int SearchTarget_Near(List<int> unitInSearchList, int[] mapCanMoveMaxPos) {
   int targetUnitIndex = -1;
   int unitIndex = Holder.GetSelUnitIndex();
   int unitX = Holder.GetUnitMapX(unitIndex);
   int unitY = Holder.GetUnitMapY(unitIndex);
   int minDistance = 999999;
   string selActionId = Holder.GetSelActionId();
   var action = Holder.GetNonResolveUnitAction(unitIndex, selActionId);
   int range = action.Range;
   foreach(int enemyUnitIndex in unitInSearchList) {
    int eneX = Holder.GetUnitMapX(enemyUnitIndex);
    int eneY = Holder.GetUnitMapY(enemyUnitIndex);
    int[] mapCanActionCurPos = UtilMap.GenCanActionMap(eneX, eneY, range);
    var overlap = GetOverlapValidPos(mapCanMoveMaxPos, mapCanActionCurPos);
    if (0 < overlap.Count) {
     int dis = GetDistance(unitX, unitY, eneX, eneY);
     if (dis < minDistance) {
      minDistance = dis;
      targetUnitIndex = enemyUnitIndex;
     }
    }
   }
   return targetUnitIndex;
  }
  /// <summary>
  /// Builds the target's action-range map and reverses it, so the lowest original values rank
  /// highest. The best overlap cell with the unit's reachable map becomes the center of the
  /// returned normalized move map.
  /// </summary>
  static public int[] GetTargetMap(int targetUnitIndex, int[] mapCanMoveMaxPos) {
   int mapW = Holder.StageLand.MapW;
   int unitIndex = Holder.GetSelUnitIndex();
   int unitX = Holder.GetUnitMapX(unitIndex);
   int unitY = Holder.GetUnitMapY(unitIndex);
   string moveType = Holder.GetResolveUnitMoveType(unitIndex);
   int player = Holder.GetUnitPlayer(unitIndex);
   string selActionId = Holder.GetSelActionId();
   var action = Holder.GetNonResolveUnitAction(unitIndex, selActionId);
   int range = action.Range;
   int eneX = Holder.GetUnitMapX(targetUnitIndex);
   int eneY = Holder.GetUnitMapY(targetUnitIndex);
   int[] mapCanActionCurPos = UtilMap.GenCanActionMap(eneX, eneY, range); // 行動可能範囲
   mapCanActionCurPos = ReverseMap(mapCanActionCurPos);
   var overlap = GetOverlapValidPos(mapCanMoveMaxPos, mapCanActionCurPos);  // 敵の行動可能範囲 と コンピュータの移動可能範囲 が重なる場所
   int maxPower = -1;
   int minDis   = PowerMax;
   int resX = -1;
   int resY = -1;
   foreach(var v in overlap) {
    int power = mapCanActionCurPos[v.x+v.y*mapW];
    // A higher value always wins; at an equal value the distance decides, and among equal cells
    // the last one in the overlap wins. If the overlap is empty, resX and resY stay -1.
    if (maxPower <= power) {
     int dis = GetDistance(unitX, unitY, v.x, v.y);
     if (maxPower < power || dis <= minDis) {
      maxPower = power;
      minDis = dis;
      resX = v.x;
      resY = v.y;
     }
    }
   }
   int[] result = UtilMap.GenCanMoveMap(resX, resY, moveType, PowerMax, player);
   result = UtilMap.DeselectOtherUnit(result);
   result = NormalizeMap(result);
   return result;
  }
 }
}
