/*
 * Loads application-wide default settings from the JSON resource at s_path into this serializable
 * class, whose one field holds an AppDataStoryChara value.
 */
using TalroTix;

namespace Game
{

//################################################################
// アプリケーション共通の定義データ
//################################################################
/// <summary>
/// AppDataConfig
///   App全体のデフォルトconfig
/// </summary>
[System.Serializable]
public class AppDataConfig
{
//========
	private static readonly string s_path = "Json/Common/app_data_config";

//========
	public AppDataStoryChara AppDataStoryApplyAllChara;

//================================================================
//========
	public static AppDataConfig Load()
	{
		// Each call parses the resource again and returns a new object; nothing is cached here.
		return UtilJSON.LoadResource<AppDataConfig>(s_path);
	}
}

}
