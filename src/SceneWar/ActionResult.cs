/*
 * Holds one outcome of an action: the index of the affected unit (-1 by default), a kind string
 * such as one of the four static names, and an integer parameter.
 */
using UnityEngine;
using TalroTix;
using EllaVik;
using Game;

namespace SceneWar
{
 public class ActionResult {
  static public readonly string NameDamage = "damage";
  static public readonly string NameRemove = "remove";
  static public readonly string NameHeal = "heal";
  static public readonly string NameEffectGood = "effect_good";
  public int    UnitIndex = -1;
  public string Name = "";
  public int    Param = 0;
  public ActionResult(int unitIndex, string name, int param) {
   this.UnitIndex = unitIndex;
   this.Name = name;
   this.Param = param;
  }
 }
}
