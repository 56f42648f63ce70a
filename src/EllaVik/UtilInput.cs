/*
 * Groups keys into named sets so one check accepts several keys, e.g. KeyUp matches the up arrow
 * or W. GetKey and GetKeyDown return true as soon as any key in the array is held or newly pressed
 * this frame, and false for an empty array.
 */
using System;
using UnityEngine;

namespace EllaVik
{
    /// <summary>
    /// キー入力情報を統一する
    /// クリックの情報はInput.GetMouseButtonをそのまま使用する（UIClickableを取得する形）
    /// </summary>
    public class UtilInput
    {
        //確定
        public static readonly KeyCode[] KeySel = new KeyCode[] { KeyCode.Space, KeyCode.Return };

        //上下左右
        public static readonly KeyCode[] KeyUp = new KeyCode[] { KeyCode.UpArrow, KeyCode.W };
        public static readonly KeyCode[] KeyDown = new KeyCode[] { KeyCode.DownArrow, KeyCode.S };
        public static readonly KeyCode[] KeyRight = new KeyCode[] { KeyCode.RightArrow, KeyCode.D };
        public static readonly KeyCode[] KeyLeft = new KeyCode[] { KeyCode.LeftArrow, KeyCode.A };

        /// <summary>
        /// キー押下中
        /// </summary>
        public static bool GetKey(KeyCode[] keys)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                // Keys are checked in array order and the first match returns; the order does not
                // change the result.
                if (Input.GetKey(keys[i])) { return true; }
            }

            return false;
        }

        /// <summary>
        /// キー押下開始
        /// </summary>
        public static bool GetKeyDown(KeyCode[] keys)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                if (Input.GetKeyDown(keys[i])) { return true; }
            }

            return false;
        }
        
        /// <summary>
        /// 十字キー入力
        /// 一定速度で移動したい場面向けに、deltaTimeをかけておく
        /// </summary>
        public static void GetAxis(Action<float, float> act)
        {
            // Unity's axis value lies between -1 and 1. At 60 fps a fully held key gives about
            // 1/60 ≈ 0.0167 per frame, so multiplying by a speed in units per second gives the
            // same distance at any frame rate.
            float x = Input.GetAxis("Horizontal")*Time.deltaTime;
            float y = Input.GetAxis("Vertical")*Time.deltaTime;

            act(x, y);
        }
    }
}
