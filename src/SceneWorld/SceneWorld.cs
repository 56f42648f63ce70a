/*
 * Sets up the world map scene. Start registers an unload handler, fades in, plays the BGM and
 * creates the map and text objects. It then waits until the Update timing before adding the menu
 * button. Each frame, Update runs the shared input handling.
 */
using Cysharp.Threading.Tasks;
using EllaVik;
using SceneCummon;
using UnityEngine;
using UnityEngine.SceneManagement;
using TalroTix;
using Game;

namespace SceneWorld
{
    // ワールドマップシーンの主クラス.
    public class SceneWorld : MonoBehaviour
    {
        public static readonly string Name = "SceneWorld";
        /// <summary>
        /// Resource path other code uses to load this scene.
        /// </summary>
        public static readonly string Path = "Scenes/" + Name;

        private async void Start()
        {
            UtilLog.StartLog();

            // Subscribed here and removed in SceneUnloaded when the first scene unload event
            // arrives.
            SceneManager.sceneUnloaded += SceneUnloaded;
            FadeManagement.FadeIn();

            // bgm.
            AppAudioManagement.PlayBgm();

            // マップ.
            new GameObject("UIWorldMap").AddComponent<UIWorldMap>();

            // テキスト.
            new GameObject("UIWorldText").AddComponent<UIWorldText>();

            // A zero-second delay on the Update timing postpones the menu button creation until
            // the player loop reaches Update.
            await UniTask.Delay(System.TimeSpan.FromSeconds(0), false, PlayerLoopTiming.Update, default);

            // メニューボタン.
            var uiImageButtonMenu = new GameObject("UIImageButtonMenu").AddComponent<UIImageButtonMenu>();
            // The button's own Init runs later, through its start action, placing it at the bottom
            // right of CanvasFront.
            uiImageButtonMenu.SetStartAction(() =>
            {
                uiImageButtonMenu.Init("CanvasFront", UIImageButtonMenu.PosRightBottom);
            });
        }

        private void Update()
        {
            UtilUI.InputCommon();
        }

        // シーンが破棄された.
        private void SceneUnloaded(Scene thisScene)
        {
            SceneManager.sceneUnloaded -= SceneUnloaded;
        }
    }
}
