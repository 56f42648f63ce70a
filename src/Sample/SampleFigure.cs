/*
 * Builds a red 200 by 100 rounded-rectangle sprite, shows it as a UI image on the generated
 * canvas, and attaches a per-frame callback that drives it from input. On every frame, holding the
 * select key tints it half-transparent green, each arrow-key press moves it 32 units, and the
 * stick axes grow or shrink its scale.
 */
using UnityEngine;
using UnityEngine.UI;

using EllaVik;

namespace Sample
{

public class SampleFigure
{

	public static void Init()
	{
		Canvas c = EllaVik.UtilUI.InitCanvas("GenerateCanvas");

		// 図の大きさ
		int w = 200;
		int h = 100;

		// 描いたものを保存する画像
		Sprite spriteFigure;
		spriteFigure = UIImage.CreateSprite(w, h);

		// 色
		Color color;
		color = new Color(1, 0, 0, 1);

		// 丸い形を描く
		UtilPixel.DrawRoundRect(spriteFigure.texture, color, 0, 0, w, h, 30);

		// 画像
		UIImage uiFigure;
		uiFigure = new GameObject("Image").AddComponent<UIImage>();

		// 図を設定
		uiFigure.Init(spriteFigure);

		// UIをキャンパスに張り付ける
		uiFigure.transform.SetParent(c.transform, false);
		// For a 1920 by 1080 screen this passes x 860 and y -490, offsetting by half the screen
		// minus half the figure on each axis.
		uiFigure.SetPos(UtilUI.ScreenW/2-w/2, -(UtilUI.ScreenH/2-h/2));

		// 画像のコンポーネント
		Image uiFigureImage = uiFigure.GetComponent<Image>();

		// 連続処理コンポーネント追加
		UIUpdate uiUpdate;
		uiUpdate = uiFigure.gameObject.AddComponent<UIUpdate>();

		// 連続処理
		uiUpdate.UpdateCallback = () =>
		{
			// 判定キーを押したらマーク表示
			if( UtilInput.GetKey(UtilInput.KeySel) )
			{
				uiFigureImage.color = new Color(0, 1, 0, 0.5f);
			}
			else
			{
				// The else branch restores opaque white, so the tint lasts only while the key is
				// held.
				uiFigureImage.color = new Color(1, 1, 1, 1);
			}

			// 十字キーで移動
			Vector3 pos = uiFigure.GetPos();

			int diffX = 0;
			int diffY = 0;

			// GetKeyDown is true only on the press frame, so one press moves exactly 32; if up and
			// down fire together, down wins because it is assigned later.
			if( UtilInput.GetKeyDown(UtilInput.KeyUp) )
			{
				diffY = 32;
			}
			if( UtilInput.GetKeyDown(UtilInput.KeyDown) )
			{
				diffY = -32;
			}

			if( UtilInput.GetKeyDown(UtilInput.KeyRight) )
			{
				diffX = 32;
			}
			if( UtilInput.GetKeyDown(UtilInput.KeyLeft) )
			{
				diffX = -32;
			}

			uiFigure.SetPos(pos.x + diffX, pos.y + diffY, pos.z);

			// スティックで拡大縮小
			UtilInput.GetAxis( (axisX, axisY) =>
			{
				// テンポよく変える補正値
				float correctionValue = 0;
				correctionValue = 60;

				float correctionX = 0;
				float correctionY = 0;

				// The scale change is applied per frame, not per second; an axis of 0.5 adds 30 to
				// the scale on every frame it is held.
				correctionX = axisX * correctionValue;
				correctionY = axisY * correctionValue;

				// 大きさを変える
				Vector3 scale = uiFigure.GetScale();
				uiFigure.SetScale(scale.x+correctionX, scale.y+correctionY);
			});
		};
	}

}
}
