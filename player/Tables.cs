// The scene and prefab table: for each scene, what its scene file would hold, and the prefabs the scripts
// load, in their plainest form.
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Register is the entry point; the other members are builders called from the delegates it
    /// registers.
    /// </summary>
    public static class Tables
    {
        /// <summary>Unit ids of the map prefabs Prefab/UnitMap/&lt;UnitId&gt; (Json/War/app_data_unit).</summary>
        static readonly string[] s_unitIds = { "knight", "archer", "cleric", "bandit_boss", "bandit", "harpy" };

        /// <summary>
        /// Nothing is built here: each scene and prefab is registered as a delegate, and its
        /// objects are made only when that delegate is called.
        /// </summary>
        public static void Register()
        {
            // The file dialogs of the menu must not put Windows Forms' own SynchronizationContext on the
            // loop's thread: the game's awaits go on in the player loop, as in Unity.
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
            // These scenes hold only the camera added by Scene and one object carrying the scene's
            // root component.
            Scene(SceneTitle.SceneTitle.Path, () => Root<SceneTitle.SceneTitle>("SceneTitle"));
            Scene(SceneWorld.SceneWorld.Path, () => Root<SceneWorld.SceneWorld>("SceneWorld"));
            Scene(SceneStory.SceneStory.Path, () => Root<SceneStory.SceneStory>("SceneStory"));
            Scene(SceneWar.SceneWar.Path, () =>
            {
                // The Canvas is in the scene before the SceneWar component is added; the war
                // scripts pass the name Canvas to UIStageButtonBack.Init.
                Canvas("Canvas");
                Root<SceneWar.SceneWar>("SceneWar");
            });
            Scene(SceneTest.SceneTestMain.Path, () =>
            {
                // Makes a Grid with 32-unit cells and one Tilemap child, drawn by a
                // TilemapRenderer.
                var tilemap = new GameObject("Grid").AddComponent<Grid>();
                tilemap.cellSize = new Vector3(32, 32, 0);
                var map = new GameObject("Tilemap").AddComponent<Tilemap>();
                map.transform.SetParent(tilemap.transform, false);
                map.gameObject.AddComponent<TilemapRenderer>();
                // The painted area of the scene: 8x8 empty cells from (-4,-4).
                var blank = ScriptableObject.CreateInstance<Tile>();
                // x and y run from -4 to 3, so 64 cells share the same blank Tile instance.
                for (int y = -4; y < 4; y++)
                {
                    for (int x = -4; x < 4; x++) map.SetTile(new Vector3Int(x, y, 0), blank);
                }
                Canvas canvas = Canvas("Canvas");
                GameObject view = ScrollView("ScrollView", canvas.transform);
                // The view is offset (600,-200) in the canvas's local space.
                view.transform.localPosition = new Vector3(600, -200, 0);
                Transform content = view.transform.Find("Viewport/Content");
                for (int i = 0; i < 3; i++)
                {
                    Text row = new GameObject("Row" + (i + 1)).AddComponent<Text>();
                    row.transform.SetParent(content, false);
                    row.text = "Row " + (i + 1);
                    row.fontSize = 40;
                    row.color = new Color(0, 0, 0, 1);
                    row.rectTransform.sizeDelta = new Vector2(300, 60);
                    // Rows are 60 apart going down: Row1 at y 60, Row2 at 0 and Row3 at -60, each
                    // 60 high so they touch.
                    row.transform.localPosition = new Vector3(0, 60 - i * 60, 0);
                }
                Root<SceneTest.SceneTestMain>("SceneTestMain");
            });
            Scene(SceneTest.SceneTestSub.Path, () => Root<SceneTest.SceneTestSub>("SceneTestSub"));

            // foreach gives each iteration its own id, so every prefab delegate loads its own
            // unit's sprite.
            foreach (string id in s_unitIds)
            {
                Engine.RegisterPrefab("Prefab/UnitMap/" + id, () => SpriteObject(id, "Image/UnitBattle/" + id));
            }
            Engine.RegisterPrefab("Test/Prefab/unit", () => SpriteObject("unit", "Test/Image/TilePalette/Map/map_1"));
            Engine.RegisterPrefab(EllaVik.UIScrollView.PathPrefabs, () =>
            {
                // Its content stacks the rows from the top of the viewport down.
                GameObject view = ScrollView("Scroll View", null);
                var content = (RectTransform)view.transform.Find("Viewport/Content");
                // With both rects centred on their parent, moving Content up by half the height
                // difference lines up their top edges: a 300-high viewport and a 100-high content
                // give y = 100, which puts the content's top at 150, the viewport's top.
                content.localPosition = new Vector3(0, (((RectTransform)content.parent).sizeDelta.y - content.sizeDelta.y) / 2, 0);
                content.gameObject.AddComponent<VerticalLayoutGroup>();
                return view;
            });
        }

        /// <summary>
        /// Every scene starts with an object named Main Camera, made before build runs, because
        /// Canvas finds the camera by that name.
        /// </summary>
        static void Scene(string path, System.Action build)
        {
            Engine.RegisterScene(path, () =>
            {
                new GameObject("Main Camera").AddComponent<Camera>();
                build();
            });
        }

        static void Root<T>(string name) where T : MonoBehaviour => new GameObject(name).AddComponent<T>();

        static Canvas Canvas(string name)
        {
            Canvas canvas = new GameObject(name).AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            // GameObject.Find gives null when no active Main Camera exists, and GetComponent then
            // throws, so Canvas is only called inside a Scene builder.
            canvas.worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
            canvas.gameObject.AddComponent<CanvasScaler>();
            canvas.gameObject.AddComponent<GraphicRaycaster>();
            return canvas;
        }

        static GameObject SpriteObject(string name, string sprite)
        {
            var go = new GameObject(name);
            // Resources.Load gives null when nothing is at that path, leaving the renderer without
            // a sprite, which tree prints as sprite=-.
            go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(sprite);
            return go;
        }

        /// <summary>A ScrollRect with Viewport/Content (a ContentSizeFitter) and "Scrollbar Vertical".</summary>
        static GameObject ScrollView(string name, Transform parent)
        {
            // Builds a 400x300 view, a viewport of the same size and a 20-wide bar at x 190. With
            // centred pivots the bar spans 180 to 200, flush with the view's right edge at 200.
            Image view = new GameObject(name).AddComponent<Image>();
            view.transform.SetParent(parent, false);
            view.rectTransform.sizeDelta = new Vector2(400, 300);
            ScrollRect scroll = view.gameObject.AddComponent<ScrollRect>();
            var viewport = new GameObject("Viewport").AddComponent<RectTransform>();
            viewport.SetParent(view.transform, false);
            viewport.sizeDelta = view.rectTransform.sizeDelta;
            var content = new GameObject("Content").AddComponent<RectTransform>();
            content.SetParent(viewport, false);
            content.gameObject.AddComponent<ContentSizeFitter>();
            Image bar = new GameObject("Scrollbar Vertical").AddComponent<Image>();
            bar.transform.SetParent(view.transform, false);
            bar.rectTransform.sizeDelta = new Vector2(20, 300);
            bar.transform.localPosition = new Vector3(190, 0, 0);
            scroll.viewport = viewport;
            scroll.content = content;
            return view.gameObject;
        }
    }
}
