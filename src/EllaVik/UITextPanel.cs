/*
 * Builds a panel under a named canvas: a sliced sprite image with centered text on top, with the
 * panel sized to fit the text plus padding. Init must run before any other member, since it
 * creates Panel and Text. Init then calls AutoText, AutoSize and AutoPos in that order. A subclass
 * can override the virtual properties, AutoText and AutoPos to change the style, content and
 * placement before the size is measured.
 */
using UnityEngine;
using UnityEngine.UI;
namespace EllaVik
{
    /// <summary>
    /// パネル画像と、表示テキスト
    /// </summary>
    public class UITextPanel : MonoBehaviour
    {
        public Image Panel;
        public Text Text;
        public virtual string PathImage { get; set; } = "Image/UIParts/panel";

        public virtual string FontName { get; set; } = UtilUI.FontDefault;
        // フォントサイズ
        public virtual int FontSize { get; set; } = 32;

        // テキストのオフセットY
        public virtual float FontOffsetYRate { get; set; } = 0.05f;
        public virtual Color TextColor { get; set; } = new Color(0.4f, 0.1f, 0f, 1f);
        public virtual int PanelPaddingX { get; set; } = 32;
        public virtual int PanelPaddingY { get; set; } = 16;
        void Start()
        {

        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(string canvasName)
        {
            // キャンバス 
            var canvas = UtilUI.InitCanvas(canvasName);
            this.transform.SetParent(canvas.transform, false);
            // GetPos and SetPos read and write this RectTransform.
            this.gameObject.AddComponent<RectTransform>();


            // 画像ロード
            var sprite = (Sprite)Resources.Load(PathImage, typeof(Sprite));

            // パネル
            Panel = new GameObject("Panel").AddComponent<Image>();
            Panel.transform.SetParent(this.transform, false);
            Panel.sprite = sprite;
            Panel.type = Image.Type.Sliced;
            Panel.rectTransform.localPosition = new Vector3(0f, 0f, 0f);
            Panel.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 100);	//Defaultのサイズを変更（SetSizeWithCurrentAnchorsはanchorの差分も加減するので、anchor間の差が 0 なら size = 指定サイズになる)
            Panel.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 100);

            // テキスト
            Text = new GameObject("Text").AddComponent<Text>();
            Text.transform.SetParent(Panel.transform, false);
            Text.font = FontManagement.GetFont(FontName);
            Text.fontSize = FontSize;
            Text.alignment = TextAnchor.MiddleCenter;
            Text.color = TextColor;
            Text.raycastTarget = false;

            // AutoSize measures whatever AutoText put in Text, so the text must be set first.
            AutoText();
            AutoSize();
            AutoPos();

        }
        /// <summary>
        /// テキスト初期化
        /// </summary>
        public virtual void AutoText()
        {
            Text.text = "UITextPanel";
        }
        /// <summary>
        /// サイズ初期化
        /// </summary>
        public void AutoSize()
        {
            // テキストサイズ
            var textSize = UtilUI.GetTextSize(Text);
            // The text box gets twice the measured size, which leaves it room around the text. It
            // is raised by a fraction of the text height: with a height of 40 and a rate of 0.05,
            // it moves up 2 units.
            Text.rectTransform.sizeDelta = new Vector2(textSize.x * 2, textSize.y * 2);
            Text.rectTransform.localPosition = new Vector3(0f, textSize.y * FontOffsetYRate, 0f);

            // パネル画像の大きさ
            var width = textSize.x + PanelPaddingX * 2;
            var height = textSize.y + PanelPaddingY * 2;
            Panel.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);	//Defaultのサイズを変更（SetSizeWithCurrentAnchorsはanchorの差分も加減するので、anchor間の差が 0 なら size = 指定サイズになる)
            Panel.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
        /// <summary>
        /// 表示位置
        /// </summary>
        public virtual void AutoPos()
        {
            this.transform.localPosition = new Vector3(0f, 0f, 0f);
        }
        void Update()
        {


        }

        public Vector2 GetPanelSize()
        {
            // This equals the size set in AutoSize only while the panel's anchors coincide.
            return Panel.rectTransform.sizeDelta;
        }

        public void SetPanelSize(Vector2 size)
        {
            Panel.rectTransform.sizeDelta = size;
        }

        public Vector2 GetPos()
        {
            return this.gameObject.GetComponent<RectTransform>().localPosition;
        }

        public void SetPos(Vector2 pos)
        {
            // The Vector2 becomes a Vector3 with z set to 0.
            this.gameObject.GetComponent<RectTransform>().localPosition = pos;
        }
    }
}
