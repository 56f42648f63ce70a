/*
 * Shows a stationary background image on a named canvas. Init parents this object to that canvas,
 * moves the canvas one sorting step behind its previous order, loads the sprite from Resources,
 * then sizes and offsets the image. Init adds the Image component itself, so it is meant to run
 * once per object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EllaVik
{
    /// <summary>
    /// ベース背景
    /// 画面に固定して動かない
    /// </summary>
    public class UIBG : MonoBehaviour
    {
        public void Init(string canvasName, string pathResource, int offsetX, int offsetY, int w, int h)
        {
            var canvas = UtilUI.InitCanvas(canvasName);
            transform.SetParent(canvas.transform, false);

            //キャンバス順番調整 (他のキャンバスより後ろに描画する)
            canvas.sortingOrder -= 1;
            canvas.gameObject.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);

            var spr = Resources.Load<Sprite>(pathResource);

            var image = gameObject.AddComponent<Image>();
            image.sprite = spr;
            // Sliced keeps the sprite's border regions unstretched while the centre fills the w by
            // h area, provided the sprite defines borders.
            image.type = Image.Type.Sliced;

            var rt = gameObject.GetComponent<RectTransform>();
            rt.localPosition = new Vector3(offsetX, offsetY, 0);

            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, w);
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, h);
        }
    }
}
