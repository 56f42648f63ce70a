/*
 * Turns edge alignment plus a margin into centre-origin UI coordinates based on UtilUI.ScreenW and
 * ScreenH. Each edge helper returns the coordinate that places an item of the given size a margin
 * away from that edge. Direction and the corner helpers combine one horizontal and one vertical
 * result.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EllaVik
{
    /// <summary>
    /// UIの位置計算を統一して書くためのもの
    /// </summary>
    public class UtilPos
    {
        //-1～1の符号を入れる際、統一して書ける解釈をしたい
        public static readonly int Right = 1;
        /// <summary>
        /// Right and Top share the value 1, Left and Bottom share -1, and Center and Middle share
        /// 0, so Direction can take plain signs.
        /// </summary>
        public static readonly int Center = 0;
        public static readonly int Left = -1;
        public static readonly int Top = 1;
        public static readonly int Middle = 0;
        public static readonly int Bottom = -1;

        //右
        /// <param name="w">対象の幅</param>
        /// <param name="marginX">壁からどれくらい離すか</param>
        public static float GetRight(float w, int marginX)
        {
            // Example with a screen width of 1280, w 200 and margin 20: 640 - (20 + 100) = 520,
            // the item's centre.
            return (UtilUI.ScreenW / 2) - (marginX + w / 2f);
        }

        //左
        public static float GetLeft(float w, int marginX)
        {
            // Mirror of GetRight: the same inputs give -520.
            return -UtilUI.ScreenW / 2 + (marginX + w / 2f);
        }

        //上
        public static float GetTop(float h, int marginY)
        {
            return UtilUI.ScreenH / 2 - (marginY + h / 2f);
        }

        //下
        public static float GetBottom(float h, int marginY)
        {
            return -UtilUI.ScreenH / 2 + (marginY + h / 2f);
        }

        //方向（ベクトル）から位置計算
        public static Vector3 Direction(int direcX, int direcY, float w, float h, int marginX, int marginY)
        {
            // Any direcX other than Left or Right, including Center, leaves x at 0, which centres
            // the item. The same holds for direcY.
            float x = 0;
            if (direcX == Left) { x = GetLeft(w, marginX); }
            if (direcX == Right) { x = GetRight(w, marginX); }

            float y = 0;
            if (direcY == Bottom) { y = GetBottom(h, marginY); }
            if (direcY == Top) { y = GetTop(h, marginY); }

            return new Vector3(x, y, 0);
        }

        //右上
        public static Vector3 RightTop(float w, float h, int marginX, int marginY)
        {
            // Gives the same result as Direction(Right, Top, ...).
            float x = GetRight(w, marginX);
            float y = GetTop(h, marginY);
            return new Vector3(x, y, 0);
        }

        //左上
        public static Vector3 LeftTop(float w, float h, int marginX, int marginY)
        {
            float x = GetLeft(w, marginX);
            float y = GetTop(h, marginY);
            return new Vector3(x, y, 0);
        }

        //右下
        public static Vector3 RightBottom(float w, float h, int marginX, int marginY)
        {
            float x = GetRight(w, marginX);
            float y = GetBottom(h, marginY);
            return new Vector3(x, y, 0);
        }

        //左下
        public static Vector3 LeftBottom(float w, float h, int marginX, int marginY)
        {
            // Both coordinates are negative, measured inward from the left and bottom edges.
            float x = GetLeft(w, marginX);
            float y = GetBottom(h, marginY);
            return new Vector3(x, y, 0);
        }

    }
}
