/*
 * War scene root: Start begins logging, fades in, starts music and sets up war sound effects, then
 * awaits the war setup. Update only runs the common UI input step, and the unload handler removes
 * itself.
 */
using EllaVik;
using Game;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SceneWar {
  public class SceneWar : MonoBehaviour {
    public static readonly string Name = "SceneWar";
    public static readonly string Path = "Scenes/" + Name;

    private async void Start() {
      TalroTix.UtilLog.StartLog();
      SceneManager.sceneUnloaded += SceneUnloaded;
      FadeManagement.FadeIn();

      AppAudioManagement.PlayBgm();
      AppAudioManagement.InitSeWar();

      await WarManagement.Init();
    }

    private void Update() {
      UtilUI.InputCommon();
    }

    private void SceneUnloaded(Scene thisScene) {
      SceneManager.sceneUnloaded -= SceneUnloaded;
    }
  }
}
