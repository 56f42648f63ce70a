/*
 * Chooses where the selected computer-controlled unit acts and where it moves, reading all unit
 * and map state through Holder. SelMapAction scores every cell the action can be centred on, using
 * GetAreaInfoList and GetAreaInfo. It then picks one cell by the unit's target setting: leader,
 * lowest HP or nearest. SelMapMove builds a weight map toward the unit's own goal (current
 * position, patrol or parent). When a target is found it may instead use a weight map toward that
 * target, chosen by a random roll against the fix rate. It then returns the movable cell with the
 * highest weight. Both public methods return (-1,-1) when no cell qualifies.
 */
using System;
using System.Collections.Generic;
using Game;
using UnityEngine;

namespace SceneWar
{
    // アルゴリズム.
    public class AlgoCom
    {
        // 位置のみ.
        private class AreaInfo
        {
            /// <summary>
            /// Centre cell of the candidate action area.
            /// </summary>
            public Vector2Int Pos;
            /// <summary>
            /// Number of units in the area that belong to the player the selected unit is hostile
            /// to.
            /// </summary>
            public int TargetUnitCount;
            /// <summary>
            /// Number of units in the area whose player differs from that target player.
            /// </summary>
            public int RevUnitCount;
            /// <summary>
            /// Becomes true once any target unit in the area resolves as a leader, and then stays
            /// true.
            /// </summary>
            public bool TargetExistLeader;
            /// <summary>
            /// 999999 acts as "none yet"; it stays there when the area holds no target, and every
            /// selector skips such areas.
            /// </summary>
            public int TargetHpMin = 999999;
            public int TargetDistance = 999999;
        }

        // マップのアクション選択.
        public static Vector2Int SelMapAction()
        {
            // The range map lists every cell the action can be centred on; each becomes one
            // AreaInfo.
            var areaInfoList = GetAreaInfoList(UtilMap.GenCanMapList(UtilMap.GenCanRangeMap()));

            // All three candidates are computed whatever the setting, so the leader choice can
            // fall back to the min-HP result.
            var posLeader = SelMapAction_Leader(areaInfoList);
            var posMinHp = SelMapAction_MinHp(areaInfoList);
            var posNear = SelMapAction_Near(areaInfoList);
            // Stays (-1,-1) when the target setting matches none of the three constants.
            Vector2Int result = new Vector2Int(-1, -1);
            string unitComTarget = Holder.GetUnitComTarget(Holder.GetSelUnitIndex());
            if (unitComTarget == AppDataStageUnitItem.TargetLeader)
            {
                // No area holds a leader, so the lowest-HP area is used, which may itself be
                // (-1,-1).
                if (posLeader != new Vector2Int(-1, -1))
                {
                    result = posLeader;
                }
                else
                {
                    result = posMinHp;
                }
            }
            else if (unitComTarget == AppDataStageUnitItem.TargetMinHp)
            {
                result = posMinHp;
            }
            else if (unitComTarget == AppDataStageUnitItem.TargetNear)
            {
                result = posNear;
            }

            return result;
        }

        // リーダーを狙うアクション対象座標.
        private static Vector2Int SelMapAction_Leader(List<AreaInfo> areaInfoList)
        {
            var result = new Vector2Int(-1, -1);
            // Starting at 0 lets the first area that holds targets pass the count check.
            int maxTargetUnitCount = 0;
            int minTargetHpMin = 999999;
            int minRevUnitCount = 999999;

            foreach (var areaInfo in areaInfoList)
            {
                if (areaInfo.TargetUnitCount == 0)
                {
                    continue;
                }
                if (!areaInfo.TargetExistLeader)
                {
                    continue;
                }
                // Areas with as many targets as the best so far, or more, go on; equal counts and
                // equal HP values are not skipped.
                if (areaInfo.TargetUnitCount < maxTargetUnitCount)
                {
                    continue;
                }
                if (areaInfo.TargetHpMin > minTargetHpMin)
                {
                    continue;
                }

                // A passing area only replaces the best when it has no non-target units or fewer
                // than the best. For example, the first area (2 targets, HP 30, 1 non-target) is
                // taken because 1 < 999999. A later area (2 targets, HP 20, 1 non-target) is not
                // taken, because 1 < 1 is false.
                if (areaInfo.RevUnitCount == 0 ||
                    areaInfo.RevUnitCount < minRevUnitCount)
                {
                    result = areaInfo.Pos;
                    maxTargetUnitCount = areaInfo.TargetUnitCount;
                    minTargetHpMin = areaInfo.TargetHpMin;
                    minRevUnitCount = areaInfo.RevUnitCount;
                }
            }
            return result;
        }

        // 最小HPを狙うアクション対象座標.
        private static Vector2Int SelMapAction_MinHp(List<AreaInfo> areaInfoList)
        {
            var result = new Vector2Int(-1, -1);
            int minTargetHpMin = 999999;
            int minRevUnitCount = 999999;

            foreach (var areaInfo in areaInfoList)
            {
                if (areaInfo.TargetUnitCount == 0)
                {
                    continue;
                }
                // HP must be strictly lower than the best, so with equal HP the area met first
                // keeps its place.
                if (areaInfo.TargetHpMin >= minTargetHpMin)
                {
                    continue;
                }

                // Same rule on non-target units as the leader selection: zero, or fewer than the
                // current best, is required to take the area.
                if (areaInfo.RevUnitCount == 0 ||
                    areaInfo.RevUnitCount < minRevUnitCount)
                {
                    result = areaInfo.Pos;
                    minTargetHpMin = areaInfo.TargetHpMin;
                    minRevUnitCount = areaInfo.RevUnitCount;
                }
            }
            return result;
        }

        // 一番近い対象を狙うアクション対象座標.
        private static Vector2Int SelMapAction_Near(List<AreaInfo> areaInfoList)
        {
            var result = new Vector2Int(-1, -1);
            int minTargetDistance = 999999;
            int minTargetHpMin = 999999;
            int minRevUnitCount = 999999;

            foreach (var areaInfo in areaInfoList)
            {
                if (areaInfo.TargetUnitCount == 0)
                {
                    continue;
                }
                // A strictly closer area always wins; at an equal distance a lower or equal HP is
                // needed, and the non-target count then decides.
                if (areaInfo.TargetDistance > minTargetDistance)
                {
                    continue;
                }
                if (areaInfo.TargetDistance == minTargetDistance && areaInfo.TargetHpMin > minTargetHpMin)
                {
                    continue;
                }

                // A strictly closer area is taken whatever its non-target count; an equally close
                // one needs zero non-targets or fewer than the best.
                if (areaInfo.TargetDistance < minTargetDistance ||
                    areaInfo.RevUnitCount == 0 ||
                    areaInfo.RevUnitCount < minRevUnitCount)
                {
                    result = areaInfo.Pos;
                    minTargetDistance = areaInfo.TargetDistance;
                    minTargetHpMin = areaInfo.TargetHpMin;
                    minRevUnitCount = areaInfo.RevUnitCount;
                }
            }
            return result;
        }

        /// <summary>
        /// The acting unit's position and enemy player are read once and passed to GetAreaInfo for
        /// each candidate cell.
        /// </summary>
        private static List<AreaInfo> GetAreaInfoList(List<Vector2Int> canRangePosList)
        {
            int selUnitIndex = Holder.GetSelUnitIndex();
            int mapX = Holder.GetUnitMapX(selUnitIndex);
            int mapY = Holder.GetUnitMapY(selUnitIndex);
            int targetPlayer = Holder.GetUnitEnemyPlayer(selUnitIndex);

            var result = new List<AreaInfo>();
            foreach (var pos in canRangePosList)
            {
                var info = GetAreaInfo(pos, targetPlayer, mapX, mapY);
                result.Add(info);
            }
            return result;
        }

        // この座標を中心とした攻撃ができたらどうなるのかを調べる.
        private static AreaInfo GetAreaInfo(Vector2Int pos, int targetPlayer, int mapX, int mapY)
        {
            var result = new AreaInfo();
            result.Pos = pos;

            // Cells covered when the action is centred on pos; every unit standing on them is
            // counted.
            var mapUsage = UtilMap.GenCanAreaMap(pos.x, pos.y);
            var mapUsageList = UtilMap.GenCanMapList(mapUsage);
            foreach (var mapPos in mapUsageList)
            {
                // -1 means no unit stands on that cell.
                int unitIndex = Holder.FindUnitIndexFromMapPos(mapPos.x, mapPos.y);
                if (unitIndex == -1)
                {
                    continue;
                }

                // 攻撃対象なら情報をとる.
                if (Holder.GetUnitPlayer(unitIndex) != targetPlayer)
                {
                    // Any unit not owned by the target player lands here, whichever player it
                    // belongs to.
                    result.RevUnitCount++;
                    continue;
                }

                result.TargetUnitCount++;
                result.TargetExistLeader = result.TargetExistLeader || Holder.GetResolveUnitIsLeader(unitIndex);
                int targetHp = Holder.GetUnitHp(unitIndex);
                if (targetHp < result.TargetHpMin)
                {
                    result.TargetHpMin = targetHp;
                }
                int targetMapX = Holder.GetUnitMapX(unitIndex);
                int targetMapY = Holder.GetUnitMapY(unitIndex);
                // Distance is measured from the acting unit to this target, not from the area
                // centre; the smallest one over the area is kept.
                int dist = UtilCom.GetDistance(mapX, mapY, targetMapX, targetMapY);
                if (dist < result.TargetDistance)
                {
                    result.TargetDistance = dist;
                }
            }
            return result;
        }

        // マップの移動.
        public static Vector2Int SelMapMove()
        {
            // Movable cells, passed through DeselectOtherUnit and then turned into a list of
            // candidate destinations.
            var canMoveMap = UtilMap.GenSelUnitCanMoveMap();
            var canMoveMapNoUnit = UtilMap.DeselectOtherUnit(canMoveMap);
            var canMoveMapList = UtilMap.GenCanMapList(canMoveMapNoUnit);
            var unitInSearchList = GetUnitIndexInSearch();

            // Shared by the target searches and the target weight map so they work from the same
            // reach data.
            int[] mapCanMoveMaxPos = UtilCom.GenMapCanMoveMaxPos();

            float fixRate;
            // GenMapPos may set fixRate to 0 when a configured parent is missing.
            int[] mapPos = GenMapPos(out fixRate);
            int[] mapTarget = GenMapTarget(unitInSearchList, canMoveMapNoUnit, mapCanMoveMaxPos);

            var mapUsage = mapPos;
            string logMessage = "pos";
            // The target map is only possible when a target was found and fixRate < 1. The roll is
            // taken when it lands at or above fixRate; with fixRate 0.7 that is roughly 30% of
            // turns, and with fixRate 0 it is every turn that has a target.
            if (mapTarget != null && fixRate < 1)
            {
                if (UnityEngine.Random.Range(0f, 1f) >= fixRate)
                {
                    mapUsage = mapTarget;
                    logMessage = "target";
                }
            }

            var canPosList = canMoveMapList;
            // In target mode, destinations are narrowed to cells from which a searched unit is
            // within action range. If no such cell exists, every movable cell is kept.
            if (logMessage == "target")
            {
                var temp = GenCanMoveActionPosList(unitInSearchList, canMoveMapList);
                if (temp.Count != 0)
                {
                    canPosList = temp;
                }
            }

            // The highest weight in the chosen map among the candidate cells decides the
            // destination.
            var result = GetPosMaxPower(canPosList, mapUsage);
            return result;
        }

        // リストに何かが引っ掛かるのを調べる.
        private static List<int> GetUnitIndexInSearch()
        {
            int selUnitIndex = Holder.GetSelUnitIndex();
            // The unit's own search value and hostile player define which units count as found.
            int search = Holder.GetUnitComSearch(selUnitIndex);
            int targetPlayer = Holder.GetUnitEnemyPlayer(selUnitIndex);
            return UtilCom.FindUnitIndexInSearch(selUnitIndex, search, targetPlayer);
        }

        // 向かう座標を設定する.
        private static int[] GenMapPos(out float fixRate)
        {
            int selUnitIndex = Holder.GetSelUnitIndex();

            // Later settings override earlier ones: a parent overrides a patrol, and a patrol
            // overrides the current position.
            var result = UtilCom.GetPosMap_CurrentPos();
            fixRate = Holder.GetUnitComFixRate(selUnitIndex);

            if (Holder.GetUnitComPatrolUse(selUnitIndex))
            {
                result = UtilCom.GetPosMap_PatrolPos();
            }

            // 親を見る.
            string parentUnitId = Holder.GetUnitComParent(selUnitIndex);
            // Only a non-blank parent id is looked up.
            if(parentUnitId != AppDataStageUnitItem.ParentBlank)
            {// 親がいるか.
                int foundIndex = Holder.FindUnitIndexFromMapId(parentUnitId);
                if(foundIndex != -1)
                {// 親が見つかった.
                    result = UtilCom.GetPosMap_ParentPos();
                }
                else
                {// 親が見つかっていない場合.
                    // A missing parent forces fixRate to 0, so SelMapMove switches to the target
                    // map whenever one exists.
                    fixRate = 0;
                }
            }
            return result;
        }

        // ターゲットとなる座標を求める.
        private static int[] GenMapTarget(List<int> unitIndexInSearch, int[] canMoveMapNoUnit, int[] mapCanMoveMaxPos)
        {
            int selUnitIndex = Holder.GetSelUnitIndex();
            int targetIndex = -1;
            string unitComTarget = Holder.GetUnitComTarget(selUnitIndex);

            if (unitComTarget == AppDataStageUnitItem.TargetLeader)
            {
                // Each later search runs when its setting matches or nothing has been found yet.
                // Because targetIndex starts at -1, a Near setting also runs the min-HP search,
                // whose result the Near search then overwrites. A Leader setting with a found
                // leader skips both later searches.
                targetIndex = UtilCom.SearchTarget_Leader(unitIndexInSearch, mapCanMoveMaxPos);
            }
            if (unitComTarget == AppDataStageUnitItem.TargetMinHp || targetIndex == -1)
            {
                targetIndex = UtilCom.SearchTarget_MinHp(unitIndexInSearch, canMoveMapNoUnit, mapCanMoveMaxPos);
            }
            if (unitComTarget == AppDataStageUnitItem.TargetNear || targetIndex == -1)
            {
                targetIndex = UtilCom.SearchTarget_Near(unitIndexInSearch, mapCanMoveMaxPos);
            }

            // Null tells SelMapMove that no target was found, so it keeps the position map.
            int[] result = null;
            if (targetIndex != -1)
            {
                result = UtilCom.GetTargetMap(targetIndex, mapCanMoveMaxPos);
            }
            return result;
        }

        // アクション可能な座標の一覧.
        private static List<Vector2Int> GenCanMoveActionPosList(List<int> unitInSearchList, List<Vector2Int> canMovePosList)
        {
            int mapLength = Holder.StageLand.Lands.Length;
            int[] mapAction = new int[mapLength];
            // -1 marks cells from which no searched unit is in range; Math.Max below merges the
            // action maps of all units.
            Array.Fill(mapAction, -1);

            int selUnitIndex = Holder.GetSelUnitIndex();
            string selActionId = Holder.GetSelActionId();
            // The range comes from the currently selected action of the acting unit.
            int actionRange = Holder.GetNonResolveUnitAction(selUnitIndex, selActionId).Range;

            foreach (int targetIndex in unitInSearchList)
            {
                var mapX = Holder.GetUnitMapX(targetIndex);
                var mapY = Holder.GetUnitMapY(targetIndex);

                var temp = UtilMap.GenCanActionMap(mapX, mapY, actionRange);
                for (int loop = 0; loop < mapLength; loop++)
                {
                    mapAction[loop] = Math.Max(mapAction[loop], temp[loop]);
                }
            }

            var mapW = Holder.StageLand.MapW;
            var result = new List<Vector2Int>();
            foreach (var canMovePos in canMovePosList)
            {
                // Maps are flat arrays indexed x + y * MapW. A value of 0 or more means at least
                // one searched unit can be reached from this cell. With no searched units the
                // result is empty.
                if (mapAction[canMovePos.x + (canMovePos.y * mapW)] >= 0)
                {
                    result.Add(canMovePos);
                }
            }
            return result;
        }

        // 一番多く範囲が重なる座標.
        private static Vector2Int GetPosMaxPower(List<Vector2Int> canPosList, int[] mapUsage)
        {
            int mapW = Holder.StageLand.MapW;
            // Starting below 0 lets any cell with weight 0 or more win. The comparison is strict,
            // so the first cell wins ties. An empty list, or one whose weights are all below 0,
            // gives (-1,-1).
            int maxPower = -1;
            Vector2Int result = new Vector2Int(-1, -1);
            foreach (var pos in canPosList)
            {
                int power = mapUsage[pos.x + (pos.y * mapW)];
                if (power > maxPower)
                {
                    maxPower = power;
                    result = pos;
                }
            }
            return result;
        }
    }
}
