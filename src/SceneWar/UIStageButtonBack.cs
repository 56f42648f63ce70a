/*
 * Back button image, 100 by 78 pixels, placed in the bottom-right corner of the named canvas with
 * 32-pixel margins.
 */
using UnityEngine;
using UnityEngine.UI;
namespace SceneWar
{
    /// <summary>
    /// 右下に表示する機能ボタンを表示する
    /// </summary>
    public class UIStageButtonBack : EllaVik.UIImageButton
    {
        string _pathImageIcon = "Image/UIParts/button_back";
        int _buttonH = 78;
        int _buttonW = 100;
        int _marginX = 32;
        int _marginY = 32;
        /// <summary>
        /// ボタンを初期化する
        /// </summary>
        public void Init(string canvasName)
        {
            base.Init(canvasName);
            InitIcon(this._pathImageIcon);
            SetScale(this._buttonW, this._buttonH);
            RectTransform rt = base.GetComponent<Image>().rectTransform;
            // The size is read after SetScale, so the corner placement uses the button's final
            // size.
            Vector2 vector = rt.sizeDelta;
            rt.localPosition = EllaVik.UtilPos.RightBottom(vector.x, vector.y, this._marginX, this._marginY);
        }
    }

}
