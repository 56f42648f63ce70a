/*
 * Places a red, 75% opaque, size-64 text at (-750, -450) on the generated canvas and sets that
 * canvas's sorting order to 1.
 */
using UnityEngine;

using EllaVik;

namespace Sample
{

public class SampleText
{

	public static void Init()
	{
		// 画面上部のテキスト
		UIText uiText;
		uiText = new GameObject("SampleText").AddComponent<UIText>();
		uiText.Init("GenerateCanvas");
		uiText.GetParentCanvas().sortingOrder = 1;
		uiText.SetText("abcらりる", UtilUI.FontDefault, 64, new Color(1, 0, 0, 0.75f));
		uiText.SetPos(-750, -450);
	}

	public static void Update()
	{
	}

}
}
