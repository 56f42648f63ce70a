/*
 * Builds a flat width*height array of land numbers by going through a stage's map layers in order.
 * A later layer's non-zero value overwrites an earlier one, but values inside the Ignore range are
 * skipped. OutMapLands formats that array as text rows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Tilemaps;
using TalroTix;
using EllaVik;
using Game;

namespace SceneWar
{
 public class StageLand {
  public int MapW = 0;
  public int MapH = 0;
  public int[] Lands = null;
  public void InitLand(AppDataStageMap appDataStageMap) {
   var info = Holder.AppDataMap.Ignore;
   int layerLen = appDataStageMap.GetMapLayerLen();
   this.MapW = appDataStageMap.width;
   this.MapH = appDataStageMap.height;
   int oneMapLen = (this.MapW * this.MapH);
   this.Lands = new int[oneMapLen];
   for(int i=0; i<layerLen; i++) {
    var layer = appDataStageMap.GetMapLayer(i);
    var data = layer.data;
    for(int j=0; j<oneMapLen; j++) {
     int landNum = data[j];
     if (landNum != 0) {
      // Empty branch: values from info.Start to info.End inclusive leave the earlier layer's value
      // in place.
      if ((info.Start <= landNum) && (landNum <= info.End)) {
      } else {
       this.Lands[j] = data[j];
      }
     }
    }
   }
  }
  public void OutMapLands() {
   int blank = Holder.AppDataMap.Blank;
   var landStr = new string[this.MapH];
   for(int i=0; i<this.MapH; i++) {
    var lineStr = new string[this.MapW];
    for(int j=0; j<this.MapW; j++) {
     int pos = j + i * this.MapW;
     int land = this.Lands[pos];
     if (land == blank) {
      lineStr[j] = "_";
     } else {
      lineStr[j] = (land).ToString();
     }
     lineStr[j] = lineStr[j].PadLeft(2);
    }
    landStr[i] = string.Format("{0:D3}", i) + ": " + string.Join(",", lineStr);
   }
   // Rows are built from y=0 upward and then reversed, so the highest y prints first.
   Array.Reverse(landStr);
   var landOut = string.Join("\n", landStr);
  }

 }
}
