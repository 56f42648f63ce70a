/*
 * War-scene helpers for the currently selected unit. AddExp returns early unless
 * Holder.AddExpCondition passes for the given type; otherwise it shows a closable dialog with the
 * unit's name and growth lines. MoveUnit builds a route over the given map with UtilMap.GenRoute
 * and awaits the unit's animated move along it.
 */
using EllaVik;
using Cysharp.Threading.Tasks;
using Game;
using System.Collections.Generic;
using UnityEngine;

namespace SceneWar {
  public class UtilUnit {
    public static async UniTask AddExp(string type) {
      int idx = Holder.GetSelUnitIndex();

      if (!Holder.AddExpCondition(type, idx)) { return; }

      List<string> list = Holder.GetGrowthList(idx);
      string msg = string.Join("\n", list);
      string name = Holder.GetResolveUnitName(idx);

      UIDialog dialog = new GameObject("UIDialog").AddComponent<UIDialog>();
      string dialogTitle = UtilLang.Find(AppLangKey.War_DialogLevelUp_DialogTitle);
      dialogTitle = UtilLang.Replace(dialogTitle, "name", name);
      dialogTitle = UtilLang.Replace(dialogTitle, "message", msg);
      List<string> dialogItem = new() {
        UtilLang.Find(AppLangKey.DialogItemClose),
      };

      await dialog.Show(dialogTitle, dialogItem);
    }
  
    public static async UniTask MoveUnit(int[] canMoveMap, bool isFast) {
      int idx = Holder.GetSelUnitIndex();
      int startX = Holder.GetUnitMapX(idx);
      int startY = Holder.GetUnitMapY(idx);
      List<Vector2Int> nodeRouteList = UtilMap.GenRoute(canMoveMap, startX, startY);

      UIStageUnit uiStageUnit = Holder.GetSelUIUnit();

      // Moving the unit to the last sibling draws it above the other units while it travels.
      uiStageUnit.transform.SetAsLastSibling();

      await uiStageUnit.MoveTo(nodeRouteList, isFast);
    }
  }
}
