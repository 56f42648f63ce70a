/*
 * Carries out the computer unit's action-target step. It highlights the reachable action range and
 * asks AlgoCom for a target cell. With a target, it briefly shows the effect area and moves on to
 * action execution. With no target, the unit defends, ends its action, and the one-unit-end phase
 * follows. Fixed 0.15-second delays between steps keep each highlight on screen.
 */
using System;
using UnityEngine;
using TalroTix;
using EllaVik;
using Game;
using Cysharp.Threading.Tasks;

namespace SceneWar
{
 public class ProcComMapAction {
  static readonly private float s_waitSec = 0.15f;
  public async void Start() {
   await SelMapAction();
  }
  public async UniTask SelMapAction() {
   int[] canRange = UtilMap.GenCanRangeMap();
   var canRangeList = UtilMap.GenCanMapList(canRange);
   UtilLandHighlight.ShowListRange(canRangeList);
   var action = AlgoCom.SelMapAction();
   // An x of -1 from the chooser means no target was picked.
   if (action.x == -1) { // skip
    await SelDefense();
    return;
   }
   Holder.UserData.StageState.SelMapActionX = action.x;
   Holder.UserData.StageState.SelMapActionY = action.y;
   await ShowActionArea();
  }
  public async UniTask ShowActionArea() {
   await UniTask.Delay(TimeSpan.FromSeconds(s_waitSec));
   int[] canArea = UtilMap.GenCanAreaMap();
   var canAreaList = UtilMap.GenCanMapList(canArea);
   UtilLandHighlight.ShowListArea(canAreaList);
   await UniTask.Delay(TimeSpan.FromSeconds(s_waitSec));
   UtilLandHighlight.Reset();
   Holder.Proc.NextPhase(UserDataStageState.PhaseExecAction);
  }
  public async UniTask SelDefense() {
   await UniTask.Delay(TimeSpan.FromSeconds(s_waitSec));
   UtilLandHighlight.Reset();
   int index = Holder.GetSelUnitIndex();
   Holder.UnitExecDefense(index);
   Holder.UnitActionEnd(index);
   Holder.Proc.NextPhase(UserDataStageState.PhaseOneUnitEnd);
  }
 }
}
