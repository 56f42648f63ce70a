/*
 * Draws a stage's map onto a UITilemap, with each map cell drawn as Per x Per tiles. InitUITilemap
 * sizes the tilemap, enables dragging and calls SetTiles. SetTiles loads the tile assets by
 * number, adds one tilemap per map layer, and fills every tile position through SetTilesOne.
 * SetTilesOne reads the cell's 3x3 neighbourhood and picks an atlas sub-tile.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Tilemaps;
using TalroTix;
using EllaVik;
using Game;

namespace SceneWar
{
 public class StageTileLayout {
  static public string BasePathTile = "Image/TilePalette/map/map_";
  static public int Per    = 2;
  static public int UnitW  = 32;
  static public int UnitH  = 32;
  static public int GetTileW(AppDataStageMap appDataStageMap) {
   return appDataStageMap.width * Per;
  }
  static public int GetTileH(AppDataStageMap appDataStageMap) {
   return appDataStageMap.height * Per;
  }
  static public void InitUITilemap(UITilemap uiTilemap, string canvasName, AppDataStageMap appDataStageMap) {
   uiTilemap.Init(canvasName, UnitW, UnitH, GetTileW(appDataStageMap), GetTileH(appDataStageMap), Per);
   uiTilemap.UseDraggable();
   SetTiles(uiTilemap, appDataStageMap);
  }
  static public void SetTiles(UITilemap uiTilemap, AppDataStageMap appDataStageMap) {
   var mapTileset   = appDataStageMap.GetMapTileset();
   // Every tileset cell has Per*Per sub-tile assets, numbered consecutively from 0.
   int tileSetLen   = mapTileset.tilecount * Per * Per;
   Tile[] tileArr   = new Tile[tileSetLen];
   for(int i=0; i<tileSetLen; i++) {
    tileArr[i] = Resources.Load<Tile>(BasePathTile+i);
   }
   int layerLen     = appDataStageMap.GetMapLayerLen();
   int wPer         = appDataStageMap.width;
   int hPer         = appDataStageMap.height;
   int w            = wPer * Per;
   int h            = hPer * Per;
   int mapTilesetW  = mapTileset.columns;
   for(int i=0; i<layerLen; i++) {
    var tilemap = uiTilemap.AddTilemap();
    var data = appDataStageMap.GetMapLayer(i).data;
    for(int j=0; j<h; j++) {
     for(int k=0; k<w; k++) {
      SetTilesOne(tilemap, data, tileArr, k, j, wPer, hPer, mapTilesetW);
     }
    }
   }
  }
  static public void SetTilesOne(Tilemap tilemap, int[] data, Tile[] tileArr, int x, int y, int mapW, int mapH, int mapTilesetW) {
   // Integer division maps each of the Per x Per tiles back to its map cell; e.g. tiles x=4 and
   // x=5 both give ox=2.
   int ox = x / Per;
   int oy = y / Per;
   var squareNinePos = SquareCheck.GetPos(ox, oy, mapW, mapH);
   var squareNine    = SquareCheck.GetArrParam(squareNinePos, data);
   var same          = SquareCheck.CheckSameCenter(squareNine);
   int squareParam   = squareNine.C;
   // Values below 1 leave the tile unset. adj turns the one-based cell value into a zero-based
   // tileset index.
   if (squareParam < 1) {
    return;
   }
   int adj = -1;
   int tilePos = SquareConnect.GetTilePos(squareParam+adj, x, y, Per, mapTilesetW);
   // Only cells whose zero-based index lies in the first tileset row get neighbour-based corner
   // variants; e.g. with 8 columns, values 1 to 8 qualify.
   if (squareParam+adj < mapTilesetW) {
    int direction = SquareConnect.GetDirection(x, y);
    tilePos += SquareConnect.GetSlidePos(direction, same, Per, mapTilesetW);
   }
   var tile = tileArr[tilePos];
   tilemap.SetTile(new Vector3Int(x, y, 0), tile);
  }
 }
}
