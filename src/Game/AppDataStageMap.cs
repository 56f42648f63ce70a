/*
 * Holds a stage map in the same JSON layout as a Tiled map: width and height, named layers each
 * holding a flat int array indexed as x + y * width, and tilesets whose firstgid offsets the tile
 * numbers. Layers and tilesets are found by name: "map0", "map1" and so on for land, "unitNum" for
 * unit positions and "anchorNum" for anchors. Loading drops layers without data and flips the
 * rows, and saving flips a copy back, so the in-memory row order is the reverse of the file's.
 * Unit ids of the form m<n> or e<n> map to tile numbers in the unitNum tileset, and from there to
 * cells.
 */
using System.Collections.Generic;
using TalroTix;
using UnityEngine;

namespace Game
{

//################################################################
// ステージのマップに関するデータ
//################################################################
/// <summary>
/// AppDataStageMap
///   マップデータをtiledで作成したものと同一にする
/// </summary>
[System.Serializable]
public class AppDataStageMap
{
//========
	// レイヤー名
	public static readonly string LayerNameMapHead = "map";
	public static readonly string LayerNameUnitNum = "unitNum";
	public static readonly string LayerNameAnchorNum = "anchorNum";

//========
	public int width;
	public int height;
	public int tileheight;
	public int tilewidth;
	public List<AppDataStageMapLayer> layers;
	public AppDataStageMapTileset[] tilesets;

//================================================================
// UnitId
//================================================================
//========
	/// <summary>
	/// GetMapNFromUnitMapId
	///   UnitMapIdから、UnitMap上の番号を取る
	/// </summary>
	public int GetMapNFromUnitMapId(string unitMapId)
	{
		AppDataStageMapTileset tileset = GetUnitNumTileset();
		int firstgid = tileset.firstgid;
		int unitColumns = tileset.columns;
		// The number of rows limits the usable ids; m ids use column 0 and e ids use column 1.
		int unitRows = tileset.tilecount / unitColumns;

		string unitMapIdHead = unitMapId.Substring(0, 1);
		int headColumn = -1;
		if(unitMapIdHead == "m")
		{
			headColumn = 0;
		}
		if(unitMapIdHead == "e")
		{
			headColumn = 1;
		}
		if(headColumn == -1)
		{
			return -1;
		}

		// The rest of the id is parsed as an integer, so a non-numeric tail makes int.Parse throw
		// instead of returning -1.
		int unitMapIdTail = int.Parse(unitMapId.Substring(1));
		if(unitMapIdTail < 0 || unitRows <= unitMapIdTail)
		{
			return -1;
		}

		// For example, firstgid 100, columns 2 and tilecount 20 give 10 rows. "e3" maps to 1 + 3 *
		// 2 + 100 = 107, while "m10" is out of range and gives -1.
		int mapN = headColumn + (unitMapIdTail * unitColumns) + firstgid;

		return mapN;
	}
	/// <summary>
	/// GetPosFromUnitMapId
	///   UnitMapIdから、UnitNumLayer上の座標を取る
	/// </summary>
	public Vector2Int GetPosFromUnitMapId(string unitMapId)
	{
		int mapW = width;
		int[] unitNumData = GetUnitNumLayer().data;

		int mapN = GetMapNFromUnitMapId(unitMapId);

		// Finds the first cell holding that tile number in index order; a unit that is not on the
		// map throws instead of returning a sentinel.
		int index = System.Array.IndexOf(unitNumData, mapN);
		if(index == -1)
		{
			throw new System.Exception(string.Format("StageUnitSave => unitMapId:{0} MapId:{1}", unitMapId, mapN));
		}

		//----------------
		int x = index % mapW;
		int y = index / mapW;

		return new Vector2Int(x, y);
	}

	//================================================================
	// Anchor
	//================================================================
//========
	public Vector2Int GetPosFromAnchor(int anchorNum)
	{
		int mapW = width;
		int[] anchorData = GetAnchorNumLayer().data;

		// Anchor cells hold the anchor tileset's firstgid plus the anchor number; a missing anchor
		// throws.
		int num = GetAnchorNumTileset().firstgid + anchorNum;

		int index = System.Array.IndexOf(anchorData, num);
		if(index == -1)
		{
			throw new System.Exception(string.Format("StageUnitSave => anchorNum:{0}", anchorNum));
		}

		//----------------
		int x = index % mapW;
		int y = index / mapW;

		return new Vector2Int(x, y);
	}

//================================================================
//========
	public static AppDataStageMap LoadSelField()
	{
		return Load(Holder.AppDataWorld.GetSelFieldMapPath());
	}
	public static AppDataStageMap Load(string path)
	{
		return LoadSupport(UtilJSON.LoadResource<AppDataStageMap>(path));
	}

//========
	/// <summary>
	/// LoadSupport
	///   Loadした時にマップデータに様々な調整をかける
	/// </summary>
	public static AppDataStageMap LoadSupport(AppDataStageMap appDataStageMap)
	{
		// dataの値がなければlayersからそのレイヤーも除外する
		for(int lk = appDataStageMap.layers.Count - 1; 0 <= lk; lk--)
		{
			// Walks backwards so that RemoveAt does not shift unvisited layers past the loop
			// index. This mutates and returns the same object.
			if(appDataStageMap.layers[lk].data == null)
			{
				appDataStageMap.layers.RemoveAt(lk);
			}
		}

		// マップの座標を上下反転する
		appDataStageMap.ReverseMapY();

		return appDataStageMap;
	}
	/// <summary>
	/// SaveSupport
	///   Saveする前にマップデータを変換しておく
	/// </summary>
	public static AppDataStageMap SaveSupport(AppDataStageMap appDataStageMap)
	{
		// The JSON round trip makes a separate copy, so flipping it leaves the caller's map
		// unchanged.
		AppDataStageMap appData =  JsonUtility.FromJson<AppDataStageMap>(JsonUtility.ToJson(appDataStageMap));

		// tiledに合わせるので反転する
		appData.ReverseMapY();

		return appData;
	}

//========
	public void ReverseMapY()
	{
		// 各レイヤーで
		for(int lk = 0; lk < this.layers.Count; lk++)
		{
			int[] data = this.layers[lk].data;

			// 上下反転後のデータ
			int[] dataAfter = new int[this.width * this.height];

			// Row ny moves to row height - ny - 1; with a height of 3, rows 0 and 2 swap and row 1
			// stays. Applying the flip twice restores the original. Each layer's data must hold at
			// least width * height values.
			for(int ny = 0; ny < this.height; ny++)
			{
				for(int nx = 0; nx < this.width; nx++)
				{
					// 変換前の座標
					int ni = (nx) + (ny * this.width);

					// 変換後の座標
					int niAfter = (nx) + ((this.height - ny - 1) * this.width);

					// 変換後のデータを作る
					dataAfter[niAfter] = data[ni];
				}
			}

			// 入れ込む
			this.layers[lk].data = dataAfter;
		}
	}

//================================================================
//========
	public AppDataStageMapLayer GetLayerByName(string name)
	{
		AppDataStageMapLayer stageMapLayer = null;
		// With duplicate names the last match wins, and no match gives null.
		for(int li = 0; li < this.layers.Count; li++)
		{
			if(this.layers[li].name == name) {stageMapLayer = this.layers[li];}
		}

		return stageMapLayer;
	}

	//================
	// mapN
	//================
	public int GetMapLayerLen()
	{
		int lenMapLayer = 0;
		// Any layer whose name starts with "map" is counted, not only map0, map1 and so on.
		for(int li = 0; li < this.layers.Count; li++)
		{
			if(this.layers[li].name.StartsWith(LayerNameMapHead)) {lenMapLayer++;}
		}

		return lenMapLayer;
	}
	public AppDataStageMapLayer GetMapLayer(int index)
	{
		return GetLayerByName(string.Format("{0}{1}", LayerNameMapHead, index));
	}
	public AppDataStageMapLayer GetUnitNumLayer()
	{
		return GetLayerByName(LayerNameUnitNum);
	}
	public AppDataStageMapLayer GetAnchorNumLayer()
	{
		return GetLayerByName(LayerNameAnchorNum);
	}
//========
	public AppDataStageMapTileset GetTilesetByName(string name)
	{
		AppDataStageMapTileset stageMapTileset = null;
		for(int li = 0; li < this.tilesets.Length; li++)
		{
			if(this.tilesets[li].name == name) {stageMapTileset = this.tilesets[li];}
		}

		return stageMapTileset;
	}
	public AppDataStageMapTileset GetMapTileset()
	{
		return GetTilesetByName(LayerNameMapHead);
	}
	public AppDataStageMapTileset GetUnitNumTileset()
	{
		return GetTilesetByName(LayerNameUnitNum);
	}
	public AppDataStageMapTileset GetAnchorNumTileset()
	{
		return GetTilesetByName(LayerNameAnchorNum);
	}
}

//########################################
/// <summary>
/// AppDataStageMapLayer
/// </summary>
[System.Serializable]
public class AppDataStageMapLayer
{
//========
	public string name;
	public int[] data;
}

//########################################
/// <summary>
/// AppDataStageMapTileset
/// </summary>
[System.Serializable]
public class AppDataStageMapTileset
{
//========
	public string name;
	/// <summary>
	/// Tile numbers in a layer are this value plus the tile's index within the set; GenUnits and
	/// GetNearBlankPos treat a cell holding 0 as empty.
	/// </summary>
	public int firstgid;
	public int columns;
	public int tilecount;
}

}
