/*
 * Draws a pulsing glow marker on a canvas. Init stores the position, size and colour, parents this
 * object to the canvas and calls InitImage. InitImage paints a soft radial sprite into a new child
 * UIImage. Update then changes only that image's alpha every frame. Update reads _uiImage, which
 * stays null until InitImage has run.
 */
using System;
using TalroTix;
using UnityEngine;
using UnityEngine.UI;

namespace EllaVik
{
    /// <summary>
    /// クリックしている感覚をカバーする (動き)
    /// </summary>
    public class UIClickPointer : MonoBehaviour
    {
        /// <summary>
        /// Default size is one eighth of UtilUI.ScreenH, computed once when the type is first used;
        /// Init overwrites _w and _h.
        /// </summary>
        static int s_base = UtilUI.ScreenH / 8;

        /// <summary>
        /// ポインタの幅・高さ
        /// </summary>
        int _w = s_base;
        int _h = s_base;

        Color _colPointer = new UnityEngine.Color(1, 1, 0.2f, 1);

        private float _x;
        private float _y;

        public void Init(string canvasName, float x, float y, int w, int h, Color col)
        {
            _x = x;
            _y = y;

            _w = w;
            _h = h;

            _colPointer = col;

            var canvas = UtilUI.InitCanvas(canvasName);
            transform.SetParent(canvas.transform, false);
            transform.localPosition = new Vector3(_x, _y, 0);

            InitImage();
        }

        UIImage _uiImage = null;

        private void Update()
        {
            //FPSに左右されないよう、時間ベースのサイン波で点滅させる
            float wav = (float)System.Math.Sin((System.Math.PI) * Time.time * 1.5f);

            float min = 0.5f;
            float max = 0.99f;
            // wav runs from -1 to 1, so (wav+1)/2 runs from 0 to 1 and the span is max-min = 0.49;
            // alpha moves between 0.5 and 0.99, e.g. wav 0 gives 0.745. One full pulse takes 2/1.5
            // ≈ 1.33 s.
            float alpha = Util.MinMax(min, min + ((wav + 1) / 2) * (1 - min - (1 - max)), max);
            Color colorOld = _uiImage.GetComponent<Image>().color;
            _uiImage.GetComponent<Image>().color = new Color(colorOld.r, colorOld.g, colorOld.b, alpha);
        }

        public void InitImage()
        {
            _uiImage = new GameObject("BG").AddComponent<UIImage>();
            _uiImage.transform.SetParent(transform, false);
            _uiImage.SetScale(_w, _h);
            _uiImage.SetPos(_x, _y);

            //四角画像
            var spr = UIImage.CreateSprite(_w, _h);
            // The background is the pointer colour at alpha 0, so pixels outside every circle stay
            // invisible.
            var colBG = new Color(_colPointer.r, _colPointer.g, _colPointer.b, 0);

            UtilPixel.DrawRect(spr.texture, colBG, 0, 0, _w, _h);

            //描画する円の中心を決める
            int cpX = _w / 2;
            int cpY = _h / 2;

            //円を少しづつ小さくしながら重ねて、淡い発光状をだす
            int fadeN = 32; //階調数
            // SetPixel replaces pixels rather than blending them, so each smaller ellipse
            // overwrites the previous one. Alpha climbs by 1/32 per pixel inward, from 0 at the
            // rim to 31/32. For example, with w=64 the radii run from 32 down to 1.
            for (int i = 0; i < fadeN; i++)
            {
                //何ピクセルづつ、外側の部分を狭めるか
                int rx = _w / 2 - (i);
                int ry = _h / 2 - (i);

                var col = new UnityEngine.Color(_colPointer.r, _colPointer.g, _colPointer.b, i * (1f / fadeN));

                //円を描画
                UtilPixel.DrawCircle(spr.texture, col, cpX, cpY, rx, ry);
            }

            //中央の円を上描き
            UtilPixel.DrawCircle(spr.texture, _colPointer, cpX, cpY, _w * 0.2f, _h * 0.2f);

            _uiImage.Init(spr);
        }
    }
}
