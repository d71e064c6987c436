// Stand-in for the touch screen: not Unity. Text commands press, type and swipe on the running scene (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using ImaginationOverflow.UniversalDeepLinking;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public class TouchConsole
    {
        readonly Queue<Action> later = new Queue<Action>();

        public bool Idle => later.Count == 0;

        // Applies the input planned for the next frame.
        public void Tick()
        {
            if (later.Count > 0) later.Dequeue()();
        }

        // Runs one command and the frames it takes (a test's way of driving the scene).
        public void Do(string line)
        {
            Execute(line);
            Player.Frame();
            while (!Idle && !Player.quit) { Tick(); Player.Frame(); }
        }

        public void Execute(string line)
        {
            var words = line.Trim().Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : "";
            string[] args = rest.Split(' ');
            Player.StartPending();
            Input.mousePosition = new Vector3(Input.mousePosition.x + 1, Screen.height / 2f, 0);
            switch (words[0])
            {
                case "click": Press(rest, 0); break;
                case "hold": Press(rest, 25); break;
                case "type": Find(args[0]).GetComponent<InputField>().text = rest.Substring(args[0].Length).Trim(); break;
                case "toggle": Find(args[0]).GetComponent<Toggle>().isOn = args[1] == "on"; break;
                case "choose": Find(args[0]).GetComponent<Dropdown>().value = int.Parse(args[1]); break;
                case "slide": Find(args[0]).GetComponent<Slider>().value = float.Parse(args[1], CultureInfo.InvariantCulture); break;
                case "key": Input.down.Add(KeyCode.Escape); later.Enqueue(() => Input.up.Add(KeyCode.Escape)); break;
                case "swipe": Swipe(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                case "pinch": Pinch(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                case "link": DeepLinkManager.Instance.Activate(rest); break;
                case "screen": Settings.ScreenWidth = int.Parse(args[0]); Settings.ScreenHeight = int.Parse(args[1]); break;
                case "wait": for (int i = 0; i < float.Parse(rest, CultureInfo.InvariantCulture) / 0.02f; i++) later.Enqueue(() => { }); break;
                case "show": Console.Write(Show()); break;
                case "quit": Player.quit = true; break;
                case "": break;
                default: Console.WriteLine("? click|hold|type|toggle|choose|slide|key|swipe|pinch|link|screen|wait|show|quit"); break;
            }
        }

        static GameObject Find(string name)
        {
            var live = Player.Objects.Where(g => g.activeInHierarchy).ToList();
            var found = live.FirstOrDefault(g => g.name == name) ?? live.FirstOrDefault(g => g.GetComponent<Text>()?.text == name);
            if (found == null) throw new ArgumentException("nothing active is named or shows: " + name);
            return found;
        }

        void Press(string name, int holdFrames)
        {
            // The object is found by name or shown text whether or not something covers it. On a
            // real screen, a press reaches only the topmost object that takes raycasts.
            var go = Find(name);
            while (go.GetComponent<Button>() == null && go.GetComponent<EventTrigger>() == null && go.transform.parent != null) go = go.transform.parent.gameObject;
            Fire(go, EventTriggerType.PointerDown);
            Action up = () =>
            {
                Fire(go, EventTriggerType.PointerUp);
                var button = go.GetComponent<Button>();
                if (button != null && button.interactable && go.activeInHierarchy) button.onClick.Invoke();
            };
            if (holdFrames == 0) { up(); return; }
            for (int i = 0; i < holdFrames; i++) later.Enqueue(() => { });
            later.Enqueue(up);
        }

        static void Fire(GameObject go, EventTriggerType type)
        {
            var trigger = go.GetComponent<EventTrigger>();
            if (trigger == null) return;
            foreach (var e in trigger.triggers.ToArray())
                if (e.eventID == type) e.callback.Invoke(new PointerEventData());
        }

        void Swipe(float dx)
        {
            var at = new Vector2(Screen.width / 2f, Screen.height / 2f);
            for (int i = 0; i < 5; i++)
            {
                // Each of the five touches keeps the screen centre as its position while carrying
                // one fifth of dx as its delta, so dx 100 gives 20 per frame. On a device the
                // position would move by each delta from frame to frame.
                var touch = new Touch { position = at, deltaPosition = new Vector2(dx / 5, 0) };
                later.Enqueue(() => Input.touches = new[] { touch });
            }
            later.Enqueue(() => Input.touches = new Touch[0]);
            later.Enqueue(() => { });
        }

        void Pinch(float d)
        {
            var c = new Vector2(Screen.width / 2f, Screen.height / 2f);
            later.Enqueue(() => Input.touches = new[]
            {
                new Touch { position = c - new Vector2(100 + d / 2, 0), deltaPosition = new Vector2(-d / 2, 0) },
                new Touch { position = c + new Vector2(100 + d / 2, 0), deltaPosition = new Vector2(d / 2, 0) },
            });
            later.Enqueue(() => Input.touches = new Touch[0]);
        }

        // Every active object with its texts, its image's sprite and whether its button is interactable.
        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (var go in Player.Objects.Where(g => g.transform.parent == null)) Show(go, 0, sb);
            return sb.ToString();
        }

        static void Show(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            sb.Append(new string(' ', depth * 2)).Append(go.name);
            if (go.GetComponent<Text>() is Text t && t.text.Length > 0) sb.Append(" \"").Append(t.text.Replace("\r\n", " ").Replace("\n", " ")).Append('"');
            if (go.GetComponent<InputField>() is InputField f) sb.Append(" input=\"").Append(f.text).Append('"');
            if (go.GetComponent<Image>() is Image i && (i.overrideSprite ?? i.sprite) != null) sb.Append(" sprite=").Append((i.overrideSprite ?? i.sprite).name);
            if (go.GetComponent<Button>() is Button b) sb.Append(b.interactable ? " [button]" : " [button off]");
            if (go.GetComponent<Slider>() is Slider s) sb.Append($" slider={s.value}/{s.minValue}..{s.maxValue}");
            if (go.GetComponent<Toggle>() is Toggle tg) sb.Append(tg.isOn ? " [on]" : " [off]");
            if (go.GetComponent<Dropdown>() is Dropdown d) sb.Append($" choice={d.value}:").Append(string.Join("|", d.options.Select(o => o.text)));
            sb.AppendLine();
            foreach (Transform child in go.transform) Show(child.gameObject, depth + 1, sb);
        }
    }
}
