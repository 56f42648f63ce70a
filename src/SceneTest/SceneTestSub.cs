/*
 * Second test scene that shows the sample button, fades in and plays its own music. Pressing O
 * fades out and then loads the main test scene.
 */
using Sample;
using Cysharp.Threading.Tasks;
using EllaVik;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SceneTest {
  public class SceneTestSub : MonoBehaviour {
    public static readonly string Name = "SceneTestSub";
    public static readonly string Path = "Scenes/" + Name;

    private void Start() {
      Debug.Log("----- Start Sub -----");

      SceneManager.sceneUnloaded += SceneUnloaded;

      SampleButton.Init();

      FadeManagement.FadeIn();
      AudioBgmManagement.Play("Test/Audio/bgm2", 1f);
    }

    private async void Update() {

      if (Input.GetKeyDown(KeyCode.O)) {
        // Awaiting the fade before LoadScene lets the fade-out finish on screen before the scene
        // switches.
        await FadeManagement.FadeOut();
        SceneManager.LoadScene(SceneTestMain.Path);
      }



    }


    private void SceneUnloaded(Scene thisScene) {
      Debug.Log(thisScene.name + "(unload): *Sub Root*");
      SceneManager.sceneUnloaded -= SceneUnloaded;
    }

  }
}
