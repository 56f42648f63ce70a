/*
 * A text label component. Init parents it under a transform or a named canvas, then adds a
 * CanvasGroup and a child Text. SetText styles that Text and sizes its rect from the measured
 * text. SetFrame draws an outline from eight offset copies of the text. An Init overload must run
 * before the other methods because they use the child Text it creates. SetFrame copies the text as
 * it is at that moment, so call it after SetText.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EllaVik
{
    /// <summary>
    /// テキストパネル・フォント使ってUI表示
    /// UISelectText に、視認性向上させる文字枠を設定
    /// </summary>
    public class UIText : MonoBehaviour
    {
        public void Init(Transform argTransform)
        {
            transform.SetParent(argTransform, false);
            Init();
        }

        public void Init(string canvasName)
        {
            Canvas cnv = UtilUI.InitCanvas(canvasName);

            transform.SetParent(cnv.transform, false);
            Init();
        }

        public void Init()
        {
            // The CanvasGroup lets SetAlpha fade the label together with any frame copies.
            gameObject.AddComponent<CanvasGroup>(); // ボタン無効に使う
            gameObject.AddComponent<RectTransform>();
            _text = new GameObject("Text").AddComponent<Text>();
            _text.transform.SetParent(transform, false);
        }

        private Text _text;
        
        public void SetText(string label, string fontName, int fontSize, Color col)
        {
            // Fonts come through the shared cache, so repeated labels don't reload them.
            _text.font = FontManagement.GetFont(fontName); // Resources/Fontフォルダ読み込み
            _text.text = label;
            _text.fontSize = fontSize;
            _text.alignment = TextAnchor.MiddleCenter;
            _text.color = col;
            _text.raycastTarget = false; // 設定しないと背面のUIボタンをクリックしても反応しない
            Vector2 size = UtilUI.GetTextSize (_text); // 生成したテキストのサイズを調べる
            // The rect is twice the measured size, for example 120x30 becomes 240x60, so the
            // centered text isn't clipped.
            _text.rectTransform.sizeDelta = new Vector2(size.x * 2, size.y * 2); // サイズに応じて大きさを変更する
        }


        /// <summary>
        /// 黒枠で囲むエフェクトを実装した
        /// </summary>
        public void SetFrame(Color col, int size)
        {
            // Loops over the eight neighbours of (0,0) in a 3x3 grid and places one copy of the
            // text at each, shifted by size pixels. For example, size 2 gives copies at ±2 on each
            // axis and the diagonals.
            for (int y = -1; y <= 1; y++)
            {
                for (int x = -1; x <= 1; x++)
                {
                    if (x != 0 || y != 0)
                    {
                        // Each copy clones the current text, font and content included, and only
                        // its color and position are then changed.
                        var text2 = Instantiate(_text);
                        text2.transform.SetParent(transform, false);
                        text2.color = col;
                        Vector3 pos = text2.rectTransform.localPosition;
                        text2.rectTransform.localPosition = new Vector3(pos.x + x * size, pos.y + y * size, pos.z);
                    }
                }
            }
            // Moving the original to the end draws it above its eight copies.
            _text.transform.SetAsLastSibling();
        }

        public void SetPos(float x, float y)
        {
            RectTransform rect = GetComponent<RectTransform>();
            rect.localPosition = new Vector3(x, y, 0);
        }

		public void SetAlpha (float alpha) {
			// A CanvasGroup's alpha applies to all children, including the frame copies.
			var cg = gameObject.GetComponent<CanvasGroup> ();
			cg.alpha = alpha;
		}

    }
}
