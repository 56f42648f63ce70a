/*
 * Builds a random stage. The map size is drawn from configured ranges, InitMap creates Tiled-style
 * layers filled with the base land, GenMap draws each land item as the intersection of its shapes,
 * and GenUnits places unit copies on the free cell nearest a random point. The map and unit
 * objects are passed by ref and are either replaced or filled in place, and two counters shared
 * through GenUnits number the unit ids. LoadAutoData reuses the saved auto data for wars when both
 * files load; otherwise it generates new data and saves it, flipping the map rows on save and
 * again on load.
 */
using System;
using System.Collections.Generic;
using TalroTix;
using UnityEngine;

namespace Game
{

//################################################################
// ステージの自動生成に関するデータ
//################################################################
/// <summary>
/// AppDataStageAutoGen
/// </summary>
[System.Serializable]
public class AppDataStageAutoGen
{
//========
	public AppDataStageAutoGenMap Map;
	public AppDataStageAutoGenLand Land;
	public AppDataStageAutoGenUnit Unit;

//================================================================
// PathAutoData
//================================================================
//========
	public static readonly string PathAutoDataMap = "auto_data_map.json";
	/// <summary>
	/// Both names are appended to UtilGameData.GetDir() by plain string concatenation, so the
	/// directory string needs its trailing separator.
	/// </summary>
	public static readonly string PathAutoDataUnit = "auto_data_unit.json";

//========
	/// <summary>
	/// LoadAutoData
	///   AutoDataを読み込む
	/// </summary>
	public static void LoadAutoData(bool isWar, AppDataStageAutoGen appDataStageAutoGen, ref AppDataStageMap appDataStageMap, ref AppDataStageUnit appDataStageUnit)
	{
		string dir = UtilGameData.GetDir();
		// Saved data is reused only for wars and only when both files load. Otherwise both parts
		// are regenerated and both files are overwritten, so a missing unit file also discards the
		// saved map.
		if(isWar)
		{
			AppDataStageMap appDataStageMapLoad = UtilGameData.Load<AppDataStageMap>(dir + PathAutoDataMap);
			AppDataStageUnit appDataStageUnitLoad = UtilGameData.Load<AppDataStageUnit>(dir + PathAutoDataUnit);
			if(appDataStageMapLoad != null && appDataStageUnitLoad != null)
			{
				// LoadSupport flips the rows back, undoing the flip SaveSupport applied when the
				// file was written, so reused data has the same row order as freshly generated
				// data.
				appDataStageMap = AppDataStageMap.LoadSupport(appDataStageMapLoad);
				appDataStageUnit = AppDataStageUnit.LoadSupport(appDataStageUnitLoad);
				return;
			}
		}

		// The incoming map must be non-null, because InitMap copies its tile sizes and tilesets.
		// The unit object must also be non-null, because its Data list is replaced.
		GenAutoData(appDataStageAutoGen, ref appDataStageMap, ref appDataStageUnit);
		// マップの座標を上下反転したものを保存する(tiledに合わせるため)
		UtilGameData.Save<AppDataStageMap>(AppDataStageMap.SaveSupport(appDataStageMap), dir + PathAutoDataMap, true);
		UtilGameData.Save<AppDataStageUnit>(appDataStageUnit, dir + PathAutoDataUnit, true);
	}

//========
	/// <summary>
	/// GenAutoData
	///   dataを自動生成する
	/// </summary>
	public static void GenAutoData(AppDataStageAutoGen appDataStageAutoGen, ref AppDataStageMap appDataStageMap, ref AppDataStageUnit appDataStageUnit)
	{
		// Replaces any existing list, so units already held in the object are dropped.
		appDataStageUnit.Data = new List<AppDataStageUnitItem>();

		AppDataStageAutoGenMap autoMap = appDataStageAutoGen.Map;
		AppDataStageAutoGenLand autoLand = appDataStageAutoGen.Land;
		AppDataStageAutoGenUnit autoUnit = appDataStageAutoGen.Unit;

		// A one-element array fixes the size, while a two-element array gives an inclusive range:
		// W = {10, 14} yields a value from 10 to 14.
		int mapW = RandomByIntArr(autoMap.W);
		int mapH = RandomByIntArr(autoMap.H);
		// Order matters: GenMap and GenUnits look up layers by name, and those layers exist only
		// after InitMap has run.
		int layer = autoMap.Layer;

		// マップの初期化
		InitMap(mapW, mapH, layer, autoLand, ref appDataStageMap);

		// 地形の生成
		GenMap(mapW, mapH, autoLand, ref appDataStageMap);

		// ユニットの生成
		GenUnits(mapW, mapH, ref autoUnit, ref appDataStageMap, ref appDataStageUnit);
	}

	//================
	// InitMap
	//================
	/// <summary>
	/// GetBaseLand
	///   基準になる地形を解決する
	/// </summary>
	public static int GetBaseLand(AppDataStageAutoGenLand autoLand)
	{
		int land = Holder.AppDataMap.GetLandNByName(autoLand.Base);
		// An unknown name is logged, but -1 is still returned, and InitMap fills layer map0 with
		// it.
		if(land == -1)
		{
			Debug.LogError("AppDataStageAutoGen.Land.Base: " + autoLand.Base + " が間違っています");
		}
		return land;
	}
	/// <summary>
	/// InitMap
	///   マップの初期化
	/// </summary>
	public static void InitMap(int mapW, int mapH, int layer, AppDataStageAutoGenLand autoLand, ref AppDataStageMap appDataStageMap)
	{
		AppDataStageMap ret = new AppDataStageMap();

		// 地形初期化に必要な設定値
		int landBase = GetBaseLand(autoLand);

		// 大きさ
		ret.width = mapW;
		ret.height = mapH;

		// その他のなんか
		ret.tilewidth = appDataStageMap.tilewidth;
		ret.tileheight = appDataStageMap.tileheight;
		// The tilesets are shared by reference with the incoming map, not copied.
		ret.tilesets = appDataStageMap.tilesets;

		// レイヤー
		ret.layers = new List<AppDataStageMapLayer>();

		// MapLayer
		for(int i = 0; i < layer; i++)
		{
			var mapLayer = new AppDataStageMapLayer();
			ret.layers.Add(mapLayer);

			mapLayer.name = string.Format("map{0}", i);
			mapLayer.data = new int[mapW * mapH];
			// Layers are named map0 to map{layer-1}; only map0 starts filled with the base land,
			// and the rest start at 0. The unitNum and anchorNum layers follow, all zero, so every
			// cell starts free for GetNearBlankPos.
			int init = i == 0 ? landBase : 0;
			Array.Fill<int>(mapLayer.data, init);
		}

		// UnitNumLayer
		var unitNumLayer = new AppDataStageMapLayer();
		ret.layers.Add(unitNumLayer);

		unitNumLayer.name = AppDataStageMap.LayerNameUnitNum;
		unitNumLayer.data = new int[mapW * mapH];
		Array.Fill<int>(unitNumLayer.data, 0);

		// AnchorNumLayer
		var anchorNumLayer = new AppDataStageMapLayer();
		ret.layers.Add(anchorNumLayer);

		anchorNumLayer.name = AppDataStageMap.LayerNameAnchorNum;
		anchorNumLayer.data = new int[mapW * mapH];
		Array.Fill<int>(anchorNumLayer.data, 0);

		// The caller's reference now points at the new map; the old object's layers are not
		// carried over.
		appDataStageMap = ret;
	}

	//================
	// GenMap
	//================
	/// <summary>
	/// GenMap
	///   マップの地形を生成する
	/// </summary>
	public static void GenMap(int mapW, int mapH, AppDataStageAutoGenLand autoLand, ref AppDataStageMap appDataStageMap)
	{
		// 地形の生成
		for(int di = 0; di < autoLand.Data.Count; di++)
		{
			// Items are drawn in list order and DrawMap overwrites, so where two shapes on the
			// same layer overlap, the later item wins.
			AppDataStageAutoGenLandDataItem itemLand = autoLand.Data[di];

			if(! RandomExist(itemLand.Exist))
			{
				continue;
			}

			AppDataStageMapLayer mapLayer = appDataStageMap.GetMapLayer(itemLand.Layer);
			// X, Y, W and H are fractions of the map size. X = {0.5} on a width of 20 gives 10,
			// and X = {0.2, 0.4} gives a random value from 4 to 8.
			int blockX = RandomByFloatArr(itemLand.X, mapW);
			int blockY = RandomByFloatArr(itemLand.Y, mapH);
			int blockW = RandomByFloatArr(itemLand.W, mapW);
			int blockH = RandomByFloatArr(itemLand.H, mapH);
			int land = Holder.AppDataMap.GetLandNByName(itemLand.Land);
			string[] shape = itemLand.Shape;

			// 形の重なり
			int[] mapShapeTotal = new int[mapW * mapH];
			Array.Fill<int>(mapShapeTotal, 1);

			// 形の追加(and)
			for(int si = 0; si < shape.Length; si++)
			{
				string shapeName = shape[si];

				// 形を作る
				int[] mapShape = new int[mapShapeTotal.Length];
				// An unrecognised shape name leaves mapShape all zero, so the AND clears the area
				// and the item draws nothing.
				if(shapeName == AppDataStageAutoGenLandDataItem.ShapeSquare)
				{
					mapShape = GenShapeSquare(mapW, mapH, blockX, blockY, blockW, blockH);
				}
				else if(shapeName == AppDataStageAutoGenLandDataItem.ShapeRound)
				{
					mapShape = GenShapeRound(mapW, mapH, blockX, blockY, blockW, blockH);
				}
				else if(shapeName == AppDataStageAutoGenLandDataItem.ShapeSprinkle)
				{
					mapShape = GenShapeSprinkle(mapW, mapH, blockX, blockY, blockW, blockH);
				}
				else if(shapeName == AppDataStageAutoGenLandDataItem.ShapeRandom)
				{
					mapShape = GenShapeRandom(mapW, mapH);
				}
				else if(shapeName == AppDataStageAutoGenLandDataItem.ShapeAround)
				{
					mapShape = GenShapeAround(mapW, mapH, blockX, blockY, blockW, blockH);
				}
				else if(shapeName == AppDataStageAutoGenLandDataItem.ShapeMaze)
				{
					mapShape = GenShapeMaze(mapW, mapH);
				}
				else if(shapeName == AppDataStageAutoGenLandDataItem.ShapeFlockOfSheep)
				{
					mapShape = GenShapeFlockOfSheep(mapW, mapH);
				}

				mapShapeTotal = AndMap(mapShapeTotal, mapShape);
			}

			// かく
			mapLayer.data = DrawMap(mapLayer.data, mapShapeTotal, land);
		}
	}

	//========
	public static int[] AndMap(int[] mapA, int[] mapB)
	{
		// The result holds only 0 or 1, whatever values the inputs held.
		int[] ret = new int[mapA.Length];
		Array.Fill<int>(ret, 0);

		// 重なった部分にのみMapを残す
		for(int i = 0; i < mapA.Length; i++)
		{
			if(mapA[i] != 0 && mapB[i] != 0)
			{
				ret[i] = 1;
			}
		}

		return ret;
	}
	public static int[] DrawMap(int[] map, int[] mapShape, int land)
	{
		// Writes into the array it is given and returns that same array.
		for(int i = 0; i < map.Length; i++)
		{
			if(mapShape[i] != 0)
			{
				map[i] = land;
			}
		}

		return map;
	}

	//================
	public static int[] GenShapeSquare(int mapW, int mapH, int centerX, int centerY, int blockW, int blockH)
	{
		int[] map = new int[mapW * mapH];
		Array.Fill<int>(map, 0);

		// X減算した後に切り捨てる
		double startX = centerX - Math.Ceiling(blockW / 2f);
		// The start rounds half of blockW up and the end rounds it down, so the rectangle covers
		// blockW + 1 columns, inclusive. With centerX 10, blockW 4 gives columns 8 to 12 and
		// blockW 5 gives 7 to 12. Cells outside the map are never visited, and rows work the same
		// way.
		int endX = centerX + (blockW / 2);

		double startY = centerY - Math.Ceiling(blockH / 2f);
		int endY = centerY + (blockH / 2);

		// 四角形を作る
		for(int i = 0; i < map.Length; i++)
		{
			var x = i % mapW;
			var y = i / mapW;
			if(x < startX || endX < x || y < startY || endY < y)
			{
				continue;
			}

			// 四角に置き換える
			map[i] = 1;
		}

		return map;
	}
	public static int[] GenShapeRound(int mapW, int mapH, int centerX, int centerY, int blockW, int blockH)
	{
		int[] map = new int[mapW * mapH];
		Array.Fill<int>(map, 0);

		// 楕円を作る
		for(int i = 0; i < map.Length; i++)
		{
			var x = i % mapW;
			var y = i / mapW;

			// This is the normalised distance from the centre; cells with a value below 1 are
			// inside. With centerX 10 and blockW 6, x = 12 gives 0.67 and is inside, while x = 13
			// gives 1 and is left out.
			float ellipseR1 = ((x - centerX) * 1f) / ((blockW / 2f) * 1f);
			float ellipseR2 = ((y - centerY) * 1f) / ((blockH / 2f) * 1f);

			// 楕円の外なら抜ける
			if(Math.Sqrt((ellipseR1 * ellipseR1) + (ellipseR2 * ellipseR2)) >= 1)
			{
				continue;
			}

			// 楕円の内側を置き換える
			map[i] = 1;
		}

		return map;
	}
	public static int[] GenShapeSprinkle(int mapW, int mapH, int centerX, int centerY, int blockW, int blockH)
	{
		int[] map = new int[mapW * mapH];
		Array.Fill<int>(map, 0);

		// 楕円の中に散らばらせる
		for(int i = 0; i < map.Length; i++)
		{
			var x = i % mapW;
			var y = i / mapW;

			float ellipseR1 = ((x - centerX) * 1f) / ((blockW / 2f) * 1f);
			float ellipseR2 = ((y - centerY) * 1f) / ((blockH / 2f) * 1f);
			// A cell inside the ellipse is kept when a random value from 0 to 1 falls below 1 - r.
			// The chance therefore drops from near certain at the centre to near zero at the edge;
			// at r = 0.25, about three quarters of the cells are filled.
			var r = Math.Sqrt((ellipseR1 * ellipseR1) + (ellipseR2 * ellipseR2));

			// 楕円の外なら抜ける
			if(r >= 1)
			{
				continue;
			}

			// 中心からの距離で何かが変わる
			if(UnityEngine.Random.Range(0f, 1f) >= 1 - r)
			{
				continue;
			}

			// 楕円の内側を置き換える
			map[i] = 1;
		}

		return map;
	}
	public static int[] GenShapeRandom(int mapW, int mapH)
	{
		int[] map = new int[mapW * mapH];
		Array.Fill<int>(map, 0);

		// ランダムに置く
		for(int i = 0; i < map.Length; i++)
		{
			// About two thirds of the cells are set: those whose random value exceeds 0.333.
			map[i] = UnityEngine.Random.Range(0f, 1f) > 0.333f ? 1 : 0;
		}

		return map;
	}
	public static int[] GenShapeAround(int mapW, int mapH, int centerX, int centerY, int blockW, int blockH)
	{
		int[] map = new int[mapW * mapH];
		Array.Fill<int>(map, 0);

		// X減算した後に切り捨てる
		double startX = centerX - Math.Ceiling(blockW / 2f);
		int endX = centerX + (blockW / 2);

		double startY = centerY - Math.Ceiling(blockH / 2f);
		int endY = centerY + (blockH / 2);

		// 四角形を作る
		for(int i = 0; i < map.Length; i++)
		{
			var x = i % mapW;
			var y = i / mapW;
			if(x < startX || endX < x || y < startY || endY < y)
			{
				continue;
			}

			// 四角形の外周部分だけ置き換える
			if(x == startX || x == endX || y == startY || y == endY)
			{
				// Uses the same rectangle bounds as GenShapeSquare but sets only the border. Sides
				// that fall outside the map are not drawn.
				map[i] = 1;

			}
			// Clears the middle cell of each side, leaving one gap per side at (startX, centerY),
			// (endX, centerY), (centerX, startY) and (centerX, endY).
			if(x == startX && y == centerY || x == endX && y == centerY || y == startY && x == centerX || y == endY && x == centerX)
			{
				map[i] = 0;
			}
		}

		return map;
	}
	public static int[] GenShapeMaze(int mapW, int mapH)
	{
		int[] map = new int[mapW * mapH];
		Array.Fill<int>(map, 0);

		Vector2Int[] dir1 = new Vector2Int[4]
		{
			new Vector2Int(1, 0),
			new Vector2Int(-1, 0),
			new Vector2Int(0, 1),
			new Vector2Int(0, -1),
		};
		// dir2 lacks (0, -1), so outside row 1 a cell is never joined toward a smaller y.
		Vector2Int[] dir2 = new Vector2Int[3]
		{
			new Vector2Int(1, 0),
			new Vector2Int(-1, 0),
			new Vector2Int(0, 1),
		};

		// 迷路を作る
		for(int i = 0; i < map.Length; i++)
		{
			var x = i % mapW;
			var y = i / mapW;

			// 奇数の行,列のみ
			if(x % 2 == 0 || y % 2 == 0)
			{
				continue;
			}

			map[i] = 1;

			// 一行目のみ横方向一体ランダムに
			int dirN = UnityEngine.Random.Range(0, 3);
			// Each cell at odd x and odd y is set and joined to one neighbour. In general that
			// neighbour is right, left or +y; in row 1 it can be any of the four directions.
			int xx = x + dir2[dirN].x;
			int yy = y + dir2[dirN].y;
			if(y == 1)
			{
				dirN = UnityEngine.Random.Range(0, 4);
				xx = x + dir1[dirN].x;
				yy = y + dir1[dirN].y;
			}

			// 変化部分
			var ii = xx + (yy * mapW);
			if(Util.InRange(xx, yy, 0, 0, mapW, mapH))
			{
				// 被ったら撤回
				if(map[ii] == 1)
				{
					// When the chosen neighbour is already set, i-- repeats the same cell with a
					// fresh random direction. A neighbour that fails Util.InRange is skipped with
					// no retry.
					i--;
					continue;
				}
				map[ii] = 1;
			}
		}

		return map;
	}
	public static int[] GenShapeFlockOfSheep(int mapW, int mapH)
	{
		int[] map = new int[mapW * mapH];
		Array.Fill<int>(map, 0);

		Vector2Int[] dir1 = new Vector2Int[4]
		{
			new Vector2Int(1, 0),
			new Vector2Int(-1, 0),
			new Vector2Int(0, 1),
			new Vector2Int(0, -1),
		};

		// 羊の群れの形を作る
		for(int i = 0; i < map.Length; i++)
		{
			// Centres lie on every third row: at x % 4 == 1 on rows where y % 6 == 0, and at x % 4
			// == 3 on rows where y % 6 == 3, for example (1,0), (5,0), (3,3) and (7,3). Each
			// centre and its four direct neighbours inside the map form a plus shape.
			var x = i % mapW;
			var y = i / mapW;

			// 規則的な位置
			if(y % 3 != 0 || (x + (((y % 6) / 3) * 2)) % 4 != 1)
			{
				continue;
			}

			map[i] = 1;

			// 周囲一マスを埋める
			for(int j = 0; j < dir1.Length; j++)
			{
				int xx = x + dir1[j].x;
				int yy = y + dir1[j].y;

				// 変化部分
				if(!Util.InRange(xx, yy, 0, 0, mapW, mapH))
				{
					continue;
				}

				var ii = xx + (yy * mapW);
				map[ii] = 1;
			}
		}

		return map;
	}
	//================
	// Util
	//================
	public static int RandomByIntArr(int[] rangeArr)
	{
		// A one-element array is returned as is. With two elements, the exclusive integer maximum
		// of Random.Range is widened by 1 so both ends can occur. Any other length uses only the
		// first element.
		int range = rangeArr[0];
		if(rangeArr.Length == 2)
		{
			range = UnityEngine.Random.Range(rangeArr[0], rangeArr[1]+1);
		}

		return range;
	}
	public static int RandomByFloatArr(float[] rangeArr, int rangeInt)
	{
		// With two elements, a float between them is scaled and rounded. Math.Round rounds halves
		// to even, so 0.25 on a size of 10 gives 2.
		int range = (int)Math.Round(rangeArr[0] * rangeInt);
		if(rangeArr.Length == 2)
		{
			range = (int)Math.Round(UnityEngine.Random.Range(rangeArr[0], rangeArr[1]) * rangeInt);
		}

		return range;
	}
	public static bool RandomExist(float range)
	{
		// An Exist of 1 or more always passes, since Random.Range(0f, 1f) never exceeds 1. A value
		// of 0.3 passes about 30% of the time.
		return UnityEngine.Random.Range(0f, 1f) <= range;
	}

	//================
	// GenUnits
	//================
	public static void GenUnits(int mapW, int mapH, ref AppDataStageAutoGenUnit autoUnit, ref AppDataStageMap appDataStageMap, ref AppDataStageUnit appDataStageUnit)
	{
		// The two counters span every item, so ids run m0, m1 and e0, e1 across the whole stage
		// instead of restarting for each item.
		int countM = 0;
		int countE = 0;

		for(int i = 0; i < autoUnit.Data.Count; i++)
		{
			AppDataStageAutoGenUnitDataItem itemUnit = autoUnit.Data[i];

			if(! RandomExist(itemUnit.Exist))
			{
				continue;
			}

			// One point is drawn per item, and all of that item's units are placed around it.
			int blockX = RandomByFloatArr(itemUnit.X, mapW);
			int blockY = RandomByFloatArr(itemUnit.Y, mapH);
			for(int j = 0; j < itemUnit.Unit.Count; j++)
			{
				AppDataStageAutoGenUnitDataUnit itemUnitUnit = itemUnit.Unit[j];

				if(! RandomExist(itemUnitUnit.Exist))
				{
					continue;
				}

				// Each of the Num copies is a deep copy of the template, so the copies share no
				// state.
				int unitNum = RandomByIntArr(itemUnitUnit.Num);
				for(int nl = 0; nl < unitNum; nl++)
				{
					// UnitDataを作る
					AppDataStageUnitItem stageUnitItem = UtilGameData.DeepCopy<AppDataStageUnitItem>(itemUnitUnit.StageUnitItem);

					// UnitIdの処理
					var unitId = itemUnitUnit.UnitId;
					// The id is taken before placement, so a unit that finds no free cell still
					// uses up a number.
					stageUnitItem.MapId = GetUnitMapId(unitId, ref countM, ref countE);
					stageUnitItem.UnitId = unitId;

					// mapに置き換える
					AppDataStageMapLayer mapUnitNum = appDataStageMap.GetUnitNumLayer();
					// SetUnitPos writes the unit's tile number into unitNum before the next copy
					// searches, so copies spread out to successive nearest free cells.
					Vector2Int posBlank = GetNearBlankPos(blockX, blockY, mapW, mapUnitNum.data);
					if(posBlank.x == -1)
					{
						// A full map gives -1, and the unit is neither placed nor listed.
						continue;
					}

					// listに追加
					appDataStageUnit.Data.Add(stageUnitItem);

					// mapの改変(UnitMapId)
					SetUnitPos(posBlank.x, posBlank.y, mapW, stageUnitItem.MapId, ref appDataStageMap);

					// mapの改変(Land)
					ResetLandPos(posBlank.x, posBlank.y, mapW, ref appDataStageMap);
				}
			}
		}
	}
	//========
	/// <summary>
	/// GetUnitMapId
	///   UnitMapIdを取る (中でignoreして次のIdをとるので順列がぐちゃぐちゃになるかも)
	/// </summary>
	public static string GetUnitMapId(string unitId, ref int countM, ref int countE)
	{
		string unitMapId = "";
		// User-group units get "m" plus the next countM, and com-group units get "e" plus the next
		// countE. Any other group logs an error, returns "" and leaves both counters unchanged.
		string group = Holder.GetResolveUnitGroup(unitId);
		if(group == AppDataUnitItem.GroupUser)
		{
			unitMapId = string.Format("m{0}", countM);
			countM++;
		}
		else if(group == AppDataUnitItem.GroupCom)
		{
			unitMapId = string.Format("e{0}", countE);
			countE++;
		}
		else
		{
			Debug.LogError("AppDataStageAutoGen.Unit~UnitId: " + unitId + " が間違っています");
		}

		return unitMapId;
	}
	//========
	/// <summary>
	/// GetNearBlankPos
	///   空いている場所から最も近い座標を取る
	/// </summary>
	public static Vector2Int GetNearBlankPos(int centerX, int centerY, int mapW, int[] map)
	{
		int retX = -1;
		int retY = -1;

		// 最も近い座標を探す
		var r = 9999999f;
		// Scans every free cell (value 0) using plain Euclidean distance; the centre may lie
		// outside the map. When no cell is free, the result stays (-1, -1).
		for(int i = 0; i < map.Length; i++)
		{
			var x = i % mapW;
			var y = i / mapW;

			// 空いていない
			if(map[i] != 0)
			{
				continue;
			}
			// 見つけるのは一つにする
			int rx = x - centerX;
			int ry = y - centerY;
			var ri = (float)Math.Sqrt((rx * rx) + (ry * ry));
			// Only strictly larger distances are skipped, so among equal distances the cell with
			// the highest index wins. From (5,5) with both (4,5) and (6,5) free, (6,5) is chosen.
			if(ri > r)
			{
				continue;
			}
			r = ri;
			retX = x;
			retY = y;
		}

		return new Vector2Int(retX, retY);
	}
	/// <summary>
	/// SetUnitPos
	///   座標にUnitをセットする
	/// </summary>
	public static void SetUnitPos(int x, int y, int mapW, string unitMapId, ref AppDataStageMap appDataStageMap)
	{
		// 値を取る
		int mapN = appDataStageMap.GetMapNFromUnitMapId(unitMapId);

		// Indexを置き換える
		int i = x + (y * mapW);
		// Writes the tile number that GetMapNFromUnitMapId computes; an id it cannot resolve
		// writes -1.
		appDataStageMap.GetUnitNumLayer().data[i] = mapN;
	}
	/// <summary>
	/// ResetLandPos
	///   座標の地形(一層目以外)を初期化する
	/// </summary>
	public static void ResetLandPos(int x, int y, int mapW, ref AppDataStageMap appDataStageMap)
	{
		// Clears layers map1 and above at the cell, leaving map0's land in place. GetMapLayerLen
		// counts the layers whose names start with "map", so these layers must be numbered from
		// map0 without gaps.
		int layerLen = appDataStageMap.GetMapLayerLen();
		int i = x + (y * mapW);

		// 値を初期化する
		for(int lk = 1; lk < layerLen; lk++)
		{
			appDataStageMap.GetMapLayer(lk).data[i] = 0;
		}
	}
}
}
