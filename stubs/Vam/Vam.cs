// Stand-in for VaM's scripting API (MVRScript, SuperController, Atom, JSONStorable*, UIDynamic*):
// only the members that the plugins call. Log lines go to SuperController.onLog.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SuperController
{
    public static SuperController singleton;
    // The host's hook: where log lines go.
    public static Action<string> onLog;
    public bool isOVR;
    public bool isOpenVR;
    public object freeModeMoveAction;
    // What the controller's free-move input reads, set by the host.
    public Vector4 freeNavigateVector;
    public Action onSceneLoadedHandlers;

    public static void LogMessage(string s) => onLog?.Invoke(s);
    public static void LogError(string s) => onLog?.Invoke("Error: " + s);

    public Atom GetAtomByUid(string uid) => GameObject.all.SelectMany(g => g.GetComponents<Atom>()).FirstOrDefault(a => a.name == uid);

    public Vector4 GetFreeNavigateVector(object action, bool includeKeyboard) => freeNavigateVector;
}

public class Atom : MonoBehaviour
{
    public string type;
    public Transform reParentObject;
}

public class MVRScript : MonoBehaviour
{
    public Atom containingAtom;
    public JSONStorableBool enabledJSON = new JSONStorableBool("enabled", true);
    // What the plugin shows, in order, for the host.
    public readonly List<UIDynamic> ui = new List<UIDynamic>();

    public virtual void Init() { }

    public UIDynamicButton CreateButton(string label, bool rightSide = false) => Show(new UIDynamicButton { label = label });

    public UIDynamicTextField CreateTextField(JSONStorableString jss, bool rightSide = false) => Show(new UIDynamicTextField { text = jss.val });

    public UIDynamic CreateSpacer(bool rightSide = false) => Show(new UIDynamic());

    // VaM saves a registered param with the scene; this host saves no scenes.
    public void RegisterString(JSONStorableString jss) { }

    T Show<T>(T element) where T : UIDynamic
    {
        ui.Add(element);
        return element;
    }
}

public class JSONStorableParam
{
    public enum StoreType { Full }
    public string name;
    public StoreType storeType;
}

public class JSONStorableBool : JSONStorableParam
{
    public bool val;
    public JSONStorableBool(string paramName, bool startingValue) { name = paramName; val = startingValue; }
}

public class JSONStorableFloat : JSONStorableParam { }

public class JSONStorableString : JSONStorableParam
{
    string _val;
    readonly Action<string> setCallbackFunction;

    public JSONStorableString(string paramName, string startingValue, Action<string> callback = null)
    {
        name = paramName;
        _val = startingValue;
        setCallbackFunction = callback;
    }

    public string val
    {
        get => _val;
        set
        {
            _val = value;
            setCallbackFunction?.Invoke(value);
        }
    }
}

public class UIDynamic
{
    public float height;
}

public class UIDynamicButton : UIDynamic
{
    public readonly Button button = new Button();
    public string label;
}

public class UIDynamicTextField : UIDynamic
{
    public readonly Text UItext = new Text();
    public Color backgroundColor;
    public Color textColor;

    public string text
    {
        get => UItext.text;
        set => UItext.text = value;
    }
}
