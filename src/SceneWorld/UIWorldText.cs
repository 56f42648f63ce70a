/*
 * Shows the world map title and subtitle in a strip at the top of the screen over a sliced dialog
 * background. The text is filled once in Start and again whenever the language changes, through a
 * subscription under a fixed key. OnDestroy removes that subscription.
 */
using EllaVik;
using UnityEngine;
using Game;
using SceneCummon;
using UnityEngine.SceneManagement;

namespace SceneWorld
{
    // テキスト部クラス.
    public class UIWorldText : MonoBehaviour
    {
        // 位置.
        private int _x;
        /// <summary>
        /// 0.425 of the screen height places the centre of a 0.15-high strip at the top edge (0.5 -
        /// 0.075).
        /// </summary>
        private int _y = (int)(UtilUI.ScreenH * 0.425);

        // タイトル位置.
        private int _posTitleX;
        /// <summary>
        /// Title sits 0.035 of the screen height above the strip centre and the subtitle the same
        /// amount below.
        /// </summary>
        private int _posTitleY = (int)(UtilUI.ScreenH * 0.035);
        private int _posTitleSubX;
        private int _posTitleSubY = -(int)(UtilUI.ScreenH * 0.035);

        // サイズ.
        private int _w = UtilUI.ScreenW;
        private int _h = (int)(UtilUI.ScreenH * 0.15);

        // フォント.
        private string _fontName = UtilUI.FontDefault;
        private int _fontSize = 64;
        private int _fontSizeSub = 40;
        private Color _textColor = new Color(0f, 0f, 0f, 1f);

        // 言語キー登録用.
        private string _langUpdateKey = "UIWorldText";

        // Uiテキスト.
        private UIText _uiTextMain;
        private UIText _uiTextSub;

        private void Start()
        {
            Canvas canvasFront = UtilUI.InitCanvas("CanvasFront");
            transform.SetParent(canvasFront.transform, false);
            transform.localPosition = new Vector3(_x, _y, 0);

            // 背景.
            GameObject objBG = new GameObject("TextBG");
            UIImage uiImageBG = objBG.AddComponent<UIImage>();
            uiImageBG.transform.SetParent(transform, false);
            uiImageBG.SetScale(_w, _h);
            var spriteBG = UIImage.LoadSprite(UtilUI.DialogPathImage);
            var image = uiImageBG.GetComponent<UnityEngine.UI.Image>();
            // A sliced image keeps the sprite's borders unstretched when scaled to the strip size.
            image.type = UnityEngine.UI.Image.Type.Sliced;
            uiImageBG.SetSprite(spriteBG);

            // テキスト.
            GameObject objText = new GameObject("UIText");
            _uiTextMain = objText.AddComponent<UIText>();
            _uiTextMain.Init("CanvasFront");
            _uiTextMain.transform.SetParent(transform, false);
            _uiTextMain.SetPos(_posTitleX, _posTitleY);

            GameObject objTextSub = new GameObject("UIText");
            _uiTextSub = objTextSub.AddComponent<UIText>();
            _uiTextSub.Init("CanvasFront");
            _uiTextSub.transform.SetParent(transform, false);
            _uiTextSub.SetPos(_posTitleSubX, _posTitleSubY);

            // The first fill happens here; later fills come from language change notifications.
            UpdateText();

            // The same key is removed in OnDestroy, so the callback stops once these texts are
            // destroyed.
            LangManagement.SubscribeUpdate(_langUpdateKey, () =>
            {
                UpdateText();
            });
        }

        private void UpdateText()
        {
            var text = UtilLang.Find(AppLangKey.World_Title_Main);
            _uiTextMain.SetText(text, _fontName, _fontSize, _textColor);
            var textSub = UtilLang.Find(AppLangKey.World_Title_Sub);
            _uiTextSub.SetText(textSub, _fontName, _fontSizeSub, _textColor);
        }

        private void OnDestroy()
        {
            LangManagement.UnSubscribeUpdate(_langUpdateKey);
        }

        private void Update()
        {
        }
    }
}
