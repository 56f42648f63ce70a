/*
 * Dispatches the current phase of the user's turn to a new handler for that phase and starts it.
 * The handlers shown here move on by calling Holder.Proc.NextPhase, and a phase not listed does
 * nothing.
 */
using UnityEngine;
using TalroTix;
using EllaVik;
using Game;

namespace SceneWar
{
 /// <summary>
 /// Sends the current phase of the user's turn to its handler, like ProcCom.
 /// </summary>
 public class ProcUser {
  public void Start() {
   var state = Holder.UserData.StageState;
   if (state.Phase == UserDataStageState.PhasePlayerStart) {
    new ProcPlayerStart().Start();
   } else if (state.Phase == UserDataStageState.PhaseSelMapUnit) {
    new ProcUserMapUnit().Start();
   } else if (state.Phase == UserDataStageState.PhaseSelMapMove) {
    new ProcUserMapMove().Start();
   } else if (state.Phase == UserDataStageState.PhaseSelListAction) {
    new ProcUserListAct().Start();
   } else if (state.Phase == UserDataStageState.PhaseSelMapAction) {
    new ProcUserMapAct().Start();
   } else if (state.Phase == UserDataStageState.PhaseExecAction) {
    // ProcExecAction.Start is async void, so this returns at its first await while the action
    // still plays out.
    new ProcExecAction().Start();
   } else if (state.Phase == UserDataStageState.PhaseOneUnitEnd) {
    new ProcOneUnitEnd().Start();
   } else if (state.Phase == UserDataStageState.PhasePlayerEnd) {
    new ProcPlayerEnd().Start();
   }
  }
 }
}
