using System.Collections.Generic;
using UnityEngine;
using TalroTix;
using EllaVik;
using Game;

namespace SceneWar
{
 /// <summary>
 /// The user picks an action from a list, defends, or goes back to the move.
 /// </summary>
 public class ProcUserListAct {
  public async void Start() {
   var state = Holder.UserData.StageState;
   int index = Holder.GetSelUnitIndex();
   var actionList = Holder.GetResolveUnitActionList(index);
   // Items: the actions, then defence, then back.
   List<string> itemList = new List<string>();
   foreach (var action in actionList) {
    itemList.Add(action.Name.Get());
   }
   itemList.Add(UtilLang.Find(AppLangKey.War_ProcUserListAct_DialogItemDefense));
   itemList.Add(UtilLang.Find(AppLangKey.DialogItemBack));
   string title = UtilLang.Find(AppLangKey.War_ProcUserListAct_DialogTitle);
   int res = await new GameObject("UIDialog").AddComponent<UIDialog>().Show(title, itemList);
   if (res < actionList.Count) {
    state.SelActionId = actionList[res].Id;
    Holder.Proc.NextPhase(UserDataStageState.PhaseSelMapAction);
   } else if (res == actionList.Count) {
    Holder.UnitExecDefense(index);
    string message = UtilLang.Find(AppLangKey.War_ProcUserListAct_DialogResultDefense);
    List<string> closeList = new List<string>() {
     UtilLang.Find(AppLangKey.DialogItemClose),
    };
    await new GameObject("UIDialog").AddComponent<UIDialog>().Show(message, closeList);
    Holder.UnitActionEnd(index);
    Holder.Proc.NextPhase(UserDataStageState.PhaseOneUnitEnd);
   } else {
    // Back: the unit returns to where it stood before the move.
    var userUnit = Holder.GetSelUserUnit();
    userUnit.MapX = state.SelMapPreMoveX;
    userUnit.MapY = state.SelMapPreMoveY;
    Holder.GetSelUIUnit().ApplyMapPos(userUnit.MapX, userUnit.MapY);
    Holder.Proc.NextPhase(UserDataStageState.PhaseSelMapMove);
   }
  }
 }
}
