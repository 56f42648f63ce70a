/*
 * Runs one story scene. It either waits one fade duration when the debug skip flag is set, or
 * plays the story chosen by the current scene state and waits for it to end. From the pre-battle
 * state it then goes to the war scene. Otherwise it saves progress and loads the world scene, or
 * the title scene when the selected field is marked to return there on a win.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using EllaVik;
using Cysharp.Threading.Tasks;
using Game;

namespace SceneStory
{

public class StoryManagement
{
	// デバッグでメッセージのスキップ
	private bool _isDebugSkipMessage = DebugManagement.StoryManagement.IsDebugSkipMessage;

	public async void Start()
	{
		if( _isDebugSkipMessage == true )
		{
			// Waiting one fade length keeps the timing close to the normal path before fading out.
			await UniTask.Delay(TimeSpan.FromSeconds(EllaVik.FadeManagement.TimeFade), ignoreTimeScale:true);
		}
		else
		{
			// UIストーリー生成
			UIStory uiStory;
			uiStory = new GameObject("UIStory").AddComponent<UIStory>();

			// 読み込むストーリーパス
			string pathStory;
			pathStory = GetStoryPath();

			// ストーリー読み込み
			uiStory.LoadStory(pathStory);
			await uiStory.WaitEnd();
		}

		// 戦争前の場合は戦争へ遷移
		if( Holder.UserData.Global.SceneStateNow == UserDataGlobal.SceneStateStoryBefore )
		{
			// 戦争に遷移
			Holder.UserData.Global.IsWar = false;

			// The state switches to war only after the fade finishes, just before the scene load.
			await EllaVik.FadeManagement.FadeOut();

			Holder.UserData.Global.SceneStateNow = UserDataGlobal.SceneStateWar;
			SceneManager.LoadScene(SceneWar.SceneWar.Path);
		}
		else
		{
			// 進行状況を保存
			Holder.UserData.Save();

			// ワールドに遷移
			await EllaVik.FadeManagement.FadeOut();

			// タイトルに戻る処理
			Holder.UserData.Global.SceneStateNow = UserDataGlobal.SceneStateWorld;
			string selFieldId;
			selFieldId = Holder.UserData.Global.SelFieldId;

			AppDataWorldField appDataWorldField;
			appDataWorldField = Holder.AppDataWorld.FindFieldFromId(selFieldId);

			// An unknown field id yields null and falls back to the world scene.
			if( (appDataWorldField != null) && (appDataWorldField.WinToTitle == true) )
			{
				SceneManager.LoadScene(SceneTitle.SceneTitle.Path);
			}
			else
			{
				SceneManager.LoadScene(SceneWorld.SceneWorld.Path);
			}
		}
	}


	public string GetStoryPath()
	{
		// Any state other than the three story states returns this empty path.
		string pathStory = "";

		string sceneStateNow = Holder.UserData.Global.SceneStateNow;

		if( sceneStateNow == UserDataGlobal.SceneStateStoryBefore )
		{
			pathStory = Holder.AppDataWorld.GetSelFieldStoryBeforePath();
		}
		else if( sceneStateNow == UserDataGlobal.SceneStateStoryWin )
		{
			pathStory = Holder.AppDataWorld.GetSelFieldStoryWinPath();
		}
		else if( sceneStateNow == UserDataGlobal.SceneStateStoryLose )
		{
			pathStory = Holder.AppDataWorld.GetSelFieldStoryLosePath();
		}

		return pathStory;
	}
}
}
