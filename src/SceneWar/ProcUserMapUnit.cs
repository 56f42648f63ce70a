/*
 * Runs the player's unit-selection phase. It highlights each user unit that has not finished
 * acting, may show a prompt toast, shows the button menu and then waits for tile clicks. Clicking
 * an eligible unit stores its index in StageState.SelUnitIndex, tears down the phase UI through
 * CleanPhase and moves to the map-move phase. Clicking any other unit shows its info panel.
 * CleanPhase is static so that other code can clear the same UI state.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace SceneWar
{

    /// <summary>
    /// プレイヤーユニットが行動する処理
    /// 行動させるユニットを選択する
    /// </summary>
    public class ProcUserMapUnit
    {
        /// <summary>
        /// 処理を開始する
        /// </summary>
        public async void Start()
        {
            // These positions feed only the highlight; the click handler checks eligibility again
            // on its own, so the list is not kept.
            System.Collections.Generic.List<Vector2Int> unitPosList = new System.Collections.Generic.List<Vector2Int>();
            for (int i = 0; i < Game.Holder.GetUserUnitLen(); i++)
            {
                if (Game.Holder.GetUnitPlayerIsUser(i) && !Game.Holder.GetUnitIsActionEnd(i))
                {
                    int mapX = Game.Holder.GetUnitMapX(i);
                    int mapY = Game.Holder.GetUnitMapY(i);
                    unitPosList.Add(new Vector2Int(mapX, mapY));
                }
            }
            UtilLandHighlight.ShowListUnit(unitPosList);
            // Because the toast is awaited, the menu and click handler are installed only after
            // the toast has finished.
            await ExecFirstToast();
            StageMapBuild.ShowButtonMenu();
            Game.Holder.UITilemap.AddClickPer((int x, int y) =>
            {
                int selIndex = Game.Holder.UserData.StageUnit.FindIndexFromMapPos(x, y);
                // -1 means no unit stands on the clicked tile, so the info panel is closed and
                // nothing else happens.
                if (selIndex == -1)
                {
                    StageMapBuild.HideUnitInfo();
                    return;
                }
                // プレイヤーでかつ次のアクションが有るか
                if (Game.Holder.GetUnitPlayerIsUser(selIndex) && !Game.Holder.GetUnitIsActionEnd(selIndex))
                {
                    Game.Holder.UserData.StageState.SelUnitIndex = selIndex;
                    // Cleanup runs before NextPhase so that this handler and the menu are gone
                    // before the next phase installs its own.
                    CleanPhase();
                    Game.Holder.Proc.NextPhase(Game.UserDataStageState.PhaseSelMapMove);
                    return;
                }
                StageMapBuild.ShowUnitInfo(selIndex);
                return;
            });
        }
        public async UniTask ExecFirstToast()
        {
            // The toast appears only while no unit whose player equals StageState.Player is marked
            // as action-ended, so it stops appearing once any of that player's units has acted.
            bool isAnyActionEnd = false;
            int player = Game.Holder.UserData.StageState.Player;
            for (int i = 0; i < Game.Holder.GetUserUnitLen(); i++)
            {
                if (Game.Holder.GetUnitPlayer(i) == player)
                {
                    if (Game.Holder.GetUnitIsActionEnd(i))
                    {
                        isAnyActionEnd = true;
                        break;
                    }
                }
            }
            if (!isAnyActionEnd)
            {
                EllaVik.UIToast toast = new GameObject("UIToast").AddComponent<EllaVik.UIToast>();
                string s = Game.UtilLang.Find(Game.AppLangKey.War_ProcUserMapUnit_ToastExecFirst);
                await toast.Show(s);
            }
        }
        public static void CleanPhase()
        {
            StageMapBuild.HideUnitInfo();
            StageMapBuild.HideButtonMenu();
            // Removing every click listener also removes the handler that Start registered.
            Game.Holder.UITilemap.RemoveAllClick();
            UIStageTileMark mark = Game.Holder.UITilemap.GetComponent<UIStageTileMark>();
            mark.ResetColor();
        }

    }

}
