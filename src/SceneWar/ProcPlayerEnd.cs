using UnityEngine;
using TalroTix;
using EllaVik;
using Game;

namespace SceneWar
{
 /// <summary>
 /// End of a turn, for both sides: the turn passes to the other player.
 /// </summary>
 public class ProcPlayerEnd {
  public void Start() {
   UtilLandHighlight.Reset();
   var state = Holder.UserData.StageState;
   state.Player = (state.Player + 1) % UserDataStageState.PlayerMax;
   state.ResetSel();
   Holder.Proc.NextPhase(UserDataStageState.PhasePlayerStart);
  }
 }
}
