/*
 * A scripting plugin for VaM that runs only on web-browser atoms. It keeps an HTML string that is
 * saved with the scene and pushes it into the atom's embedded browser. Any change to that string
 * goes through CallbackUpdateHtml_p67, which refreshes the length readout and broadcasts a
 * GALNETRABrowserLoadHtml message on the atom's GameObject. The GALNETRABrowser* handlers receive
 * such broadcasts: each reads an atom uid from a string dictionary, finds that atom's Browser
 * under reParentObject, and returns quietly if either is missing. Script results and
 * JavaScript-registered functions are routed back by broadcasting on the atom with uid
 * "CoreControl".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;

namespace GALNETRA
{
	public class VamWidgetController : MVRScript
	{

		private bool sceneLoaded = false;
		/// <summary>
		/// Holds the single entry "htmltext"; Init sets every entry to full store type and
		/// registers it, so the HTML is saved and restored with the scene.
		/// </summary>
		private Dictionary<string, JSONStorableBool> enableFeatures_p67 = new Dictionary<string, JSONStorableBool>();
		private Dictionary<string, JSONStorableString> strings_p67 = new Dictionary<string, JSONStorableString>();
		private Dictionary<string, UIDynamicButton> buttons_p67 = new Dictionary<string, UIDynamicButton>();
		private Dictionary<string, JSONStorableFloat> sliders_p67 = new Dictionary<string, JSONStorableFloat>();
		/// <summary>
		/// Keyed by title id, so creating a title with an id already present reuses its storable
		/// instead of adding a new one.
		/// </summary>
		private Dictionary<string, JSONStorableString> titles = new Dictionary<string, JSONStorableString>();

		private void GALNETRABrowserDebug(string s)
		{
			SuperController.LogMessage("received: " + s);
		}
 
		private void GALNETRABrowserShowDevTools(Dictionary<string, string> input)
		{
			// The dictionary indexer throws KeyNotFoundException if "atomid" or "enabled" is
			// absent, and the same holds for the required keys of the other handlers.
			string atomuid = input["atomid"];
			// Only the exact lowercase string "true" opens DevTools; any other value, such as
			// "True", passes false.
			bool enabled = input["enabled"] == "true";

			Atom a = SuperController.singleton.GetAtomByUid(atomuid);
			if(a == null) return;

			Browser b = a.reParentObject.GetComponentInChildren<Browser>();
			if(b == null) return;

			b.ShowDevTools(enabled);
		}
		private void GALNETRABrowserPressKey(Dictionary<string, string> input)
		{
			string atomuid = input["atomid"];
			int keycode = 0;
			// If "key" is not an integer, TryParse leaves 0, and the cast yields KeyCode.None.
			int.TryParse(input["key"], out keycode);
			KeyCode key = (KeyCode)keycode;

			Atom a = SuperController.singleton.GetAtomByUid(atomuid);
			if(a == null) return;

			Browser b = a.reParentObject.GetComponentInChildren<Browser>();
			if(b == null) return;

			b.PressKey(key, KeyAction.PressAndRelease);
		}

		private void GALNETRABrowserSend(Dictionary<string, string> input)
		{
			string atomuid = input["atomid"];
			string data = input["data"];

			Atom a = SuperController.singleton.GetAtomByUid(atomuid);
			if(a == null) return;

			Browser b = a.reParentObject.GetComponentInChildren<Browser>();
			if(b == null) return;

			// Only the presence of a "response" key matters, not its value; without it the script
			// result is discarded.
			if(!input.ContainsKey("response"))
			{
				b.EvalJS(data, "scripted command").Done();
			}
			else
			{
				// Then runs after the script's promise resolves and hands the returned value to
				// GALNETRABrowserRespond.
				b.EvalJS(data, "scripted command").Then(ret =>
				{
					GALNETRABrowserRespond(ret);
				}).Done();
			}
		}

		private void GALNETRABrowserRespond(JSONNode ret)
		{
			// The script's result is cast to a string and parsed as JSON; its "callback" field
			// names the method to broadcast, and the whole parsed object is passed as the
			// argument.
			var j = SimpleJSON.JSON.Parse((string)ret);
			if(j["callback"] == null) return;

			Atom a = SuperController.singleton.GetAtomByUid("CoreControl");
			a.gameObject.BroadcastMessage(j["callback"], j);
		}

		private void GALNETRARegisterCallback(Dictionary<string, string> input)
		{
			string atomuid = input["atomid"];
			string callbackName = input["callback"];

			Atom a = SuperController.singleton.GetAtomByUid(atomuid);
			if(a == null) return;
			Browser b = a.reParentObject.GetComponentInChildren<Browser>();
			if(b == null) return;

			// Exposes callbackName to page JavaScript; the page calls it with two arguments, a
			// message name and a value, so name("OnScore", "5") broadcasts OnScore with "5" on
			// CoreControl.
			b.RegisterFunction(callbackName, delegate (JSONNode args)
			{
				Atom coreControl = SuperController.singleton.GetAtomByUid("CoreControl");
				coreControl.gameObject.BroadcastMessage(args[0].Value.ToString(), args[1].Value.ToString());
			});
		}

		private void GALNETRABrowserLoadHtml(Dictionary<string, string> input)
		{
			string atomuid = input["atomid"];
			string html = input["html"];

			Atom a = SuperController.singleton.GetAtomByUid(atomuid);
			if(a == null) return;

			Browser b = a.reParentObject.GetComponentInChildren<Browser>();
			if(b == null) return;

			b.LoadHTML(html);
		}

		private void GALNETRABrowserPointer(Dictionary<string, string> input)
		{
			string atomuid = input["atomid"];
			// Enum.Parse is case-sensitive and throws ArgumentException for a name not in
			// CursorType, before any atom lookup happens.
			BrowserNative.CursorType pointer = (BrowserNative.CursorType)System.Enum.Parse(typeof(BrowserNative.CursorType), input["pointer"]);

			Atom a = SuperController.singleton.GetAtomByUid(atomuid);
			if(a == null) return;

			Browser b = a.reParentObject.GetComponentInChildren<Browser>();
			if(b == null) return;

			b.UIHandler.BrowserCursor.SetActiveCursor(pointer);
		}

		private void GALNETRABrowserHasMouse(Dictionary<string, string> input)
		{
			string atomuid = input["atomid"];
			// As with DevTools, only the exact string "true" sets HasMouse.
			bool hasmouse = input["hasmouse"] == "true";

			Atom a = SuperController.singleton.GetAtomByUid(atomuid);
			if(a == null) return;
			Browser b = a.reParentObject.GetComponentInChildren<Browser>();
			if(b == null) return;

			b.UIHandler.BrowserCursor.HasMouse = hasmouse;
		}


		/////////////////////////////
		// VAM
		/////////////////////////////

		public override void Init()
		{
			// On any other atom type Init returns immediately, so no buttons, storables or timers
			// are created; Start repeats the check.
			if(!AllowedAtom()) return;

			CreateTitle_p67("titlepluginname", "VAM WIDGETS v1", 40, false);

			CreateTitle_p67("patreon", "help me do more cool vam stuff if you like this! ❤️ patreon.example/widgetmaker", 20,true);

			buttons_p67.Add("copy",CreateButton("Copy HTML code", false));
			buttons_p67["copy"].button.onClick.AddListener(() => ActionCopy());

			buttons_p67.Add("paste",CreateButton("Paste HTML code", false));
			buttons_p67["paste"].button.onClick.AddListener(() => ActionPaste());

			buttons_p67.Add("reload",CreateButton("Reload HTML code", false));
			buttons_p67["reload"].button.onClick.AddListener(() => ActionReload());

			buttons_p67.Add("clear",CreateButton("Clear Page", false));
			buttons_p67["clear"].button.onClick.AddListener(() => ActionClear());

			buttons_p67.Add("devtools",CreateButton("DevTools", false));
			buttons_p67["devtools"].button.onClick.AddListener(() => ActionDevtools());


			// Starts with the built-in default page; the callback runs on every change of the
			// value, including paste and clear.
			strings_p67.Add("htmltext", new JSONStorableString("HTML", GetDefaultEmpty(), CallbackUpdateHtml_p67));

			JSONStorableString htmllengthString = new JSONStorableString("Length", GetHtmllengthString());
			// htmllengthField must be assigned before the HTML value changes, because
			// UpdateHtmllengthText writes to it.
			htmllengthField = base.CreateTextField(htmllengthString, true);
			htmllengthField.UItext.supportRichText = true;
			htmllengthField.backgroundColor = new Color(0.42f, 0.03f, 0.51f, 0.7f);
			htmllengthField.textColor = new Color(1, 1, 1, .9f);
			htmllengthField.height = 700;




			// Only the stored values are changed, not the dictionary itself, so indexing by key
			// inside the loop is valid.
			foreach (KeyValuePair<string, JSONStorableString> str in strings_p67)
			{
				strings_p67[str.Key].storeType = JSONStorableParam.StoreType.Full;
				RegisterString(strings_p67[str.Key]);
			}

			// Three timers start after one second, firing every second, 30 times a second, and 5
			// times a second; OnDestroy cancels them.
			InvokeRepeating("UpdateSecond", 1f, 1f);
			InvokeRepeating("UpdateConstant", 1f, 1f / 30f);
			InvokeRepeating("UpdateConstant5", 1f, .2f);

			// Paired with the removal in OnDestroy, so a destroyed plugin is not called on later
			// scene loads.
			SuperController.singleton.onSceneLoadedHandlers += OnSceneLoaded;
		}

		private UIDynamic CreateSpacer_p67(MVRScript script, float height, bool rightSide)
		{
			UIDynamic spacer = script.CreateSpacer(rightSide);
			spacer.height = height;
			return spacer;
		}
		/// <summary>
		/// Adds a spacer of the given height after the title, on the same side.
		/// </summary>
		private void CreateTitle_p67(string id, string text, int fontsize, bool right, int spacing)
		{
			CreateTitle_p67(id, text, fontsize, right);
			CreateSpacer_p67(this, spacing, right);
		}

		//for text that needs to change in realtime and/or has more styling
		private void CreateTitle_p67(string id, string text, int fontsize, bool right)
		{
			// For id "x", text "Hi" and size 20, the stored markup is
			// "\n<size=20><b>Hi</b></size>".
			if (!titles.ContainsKey(id))
				titles.Add(id, new JSONStorableString("title " + id, "\n<size=" + fontsize + "><b>" + text + "</b></size>"));

			UIDynamicTextField title = base.CreateTextField(titles[id], right);
			title.UItext.supportRichText = true;
			title.backgroundColor = new Color(0f, 0f, 0f, 0f);
			title.textColor = new Color(0.42f, 0.03f, 0.51f, 1f);
			title.height = 100;
			// Bottom-aligned text sits just above whatever follows, on the left or right column as
			// chosen.
			title.UItext.alignment = right?TextAnchor.LowerRight:TextAnchor.LowerLeft;
		}

		private void Start()
		{

			if(!AllowedAtom()) return;

			// Pushes the current stored HTML into the browser once the component starts, after
			// Init has registered the string.
			ActionReload();

			var initScriptArgs = new Dictionary<string, string>()
			{
				{ "atomid", containingAtom.name },
				{ "enabled", "true" },
			};
		}



		private void Update()
		{
	
		}

		void FixedUpdate()
		{
		}

		void UpdateSecond()
		{
			if (IsDisabled())
			{
				return;
			}

	
		}

		void UpdateConstant()
		{
			if (IsDisabled())
			{
				return;
			}
		}

		void UpdateConstant5()
		{
			if (IsDisabled())
			{
				return;
			}

			
		}

		void OnDestroy()
		{
			// Stops all InvokeRepeating timers started in Init.
			CancelInvoke();
			SuperController.singleton.onSceneLoadedHandlers -= OnSceneLoaded;
		}

		void OnSceneLoaded()
		{
			sceneLoaded = true;
		}

		bool IsDisabled()
		{
			// enabledJSON is the MVRScript enabled toggle; while it is off the timer methods
			// return at once.
			if (!enabledJSON.val)
			{
				return true;
			}
			return false;
		}

		bool AllowedAtom(){
			// Exact, case-sensitive matches on the atom type name.
			if (containingAtom.type == "WebBrowser") return true;
			if (containingAtom.type == "WebPanel") return true;
			if (containingAtom.type == "WebPanelEmissive") return true;
			return false;
		}















		//GUI STUFF
		void CallbackUpdateHtml_p67(string html)
		{

			UpdateHtmllengthText();
			var loadHtmlArgs = new Dictionary<string, string>()
			{
				{ "atomid", containingAtom.name },
				{ "html", html }
			};


			// BroadcastMessage reaches every script on the atom's GameObject and its children,
			// including this plugin's own GALNETRABrowserLoadHtml.
			containingAtom.gameObject.BroadcastMessage("GALNETRABrowserLoadHtml", loadHtmlArgs);


		}

		UIDynamicTextField htmllengthField;
		void UpdateHtmllengthText()
		{
			htmllengthField.text = GetHtmllengthString();
		}

		string GetHtmllengthString()
		{
			// Upper bounds are exclusive: 1,000 characters counts as "quick loading", 12,000 stays
			// green, and 150,000 shows "very slow loading" in #FF4500.
			int length = strings_p67["htmltext"].val.Length;
			string status;
			string color;

			if (length < 1000)
			{
				status = "very quick loading";
				color = "#7CFC00";
			}
			else if (length < 15000)
			{
				status = "quick loading";
				color = "#7CFC00";
			}
			else if (length < 30000)
			{
				status = "slightly slow loading";
				color = "#FFFF33";
			}
			else if (length < 100000)
			{
				status = "slow loading";
				color = "#FF8C00";
			}
			else if (length < 200000)
			{
				status = "very slow loading";
				color = "#FF4500";
			}
			else
			{
				status = "extremely slow loading";
				color = "#DC143C";
			}

			return "\ncode length: <b><color=" + color + ">" + length + "</color></b> characters "
				+ "\nstatus: <b><color=" + color + ">" + status + "</color></b> "
				+ "\n\n---\n\n"
				+ "I recommend keeping the code shorter than 100k characters, ideally around <color=#7CFC00>10k</color>. Long code will make saving & loading the atom very slow.  "
				+ "\n\nIf you edit code directly in the DevTools, make sure to copy it and hit <color=#7CFC00>PASTE</color> in the plugin for it to be saved in the plugin. Changes in DevTools <color=red>do not autosave!</color> "
				+ "\n\nTo copy the code from DevTools, right click on <html> in the Elements tab, and pick Copy > Copy Outer Html.";
		}

		string GetDefaultEmpty()
		{
			return "<html><head></head><body style=\"font-family:Trebuchet MS;width:100vw;height:100vh;overflow:hidden;background:#333;text-align:center;margin:0px;padding:0px;;\"> <div style=\"box-shadow: inset 0px 0px 0px 5vh #fff;box-sizing:border-box;position:absolute;width:100%;height:100%;left:0;top:0;\"> <h1 style=\";position:absolute;left:50%;top:50%;transform:translate(-50%,-50%);font-size:10vh;width:100%;;color:#fff;margin:0px;\">VAM Widgets</h1> <span style=\"font-weight:bold;position:absolute;bottom:6vh;width:100%;right:6vh;text-align:right;font-size:5vh;color:#CCC\">v1</span></div></body></html>";
		}



  




		void ActionPaste()
		{
			// Setting val fires CallbackUpdateHtml_p67, so a paste reloads the browser and updates
			// the length text.
			strings_p67["htmltext"].val = GUIUtility.systemCopyBuffer;
		}
		void ActionReload()
		{
			// Calls the callback directly, so the browser reloads the stored HTML even though the
			// value itself is unchanged.
			CallbackUpdateHtml_p67(strings_p67["htmltext"].val);
		}
		void ActionCopy()
		{
			// Copies to the OS clipboard, the same buffer that Paste reads.
			GUIUtility.systemCopyBuffer = strings_p67["htmltext"].val;
		}
		void ActionClear()
		{
			// Goes through the same callback path as Paste, reloading the default page.
			strings_p67["htmltext"].val = GetDefaultEmpty();
		}
		void ActionDebug1()
		{
			var pointerArgs = new Dictionary<string, string>()
			{
				{ "atomid", containingAtom.name },
				{ "pointer", "None" }
			};
			// Asks the browser cursor to show the None cursor type through the pointer handler.
			containingAtom.gameObject.BroadcastMessage("GALNETRABrowserPointer", pointerArgs);
		}
		void ActionDevtools()
		{
			var devtoolsArgs = new Dictionary<string, string>()
			{
				{ "atomid", containingAtom.name },
				{ "enabled", "true" }
			};
			// Always sends "true", so this button can only open DevTools.
			containingAtom.gameObject.BroadcastMessage("GALNETRABrowserShowDevTools", devtoolsArgs);
		}
	}
}
