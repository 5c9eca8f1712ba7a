// The host's part (stand-in for what the engine does when it opens the app): builds the prefabs,
// creates the first scene's only object, which carries Bootstrapper, runs frames until the app
// quits, and reads what a person does on the screen from standard input, one command a line:
//   show | click NAME [LINKID] | hover NAME | type NAME TEXT | wait SECONDS | quit
// NAME is an object's path from its root (a/b/c) or its name when that is unique among active objects;
// NAME#N picks the N-th of several.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    public static class Program
    {
        private static readonly BlockingCollection<string> Commands = new BlockingCollection<string>();

        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            Engine.Install();
            Start();
            new Thread(ReadInput) { IsBackground = true }.Start();
            Run();
            return 0;
        }

        /// <summary>Loads the first scene: its only object carries Bootstrapper.</summary>
        public static GameObject Start()
        {
            Prefabs.Clear();
            var scene = new GameObject("Bootstrapper");
            scene.SetActive(false);
            var bootstrapper = scene.AddComponent(Prefabs.AppType("Bootstrapper"));
            var field = bootstrapper.GetType().GetField("_appControllerPrefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            field.SetValue(bootstrapper, Prefabs.Build("AppController", "Bootstrapper._appControllerPrefab"));
            scene.SetActive(true);
            return scene;
        }

        private static void ReadInput()
        {
            string line;
            while ((line = Console.ReadLine()) != null) Commands.Add(line.Trim());
            Commands.Add("quit");
        }

        private static void Run()
        {
            var waitUntil = 0.0;
            var quitAsked = -1.0;
            while (!Engine.QuitRequested)
            {
                var frameStart = Time.realtimeSinceStartup;
                Engine.RunFrame();
                while (Time.realtimeSinceStartup >= waitUntil && Commands.TryTake(out var command))
                {
                    if (command.Length == 0 || command.StartsWith("#")) continue;
                    Console.WriteLine("> " + command);
                    var parts = command.Split(' ', 3);
                    try
                    {
                        switch (parts[0])
                        {
                            case "show": Show(); break;
                            case "click": Click(Find(parts[1]), parts.Length > 2 ? parts[2] : null); break;
                            case "hover": SimulatedPointer.Hover(Find(parts[1])); break;
                            case "type": Type(Find(parts[1]), parts.Length > 2 ? parts[2] : ""); break;
                            case "wait": waitUntil = Time.realtimeSinceStartup + double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture); break;
                            case "quit":
                                quitAsked = Time.realtimeSinceStartup;
                                Application.Quit();
                                break;
                            default: Console.WriteLine("unknown command: " + parts[0]); break;
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("! " + e.Message);
                    }
                    Console.Out.Flush();
                }
                // a quit that the app keeps refusing ends after a while, as closing the window would
                if (quitAsked >= 0 && Time.realtimeSinceStartup - quitAsked > 5) break;
                var frame = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 30;
                var rest = frame - (Time.realtimeSinceStartup - frameStart);
                if (rest > 0) Thread.Sleep((int)(rest * 1000));
            }
        }

        private static IEnumerable<GameObject> Roots() =>
            Object.FindObjectsOfType<Transform>().Select(t => t.root).Distinct().Select(t => t.gameObject);

        /// <summary>The active objects of a tree; the containers that hold what is not shown are left out.</summary>
        private static IEnumerable<Transform> Active(Transform t)
        {
            if (!t.gameObject.activeInHierarchy || t.name.StartsWith("_inactive") || t.name.StartsWith("_unused")) yield break;
            yield return t;
            foreach (Transform child in t)
            foreach (var d in Active(child))
                yield return d;
        }

        private static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        public static GameObject Find(string name)
        {
            var all = Roots().SelectMany(r => Active(r.transform)).ToList();
            var byPath = all.FirstOrDefault(t => PathOf(t) == name);
            if (byPath != null) return byPath.gameObject;
            // NAME#N: the N-th (from 1) of the objects of that name, in the order show lists them
            var hash = name.LastIndexOf('#');
            var nth = hash > 0 && int.TryParse(name.Substring(hash + 1), out var n) ? n : 0;
            if (nth > 0) name = name.Substring(0, hash);
            var byName = all.Where(t => t.name == name || PathOf(t).EndsWith("/" + name)).ToList();
            if (nth > 0 && nth <= byName.Count) return byName[nth - 1].gameObject;
            if (byName.Count == 1 && nth <= 1) return byName[0].gameObject;
            throw new ArgumentException(byName.Count == 0 ? $"no active object '{name}'" :
                $"'{name}' is not unique: " + string.Join(", ", byName.Take(5).Select(PathOf)));
        }

        /// <summary>
        /// What a click does: the Button's click and the object's pointer-click handlers. A click on a text that holds
        /// links lands on a link: the first one, or the one named.
        /// </summary>
        public static void Click(GameObject target, string linkId = null)
        {
            var data = new PointerEventData(EventSystem.current);
            var handlers = target.GetComponents<IPointerClickHandler>();
            // a click on an object lands on the first part of it that takes clicks, else (as the engine's event
            // system does) on the nearest object above it that takes clicks
            if (handlers.Length == 0 && target.GetComponentInChildren<IPointerClickHandler>() is Component part)
                handlers = part.GetComponents<IPointerClickHandler>();
            if (handlers.Length == 0 && target.GetComponentInParent<IPointerClickHandler>() is Component above)
                handlers = above.GetComponents<IPointerClickHandler>();
            if (handlers.Length == 0) throw new ArgumentException($"'{target.name}' takes no clicks");
            using var pointer = target.GetComponent<TMP_Text>() is TMP_Text text ? SimulatedPointer.OverLink(text, linkId) : null;
            if (linkId != null && pointer == null) throw new ArgumentException($"'{target.name}' holds no link '{linkId}'");
            foreach (var handler in handlers)
            {
                // as the engine's event system does, an error in a handler is logged and the click goes on
                try
                {
                    handler.OnPointerClick(data);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public static void Type(GameObject target, string text)
        {
            var input = target.GetComponent<TMP_InputField>() ?? target.GetComponentInChildren<TMP_InputField>();
            if (input == null) throw new ArgumentException($"'{target.name}' is no input field");
            input.text = text;
            input.onEndEdit.Invoke(text);
        }

        /// <summary>The active UI tree: objects with a text, an input, a toggle or a button.</summary>
        public static string Describe()
        {
            var sb = new StringBuilder();
            foreach (var root in Roots().Where(r => r.activeInHierarchy).OrderBy(r => r.name))
            foreach (var t in Active(root.transform))
            {
                var notes = new List<string>();
                var go = t.gameObject;
                var input = go.GetComponent<TMP_InputField>();
                if (input != null) notes.Add($"input=\"{input.text}\"");
                else if (go.GetComponent<TMP_Text>() is TMP_Text text && !string.IsNullOrEmpty(text.text)) notes.Add($"\"{text.text}\"");
                var toggle = go.GetComponent(Prefabs.AppType("ToggleButton"));
                if (toggle != null) notes.Add("toggled=" + toggle.GetType().GetProperty("IsToggled")?.GetValue(toggle));
                var selectable = go.GetComponent<Selectable>();
                if (selectable != null) notes.Add(selectable.interactable ? "[button]" : "[button, not interactable]");
                if (notes.Count > 0) sb.AppendLine(PathOf(t) + "  " + string.Join(" ", notes));
            }
            return sb.ToString();
        }

        private static void Show() => Console.Write(Describe());
    }
}
