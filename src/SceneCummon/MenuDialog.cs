/*
 * Builds and runs the in-game menu dialogs: a main menu whose rows depend on the active scene,
 * plus Data and Other sub-menus. Each Init method fills two parallel lists, an action id per row
 * and its localized label. OpenAndExecDialog shows the labels, waits WaitSec, maps the picked row
 * back through the id list, and ExecSelItem dispatches on that id. Sub-menus and confirmations are
 * reached through that same dispatch. Actions cover scene changes with fade-out, full-screen
 * switching, language, data export and import, help, enemy move speed and debug win or lose.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Cysharp.Threading.Tasks; //async await
using UnityEngine;
using UnityEngine.SceneManagement;
using EllaVik; //ユーティリティ関数
using Game;
using SceneWar;
using SceneTitle;

using SceneWorld;

namespace SceneCummon {
  public class MenuDialog {
    /// <summary>
    /// Read once when the class is initialized, so later changes to the debug setting are not seen;
    /// together with the war scene it decides whether the two debug rows appear.
    /// </summary>
    static bool IsDebugWarEnd = Game.DebugManagement.MenuManagement.IsDebugWarEnd; // デバッグの勝敗を決める
    /// <summary>
    /// Pause in seconds after a dialog choice before acting on it; LangManagement also uses it.
    /// </summary>
    public static float WaitSec = 0.2f;

    // メニューのIDたち
    public static readonly int IdClose = -1;
    public static readonly int IdFinishPlayer = 0;
    public static readonly int IdMoveTitle = 1;
    public static readonly int IdMoveWorld = 2;
    public static readonly int IdSwitchFullScreen = 3;
    public static readonly int IdChangeLang = 4;
    public static readonly int IdData = 5;
    public static readonly int IdOther = 6;

    public static readonly int IdExportData = 100; // Data
    public static readonly int IdImportData = 101;
    public static readonly int IdOpenDataDir = 102;

    public static readonly int IdOpenHelp = 200; // Other
    public static readonly int IdChangeEnemyMove = 201;

    public static readonly int IdDebugWarWin = 900; // デバッグ
    public static readonly int IdDebugWarLose = 901;

    //-----------------------------------------------------------------------------------
    // 開く
    //-----------------------------------------------------------------------------------
    // ダイアログを開いて指定のアクションを実行
    public static async UniTask OpenAndExecDialog(string title, List<int> idList, List<string> labelList) {
      // res is a row index, so idList and labelList must have equal length and matching order.
      // Example: outside the war, title and world scenes the main list is Title, World,
      // FullScreen, Lang, Data, Other, Close, so row 2 runs IdSwitchFullScreen (3).
      int res = await new GameObject("UIDialog").AddComponent<UIDialog>().Show(title, labelList);
      // 選択後にラグを作る
      await UniTask.Delay(TimeSpan.FromSeconds(WaitSec));
      // 選択に従って実行
      await ExecSelItem(idList[res]);
    }

    // ダイアログ メニューを開く
    public static async UniTask OpenDialog() {
      List<int> idList;
      List<string> labelList;
      InitList(out idList, out labelList);
      // Dialog 初期化
      string title = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogTitle);
      await MenuDialog.OpenAndExecDialog(title, idList, labelList);
    }

    // ダイアログ メニューリスト初期化
    public static void InitList(out List<int> idList, out List<string> labelList) {

      // シーン名
      idList = new List<int>();
      labelList = new List<string>();
      string sceneName = SceneManager.GetActiveScene().name;

      // 各シーンに合わせてメニューを出す
      string itemText = "";

      // 強制ウォーフィニッシュプレイヤー phase 表示
      if(sceneName == SceneWar.SceneWar.Name) {
        idList.Add(IdFinishPlayer);
        itemText = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogItemFinishPlayer);
        labelList.Add(itemText);
      }

      // タイトルへ戻るは、タイトルシーン以外
      if(sceneName != SceneTitle.SceneTitle.Name) {
        idList.Add(IdMoveTitle);
        itemText = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogItemMoveTitle);
        labelList.Add(itemText);
      }

      // ワールドマップへ戻るは、ワールドシーン以外
      if(sceneName != SceneWorld.SceneWorld.Name) {
        idList.Add(IdMoveWorld);
        itemText = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogItemMoveWorld);
        labelList.Add(itemText);
      }

      idList.Add(IdSwitchFullScreen);
      itemText = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogItemSwitchFullScreen);
      labelList.Add(itemText);

      idList.Add(IdChangeLang);
      itemText = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogItemChangeLang);
      labelList.Add(itemText);

      idList.Add(IdData);
      itemText = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogItemData);
      labelList.Add(itemText);

      idList.Add(IdOther);
      itemText = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogItemOther);
      labelList.Add(itemText);

      // 戦闘シーンだけ特別処理
      if(sceneName == SceneWar.SceneWar.Name && IsDebugWarEnd) {
        idList.Add(IdDebugWarWin);
        itemText = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogItemDebugWarWin);
        labelList.Add(itemText);

        idList.Add(IdDebugWarLose);
        itemText = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogItemDebugWarLose);
        labelList.Add(itemText);
      }

      // 閉じる
      idList.Add(IdClose);
      itemText = Game.UtilLang.Find(Game.AppLangKey.DialogItemClose);
      labelList.Add(itemText);
    }

    //-----------------------------------------------------------------------------------
    // データ
    //-----------------------------------------------------------------------------------
    // ダイアログ メニューを開く
    public static async UniTask OpenDialogData() {
      List<int> idList;
      List<string> labelList;
      InitListData(out idList, out labelList);
      // Dialog 初期化
      string title = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogTitleData);
      await MenuDialog.OpenAndExecDialog(title, idList, labelList);
    }

    // ダイアログ メニューリスト初期化
    public static void InitListData(out List<int> idList, out List<string> labelList) {

      // シーン名
      idList = new List<int>();
      labelList = new List<string>();
      string sceneName = SceneManager.GetActiveScene().name;

      // 各シーンに合わせてメニューを出す
      string itemText = "";


      // The Data sub-menu has the same rows in every scene: export, import, open folder, then
      // Close.
      idList.Add(IdExportData);
      itemText = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogItemExportData);
      labelList.Add(itemText);

      idList.Add(IdImportData);
      itemText = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogItemImportData);
      labelList.Add(itemText);

      idList.Add(IdOpenDataDir);
      itemText = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogItemOpenDataDir);
      labelList.Add(itemText);

      // 閉じる
      idList.Add(IdClose);
      itemText = Game.UtilLang.Find(Game.AppLangKey.DialogItemClose);
      labelList.Add(itemText);
    }

    //-----------------------------------------------------------------------------------
    // その他
    //-----------------------------------------------------------------------------------
    // ダイアログ メニューを開く
    public static async UniTask OpenDialogOther() {
      List<int> idList;
      List<string> labelList;
      InitListOther(out idList, out labelList);
      // Dialog 初期化
      string title = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogTitleOther);
      await MenuDialog.OpenAndExecDialog(title, idList, labelList);
    }

    // ダイアログ メニューリスト初期化
    public static void InitListOther(out List<int> idList, out List<string> labelList) {

      // シーン名
      idList = new List<int>();
      labelList = new List<string>();
      string sceneName = SceneManager.GetActiveScene().name;

      // 各シーンに合わせてメニューを出す
      string itemText = "";

      // The Other sub-menu: help and enemy move speed, then Close.
      idList.Add(IdOpenHelp);
      itemText = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogItemOpenHelp);
      labelList.Add(itemText);

      idList.Add(IdChangeEnemyMove);
      itemText = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogItemEnemyMove);
      labelList.Add(itemText);

      // 閉じる
      idList.Add(IdClose);
      itemText = Game.UtilLang.Find(Game.AppLangKey.DialogItemClose);
      labelList.Add(itemText);
    }

    //-----------------------------------------------------------------------------------
    // 選択されたアクションを実行
    //-----------------------------------------------------------------------------------
    public static async UniTask ExecSelItem(int id) {


      // 強制ウォーフィニッシュプレイヤー phase 表示
      if(id == IdFinishPlayer) {
        FinishPlayer();


        // タイトルへ戻る
      } else if(id == IdMoveTitle) {

        await OpenDialogMoveTitle();


        // ワールドマップへ戻る
      } else if(id == IdMoveWorld) {

        await OpenDialogMoveWorld();


        // 画面表示の切替
      } else if(id == IdSwitchFullScreen) {
        SwitchFullScreen();


        // 言語切替
      } else if(id == IdChangeLang) {
        await LangManagement.OpenDialog();


      // データ
      } else if(id == IdData) {
        await OpenDialogData();


      // その他
      } else if(id == IdOther) {
        await OpenDialogOther();


        // データ出力
      } else if(id == IdExportData) {
        ExportData();


        // データ読込
      } else if(id == IdImportData) {
        ImportData();


        // データフォルダを開く
      } else if(id == IdOpenDataDir) {
        OpenDirData();


        // ヘルプを開く
      } else if(id == IdOpenHelp) {
        OpenHelp();


        // 時間切替
      } else if(id == IdChangeEnemyMove) {

        ChangeEnemyMove();


        // 戦闘勝利
      } else if(id == IdDebugWarWin) {
        ForceWarWin();


        // 戦闘敗北
      } else if(id == IdDebugWarLose) {
        ForceWarLose();
      }
    }

    //-----------------------------------------------------------------------------------
    // 画面表示の切替
    //-----------------------------------------------------------------------------------
    public static void SwitchFullScreen() {
      UtilUI.SwitchFullScreen();
    }

    //-----------------------------------------------------------------------------------
    // ヘルプ
    //-----------------------------------------------------------------------------------
    public static void OpenHelp() {
      // dataPath is the app's data folder, so the help page is looked for one folder above it in
      // help/help.html and handed to OpenURL.
      string url = UnityEngine.Application.dataPath + "/../help/help.html";
      Debug.Log("url " + url);
      UnityEngine.Application.OpenURL(url);
    }

    //-----------------------------------------------------------------------------------
    // データ出力
    //-----------------------------------------------------------------------------------
    public static void ExportData() {
      // Windows版であれば、ファイル保存ダイアログを開く
      SaveFileDialog sfd = new SaveFileDialog();
      // Uses the Windows Forms save dialog, starting on the current user's desktop with
      // backup.json suggested.
      sfd.InitialDirectory = Environment.ExpandEnvironmentVariables(@"%USERPROFILE%\Desktop");
      sfd.FileName = "backup.json";
      sfd.Filter = "jsonファイル|*.json";
      sfd.RestoreDirectory = true;//前回のディレクトリ
      // CheckFileExists is false so a new file name can be typed; Cancel or an empty name then
      // returns without writing anything.
      sfd.CheckFileExists = false;//ファイルの存在チェック

      if(sfd.ShowDialog() != DialogResult.OK) { return; }        //キャンセルが押された場合は中止

      string filePath = sfd.FileName;//ダイアログで指定されたファイル
      if(filePath == string.Empty) { return; }//ファイル名のチェック

      Game.AppDataBackup.PackAndSaveGameData(filePath);

    }

    //-----------------------------------------------------------------------------------
    // データ読込
    //-----------------------------------------------------------------------------------
    public static async void ImportData() {
      // Import runs in steps, each able to stop: a Yes/No warning where row 1 is No, a file picker
      // that requires an existing file, unpacking, storing the current data, then applying the
      // extracted data. Only full success quits the app.
      UIDialog uiDialog0 = new GameObject("UIDialog").AddComponent<UIDialog>();
      List<string> yesNoList = new List<string>() {
        Game.UtilLang.Find(Game.AppLangKey.DialogItemYes),
        Game.UtilLang.Find(Game.AppLangKey.DialogItemNo),
      };
      string title = Game.UtilLang.Find(Game.AppLangKey.ImportDataWarn);
      int res = await uiDialog0.Show(title, yesNoList);
      if(res == 1) {return;}

      // Windows版であれば、ファイル選択ダイアログを開く
      OpenFileDialog ofd = new OpenFileDialog();
      ofd.InitialDirectory = Environment.ExpandEnvironmentVariables(@"%USERPROFILE%\Desktop");
      ofd.FileName = "backup.json"; // 初期表示ファイル名
      ofd.Filter = "jsonファイル|*.json";
      ofd.RestoreDirectory = true;  // 前回のディレクトリを保持する
      ofd.CheckFileExists = true;   // 存在チェックを保持する

      if(ofd.ShowDialog() != DialogResult.OK) { return; }  // キャンセルが押された場合は中止

      string filePath = ofd.FileName; // ファイル名取得
      if(filePath == string.Empty) { return; }  // ファイル名のチェック

      // One result dialog with a single Close row reports whichever outcome is reached; each path
      // shows it once.
      UIDialog uiDialog = new GameObject("UIDialog").AddComponent<UIDialog>();
      List<string> itemList = new List<string>() {
        Game.UtilLang.Find(Game.AppLangKey.DialogItemClose),
      };

      // 成功ならアプリ強制終了して再起動すれば切り替わっている
      if(!AppDataBackup.UnpackAndExpandGameData(filePath)) {
        string failMessage = Game.UtilLang.Find(Game.AppLangKey.ImportDataFail);
        await uiDialog.Show(failMessage, itemList);
        return;
      }

      // 念の為の退避
      AppDataBackup.StoreNowData();
      // プレイヤーデータ切替
      if(!Game.AppDataBackup.ApplyExtract()) {
        await uiDialog.Show(Game.UtilLang.Find(Game.AppLangKey.ImportDataFail), itemList);
        return;
      }
      
  
      string success = Game.UtilLang.Find(Game.AppLangKey.ImportDataSuccess);
      await uiDialog.Show(success, itemList);      
      // ダイアログ待機をしてから終了
      await UniTask.Delay(TimeSpan.FromSeconds(1));
      UtilUI.QuitApp(); // 再起動すれば切り替わっている
    }

    //-----------------------------------------------------------------------------------
    // データフォルダを開く
    //-----------------------------------------------------------------------------------
    public static void OpenDirData() {
      // The game-data folder path from UtilGameData.GetDir is handed to OpenURL to be opened.
      UnityEngine.Application.OpenURL(TalroTix.UtilGameData.GetDir());
    }


    //-----------------------------------------------------------------------------------
    // タイトルへ戻るを実行
    //-----------------------------------------------------------------------------------
    public static async UniTask OpenDialogMoveTitle() {

      List<string> yesNoList = new List<string>() {
        Game.UtilLang.Find(Game.AppLangKey.DialogItemYes),
        Game.UtilLang.Find(Game.AppLangKey.DialogItemNo),
      };

      UIDialog uiDialog = new GameObject("UIDialog").AddComponent<UIDialog>();
      string title = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogMoveTitle_DialogTitle);
      int res = await uiDialog.Show(title, yesNoList);
      await UniTask.Delay(TimeSpan.FromSeconds(WaitSec));

      // Row 0 is Yes: the screen fades out fully before the title scene is loaded by its Path. No
      // leaves the scene as it is.
      if(res == 0) {
        await FadeManagement.FadeOut();
        SceneManager.LoadScene(SceneTitle.SceneTitle.Path);
      }
    }

    //-----------------------------------------------------------------------------------
    // ワールドマップへ戻る
    //-----------------------------------------------------------------------------------
    public static async UniTask OpenDialogMoveWorld() {

      List<string> yesNoList = new List<string>() {
        Game.UtilLang.Find(Game.AppLangKey.DialogItemYes),
        Game.UtilLang.Find(Game.AppLangKey.DialogItemNo),
      };

      UIDialog uiDialog = new GameObject("UIDialog").AddComponent<UIDialog>();
      string title = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogMoveWorld_DialogTitle);
      int res = await uiDialog.Show(title, yesNoList);
      await UniTask.Delay(TimeSpan.FromSeconds(WaitSec));

      // ワールドシーンへ遷移
      if(res == 0) {
        await FadeManagement.FadeOut();
        SceneManager.LoadScene(SceneWorld.SceneWorld.Path);
      }
    }

    //-----------------------------------------------------------------------------------
    // 強制ウォーフィニッシュプレイヤー phase
    //-----------------------------------------------------------------------------------
    public static async void FinishPlayer() {

      UIDialog uiDialog = new GameObject("UIDialog").AddComponent<UIDialog>();
      List<string> yesNoList = new List<string>() {
        Game.UtilLang.Find(Game.AppLangKey.DialogItemYes),
        Game.UtilLang.Find(Game.AppLangKey.DialogItemNo),
      };

      string title = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogTitleFinishPlayer);
      int res = await uiDialog.Show(title, yesNoList);
      if(res != 0) {return;}

      // フェーズ強制終了までの準備
      for(int i = 0; i < Game.Holder.GetUserUnitLen(); i++) {
        if(Game.Holder.GetUnitPlayerIsUser(i) && !Game.Holder.GetUnitIsActionEnd(i)) {
          Game.Holder.UnitExecDefense(i);
          Game.Holder.UnitActionEnd(i);
        }
      }
      ProcUserMapUnit.CleanPhase();

      // フェーズ強制終了
      Game.Holder.Proc.NextPhase(Game.UserDataStageState.PhasePlayerEnd);
    }

    //-----------------------------------------------------------------------------------
    // 敵の時間進行速度を変える
    //-----------------------------------------------------------------------------------
    public static async void ChangeEnemyMove() {
      string title = Game.UtilLang.Find(Game.AppLangKey.Menu_DialogItemEnemyMove);
      // Labels come from one localized string split on '|'; row i is paired with
      // MoveFastSecArr[i], so the array needs at least as many entries as there are labels. The
      // current speed's row gets a '* ' prefix.
      List<string> labelList = new List<string>(Game.UtilLang.Find(Game.AppLangKey.Menu_ChangeEnemyMoveList).Split('|'));
      for(int i = 0; i < labelList.Count; i++) {
        labelList[i] += string.Format(" - {0} sec", UIStageUnit.MoveFastSecArr[i]); // 秒数
        // 選択中
        if(UIStageUnit.MoveFastSec == UIStageUnit.MoveFastSecArr[i]) {
          labelList[i] = "* " + labelList[i];
        }
      }
      // 閉じるボタン
      labelList.Add(Game.UtilLang.Find(Game.AppLangKey.DialogItemClose));
      // 選択肢開くまで待機
      int res = await new GameObject("UIDialog").AddComponent<UIDialog>().Show(title, labelList);
      // 選択肢を閉じるまで待機
      await UniTask.Delay(TimeSpan.FromSeconds(WaitSec));
      // 閉じるを選択したら終了
      if(res == labelList.Count - 1) {return;}

      // The chosen speed is applied to UIStageUnit and saved as EnemyMoveSpeed in the global user
      // data.
      UIStageUnit.MoveFastSec = UIStageUnit.MoveFastSecArr[res];
      Game.Holder.UserData.Global.EnemyMoveSpeed = UIStageUnit.MoveFastSec;
      Game.Holder.UserData.Save();

      // ループ
      if(res != labelList.Count - 1) {
        await UniTask.Delay(TimeSpan.FromSeconds(WaitSec));
        ChangeEnemyMove();
      }
    }


    //-----------------------------------------------------------------------------------
    // 戦闘に強制勝利する
    //-----------------------------------------------------------------------------------
    public static void ForceWarWin() {

      // 敵を全て削除する
      for(int i = Game.Holder.GetUserUnitLen() - 1; i >= 0; i--) {
        // 敵の重装歩兵
        if(Game.Holder.GetUnitPlayerIsCom(i)) {
          Game.Holder.RemoveUnit(i);
        }
      }

      // 削除後に勝敗判定
      Game.Holder.Proc.NextPhase(Game.UserDataStageState.PhaseOneUnitEnd);
    }

    //-----------------------------------------------------------------------------------
    // 戦闘に強制敗北する
    //-----------------------------------------------------------------------------------
    public static void ForceWarLose() {

      // 味方を全て削除する
      for(int i = Game.Holder.GetUserUnitLen() - 1; i >= 0; i--) {
        // 味方ユニット
        if(Game.Holder.GetUnitPlayerIsUser(i)) {
          Game.Holder.RemoveUnit(i);
        }
      }

      // 削除後に勝敗判定
      Game.Holder.Proc.NextPhase(Game.UserDataStageState.PhaseOneUnitEnd);
    }

  }

}
