/*
 * Component wrapper around a required Image that places sprites on a UI canvas. Static helpers
 * create a transparent sprite or load one from Resources. The instance methods fetch the Image on
 * each call and set its sprite, local position, rect size and alpha. Init sizes the rect to the
 * sprite's texture in pixels; SetSprite keeps the current size.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace EllaVik
{
	/// <summary>
	/// UIにイメージを貼り付けます
	/// </summary>
	[RequireComponent(typeof(Image))]
	public class UIImage:MonoBehaviour
    {
		/// <summary>
		/// 指定サイズの透明なスプライトを生成
		/// </summary>
		public static Sprite CreateSprite(int w, int h)
		{
			// Fills a w by h texture with fully transparent pixels and wraps it in a sprite with a
			// centered pivot at 100 pixels per unit.
			Texture2D tex = new Texture2D(w, h);
			UtilPixel.DrawRect(tex, new Color(0, 0, 0, 0), 0, 0, w, h);
			Sprite sp = Sprite.Create(tex, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), 100);
			return sp;
		}
		public static Sprite LoadSprite (string pathImage) {
			Sprite sp = (Sprite)Resources.Load (pathImage, typeof(Sprite));
			return sp;
		}


		// -----------------------------------------------------------------------------


		public void Init (Sprite sprite) 
		{
			Image thisImage = GetComponent<Image> ();
			thisImage.sprite = sprite;
			thisImage.rectTransform.localPosition = new Vector3 (0, 0, 0);
			// The size comes from the whole texture, not from the sprite's rect.
			int w = sprite.texture.width;
			int h = sprite.texture.height;
			thisImage.rectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, w);
			thisImage.rectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, h);
		}


		public void SetSprite (Sprite sprite)
		{
			Image thisImage = GetComponent<Image> ();
			thisImage.sprite = sprite;
			thisImage.rectTransform.localPosition = new Vector3 (0, 0, 0);
		}

		public void SetPos (float x, float y)
		{
			Image thisImage = GetComponent<Image> ();
			thisImage.rectTransform.localPosition = new Vector3 (x, y, 0);
		}
		public void SetPos (float x, float y, float z)
		{
			Image thisImage = GetComponent<Image> ();
			thisImage.rectTransform.localPosition = new Vector3 (x, y, z);
		}

		public Vector3 GetPos ()
		{
			Image thisImage = GetComponent<Image> ();
			return thisImage.rectTransform.localPosition;
		}

		/// <summary>
		/// Sets the rect size in pixels through SetSizeWithCurrentAnchors; transform scale is left
		/// unchanged.
		/// </summary>
		public void SetScale (float x, float y)
		{
			Image thisImage = GetComponent<Image> ();
			thisImage.rectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, x);
			thisImage.rectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, y);
		}

		public Vector3 GetScale ()
		{
			Image thisImage = GetComponent<Image> ();
			// Returns sizeDelta as a Vector3 with z 0.
			return thisImage.rectTransform.sizeDelta;
		}

		public void SetAlpha (float a)
		{
			// Clamps to 0..1, for example 1.5 becomes 1 and -0.2 becomes 0, keeping the existing
			// RGB.
			if (a > 1) {
				a = 1;
			}
			if (a < 0) {
				a = 0;
			}
			Image thisImage = GetComponent<Image> ();
			Color c = thisImage.color;
			thisImage.color = new Color (c.r, c.g, c.b, a);
		}
    }
}
