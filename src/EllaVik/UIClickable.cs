/*
 * Relays Unity pointer click, down and up events on a UI object to callbacks that can be assigned,
 * and skips any that are unset. A click is dropped while a UIDraggable on the same object reports
 * IsDragging, so releasing a drag does not also count as a click.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EllaVik
{
    /// <summary>
    /// UIクリッカブルクラス
    /// クリック、下クリック（長押し）、上クリック等
    /// </summary>
    public class UIClickable : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Action<PointerEventData> OnClickCallback;
        public Action<PointerEventData> OnDownCallback;
        public Action<PointerEventData> OnUpCallback;

        // 【メソッド】クリック
        public void OnPointerClick(PointerEventData eventData)
        {
            // IsDragging is cleared only in UIDraggable.OnEndDrag.
            UIDraggable draggable = GetComponent<UIDraggable>();
            if (draggable != null && draggable.IsDragging) {return;}

            OnClickCallback?.Invoke(eventData);
        }
        
        // 【メソッド】下クリック（長押し）
        public void OnPointerDown(PointerEventData eventData)
        {
            OnDownCallback?.Invoke(eventData);
        }

        // 【メソッド】上クリック
        public void OnPointerUp(PointerEventData eventData)
        {
            OnUpCallback?.Invoke(eventData);
        }
    }
}
