/*
 * Shows a short message panel that rises from below, holds at the centre and leaves upward, then
 * removes itself and its canvas. Show builds the panel off-screen, waits 0.2 s and sets _isShow.
 * Update then animates over TimeMax and sets _isEnd, which Show awaits before destroying both
 * objects.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace EllaVik
{
    public class UIToast : MonoBehaviour
    {
        public static string PathImage = UtilUI.DialogPathImage;
        public static UtilUI.FontOpt fontOpt = UtilUI.DialogFontOpt;
        public static Color TextColor = UtilUI.DialogTextColor;
        public static Vector2Int PanelPadding = UtilUI.DialogPanelPadding;

        private float TimeMax = 0.7f;
        private float RateMove = 0.3f;
        private float _timeStart = -1f;
        private bool _isShow;
        private bool _isEnd;

        public async UniTask Show(string message)
        {
            var canvas = UtilUI.InitCanvas("FrontCanvas");
            transform.SetParent(canvas.transform, false);
            canvas.sortingOrder = UtilUI.DialogSortingOrder;

            var bgImg = UtilUI.AddBGPanel(transform, PathImage);
            // Parked two screen heights down so nothing shows before Update starts animating.
            transform.localPosition = new Vector3(0, -UtilUI.ScreenH * 2, 0);

            var txt = UtilUI.AddText(transform, message, TextColor, fontOpt);
            var wm = txt.preferredWidth;
            var hm = txt.preferredHeight;

            //パネルにフィットさせて大きさを計算
            bgImg.rectTransform.sizeDelta = new Vector2(wm + PanelPadding.x * 2, hm + PanelPadding.y * 2);

            await UniTask.Delay(TimeSpan.FromSeconds(0.2f));

            _isShow = true;

            //待ち
            await UniTask.WaitUntil(() =>
            {
                return _isEnd;
            });

            Destroy(gameObject);
            Destroy(canvas.gameObject);

            //ダイアログ表示削除待ち、これがないとpostProcessが稀に再適用されず全く影響無い
            await UniTask.Delay(TimeSpan.FromSeconds(0.1f));
        }

        private void Update()
        {
            if (!_isShow) return;

            // The animation clock starts on the first frame after _isShow is set, not when Show is
            // called.
            if (_timeStart < 0)
            {
                _timeStart = Time.time;
            }

            var dt = Time.time - _timeStart;
            //経過時間割合(1で終了)
            var ratio = TalroTix.Util.MinMax(0, dt / TimeMax, 1);

            if (ratio < RateMove)
            {
                //スライドアウト
                var t = ratio / RateMove;
                // As t goes from 0 to 1, y moves from -ScreenH to 0.
                transform.localPosition = new Vector3(0, -UtilUI.ScreenH * (1 - t), 0);
            }
            else if (ratio < (1 - RateMove))
            {
                //維持
                transform.localPosition = new Vector3(0, 0, 0);
            }
            else
            {
                //スライドイン
                var t = (ratio - (1 - RateMove)) / RateMove;
                // y goes from 0 up to ScreenH.
                transform.localPosition = new Vector3(0, UtilUI.ScreenH * t, 0);
            }

            if (dt >= TimeMax)
            {
                //終了
                _isEnd = true;
            }
        }
    }
}
