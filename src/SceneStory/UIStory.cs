/*
 * Presents a story as a sequence of items. Awake places it on "Canvas" with a full-screen
 * clickable image and creates the image, text and click-pointer children. LoadStory or SetStory
 * resets the position and shows the first displayable item. Each click, listed key, or AutoClick
 * step calls ProcMessage, which skips items carrying a Comment and shows the next one. Once past
 * the last item, the next advance sets _isEnd, which WaitEnd polls; Delete destroys this object
 * plus the image and text canvases.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using EllaVik;
using Cysharp.Threading.Tasks;
using Game;

namespace SceneStory
{
public class UIStory : MonoBehaviour
{
	private UIStoryImage _uiStoryImage;
	private UIStoryText _uiStoryText;
	private UIStoryClickPointer _uiStoryClickPointer;

	private AppDataStory _appDataStory;
	private int _indexStory;
	private bool _isEnd;
	/// <summary>
	/// One delegate serves both the clickable and the keyboard, so both advance the story the same
	/// way.
	/// </summary>
	private Action<PointerEventData> _actionClick;

	private void Awake()
	{
		// キャンバス
		Canvas canvas;
		canvas = EllaVik.UtilUI.InitCanvas("Canvas");

		// キャンバス設定
		this.transform.SetParent(canvas.transform, false);

		// クリック誘導の黒い背景
		Sprite spriteBG;
		spriteBG = EllaVik.UIImage.CreateSprite(1, 1);

		UIImage uiImageClickable;
		uiImageClickable = new GameObject("Clickable").AddComponent<UIImage>();
		uiImageClickable.Init(spriteBG);
		uiImageClickable.transform.SetParent(this.transform, false);
		// A 1 by 1 sprite scaled to the screen size covers the whole screen, e.g. 1920 by 1080, so
		// a click anywhere reaches the clickable.
		uiImageClickable.SetScale(EllaVik.UtilUI.ScreenW, EllaVik.UtilUI.ScreenH);

		// クリックイベント初期化
		InitClick();

		// ストーリー用の画像
		_uiStoryImage = new GameObject("UIStoryImage").AddComponent<UIStoryImage>();

		// ストーリー用のテキスト
		_uiStoryText = new GameObject("UIStoryText").AddComponent<UIStoryText>();

		// ストーリー用のクリックマーク
		_uiStoryClickPointer = new GameObject("UIStoryClickPointer").AddComponent<UIStoryClickPointer>();
	}
	private void Update()
	{
		// どれかキー押したら処理
		bool isPress = false;
		if( Input.GetKeyDown(KeyCode.Return     ) == true ){ isPress = true; }
		if( Input.GetKeyDown(KeyCode.Space      ) == true ){ isPress = true; }
		if( Input.GetKeyDown(KeyCode.KeypadEnter) == true ){ isPress = true; }
		if( Input.GetKeyDown(KeyCode.RightArrow ) == true ){ isPress = true; }
		if( Input.GetKeyDown(KeyCode.LeftArrow  ) == true ){ isPress = true; }
		if( Input.GetKeyDown(KeyCode.UpArrow    ) == true ){ isPress = true; }
		if( Input.GetKeyDown(KeyCode.DownArrow  ) == true ){ isPress = true; }

		if( isPress == true )
		{
			// Set by InitClick during Awake; the null event data is ignored by the lambda.
			_actionClick(null);
		}
	}

	public void LoadStory(string path)
	{
		// Resetting the index and end flag lets a reused instance restart from the first item.
		_appDataStory = AppDataStory.Load(path);
		_indexStory = 0;
		_isEnd = false;
		ProcMessage();
	}

	public void SetStory(AppDataStoryItem[] data)
	{
		_appDataStory = new AppDataStory();
		_appDataStory.Data = data;
		_indexStory = 0;
		_isEnd = false;
		ProcMessage();
	}

	public async UniTask WaitEnd()
	{
		// Checks once per frame and completes only after ProcMessage has run with no items left.
		await UniTask.WaitUntil(() => _isEnd);
	}

	public async UniTask AutoClick(float waitSec)
	{
		_uiStoryClickPointer.gameObject.SetActive(false);

		// 待機する処理はここから /////
		float countUnit = 0.01f;
		int countMax;
		// Splits the wait into 0.01-second steps; waitSec 2 gives 200 steps.
		countMax = (int)(waitSec / countUnit);

		// waitSec秒待つ
		float timeStart = 0;
		timeStart = Time.time;

		// indexがまだ進んでいないか監視
		int indexNow = 0;
		indexNow = _indexStory;

		int i = 0;
		// Each item gets one wait followed by one ProcMessage; the method returns as soon as
		// _isEnd is set.
		for(i=0; i<_appDataStory.Data.Length; i++)
		{
			int count = 0;
			for(count=0; count<countMax; count++)
			{
				// ストーリーが終わっていたら終了
				if(_isEnd == true){ return; }

				// カウントをリセット
				if(indexNow != _indexStory)
				{
					// A manual advance during the wait restarts the window, so every message gets
					// a full waitSec after it appears.
					count = 0;
					timeStart = Time.time;
					indexNow = _indexStory;
				}
				else
				{
					// 実際に待てるか
					if(Time.time - timeStart >= waitSec)
					{
						break;
					}

					// カウント単位で細切れに待つ
					await UniTask.Delay(TimeSpan.FromSeconds(countUnit), ignoreTimeScale:true);
				}
			}

			// 次のメッセージを出す
			ProcMessage();
		}
	}

	// 削除する時に呼ぶ
	public void Delete()
	{
		// Destroy takes effect at the end of the frame, so the lines below still run on this
		// object.
		Destroy(this.gameObject);

		// 画像表示に使ったキャンバスを削除
		_uiStoryImage = null;
		// 画像表示に使ったキャンバスを削除
		Destroy(EllaVik.UtilUI.FindFromRoot<Canvas>("CanvasImage").gameObject);

		// テキスト表示に使ったキャンバスを削除
		_uiStoryText = null;
		_uiStoryClickPointer = null;

		// テキスト表示に使ったキャンバスを削除
		Destroy(EllaVik.UtilUI.FindFromRoot<Canvas>("CanvasText").gameObject);
	}

	// ストーリーの画面全体をクリック可能にする
	public void InitClick()
	{
		// クリックイベントを保持しておく
		_actionClick = (eventData) =>
		{
			ProcMessage();
		};

		// 画面クリックイベント登録
		UIClickable uiClickable;
		uiClickable = this.gameObject.AddComponent<UIClickable>();
		uiClickable.OnClickCallback = _actionClick;
	}

	public void ProcMessage()
	{
		// こっち / すでに最後ならこっちに来る
		if( _indexStory >= _appDataStory.Data.Length )
		{
			_isEnd = true;
			return;
		}

		// これをループしている間に終わったらループを抜けることになる
		while( _indexStory < _appDataStory.Data.Length )
		{
			AppDataStoryItem item;
			item = _appDataStory.Data[_indexStory];

			AppDataStoryChara applyAllChara;
			applyAllChara = Holder.AppDataConfig.AppDataStoryApplyAllChara;

			// 表示するものがメッセージの場合
			if( item.Comment == null )
			{
				ShowMessage(item, applyAllChara);
				// 終わったのでインデックスインクリメント
				_indexStory++;
				break;
			}
			else
			// コメントのような表示しないものであればスキップ
			{
				// 終わったのでインデックスインクリメント
				_indexStory++;
			}
		}
	}

	/// <summary>
	/// Applies the background, the message lines joined by newlines, the name, and the characters,
	/// replacing earlier ones. It then awaits the BGM fade. Sound effects are scheduled only after
	/// that await completes.
	/// </summary>
	public async void ShowMessage(AppDataStoryItem storyItem, AppDataStoryChara applyAllChara)
	{
		// 背景生成
		if( storyItem.PathBG != null )
		{
			_uiStoryImage.LoadBG(storyItem.PathBG);
		}

		// メッセージ
		if( storyItem.Message != null )
		{
			_uiStoryText.SetMessage(string.Join("\n", storyItem.Message));
		}

		// 名前
		if( storyItem.Name != null )
		{
			_uiStoryText.SetName(storyItem.Name);
		}


		if( storyItem.Chara != null )
		{
			_uiStoryImage.ClearChara();

			// 大きさ変更
			foreach(AppDataStoryChara chara in storyItem.Chara)
			{
				// Per-character rates are multiplied by the global ones; 0.5 times a global 2
				// gives 1.
				float wRate = chara.WRate;
				float hRate = chara.HRate;

				float x = chara.X;
				float y = chara.Y;

				// 全キャラに適応
				if(applyAllChara != null)
				{
					// 割合だけ掛けて終わり
					wRate *= applyAllChara.WRate;
					hRate *= applyAllChara.HRate;

					// 位置は全キャラに適応するときなにか計算したいかもしれないので式でだす
					x *= x * chara.X;
					y *= y * chara.Y;
				}

				_uiStoryImage.LoadChara(chara.Path, chara.X, chara.Y, wRate, hRate);
			}
		}

		// BGMが存在するか調べる。
		if( storyItem.Bgm != null )
		{
			if( storyItem.Bgm.Path != null )
			{
				AppDataStoryBgm bgm;
				bgm = storyItem.Bgm;
				await EllaVik.AudioBgmManagement.PlayWithFade(bgm.Path, bgm.OutSec, bgm.MidSec, bgm.InSec);
			}
		}


		// SEが存在するか
		if( storyItem.Se != null )
		{
			foreach(AppDataStorySe se in storyItem.Se)
			{
				// The clip is loaded now, while playback waits WaitSec in a fire-and-forget task,
				// so several effects count their delays in parallel.
				EllaVik.AudioSeManagement.LoadAudioClip(se.Path);

				// 発音
				UniTask.Create( async () =>
				{
					await UniTask.Delay(TimeSpan.FromSeconds(se.WaitSec), ignoreTimeScale:true);
					EllaVik.AudioSeManagement.Play(se.Path, se.Volume);
				});
			}
		}
	}
}

}
