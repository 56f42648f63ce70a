/*
 * Root of a test scene: Start sets up every sample, fades in, starts music and loads a sound
 * effect, and Update drives the samples that need per-frame work. Start subscribes to
 * sceneUnloaded, and the handler removes itself the first time any scene unload is reported, so
 * handlers do not stack across reloads.
 */
using Game;
using Sample;
using Cysharp.Threading.Tasks;
using EllaVik;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SceneTest {
  public class SceneTestMain : MonoBehaviour {
    public static readonly string Name = "SceneTestMain";
    public static readonly string Path = "Scenes/" + Name;

    private void Start() {
      Debug.Log("----- Start Main -----");

      SceneManager.sceneUnloaded += SceneUnloaded;

      SampleButton.Init();
      SampleText.Init();
      SampleLine.Init();
      SampleFigure.Init();
      SampleScrollView.Init();


      SampleUnitSimple.Init();

      SampleUseTilemap.Init();
      SampleUseScrollView.Init();



      FadeManagement.FadeIn();
      AudioBgmManagement.Play("Test/Audio/bgm1", 1f);
      AudioSeManagement.LoadAudioClip("Test/Audio/se1");

    }

    private void Update() {
      SampleUseTilemap.Update();
      SampleUnitSimple.Update();
      SampleKey.Update();
      UtilUI.InputCommon();
    }

    private void SceneUnloaded(Scene thisScene) {
      Debug.Log( thisScene.name + "(unload): *Main Root*");
      SceneManager.sceneUnloaded -= SceneUnloaded;
    }

  }
}
