/*
 * Places a text button in the bottom-left corner that opens TrialDialog. On Start it runs an
 * optional one-time action and subscribes to language changes, re-running AutoText, AutoSize and
 * AutoPos so the label, size and place follow the new language. OnDestroy removes that
 * subscription.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EllaVik; // ユーティリティ関数

namespace SceneCummon {
// ボタンの実装例です。
// 共通的に使う場合は共通の場所に置いてください
public class UITextButtonTrial : EllaVik.UITextButton {
  int _marginX = 32;
  int _marginY = 32;

  //-----------------------------------------------------------------------------------
  // ボタンの動きを一度だけ実行
  //-----------------------------------------------------------------------------------
  System.Action _act;
  public void SetStartAction(System.Action act) {
    _act = act;
  }

  // on active で実行 今回は3つのシーンから使うので active で良さそう
  void Start() {
    if(_act != null) {
      _act();
    }

    // 言語変更通知に反応
    LangManagement.SubscribeUpdate(_langUpdateKey, () => {
      AutoText();
      AutoSize();
      AutoPos();
    });
  }

  //-----------------------------------------------------------------------------------
  // 初期化
  //-----------------------------------------------------------------------------------
  public void Init(string canvasName) {
    base.Init(canvasName);

    // クリックしたら
    AddClick(async () => {
      await TrialDialog.OpenDialog();
    });


    // 位置調整
    AutoPos();
  }

  // 言語に自動で合わせる
  public override void AutoText() {
    Text.text = Game.UtilLang.Find(Game.AppLangKey.Trial_ButtonLabel);
  }

  // ボタンの位置調整
  public override void AutoPos() {
    // Position is recomputed from the current panel size, keeping a 32-unit margin.
    Vector2 rectSize = GetPanelSize();
    SetPos(UtilPos.LeftBottom(rectSize.x, rectSize.y, _marginX, _marginY));
  }

  //-----------------------------------------------------------------------------------
  // 言語変更通知解除は必ずつける
  //-----------------------------------------------------------------------------------
  void OnDestroy() {
    LangManagement.UnSubscribeUpdate(_langUpdateKey);
  }

  string _langUpdateKey = "UITextButtonTrial";
}

}
