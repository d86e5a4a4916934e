using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A persistent listener of a button inside a prefab, as the inspector stores it: the target
/// component, the method's name and its argument. Being serialized fields, they are copied with
/// the prefab by Instantiate, the target becoming the copy's own component; the listener is added
/// to the button when the copy wakes.
/// </summary>
public class PersistentCall : MonoBehaviour {

    public enum ArgumentType { Void, Int, Bool }

    public Button button;
    public MonoBehaviour target;
    public string method;
    public ArgumentType argumentType;
    public int intArgument;
    public bool boolArgument;

    void Awake() {
        button.onClick.AddListener(Call);
    }

    void Call() {
        if (!target) {
            return;
        }
        object[] args;
        switch (argumentType) {
            case ArgumentType.Int:
                args = new object[] { intArgument };
                break;
            case ArgumentType.Bool:
                args = new object[] { boolArgument };
                break;
            default:
                args = new object[0];
                break;
        }
        foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)) {
            if (m.Name == method && m.GetParameters().Length == args.Length) {
                m.Invoke(target, args);
                return;
            }
        }
        Debug.LogError("PersistentCall: " + target.GetType().Name + " has no method " + method);
    }
}
