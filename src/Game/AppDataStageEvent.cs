/*
 * Loads the event list for the selected field, first from the language-specific resource path
 * given by UtilLang and then from the plain path when that load returns null. Each event item
 * pairs a Condition, a MapId and a Click string with an array of AppDataStoryItem entries, and the
 * static strings name values for Condition and Click.
 */
using TalroTix;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game
{
//################################################################
// ステージのイベントに関するデータ
//################################################################
/// <summary>
/// AppDataStageEvent
/// </summary>
[System.Serializable]
public class AppDataStageEvent
{
//========
	public AppDataStageEventItem[] Data;

//================================================================
//========
	public static AppDataStageEvent LoadSelField()
	{
		string path = Holder.AppDataWorld.GetSelFieldEventPath();

		// 言語の追加
		AppDataStageEvent appDataStageEvent = UtilJSON.LoadResource<AppDataStageEvent>(UtilLang.GetPathWithLang(path));
		// When both loads return null, null is returned to the caller.
		if(appDataStageEvent == null)
		{
			appDataStageEvent = UtilJSON.LoadResource<AppDataStageEvent>(path);
		}

		return appDataStageEvent;
	}
}

//########################################
/// <summary>
/// AppDataStageEventItem
/// </summary>
[System.Serializable]
public class AppDataStageEventItem
{
	[System.NonSerialized]
	public static readonly string ConditionAction = "action";
	[System.NonSerialized]
	public static readonly string ConditionDamage = "damage";
	[System.NonSerialized]
	public static readonly string ConditionRemove = "remove";

	[System.NonSerialized]
	public static readonly string ClickUse = "use";
	[System.NonSerialized]
	public static readonly string ClickAuto = "auto";

	public string Condition;
	public string MapId;
	public string Click;
	public AppDataStoryItem[] Data;
}
}
