/*
 * Tests a VamWidgetController plugin attached to a WebPanel atom named "Panel1", built on a fresh
 * scene from HostTest. Tests drive the plugin through its UI buttons, the clipboard and broadcast
 * messages whose dictionaries carry an "atomid". They then check the panel's Browser, the last UI
 * text field, the log and the messages CoreControl received. The stored page appears in the
 * browser only after VamHost.RunFrame, so tests needing it run a frame first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using ZenFulcrum.EmbeddedBrowser;

namespace GALNETRA.Tests
{
    public class VamWidgetControllerTests : HostTest
    {
        readonly Atom panel;
        readonly MVRScript plugin;
        readonly Browser browser;

        public VamWidgetControllerTests()
        {
            panel = VamHost.AddAtom("WebPanel", "Panel1");
            browser = panel.reParentObject.GetComponentInChildren<Browser>();
            plugin = VamHost.AddPlugin(panel, typeof(VamWidgetController));
        }

        /// <summary>
        /// The last text field holds the coloured page length and a loading status, as the first
        /// test shows.
        /// </summary>
        string LengthField => plugin.ui.OfType<UIDynamicTextField>().Last().text;

        /// <summary>
        /// Single throws when no button or more than one button has the label, so a renamed or
        /// duplicated button fails the test.
        /// </summary>
        void Click(string label) => plugin.ui.OfType<UIDynamicButton>().Single(b => b.label == label).button.onClick.Invoke();

        void Send(string message, Dictionary<string, string> args) => panel.gameObject.BroadcastMessage(message, args);

        /// <summary>
        /// The default atomid matches the panel added in the constructor, so messages built without
        /// an atomid target this panel's browser.
        /// </summary>
        static Dictionary<string, string> Args(string key, string value, string atomid = "Panel1") =>
            new Dictionary<string, string> { ["atomid"] = atomid, [key] = value };

        [Fact]
        public void Ui_ShowsTitleSupportLineButtonsAndLength()
        {
            VamHost.RunFrame();
            string[] texts = plugin.ui.OfType<UIDynamicTextField>().Select(t => t.text).ToArray();

            Assert.Contains("VAM WIDGETS v1", texts[0]);
            Assert.Contains("help me do more cool vam stuff", texts[1]);
            Assert.Equal(new[] { "Copy HTML code", "Paste HTML code", "Reload HTML code", "Clear Page", "DevTools" },
                plugin.ui.OfType<UIDynamicButton>().Select(b => b.label));
            Assert.Contains("<color=#7CFC00>" + browser.html.Length + "</color>", LengthField);
            Assert.Contains("very quick loading", LengthField);
        }

        [Fact]
        public void Ui_OnAnotherAtomType_IsEmpty()
        {
            MVRScript other = VamHost.AddPlugin(VamHost.AddAtom("Person", "Person1"), typeof(VamWidgetController));
            VamHost.RunFrame();

            // On a non-WebPanel atom the plugin builds no UI and logs nothing, even after a frame.
            Assert.Empty(other.ui);
            Assert.Empty(log);
        }

        [Fact]
        public void StoredHtml_IsLoadedAtStart()
        {
            // The page is still null before the first frame, which shows that loading waits for
            // RunFrame.
            Assert.Null(browser.html);
            VamHost.RunFrame();

            Assert.Contains(">VAM Widgets</h1>", browser.html);
        }

        [Fact]
        public void Buttons_CopyPasteReloadClearAndDevTools()
        {
            VamHost.RunFrame();
            string defaultHtml = browser.html;
            GUIUtility.systemCopyBuffer = "<h1>Score board</h1>";
            Click("Paste HTML code");
            Assert.Equal("<h1>Score board</h1>", browser.html);
            // "<h1>Score board</h1>" is 4 + 11 + 5 = 20 characters, hence the length shown.
            Assert.Contains(">20</color>", LengthField);

            // Another page is loaded by message, yet Reload brings back the pasted one. Reload
            // therefore uses the stored copy, not the browser's current page.
            Send("GALNETRABrowserLoadHtml", Args("html", "<p>other</p>"));
            Click("Reload HTML code");
            Assert.Equal("<h1>Score board</h1>", browser.html);

            // After Clear Page the browser holds the default page seen at start, and Copy puts
            // that same text on the clipboard.
            Click("Clear Page");
            Click("Copy HTML code");
            Assert.Equal(defaultHtml, browser.html);
            Assert.Equal(defaultHtml, GUIUtility.systemCopyBuffer);

            Click("DevTools");
            Assert.True(browser.devToolsShown);
        }

        [Theory]
        [InlineData(999, "very quick loading")]
        [InlineData(1000, ">quick loading")]
        [InlineData(200001, "extremely slow loading")]
        public void LengthStatus_AtTheThresholdsEdges(int length, string status)
        {
            GUIUtility.systemCopyBuffer = new string('x', length);
            Click("Paste HTML code");

            Assert.Contains(status, LengthField);
        }

        [Fact]
        public void BrowserMessages_ReachTheAtomsBrowser()
        {
            Send("GALNETRABrowserShowDevTools", Args("enabled", "true"));
            // Key code 13 is pressed as Return, press and release together.
            Send("GALNETRABrowserPressKey", Args("key", "13"));
            Send("GALNETRABrowserPointer", Args("pointer", "None"));
            Send("GALNETRABrowserHasMouse", Args("hasmouse", "true"));
            Send("GALNETRABrowserLoadHtml", Args("html", "<p>from another plugin</p>"));
            // The debug message takes a plain string rather than a dictionary, and is logged with
            // a "received: " prefix.
            panel.gameObject.BroadcastMessage("GALNETRABrowserDebug", "hello");

            Assert.True(browser.devToolsShown);
            Assert.Equal(new[] { "Return PressAndRelease" }, browser.keysPressed);
            Assert.Equal(BrowserNative.CursorType.None, browser.UIHandler.BrowserCursor.activeCursor);
            Assert.True(browser.UIHandler.BrowserCursor.HasMouse);
            Assert.Equal("<p>from another plugin</p>", browser.html);
            Assert.Equal(new[] { "received: hello" }, log);
        }

        [Fact]
        public void BrowserMessages_ForAnUnknownAtom_ChangeNothing()
        {
            // "Nobody" matches no atom, and every key any message reads is present. Nothing can
            // therefore fail merely for a missing key.
            var args = new Dictionary<string, string>
            {
                ["atomid"] = "Nobody", ["html"] = "x", ["enabled"] = "true", ["key"] = "13", ["pointer"] = "None",
                ["hasmouse"] = "true", ["data"] = "f('A', 'b')", ["callback"] = "f",
            };
            foreach (string m in new[] { "GALNETRABrowserShowDevTools", "GALNETRABrowserPressKey", "GALNETRABrowserPointer",
                "GALNETRABrowserHasMouse", "GALNETRABrowserLoadHtml", "GALNETRARegisterCallback", "GALNETRABrowserSend" })
            {
                Send(m, args);
            }

            Assert.Null(browser.html);
            Assert.False(browser.devToolsShown);
            Assert.Empty(browser.keysPressed);
            // Pointer and no mouse are the browser's starting state, so these checks show the
            // pointer and mouse messages were ignored.
            Assert.Equal(BrowserNative.CursorType.Pointer, browser.UIHandler.BrowserCursor.activeCursor);
            Assert.False(browser.UIHandler.BrowserCursor.HasMouse);
            Assert.Empty(log);
        }

        [Fact]
        public void Bridge_PageCallsAndResponsesReachCoreControl()
        {
            // After registering "toHost", a page call toHost(name, arg) reaches CoreControl as
            // "name arg". The page evaluates 'tile' + (6*7) to "tile42".
            Send("GALNETRARegisterCallback", Args("callback", "toHost"));
            Send("GALNETRABrowserSend", Args("data", "toHost('OnTap', 'tile' + (6*7))"));
            // With "response" set, the script's result is parsed. Its callback field names the
            // CoreControl message, and the whole JSON text is the argument.
            Dictionary<string, string> withResponse = Args("data", "JSON.stringify({callback:'OnScore', score: 6*7})");
            withResponse["response"] = "yes";
            Send("GALNETRABrowserSend", withResponse);

            Assert.Equal(new[] { "OnTap tile42", "OnScore {\"callback\":\"OnScore\",\"score\":42}" }, got);
        }

        [Fact]
        public void Bridge_ResponseWithoutCallback_SendsNothing()
        {
            // The result has no callback field, so nothing reaches CoreControl and nothing is
            // logged.
            Dictionary<string, string> withResponse = Args("data", "JSON.stringify({score: 42})");
            withResponse["response"] = "yes";
            Send("GALNETRABrowserSend", withResponse);

            Assert.Empty(got);
            Assert.Empty(log);
        }
    }
}
