/*
 * Plays short sound effects as one-shots on a shared AudioSource. Clips must first be loaded into
 * a static cache by LoadAudioClip. The cache is cleared whenever a scene unloads, so clips must be
 * loaded again after a scene change. Play does nothing for a path that isn't in the cache.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using TalroTix;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EllaVik
{
	/// <summary>
	/// SEプレイヤー
	/// </summary>
	public class AudioSeManagement
	{
		static string s_gameObjectNameSe = "AudioSourceSE";
		static Dictionary<string, AudioClip> s_audioClipSEDic = new Dictionary<string, AudioClip>();
		

		/// <summary>
		/// A static constructor runs once, on first use of the class, so the unload handler is
		/// registered only once.
		/// </summary>
		static AudioSeManagement()
		{
			SceneManager.sceneUnloaded += delegate (Scene thisScene) {
				s_audioClipSEDic.Clear ();
			};
		}

        /// <summary>
        /// A path already present is not loaded again.
        /// </summary>
        public static void LoadAudioClip(string path)
        {
            if( !s_audioClipSEDic.ContainsKey(path) )
            {
                s_audioClipSEDic.Add(path, Resources.Load<AudioClip> (path));
            }
        }


        /// <summary>
        /// SE用のSEを用意
        /// </summary>
        static AudioSource Prepare()
		{
			AudioSource audioSource;
			try {
				// The source isn't cached, so every Play call looks it up by name.
				audioSource = GameObject.Find (s_gameObjectNameSe).GetComponent<AudioSource> ();
			} catch {
				// Unlike the BGM source, this one isn't marked DontDestroyOnLoad, so a scene load
				// can remove it and a later call creates it again.
				audioSource = new GameObject (s_gameObjectNameSe).AddComponent<AudioSource>();
				audioSource.playOnAwake = false;
				audioSource.loop = false;
			}

			return audioSource;
		}


		/// <summary>
		/// SE再生  
		/// Unity2019なので、resourcesから再生
		/// </summary>
		public static void Play (string path, float volume)
		{
			AudioSource audioSource = Prepare ();
            if( !s_audioClipSEDic.ContainsKey(path))
            {
                return;
            }
			AudioClip audioClip = s_audioClipSEDic [path];
			// PlayOneShot lets several effects overlap on the one source.
			audioSource.PlayOneShot (audioClip, volume);
		}	

	}
}
