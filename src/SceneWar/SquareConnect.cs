/*
 * Computes tile indices into an atlas where each source tileset cell is split into tilePer x
 * tilePer sub-tiles. GetTilePos finds the base sub-tile for a map tile. GetDirection says which
 * quarter of its cell a tile occupies. GetSlidePos adds a whole-band offset that picks the corner
 * variant from the neighbour matches.
 */
using UnityEngine;
using UnityEngine.UI;
using TalroTix;
using EllaVik;
using Game;

namespace SceneWar
{
 public class SquareConnect {
  static private int s_leftBottom  = 0;
  static private int s_rightBottom = 1;
  static private int s_leftTop     = 2;
  static private int s_rightTop    = 3;
  static public int GetTilePos(int squareParam, int x, int y, int tilePer, int mapTilesetW) {
   int oneLineParam = mapTilesetW * tilePer;
   int xPos = (squareParam % mapTilesetW) * tilePer;
   int yPos = (squareParam / mapTilesetW) * tilePer;
   // x%2 picks the column inside the block and 1 - y%2 flips the row; e.g. squareParam=5,
   // mapTilesetW=4, tilePer=2 gives oneLineParam=8, xPos=2, yPos=2, and tile x=3, y=0 gives
   // 2+1+(2+1)*8=27.
   int res = xPos + x%2 + (yPos + (1 - y%2)) * oneLineParam;
   return res;
  }
  static public int GetDirection(int x, int y) {
   // Gives 0 for left-bottom, 1 for right-bottom, 2 for left-top and 3 for right-top, matching the
   // private constants; e.g. x=1, y=1 gives 3.
   return (x%2) + (y%2) * 2;
  }
  static public int GetSlidePos(int direction, SquareNineBool same, int tilePer, int mapTilesetW) {
   int result = 0;
   int oneLineParam = mapTilesetW * tilePer;
   // Band k starts k*tilePer atlas rows further on. Band 4 is used when both sides and the
   // diagonal match, band 3 when both sides match but not the diagonal, band 2 for a horizontal
   // match only, and band 1 for a vertical match only. With neither side matching, the offset
   // stays 0.
   int listXYParamXY = 4 * tilePer * oneLineParam;
   int listXYParamX1 = 3 * tilePer * oneLineParam;
   int listXYParamY1 = 2 * tilePer * oneLineParam;
   int listXYParamXX = 1 * tilePer * oneLineParam;
   if (direction == s_leftTop) {
    if (same.L && same.T && same.LT) {
     result = listXYParamXY;
    } else {
     if (same.L && same.T) {
      result = listXYParamX1;
     }
     if (same.L && !same.T) {
      result = listXYParamY1;
     }
     if (!same.L && same.T) {
      result = listXYParamXX;
     }
    }
   }
   if (direction == s_rightTop) {
    if (same.R && same.T && same.RT) {
     result = listXYParamXY;
    } else {
     if (same.R && same.T) {
      result = listXYParamX1;
     }
     if (same.R && !same.T) {
      result = listXYParamY1;
     }
     if (!same.R && same.T) {
      result = listXYParamXX;
     }
    }
   }
   if (direction == s_leftBottom) {
    if (same.L && same.B && same.LB) {
     result = listXYParamXY;
    } else {
     if (same.L && same.B) {
      result = listXYParamX1;
     }
     if (same.L && !same.B) {
      result = listXYParamY1;
     }
     if (!same.L && same.B) {
      result = listXYParamXX;
     }
    }
   }
   if (direction == s_rightBottom) {
    if (same.R && same.B && same.RB) {
     result = listXYParamXY;
    } else {
     if (same.R && same.B) {
      result = listXYParamX1;
     }
     if (same.R && !same.B) {
      result = listXYParamY1;
     }
     if (!same.R && same.B) {
      result = listXYParamXX;
     }
    }
   }
   return result;
  }
 }
}
