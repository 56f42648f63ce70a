using UnityEngine;
using TalroTix;
using EllaVik;
using Game;

namespace SceneWar
{
 /// <summary>
 /// Start of a turn, for both sides: the player's units get their start state back.
 /// </summary>
 public class ProcPlayerStart {
  public void Start() {
   var state = Holder.UserData.StageState;
   int unitLen = Holder.GetUserUnitLen();
   for(int i=0; i<unitLen; i++) {
    if (Holder.GetUnitPlayer(i) == state.Player) {
     Holder.ResetUnitStartState(i);
    }
   }
   state.ResetSel();
   // A resumed battle starts at the user's unit selection.
   if (state.Player == UserDataStageState.PlayerUser) {
    Holder.UserData.Save();
   }
   Holder.Proc.NextPhase(UserDataStageState.PhaseSelMapUnit);
  }
 }
}
