/*
 * Holds the game's shared state in static fields and answers questions about stage units by
 * combining per-save user data (UserData), loaded master tables (the AppData* fields) and the
 * current stage's map and UI objects. The static constructor loads the master tables and the save
 * before any member is used. A stage is attached through SetStageBase, SetStageMisc and
 * SetStageProc, and detached with UnloadStage. A unit index is a position in
 * UserData.StageUnit.Data, and the same index addresses UIUnit.Data, so the two lists must stay in
 * step. The GetResolve* methods layer growth records, terrain and per-turn modifiers onto master
 * values, while the Raw and NonResolve variants skip some of those layers.
 */
using System;
using System.Collections.Generic;
using TalroTix;
using EllaVik;
using UnityEngine;

/**
 * 全体的な情報の保持全般
 */
namespace Game {
	public class Holder {
		public static UserData UserData;
		public static AppDataConfig AppDataConfig;
		public static AppDataMap AppDataMap;
		public static AppDataActionEffect AppDataActionEffect;
		public static AppDataUnit AppDataUnit;
		public static AppDataCompatibilityAttribute AppDataCompatibilityAttribute;
		public static AppDataWorld AppDataWorld;

		public static SceneWar.StageLand StageLand;
		public static SceneWar.UIStageUnitManagement UIUnit;
		public static AppDataStageEvent AppDataStageEvent;
		public static UITilemap UITilemap;
		public static SceneWar.Proc Proc;

		/// <summary>
		/// Copied once from DebugManagement.Holder in the static constructor; when true,
		/// GetResolveUnitLevel reports each unit's LevelMax instead of its growth level.
		/// </summary>
		private static bool s_isDebugLevelMax;

		/// <summary>
		/// Type keys accepted by AddExpCondition; any other string adds no experience.
		/// </summary>
		public static readonly string AddExpTypeAction = "action";
		public static readonly string AddExpTypeDefeat = "defeat";

		/// <summary>
		/// Runs once before the first use of Holder. AppDataUnit is loaded before UserData, and
		/// UserDataGlobal.CreateGrowthUnit later reads Holder.AppDataUnit. Without a save,
		/// UserData.Load creates only a fresh Global, leaving StageState, StageUnit and StageEvent
		/// null until a stage sets them.
		/// </summary>
		static Holder () {
			s_isDebugLevelMax = DebugManagement.Holder.IsDebugLevelMax;
			// 色々ロード
			AppDataConfig = AppDataConfig.Load();
			AppDataMap = AppDataMap.Load();
			AppDataActionEffect = AppDataActionEffect.Load();
			AppDataUnit = AppDataUnit.Load();
			AppDataCompatibilityAttribute = AppDataCompatibilityAttribute.Load();
			AppDataWorld = AppDataWorld.Load();
			UserData = new UserData();
			UserData.Load();
		}

		// -------- 外から projData のデータを取る
		// -------- stageBase
		// stageBaseMain
		// 再代入すると、付いてる前の参照を元の値に戻すので、非常にややこしい事になる。
		// 使ってる時に再代入するなら、元の値（参照付き）を退避して、取った後で戻す。
		// それか、代入した事にしないでも済ませる
		public static void SetStageBase (
			AppDataStageEvent appDataStageEvent, SceneWar.StageLand stageLand
		) {
			AppDataStageEvent = appDataStageEvent;
			StageLand = stageLand;
		}

		// stageBaseOrder
		public static void SetStageMisc (UITilemap uiTilemap, SceneWar.UIStageUnitManagement stageUnit) {
			UITilemap = uiTilemap;
			UIUnit = stageUnit;
		}

		// stageProc
		public static void SetStageProc (SceneWar.Proc proc) {
			Proc = proc;
		}

		// ext
		public static void UnloadStage () {
			// Precondition: UIUnit must still be set, because RemoveAllUnit is called on it before
			// it is cleared. Once StageState is null, GetSelUnitIndex and every method built on it
			// cannot be used until a new StageState is assigned.
			AppDataStageEvent = null;
			StageLand = null;
			UITilemap = null;
			UIUnit.RemoveAllUnit();
			UIUnit = null;
			Proc = null;
			UserData.StageState = null;
		}

		// -------- stageUnit (参照で取った方が良いので、スルー)
		public static int GetSelUnitIndex () {
			return UserData.StageState.SelUnitIndex;
		}
		public static string GetSelUnitId () {
			return GetSelUserUnit().AppDataStageUnitItem.UnitId;
		}
		/// <summary>
		/// SelUnitIndex is -1 after UserDataStageState.ResetSel and is used directly as a list
		/// index, so call this only while a unit is selected.
		/// </summary>
		public static UserDataStageUnitItem GetSelUserUnit () {
			int unitIndex = GetSelUnitIndex();
			return UserData.StageUnit.Data[unitIndex];
		}
		public static UserDataStageUnitItem GetUserUnit (int unitIndex) {
			return UserData.StageUnit.Data[unitIndex];
		}
		public static int GetUserUnitLen () {
			return UserData.StageUnit.Data.Count;
		}
		public static string GetUnitUnitId(int unitIndex) {
			// unitの時、逆だと思われるけど、合ってる。たぶん。
			return GetUserUnit(unitIndex).GetUnitId();
		}
		public static string GetUnitMapId(int unitIndex) {
			// unitの時、逆だと思われるけど、合ってる。たぶん。
			return GetUserUnit(unitIndex).GetMapId();
		}
		public static AppDataUnitItem GetSelAppUnit () {
			return GetAppUnit(GetSelUnitIndex());
		}
		/// <summary>
		/// Maps a stage slot to its master record through the unit id stored on the slot; slots
		/// with the same unit id resolve to the same AppDataUnitItem.
		/// </summary>
		public static AppDataUnitItem GetAppUnit (int unitIndex) {
			string unitId = UserData.StageUnit.Data[unitIndex].GetUnitId();
			return AppDataUnit.GetItem(unitId);
		}
		public static AppDataUnitItem GetAppUnit (string unitId) {
			return AppDataUnit.GetItem(unitId);
		}
		public static SceneWar.UIStageUnit GetSelUIUnit () {
			int unitIndex = GetSelUnitIndex();
			return UIUnit.Data[unitIndex];
		}
		public static SceneWar.UIStageUnit GetUIUnit (int unitIndex) {
			return UIUnit.Data[unitIndex];
		}
		/// <summary>
		/// Removes the same index from both the user-data list and the UI list, so that one index
		/// keeps addressing the same unit in both.
		/// </summary>
		public static void RemoveUnit (int index) {
			UserData.StageUnit.RemoveUnit(index);
			UIUnit.RemoveUnit(index);
		}

		// uiUnit -> unitIndex
		public static int FindUnitIndexFromUIUnit (SceneWar.UIStageUnit uiStageUnit) {
			// Returns -1 when no stage UI is attached or the object is not in UIUnit.Data;
			// otherwise it returns the first matching position, which is also the user-data index.
			int match = -1;
			if (UIUnit == null) {
				return match;
			}
			for (int cou = 0; cou < UIUnit.Data.Count; cou++) {
				if (UIUnit.Data[cou] == uiStageUnit) {
					match = cou;
					break;
				}
			}
			return match;
		}

		// unit index は、最終的に userData.stageUnitItem.Data のインデックスを指すことにする。
		// mapId -> unitIndex
		public static int FindUnitIndexFromMapId (string mapId) {
			// Linear search. Returns -1 when no unit has that map id; when ids are duplicated, the
			// lowest index wins.
			int match = -1;

			for (int cou = 0; cou < GetUserUnitLen(); cou++) {
				if (mapId == GetUnitMapId(cou)) {
					match = cou;
					break;
				}
			}
			return match;
		}

		// mapPos -> unitIndex
		public static int FindUnitIndexFromMapPos (int x, int y) {
			// Returns the lowest index whose unit stands on (x, y), or -1 for an empty cell.
			int match = -1;

			for (int cou = 0; cou < GetUserUnitLen(); cou++) {
				if (x == GetUnitMapX(cou) && y == GetUnitMapY(cou)) {
					match = cou;
					break;
				}
			}
			return match;
		}

		// stageState
		public static string GetSelActionId () {
			return UserData.StageState.SelActionId;
		}

		// getResolveXXXX
		public static List<AppDataUnitAction> GetResolveUnitActionList (int unitIndex) {
			AppDataUnitItem appDataUnitItem = GetAppUnit(unitIndex);
			int level = GetResolveUnitLevel(unitIndex);
			List<AppDataUnitAction> list = new List<AppDataUnitAction>();
			foreach (AppDataUnitAction appUnitAction in appDataUnitItem.Action) {
				// Lists only actions unlocked at or below the unit's resolved level, in
				// master-data order. Each entry is already adjusted for terrain and ModRange by
				// GetResolveUnitAction.
				if (appUnitAction.Level <= level) {
					AppDataUnitAction unitAction = GetResolveUnitAction(unitIndex, appUnitAction.Id);
					list.Add(unitAction);
				}
			}
			return list;
		}
		public static AppDataUnitAction GetResolveUnitAction (
			int unitIndex, string actionId
		) {
			UserDataStageUnitItem userUnit = GetUserUnit(unitIndex);
			// GetUnitAction falls back to the unit's first action when actionId is not found.
			// Clone() is called before Power and Range are edited; GetNonResolveUnitAction returns
			// the entry without this step.
			AppDataUnitAction appAction = GetUnitAction(GetUnitUnitId(unitIndex), actionId).Clone();

			int mapX = userUnit.MapX;
			int mapY = userUnit.MapY;
			int mapW = StageLand.MapW;
			// Lands is a flat row-major array: with MapW 20, a unit at (3, 2) reads Lands[43].
			int landId = StageLand.Lands[mapX + mapY * mapW];
			AppDataMapLand mapLand = AppDataMap.GetLand(landId);
			// Terrain scales power and the product is truncated: Power 10 on land with Power 1.25
			// gives 12.
			appAction.Power = (int)(appAction.Power * mapLand.Power);
			// 遠距離を持ってる時は、土地の値を足す
			if (appAction.RangeType == AppDataUnitAction.RangeTypeFar) {
				appAction.Range += mapLand.Range;
			}
			// modRange
			if (userUnit.ModRange != 0) {
				appAction.Range += userUnit.ModRange;
			}
			return appAction;
		}
		private static AppDataUnitAction GetUnitAction (string unitId, string actionId) {
			AppDataUnitItem appUnit = GetAppUnit(unitId);
			// Used as the default when no Id matches; this assumes the unit has at least one
			// action.
			AppDataUnitAction unitAction = appUnit.Action[0];
			foreach (AppDataUnitAction appUnitAction in appUnit.Action) {
				if (appUnitAction.Id == actionId) {
					unitAction = appUnitAction;
					break;
				}
			}
			return unitAction;
		}

		/// <summary>
		/// Uses the same level filter as GetResolveUnitActionList, but returns master entries with
		/// no terrain or ModRange adjustment.
		/// </summary>
		public static List<AppDataUnitAction> GetNonResolveUnitActionList (int unitIndex) {
			AppDataUnitItem appDataUnitItem = GetAppUnit(unitIndex);
			int level = GetResolveUnitLevel(unitIndex);
			List<AppDataUnitAction> list = new List<AppDataUnitAction>();
			foreach (AppDataUnitAction appUnitAction in appDataUnitItem.Action) {
				if (appUnitAction.Level <= level) {
					AppDataUnitAction unitAction = GetNonResolveUnitAction(unitIndex, appUnitAction.Id);
					list.Add(unitAction);
				}
			}
			return list;
		}
		public static AppDataUnitAction GetNonResolveUnitAction (
			int unitIndex, string actionId
		) {
			return GetUnitAction(GetUnitUnitId(unitIndex), actionId);
		}

		public static AppDataActionEffectItem GetResolveActionEffect (string actionId) {
			// Returns null when AppDataActionEffect has no item with this id.
			AppDataActionEffectItem value = null;

			foreach (AppDataActionEffectItem item in AppDataActionEffect.Action) {
				if (item.Id == actionId) {
					value = item;
					break;
				}
			}

			return value;
		}

		/// <summary>
		/// Both bonuses are computed from baseDefense, not from the running total. Example: base
		/// 40, ModDefense 50 and land Defense 1.25 give 40 + 20 + 10 = 70, and a land Defense below
		/// 1 lowers the result. The percentage uses integer division, so base 30 with ModDefense 25
		/// adds 7.
		/// </summary>
		public static int GetResolveUnitDefense (int unitIndex) {
			UserDataStageUnitItem userUnit = UserData.StageUnit.Data[unitIndex];
			int defense = GetResolveUnitDefense(GetUnitUnitId(unitIndex));
			int baseDefense = defense;
			// modDefense
			if (userUnit.ModDefense != 0) {
				defense += (baseDefense * userUnit.ModDefense / 100);
			}

			int mapX = userUnit.MapX;
			int mapY = userUnit.MapY;
			int mapW = StageLand.MapW;
			int landId = StageLand.Lands[mapX + mapY * mapW];
			AppDataMapLand mapLand = AppDataMap.GetLand(landId);
			defense += (int)(baseDefense * (mapLand.Defense - 1));
			return defense;
		}
		// 地形とか、生の値
		public static int GetRawUnitDefense (int unitIndex) {
			return GetResolveUnitDefense(GetUnitUnitId(unitIndex));
		}
		/// <summary>
		/// A growth record, when present, replaces the master Defense entirely; GetResolveUnitHpMax
		/// follows the same rule for Hp.
		/// </summary>
		private static int GetResolveUnitDefense (string unitId) {
			AppDataUnitItem appDataUnitItem = AppDataUnit.GetItem(unitId);
			UserDataGrowthUnit growthUnit = UserData.Global.GetGrowthUnit(unitId);
			if (growthUnit != null) {
				return growthUnit.Defense;
			}
			return appDataUnitItem.Defense;
		}
		public static int GetUnitModDefense (int unitIndex) {
			return UserData.StageUnit.Data[unitIndex].ModDefense;
		}
		public static int GetResolveUnitLevel (int unitIndex) {
			// Debug mode reports LevelMax and falls back to 1 when the master data gives -1; the
			// growth record is not read at all.
			if (s_isDebugLevelMax) {
				int levelMax = GetResolveUnitLevelMax(unitIndex);
				if (levelMax != -1) {
					return levelMax;
				}
				return 1;
			}
			return GetResolveUnitLevel(GetUnitUnitId(unitIndex));
		}
		private static int GetResolveUnitLevel (string unitId) {
			UserDataGrowthUnit growthUnit = UserData.Global.GetGrowthUnit(unitId);
			if (growthUnit != null) {
				return growthUnit.Level;
			}
			// A unit with no growth record counts as level 1; GetResolveUnitExp likewise returns 0
			// for it.
			return 1;
		}
		public static int GetResolveUnitLevelMax (int unitIndex) {
			AppDataUnitItem appDataUnitItem = GetAppUnit(unitIndex);
			return appDataUnitItem.LevelMax;
		}
		public static int GetResolveUnitExp (int unitIndex) {
			return GetResolveUnitExp(GetUnitUnitId(unitIndex));
		}
		private static int GetResolveUnitExp (string unitId) {
			UserDataGrowthUnit growthUnit = UserData.Global.GetGrowthUnit(unitId);
			if (growthUnit != null) {
				return growthUnit.Exp;
			}
			return 0;
		}
		public static bool AddExpCondition (string type, int unitIndex) {
			bool upLevel = false;
			// Both known types grant one point. An unknown type returns false without touching the
			// growth record.
			if (type == AddExpTypeAction) {
				upLevel = AddExp(unitIndex, 1);
			}
			if (type == AddExpTypeDefeat) {
				upLevel = AddExp(unitIndex, 1);
			}
			return upLevel;
		}

		/// <summary>
		/// Returns true only when the added experience lifts the stored level. Units with LevelMax
		/// 1 or less, and units already at LevelMax, gain no experience. The growth record must
		/// already exist (see InitGrowthUnit or CreateGrowthUnit), as it is dereferenced directly.
		/// </summary>
		public static bool AddExp (int unitIndex, int exp) {
			bool upLevel = false;

			string unitId = GetUnitUnitId(unitIndex);
			AppDataUnitItem appUnit = GetAppUnit(unitIndex);

			// levelMax = 1 の時は、後の処理が失敗するので、対策
			if (appUnit.LevelMax <= 1) {
				return false;
			}

			// global
			UserDataGrowthUnit growthUnit = UserData.Global.GetGrowthUnit(unitId);
			if (growthUnit.Level >= appUnit.LevelMax) {
				return false;
			}

			growthUnit.Exp += exp;
			int expNow = growthUnit.Exp;
			// The level is rebuilt from the total Exp each time. The threshold for level cou+1 is
			// ExpBase plus ExpStep times (1 + 2 + … + (cou-1)). Example: ExpBase 10, ExpStep 5 and
			// LevelMax 4 give thresholds 10, 15 and 25 for levels 2, 3 and 4, so Exp 17 yields
			// level 3.
			int level = 1;
			int total = appUnit.ExpBase;
			for (int cou = 1; cou < appUnit.LevelMax; cou++) {
				if (expNow >= total) {
					level = cou + 1;
				}
				total += cou * appUnit.ExpStep;
			}

			// 計算結果が、ユニットの現状態のレベルを上回っていたら、変化したフラグを立てて、再度計算
			if (growthUnit.Level < level) {
				upLevel = true;
				// Level only ever rises here. Hp and Defense are replaced with the values
				// interpolated for the new level, while Exp keeps its running total.
				growthUnit.Level = level;
				UserDataGrowthUnit growthUnitNew = GetGrowthUnitFromLevel(unitId, level);
				ApplyGrowthUnit(growthUnit, growthUnitNew);
			}
			return upLevel;
		}

		// ゲーム開始時、ロード時など
		public static UserDataGrowthUnit ReCalcGrowth (string unitId) {
			// Keeps the stored Level and Exp and overwrites only Hp and Defense. The returned
			// object is the freshly computed one, not the stored growth record.
			UserDataGrowthUnit growthUnit = UserData.Global.GetGrowthUnit(unitId);
			int level = growthUnit.Level;
			// ロードした時、成長状態も projデータといくらか異なる場合があるので、再度計算
			UserDataGrowthUnit growthUnitNew = GetGrowthUnitFromLevel(unitId, level);
			ApplyGrowthUnit(growthUnit, growthUnitNew);
			return growthUnitNew;
		}
		// ReCalcGrowth の下位
		public static UserDataGrowthUnit GetGrowthUnitFromLevel (string unitId, int level) {
			UserDataGrowthUnit growthUnit = new UserDataGrowthUnit();
			growthUnit.UnitId = unitId;
			growthUnit.Level = level;
			AppDataUnitItem appUnit = GetAppUnit(unitId);
			int levelMax = appUnit.LevelMax;
			// 1 を減らした理由は、levelMax が 1 の時対策。
			float rate = Util.MinMax(0f, 1f * (level - 1)/(levelMax - 1), 1f);
			float rateM = 1f - rate;

			growthUnit.Hp = (int)(appUnit.Hp * rateM + appUnit.HpMax * rate);
			growthUnit.Defense = (int)(appUnit.Defense * rateM + appUnit.DefenseMax * rate);

			return growthUnit;
		}
		/// <summary>
		/// Copies only Hp and Defense; the target's UnitId, Level and Exp are untouched.
		/// </summary>
		public static void ApplyGrowthUnit (UserDataGrowthUnit growthUnit, UserDataGrowthUnit growthUnitNew) {
			growthUnit.Hp = growthUnitNew.Hp;
			growthUnit.Defense = growthUnitNew.Defense;
		}

		// 一つ前のグロースと比較し、lv up 時に上昇したリストを、今のユニットのものと比較し、作成
		public static List<string> GetGrowthList (int unitIndex) {
			List<string> list = new List<string>();

			AppDataUnitItem appUnit = GetAppUnit(unitIndex);
			string unitId = GetUnitUnitId(unitIndex);

			UserDataGrowthUnit growthUnit = UserData.Global.GetGrowthUnit(unitId);
			int level = growthUnit.Level;

			// Compares the stored record with stats recomputed for the previous level. Example: Hp
			// 30 now and 25 at the level before adds "HP +5", and a stat that did not grow adds
			// nothing. Every action whose Level equals the current level is also listed.
			UserDataGrowthUnit prevGrowthUnit = GetGrowthUnitFromLevel(unitId, level - 1);

			int hpAdd = growthUnit.Hp - prevGrowthUnit.Hp;
			int defenseAdd = growthUnit.Defense - prevGrowthUnit.Defense;

			if (hpAdd > 0) {
				list.Add(string.Format("HP +{0}", hpAdd));
			}
			if (defenseAdd > 0) {
				list.Add(string.Format("Defense +{0}", defenseAdd));
			}
			foreach (AppDataUnitAction appUnitAction in appUnit.Action) {
				if (appUnitAction.Level == level) {
					list.Add("Action +" + appUnitAction.Name.Get());
				}
			}

			return list;
		}

		/// <summary>
		/// Returns the master Move plus the per-turn ModMove, which may be negative; growth does
		/// not affect movement.
		/// </summary>
		public static int GetResolveUnitMove (int unitIndex) {
			string unitId = GetUnitUnitId(unitIndex);
			UserDataStageUnitItem userUnit = UserData.StageUnit.Data[unitIndex];
			int move = GetResolveUnitMove(unitId);
			// modMove
			if (userUnit.ModMove != 0) {
				move += userUnit.ModMove;
			}
			return move;
		}
		private static int GetResolveUnitMove (string unitId) {
			AppDataUnitItem appDataUnitItem = AppDataUnit.GetItem(unitId);
			return appDataUnitItem.Move;
		}

		public static string GetResolveUnitMoveType (int unitIndex) {
			return GetResolveUnitMoveType(GetUnitUnitId(unitIndex));
		}
		public static int GetUnitModMove (int unitIndex) {
			return UserData.StageUnit.Data[unitIndex].ModMove;
		}
		private static string GetResolveUnitMoveType (string unitId) {
			AppDataUnitItem appDataUnitItem = AppDataUnit.GetItem(unitId);
			return appDataUnitItem.MoveType;
		}
		public static int GetUnitHp (int unitIndex) {
			return GetUserUnit(unitIndex).Hp;
		}
		/// <summary>
		/// Max HP comes from growth or master data, whereas GetUnitHp returns the current HP stored
		/// on the stage slot.
		/// </summary>
		public static int GetResolveUnitHpMax (int unitIndex) {
			return GetResolveUnitHpMax(GetUnitUnitId(unitIndex));
		}
		public static int GetResolveUnitHpMax (string unitId) {
			AppDataUnitItem appDataUnitItem = AppDataUnit.GetItem(unitId);
			UserDataGrowthUnit growthUnit = UserData.Global.GetGrowthUnit(unitId);
			if (growthUnit != null) {
				return growthUnit.Hp;
			}
			return appDataUnitItem.Hp;
		}
		public static int GetUnitModRange (int unitIndex) {
			return UserData.StageUnit.Data[unitIndex].ModRange;
		}
		public static int GetUnitMapX (int unitIndex) {
			return UserData.StageUnit.Data[unitIndex].MapX;
		}
		public static int GetUnitMapY (int unitIndex) {
			return UserData.StageUnit.Data[unitIndex].MapY;
		}
		public static bool GetUnitIsActionEnd (int unitIndex) {
			return UserData.StageUnit.Data[unitIndex].IsActionEnd;
		}
		public static void UnitActionEnd (int unitIndex) {
			UserData.StageUnit.Data[unitIndex].IsActionEnd = true;
		}

		// user から参照されているものの effect が適応される前の生の値
		public static AppDataStageUnitItem GetUnitCom (int unitIndex) {
			return GetUserUnit(unitIndex).AppDataStageUnitItem;
		}
		public static string GetUnitComParent (int unitIndex) {
			return GetUnitCom(unitIndex).Parent;
		}
		public static string GetUnitComPosType (int unitIndex) {
			return GetUnitCom(unitIndex).PosType;
		}
		public static int GetUnitComSearch (int unitIndex) {
			return GetUnitCom(unitIndex).Search;
		}
		/// <summary>
		/// PatrolEnd forces 0, so a unit released from its patrol no longer reports the configured
		/// rate.
		/// </summary>
		public static float GetUnitComFixRate (int unitIndex) {
			if (GetUserUnit(unitIndex).PatrolEnd) {
				return 0;
			}
			return GetUnitCom(unitIndex).FixRate;
		}
		public static string GetUnitComTarget (int unitIndex) {
			return GetUnitCom(unitIndex).Target;
		}
		/// <summary>
		/// Returns false when the stage data defines no patrol path or when the patrol has been
		/// released.
		/// </summary>
		public static bool GetUnitComPatrolUse (int unitIndex) {
			if (GetUnitCom(unitIndex).Patrol.Path.Length == 0) {
				return false;
			}
			if (GetUserUnit(unitIndex).PatrolEnd) {
				return false;
			}
			return true;
		}
		public static Vector2Int[] GetUnitComPatrolPathPos (int unitIndex) {
			return GetUnitCom(unitIndex).Patrol.PathPos;
		}
		public static int GetUnitComPatrolIndex (int unitIndex) {
			return GetUserUnit(unitIndex).PatrolIndex;
		}
		/// <summary>
		/// Precondition: PatrolIndex must lie within PathPos. UpdatePatrol keeps it there except
		/// for the release type, where GetUnitComPatrolUse turns false.
		/// </summary>
		public static Vector2Int GetUnitComPatrolPos (int unitIndex) {
			int patrolIndex = GetUnitComPatrolIndex(unitIndex);
			Vector2Int[] patrolPathPos = GetUnitComPatrolPathPos(unitIndex);
			int mapX = patrolPathPos[patrolIndex].x;
			int mapY = patrolPathPos[patrolIndex].y;
			return new Vector2Int(mapX, mapY);
		}
		// actionEnd 時
		public static void UpdatePatrol () {
			// Acts on the selected unit only, and advances its patrol index only when the unit
			// stands exactly on the current patrol point.
			int unitIndex = GetSelUnitIndex();
			if (!GetUnitComPatrolUse(unitIndex)) {
				return;
			}
			int mapX = GetUnitMapX(unitIndex);
			int mapY = GetUnitMapY(unitIndex);
			Vector2Int patrolPos = GetUnitComPatrolPos(unitIndex);
			if (mapX != patrolPos.x || mapY != patrolPos.y) {
				// パトロール地点についていなかったら抜ける
				return;
			}
			UserDataStageUnitItem userUnit = GetUserUnit(unitIndex);
			AppDataStageUnitItem appUnitCom = GetUnitCom(unitIndex);
			Vector2Int[] patrolPathPos = GetUnitComPatrolPathPos(unitIndex);
			userUnit.PatrolIndex += 1;
			// Past the last point, the loop type restarts at 0 and the stop type stays on the last
			// point. The release type sets PatrolEnd and leaves PatrolIndex equal to the path
			// length.
			if (userUnit.PatrolIndex >= patrolPathPos.Length) {
				// type
				if (appUnitCom.Patrol.Type == AppDataStageUnitPatrol.TypeLoop) {
					userUnit.PatrolIndex = 0;
				}
				if (appUnitCom.Patrol.Type == AppDataStageUnitPatrol.TypeStop) {
					userUnit.PatrolIndex = patrolPathPos.Length - 1;
				}
				if (appUnitCom.Patrol.Type == AppDataStageUnitPatrol.TypeRelease) {
					userUnit.PatrolEnd = true;
				}
			}
		}

		public static string GetResolveUnitName (int unitIndex) {
			return GetResolveUnitName(GetUnitUnitId(unitIndex));
		}
		private static string GetResolveUnitName (string unitId) {
			AppDataUnitItem appDataUnitItem = AppDataUnit.GetItem(unitId);
			return appDataUnitItem.Name.Get();
		}
		public static string GetResolveUnitGroup (int unitIndex) {
			return GetResolveUnitGroup(GetUnitUnitId(unitIndex));
		}
		public static string GetResolveUnitGroup (string unitId) {
			AppDataUnitItem appDataUnitItem = AppDataUnit.GetItem(unitId);
			return appDataUnitItem.Group;
		}
		public static string GetResolveUnitAttribute (int unitIndex) {
			return GetResolveUnitAttribute(GetUnitUnitId(unitIndex));
		}
		private static string GetResolveUnitAttribute (string unitId) {
			AppDataUnitItem appDataUnitItem = AppDataUnit.GetItem(unitId);
			return appDataUnitItem.Attribute;
		}
		public static bool GetResolveUnitIsStatic (int unitIndex) {
			return GetResolveUnitIsStatic(GetUnitUnitId(unitIndex));
		}
		private static bool GetResolveUnitIsStatic (string unitId) {
			AppDataUnitItem appDataUnitItem = AppDataUnit.GetItem(unitId);
			return appDataUnitItem.IsStatic;
		}
		public static bool GetResolveUnitIsLeader (int unitIndex) {
			return GetUserUnit(unitIndex).AppDataStageUnitItem.IsLeader;
		}
		public static int GetUnitPlayer (int unitIndex) {
			return UserData.StageUnit.Data[unitIndex].Player;
		}
		public static int GetUnitEnemyPlayer (int unitIndex) {
			// With PlayerMax 2 this swaps sides: player 0 gives 1 and player 1 gives 0.
			return (GetUnitPlayer(unitIndex) + 1) % UserDataStageState.PlayerMax;
		}
		public static bool GetUnitPlayerIsUser (int unitIndex) {
			return GetUnitPlayer(unitIndex) == UserDataStageState.PlayerUser;
		}
		public static bool GetUnitPlayerIsCom (int unitIndex) {
			return GetUnitPlayer(unitIndex) == UserDataStageState.PlayerCom;
		}

		// 位置更新
		public static void SetPreMapPosAndMapPos (int newX, int newY) {
			// Acts on the selected unit; its old position is kept in StageState.SelMapPreMoveX/Y
			// before MapX/MapY are overwritten.
			UserDataStageUnitItem userUnit = GetSelUserUnit();
			UserData.StageState.SelMapPreMoveX = userUnit.MapX;
			UserData.StageState.SelMapPreMoveY = userUnit.MapY;
			userUnit.MapX = newX;
			userUnit.MapY = newY;
		}

		// 防御命令
		public static void UnitExecDefense (int unitIndex) {
			UserData.StageUnit.Data[unitIndex].ExecDefense();
		}

		// 開始時再初期化. 開始時と、アクション終了時の復帰
		public static void ResetUnitStartState (int unitIndex) {
			// Clears the per-turn flags and all three modifiers set during play (defense
			// percentage, range and move); HP and position are left as they are.
			UserDataStageUnitItem userUnit = UserData.StageUnit.Data[unitIndex];
			userUnit.IsActionEnd = false;
			userUnit.IsRest = false;
			userUnit.ModDefense = 0;
			userUnit.ModRange = 0;
			userUnit.ModMove = 0;
		}
	}
}
