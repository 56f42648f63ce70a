/*
 * Places an image button that opens the main menu dialog when clicked. Init sets up the icon,
 * scales the button to 100 by 78, hooks the click to MenuDialog.OpenDialog, and moves it to one of
 * three screen corners with a 32-unit margin. An optional action given through SetStartAction runs
 * once when Unity calls Start. Show and Hide toggle the whole GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EllaVik; // ユーティリティ関数

namespace SceneCummon {
public class UIImageButtonMenu : EllaVik.UIImageButton {
  public static readonly string PosRightTop = "right_top";
  public static readonly string PosRightBottom = "right_bottom";
  public static readonly string PosLeftBottom = "left_bottom";

  //-----------------------------------------------------------------------------------
  // ボタンの動きを一度だけ実行
  //-----------------------------------------------------------------------------------
  System.Action _act;
  /// <summary>
  /// Must be set before Unity calls Start for the action to run, since Start runs only once per
  /// component.
  /// </summary>
  public void SetStartAction(System.Action act) {
    _act = act;
  }

  string _pathImageIcon = "Image/UIParts/button_menu";
  int _buttonH = 78; // サイズ
  int _buttonW = 100;
  int _marginX = 32;
  int _marginY = 32;

  // on active で実行 今回は3つのシーンから使うので active で良さそう
  void Start() {
    if(_act != null) {
      _act();
    }
  }

  //-----------------------------------------------------------------------------------
  // 初期化
  //-----------------------------------------------------------------------------------
  public void Init(string canvasName) {
    // Defaults to the top-right corner.
    Init(canvasName, UIImageButtonMenu.PosRightTop);
  }

  public void Init(string canvasName, string pos) {
    // 初期化
    base.Init(canvasName);
    InitIcon(_pathImageIcon);

    // ボタン表示
    SetScale(_buttonW, _buttonH);

    // クリックしたら
    AddClick(async () => {
      await MenuDialog.OpenDialog();
    });

    // 位置合わせ
    RectTransform rectTransform = GetComponent<UnityEngine.UI.Image>().rectTransform;
    Vector2 rectSize = rectTransform.sizeDelta;
    // A pos string that matches none of the three constants leaves the position unchanged.
    if(pos == PosRightTop) {
      rectTransform.localPosition = UtilPos.RightTop(rectSize.x, rectSize.y, _marginX, _marginY);
    }
    if(pos == PosRightBottom) {
      rectTransform.localPosition = UtilPos.RightBottom(rectSize.x, rectSize.y, _marginX, _marginY);
    }
    if(pos == PosLeftBottom) {
      rectTransform.localPosition = UtilPos.LeftBottom(rectSize.x, rectSize.y, _marginX, _marginY);
    }
  }

  //-----------------------------------------------------------------------------------
  // 表示切り替え
  //-----------------------------------------------------------------------------------

  // 表示
  public void Show () {
    gameObject.SetActive (true);
  }

  // 非表示
  public void Hide () {
    gameObject.SetActive (false);
  }

}

}
