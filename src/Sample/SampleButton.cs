/*
 * Builds one demo text button on a generated canvas and wires press feedback and dragging onto it.
 * Init creates the button and fits it to its label. It then adds a click component that recolours
 * the label on press and release, and a drag component that moves the button with the pointer and
 * snaps it back when the drag ends.
 */
using EllaVik;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Sample {
  public class SampleButton {
    public static void Init() {
      UITextButton uiButton = new GameObject("SampleButton").AddComponent<UITextButton>();
      uiButton.Init("GenerateCanvas");
      uiButton.GetParentCanvas<UITextButton>().sortingOrder = 1;
      uiButton.SetPos(new Vector2(700, -360));
      uiButton.SetPanelSize(new Vector2(400, 150));
      uiButton.Label = "abcらりる";
      uiButton.Text.fontSize = 80;
      uiButton.AutoText();
      uiButton.AutoSize();

      Text text = uiButton.Text;

      UIClickable uiClickable = uiButton.gameObject.AddComponent<UIClickable>();
      uiClickable.OnClickCallback = (PointerEventData eventData) => {
        Debug.Log("タップした時の処理");
      };
      uiClickable.OnDownCallback = (eventData) => {
        text.color = new Color(0f, 0f, 1f, 0.75f);
      };
      uiClickable.OnUpCallback = (eventData) => {
        text.color = new Color(1f, 0f, 0f, 0.75f);
      };

      // Shared by the begin-drag and end-drag lambdas, so the button returns to where it stood
      // when the drag started.
      Vector3 posPrev = Vector3.zero; 
      UIDraggable uiDraggable = uiButton.gameObject.AddComponent<UIDraggable>();
      uiDraggable.OnBeginDragCallback = (posNow, eventData) => {
        posPrev = uiButton.GetPos();
      };
      uiDraggable.OnDragCallback = (posNow, eventData) => {
        uiButton.SetPos(posNow);
      };
      uiDraggable.OnEndDragCallback = (posNow, eventData) => {
        uiButton.SetPos(posPrev);
      };


    }

  }
}
