/*
 * Serializable save root holding the persistent Global block plus the current stage's state, units
 * and event flags; Load copies it from storage and Save writes it with a log copy.
 */
using System;
using UnityEngine;
using TalroTix;

namespace Game {
	[Serializable]
	public class UserData {
		public UserDataGlobal Global;// 状態を持たない値は、gloabalみたいな名前にして纏める。

		public UserDataStageState StageState;
		public UserDataStageUnit StageUnit;
		public UserDataStageEvent StageEvent;

		/// <summary>
		/// Copies each field from the stored instance; in both paths, the loaded enemy move speed
		/// is then pushed into SceneWar.UIStageUnit.MoveFastSec.
		/// </summary>
		public void Load () {
			UserData data = UtilGameData.LoadGameData<UserData>();
			if (data != null) {
				Global = data.Global;
				StageState = data.StageState;
				StageUnit = data.StageUnit;
				StageEvent = data.StageEvent;
			} else {
				Global = new UserDataGlobal();
			}

			SceneWar.UIStageUnit.MoveFastSec = Global.EnemyMoveSpeed;
		}
		public void Save () {
			UtilGameData.SaveGameData<UserData>(this);
			UtilGameData.SaveGameDataLogAutoDel<UserData>(this);
		}
	}
}
