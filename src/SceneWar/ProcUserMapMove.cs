/*
 * Lets the user pick the cell the selected unit moves to. It highlights reachable cells, with
 * cells of other units taken out, and shows the unit's info and a back button to unit selection. A
 * click on a listed cell stores the old and new positions, moves the unit and goes to action
 * selection; any other click is ignored.
 */
using UnityEngine;
using TalroTix;
using EllaVik;
using Game;
using Cysharp.Threading.Tasks;

namespace SceneWar
{
 /// <summary>
 /// The user picks the cell the selected unit moves to.
 /// </summary>
 public class ProcUserMapMove {
  private UIStageButtonBack _buttonBack;
  public void Start() {
   var canMove = UtilMap.GenSelUnitCanMoveMap();
   // The full move map is kept for MoveUnit, while only this list decides which clicks count.
   var canMoveList = UtilMap.GenCanMapList(UtilMap.DeselectOtherUnit(canMove));
   UtilLandHighlight.ShowListMove(canMoveList);
   StageMapBuild.ShowUnitInfo(Holder.GetSelUnitIndex());
   this._buttonBack = new GameObject("UIStageButtonBack").AddComponent<UIStageButtonBack>();
   this._buttonBack.Init("Canvas");
   this._buttonBack.AddClick(() => {
    CleanPhase();
    Holder.Proc.NextPhase(UserDataStageState.PhaseSelMapUnit);
   });
   Holder.UITilemap.AddClickPer(async (int x, int y) => {
    if (!canMoveList.Contains(new Vector2Int(x, y))) {
     return;
    }
    CleanPhase();
    Holder.SetPreMapPosAndMapPos(x, y);
    await UtilUnit.MoveUnit(canMove, false);
    Holder.Proc.NextPhase(UserDataStageState.PhaseSelListAction);
   });
  }
  /// <summary>
  /// Run by both exits, the back button and a valid click, before the phase changes.
  /// </summary>
  private void CleanPhase() {
   Holder.UITilemap.RemoveAllClick();
   UtilLandHighlight.Reset();
   StageMapBuild.HideUnitInfo();
   GameObject.Destroy(this._buttonBack.gameObject);
  }
 }
}
