using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Plays Unity's part for the game's scripts: builds the first scene, runs frames and reads typed
    /// lines that play the player's part:
    ///   Class.Method [args]   calls that method (public, or a button's handler) on the active component of that type
    ///                         (an object argument as JSON without spaces; null: no object)
    ///   type NAME TEXT        types TEXT (a word, or "a quoted text") into the active input field named NAME
    ///   tap NAME [N] [X Y Z]  taps the active object named NAME (its Nth; at that world point); a UI
    ///                         button or toggle is clicked
    ///   open WINDOWTYPE       opens that window or dialog, as a menu button would
    ///   wait SECONDS          runs that many seconds of frames
    ///   screen                prints the screen
    ///   quit
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Engine.Quiet = Environment.GetEnvironmentVariable("GAME_VERBOSE") == null;
            StubServer.GameServer server = StubServer.GameServer.Start();
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
            SceneTable.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit") break;
                if (line.Length == 0) continue;
                try
                {
                    Console.Write(Run(line));
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                }
                Engine.Step();
            }
            server.Stop();
        }

        /// <summary>Runs one typed line and returns what it prints.</summary>
        public static string Run(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "wait":
                    Engine.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return "";
                case "screen":
                    return Engine.Screen();
                case "type":
                    // The text is the last word, or the quoted text at the end ("" clears the field).
                    int quote = line.IndexOf('"');
                    string name = quote < 0 ? string.Join(" ", words.Skip(1).Take(words.Length - 2)) : line.Substring(4, quote - 4).Trim();
                    InputField field = UnityEngine.Object.FindObjectsOfType<InputField>().First(f => f.name == name);
                    field.text = quote < 0 ? words[words.Length - 1] : line.Substring(quote + 1, line.LastIndexOf('"') - quote - 1);
                    return "";
                case "open":
                    WindowTypes window = Enum.Parse<WindowTypes>(words[1]);
                    if (UIManager.GetWindowGameObject(window).GetComponent<UIDialog>() != null) UIManager.OpenDialog(window);
                    else UIManager.OpenWindow(window);
                    return "";
                case "tap":
                    int coordCount = words.Length >= 5 && words.Skip(words.Length - 3).All(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out _)) ? 3 : 0;
                    string target = string.Join(" ", words.Skip(1).Take(words.Length - 1 - coordCount));
                    GameObject go = Named(target);
                    // A button or toggle of a window: the event system selects it and clicks it.
                    IPointerClickHandler ui = go.GetComponents<IPointerClickHandler>().FirstOrDefault();
                    if (ui != null && coordCount == 0)
                    {
                        ui.OnPointerClick(new PointerEventData(EventSystem.current) { selectedObject = go });
                        return "";
                    }
                    float[] xyz = words.Skip(words.Length - coordCount).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                    Engine.Tap(go, coordCount == 3 ? new Vector3(xyz[0], xyz[1], xyz[2]) : (Vector3?)null);
                    return "";
            }
            return Call(words[0], words.Skip(1).ToArray());
        }

        /// <summary>
        /// The first active object of that name as the screen lists them; "NAME N" is the Nth.
        /// </summary>
        static GameObject Named(string name)
        {
            List<GameObject> shown = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.root == g.transform)
                .SelectMany(g => Tree(g.transform)).Where(g => g.activeInHierarchy).ToList();
            int space = name.LastIndexOf(' ');
            int n;
            if (shown.Any(g => g.name == name) || space < 0 || !int.TryParse(name.Substring(space + 1), out n)) return shown.First(g => g.name == name);
            return shown.Where(g => g.name == name.Substring(0, space)).ElementAt(n - 1);
        }

        static IEnumerable<GameObject> Tree(Transform t)
        {
            yield return t.gameObject;
            for (int i = 0; i < t.childCount; i++)
                foreach (GameObject g in Tree(t.GetChild(i))) yield return g;
        }

        static string Call(string handler, string[] args)
        {
            int dot = handler.LastIndexOf('.');
            if (dot < 0) throw new ArgumentException("unknown command: " + handler);
            Type type = typeof(global::Login).Assembly.GetTypes().First(t => t.Name == handler.Substring(0, dot) || t.FullName == handler.Substring(0, dot));
            UnityEngine.Object target = UnityEngine.Object.FindObjectOfType(type);
            if (target == null) throw new InvalidOperationException("no active " + type.Name);
            MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).First(m => m.Name == handler.Substring(dot + 1) && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
            }
            object result = method.Invoke(target, values);
            return result == null ? "" : result + Environment.NewLine;
        }

        static object Convert(string text, Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, text);
            if (text == "null" && !type.IsValueType) return null;
            if (text.StartsWith("{")) return Newtonsoft.Json.JsonConvert.DeserializeObject(text, type);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
