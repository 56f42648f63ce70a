/*
 * Runtime turn state for a stage: whose turn it is, the current phase and the current selection,
 * plus the player and phase constants.
 */
using System;
using UnityEngine;

namespace Game {
    [Serializable]
	public class UserDataStageState {
		[NonSerialized]
		public static readonly int PlayerUser = 0;
		[NonSerialized]
		public static readonly int PlayerCom = 1;
		/// <summary>
		/// Holder.GetUnitEnemyPlayer uses this as the modulus that wraps player numbers.
		/// </summary>
		[NonSerialized]
		public static readonly int PlayerMax = 2;
		
		// Phase 順
		[NonSerialized]
		public static readonly int PhasePlayerStart = 0;// プレイヤー開始.
		[NonSerialized]
		public static readonly int PhaseSelMapUnit = 1;// 盤上ユニット選択.
		[NonSerialized]
		public static readonly int PhaseSelMapMove = 2;// 移動位置選択.
		[NonSerialized]
		public static readonly int PhaseSelListAction = 3;// リスト選択アクション.
		[NonSerialized]
		public static readonly int PhaseSelMapAction = 4;// 盤上位置選択アクション.
		[NonSerialized]
		public static readonly int PhaseExecAction = 5;// アクションの実行.
		[NonSerialized]
		public static readonly int PhaseOneUnitEnd = 6;// 1体のユニット終了.
		[NonSerialized]
		public static readonly int PhasePlayerEnd = 7;// プレイヤー終了.
		
		[NonSerialized]
		public int Player = PlayerUser;// プレイヤーユーザーから始める
		[NonSerialized]
		public int Phase = PhasePlayerStart;

		/// <summary>
		/// Turn is the only instance field here without [NonSerialized], so it is the one value of
		/// this class kept in saved data.
		/// </summary>
		public int Turn = 0;

		[NonSerialized]
		public int SelUnitIndex = -1;// 行動するユニットの UserData.StageUnit.Data indexを記録.
		[NonSerialized]
		public int SelMapPreMoveX = -1;
		[NonSerialized]
		public int SelMapPreMoveY = -1;
		[NonSerialized]
		public string SelActionId = "";
		[NonSerialized]
		public int SelMapActionX = -1;
		[NonSerialized]
		public int SelMapActionY = -1;

		/// <summary>
		/// Clears the selected unit, action and target cell; SelMapPreMoveX/Y, Player, Phase and
		/// Turn are left unchanged.
		/// </summary>
		public void ResetSel () {
			SelUnitIndex = -1;
			SelActionId = "";
			SelMapActionX = -1;
			SelMapActionY = -1;
		}
	}
}
