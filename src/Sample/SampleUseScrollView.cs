/*
 * Finds an existing "ScrollView" object and makes every Text under Viewport/Content clickable.
 * Pressing colors a row blue and releasing colors it red; a click logs the row number twice, one
 * second apart, then destroys the scroll view. If the scene lacks this hierarchy, Find returns
 * null and Init throws.
 */
using UnityEngine;
using UnityEngine.UI;

using EllaVik;

namespace Sample
{

public class SampleUseScrollView
{
	public static void Init()
	{
		// スクロールビュー
		GameObject scrollView = GameObject.Find("ScrollView");

		// テキスト
		Text[] texts;
		texts = scrollView.transform.Find("Viewport").transform.Find("Content").GetComponentsInChildren<Text>();

		// 対象ボタン
		int index;
		for(index=0; index<texts.Length; index++)
		{
			// テキストにタッチイベント登録
			UIClickableSelOne uiClickable;
			uiClickable = texts[index].gameObject.AddComponent<UIClickableSelOne>();
			// Index follows the GetComponentsInChildren order, so the logged number is the 1-based
			// position of the row in that order.
			uiClickable.Index = index;
			uiClickable.OnClickCallback = async (eventData, gameObject, index) =>
			{
				Debug.LogFormat("選択 {0} です", index+1);
				await Cysharp.Threading.Tasks.UniTask.Delay(System.TimeSpan.FromSeconds(1), ignoreTimeScale:true);
				Debug.LogFormat("選択 {0} です", index+1);

				// Every row destroys the same captured scrollView.
				Object.Destroy(scrollView);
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
	}

	public static void Update()
	{
	}
}
}
