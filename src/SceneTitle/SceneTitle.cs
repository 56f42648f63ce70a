/*
 * Title screen root: Start begins logging, fades in, plays music and shows the title image. After
 * the language setup completes, it creates the start button and the menu button, plus a trial
 * button when the trial flag is set. The start button fades out and then loads the war scene or
 * the world scene, depending on the saved war flag.
 */
using EllaVik;
using Game;
using SceneCummon;
using SceneWorld;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SceneTitle {
  public class SceneTitle : MonoBehaviour {
    public static readonly string Name = "SceneTitle";
    public static readonly string Path = "Scenes/" + Name;

    private async void Start() {
      TalroTix.UtilLog.StartLog();
      SceneManager.sceneUnloaded += SceneUnloaded;
      FadeManagement.FadeIn();

      AppAudioManagement.PlayBgm();

      new GameObject("UITitleImage").AddComponent<UITitleImage>();

      await LangManagement.InitLang();

      new GameObject("UITitleButtonStart").AddComponent<UITitleButtonStart>()
      .AddClick(async () => {
        await FadeManagement.FadeOut();
        // The saved global IsWar flag picks the destination: true opens the war scene, and any
        // other value loads the world scene.
        if(Holder.UserData.Global.IsWar) {
          SceneManager.LoadScene(SceneWar.SceneWar.Path);
        }
        else {
          SceneManager.LoadScene(SceneWorld.SceneWorld.Path);
        }
      });

      UIImageButtonMenu uiImageButtonMenu = new GameObject("UIImageButtonMenu").AddComponent<UIImageButtonMenu>();
      uiImageButtonMenu.SetStartAction(() => {
        uiImageButtonMenu.Init("Canvas", UIImageButtonMenu.PosRightBottom);
      });

      if(Game.TrialManagement.IsTrial) {
        UITextButtonTrial uiTextButtonTrial = new GameObject("UITextButtonTrial").AddComponent<UITextButtonTrial>();
        uiTextButtonTrial.SetStartAction(() => {
          uiTextButtonTrial.Init("Canvas");
        });

      }

    }


    private void Update() {
      UtilUI.InputCommon();
    }

    private void SceneUnloaded(Scene thisScene) {
      SceneManager.sceneUnloaded -= SceneUnloaded;
    }

  }
}
