// The example that plays the Unity player's part: registers the scenes and prefabs, loads the first scene
// (Scenes/SceneTitle, or the one named on the command line) and runs the frame loop, paced to real time.
// It reads typed commands, one a line: tree, click X Y, click PATH, drag X1 Y1 X2 Y2, key NAME[+NAME],
// wait SECONDS, quit. Screen points are pixels from the bottom-left corner, as in Unity.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // Fills the scene and prefab tables through Engine.RegisterScene and
            // Engine.RegisterPrefab, so it has to run before the first scene is loaded by its
            // path.
            Tables.Register();
            Engine.LoadSceneNow(args.Length > 0 ? args[0] : SceneTitle.SceneTitle.Path);
            // Console.ReadLine blocks, so a background thread reads the commands and this queue
            // hands them to the loop's thread, where the game code runs. The end of input becomes
            // quit, and IsBackground keeps the reader from holding the process open.
            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.Add("quit");
            }) { IsBackground = true }.Start();

            var clock = System.Diagnostics.Stopwatch.StartNew();
            long frames = 0;
            while (!Engine.QuitRequested)
            {
                // Every command queued so far runs before the next frame, in the order typed; once
                // one of them leads to quit, the rest are not run.
                while (commands.TryTake(out string command))
                {
                    if (!Run(command)) break;
                }
                if (Engine.QuitRequested) break;
                Engine.Step();
                frames++;
                // Frame n is due n*1000/60 ms after the clock started: after 120 frames it is due
                // at 2000 ms, so at 1990 ms elapsed the loop sleeps 10 ms. More than a second
                // behind, the clock and the count start again, so frames are not run back to back
                // to catch up.
                int ahead = (int)(frames * 1000 / 60 - clock.ElapsedMilliseconds);
                if (ahead > 0) Thread.Sleep(ahead);
                else if (ahead < -1000) { clock.Restart(); frames = 0; }
            }
            Engine.Shutdown();
            return 0;
        }

        /// <summary>
        /// Parses with the invariant culture, so 1.5 reads the same under any locale; bad text
        /// throws, and Run reports it.
        /// </summary>
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>Runs one typed command; false ends the player.</summary>
        public static bool Run(string line)
        {
            // Splits on spaces and drops empty words, so a blank line does nothing and runs of
            // spaces count as one.
            string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return true;
            try
            {
                switch (w[0])
                {
                    case "tree": Console.Write(Tree()); break;
                    case "click":
                        // Exactly two words after click with a number first are read as X Y.
                        // Anything else is joined back into a path with single spaces, so
                        // Canvas/Scroll View still works, but a two-word path whose first word
                        // parses as a number is taken as coordinates.
                        if (w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)) Engine.Click(new Vector2(x, F(w[2])));
                        else Engine.Click(Centre(string.Join(" ", w.Skip(1))));
                        break;
                    // Too few words throw an IndexOutOfRangeException, which is reported below
                    // like any other failure.
                    case "drag": Engine.Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4]))); break;
                    case "key": Key(w[1]); break;
                    case "wait": Engine.Wait(F(w[1])); break;
                    case "quit": Application.Quit(); break;
                    default: Console.WriteLine("unknown command: " + w[0]); break;
                }
            }
            catch (Exception e) when (!(e is OutOfMemoryException))
            {
                Console.WriteLine("command failed: " + e.Message);
            }
            // Returns false once Engine.QuitRequested is set, which tells Main to stop taking
            // commands.
            return !Engine.QuitRequested;
        }

        /// <summary>Keys held for one frame, then released: "Return", "LeftAlt+Return".</summary>
        public static void Key(string names)
        {
            // Names match KeyCode members ignoring case, and an unknown name throws before any key
            // is set. The keys are held for one Step, then all are released for a second Step, so
            // the release falls on a frame of its own.
            Input.SetKeys(names.Split('+').Select(n => (KeyCode)Enum.Parse(typeof(KeyCode), n, true)).ToArray());
            Engine.Step();
            Input.SetKeys();
            Engine.Step();
        }

        /// <summary>The screen centre of an active object, named by its path from the root.</summary>
        public static Vector2 Centre(string path)
        {
            // The cast on the next line throws for an object without a RectTransform, so only UI
            // objects can be clicked by path.
            GameObject go = GameObject.Find(path) ?? throw new ArgumentException("no active object " + path);
            var (x0, y0, x1, y1) = ScreenRect((RectTransform)go.transform);
            return new Vector2((x0 + x1) / 2, (y0 + y1) / 2);
        }

        static (float, float, float, float) ScreenRect(RectTransform rt)
        {
            // GetWorldCorners gives bottom-left, top-left, top-right, bottom-right, so c[0] and
            // c[2] are opposite corners; Min and Max order them whichever way the rect is turned.
            var c = new Vector3[4];
            rt.GetWorldCorners(c);
            Vector2 a = RectTransformUtility.WorldToScreenPoint(null, c[0]), b = RectTransformUtility.WorldToScreenPoint(null, c[2]);
            return (Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Max(a.x, b.x), Math.Max(a.y, b.y));
        }

        /// <summary>The active objects: path, screen rect, and what their UI parts hold.</summary>
        public static string Tree()
        {
            var sb = new StringBuilder();
            // Each root starts its own path from its name, and Walk adds the children below it.
            foreach (GameObject root in Engine.AllRoots())
            {
                Walk(root.transform, root.name, sb);
            }
            return sb.ToString();
        }


        /// <summary>The cells whose colour shows (alpha above 0), as a highlight does.</summary>
        static int Tinted(UnityEngine.Tilemaps.Tilemap map)
        {
            // The max of cellBounds is exclusive, so the 8x8 block painted from (-4,-4) is scanned
            // for x and y from -4 to 3, 64 cells. Only layer z = 0 is looked at, and a coloured
            // cell with no tile is not counted.
            BoundsInt b = map.cellBounds;
            int n = 0;
            for (int y = b.min.y; y < b.max.y; y++)
            {
                for (int x = b.min.x; x < b.max.x; x++)
                {
                    if (map.GetTile(new Vector3Int(x, y, 0)) != null && map.GetColor(new Vector3Int(x, y, 0)).a > 0) n++;
                }
            }
            return n;
        }

        static void Walk(Transform t, string path, StringBuilder sb)
        {
            // An inactive object is left out with all of its children, since the walk does not go
            // below it.
            if (!t.gameObject.activeSelf) return;
            var parts = new StringBuilder();
            if (t is RectTransform rt)
            {
                var (x0, y0, x1, y1) = ScreenRect(rt);
                // Rounded to whole pixels as left,bottom widthxheight: corners (100,50) and
                // (500,350) print as [100,50 400x300].
                parts.AppendFormat(CultureInfo.InvariantCulture, " [{0:0},{1:0} {2:0}x{3:0}]", x0, y0, x1 - x0, y1 - y0);
            }
            foreach (Component c in t.gameObject.GetComponents<Component>())
            {
                switch (c)
                {
                    // Line breaks are written as \n so each object stays on one output line.
                    case Text text: parts.Append($" text=\"{text.text.Replace("\n", "\\n")}\""); break;
                    case TMPro.TMP_Text tmp: parts.Append($" text=\"{tmp.text.Replace("\n", "\\n")}\""); break;
                    case Image image: parts.Append(" image=" + (image.sprite == null ? "-" : image.sprite.name)); break;
                    case SpriteRenderer sr: parts.Append(" sprite=" + (sr.sprite == null ? "-" : sr.sprite.name)); break;
                    case CanvasGroup cg: parts.Append(string.Format(CultureInfo.InvariantCulture, " group-alpha={0:0.##}", cg.alpha)); break;
                    case AudioSource audio: parts.Append(" clip=" + (audio.clip == null ? "-" : audio.clip.name) + (audio.isPlaying ? " playing" : "")); break;
                    case UnityEngine.Tilemaps.Tilemap map: parts.Append($" cells={map.cellBounds.min}-{map.cellBounds.max} tinted={Tinted(map)}"); break;
                }
                // This is checked apart from the switch because Text and Image are Graphics too,
                // so they print both their content and their colour.
                if (c is Graphic g) parts.Append(string.Format(CultureInfo.InvariantCulture, " rgba=({0:0.##},{1:0.##},{2:0.##},{3:0.##})", g.color.r, g.color.g, g.color.b, g.color.a));
            }
            sb.Append(path).Append(parts).Append('\n');
            // Children join the path with a slash, the form Centre passes to GameObject.Find, so a
            // path printed by tree can be given to click.
            foreach (Transform child in t) Walk(child, path + "/" + child.name, sb);
        }
    }
}
