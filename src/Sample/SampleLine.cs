/*
 * Creates a purple line, 30 wide, on the generated canvas through three points forming an L shape,
 * then sets its form option to 30 and 30 and turns its loop option on.
 */
using UnityEngine;
using UnityEngine.UI;

using EllaVik;

namespace Sample
{

public class SampleLine
{
	public static void Init()
	{
		// 座標
		Vector3[] data;
		data = new Vector3[]
		{
			new Vector3(400, 0, 0),
			new Vector3(900, 0, 0),
			new Vector3(900, -300, 0),
		};

		// UIの線
		UILine uiLine;
		uiLine = new GameObject("Line").AddComponent<UILine>();
		uiLine.Init("GenerateCanvas", data, 30, new Color(0.5f, 0, 1, 1));
		uiLine.SetOptForm(30, 30);
		uiLine.SetOptLoop(true);
	}

	public static void Update()
	{
	}

}
}
