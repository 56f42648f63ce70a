/*
 * Examines the 3x3 neighbourhood of a map cell for tile joining. GetPos computes flat indices for
 * the cell and its eight neighbours. GetArrParam reads those indices from a layer array.
 * CheckSameCenter flags which neighbours count as the same land as the center.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TalroTix;
using EllaVik;
using Game;

namespace SceneWar
{
 public class SquareCheck {
  static public SquareNine GetPos(int x, int y, int w, int h) {
   // Neighbours past an edge are pulled back into 0..w-1, so at x=0 the left index equals the
   // center index and therefore counts as same.
   Func<int, int> getW = (n) => {
    return Util.MinMax(0, n, w-1);
   };
   Func<int, int> getH = (n) => {
    return Util.MinMax(0, n, h-1);
   };
   var res = new SquareNine();
   res.C  = x       + y * w;
   res.L  = getW(x-1) + y * w;
   res.R  = getW(x+1) + y * w;
   // T uses y+1 and B uses y-1; e.g. x=2, y=3, w=10 gives C=32, T=42, B=22.
   res.T  = x         + getH(y+1) * w;
   res.B  = x         + getH(y-1) * w;
   res.LT = getW(x-1) + getH(y+1) * w;
   res.RT = getW(x+1) + getH(y+1) * w;
   res.LB = getW(x-1) + getH(y-1) * w;
   res.RB = getW(x+1) + getH(y-1) * w;
   return res;
  }
  static public SquareNine GetArrParam(SquareNine squareNinePos, int[] arr) {
   var res = new SquareNine();
   res.C  = arr[squareNinePos.C ];
   res.L  = arr[squareNinePos.L ];
   res.R  = arr[squareNinePos.R ];
   res.T  = arr[squareNinePos.T ];
   res.B  = arr[squareNinePos.B ];
   res.LT = arr[squareNinePos.LT];
   res.RT = arr[squareNinePos.RT];
   res.LB = arr[squareNinePos.LB];
   res.RB = arr[squareNinePos.RB];
   return res;
  }
  static public SquareNineBool CheckSameCenter(SquareNine squareNine) {
   var same = new SquareNineBool();
   same.C  = true;
   same.L  = CheckSame(squareNine.L , squareNine.C);
   same.R  = CheckSame(squareNine.R , squareNine.C);
   same.T  = CheckSame(squareNine.T , squareNine.C);
   same.B  = CheckSame(squareNine.B , squareNine.C);
   same.LT = CheckSame(squareNine.LT, squareNine.C);
   same.RT = CheckSame(squareNine.RT, squareNine.C);
   same.LB = CheckSame(squareNine.LB, squareNine.C);
   same.RB = CheckSame(squareNine.RB, squareNine.C);
   return same;
  }
  static public bool CheckSame(int a, int b) {
   if (a == b) {
    return true;
   }
   // Different values still match when any Connect entry lists them as its first two values, in
   // either order. Entries with fewer than two values are skipped.
   foreach(var map in Holder.AppDataMap.Connect) {
    if (2 <= map.Pair.Length) {
     if ((map.Pair[0] == a) && (map.Pair[1] == b)) {
      return true;
     }
     if ((map.Pair[0] == b) && (map.Pair[1] == a)) {
      return true;
     }
    }
   }
   return false;
  }
 }
}
