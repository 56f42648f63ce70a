/*
 * Sends the computer player's current phase, read from shared stage state, to a new handler object
 * for that phase. A phase value that matches none of the seven checks does nothing here, so no
 * next step is queued.
 */
using UnityEngine;
using TalroTix;
using EllaVik;
using Game;

namespace SceneWar
{
 public class ProcCom {
  public void Start() {
   var state = Holder.UserData.StageState;
   if (state.Phase == UserDataStageState.PhasePlayerStart) {
    new ProcPlayerStart().Start();
   } else if (state.Phase == UserDataStageState.PhaseSelMapUnit) {
    new ProcComMapUnit().Start();
   } else if (state.Phase == UserDataStageState.PhaseSelMapMove) {
    new ProcComMapMove().Start();
   } else if (state.Phase == UserDataStageState.PhaseSelMapAction) {
    new ProcComMapAction().Start();
   } else if (state.Phase == UserDataStageState.PhaseExecAction) {
    new ProcExecAction().Start();
   } else if (state.Phase == UserDataStageState.PhaseOneUnitEnd) {
    new ProcOneUnitEnd().Start();
   } else if (state.Phase == UserDataStageState.PhasePlayerEnd) {
    new ProcPlayerEnd().Start();
   }
  }
 }
}
