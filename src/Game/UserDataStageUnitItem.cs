/*
 * Serializable battle state for one unit on a stage: side, HP, map position, modifiers, rest and
 * action flags, and patrol progress. It links to the unit's stage definition, which supplies the
 * unit id and map id.
 */
using System;
using UnityEngine;
using TalroTix;
	
namespace Game
{
	[Serializable]
    public class UserDataStageUnitItem
    {
        public int Player;
        public int Hp;
        public int MapX;
        public int MapY;
        /// <summary>
        /// Defense modifier as a percentage, raised by ExecDefense.
        /// </summary>
        public int ModDefense; //防御率%

        public int ModRange; // 攻撃射程
        public int ModMove; // 移動力

        public bool IsRest; // 休憩したか
        public bool IsActionEnd; // 行動終了か

        public int PatrolIndex; // 偵察ユニット使用時に用いる
        public bool PatrolEnd; // 偵察終了したかどうか

		/// <summary>
		/// The unit id and map id getters read from this, so it must be set before they are called.
		/// </summary>
		public AppDataStageUnitItem AppDataStageUnitItem;

        public string GetUnitId ()
        {
			return AppDataStageUnitItem.UnitId;
		}

        public string GetMapId()
        {
			return AppDataStageUnitItem.MapId;
		}
		
        public void ExecDefense ()
        {
            // Each call adds another 100 and marks the unit as rested. For example, two calls in a
            // row give 200.
            ModDefense += 100;
			IsRest = true;
		}
	}
}
