using UnityEngine;
using TMPro;

namespace EllaVik
{
    /// <summary>
    /// TextMeshPro のテキストをUI表示
    /// UIText の TextMeshProUGUI 版、影を付けられる
    /// </summary>
    public class UITextPro : MonoBehaviour
    {
        public void Init()
        {
            // The CanvasGroup added here is what SetAlpha later changes.
            gameObject.AddComponent<CanvasGroup>();
            gameObject.AddComponent<RectTransform>();
            _text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
            _text.transform.SetParent(transform, false);
        }

        private TextMeshProUGUI _text;
        private Vector2 _size;

        public void SetText(string label, string fontName, int fontSize, Color col)
        {
            _text.font = Resources.Load<TMP_FontAsset>(fontName); // Resources/Fontフォルダ読み込み
            _text.text = label;
            _text.fontSize = fontSize;
            _text.alignment = TextAlignmentOptions.Center;
            _text.color = col;
            // Without this the text blocks clicks from reaching what is behind it.
            _text.raycastTarget = false;
            _size = UtilUI.GetTextSize(_text);
            _text.rectTransform.sizeDelta = new Vector2(_size.x * 2, _size.y * 2);
        }

        /// <summary>
        /// 影を付ける: 影色のコピーを1つ、ずらして背面に置く
        /// </summary>
        public void SetShadow(Color col, float dx, float dy)
        {
            // The copy takes the text state at this moment, so SetShadow has to follow SetText.
            var shadow = Instantiate(_text);
            shadow.transform.SetParent(transform, false);
            shadow.color = col;
            Vector3 pos = _text.rectTransform.localPosition;
            shadow.rectTransform.localPosition = new Vector3(pos.x + dx, pos.y + dy, pos.z);
            shadow.transform.SetAsFirstSibling();
        }

        public void SetPos(float x, float y)
        {
            RectTransform rect = GetComponent<RectTransform>();
            rect.localPosition = new Vector3(x, y, 0);
        }

        public void SetAlpha(float alpha)
        {
            // Fades the whole group, the shadow included.
            var cg = gameObject.GetComponent<CanvasGroup>();
            cg.alpha = alpha;
        }

        public Vector2 GetSize()
        {
            return _size;
        }
    }
}
