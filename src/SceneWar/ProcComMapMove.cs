/*
 * Moves the computer unit to a cell that AlgoCom picks from its highlighted reachable cells, and
 * keeps the unit in place when none is picked. The action-select phase starts only after the
 * awaited unit move completes.
 */
using System;
using UnityEngine;
using TalroTix;
using EllaVik;
using Game;
using Cysharp.Threading.Tasks;

namespace SceneWar
{
 public class ProcComMapMove {
  public async void Start() {
   await SelMapMove();
   Holder.Proc.NextPhase(UserDataStageState.PhaseSelMapAction);
  }
  public async UniTask SelMapMove() {
   var canMove = UtilMap.GenSelUnitCanMoveMap();
   var canMoveList = UtilMap.GenCanMapList(UtilMap.DeselectOtherUnit(canMove));
   UtilLandHighlight.ShowListMove(canMoveList);
   var move = AlgoCom.SelMapMove();
   if (move.x == -1) {
    int index = Holder.GetSelUnitIndex();
    move.x = Holder.GetUnitMapX(index);
    move.y = Holder.GetUnitMapY(index);
   }
   Holder.SetPreMapPosAndMapPos(move.x, move.y);
   Holder.UpdatePatrol();
   await UtilUnit.MoveUnit(canMove, true);
  }
 }
}
