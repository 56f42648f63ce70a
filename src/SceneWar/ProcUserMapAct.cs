/*
 * Lets the user pick the target cell of the selected action. It highlights the cells in range,
 * adds a back button and puts a click handler on the tilemap. A click outside the range shows a
 * toast and keeps waiting; a click inside stores the cell and hands over to
 * ProcComMapAction.ShowActionArea.
 */
using UnityEngine;
using TalroTix;
using EllaVik;
using Game;

namespace SceneWar
{
 /// <summary>
 /// The user picks the target cell of the selected action.
 /// </summary>
 public class ProcUserMapAct {
  private UIStageButtonBack _buttonBack;
  public void Start() {
   var canRangeList = UtilMap.GenCanMapList(UtilMap.GenCanRangeMap());
   UtilLandHighlight.ShowListRange(canRangeList);
   this._buttonBack = new GameObject("UIStageButtonBack").AddComponent<UIStageButtonBack>();
   this._buttonBack.Init("Canvas");
   this._buttonBack.AddClick(() => {
    CleanPhase();
    // The highlight is reset here because CleanPhase leaves it, so that ShowActionArea can use it
    // after a valid click.
    UtilLandHighlight.Reset();
    Holder.Proc.NextPhase(UserDataStageState.PhaseSelListAction);
   });
   Holder.UITilemap.AddClickPer(async (int x, int y) => {
    if (!canRangeList.Contains(new Vector2Int(x, y))) {
     string s = UtilLang.Find(AppLangKey.War_ProcUserMapAct_ToastCanNotSelect);
     await new GameObject("UIToast").AddComponent<UIToast>().Show(s);
     return;
    }
    CleanPhase();
    Holder.UserData.StageState.SelMapActionX = x;
    Holder.UserData.StageState.SelMapActionY = y;
    // Shows the area, waits, resets the highlight and goes to PhaseExecAction.
    await new ProcComMapAction().ShowActionArea();
   });
  }
  /// <summary>
  /// Both exits run this before the phase changes, so no click handler or button stays behind.
  /// </summary>
  private void CleanPhase() {
   Holder.UITilemap.RemoveAllClick();
   GameObject.Destroy(this._buttonBack.gameObject);
  }
 }
}
