/*
 * Runs after each unit's action and counts the remaining units and leaders of each side. On a win
 * or loss it shows the ending dialog, records the result in the global data, saves, fades out and
 * loads the story scene. Otherwise the same side goes on to its next unit, or the turn ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TalroTix;
using EllaVik;
using Game;

namespace SceneWar
{
 /// <summary>
 /// After one unit has acted, for both sides: ends the battle on a win or loss, otherwise picks
 /// the next phase.
 /// </summary>
 public class ProcOneUnitEnd {
  public async void Start() {
   UtilLandHighlight.Reset();
   var state = Holder.UserData.StageState;
   var stageUnit = Holder.UserData.StageUnit;
   int unitUser = 0;
   int unitCom = 0;
   int leaderUser = 0;
   int leaderCom = 0;
   int unitLen = Holder.GetUserUnitLen();
   for(int i=0; i<unitLen; i++) {
    bool isLeader = Holder.GetResolveUnitIsLeader(i);
    if (Holder.GetUnitPlayerIsUser(i)) {
     unitUser++;
     if (isLeader) {
      leaderUser++;
     }
    } else {
     unitCom++;
     if (isLeader) {
      leaderCom++;
     }
    }
   }
   string endKey = "";
   bool isWin = false;
   // Wins are checked before losses, so emptying both sides at once is a win; a leader win needs
   // the stage to have enemy leaders, and losing any one user leader loses.
   if (unitCom == 0) {
    endKey = AppLangKey.War_ProcOneUnitEnd_EndWinAllUnit;
    isWin = true;
   } else if (stageUnit.countLeaderCom > 0 && leaderCom == 0) {
    endKey = AppLangKey.War_ProcOneUnitEnd_EndWinAllLeader;
    isWin = true;
   } else if (unitUser == 0) {
    endKey = AppLangKey.War_ProcOneUnitEnd_EndLoseAllUnit;
   } else if (leaderUser < stageUnit.countLeaderUser) {
    endKey = AppLangKey.War_ProcOneUnitEnd_EndLoseOneLeader;
   }
   if (endKey != "") {
    List<string> closeList = new List<string>() {
     UtilLang.Find(AppLangKey.DialogItemClose),
    };
    await new GameObject("UIDialog").AddComponent<UIDialog>().Show(UtilLang.Find(endKey), closeList);
    var global = Holder.UserData.Global;
    if (isWin) {
     global.SetFieldWin(global.SelFieldId, true);
     global.AddJoinUnit(global.SelFieldId);
     global.SceneStateNow = UserDataGlobal.SceneStateStoryWin;
    } else {
     global.SceneStateNow = UserDataGlobal.SceneStateStoryLose;
    }
    global.IsWar = false;
    Holder.UserData.Save();
    await FadeManagement.FadeOut();
    SceneManager.LoadScene(SceneStory.SceneStory.Path);
    return;
   }
   state.ResetSel();
   // The same side goes on while any of its units has not acted; on the user's turn the state is
   // saved first.
   for(int i=0; i<unitLen; i++) {
    if (Holder.GetUnitPlayer(i) == state.Player && !Holder.GetUnitIsActionEnd(i)) {
     if (state.Player == UserDataStageState.PlayerUser) {
      Holder.UserData.Save();
     }
     Holder.Proc.NextPhase(UserDataStageState.PhaseSelMapUnit);
     return;
    }
   }
   Holder.Proc.NextPhase(UserDataStageState.PhasePlayerEnd);
  }
 }
}
