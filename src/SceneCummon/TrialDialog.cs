/*
 * Opens a short menu with only Export Data and Close, reusing MenuDialog's ids and
 * OpenAndExecDialog, so choosing export runs the same ExportData path as the Data sub-menu. Unlike
 * MenuDialog's lists, this one does not depend on the active scene.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks; //async await
using Game;
using UnityEngine;
using System.Windows.Forms;


namespace SceneCummon {
// 課題メニューのダイヤログ
public class TrialDialog {
  //-----------------------------------------------------------------------------------
  // 開く
  //-----------------------------------------------------------------------------------
  // ダイアログ メニューを開く
  public static async UniTask OpenDialog() {
    List<int> idList;
    List<string> labelList;
    InitList(out idList, out labelList);
    string title = Game.UtilLang.Find(Game.AppLangKey.Trial_DialogTitle);
    await MenuDialog.OpenAndExecDialog(title, idList, labelList);
  }

  // ダイアログ メニューリスト初期化
  public static void InitList(out List<int> idList, out List<string> labelList) {

    // シーン名
    idList = new List<int>();
    labelList = new List<string>();

    // 各シーンに合わせてメニューを出す
    string itemText = "";

    // Row 0 is export and row 1 is Close, in step with the ids added alongside.
    idList.Add(MenuDialog.IdExportData);
    itemText = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogItemExportData);
    labelList.Add(itemText);

    // 閉じる
    idList.Add(MenuDialog.IdClose);
    itemText = Game.UtilLang.Find(Game.AppLangKey.DialogItemClose);
    labelList.Add(itemText);
  }
}

}
