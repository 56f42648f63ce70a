/*
 * Runs the turn phase machine one step per frame. NextPhase stores the phase in shared stage state
 * and sets a flag. Update then dispatches to the user or computer handler.
 */
using UnityEngine;
using UnityEngine.UI;
using TalroTix;
using EllaVik;
using Game;

namespace SceneWar
{
 public class Proc : MonoBehaviour
 {
  public int StartState = UserDataStageState.PhasePlayerStart;
  private bool     s_isUpdate = false;
  void Start()
  {
  }
  public void StartProc() {
   NextPhase(this.StartState);
  }
  public void NextPhase(int phase) {
   Holder.UserData.StageState.Phase = phase;
   this.s_isUpdate = true;
  }
  void Update()
  {
   if (this.s_isUpdate) {
    this.StartNext();
   }
  }
  public void StartNext() {
   // Cleared before dispatch, so a NextPhase call made inside a handler still queues a step for a
   // later frame.
   this.s_isUpdate = false;
   if (Holder.UserData.StageState.Player == UserDataStageState.PlayerUser) {
    new ProcUser().Start();
    Holder.UITilemap.RestartDraggable();
   } else {
    new ProcCom().Start();
    Holder.UITilemap.StopDraggable();
   }
  }
 }
}
