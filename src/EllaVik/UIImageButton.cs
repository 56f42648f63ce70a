/*
 * A button built on UIImage. Init attaches it to a named canvas and gives it a sliced background
 * sprite. InitIcon adds a child UIImage icon, and AddClick wires a UIClickable that runs an action
 * and shows a press effect. SetPos and SetScale hide the base versions and also update the icon,
 * so InitIcon must run before either is called.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace EllaVik
{
	public class UIImageButton : UIImage
    {
		/// <summary>
		/// キャンバス使ってUI
		/// </summary>
		public void Init (string canvasName)
		{
			Canvas cnv = UtilUI.InitCanvas (canvasName);
			// Passing false keeps the button's local layout values rather than its world position.
			transform.SetParent (cnv.transform, false);

			InitBG ();
		}


		public string PathImageBG = "Image/UIParts/button";


		public void InitBG ()
		{
			Sprite spriteImageButton = (Sprite)Resources.Load (PathImageBG, typeof(Sprite));
			UIImage uiImage = GetComponent<UIImage> ();
			uiImage.Init (spriteImageButton);
			// Sliced lets the background stretch while keeping its border pixels unscaled.
			uiImage.GetComponent<Image> ().type = Image.Type.Sliced;
		}
		
		public UIImage UIImageIcon;

		public void InitIcon (string pathImage)
		{
			Sprite spriteIcon = (Sprite)Resources.Load (pathImage, typeof(Sprite));
			UIImageIcon = new GameObject ("UIImageIcon").AddComponent<UIImage> ();
			UIImageIcon.transform.SetParent (transform, false);
			UIImageIcon.Init (spriteIcon);
			// Reapplies the current size through the override so the new icon is sized to fit it.
			var s = GetScale ();
			SetScale (s.x, s.y);
		}

		public int Padding = 8;

		/// <summary>
		/// Because this uses new rather than override, a call through a UIImage reference runs only
		/// the base method and leaves the icon unchanged.
		/// </summary>
		public new void SetPos (float x, float y)
		{
			base.SetPos (x, y);
			UIImageIcon.SetPos (x, y);
		}

		public new void SetScale (float x, float y)
		{
			base.SetScale (x, y);
			// The icon is a square that fits the smaller side less Padding on each edge. For
			// example, 200x80 with Padding 8 gives a 64x64 icon.
			float min = Math.Min (x, y) - Padding * 2;
			UIImageIcon.SetScale (min, min);
		}
		

		public void AddClick (Action act)
		{
			// Each call adds another UIClickable, so calling it again adds a second handler.
			UIClickable clickable = gameObject.AddComponent<UIClickable> ();
			clickable.OnClickCallback = delegate(PointerEventData eventData) {
				act.Invoke ();
			};
			clickable.OnDownCallback = delegate(PointerEventData eventData) {
				// The press effect is applied on pointer down and undone on pointer up, on this
				// button's own rect.
				UtilUI.EffectButtonClick (GetComponent<Image> ().rectTransform, true);
			};
			clickable.OnUpCallback = delegate(PointerEventData eventData) {
				UtilUI.EffectButtonClick (GetComponent<Image> ().rectTransform, false);
			};
		}
    }
}
