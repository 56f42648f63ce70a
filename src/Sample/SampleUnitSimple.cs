/*
 * Instantiates a unit prefab under the generated canvas, and each Update moves it by the stick
 * axes times 50. The static s_unit is cleared when a scene unloads, and the handler removes
 * itself, so each Init registers it anew. Update dereferences s_unit, so it must run after Init
 * and before the next unload.
 */
using UnityEngine;

using EllaVik;

namespace Sample
{

public class SampleUnitSimple
{
	// ユニット
	private static GameObject s_unit = null;

	private static void SceneUnloaded(UnityEngine.SceneManagement.Scene thisScene)
	{
		s_unit = null;
		UnityEngine.SceneManagement.SceneManager.sceneUnloaded -= SceneUnloaded;
	}

	public static void Init()
	{
		// シーン破棄に登録
		UnityEngine.SceneManagement.SceneManager.sceneUnloaded += SceneUnloaded;

		// キャンバス
		Canvas canvas = EllaVik.UtilUI.InitCanvas("GenerateCanvas");

		// 基本座標
		Vector3 basePos = Vector3.zero;

		// ユニット
		s_unit = Object.Instantiate(Resources.Load<GameObject>("Test/Prefab/unit"), basePos, Quaternion.identity);

		// ユニットをキャンバスに配置
		s_unit.transform.SetParent(canvas.gameObject.transform, false);
		// SetParent with false keeps local values, so this position is relative to the canvas.
		s_unit.transform.localPosition = new Vector3(-200, +100, 0);
		s_unit.GetComponent<SpriteRenderer>().sortingOrder = 5;
	}

	public static void Update()
	{
		// スティックで移動
		EllaVik.UtilInput.GetAxis( (axisX, axisY) =>
		{
			// テンポよく変える補正値
			float correctionValue = 0;
			correctionValue = 50;

			float correctionX = 0;
			float correctionY = 0;

			correctionX = axisX * correctionValue;
			correctionY = axisY * correctionValue;

			// 移動
			Vector3 pos = s_unit.transform.position;
			// The step is per call, not per second; an axis of 1 moves 50 units each frame.
			s_unit.transform.position = new Vector3(pos.x+correctionX, pos.y+correctionY, pos.z);
		});
	}
}
}
