/*
 * Takes the scene's "Tilemap" and walks every cell of its bounds, top row first and left to right.
 * It puts the loaded map_1 tile on each cell where x equals y. Afterwards, Update shifts the whole
 * map by the stick axes times 60. The static s_map is cleared on scene unload, and the handler
 * removes itself.
 */
using UnityEngine;

using EllaVik;

namespace Sample
{

public class SampleUseTilemap
{
	// タイルマップ
	private static UnityEngine.Tilemaps.Tilemap s_map = null;

	private static void SceneUnloaded(UnityEngine.SceneManagement.Scene thisScene)
	{
		s_map = null;
		UnityEngine.SceneManagement.SceneManager.sceneUnloaded -= SceneUnloaded;
	}

	public static void Init()
	{
		// シーン破棄に登録
		UnityEngine.SceneManagement.SceneManager.sceneUnloaded += SceneUnloaded;

		// 初期描画

		// タイルマップ
		s_map = GameObject.Find("Tilemap").GetComponent<UnityEngine.Tilemaps.Tilemap>();

		// タイルマップの読み込みと適用
		UnityEngine.Tilemaps.Tile tile;
		tile = Resources.Load<UnityEngine.Tilemaps.Tile>("Test/Image/TilePalette/Map/map_1");

		// 範囲
		BoundsInt bounds;
		bounds = s_map.cellBounds;

		// Yは上から
		for(int y=bounds.max.y-1; y>=bounds.min.y; y--)
		{
			// Xは左から
			for(int x=bounds.min.x; x<bounds.max.x; x++)
			{
				Vector3Int p = new Vector3Int(x, y, 0);

				s_map.GetTile(p);
				s_map.GetSprite(p);
				s_map.GetColor(p);

				// Only the diagonal inside the current bounds is filled; if no cell in the bounds
				// has x equal to y, nothing is placed.
				if( x == y )
				{
					s_map.SetTile(p, tile);
				}
			}
		}
	}

	public static void Update()
	{
		// スティックで移動
		EllaVik.UtilInput.GetAxis( (axisX, axisY) =>
		{
			// テンポよく変える補正値
			float correctionValue = 0;
			correctionValue = 60;

			float correctionX = 0;
			float correctionY = 0;

			correctionX = axisX * correctionValue;
			correctionY = axisY * correctionValue;

			// 移動
			Vector3 pos = s_map.transform.position;
			s_map.transform.position = new Vector3(pos.x+correctionX, pos.y+correctionY, pos.z);
		});
	}
}
}
