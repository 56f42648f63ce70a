/*
 * Holds the story's background and character images on "CanvasImage", inside a masked area the
 * full screen width and five sevenths of its height, raised toward the top. LoadBG swaps the
 * background sprite. LoadChara adds scaled character images and records them, so ClearChara can
 * destroy them all and empty the list.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Game;

namespace SceneStory
{

public class UIStoryImage : MonoBehaviour
{
	// 表示位置
	private int _x = 0;
	/// <summary>
	/// Reads the static s_h, which is initialized before any instance. A 1080-high screen gives s_h
	/// 772 and _y (1080-772)/2 = 154.
	/// </summary>
	private int _y = (EllaVik.UtilUI.ScreenH-s_h)/2;

	// サイズ
	private int _w = EllaVik.UtilUI.ScreenW;
	/// <summary>
	/// 1080 times 5 divided by 7 is 771.43, which rounds up to 772.
	/// </summary>
	private static int s_h = (int)Math.Ceiling((EllaVik.UtilUI.ScreenH * 5) / (7.0));
	private int _h = s_h;


	private EllaVik.UIImage _uiImageBG;

	private List<EllaVik.UIImage> _uiImageCharaList = new List<EllaVik.UIImage>();


	private void Awake()
	{
		// キャンバス
		Canvas canvas;
		canvas = EllaVik.UtilUI.InitCanvas("CanvasImage");

		// キャンバス設定
		this.transform.SetParent(canvas.transform, false);
		this.transform.localPosition = new Vector3(_x, _y, 0);

		// 範囲
		RectMask2D rectMask2D;
		rectMask2D = this.gameObject.AddComponent<RectMask2D>();
		rectMask2D.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _w);
		rectMask2D.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _h);
		// Negative padding widens the clip rectangle by 2 on each side, so edge pixels of images
		// sized exactly to the area are not cut.
		rectMask2D.padding = new Vector4(-2, -2, -2, -2);

		// 基本画像
		InitBG();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void InitBG()
	{
		// 背景
		_uiImageBG = new GameObject("BG").AddComponent<EllaVik.UIImage>();

		// キャンバス設定
		_uiImageBG.transform.SetParent(this.transform, false);
		// LoadBG later swaps only the sprite, so the size set here is kept.
		_uiImageBG.SetScale(_w, _h);
	}

	// 背景設定
	public void LoadBG(string pathImage)
	{
		// 画像読み込み
		Sprite spriteBG;
		spriteBG = EllaVik.UIImage.LoadSprite(pathImage);

		// 背景色設定
		_uiImageBG.SetSprite(spriteBG);
	}

	// キャラ表示
	public void LoadChara(string pathImage, float x, float y, float wRate, float hRate)
	{
		// 新規キャラ生成
		EllaVik.UIImage uiImageChara;
		uiImageChara = new GameObject("Chara").AddComponent<EllaVik.UIImage>();

		// キャンバス設定
		uiImageChara.transform.SetParent(this.transform, false);

		// 画像読み込み
		Sprite spriteChara;
		spriteChara = EllaVik.UIImage.LoadSprite(pathImage);

		// キャラ色設定
		uiImageChara.Init(spriteChara);
		uiImageChara.SetPos(x, y);

		// 大きさ変更
		Vector3 scale;
		scale = uiImageChara.GetScale();
		// The rates multiply whatever scale Init left; 0.8 on 500 gives 400.
		uiImageChara.SetScale(scale.x * wRate, scale.y * hRate);

		// 生成したキャラを掃除リストに登録
		_uiImageCharaList.Add(uiImageChara);
	}

	public void ClearChara()
	{
		// 中身をそれぞれのgameObjectを削除
		foreach(EllaVik.UIImage uiImage in _uiImageCharaList)
		{
			Destroy(uiImage.gameObject);
		}
		// resize
		_uiImageCharaList.Clear();
	}
}

}
