/*
 * Shows a 100 by 100 click-prompt image on "CanvasText" near the bottom-right corner, spinning
 * clockwise at 50 degrees per second. Awake positions this object and creates the image child,
 * which Update rotates every frame.
 */
using UnityEngine;
using UnityEngine.UI;

using Game;

namespace SceneStory
{
public class UIStoryClickPointer : MonoBehaviour
{
	// 基本の大きさ
	private static int s_base = 100;

	// 表示位置
	private float _x = EllaVik.UtilUI.ScreenW/2-s_base*0.6f;
	private float _y = -EllaVik.UtilUI.ScreenH/2+s_base*0.6f;

	// 画像の大きさ
	private int _w = s_base;
	private int _h = s_base;


	//----------------------------------------
	private EllaVik.UIImage _uiImage;


	private void Awake()
	{
		// キャンバス
		Canvas canvas;
		canvas = EllaVik.UtilUI.InitCanvas("CanvasText");

		// キャンバス設定
		this.transform.SetParent(canvas.transform, false);
		this.transform.localPosition = new Vector3(_x, _y, 0);

		// 画像
		InitImage();
	}

	private void Update()
	{
		float delta = Time.deltaTime;
		// Scaling by deltaTime keeps the spin at 50 degrees per second whatever the frame rate;
		// negative z turns clockwise.
		_uiImage.GetComponent<RectTransform>().Rotate(0, 0, -delta*50);
	}

	// 基本構成
	public void InitImage()
	{
		// 基本画像
		_uiImage = InitImageBase();
	}

	// 基本構成生成
	public EllaVik.UIImage InitImageBase()
	{
		// 背景
		EllaVik.UIImage uiImage;
		uiImage = new GameObject("BG").AddComponent<EllaVik.UIImage>();

		// キャンバス設定
		uiImage.transform.SetParent(this.transform, false);
		uiImage.SetScale(_w, _h);
		uiImage.SetPos(_x, _y);

		// 画像読み込み
		Sprite spriteBG;
		// The sprite is assigned after scale and position, through Init.
		spriteBG = EllaVik.UIImage.LoadSprite("Image/UIParts/pointer_click");

		// 背景色設定
		uiImage.Init(spriteBG);
		return uiImage;
	}
}

}
