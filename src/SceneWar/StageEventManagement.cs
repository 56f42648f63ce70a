/*
 * Plays at most one pending story event per call. It scans the stage event table in order and
 * takes the first entry that is not finished and whose Condition and MapId equal the arguments. It
 * shows that entry's story, then flags it finished in the user data so it never runs again. Finish
 * is a parallel array to the event table and must have the same length.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace SceneWar
{

    /// <summary>
    /// 戦闘中のイベント処理
    /// </summary>
    public class StageEventManagement
    {
        /// <summary>
        /// 指定したイベントを実行する
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="mapId"></param>
        public static async UniTask<bool> ExecEvent(string condition, string mapId)
        {
            // Nothing in this method assigns true, so every path returns false.
            bool res = false;
            int evLen = Game.Holder.AppDataStageEvent.Data.Length;
            // If the lengths differ, the Finish flags would not line up with the table indexes, so
            // no event runs.
            if (evLen != Game.Holder.UserData.StageEvent.Finish.Count)
            {
                Debug.LogError("Finish.Count is not equal Holder.AppDataStageEvent.Data.Length.");
                return res;
            }
            for (int i = 0; i < evLen; i++)
            {
                // 完了案件は探さない
                if (Game.Holder.UserData.StageEvent.Finish[i])
                {
                    continue;
                }
                Game.AppDataStageEventItem item = Game.Holder.AppDataStageEvent.Data[i];
                if (item.Condition != condition)
                {
                    continue;
                }
                if (item.MapId != mapId)
                {
                    continue;
                }
                {
                    SceneStory.UIStory uiStory = new GameObject("UIStory").AddComponent<SceneStory.UIStory>();
                    uiStory.SetStory(item.Data);
                    // クリック待ちの場合
                    if (item.Click == Game.AppDataStageEventItem.ClickUse)
                    {
                        await uiStory.WaitEnd();
                    }
                    // 自動的に表示だけしてウェイトする場合
                    if (item.Click == Game.AppDataStageEventItem.ClickAuto)
                    {
                        await uiStory.AutoClick(1f);
                    }
                    // If the Click value matches neither constant, both waits are skipped and the
                    // story is deleted straight away.
                    uiStory.Delete();
                }
                // 処理実行済みに変更する
                Game.Holder.UserData.StageEvent.Finish[i] = true;
                break;
            }
            return res;
        }

    }

}
