/*
 * Loads the unit list for the selected field from a JSON resource. LoadSupport returns its
 * argument unchanged, keeping the same call shape as AppDataStageMap.LoadSupport. Each item links
 * a unit's MapId on the map to its UnitId and carries its parent, leader flag, position type,
 * target choice, search range, rate and patrol settings, with defaults set by field initializers.
 */
using System.Collections.Generic;
using TalroTix;
using UnityEngine;

namespace Game
{

//################################################################
// ステージのユニットに関するデータ
//################################################################
/// <summary>
/// AppDataStageUnit
/// </summary>
[System.Serializable]
public class AppDataStageUnit
{
//========
	public List<AppDataStageUnitItem> Data;

//================================================================
//========
	public static AppDataStageUnit LoadSelField()
	{
		return Load(Holder.AppDataWorld.GetSelFieldUnitPath());
	}
	public static AppDataStageUnit Load(string path)
	{
		return LoadSupport(UtilJSON.LoadResource<AppDataStageUnit>(path));
	}

//========
	/// <summary>
	/// LoadSupport
	///   Loadした時にデータに様々な調整をかける
	/// </summary>
	public static AppDataStageUnit LoadSupport(AppDataStageUnit appDataStageUnit)
	{
		// No adjustment is made; a null load is passed through as null.
		return appDataStageUnit;
	}
}

//########################################
/// <summary>
/// AppDataStageUnitItem
/// </summary>
[System.Serializable]
public class AppDataStageUnitItem
{
	[System.NonSerialized]
	public static readonly string ParentBlank = "-";

	[System.NonSerialized]
	public static readonly string PosTypeFront = "front";
	[System.NonSerialized]
	public static readonly string PosTypeBack = "back";
	[System.NonSerialized]
	public static readonly string PosTypeRight = "right";
	[System.NonSerialized]
	public static readonly string PosTypeLeft = "left";

	[System.NonSerialized]
	public static readonly string TargetLeader = "leader";
	[System.NonSerialized]
	public static readonly string TargetNear = "near";
	[System.NonSerialized]
	public static readonly string TargetMinHp = "min_hp";

//========
	public string MapId;
	/// <summary>
	/// In generated stages, UnitId is resolved to a group by Holder.GetResolveUnitGroup. MapId,
	/// declared above, takes the m&lt;n&gt; or e&lt;n&gt; form that
	/// AppDataStageMap.GetMapNFromUnitMapId turns into a unitNum tile number.
	/// </summary>
	public string UnitId;
	/// <summary>
	/// Parent defaults to ParentBlank ("-"). Below it, PosType also defaults to "-", which is none
	/// of the PosType constants, Target defaults to TargetMinHp and Search defaults to 100.
	/// </summary>
	public string Parent = AppDataStageUnitItem.ParentBlank;
	/// <summary>
	/// IsLeader
	///   リーダーか？
	/// </summary>
	public bool IsLeader;
	/// <summary>
	/// PosType
	/// </summary>
	public string PosType = "-";
	/// <summary>
	/// Target
	///   中心解除する対象
	/// </summary>
	public string Target = TargetMinHp;
	/// <summary>
	/// Search
	///   探索する範囲
	/// </summary>
	public int Search = 100;
	/// <summary>
	/// FixRate
	///   補正率 見た目の倍率,個性の予測平均値,パラメータの予測平均値を使う
	/// </summary>
	// 見た目
	public float FixRate;

	/// <summary>
	/// Patrol has no initializer, so an item built in code starts with null here.
	/// </summary>
	public AppDataStageUnitPatrol Patrol;
}

//########################################
/// <summary>
/// AppDataStageUnitPatrol
/// </summary>
[System.Serializable]
public class AppDataStageUnitPatrol
{
//========
	[System.NonSerialized]
	public static readonly string TypeLoop = "Loop";
	/// <summary>
	/// These are the three Type values. Type defaults to TypeLoop and Path to an empty array, while
	/// PathPos has no initializer.
	/// </summary>
	[System.NonSerialized]
	public static readonly string TypeStop = "Stop";
	[System.NonSerialized]
	public static readonly string TypeRelease = "Release";

//========
	/// <summary>
	/// Path
	///   巡回パス
	/// </summary>
	public int[] Path = new int[]{};
	/// <summary>
	/// PathPos
	///   巡回パス座標 
	/// </summary>
	public Vector2Int[] PathPos;
	/// <summary>
	/// Type
	///   巡回タイプ
	/// </summary>
	public string Type = TypeLoop;
}
}
