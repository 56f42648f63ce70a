/*
 * Static UI helpers built around a fixed 1920x1080 reference layout: building a camera-space
 * canvas, adding sliced panels, text and click-blocking backgrounds, measuring text, and mapping
 * between screen pixels and reference units. The aspect helpers compare the live screen ratio with
 * the reference ratio. InputCommon is meant to run each frame; it routes P to Screenshot and
 * Alt+Enter to SwitchFullScreen, which keeps the last window size in two private fields between
 * toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;

namespace EllaVik
{
	public static class UtilUI
	{

		// constant
		public static int ScreenW = 1920;
		public static int ScreenH = 1080;
		public static string FontDefault = "Font/mplus-2p-bold";
		public static string FontSDFDefault = "Font/mplus-2p-bold SDF";

		// Dialog
		public static int DialogSortingOrder = 9995;
		public static Vector2Int DialogPanelPadding = new Vector2Int(75, 25);
		public static Color DialogTextColor = new Color(0f, 0.1f, 0.4f, 1f);
		public static string DialogPathImage = "Image/UIParts/dialog";
		public static string DialogButtonPathImage = "Image/UIParts/button";
		public static FontOpt DialogFontOpt = new FontOpt();

		// Screenshot
		public static readonly string DirScreenshot = "/../Screenshot/";
		
		// Fullscreen
		public static int WindowDefaultW = 1280;
		public static int WindowDefaultH = 720;
		/// <summary>
		/// Window size remembered when entering fullscreen; -1 means nothing is saved yet, which
		/// makes SwitchFullScreen fall back to the default window size.
		/// </summary>
		private static int _screenWidth = -1;
		private static int _screenHeight = -1;
		


		// UI

		public static Vector2 TransToLocalPos(Canvas canvas, PointerEventData eventData)
		{
			Vector2 localCursor = Vector2.zero;
			// The result is a point in the canvas rect's local space, relative to its pivot, not a
			// pixel position.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out localCursor);
			return localCursor;
		}
		/////////////////////////
		// Danmak
		/////////////////////////
		public static void SetMaskEnable(GameObject gameObject)
		{
			gameObject.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
		}
		/////////////////////////
		// Scene
		/////////////////////////
		// name をもつ root から入れ子になって Type を持つオブジェクトを探して返す
        public static Type FindFromRoot<Type>(string name) where Type : class
        {
			// Only the scene at index 0 is searched, and the first root with a matching name wins;
			// null comes back both when no root matches and when that root holds no Type.
			Scene scene = SceneManager.GetSceneAt(0);
			foreach (GameObject root in scene.GetRootGameObjects())
			{
				if (root.name == name)
				{
					return root.GetComponentInChildren<Type>();
				}
			}
			return null;
        }
		/////////////////////////
		// App
		/////////////////////////
        public static void QuitApp()
        {
            //　ゲーム終了
            Application.Quit();
        }
		/////////////////////////
		// Aspect Problem
		/////////////////////////
		// 画面アスペクト比が問題あると true
		public static bool CheckAspectProblem()
		{
			float actualRatio = 1f * Screen.width / Screen.height;
			float idealRatio = 1f * ScreenW / ScreenH;
			// True only when the screen is narrower than the reference ratio 1.778, e.g. 1440x1080
			// gives 1.333; 2560x1080 gives 2.37 and is not a problem.
			return (actualRatio < idealRatio);
		}
		// UI component の位置を調整するための下駄
		public static Vector2 ConvertAspectProblem(float x, float y)
		{
			float actualRatio = 1f * Screen.width / Screen.height;
			float idealRatio = 1f * ScreenW / ScreenH;
			// Scales both coordinates by actual/reference ratio without checking
			// CheckAspectProblem: on 4:3 the factor is 0.75, so (400, 200) becomes (300, 150), and
			// wider screens push points outward.
			return new Vector2((x * actualRatio / idealRatio), (y * actualRatio / idealRatio));
		}
		// 現実比 / 理想比
		public static float GetRateAspectProblem()
		{
			// Never exceeds 1: screens as wide as the reference or wider return 1, and a 1440x1080
			// screen returns 0.75.
			if (!CheckAspectProblem())
			{
				return 1f;
			}
			float actualRatio = 1f * Screen.width / Screen.height;
			float idealRatio = 1f * UtilUI.ScreenW / UtilUI.ScreenH;
			return (actualRatio / idealRatio);
		}
		/////////////////////////
		// Canvas
		/////////////////////////
		public static Canvas InitCanvas(string canvasName)
		{
			Canvas canvas;
			try
			{
				// GameObject.Find returns null when no object has that name, and dereferencing it
				// throws; the catch treats that as the cue to build a new canvas bound to the Main
				// Camera object.
				canvas = GameObject.Find(canvasName).GetComponent<Canvas>();
			}
			catch
			{
				canvas = new GameObject(canvasName).AddComponent<Canvas>();
				canvas.renderMode = RenderMode.ScreenSpaceCamera;
				canvas.worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

				CanvasScaler canvasScaler = canvas.gameObject.AddComponent<CanvasScaler>();
				canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
				canvasScaler.referenceResolution = new Vector2(ScreenW, ScreenH);
				// Expand keeps the whole reference area on screen and grows the other axis, which
				// AddModalBg relies on.
				canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;

				canvas.gameObject.AddComponent<GraphicRaycaster>();
			}
			
			return canvas;
		}
		public static Canvas GetParentCanvas<Type>(this Type component) where Type : MonoBehaviour
		{
			return component.gameObject.GetComponentInParent<Canvas>();
		}
		/////////////////////////
		// UI Common Parts
		/////////////////////////
		public class FontOpt
		{
			public string Name = FontDefault;
			public int Size = 48;
			public float OffsetYRate = 0.01f;
			
			public FontOpt() {}
			public FontOpt(string name, int size, float offsetYRate)
			{
				Name = name;
				Size = size;
				OffsetYRate = offsetYRate;
			}
		}

		public static Image AddBGPanel(Transform transform, string pathImage)
		{
			// Sprite 読み込み
			Sprite sprite = (Sprite)Resources.Load(pathImage, typeof(Sprite));

			// Panel
			Image panel = new GameObject("Panel").AddComponent<Image>();
			panel.transform.SetParent(transform, false);
			panel.sprite = sprite;
			panel.type = Image.Type.Sliced;
			
			return panel;
		}
		public static Text AddText(Transform transform, string label, Color textColor, FontOpt fontOpt)
		{
			// Text
			Text text = new GameObject("Text").AddComponent<Text>();
			text.transform.SetParent(transform, false);
			text.font = FontManagement.GetFont(fontOpt.Name);
			text.text = label;
			text.fontSize = fontOpt.Size;
			text.alignment = TextAnchor.MiddleCenter;
			text.color = textColor;
			// Text の大きさ更新
			Vector2 textSize = GetTextSize(text);
			text.rectTransform.sizeDelta = new Vector2(textSize.x * 2f, textSize.y * 2f);
			text.transform.localPosition = new Vector3(0, textSize.y * fontOpt.OffsetYRate, 0);
			
			return text;
		}
		public static Image AddModalBgTransparent(Transform transform)
		{
			// A fully transparent Image still catches raycasts, so this blocks clicks without
			// dimming anything.
			Color color = new Color(0, 0, 0, 0);
			return AddModalBg(transform, color);
		}
		public static Image AddModalBgBlack(Transform transform)
		{
			Color color = new Color(0, 0, 0, 0.5f);
			return AddModalBg(transform, color);
		}
		public static Image AddModalBg(Transform transform, Color color)
		{
			// Blocker
			Image blocker = new GameObject("Blocker").AddComponent<Image>();
			blocker.transform.SetParent(transform, false);
			blocker.color = color;
			RectTransform rectTransform = blocker.GetComponent<RectTransform>();
			rectTransform.localPosition = new Vector3(0, 0, 0);
			// The blocker covers the canvas as InitCanvas scales it (Expand): the reference size
			// widened or heightened to the screen's aspect, so it catches clicks behind a dialog on
			// any screen.
			float scale = System.Math.Min(1f * Screen.width / UtilUI.ScreenW, 1f * Screen.height / UtilUI.ScreenH);
			// E.g. on 2560x1080, scale is min(1.333, 1) = 1, so the blocker is 2560x1080 units; on
			// 1280x720, scale is 0.667 and the blocker is 1920x1080.
			rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Screen.width / scale);
			rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Screen.height / scale);
			
			return blocker;
		}
		/////////////////////////
		// Button
		/////////////////////////
		public static void EffectButtonClick(RectTransform rectTransform, bool isClick)
		{
			if (isClick)
			{
				Vector2 originalSize = rectTransform.sizeDelta;
				float wRate = 1.1f;
				float hRate = 1.1f;
				
				float wLarge = originalSize.x * wRate;
				float hLarge = originalSize.y * hRate;
				float wDiff = wLarge - originalSize.x;
				float hDiff = hLarge - originalSize.y;
				float wDiffRate = 3f;
				
				// Both sides grow by 10%, so wDiff/hDiff equals the rect's width/height ratio; up
				// to 3:1 both axes scale by 1.1, and beyond that the width gain is capped at three
				// times the height gain.
				if ((wDiff / hDiff) <= wDiffRate)
				{
					rectTransform.transform.localScale = new Vector3(wRate, hRate, 1f);
				}
				else
				{
					// E.g. 300x50: wDiff 30, hDiff 5, ratio 6, so the width scale is (5*3 +
					// 300)/300 = 1.05 while the height scale stays 1.1.
					float wRate2 = ((hDiff * wDiffRate) + originalSize.x) / originalSize.x;
					rectTransform.transform.localScale = new Vector3(wRate2, hRate, 1f);
				}
			}
			else
			{
				rectTransform.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}
		/////////////////////////
		// Input
		/////////////////////////
        public static void InputCommon()
        {
			// screenshot
			InputScreenshot();
			// toggle full screen
			InputSwitchFullscreen();
        }
		public static void InputScreenshot()
		{
			if (Input.GetKeyDown(KeyCode.P))
			{
				Screenshot();
			}
		}
		public static void Screenshot()
		{
			// ファイル名生成
			string dirScreenshot = Application.dataPath + DirScreenshot;
			if (!System.IO.Directory.Exists(dirScreenshot))
			{
				System.IO.Directory.CreateDirectory(dirScreenshot);
			}
			// Timestamped names sort in time order.
			string filename = "ss_" + TalroTix.Util.GetDateString() + ".png";
			ScreenCapture.CaptureScreenshot(dirScreenshot + filename);
			Debug.Log("Screenshot: " + filename);
		}
        public static void InputSwitchFullscreen()
		{
			// The toggle needs the Enter check to pass on this frame and then the Alt check too,
			// so Enter alone or Alt alone does nothing.
			if (UtilInput.GetKeyDown(new KeyCode[]
				{
					KeyCode.Return
				,	KeyCode.KeypadEnter
				}))
            {
				if (UtilInput.GetKey(new KeyCode[]
					{
						KeyCode.LeftAlt
					,	KeyCode.RightAlt
					,	KeyCode.AltGr
					}))
				{
					SwitchFullScreen();
				}
			}
        }
        public static void SwitchFullScreen()
		{
			// フルスクリーンからウインドウへ
			if (Screen.fullScreen == true)
			{
				// ウインドウの大きさ取得
				if (_screenWidth == -1 || _screenHeight == -1 || _screenWidth >= Screen.width * 0.9 || _screenHeight >= Screen.height * 0.9)
				{
					_screenWidth = System.Math.Min(WindowDefaultW, (int)(Screen.width * 0.9));
					_screenHeight = System.Math.Min(WindowDefaultH, (int)(Screen.height * 0.9));
				}
				Screen.SetResolution(_screenWidth, _screenHeight, false);
			}
			// フルスクリーンへ
			else
			{
				// Saves the current window size so the next toggle can restore it; fullscreen
				// always uses the reference resolution.
				_screenWidth = Screen.width;
				_screenHeight = Screen.height;
				Screen.SetResolution(ScreenW, ScreenH, true);
			}
		}
		/////////////////////////
		// Text
		/////////////////////////
		public static Vector2 GetTextSize(Text text)
		{
			// Widens the rect before reading the preferred size so the measurement isn't limited
			// by the rect's previous size; the rect keeps this size until the caller resizes it,
			// as AddText does.
			text.GetComponent<RectTransform>().sizeDelta = new Vector2(UtilUI.ScreenW * 2, UtilUI.ScreenH);
			float w = text.preferredWidth;
			float h = text.preferredHeight;
			return new Vector2(w, h);
		}
		// uGUI Text -> TextMeshProUGUI
		public static Vector2 GetTextSize(TextMeshProUGUI text)
		{
			text.GetComponent<RectTransform>().sizeDelta = new Vector2(UtilUI.ScreenW * 2, UtilUI.ScreenH);
			float w = text.preferredWidth;
			float h = text.preferredHeight;
			return new Vector2(w, h);
		}
		/////////////////////////
		// uGUI
		/////////////////////////
		public static Vector3[] GetScreenCorners(Graphic graphic)
		{
			Vector3[] corners = new Vector3[4];
			graphic.rectTransform.GetWorldCorners(corners);
			// For camera and world canvases the world corners go through the canvas camera to
			// become pixels; for overlay canvases they already are pixels.
			if (graphic.canvas.renderMode != RenderMode.ScreenSpaceOverlay)
			{
				Camera camera = graphic.canvas.worldCamera;
				corners[0] = RectTransformUtility.WorldToScreenPoint(camera, corners[0]);
				corners[1] = RectTransformUtility.WorldToScreenPoint(camera, corners[1]);
				corners[2] = RectTransformUtility.WorldToScreenPoint(camera, corners[2]);
				corners[3] = RectTransformUtility.WorldToScreenPoint(camera, corners[3]);
			}

			Vector3[] corners2 = new Vector3[4];
			// 実長 -> 理想長 間の変換
			for (int i = 0; i < 4; i ++)
			{
				// Maps pixels to reference units centred on the screen: on 1280x720, pixel (640,
				// 360) becomes (960-960, 540-540) = (0, 0) and pixel (0, 0) becomes (-960, -540).
				corners2[i] = new Vector3(UtilUI.ScreenW * corners[i].x / Screen.width - (UtilUI.ScreenW / 2), UtilUI.ScreenH * corners[i].y / Screen.height - (UtilUI.ScreenH / 2), 0);
			}
			return corners2;
		}
		public static UnityEngine.Vector2 GetScreenPos(Graphic graphic)
		{
			Vector3[] corners = GetScreenCorners(graphic);
			return new Vector2((corners[0].x + corners[1].x + corners[2].x + corners[3].x) / 4, (corners[0].y + corners[1].y + corners[2].y + corners[3].y) / 4);
		}
	}
}
