using UnityEngine;

using TalroTix;
using EllaVik;

using Game;

namespace Sample
{

public class SampleKey
{
	public static async void Update()
	{
		// テストのシーン遷移
		if( Input.GetKeyDown(KeyCode.O) )
		{
			// The method resumes after this await, so the key checks below run only once the fade
			// ends.
			await EllaVik.FadeManagement.FadeOut();
			UnityEngine.SceneManagement.SceneManager.LoadScene(SceneTest.SceneTestSub.Path);
		}

		// セーブテスト処理
		if( Input.GetKeyDown(KeyCode.I) )
		{
			UtilGameData.SaveGameData(Holder.UserData);
			Debug.Log( "--- Save --- GameData.instance : " + Holder.UserData );
		}
		// ロードテスト処理
		if( Input.GetKeyDown(KeyCode.U) )
		{
			UserData userData = UtilGameData.LoadGameData<UserData>();
			// A failed load leaves the current data in place.
			if( userData != null )
			{
				Holder.UserData = userData;
			}
			Debug.Log( "--- LOAD --- GameData.instance : " + Holder.UserData );
		}
		// オーディオテスト処理
		if( Input.GetKeyDown(KeyCode.Y) )
		{
			AudioSeManagement.Play("Test/Audio/se1", 1f);
		}
	}
}
}
