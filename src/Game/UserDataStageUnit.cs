/*
 * Serializable runtime list of the units on a stage, built from stage definition data.
 * InitFromStage turns each unit definition into a UserDataStageUnitItem at its map id's position,
 * converts its patrol anchors to map coordinates, and counts units and leaders per side.
 * CreateUnit picks the side from the unit's group and sets HP to the resolved maximum. RemoveUnit
 * and FindIndexFromMapPos work by list index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalroTix;
	
namespace Game
{
	[Serializable]
	public class UserDataStageUnit
	{
		public List<UserDataStageUnitItem> Data;
		public UserDataStageUnit ()
		{
			Data = new List<UserDataStageUnitItem> ();
		}

		public int countUnitUser;
		public int countUnitCom;
		public int countLeaderUser;
		public int countLeaderCom;


		public void InitFromStage (AppDataStageMap appDataStageMap, AppDataStageUnit appDataStageUnit)
		{
			// Only the counters are reset. Data isn't cleared, so new units are added after any
			// already in the list.
			countUnitUser = 0;
			countUnitCom = 0;
			countLeaderUser = 0;
			countLeaderCom = 0;

			for (int i = 0; i < appDataStageUnit.Data.Count; i++) {
				AppDataStageUnitItem appDataStageUnitItem = appDataStageUnit.Data [i];
				// The position returned for the map id is used as the unit's x and y.
				var pos = appDataStageMap.GetPosFromUnitMapId (appDataStageUnitItem.MapId);

				UserDataStageUnitItem attr = CreateUnit (appDataStageUnitItem, pos.x, pos.y);
				InitPatrolPathPos (attr, appDataStageMap);
				Data.Add (attr);

				// カウント処理
				if (attr.Player == UserDataStageState.PlayerUser) {
					countUnitUser++;
					if (attr.AppDataStageUnitItem.IsLeader == true) {
						countLeaderUser++;
					}
				}
				else {
					countUnitCom++;
					if (attr.AppDataStageUnitItem.IsLeader == true) {
						countLeaderCom++;
					}
				}
			}
		}

		/// <summary>
		/// プレイヤー/エネミー自動分割
		/// </summary>
		public UserDataStageUnitItem CreateUnit (AppDataStageUnitItem unitItem, int mapX, int mapY)
		{
			string unitId = unitItem.UnitId;
			// -1 marks a group that matched neither side, and such a group throws with the unit
			// id.
			int player = -1;
			AppDataUnitItem appUnit = Holder.GetAppUnit (unitId);
			if (appUnit.Group == AppDataUnitItem.GroupUser) {
				player = UserDataStageState.PlayerUser;
			}
			if (appUnit.Group == AppDataUnitItem.GroupCom) {
				player = UserDataStageState.PlayerCom;
			}
			if (player == -1) {
				throw new Exception ("unitId illegal: " + unitId);
			}

			return CreateUnit (mapX, mapY, player, unitItem);
		}

		public UserDataStageUnitItem CreateUnit (int mapX, int mapY, int player, AppDataStageUnitItem appDataStageUnitItem)
		{
			// A new unit starts at full HP, taken from the resolved maximum for its unit id.
			UserDataStageUnitItem stageUnitItem = new UserDataStageUnitItem {
				MapX = mapX,
				MapY = mapY,
				Player = player,
				Hp = Holder.GetResolveUnitHpMax (appDataStageUnitItem.UnitId),
				AppDataStageUnitItem = appDataStageUnitItem
			};
			return stageUnitItem;
		}

		/// <summary>
		/// 巡回経路のアンカーをマップ座標に変換
		/// </summary>
		public static void InitPatrolPathPos (UserDataStageUnitItem userUnit, AppDataStageMap appDataStageMap)
		{
			AppDataStageUnitPatrol pa = userUnit.AppDataStageUnitItem.Patrol;
			// An empty path returns early and leaves PathPos unset.
			if (pa.Path.Length == 0) {
				return;
			}

			int lenPath = pa.Path.Length;
			pa.PathPos = new Vector2Int[lenPath];
			for (int i = 0; i < lenPath; i++) {
				// Each anchor in Path maps to the matching index in PathPos.
				var xy = appDataStageMap.GetPosFromAnchor (pa.Path [i]);
				pa.PathPos[i] = xy;
			}
		}

		/// <summary>
		/// 指定インデックスのユニットを削除
		/// </summary>
		public void RemoveUnit (int index)
		{
			// An out-of-range index logs an error and leaves the list unchanged.
			if (index < 0 || index >= Data.Count) {
				Debug.LogError (string.Format ("Delete Unit: index {0} is illegal.", index));
				return;
			}
			Data.RemoveAt (index);
		}


		public int FindIndexFromMapPos (int mapX, int mapY)
		{
			int foundIndex = -1;
			// Returns the first unit in list order at that cell, or -1 if there is none.
			for (int i = 0; i < Data.Count; i++) {
				UserDataStageUnitItem unit = Data [i];
				if (unit.MapX == mapX && unit.MapY == mapY) {
					foundIndex = i;
					break;
				}
			}
			return foundIndex;
		}



	}

}
