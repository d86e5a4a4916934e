// The example host: it does Unity's part and no more. It starts the game (GameStart.Boot builds the
// first scene, "mainMenu"), runs the engine stand-in's frame loop on simulated time and takes typed
// commands, one per line, from a file or standard input, so that the game can be played headless.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// The first argument, if given, is the path of a command file; otherwise commands come from
    /// standard input. One frame runs after Boot, before any command is read. Reading stops at end
    /// of input or once Host reports a quit request, which is checked before each line.
    /// </summary>
    public static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        GameStart.Boot();
        Host.Frame();
        string line;
        while (!Host.QuitRequested && (line = input.ReadLine()) != null)
            HostCommands.Execute(line, Console.Out);
        return 0;
    }
}

/// <summary>The typed commands of the example host (also used by the tests).</summary>
public static class HostCommands
{
    /// <summary>
    /// Invariant culture means "0.5" parses as one half whatever the system locale.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    /// <summary>
    /// FindType searches only assemblies with these names, so types of the base class library are
    /// never found.
    /// </summary>
    static readonly string[] Own = { "Assembly-CSharp", "UnityEngine", "Libraries" };

    /// <summary>
    /// Blank lines and lines starting with '#' are skipped without echo; every other line is echoed
    /// with "&gt; " and split on whitespace. Any exception, such as a missing argument or a bad
    /// number, is caught and printed, so one bad line does not end the loop.
    /// </summary>
    public static void Execute(string line, TextWriter output)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        output.WriteLine("> " + line);
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "frames": Host.Frames(int.Parse(words[1], Inv)); break;
                case "wait": Host.Wait(float.Parse(words[1], Inv)); break;
                // For example, "key Space 3" holds Space for three frames, releases it, then runs
                // one more frame so the release is seen. The key name is matched ignoring case.
                case "key":
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                    Host.SetKey(key, true);
                    Host.Frames(words.Length > 2 ? int.Parse(words[2], Inv) : 1);
                    Host.SetKey(key, false);
                    Host.Frame();
                    break;
                case "axis": Host.SetAxis(words[1], float.Parse(words[2], Inv)); Host.Frame(); break;
                // For example, "mouse 100 200 0" moves the pointer, presses button 0 for one
                // frame, releases it and runs a final frame. Without a button, the command only
                // moves the pointer and runs one frame.
                case "mouse":
                    Host.SetMouse(new Vector3(float.Parse(words[1], Inv), float.Parse(words[2], Inv), 0f));
                    if (words.Length > 3)
                    {
                        int button = int.Parse(words[3], Inv);
                        Host.SetMouseButton(button, true);
                        Host.Frame();
                        Host.SetMouseButton(button, false);
                    }
                    Host.Frame();
                    break;
                case "click": Click(words[1], output); Host.Frame(); break;
                case "call": Call(words[1], words.Skip(2).ToArray(), output); Host.Frame(); break;
                case "show": Show(words.Length > 1 ? words[1] : null, output); break;
                case "scene": SceneManager.LoadScene(words[1]); Host.Frame(); break;
                case "quit": Application.Quit(); break;
                default: output.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e)
        {
            // Reflection wraps exceptions thrown by an invoked method, so the inner one is printed
            // to show the game's own exception type.
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            output.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message);
            output.WriteLine(e.StackTrace);
        }
    }

    static void Click(string name, TextWriter output)
    {
        // A Button is searched for first, and a Toggle only when no button has that name. Among
        // objects with the same name, the first one found wins.
        Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == name);
        Toggle toggle = button == null ? UnityEngine.Object.FindObjectsOfType<Toggle>().FirstOrDefault(t => t.gameObject.name == name) : null;
        Selectable target = button != null ? button : toggle;
        if (target == null) { output.WriteLine("no active button " + name); return; }
        // A disabled component takes no click (Unity's EventSystem skips it), nor does a non-interactable one.
        if (!target.enabled) { output.WriteLine((button != null ? "button " : "toggle ") + name + " is disabled"); return; }
        if (!target.interactable) { output.WriteLine((button != null ? "button " : "toggle ") + name + " is not interactable"); return; }
        // A pointer click selects the control first, as Unity's EventSystem does.
        if (UnityEngine.EventSystems.EventSystem.current != null)
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(target.gameObject);
        // A button calls its listeners; a toggle flips, and the change calls its listeners.
        if (button != null) button.onClick.Invoke();
        else toggle.isOn = !toggle.isOn;
    }

    static void Call(string target, string[] args, TextWriter output)
    {
        // The target is split at the last dot, so "Ns.Type.Method" looks up type "Ns.Type". A
        // target with no dot makes Substring throw, and Execute prints the exception.
        int dot = target.LastIndexOf('.');
        Type type = FindType(target.Substring(0, dot));
        string methodName = target.Substring(dot + 1);
        if (type == null) { output.WriteLine("no type " + target.Substring(0, dot)); return; }
        UnityEngine.Object live = UnityEngine.Object.FindObjectOfType(type);
        // Only public methods are matched, by name and argument count alone, and the first
        // matching overload is taken.
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
        if (method == null) { output.WriteLine("no public method " + target + " taking " + args.Length + " arguments"); return; }
        // A static method runs without a live object; an instance method needs the object found by
        // FindObjectOfType.
        if (live == null && !method.IsStatic) { output.WriteLine("no live " + type.Name); return; }
        object[] values = method.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
        method.Invoke(method.IsStatic ? null : live, values);
    }

    static object Parse(string text, Type type)
    {
        // Enum values are parsed by name ignoring case. Everything else goes through
        // Convert.ChangeType, which handles numbers, bool and string, and throws for types that do
        // not implement IConvertible.
        if (type.IsEnum) return Enum.Parse(type, text, true);
        return Convert.ChangeType(text, type, Inv);
    }

    static void Show(string name, TextWriter output)
    {
        // "show Type.member" prints one field or property of the live object, public or not. When
        // the part before the dot names no known type, the whole name is treated as a GameObject
        // name instead.
        if (name != null && name.Contains("."))
        {
            int dot = name.LastIndexOf('.');
            Type type = FindType(name.Substring(0, dot));
            if (type != null)
            {
                UnityEngine.Object live = UnityEngine.Object.FindObjectOfType(type);
                if (live == null) { output.WriteLine("no live " + type.Name); return; }
                MemberInfo member = type.GetMember(name.Substring(dot + 1), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).FirstOrDefault();
                // A missing member, or one that is neither a field nor a property, prints "no
                // member".
                object value = member is FieldInfo f ? f.GetValue(live) : member is PropertyInfo p ? p.GetValue(live) : "no member";
                output.WriteLine(name + " = " + Format(value));
                return;
            }
        }
        Text[] texts;
        if (name == null) texts = UnityEngine.Object.FindObjectsOfType<Text>();
        else
        {
            GameObject go = GameObject.Find(name);
            if (go == null) { output.WriteLine("no active object " + name); return; }
            texts = go.GetComponentsInChildren<Text>();
        }
        // Empty texts are skipped, and line breaks become " | " so each text prints on one line.
        foreach (Text t in texts)
            if (!string.IsNullOrEmpty(t.text)) output.WriteLine(t.gameObject.name + ": " + t.text.Replace("\n", " | "));
    }

    static string Format(object value)
    {
        // Collections print as bracketed lists, recursively; for example, a list of 1 and 2 prints
        // as "[1, 2]". Strings are excluded so they are not split into characters.
        if (value is System.Collections.IEnumerable list && !(value is string))
            return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
        return value == null ? "null" : Convert.ToString(value, Inv);
    }

    static Type FindType(string name)
    {
        foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(x => Own.Contains(x.GetName().Name)))
        {
            // A type matches by simple or full name, and the first match in assembly order wins.
            Type t = a.GetTypes().FirstOrDefault(x => x.Name == name || x.FullName == name);
            if (t != null) return t;
        }
        return null;
    }
}
