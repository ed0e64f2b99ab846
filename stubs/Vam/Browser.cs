// Stand-in for the embedded browser (ZenFulcrum.EmbeddedBrowser): no page is rendered; it keeps
// what it is told, and its script runs on Jint.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jint;
using Jint.Native;
using Jint.Runtime.Interop;
using UnityEngine;

namespace ZenFulcrum.EmbeddedBrowser
{
    public enum KeyAction { Press, Release, PressAndRelease }

    public delegate void JSFunction(JSONNode args);

    public class BrowserNative
    {
        public enum CursorType { Pointer, Cross, Hand, IBeam, Wait, Help, None }
    }

    public class BrowserCursor
    {
        public BrowserNative.CursorType activeCursor;
        public bool HasMouse;

        public void SetActiveCursor(BrowserNative.CursorType type) => activeCursor = type;
    }

    public class BrowserUI
    {
        public readonly BrowserCursor BrowserCursor = new BrowserCursor();
    }

    public class Browser : MonoBehaviour
    {
        readonly Engine engine = new Engine();
        public readonly BrowserUI UIHandler = new BrowserUI();
        public string html;
        public bool devToolsShown;
        public readonly List<string> keysPressed = new List<string>();

        public void LoadHTML(string html) => this.html = html;

        public void ShowDevTools(bool show = true) => devToolsShown = show;

        public void PressKey(KeyCode key, KeyAction action = KeyAction.PressAndRelease) => keysPressed.Add(key + " " + action);

        // The page can call name(...); the arguments reach the callback as a list.
        public void RegisterFunction(string name, JSFunction callback)
        {
            engine.SetValue(name, new ClrFunction(engine, name, (self, args) =>
            {
                callback(new JSONNode(args.Select(a => a.ToObject()).ToArray()));
                return JsValue.Undefined;
            }));
        }

        /// <summary>
        /// Jint evaluates the script synchronously here, so the promise is already settled when
        /// EvalJS returns and a script error waits inside it; the embedded browser evaluates in the
        /// page and settles the promise later.
        /// </summary>
        public Promise<JSONNode> EvalJS(string script, string scriptURL = "scripted command")
        {
            try
            {
                return new Promise<JSONNode>(new JSONNode(engine.Evaluate(script, scriptURL).ToObject()), null);
            }
            catch (Exception e)
            {
                return new Promise<JSONNode>(null, e);
            }
        }
    }

    // Settled at once: resolved with a value, or rejected with an error that Done() throws.
    public class Promise<T>
    {
        readonly T value;
        readonly Exception error;

        public Promise(T value, Exception error) { this.value = value; this.error = error; }

        public Promise<T> Then(Action<T> onResolved)
        {
            if (error == null) onResolved(value);
            return this;
        }

        public void Done()
        {
            if (error != null) throw error;
        }
    }

    public class JSONNode
    {
        public readonly object Value;

        public JSONNode(object value) { Value = value; }

        public JSONNode this[int index] => new JSONNode(((IList)Value)[index]);

        public static implicit operator string(JSONNode n) => n.Value as string;
    }
}
