using System;
using System.Collections.Generic;
using System.Reflection;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Composition helpers for the scene builders and the prefabs: what Unity's scene and prefab
/// assets hold, made in code. Every component is added through Add, which leaves its serialized
/// fields as Unity's serializer does (never-null strings, arrays, lists and [Serializable]
/// classes), so a builder only sets what the inspector would set.
/// UI objects get a RectTransform; a button is an Image, a Button and a child label Text;
/// a label Text named after a localization key shows that key's text (the managers'
/// UpdateTranslation passes translate Texts by their object names).
/// </summary>
public static class SceneKit
{
    const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static Sprite blank;

    /// <summary>
    /// The placeholder for art (icons, backgrounds) where a script reads or copies a sprite.
    /// </summary>
    public static Sprite Blank
    {
        get
        {
            if (blank == null)
            {
                blank = Sprite.Create(new Texture2D(1, 1, TextureFormat.RGBA32, false), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
                blank.name = "blank";
            }
            return blank;
        }
    }

    // ---- objects and components -------------------------------------------------------------

    /// <summary>
    /// A new object of the scene being built (or of a prefab, under a prefab's object).
    /// </summary>
    public static GameObject Object(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent);
            go.transform.localPosition = Vector3.zero;
        }
        return go;
    }

    /// <summary>
    /// The root of a prefab: an asset outside the scene, copied into the scene by Instantiate.
    /// </summary>
    public static GameObject Prefab(string name)
    {
        return Host.NewPrefab(name);
    }

    public static T Add<T>(GameObject go) where T : Component
    {
        return Defaults(go.AddComponent<T>());
    }

    public static T Add<T>(Component beside) where T : Component
    {
        return Add<T>(beside.gameObject);
    }

    /// <summary>
    /// Gives the serialized fields Unity's deserialization values: a string is empty, an array
    /// or a list is empty, a [Serializable] class is an instance (also inside arrays and lists).
    /// References to Unity objects stay null.
    /// </summary>
    public static T Defaults<T>(T target) where T : class
    {
        FillFields(target, target.GetType(), 0);
        return target;
    }

    static void FillFields(object target, Type type, int depth)
    {
        for (Type t = type; t != null && t != typeof(object) && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(Fields))
            {
                if (!IsSerialized(f))
                {
                    continue;
                }
                object value = f.GetValue(target);
                object filled = Filled(value, f.FieldType, depth);
                if (!ReferenceEquals(value, filled))
                {
                    f.SetValue(target, filled);
                }
            }
        }
    }

    static object Filled(object value, Type type, int depth)
    {
        if (depth > 7 || type.IsPrimitive || type.IsEnum || typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            return value;
        }
        if (type == typeof(string))
        {
            return value ?? string.Empty;
        }
        if (type.IsArray)
        {
            Array array = (Array)value ?? Array.CreateInstance(type.GetElementType(), 0);
            for (int i = 0; i < array.Length; i++)
            {
                array.SetValue(Filled(array.GetValue(i), type.GetElementType(), depth + 1), i);
            }
            return array;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            System.Collections.IList list = (System.Collections.IList)value ?? (System.Collections.IList)Activator.CreateInstance(type);
            Type element = type.GetGenericArguments()[0];
            for (int i = 0; i < list.Count; i++)
            {
                list[i] = Filled(list[i], element, depth + 1);
            }
            return list;
        }
        if (IsCustomSerializable(type))
        {
            object instance = value ?? Activator.CreateInstance(type, true);
            FillFields(instance, type, depth + 1);
            return instance;
        }
        return value;
    }

    static bool IsSerialized(FieldInfo f)
    {
        if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
        {
            return false;
        }
        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
        {
            return false;
        }
        Type t = f.FieldType;
        if (t.IsArray)
        {
            t = t.GetElementType();
        }
        else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            t = t.GetGenericArguments()[0];
        }
        return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t)
            || (t.IsValueType && t.Assembly == typeof(GameObject).Assembly) || IsCustomSerializable(t);
    }

    static bool IsCustomSerializable(Type t)
    {
        return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !t.IsArray
            && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
            && !(t.Namespace ?? string.Empty).StartsWith("System") && !typeof(UnityEngine.Object).IsAssignableFrom(t);
    }

    // ---- UI ---------------------------------------------------------------------------------

    /// <summary>
    /// The root of a scene's UI.
    /// </summary>
    public static GameObject Canvas(string name = "Canvas")
    {
        GameObject go = UI(null, name);
        Add<Canvas>(go);
        return go;
    }

    /// <summary>
    /// The scene's EventSystem (EventSystem.current once enabled): the selection that gamepad
    /// navigation and the managers' SetSelectedGameObject calls move.
    /// </summary>
    public static EventSystem EventSystem()
    {
        return Add<EventSystem>(Object("EventSystem"));
    }

    /// <summary>
    /// An empty UI object (RectTransform).
    /// </summary>
    public static GameObject UI(Transform parent, string name, bool active = true)
    {
        GameObject go = Object(name, parent);
        go.AddComponent<RectTransform>();
        go.SetActive(active);
        return go;
    }

    public static RectTransform Rect(GameObject go)
    {
        return go.GetComponent<RectTransform>();
    }

    /// <summary>
    /// A screen, window or panel: a UI object with a background Image.
    /// </summary>
    public static GameObject Panel(Transform parent, string name, bool active = true)
    {
        GameObject go = UI(parent, name);
        Add<Image>(go);
        go.SetActive(active);
        return go;
    }

    public static Image Image(Transform parent, string name)
    {
        return Add<Image>(UI(parent, name));
    }

    public static Text Text(Transform parent, string name, string text = "")
    {
        Text t = Add<Text>(UI(parent, name));
        t.text = text ?? string.Empty;
        return t;
    }

    /// <summary>
    /// A Text named after a localization key, showing the key's text in the loaded language.
    /// </summary>
    public static Text Label(Transform parent, string key)
    {
        return Text(parent, key, LanguageManager.Instance.HasKey(key) ? LanguageManager.Instance.GetTextValue(key) : key);
    }

    /// <summary>
    /// A Text with its English and Russian wording (SimpleTextLanguage picks one by the lang pref
    /// when enabled).
    /// </summary>
    public static Text Wording(Transform parent, string name, string en, string ru)
    {
        Text t = Text(parent, name, en);
        SimpleTextLanguage s = Add<SimpleTextLanguage>(t);
        s.txt_EN = en;
        s.txt_RU = ru;
        return t;
    }

    /// <summary>
    /// A button: Image, Button, and a child label Text when label is given (a localization key
    /// names it, see Label). onClick stands for the persistent listeners the inspector wires to
    /// a manager's method.
    /// </summary>
    public static Button Button(Transform parent, string name, UnityAction onClick = null, string label = null)
    {
        GameObject go = UI(parent, name);
        Add<Image>(go);
        Button b = Add<Button>(go);
        if (onClick != null)
        {
            b.onClick.AddListener(onClick);
        }
        if (label != null)
        {
            Label(go.transform, label);
        }
        return b;
    }

    /// <summary>
    /// A persistent listener on a button inside a prefab: unlike a delegate added in code, it is
    /// copied with the prefab and calls the copy's component (see PersistentCall).
    /// </summary>
    public static PersistentCall PersistentClick(Button button, MonoBehaviour target, string method)
    {
        PersistentCall call = Add<PersistentCall>(button);
        call.button = button;
        call.target = target;
        call.method = method;
        return call;
    }

    public static PersistentCall PersistentClick(Button button, MonoBehaviour target, string method, int argument)
    {
        PersistentCall call = PersistentClick(button, target, method);
        call.argumentType = PersistentCall.ArgumentType.Int;
        call.intArgument = argument;
        return call;
    }

    public static PersistentCall PersistentClick(Button button, MonoBehaviour target, string method, bool argument)
    {
        PersistentCall call = PersistentClick(button, target, method);
        call.argumentType = PersistentCall.ArgumentType.Bool;
        call.boolArgument = argument;
        return call;
    }

    public static Toggle Toggle(Transform parent, string name, bool isOn = true, string label = null, UnityAction onValueChanged = null)
    {
        GameObject go = UI(parent, name);
        Add<Image>(go);
        Toggle t = Add<Toggle>(go);
        t.isOn = isOn;
        if (onValueChanged != null)
        {
            t.onValueChanged.AddListener(on => onValueChanged());
        }
        if (label != null)
        {
            Label(go.transform, label);
        }
        return t;
    }

    public static Slider Slider(Transform parent, string name, float min = 0f, float max = 1f)
    {
        GameObject go = UI(parent, name);
        Slider s = Add<Slider>(go);
        s.minValue = min;
        s.maxValue = max;
        return s;
    }

    public static Scrollbar Scrollbar(Transform parent, string name, float value = 1f)
    {
        GameObject go = UI(parent, name);
        Add<Image>(go);
        Scrollbar s = Add<Scrollbar>(go);
        s.value = value;
        return s;
    }

    public static InputField InputField(Transform parent, string name)
    {
        GameObject go = UI(parent, name);
        Add<Image>(go);
        InputField f = Add<InputField>(go);
        Text(go.transform, "Text");
        return f;
    }

    /// <summary>
    /// An Animator on the object; animation events come from Host.AddAnimationEvent.
    /// </summary>
    public static Animator Animator(GameObject go)
    {
        return Add<Animator>(go);
    }

    /// <summary>
    /// A window: a panel with a message Text (the window's first Text, which the managers fill
    /// through GetComponentInChildren&lt;Text&gt;) and its buttons added after it.
    /// </summary>
    public static GameObject Window(Transform parent, string name, string messageKey = null, bool active = false)
    {
        GameObject go = Panel(parent, name);
        if (messageKey != null)
        {
            Label(go.transform, messageKey);
        }
        else
        {
            Text(go.transform, "Message");
        }
        go.SetActive(active);
        return go;
    }

    // ---- parts every menu scene has ---------------------------------------------------------

    /// <summary>
    /// The scene's key bindings (KeyBinding.Instance while enabled): each scene has one, the last
    /// one enabled answers KeyBinding.GetButton*.
    /// </summary>
    public static KeyBinding KeyBinding()
    {
        return Add<KeyBinding>(Object("KeyBinding"));
    }

    /// <summary>
    /// The scene's fade (Fading.Instance): a full-screen Image on a canvas of its own, made last so
    /// it lies over the scene's UI; cleared when the scene starts, darkened before
    /// Fading.LoadScene changes the scene.
    /// </summary>
    public static Fading Fading()
    {
        GameObject canvas = Canvas("FadeCanvas");
        Fading f = Add<Fading>(UI(canvas.transform, "Fading"));
        f.fadeImage = Image(f.transform, "FadeImage");
        f.fadeImage.color = Color.black;
        f.duration = 3f;
        return f;
    }

    /// <summary>
    /// A PopupTextManager on host, whose floating texts go under container.
    /// </summary>
    public static PopupTextManager PopupText(GameObject host, Transform container)
    {
        PopupTextManager p = Add<PopupTextManager>(host);
        p.PopupTextGO = Prefabs.PopupText;
        p.PopupContainer = container;
        return p;
    }

    /// <summary>
    /// Help (Help.Instance once started): a help button showing helpKey, and the text box with
    /// its close button. The button comes first: callers reach it through
    /// GetComponentInChildren&lt;Button&gt;().
    /// </summary>
    public static Help Help(Transform parent, string helpKey)
    {
        GameObject go = UI(parent, "Help");
        Help help = Add<Help>(go);
        Button(go.transform, "ButtonHelp", () => help.HelpShow(helpKey), "?");
        help.TextBox = Panel(go.transform, "HelpTextBox");
        Text(help.TextBox.transform, "HelpText");
        Button(help.TextBox.transform, "ButtonHelpClose", help.HelpClose, "ui_close");
        return help;
    }

    /// <summary>
    /// The settings screen's game options (SettingsManager on the screen object): the five
    /// toggles, the reset warning and the key-binding screen (KeyBinding_UI with a row per
    /// action). The screen is built inactive; SettingsManager wakes when it is first shown.
    /// </summary>
    public static SettingsManager Settings(Transform parent, string name)
    {
        GameObject go = Panel(parent, name);
        SettingsManager s = Add<SettingsManager>(go);
        s.main_blood = Toggle(go.transform, "main_blood", true, null, s.ChangeSettings);
        s.main_autoGetDrop = Toggle(go.transform, "main_autoGetDrop", true, null, s.ChangeSettings);
        s.vid_shadows = Toggle(go.transform, "vid_shadows", true, null, s.ChangeSettings);
        s.vid_otherLight = Toggle(go.transform, "vid_otherLight", true, null, s.ChangeSettings);
        s.vid_efPoisn = Toggle(go.transform, "vid_efPoisn", true, null, s.ChangeSettings);
        s.def_settings = s.main_blood.gameObject;

        Button(go.transform, "ButtonSettingsReset", s.ResetAllSettings, "ui_resetAll");

        s.warningGo = Window(go.transform, "SettingsWarning", "ui_resetWarning");
        Button(s.warningGo.transform, "ButtonSettingsResetConfirm", s.WarningConfirm, "ui_yes");
        Button(s.warningGo.transform, "ButtonSettingsResetCancel", s.WarningClose, "ui_no");

        s.inp_keyBindingScreen = Panel(go.transform, "KeyBindingScreen", false);
        KeyBinding_UI keys = Add<KeyBinding_UI>(s.inp_keyBindingScreen);
        keys.KeyContainer_Prefab = Prefabs.KeyContainer;
        keys.ContainerTransform = UI(s.inp_keyBindingScreen.transform, "Keys").transform;
        keys.VerticalScroll = Scrollbar(s.inp_keyBindingScreen.transform, "KeysScrollbar");
        GameObject screen = s.inp_keyBindingScreen;
        Button(screen.transform, "ButtonResetKeys", () =>
        {
            global::KeyBinding.Instance.Button_RemoveBinding();
            keys.Initialize();
        }, "ui_resetKeys");
        Button(screen.transform, "ButtonKeyBindingsClose", () =>
        {
            global::KeyBinding.Instance.SaveBindings();
            screen.SetActive(false);
        }, "ui_close");
        Button(go.transform, "ButtonKeyBindings", () => screen.SetActive(true), "ui_keyBindings");

        go.SetActive(false);
        return s;
    }

    /// <summary>
    /// A coins or gems counter: an Animator (the "Up" pulse of flying coins) tagged "coins" or
    /// "gems", holding the amount Text.
    /// </summary>
    public static Text Counter(Transform parent, string name, string tag)
    {
        GameObject go = UI(parent, name);
        go.tag = tag;
        Add<Image>(go);
        Animator(go);
        return Text(go.transform, name + "Text", "0");
    }

    /// <summary>
    /// Lays children out one under another (the positions a layout group gives), so screen
    /// positions differ.
    /// </summary>
    public static void Column(Transform parent, float x, float top, float step)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            parent.GetChild(i).localPosition = new Vector3(x, top - step * i, 0f);
        }
    }
}
