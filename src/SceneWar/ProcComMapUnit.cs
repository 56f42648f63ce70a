/*
 * Picks the computer's next unit: the lowest-index unit of the current player whose action has not
 * ended. If one is found, it becomes the selected unit, the map is centered on it, its first
 * unresolved action becomes the selected action, and the move phase follows. Otherwise the
 * player's turn ends.
 */
using UnityEngine;
using TalroTix;
using EllaVik;
using Game;

namespace SceneWar
{
 public class ProcComMapUnit {
  public void Start() {
   bool isNormal = SelUnit();
   if (!isNormal) {
    Holder.Proc.NextPhase(UserDataStageState.PhasePlayerEnd);
    return;
   }
   Holder.Proc.NextPhase(UserDataStageState.PhaseSelMapMove);
  }
  public bool SelUnit() {
   int selUnitIndex = -1;
   // Cleared first, so the selection reads -1 when no unit is left.
   Holder.UserData.StageState.SelUnitIndex = -1;
   int selPlayer = Holder.UserData.StageState.Player;
   int unitLen = Holder.GetUserUnitLen();
   for(int i=0; i<unitLen; i++) {
    if (Holder.GetUnitPlayer(i) == selPlayer) {
     if (!Holder.GetUnitIsActionEnd(i)) {
      selUnitIndex = i;
      break;
     }
    }
   }
   if (selUnitIndex == -1) {
    return false;
   }
   Holder.UserData.StageState.SelUnitIndex = selUnitIndex;
   int selMapX = Holder.GetUnitMapX(selUnitIndex);
   int selMapY = Holder.GetUnitMapY(selUnitIndex);
   Holder.UITilemap.MoveMapToCenterPer(selMapX, selMapY);
   var selActionList = Holder.GetNonResolveUnitActionList(selUnitIndex);
   Holder.UserData.StageState.SelActionId = selActionList[0].Id;
   return true;
  }
 }
}
