// The host's part of VaM that the host program and the tests share: the scene and its atoms,
// plugins added to an atom, and frames.
using System;
using System.Linq;
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;

public static class VamHost
{
    public static void NewScene()
    {
        GameObject.all.Clear();
        SuperController.singleton = new SuperController();
    }

    public static Atom AddAtom(string type, string uid)
    {
        Atom atom = new GameObject(uid).AddComponent<Atom>();
        atom.type = type;
        atom.reParentObject = Child(atom.gameObject.transform, "reParentObject");
        if (type == "WebBrowser" || type == "WebPanel" || type == "WebPanelEmissive")
        {
            Child(atom.reParentObject, "Browser").gameObject.AddComponent<Browser>();
        }
        return atom;
    }

    static Transform Child(Transform parent, string name)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent);
        return t;
    }

    public static MVRScript AddPlugin(Atom atom, Type pluginType)
    {
        MVRScript plugin = (MVRScript)atom.gameObject.AddComponent(pluginType);
        plugin.containingAtom = atom;
        plugin.Init();
        return plugin;
    }

    // Start where it hasn't run, Update, FixedUpdate, then the InvokeRepeating calls that came due.
    public static void RunFrame()
    {
        Time.frameCount++;
        MonoBehaviour[] behaviours = GameObject.all.SelectMany(g => g.GetComponents<MonoBehaviour>()).ToArray();
        foreach (MonoBehaviour mb in behaviours.Where(b => !b.started))
        {
            mb.started = true;
            mb.Receive("Start", null);
        }
        foreach (MonoBehaviour mb in behaviours) mb.Receive("Update", null);
        // Unity runs FixedUpdate before Update and zero or more times per frame as time allows;
        // here each frame runs Update, then exactly one FixedUpdate.
        foreach (MonoBehaviour mb in behaviours) mb.Receive("FixedUpdate", null);
        foreach (MonoBehaviour mb in behaviours)
        {
            foreach (MonoBehaviour.Repeating r in mb.repeating.Where(r => r.next <= Time.time).ToList())
            {
                r.next += r.rate;
                mb.Receive(r.method, null);
            }
        }
        Time.time += Time.fixedDeltaTime;
    }
}
