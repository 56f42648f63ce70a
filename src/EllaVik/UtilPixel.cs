/*
 * Paints filled shapes into a Texture2D in place. DrawCircle fills an axis-aligned ellipse,
 * DrawRect a rectangle clipped at the texture's right and top edges, and DrawRoundRect combines
 * two rectangles and four corner circles. DrawCircle and DrawRect call Apply after drawing.
 */
using UnityEngine;

namespace EllaVik
{
    /// <summary>
    /// プロシージャル生成画像を四角以外に拡張する
    /// </summary>
    public class UtilPixel
    {
        public static void DrawCircle(Texture2D texture2D, Color col, float centerX, float centerY, float rx, float ry)
        {
            var rxx = rx * rx;
            var ryy = ry * ry;
            var tw = texture2D.width;
            var th = texture2D.height;
            for (int py = 0; py < th; py++)
            {
                for (int px = 0; px < tw; px++)
                {
                    var x = px - centerX;
                    var y = py - centerY;
                    // A pixel is inside when (x/rx)² + (y/ry)² ≤ 1. With centre 32 and rx = ry =
                    // 10, px 40 gives 0.64 and is filled, while px 43 gives 1.21 and is skipped.
                    // Every texture pixel is tested, so each call costs width × height.
                    if (x * x / rxx + y * y / ryy <= 1)
                    {
                        texture2D.SetPixel(px, py, col);
                    }
                }
            }
            texture2D.Apply();
        }

        public static void DrawRect(Texture2D texture2D, Color col, int rectX, int rectY, int rectW, int rectH)
        {
            var tw = texture2D.width;
            var th = texture2D.height;
            // A rectangle that reaches past the texture stops at its width and height. A
            // non-positive rectW or rectH draws nothing.
            for (int py = rectY; py < th && py < (rectY + rectH); py++)
            {
                for (int px = rectX; px < tw && px < (rectX + rectW); px++)
                {
                    texture2D.SetPixel(px, py, col);
                }
            }
            texture2D.Apply();
        }
        /// <summary>
        /// 四角い画像を、角の丸い四角に描画する
        /// rectは配置と縦横
        /// r = 角の丸み具合
        /// </summary>
        public static void DrawRoundRect(Texture2D texture2D, Color col, int rectX, int rectY, int rectW, int rectH, int r)
        {
            //上下
            DrawRect(texture2D, col, rectX, rectY + r, rectW, rectH - (r * 2));

            //左右
            DrawRect(texture2D, col, rectX + r, rectY, rectW - (r * 2), rectH);

            //四隅
            DrawCircle(texture2D, col, rectX + r, rectY + r, r, r);
            DrawCircle(texture2D, col, rectX + rectW - r, rectY + r, r, r);
            DrawCircle(texture2D, col, rectX + r, rectY + rectH - r, r, r);
            DrawCircle(texture2D, col, rectX + rectW - r, rectY + rectH - r, r, r);
        }
    }
}
