/*
 * Scene script for the story scene. On Start it starts logging, fades in, plays BGM and runs a
 * StoryManagement, and each frame it runs the shared input handling. The sceneUnloaded handler
 * removes itself on the first unload, so the registration lasts only one scene change.
 */
using UnityEngine;
using System; // for Action<>

using UnityEngine.SceneManagement;
using EllaVik; //ユーティリティ関数
using Game; //ゲーム設定
using Cysharp.Threading.Tasks; //async await

namespace SceneStory {
public class SceneStory : MonoBehaviour {

	public static readonly string Name = "SceneStory";
	public static readonly string Path = "Scenes/" + Name;

	//-------------------------------------------------------------------------------
	// ストーリー
	//-------------------------------------------------------------------------------
	// start
	void Start () {
		TalroTix.UtilLog.StartLog();

		// シーンを抜ける時の登録
		SceneManager.sceneUnloaded += SceneUnloaded;

		// フェードイン開始
		FadeManagement.FadeIn();

		//　BGMを再生する
		AppAudioManagement.PlayBgm();

		// ストーリーの実行
		StoryManagement managementStory = new StoryManagement ();
		managementStory.Start ();
	}

	// update
	void Update () {
		//unity共通処理
		UtilUI.InputCommon();
	}

	// シーンを抜ける時の登録
	void SceneUnloaded (Scene thisScene) {
		//登録解除
		SceneManager.sceneUnloaded -= SceneUnloaded;
	}
}

}
