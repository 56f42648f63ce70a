// Stand-in for TextMesh Pro (TMPro): the text and its font are kept; sizes follow the same plain rule as UI.Text.
namespace TMPro
{
    public enum TextAlignmentOptions { Center = 514 }

    public class TMP_FontAsset : UnityEngine.Object { }

    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public TMP_FontAsset font;
        public string text = "";
        public float fontSize = 36;
        public TextAlignmentOptions alignment;
        public float preferredWidth => UnityEngine.UI.TextRule.Width(text, fontSize);
        public float preferredHeight => UnityEngine.UI.TextRule.Height(text, fontSize, 1);
    }

    public class TextMeshProUGUI : TMP_Text { }
}
