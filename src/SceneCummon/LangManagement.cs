/*
 * Handles the app's display language: a dialog lets the player pick from Game.AppLang's lists, and
 * the choice is stored in the user data, applied and saved. InitLang restores the stored language,
 * or opens that dialog when none is stored. Other code registers callbacks under a string key in a
 * static dictionary, and every registered callback runs after each pick so UI can refresh its
 * text.
 */
using System.Collections.Generic;
using UnityEngine;
using EllaVik; //共通
using Cysharp.Threading.Tasks; //async await
using System; //TimeSpan

namespace SceneCummon {
  public class LangManagement {
    //-----------------------------------------------------------------------------------
    // 言語切替
    //-----------------------------------------------------------------------------------
    public static async UniTask OpenDialog() {
      // リストつくる
      string title = "Language";
      List<string> labelList = new List<string>();

      // ダイアログを開く
      int res = await new GameObject("UIDialog").AddComponent<UIDialog>().Show(title, Game.AppLang.LangArrView);
      await UniTask.Delay(TimeSpan.FromSeconds(MenuDialog.WaitSec));

      // 選択された言語
      string nextLang = Game.AppLang.LangArrId[res];
      Game.Holder.UserData.Global.Lang = nextLang;
      Game.AppLang.Lang = nextLang;
      Game.Holder.UserData.Save();

      // 変更を通知
      SendUpdate();
    }

    //-----------------------------------------------------------------------------------
    // 言語初期化
    //-----------------------------------------------------------------------------------
    public static async UniTask InitLang() {
      // 初回ならば選択してもらう
      if(Game.Holder.UserData.Global.Lang == "") {

        await OpenDialog();

      // 設定されていたら反映
      } else {


        Game.AppLang.Lang = Game.Holder.UserData.Global.Lang;
      }
    }


    //-----------------------------------------------------------------------------------
    // 言語通知送信機能
    //-----------------------------------------------------------------------------------
    static Dictionary<string, Action> callbackDic = new Dictionary<string, Action>();

    private static void SendUpdate() {
      foreach(Action callback in callbackDic.Values) {
        callback();
      }
    }

    //-----------------------------------------------------------------------------------
    // 言語通知受信機能
    //-----------------------------------------------------------------------------------
    public static void SubscribeUpdate(string key, Action callback) {
      callbackDic.Add(key, callback);
    }

    //-----------------------------------------------------------------------------------
    // 言語通知解除（シーン終了時） / 同じシーンで複数持つ場合は呼ぶ必要なし
    //-----------------------------------------------------------------------------------
    public static void UnSubscribeUpdate(string key) {
      callbackDic.Remove(key);
    }

  }

}
