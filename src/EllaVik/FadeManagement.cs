/*
 * Covers the screen with a full-size colored panel on a fresh canvas and animates its alpha for
 * transitions. FadeOut creates the overlay, raises alpha from 0 to 1 over TimeFade seconds and
 * returns the opaque overlay, which the caller removes with DeleteFadeOut. FadeIn creates its own
 * opaque overlay, runs a garbage collection, unloads unused assets, then lowers alpha to 0 and
 * destroys the overlay itself. Because FadeIn is async void, callers can't await it. The static
 * color, timing and order fields are read at each call.
 */
using System;
using Cysharp.Threading.Tasks;
using TalroTix;
using UnityEngine;
using UnityEngine.UI;

namespace EllaVik
{
	/// <summary>
	/// フェードをする
	/// 即帰ってきます
	/// </summary>
	public class FadeManagement
	{
		/// <summary>
		/// A high sorting order draws the overlay above canvases with a lower order.
		/// </summary>
		public static int SortingOrder = 9999;
		public static float ColR = 0f;
		public static float ColG = 0f;
		public static float ColB = 0f;
		public static float TimeFade = 0.3f;
		/// <summary>
		/// Delay in seconds between alpha updates.
		/// </summary>
		public static float StepSec = 0.03f;




		public class CanvasPanel
		{
			public Canvas Canvas;
			public Image Panel;
		}


		/// <summary>
		/// フェードの準備
		/// </summary>
		static CanvasPanel GenFade (string canvasName)
		{
			// Each call builds a new canvas, so every fade owns its own objects.
			Canvas cnv = UtilUI.InitCanvas (canvasName);
			cnv.sortingOrder = SortingOrder;
			Image panel = new GameObject ("ImageFade").AddComponent<Image> ();
			panel.transform.SetParent (cnv.transform, false);
			panel.color = new Color (ColR, ColG, ColB, 0);
			RectTransform rtPanel = panel.GetComponent<RectTransform> ();
			rtPanel.localPosition = new Vector3 (0, 0, 0);
			rtPanel.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, UtilUI.ScreenW);
			rtPanel.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, UtilUI.ScreenH);

			return new CanvasPanel{ Canvas=cnv, Panel=panel };
		}


		/// <summary>
		/// フェードアウト中。そのまま帰ってくる
		/// </summary>
		public static async UniTask<CanvasPanel> FadeOut ()
		{
			var fade = GenFade ("CanvasFadeOut");
			float timeStart = Time.time;
			float timeDiff;
			// Alpha follows elapsed time. The loop condition uses the timeDiff from the top of the
			// same pass, so the exiting pass has already set alpha to 1. For example, with
			// TimeFade 0.3: 0.29 gives alpha 0.967, the loop repeats, and 0.32 clamps to 1 before
			// it exits.
			do {
				timeDiff = Time.time - timeStart;
				float per = Util.MinMax (0, timeDiff / TimeFade, 1);
				// Stops early if the panel was destroyed while waiting, for example by a scene
				// change.
				if (fade == null || fade.Panel == null) break;
				fade.Panel.color = new Color (ColR, ColG, ColB, per);
				await UniTask.Delay (TimeSpan.FromSeconds (StepSec));
			} while (timeDiff < TimeFade);

			return fade;
		}


		/// <summary>
		/// フェードアウトを削除
		/// </summary>
		public static void DeleteFadeOut (CanvasPanel fade)
		{
			// Destroys both objects that GenFade created for this fade.
			UnityEngine.Object.Destroy (fade.Panel.gameObject);
			UnityEngine.Object.Destroy (fade.Canvas.gameObject);
		}
		
		/// <summary>
		/// フェードイン中。そのまま帰ってくる
		/// </summary>
		public static async void FadeIn ()
		{
			var fade = GenFade ("CanvasFadeIn");
			// Starts fully opaque, so the screen stays covered while memory is cleaned.
			fade.Panel.color = new Color (ColR, ColG, ColB, 1);

			// 搾りかす処理
			GC.Collect ();
			// Waits for the asset unload to finish before the overlay starts to clear.
			await Resources.UnloadUnusedAssets ();

			float timeStart = Time.time;
			float timeDiff;
			do {
				timeDiff = Time.time - timeStart;
				float per = Util.MinMax (0, timeDiff / TimeFade, 1);
				if (fade == null || fade.Panel == null) break;
				fade.Panel.color = new Color (ColR, ColG, ColB, 1 - per);
				await UniTask.Delay (TimeSpan.FromSeconds (StepSec));
			} while (timeDiff < TimeFade);

			UnityEngine.Object.Destroy (fade.Panel.gameObject);
			UnityEngine.Object.Destroy (fade.Canvas.gameObject);
		}
   
	}




}
