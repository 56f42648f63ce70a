/*
 * Wraps a scroll view prefab that is loaded from Resources and placed under this object on a named
 * canvas. Init must run first. Every other method finds the first ScrollRect in this object or its
 * children and reaches its parts by the child paths in the static keys. If a prefab child is
 * renamed, Find returns null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EllaVik
{
    /// <summary>
    /// スクロールビュー
    /// </summary>
    public class UIScrollView : MonoBehaviour
    {
        public static string PathPrefabs = "Test/Prefab/Scroll View";

        public static string KeyViewportContent = "Viewport/Content";
        public static string KeyScrollbarVertical = "Scrollbar Vertical";

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="canvasName">キャンバス名</param>
        public void Init(string canvasName)
        {
            var canvas = UtilUI.InitCanvas(canvasName);
            transform.SetParent(canvas.transform, false);
            
            var res = Resources.Load<GameObject>(PathPrefabs);
            var go = Instantiate(res);
            go.transform.SetParent(transform, false);
        }

        /// <summary>
        /// スクロールビューの取得
        /// </summary>
        public ScrollRect GetScrollView()
        {
            return gameObject.GetComponentInChildren<ScrollRect>();
        }

        /// <summary>
        /// コンテンツのトランスフォーム取得
        /// </summary>
        public Transform GetContent()
        {
            return GetScrollView().transform.Find(KeyViewportContent);
        }

        /// <summary>
        /// 矩形を設定
        /// </summary>
        public void SetRect(int x, int y, int w, int h)
        {
            var rt = GetScrollView().GetComponent<RectTransform>();
            // Position is local to this object and size goes through sizeDelta, so the result
            // depends on the prefab's anchors.
            rt.localPosition = new Vector3(x, y, 0);
            rt.sizeDelta = new Vector2(w, h);
        }
        
        /// <summary>
        /// バーの幅を取得
        /// </summary>
        public float GetBarW()
        {
            var bar = GetScrollView().transform.Find(KeyScrollbarVertical);
            var rt = bar.GetComponent<RectTransform>();
            // sizeDelta.x equals the bar's width only when its anchors do not stretch
            // horizontally.
            return rt.sizeDelta.x;
        }
        
        /// <summary>
        /// 横幅をフィットさせる
        /// </summary>
        public void FitX()
        {
            var content = GetContent();
            var csf = content.GetComponent<ContentSizeFitter>();
            // Requires a ContentSizeFitter on the content object. The content width then follows
            // its preferred size.
            csf.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        }

    }
}
