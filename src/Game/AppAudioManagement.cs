/*
 * Chooses a background-music path from the active scene's name, and inside the story scene from
 * Holder.UserData.Global.SceneStateNow, then hands that path to AudioBgmManagement.PlayWithFade. A
 * scene or state that matches none of the checks leaves the path empty, and nothing plays. The
 * sound-effect half loads three clips from Holder.AppDataWorld.Audio.Se in InitSeWar and plays the
 * same three entries through AudioSeManagement.Play, each with 1f as the second argument.
 */
using Cysharp.Threading.Tasks;
using TalroTix;
using EllaVik;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game
{
//################################################################
/// <summary>
/// AppAudioManagement
///   Audioの管理
/// </summary>
public class AppAudioManagement
{
//========
	/// <summary>
	/// PlayBgm
	///   音楽を再生する
	/// </summary>
	public static async void PlayBgm()
	{
		string nameActiveScene = SceneManager.GetActiveScene().name;
		// An empty string is the "no match" marker tested below. The checks are independent ifs,
		// so when more than one matches, the last one sets the path.
		string pathBgm = "";
		if(nameActiveScene == SceneTitle.SceneTitle.Name)
		{
			pathBgm = Holder.AppDataWorld.GetPathBgmTitle();
		}
		if(nameActiveScene == SceneWorld.SceneWorld.Name)
		{
			pathBgm = Holder.AppDataWorld.GetPathBgmWorld();
		}
		if(nameActiveScene == SceneWar.SceneWar.Name)
		{
			pathBgm = Holder.AppDataWorld.GetPathBgmWar();
		}
		if(nameActiveScene == SceneStory.SceneStory.Name)
		{
			// Only the three story states below pick a track; any other value keeps the path
			// empty.
			string sceneStateNow = Holder.UserData.Global.SceneStateNow;
			if(sceneStateNow == UserDataGlobal.SceneStateStoryBefore)
			{
				pathBgm = Holder.AppDataWorld.GetPathBgmStoryBefore();
			}
			if(sceneStateNow == UserDataGlobal.SceneStateStoryWin)
			{
				pathBgm = Holder.AppDataWorld.GetPathBgmStoryWin();
			}
			if(sceneStateNow == UserDataGlobal.SceneStateStoryLose)
			{
				pathBgm = Holder.AppDataWorld.GetPathBgmStoryLose();
			}
		}

		// パスがない
		if(pathBgm == "")
		{
			return;
		}

		//----------------
		// 再生
		//----------------
		if(nameActiveScene == SceneTitle.SceneTitle.Name)
		{
			// The first three arguments are the same as for every other scene; only the title
			// scene passes 4f instead of 1f as the last one.
			await AudioBgmManagement.PlayWithFade(pathBgm, 0.5f, 0.3f, 4f);
		}
		else
		{
			await AudioBgmManagement.PlayWithFade(pathBgm, 0.5f, 0.3f, 1f);
		}
	}

	//================================================================
	// SE
	//================================================================
	public static void InitSeWar()
	{
		// Loads the Action, Damage and Heal entries, the same three that PlaySeAction,
		// PlaySeDamage and PlaySeHeal pass to AudioSeManagement.Play.
		AppDataWorldAudioSe appDataWorldAudioSe = Holder.AppDataWorld.Audio.Se;
		AudioSeManagement.LoadAudioClip(appDataWorldAudioSe.Action);
		AudioSeManagement.LoadAudioClip(appDataWorldAudioSe.Damage);
		AudioSeManagement.LoadAudioClip(appDataWorldAudioSe.Heal);
	}
//========
	public static void PlaySeAction()
	{
		AudioSeManagement.Play(Holder.AppDataWorld.Audio.Se.Action, 1f);
	}
	public static void PlaySeDamage()
	{
		AudioSeManagement.Play(Holder.AppDataWorld.Audio.Se.Damage, 1f);
	}
	public static void PlaySeHeal()
	{
		AudioSeManagement.Play(Holder.AppDataWorld.Audio.Se.Heal, 1f);
	}

}

}
