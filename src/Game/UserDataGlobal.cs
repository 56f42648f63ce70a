/*
 * Holds save data that carries over between fields: language, enemy move speed, per-unit growth
 * records, joined units, the current scene state and the field win flags. Growth records are
 * looked up by unit id and created from master unit data read through Holder.AppDataUnit.
 * AddJoinUnit collects joined units per field, and AutoPutJoinUnit places them on the current
 * stage, which needs Holder's stage and user-unit list to be set. SceneStateNow starts at
 * SceneStateWorld.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalroTix;
using EllaVik;
using Game;

namespace Game {
	/**
	 * フィールドに移動しても、引き継ぎたい情報を纏めた物
	 * 
	 * nonserialize なデータも定義に入れて纏める
	 */
	[Serializable]
	public class UserDataGlobal {
		[NonSerialized]
		public static readonly string SceneStateWorld = "world";
		[NonSerialized]
		public static readonly string SceneStateStoryBefore = "story_before";
		[NonSerialized]
		public static readonly string SceneStateWar = "war";
		[NonSerialized]
		public static readonly string SceneStateStoryWin = "story_win";
		[NonSerialized]
		public static readonly string SceneStateStoryLose = "story_lose";

		public string Lang = "";
		/// <summary>
		/// Defaults to the value currently in SceneWar.UIStageUnit.MoveFastSec; UserData.Load
		/// writes it back there after loading.
		/// </summary>
		public float EnemyMoveSpeed = SceneWar.UIStageUnit.MoveFastSec;
		public List<UserDataGrowthUnit> GrowthUnit = new List<UserDataGrowthUnit>();
		public List<string> JoinUnit = new List<string>();
		public string SceneStateNow = SceneStateWorld;
		public string SelFieldId = "";
		public List<UserDataField> Field = new List<UserDataField>();
		public bool IsWar;

		// -------- public
		public UserDataGrowthUnit GetGrowthUnit (string unitId) {
			// Linear search by unit id that returns null when no record matches; with duplicate
			// records, the first one wins.
			UserDataGrowthUnit growthUnit = null;
			foreach (UserDataGrowthUnit item in GrowthUnit) {
				if (item.UnitId == unitId) {
					growthUnit = item;
					break;
				}
			}
			return growthUnit;
		}
		/// <summary>
		/// Starts a record at level 1 with 0 Exp and the master base Hp and Defense. It adds a new
		/// entry without checking for an existing one.
		/// </summary>
		public void CreateGrowthUnit (string unitId) {
			UserDataGrowthUnit growthUnit = new UserDataGrowthUnit();
			growthUnit.UnitId = unitId;
			growthUnit.Exp = 0;
			growthUnit.Level = 1;
			AppDataUnitItem appUnit = Holder.AppDataUnit.GetItem(growthUnit.UnitId);
			growthUnit.Hp = appUnit.Hp;
			growthUnit.Defense = appUnit.Defense;
			GrowthUnit.Add(growthUnit);
		}
		// only 初期化時
		public void InitGrowthUnit () {
			// Creates a record only for stage units that lack one, so repeated calls do not
			// duplicate records. It works through Holder.UserData.Global rather than through this
			// instance.
			for(int cou = 0; cou < Holder.GetUserUnitLen(); cou++) {
				string unitId = Holder.GetUnitUnitId(cou);
				if (Holder.UserData.Global.GetGrowthUnit(unitId) == null) {
					Holder.UserData.Global.CreateGrowthUnit(unitId);
				}
			}
		}
		public void AddJoinUnit (string fieldId) {
			// The field must exist in AppDataWorld. A null JoinUnit array adds nothing, and ids
			// already joined are skipped.
			string[] ids = Holder.AppDataWorld.FindFieldFromId(fieldId).JoinUnit;
			if (ids == null) {
				return;
			}
			foreach (string id in ids) {
				if (!JoinUnit.Contains(id)) {
					JoinUnit.Add(id);
				}
			}
		}
		// 参戦できるユニットを、本隊の近くの置ける位置に置く
		public void AutoPutJoinUnit () {
			// Works on a copy, so JoinUnit itself is unchanged. Walking backwards lets RemoveAt
			// drop units already on the stage without skipping entries.
			List<string> list = new List<string>(JoinUnit);
			int len = Holder.GetUserUnitLen();
			for (int cou = list.Count - 1; cou >= 0 ; cou--) {
				string unitId = list[cou];
				for (int inCou = 0; inCou < len; inCou++) {
					string targetUnitId = Holder.GetUnitUnitId(inCou);
					if (unitId == targetUnitId) {
						// すでにいたら切る
						list.RemoveAt(cou);
						break;
					}
				}
			}
			// 本隊見つける
			int unitIndex = -1;
			int baseX = -1;
			int baseY = -1;
			// The first unit owned by the user is the anchor; when there is no user unit, nothing
			// is placed.
			for (int cou = 0; cou < len; cou++) {
				if (Holder.GetUnitPlayerIsUser(cou)) {
					unitIndex = cou;
					baseX = Holder.GetUnitMapX(cou);
					baseY = Holder.GetUnitMapY(cou);
					break;
				}
			}
			if (unitIndex == -1) {
				return;
			}
			// 歩行タイプとして見て、置ける位置を探す
			int mapW = Holder.StageLand.MapW;
			int mapH = Holder.StageLand.MapH;
			string moveType = AppDataUnitItem.MoveTypeWalk;
			int player = UserDataStageState.PlayerUser;
			int power = SceneWar.UtilCom.PowerMax;

			for (int cou = 0; cou < list.Count; cou++) {
				string unitId = list[cou];
				int[] movemap = SceneWar.UtilMap.GenMoveMap(baseX, baseY, moveType, power, player);
				movemap = SceneWar.UtilMap.DeselectAllUnit(movemap);
				int putX = -1;
				int putY = -1;
				float putDif = 9999999f;
				// Picks the reachable cell (not Block and not negative) nearest the anchor by
				// straight-line distance. Cell index 56 on a 10-wide map is (6, 5), which is
				// distance 1 from anchor (5, 5). Because the test is <=, ties go to the later cell
				// in index order.
				for (int cou2 = 0; cou2 < movemap.Length; cou2++) {
					if (movemap[cou2] != SceneWar.UtilMap.Block && movemap[cou2] >= 0) {
						int x = cou2 % mapW - baseX;
						int y = cou2 / mapW - baseY;
						float distance = (float)Math.Sqrt(x * x + y * y);

						if (distance <= putDif) {
							putDif = distance;
							putX = cou2 % mapW;
							putY = cou2 / mapW;
						}
					}
				}
				// A unit with no reachable cell is skipped. Map ids are numbered from m1000 by
				// position in the filtered list, so a skipped unit leaves a gap.
				if(putX != -1) {
					AppDataStageUnitItem appDataStageUnitItem = new AppDataStageUnitItem();
					appDataStageUnitItem.MapId = string.Format("m{0}", 1000 + cou);
					appDataStageUnitItem.UnitId = unitId;
					appDataStageUnitItem.IsLeader = false;
					UserDataStageUnitItem userUnit = Holder.UserData.StageUnit.CreateUnit(appDataStageUnitItem, putX, putY);
					Holder.UserData.StageUnit.Data.Add(userUnit);
				}
			}
		}
		public UserDataField GetField (string id) {
			UserDataField field = null;
			foreach (UserDataField item in Field) {
				if (item.FieldId == id) {
					field = item;
					break;
				}
			}
			return field;
		}
		public void SetFieldWin (string id, bool isWin) {
			// Creates the record on first use, so an id set only through here has a single entry.
			UserDataField field = GetField(id);
			if (field == null) {
				field = new UserDataField();
				field.FieldId = id;
				Field.Add(field);
			}
			field.IsWin = isWin;
		}
	}
}
