/*
 * Relays pointer click, down and up events for one option in a set where only a single choice may
 * be made. Each callback gets the event, this GameObject and Index, so one handler can serve every
 * option. The first click latches IsSel, and after that all three callbacks are ignored.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EllaVik
{
    /// <summary>
    /// UIクリッカブルクラス
    /// 選択肢で１つしか選べないようにする
    /// クリック、下クリック（長押し）、上クリック等
    /// </summary>
    public class UIClickableSelOne : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Action<PointerEventData, GameObject, int> OnClickCallback;
        public Action<PointerEventData, GameObject, int> OnDownCallback;
        public Action<PointerEventData, GameObject, int> OnUpCallback;

        public int Index { get; set; } 
        //選択されたか、これをどこかで（リリース側）でリセットすること！
        public bool IsSel;

        // 【メソッド】クリック
        public void OnPointerClick(PointerEventData eventData)
        {
            if(IsSel) return;
            // Set before the callback runs, so any later click is rejected even if it arrives
            // while the callback is still running.
            IsSel = true;
            OnClickCallback?.Invoke(eventData, gameObject, Index);
        }

        // 【メソッド】下クリック（長押し）
        public void OnPointerDown(PointerEventData eventData)
        {
            if(IsSel) return;
            OnDownCallback?.Invoke(eventData, gameObject, Index);
        }

        // 【メソッド】上クリック
        public void OnPointerUp(PointerEventData eventData)
        {
            if(IsSel) return;
            OnUpCallback?.Invoke(eventData, gameObject, Index);
        }
    }
}
