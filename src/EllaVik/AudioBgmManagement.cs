/*
 * Plays one looping background track through a single shared AudioSource and switches tracks with
 * a fade. Prepare finds or creates that source once and keeps it in a static field. Play loads a
 * clip from Resources and starts it, unless its path matches the one last played. PlayWithFade
 * fades the current track out, waits, starts the new track at zero volume and fades it in. The two
 * static flags handle overlapping PlayWithFade calls: a newer call sets the skip flag, the running
 * Fade returns early, the older call skips its remaining steps, and only then does the newer call
 * continue.
 */
using System;
using Cysharp.Threading.Tasks;
using TalroTix;
using UnityEngine;

namespace EllaVik
{
	/// <summary>
	/// AudioSourceを管理。
	/// BGMのフェードイン、フェードアウトを管理。  
	/// </summary>
	public class AudioBgmManagement
	{
		/// <summary>
		/// Holds the source once Prepare has run, so later calls don't search the scene again.
		/// </summary>
		static AudioSource s_audioSourceBgm = null;
		static string s_gameObjectNameBgm = "AudioSourceBGM";
		/// <summary>
		/// Path last given to Play. PlayWithFade fades out the old track only when this is
		/// non-empty.
		/// </summary>
		static string s_bgmPathCache = "";


		/// <summary>
		/// True while a PlayWithFade call is running. A second call waits on this flag.
		/// </summary>
		static bool s_isFadeNow = false;
		/// <summary>
		/// Set by a waiting PlayWithFade call so that Fade and the running call stop early.
		/// </summary>
		static bool s_isFadeSkip = false;

		/// <summary>
		/// BGMのプレイヤーを用意
		/// </summary>
		static AudioSource Prepare ()
		{
			if (s_audioSourceBgm != null) {
				return s_audioSourceBgm;
			} 

			AudioSource audioSource;
			try {
				// GameObject.Find returns null when no object has this name, so GetComponent
				// throws and the catch creates the object.
				audioSource = GameObject.Find (s_gameObjectNameBgm).GetComponent<AudioSource> ();
			} catch {
				GameObject gameObj = new GameObject (s_gameObjectNameBgm);
				// Keeps the BGM object, and its playback, alive across scene loads.
				UnityEngine.Object.DontDestroyOnLoad (gameObj);
				audioSource = gameObj.AddComponent<AudioSource> ();
				audioSource.playOnAwake = false;
				audioSource.loop = true;
			}
			s_audioSourceBgm = audioSource;

			return audioSource;
		}


		/// <summary>
		/// BGM再生  
		/// Unity2019なので、resourcesから再生
		/// </summary>
		public static void Play (string path, float volume)
		{
			// The same path returns at once, so the track doesn't restart and the volume argument
			// is ignored.
			if (path == s_bgmPathCache) {
				return; // 再生中なので何もしない
			}
			s_bgmPathCache = path;

			AudioSource audioSource = Prepare ();
			AudioClip audioClip = Resources.Load<AudioClip> (path);
			audioSource.clip = audioClip;
			audioSource.volume = volume;
			audioSource.Play ();
		}


		/// <summary>
		/// BGM再生  
		/// Unity2019なので、resourcesから再生
		/// </summary>
		public static async UniTask PlayWithFade (string path, float outSec, float midSec, float inSec)
		{
			if (path == s_bgmPathCache) {
				return; // 再生中なので何もしない
			}

			if (s_isFadeNow) { // フェード中にフェード命令が来たら、現フェードをスキップ
				s_isFadeSkip = true;
				await UniTask.WaitUntil (() => {
					return s_isFadeNow == false;
				});
				s_isFadeSkip = false;
			}
			s_isFadeNow = true;

			if (s_bgmPathCache != "") {
				await Fade (outSec, false); 
				if (!s_isFadeSkip) {
					await UniTask.Delay (TimeSpan.FromSeconds (midSec));
				}
			}

			if (!s_isFadeSkip) {
				// Starts at volume 0 because Fade(in) reads the current volume as its lower bound.
				Play (path, 0.0f);
				await Fade (inSec, true);
			}

			s_isFadeNow = false;
		}
		

		/// <summary>
		/// ボリュームを変化させる、フェードイン・フェードアウト
		/// </summary>
		public static async UniTask Fade (float timeFade, bool isFadeIn)
		{
			AudioSource audioSource = Prepare ();
			// Fading in goes from the current volume up to 1. Fading out goes from the current
			// volume down to 0. For example, fading out from 0.8 with half the time elapsed gives
			// 0 + (1 - 0.5) * 0.8 = 0.4.
			float volumeMin = isFadeIn ? audioSource.volume : 0;
			float volumeMax = isFadeIn ? 1 : audioSource.volume;
			float timeStart = Time.time;
			float timeWait = 0.05f;
			// The step count is timeFade / 0.05, truncated. A timeFade of 0 or less gives no
			// iterations, so the volume jumps straight to its end value.
			for (int len = (int)(timeFade / timeWait), i = 0; i < len; i++) {
				if (s_isFadeSkip) {
					if (!isFadeIn) {
						audioSource.volume = 0;
					}
					return;
				}
				await UniTask.Delay (TimeSpan.FromSeconds (timeWait));
				if (s_isFadeSkip) {
					if (!isFadeIn) {
						audioSource.volume = 0;
					}
					return;
				}
				float timeTick = Time.time;
				// Progress comes from elapsed Time.time, not from the step count, and is clamped
				// to 0..1.
				float per = Util.MinMax (0, (timeTick - timeStart) / timeFade, 1);
				audioSource.volume = volumeMin + (isFadeIn ? per : 1 - per) * (volumeMax - volumeMin);
			}
			// Snaps to the exact end value in case the last step fell short.
			audioSource.volume = isFadeIn ? volumeMax : volumeMin;
		}

	}
}
