/*
 * Defines two plain holders with one field per position of a 3x3 neighbourhood. SquareNine holds
 * integers that default to Not (-1). SquareNineBool holds flags that default to false.
 */
using UnityEngine;
using UnityEngine.UI;
using TalroTix;
using EllaVik;
using Game;

namespace SceneWar
{
 public class SquareNine {
  static public readonly int Not = -1;
  public int C = Not;
  public int L = Not;
  public int R = Not;
  public int T = Not;
  public int B = Not;
  public int LT = Not;
  public int RT = Not;
  public int LB = Not;
  public int RB = Not;
 }
 public class SquareNineBool {
  public bool C = false;
  public bool L = false;
  public bool R = false;
  public bool T = false;
  public bool B = false;
  public bool LT = false;
  public bool RT = false;
  public bool LB = false;
  public bool RB = false;
 }
}
