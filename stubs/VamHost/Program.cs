// Stand-in for VaM, the host program: a scene with the CoreControl atom, driven by commands on
// standard input, one a line; it prints every log line and every message that reaches CoreControl.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using GALNETRA;
using UnityEngine;
using Valve.VR;
using ZenFulcrum.EmbeddedBrowser;

SuperController.onLog = Console.WriteLine;
VamHost.NewScene();
VamHost.AddAtom("CoreControl", "CoreControl").gameObject.messageReached =
    (name, arg) => Console.WriteLine("CoreControl got " + name + " " + (arg is Dictionary<string, string> d ? JsonSerializer.Serialize(d) : arg));

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (w.Length == 0) continue;
    try
    {
        Run(w, line);
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e.Message);
    }
}

// The words from the n-th on, as they were typed.
static string Rest(string line, int n) => line.Trim().Split(' ', n + 1, StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(n);

static Atom AtomOf(string uid) => SuperController.singleton.GetAtomByUid(uid) ?? throw new ArgumentException("no atom " + uid);

static IEnumerable<UIDynamic> Ui(string uid) => AtomOf(uid).gameObject.GetComponents<MVRScript>().SelectMany(p => p.ui);

static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

static SteamVR_Input_Sources Hand(string s) => s == "left" ? SteamVR_Input_Sources.LeftHand
    : s == "right" ? SteamVR_Input_Sources.RightHand : throw new ArgumentException("left or right, not " + s);

static void Run(string[] w, string line)
{
    SuperController sc = SuperController.singleton;
    switch (w[0] + "/" + (w.Length - 1))
    {
        case "atom/2":
            VamHost.AddAtom(w[1], w[2]);
            break;
        case "plugin/2":
            Type type = typeof(ExtraLibraries).Assembly.GetType("GALNETRA." + w[2]);
            if (type == null || !type.IsSubclassOf(typeof(MVRScript))) throw new ArgumentException("no plugin " + w[2]);
            VamHost.AddPlugin(AtomOf(w[1]), type);
            break;
        case "frame/0":
        case "frame/1":
            // VaM advances frames on its own; here time and frameCount stand still between
            // commands, so Update, FixedUpdate and due InvokeRepeating calls run only on a frame
            // command.
            for (int i = w.Length > 1 ? int.Parse(w[1]) : 1; i > 0; i--) VamHost.RunFrame();
            break;
        case "ui/1":
            foreach (UIDynamic e in Ui(w[1]))
            {
                if (e is UIDynamicTextField f) Console.WriteLine(f.text);
                if (e is UIDynamicButton b) Console.WriteLine("[" + b.label + "]");
            }
            break;
        case var c when c.StartsWith("click/") && w.Length > 2:
            string label = Rest(line, 2);
            UIDynamicButton button = Ui(w[1]).OfType<UIDynamicButton>().FirstOrDefault(b => b.label == label);
            (button ?? throw new ArgumentException("no button " + label)).button.onClick.Invoke();
            break;
        case "clipboard/0":
            Console.WriteLine(GUIUtility.systemCopyBuffer);
            break;
        case var c when c.StartsWith("clipboard/"):
            GUIUtility.systemCopyBuffer = Rest(line, 1);
            break;
        case var c when c.StartsWith("send/") && w.Length > 2:
            string a = Rest(line, 3);
            object arg = a == null ? null : a.StartsWith("{") ? JsonSerializer.Deserialize<Dictionary<string, string>>(a)
                : a == "true" || a == "false" ? a == "true" : a;
            AtomOf(w[1]).gameObject.BroadcastMessage(w[2], arg);
            break;
        case "vr/1":
            if (w[1] != "ovr" && w[1] != "openvr" && w[1] != "none") throw new ArgumentException("ovr, openvr or none");
            // VaM sets these from the headset it finds; here the command sets them, and none
            // clears both.
            sc.isOVR = w[1] == "ovr";
            sc.isOpenVR = w[1] == "openvr";
            break;
        case "press/2":
        case "release/2":
            SteamVR_Action_Boolean act = typeof(SteamVR_Actions).GetField(w[1])?.GetValue(null) as SteamVR_Action_Boolean
                ?? throw new ArgumentException("no action " + w[1]);
            if (w[0] == "press") act.Press(Hand(w[2]));
            else act.Release(Hand(w[2]));
            break;
        case "move/4":
            sc.freeNavigateVector = new Vector4(Number(w[1]), Number(w[2]), Number(w[3]), Number(w[4]));
            break;
        case "browser/1":
            Browser br = AtomOf(w[1]).reParentObject.GetComponentInChildren<Browser>() ?? throw new ArgumentException("no browser on " + w[1]);
            Console.WriteLine("html: " + br.html);
            Console.WriteLine("devtools: " + br.devToolsShown);
            Console.WriteLine("keys: " + string.Join(", ", br.keysPressed));
            Console.WriteLine("cursor: " + br.UIHandler.BrowserCursor.activeCursor + ", has mouse: " + br.UIHandler.BrowserCursor.HasMouse);
            break;
        case "haptics/0":
            Console.WriteLine("left oculus: " + string.Join(" ", OVRHaptics.LeftChannel.played));
            Console.WriteLine("right oculus: " + string.Join(" ", OVRHaptics.RightChannel.played));
            Dictionary<SteamVR_Input_Sources, float[]> pulses = SteamVR_Input.GetAction<SteamVR_Action_Vibration>("Haptic").lastPulse;
            foreach (SteamVR_Input_Sources hand in pulses.Keys)
            {
                float[] p = pulses[hand];
                Console.WriteLine(hand + " steamvr: duration " + p[1] + ", frequency " + p[2] + ", amplitude " + p[3]);
            }
            break;
        case "hierarchy/0":
            Console.Write(new SceneHierarchyHTMLGenerator().GenerateSceneHierarchyHTML());
            break;
        case "morph/3":
            Console.WriteLine(new AeMorph_p67(w[1], Number(w[2]), Number(w[3])).GetRandomValue_p67());
            break;
        default:
            throw new ArgumentException("unknown command or wrong arguments: " + line.Trim());
    }
}
