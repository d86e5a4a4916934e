using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Reads the game's data files (Resources/Data/*.json next to the program) into ScriptableObjects
/// and registers them as the Resources the scripts load: every buff, item effect, item and quest
/// under its "asset" path (which is also SO_Item.savingObjectPath and ItemEffect.path), the
/// "ItemsDB" prefab and the "Save" asset. Call Load once at start, after the "Drop/_DropItem"
/// prefab is registered, since every item keeps it as its drop object.
///
/// A list file is a JSON array of objects. Each object is read into a new asset with
/// JsonUtility.FromJsonOverwrite (its plain fields), plus two keys of its own: "asset", the path,
/// and "set", lines "field=value" for the fields plain JSON cannot hold: an enum by name, another
/// asset by path, or a list of them separated by commas. Sprites are a blank placeholder.
/// </summary>
public static class GameData
{
    /// <summary>
    /// The main quests in order (QuestList.questsMainList).
    /// </summary>
    public static List<Quest> mainQuests = new List<Quest>();

    static Sprite blankSprite;

    [Serializable]
    class Entry
    {
        public string asset;
        public string[] set;
    }

    public static void Load()
    {
        blankSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));

        // Referenced assets come first: buffs, then effects, then the items that use both.
        LoadList<Buff>("buffs.json");
        LoadList<ItemEffectArmor>("effectsArmor.json");
        LoadList<ItemEffectWeapon>("effectsWeapon.json");
        LoadList<SO_ItemUsable>("itemsUsable.json");
        LoadList<SO_ItemTrash>("itemsTrash.json");
        LoadList<SO_ItemHead>("itemsHead.json");
        LoadList<SO_ItemBody>("itemsBody.json");
        LoadList<SO_ItemWeapon>("itemsWeapon.json");
        LoadList<SO_ItemShield>("itemsShield.json");
        mainQuests = LoadList<Quest>("quests.json");

        GameObject itemsDB = Host.NewPrefab("ItemsDB");
        Fill(itemsDB.AddComponent<ItemsDataBase>(), ReadFile("ItemsDB.json"));
        Host.RegisterResource("ItemsDB", itemsDB);

        SavingData save = ScriptableObject.CreateInstance<SavingData>();
        Fill(save, ReadFile("Save.json"));
        Host.RegisterResource("Save", save);
    }

    /// <summary>
    /// The nodes of one NPC's dialogue, from StreamingAssets/DialoguesData/&lt;name&gt;_0.xml,
    /// &lt;name&gt;_1.xml and so on (NPC.Nodes, picked by NPC.dialogueIndex).
    /// </summary>
    public static DialogueNode[] LoadDialogue(string name)
    {
        List<DialogueNode> nodes = new List<DialogueNode>();
        while (File.Exists(Application.streamingAssetsPath + "/DialoguesData/" + name + "_" + nodes.Count + ".xml"))
        {
            nodes.Add(DialogueNode.Load(name + "_" + nodes.Count + ".xml"));
        }
        return nodes.ToArray();
    }

    static List<T> LoadList<T>(string file) where T : ScriptableObject
    {
        List<T> list = new List<T>();
        foreach (string json in SplitArray(ReadFile(file)))
        {
            T asset = ScriptableObject.CreateInstance<T>();
            string path = JsonUtility.FromJson<Entry>(json).asset;
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            SO_Item item = asset as SO_Item;
            if (item != null)
            {
                item.savingObjectPath = path;
                Apply(item, new string[] { "dropObj=Drop/_DropItem" });
            }
            ItemEffect effect = asset as ItemEffect;
            if (effect != null)
            {
                effect.path = path;
            }
            Fill(asset, json);
            Host.RegisterResource(path, asset);
            list.Add(asset);
        }
        return list;
    }

    static void Fill(UnityEngine.Object target, string json)
    {
        JsonUtility.FromJsonOverwrite(json, target);
        Apply(target, JsonUtility.FromJson<Entry>(json).set);
        SetDefaults(target);
    }

    static string ReadFile(string file)
    {
        return File.ReadAllText(Path.Combine(Path.Combine(Path.Combine(AppContext.BaseDirectory, "Resources"), "Data"), file), Encoding.UTF8);
    }

    /// <summary>
    /// The objects of a top-level JSON array, as text.
    /// </summary>
    static List<string> SplitArray(string json)
    {
        List<string> objects = new List<string>();
        int depth = 0, start = 0;
        bool inString = false;
        for (int i = 0; i < json.Length; i++)
        {
            char ch = json[i];
            if (inString)
            {
                if (ch == '\\')
                {
                    i++;
                }
                else if (ch == '"')
                {
                    inString = false;
                }
            }
            else if (ch == '"')
            {
                inString = true;
            }
            else if (ch == '{')
            {
                if (depth == 0)
                {
                    start = i;
                }
                depth++;
            }
            else if (ch == '}')
            {
                depth--;
                if (depth == 0)
                {
                    objects.Add(json.Substring(start, i - start + 1));
                }
            }
        }
        return objects;
    }

    static void Apply(object target, string[] set)
    {
        if (set == null)
        {
            return;
        }
        foreach (string line in set)
        {
            int eq = line.IndexOf('=');
            FieldInfo field = FindField(target.GetType(), line.Substring(0, eq).Trim());
            field.SetValue(target, Parse(field.FieldType, line.Substring(eq + 1).Trim()));
        }
    }

    static object Parse(Type type, string value)
    {
        if (type.IsEnum)
        {
            return Enum.Parse(type, value);
        }
        if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
        {
            Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
            if (value.Length > 0)
            {
                foreach (string element in value.Split(','))
                {
                    list.Add(Parse(elementType, element.Trim()));
                }
            }
            if (!type.IsArray)
            {
                return list;
            }
            Array array = Array.CreateInstance(elementType, list.Count);
            list.CopyTo(array, 0);
            return array;
        }
        UnityEngine.Object asset = Resources.Load(value);
        if (asset == null)
        {
            throw new Exception("GameData: no resource \"" + value + "\" is registered");
        }
        return asset;
    }

    static FieldInfo FindField(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo field = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                return field;
            }
        }
        throw new Exception("GameData: " + type.Name + " has no field " + name);
    }

    /// <summary>
    /// What a saved Unity asset has where the data gives nothing: empty strings, arrays and lists
    /// instead of null, and the placeholder for every sprite.
    /// </summary>
    static void SetDefaults(object target)
    {
        for (Type t = target.GetType(); t != typeof(ScriptableObject) && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                if ((!field.IsPublic && !field.IsDefined(typeof(SerializeField), false)) || field.IsNotSerialized || field.GetValue(target) != null)
                {
                    continue;
                }
                Type type = field.FieldType;
                if (type == typeof(string))
                {
                    field.SetValue(target, string.Empty);
                }
                else if (type == typeof(Sprite))
                {
                    field.SetValue(target, blankSprite);
                }
                else if (type.IsArray)
                {
                    field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    field.SetValue(target, Activator.CreateInstance(type));
                }
            }
        }
    }
}
