/*
 * Serializable growth record for one unit id, kept in UserDataGlobal.GrowthUnit and read by every
 * stage slot that has that id.
 */
using System;
using UnityEngine;
using TalroTix;
using EllaVik;
using Game;

namespace Game {
	/**
	 * ユニットごとに変化する、場面を跨いで情報
	 */
	[Serializable]
	public class UserDataGrowthUnit {
		public string UnitId;// グロースユニットの unit_id
		public int Exp;// 経験値.
		public int Level;// 数値とは別に、レベルを持つようにして、ユニットの情報は、それのみを参照する事にする.

		/// <summary>
		/// Holds the stats Holder interpolates for Level; when a record exists, these replace the
		/// master Hp and Defense.
		/// </summary>
		public int Hp;
		public int Defense;
	}
}
