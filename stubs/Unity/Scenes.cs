// Stand-in for the Unity engine (UnityEngine.SceneManagement, UnityEngine.Events, UnityEngine.Rendering):
// scenes are built from the player's scene table; SortingGroup is a kept value.
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly Engine.SceneData _data;
        internal Scene(Engine.SceneData data) { _data = data; }
        public string name => _data?.name;
        public string path => _data?.path;
        public GameObject[] GetRootGameObjects() => _data.roots.Where(r => !r.destroyed).ToArray();
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene> sceneUnloaded;
        internal static void RaiseUnloaded(Scene scene) => sceneUnloaded?.Invoke(scene);

        /// <summary>Loads at the end of the frame: every root not kept by DontDestroyOnLoad is destroyed.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        public static Scene GetActiveScene() => new Scene(Engine.ActiveScene);
        public static Scene GetSceneAt(int index) => new Scene(Engine.ActiveScene);
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}

// Named by the scripts' using lines; nothing in them is used.
namespace UnityEngine.Networking { internal class Unused { } }
namespace UnityEngine.UIElements { internal class Unused { } }
namespace UnityEngine { public class GraphicsBuffer { } }
