/*
 * Carries out the selected unit's action. It plays the action sound and effect and runs the action
 * stage event. It then applies the action to each unit of the target side inside the action area,
 * shows each result in turn, and removes the defeated units. On the user's turn it grants
 * experience, then ends the unit's action and moves to the one-unit-end phase. ExecResult changes
 * the unit data first; ShowResult then only plays the effect and stage event for each result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalroTix;
using EllaVik;
using Game;
using Cysharp.Threading.Tasks;

namespace SceneWar
{
 /// <summary>
 /// Runs the selected action of the selected unit on the units in its area, for both sides.
 /// </summary>
 public class ProcExecAction {
  public async void Start() {
   int actor = Holder.GetSelUnitIndex();
   var action = Holder.GetResolveUnitAction(actor, Holder.GetSelActionId());
   AppAudioManagement.PlaySeAction();
   await new GameObject("UIExecAction").AddComponent<UIExecAction>().WaitEnd();
   await StageEventManagement.ExecEvent(AppDataStageEventItem.ConditionAction, Holder.GetUnitMapId(actor));
   // An attack hits the other side; heal and effect hit the actor's side.
   int targetPlayer = Holder.GetUnitPlayer(actor);
   if (action.Type == AppDataUnitAction.TypeAttack) {
    targetPlayer = Holder.GetUnitEnemyPlayer(actor);
   }
   List<int> removeList = new List<int>();
   // Goes through each cell of the action area; an empty cell (index -1) or a unit of the side not
   // targeted is skipped.
   foreach (var pos in UtilMap.GenCanMapList(UtilMap.GenCanAreaMap())) {
    int target = Holder.FindUnitIndexFromMapPos(pos.x, pos.y);
    if (target == -1 || Holder.GetUnitPlayer(target) != targetPlayer) {
     continue;
    }
    // ExecResult has already changed the target's data by the time each of its results is shown,
    // one after another.
    foreach (var result in ExecResult(action, actor, target)) {
     await ShowResult(result);
     if (result.Name == ActionResult.NameRemove) {
      removeList.Add(target);
     }
    }
   }
   // Highest index first, so the indices still to be removed stay valid.
   removeList.Sort();
   // For example, [2, 5] becomes [5, 2]: removing 5 first leaves index 2 still pointing at the
   // same unit.
   removeList.Reverse();
   StageMapBuild.HideUnitInfo();
   foreach (int index in removeList) {
    Holder.RemoveUnit(index);
    // Each removed unit listed before the actor moves it down by one: actor 4 with 1 and 3 removed
    // becomes 2, which is stored as the selection and ended below.
    if (index < actor) {
     actor--;
    }
   }
   Holder.UserData.StageState.SelUnitIndex = actor;
   if (Holder.UserData.StageState.Player == UserDataStageState.PlayerUser) {
    // One defeat award per removed unit, then one for the action, and only on the user's turn.
    for (int i = 0; i < removeList.Count; i++) {
     await UtilUnit.AddExp(Holder.AddExpTypeDefeat);
    }
    await UtilUnit.AddExp(Holder.AddExpTypeAction);
   }
   Holder.UnitActionEnd(actor);
   Holder.Proc.NextPhase(UserDataStageState.PhaseOneUnitEnd);
  }
  /// <summary>
  /// Applies the action to the target and returns what happened.
  /// </summary>
  public List<ActionResult> ExecResult(AppDataUnitAction action, int actor, int target) {
   List<ActionResult> list = new List<ActionResult>();
   UserDataStageUnitItem userUnit = Holder.GetUserUnit(target);
   if (action.Type == AppDataUnitAction.TypeAttack) {
    float rate = Holder.AppDataCompatibilityAttribute.GetAttackRate(
     Holder.GetResolveUnitAttribute(actor), Holder.GetResolveUnitAttribute(target));
    // The attribute rate scales the power, and only the unpenetrated part of defense is
    // subtracted, each truncated: power 30, rate 1.5, defense 20 and penetrate 0.25 give 45 - 15 =
    // 30; a negative result becomes 0.
    int damage = Math.Max(0, (int)(action.Power * rate) - (int)(Holder.GetResolveUnitDefense(target) * (1 - action.Penetrate)));
    userUnit.Hp = Math.Max(0, userUnit.Hp - damage);
    list.Add(new ActionResult(target, ActionResult.NameDamage, damage));
    // A remove result follows the damage only when this hit leaves HP at 0.
    if (userUnit.Hp == 0) {
     list.Add(new ActionResult(target, ActionResult.NameRemove, 0));
    }
   } else if (action.Type == AppDataUnitAction.TypeHeal) {
    // HP is capped at the maximum while the result reports the full power: HP 45 of 50 healed by
    // 10 ends at 50 and shows 10.
    userUnit.Hp = Math.Min(userUnit.Hp + action.Power, Holder.GetResolveUnitHpMax(target));
    list.Add(new ActionResult(target, ActionResult.NameHeal, action.Power));
   } else if (action.Type == AppDataUnitAction.TypeEffect) {
    // A Type2 other than these three changes nothing but still yields the good-effect result.
    if (action.Type2 == AppDataUnitAction.Type2Defense) {
     userUnit.ModDefense += action.Power;
    } else if (action.Type2 == AppDataUnitAction.Type2Range) {
     userUnit.ModRange += action.Power;
    } else if (action.Type2 == AppDataUnitAction.Type2Move) {
     userUnit.ModMove += action.Power;
    }
    list.Add(new ActionResult(target, ActionResult.NameEffectGood, action.Power));
   }
   // An action type that is none of the three gives an empty list.
   return list;
  }
  /// <summary>
  /// Shows one result on the target and runs its stage event.
  /// </summary>
  public async UniTask ShowResult(ActionResult result) {
   UIStageUnit uiUnit = Holder.GetUIUnit(result.UnitIndex);
   string mapId = Holder.GetUnitMapId(result.UnitIndex);
   // Damage and remove results run their stage events after their effect has ended.
   if (result.Name == ActionResult.NameDamage) {
    AppAudioManagement.PlaySeDamage();
    await uiUnit.EffectDamage(result.Param);
    await StageEventManagement.ExecEvent(AppDataStageEventItem.ConditionDamage, mapId);
   } else if (result.Name == ActionResult.NameHeal) {
    AppAudioManagement.PlaySeHeal();
    await uiUnit.EffectHeal(result.Param);
   } else if (result.Name == ActionResult.NameEffectGood) {
    AppAudioManagement.PlaySeHeal();
    await uiUnit.EffectEffectGood(result.Param);
   } else if (result.Name == ActionResult.NameRemove) {
    await uiUnit.EffectRemove();
    await StageEventManagement.ExecEvent(AppDataStageEventItem.ConditionRemove, mapId);
   }
  }
 }
}
