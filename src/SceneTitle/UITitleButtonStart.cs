/*
 * Pulsing start label on the title canvas. Awake parents the object to the shared canvas and
 * builds a text child with a shadow, and Update fades that text's alpha in a sine cycle. AddClick
 * attaches a click action, plus press and release effects, to the same text, so it must run after
 * Awake has created it.
 */
using Game;
using EllaVik;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Diagnostics.CodeAnalysis;

namespace SceneTitle {
  public class UITitleButtonStart : MonoBehaviour {
    /// <summary>
    /// Sits 17.5 percent of the screen height below centre; _x stays 0 because nothing in the class
    /// assigns it.
    /// </summary>
    private float _y = -UtilUI.ScreenH * 0.175f;

    private string _fontName = UtilUI.FontSDFDefault;
    private int _fontSize = 128;
    private Color _textColorFront = new(1f, 1f, 1f, 1f);
    private Color _textColorBack = new(0f, 0f, 0f, 1f);
    private string _label = "【 START 】";

    private float _x;
    private UITextPro _uiTextPro;


    private void Awake() {
      Canvas canvas = UtilUI.InitCanvas("Canvas");
      transform.SetParent(canvas.transform, false);
      transform.localPosition = new Vector3(0f, 0f, 0f);

      _uiTextPro = InitText(_textColorFront, 0, 0);
      _uiTextPro.SetShadow(_textColorBack, 1f, -1f);
    }

    private void Update() {
      // Time.time*0.7 minus its integer part gives a phase in [0,1), so one cycle lasts about 1.43
      // seconds. The sine in [-1,1] maps to 0.2..0.8: phase 0.25 gives (1+1)*0.5*0.6+0.2=0.8, and
      // phase 0.75 gives 0.2.
      float a = (float)(Math.Sin((Time.time * 0.7 - (int)(Time.time * 0.7)) * 2 * Math.PI) + 1) * 0.5f * 0.6f + 0.2f;
      _uiTextPro.SetAlpha(a);
    }


    public UITextPro InitText(Color color, int modX, int modY) {
      UITextPro uiText = new GameObject("Text").AddComponent<UITextPro>();
      uiText.Init();
      uiText.SetText(_label, _fontName, _fontSize, color);
      uiText.SetPos(_x + modX, _y + modY);
      uiText.transform.SetParent(transform, false);

      // A 1x1 sprite stretched to 110 percent of the text size backs the label, giving the click
      // callbacks from AddClick a box slightly larger than the glyphs.
      Image image = uiText.gameObject.AddComponent<Image>();
      Vector2 size = uiText.GetSize();
      image.sprite = UIImage.CreateSprite(1, 1);
      image.rectTransform.sizeDelta = new Vector2(size.x * 1.1f, size.y * 1.1f);

      return uiText;
    }
    public void AddClick(Action act) {
      UIClickable uiClickable = _uiTextPro.gameObject.AddComponent<UIClickable>();

      uiClickable.OnClickCallback = (PointerEventData eventData) => {
        act();
      };

      uiClickable.OnDownCallback = (eventData) => {
        UtilUI.EffectButtonClick(_uiTextPro.GetComponent<RectTransform>(), true);
      };

      uiClickable.OnUpCallback = (eventData) => {
        UtilUI.EffectButtonClick(_uiTextPro.GetComponent<RectTransform>(), false);
      };
    }
  }
}
