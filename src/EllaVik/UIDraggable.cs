/*
 * Reports drag positions for a UI element through callbacks and does not move the element itself.
 * At drag start it stores the pointer's offset from the element's local position, using the parent
 * canvas found in Awake. Later events pass the pointer position minus that offset, so the grabbed
 * point stays under the pointer when a callback applies it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EllaVik
{
    /// <summary>
    /// UIドラッグ移動可能クラス
    /// </summary>
    public class UIDraggable : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        public Action<Vector3, PointerEventData> OnDragCallback;
        public Action<Vector3, PointerEventData> OnBeginDragCallback;
        public Action<Vector3, PointerEventData> OnEndDragCallback;

        private Canvas _canvas;
        private RectTransform _rectTransform;

        private Vector3 _posPrev;
        private Vector3 _posDiff;

        /// <summary>
        /// Read by UIClickable to suppress clicks. It is true from OnBeginDrag until OnEndDrag.
        /// </summary>
        public bool IsDragging;

        private void Awake()
        {
            _canvas = GetComponentInParent<Canvas>();
            _rectTransform = GetComponent<RectTransform>();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            IsDragging = true;

            _posPrev = _rectTransform.localPosition;
            Vector2 posCur = UtilUI.TransToLocalPos(_canvas, eventData);
            // Example: an element at (100,50) with the pointer at (120,60) gives an offset of
            // (20,10), and a pointer at (200,80) then yields (180,70).
            _posDiff.x = posCur.x - _posPrev.x;
            _posDiff.y = posCur.y - _posPrev.y;
            
            OnBeginDragCallback?.Invoke(Vector3.zero, eventData);
        }
        public void OnDrag(PointerEventData eventData)
        {
            Vector2 posCur = UtilUI.TransToLocalPos(_canvas, eventData);
            Vector3 v3 = Vector3.zero;
            v3.x = posCur.x - _posDiff.x;
            v3.y = posCur.y - _posDiff.y;
            OnDragCallback?.Invoke(v3, eventData);
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            IsDragging = false;

            Vector2 posCur = UtilUI.TransToLocalPos(_canvas, eventData);
            Vector3 v3 = Vector3.zero;
            v3.x = posCur.x - _posDiff.x;
            v3.y = posCur.y - _posDiff.y;
            OnEndDragCallback?.Invoke(v3, eventData);
        }
    }
}
