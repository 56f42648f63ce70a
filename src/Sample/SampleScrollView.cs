/*
 * Builds a 400 by 600 scroll view at (700, 200) on its own canvas with sorting order 1, and fills
 * its content with 20 black Arial text rows. Each row is made clickable: pressing turns it blue,
 * releasing turns it red, and a click logs the row number twice, one second apart, then destroys
 * the whole scroll view.
 */
using UnityEngine;
using UnityEngine.UI;

using EllaVik;

namespace Sample
{

public class SampleScrollView
{
	public static void Init()
	{

		// 基本情報
		int startX = 700;
		int startY = 200;
		int width = 400;
		int height = 600;

		// キャンバスの順番
		int sortOrder = 1;

		// 構築
		UIScrollView uiScrollView;
		uiScrollView = new GameObject("ScrollVeiw").AddComponent<UIScrollView>();
		uiScrollView.Init("ScrollVeiwCanvas");
		uiScrollView.SetRect(startX, startY, width, height);
		uiScrollView.GetParentCanvas().sortingOrder = sortOrder;

		// bar幅
		float barWidth = 0;
		barWidth = uiScrollView.GetBarW();

		// テキスト数
		int count = 20;

		// フォント
		Font font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;


		for(int index=0; index<count; index++)
		{
			// テキスト
			Text text;
			text = new GameObject("Text_" + index).AddComponent<Text>();
			// フォント
			text.font = font;
			text.fontSize = 48;
			// テキスト設定
			text.text = "Text " + (index+1);
			// 色
			text.color = new Color(0, 0, 0, 1);

			// UIをキャンパスに張り付ける
			text.transform.SetParent(uiScrollView.GetContent().transform, false);

			// サイズを合わせる
			text.GetComponent<RectTransform>().sizeDelta = new Vector2(width-barWidth, 64);

			// クリックを仕込む
			UIClickableSelOne uiClickable;
			uiClickable = text.gameObject.AddComponent<UIClickableSelOne>();
			uiClickable.Index = index;
			uiClickable.OnClickCallback = async (eventData, gameObject, index) =>
			{
				Debug.LogFormat("選択 {0} です", index+1);
				await Cysharp.Threading.Tasks.UniTask.Delay(System.TimeSpan.FromSeconds(1), ignoreTimeScale:true);
				Debug.LogFormat("選択 {0} です", index+1);

				// Every row's callback shares the one captured uiScrollView variable. The null
				// check and reset stop a second pending click from destroying it again.
				if (uiScrollView != null) Object.Destroy(uiScrollView.gameObject);
				uiScrollView = null;
			};
			uiClickable.OnDownCallback = (eventData, gameObject, index) =>
			{
				gameObject.GetComponent<Text>().color = new Color(0, 0, 1, 0.75f);
			};
			uiClickable.OnUpCallback = (eventData, gameObject, index) =>
			{
				gameObject.GetComponent<Text>().color = new Color(1, 0, 0, 0.75f);
			};
		}

		// 一番小さいのにする
		uiScrollView.FitX();
	}

	public static void Update()
	{
	}
}
}
