/*
 * Builds a modal message box with one button per label, waits for the first button clicked and
 * returns its index. Show adds the background and message, gets each button from AddButtonPanel,
 * and stacks them all vertically around the centre at one shared width. It then awaits
 * AddClickToButton, which resolves once a click sets the choice, and afterwards destroys the
 * dialog and its canvas.
 */
using System.Collections.Generic;
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EllaVik
{
    public class UIDialog : MonoBehaviour
    {
        public static string PathImage = UtilUI.DialogPathImage;
        public static string PathImageButton = UtilUI.DialogButtonPathImage;
        public static UtilUI.FontOpt fontOpt = UtilUI.DialogFontOpt;
        public static Color TextColor = UtilUI.DialogTextColor;
        public static Vector2Int PanelPadding = UtilUI.DialogPanelPadding;

        //ダイアログ用メソッド
        public async UniTask<int> Show(string message, List<string> buttonLabel)
        {
            var canvas = UtilUI.InitCanvas("FrontCanvas");
            transform.SetParent(canvas.transform, false);
            canvas.sortingOrder = UtilUI.DialogSortingOrder;

            UtilUI.AddModalBgBlack(transform);
            var bgImg = UtilUI.AddBGPanel(transform, PathImage);

            // minW ends as the widest of the message and the buttons. pos is a running offset from
            // the top, and listPosY keeps each element's centre measured from the top.
            float minW = 0;

            float pos = 0;
            float h = 0;
            List<float> listPosY = new();
            List<Image> listPanelButton = new();

            //テキスト
            var textMessage = UtilUI.AddText(transform, message, TextColor, fontOpt);
            var wm = textMessage.preferredWidth;
            var hm = textMessage.preferredHeight;
            if (wm > minW) minW = wm;
            h = hm + PanelPadding.y * 2;
            listPosY.Add(pos + h / 2);
            pos += h;

            //ボタン
            var btnCnt = buttonLabel.Count;
            for (int loop = 0; loop < btnCnt; loop++)
            {
                var panel = AddButtonPanel(buttonLabel[loop]);
                var wb = panel.rectTransform.sizeDelta.x;
                var hb = panel.rectTransform.sizeDelta.y;
                listPanelButton.Add(panel);

                if (wb > minW) minW = wb;
                h = hb;
                listPosY.Add(pos + h / 2);
                pos += h;
            }
            //下のパディング
            pos += PanelPadding.y;


            // Centres are turned into local y with the block centre at 0 and positive upward.
            // Example: a 40-high message with padding 10 gives a 60 block (centre 30). Two 30-high
            // buttons centre at 75 and 105, and pos ends at 130, so centerY is 65 and the y values
            // are 35, -10 and -40.
            var centerY = pos / 2;

            //ボタンの座標を計算
            var yTextMessage = centerY - listPosY[0];
            textMessage.GetComponent<RectTransform>().localPosition = new Vector3(0, yTextMessage, 0);
            for (int loop = 0; loop < btnCnt; loop++)
            {
                var y = centerY - listPosY[loop + 1];
                listPanelButton[loop].transform.localPosition = new Vector3(0, y, 0);

                var size = listPanelButton[loop].rectTransform.sizeDelta;
                listPanelButton[loop].rectTransform.sizeDelta = new Vector2(minW, size.y);
            }
            // Padding is added around the content. In the example the height is 130 + 20 = 150.
            bgImg.rectTransform.sizeDelta = new Vector2(minW + PanelPadding.x * 2, pos + PanelPadding.y * 2);


            var res = await AddClickToButton(listPanelButton);

            Destroy(gameObject);

            Destroy(canvas.gameObject);

            //ダイアログ表示削除待ち、これがないとpostProcessが稀に再適用されず全く影響無い
            await UniTask.Delay(TimeSpan.FromSeconds(0.05f));

            return res;
        }
        /// <summary>
        /// Creates a sliced-sprite panel under this dialog with a centred label that is not a
        /// raycast target, so pointer events land on the panel Image. Example: text 100x20 with
        /// padding 16 gives a 132x24 panel, a 200x30 label rect, and a label raised by OffsetYRate
        /// times 20.
        /// </summary>
        public Image AddButtonPanel(string label)
        {
            var text = new GameObject("Text").AddComponent<Text>();
            text.font = FontManagement.GetFont(fontOpt.Name);
            text.fontSize = fontOpt.Size;
            text.alignment = TextAnchor.MiddleCenter;
            text.color = TextColor;
            text.text = label;
            text.raycastTarget = false;

            var sizeText = UtilUI.GetTextSize(text);
            var width = sizeText.x * 2f;
            var height = sizeText.y * 1.5f;

            //ボタンサイズ
            var wp = sizeText.x + PanelPadding.x * 2;
            var hp = sizeText.y * 1.2f;

            text.rectTransform.sizeDelta = new Vector2(width, height);
            text.rectTransform.localPosition = new Vector3(0, sizeText.y * fontOpt.OffsetYRate, 0);

            //ボタン背景
            var spriteBtn = Resources.Load<Sprite>(PathImageButton);
            var panelBtn = new GameObject("Panel").AddComponent<Image>();
            panelBtn.transform.SetParent(transform, false);
            text.transform.SetParent(panelBtn.transform, false);
            panelBtn.sprite = spriteBtn;
            panelBtn.type = Image.Type.Sliced;

            panelBtn.rectTransform.localPosition = new Vector3(0, 0, 0);
            panelBtn.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, wp);
            panelBtn.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, hp);

            return panelBtn;
        }
        /// <summary>
        /// The closures share res, so only the first click sets it, and later downs and clicks are
        /// ignored. With an empty list no click can set res, so the wait does not end.
        /// </summary>
        public async UniTask<int> AddClickToButton(List<Image> listPanelButton)
        {
            var btnCnt = listPanelButton.Count;
            int res = -1;
            for (int loop = 0; loop < btnCnt; loop++)
            {
                var panel = listPanelButton[loop];
                // Copied on each iteration so that each closure keeps its own button index.
                var indexButton = loop;

                //クリックBOX
                var btnClick = panel.gameObject.AddComponent<UIClickable>();
                btnClick.OnClickCallback = eventData =>
                {
                    if (res != -1) return;

                    res = indexButton;
                };
                btnClick.OnDownCallback = eventData =>
                {
                    if (res != -1) return;
                    UtilUI.EffectButtonClick(panel.rectTransform, true);
                    // Moves the pressed panel to the end of its siblings so it draws above the
                    // others during the press effect.
                    panel.transform.SetAsLastSibling();
                };
                // Not guarded by res, so the press effect is always undone on release.
                btnClick.OnUpCallback = eventData => { UtilUI.EffectButtonClick(panel.rectTransform, false); };
            }

            await UniTask.WaitUntil(() =>
            {
                return res >= 0;
            });

            //次のフレームで1つだけまだ押せるので少し待つ
            await UniTask.Delay(TimeSpan.FromSeconds(0.05f));

            return res;
        }
    }
}
