// Stand-in for SteamVR's input (Valve.VR): the host presses and releases the boolean actions, and
// the "Haptic" vibration action keeps the last pulse per hand; no device.
using System.Collections.Generic;
using UnityEngine;

namespace Valve.VR
{
    public enum SteamVR_Input_Sources { Any, LeftHand, RightHand }

    public class SteamVR_Action_Boolean
    {
        readonly Dictionary<SteamVR_Input_Sources, int> downFrame = new Dictionary<SteamVR_Input_Sources, int>();
        readonly Dictionary<SteamVR_Input_Sources, int> upFrame = new Dictionary<SteamVR_Input_Sources, int>();

        // The host's part: the action goes down or up in the next frame.
        public void Press(SteamVR_Input_Sources hand) => downFrame[hand] = Time.frameCount + 1;
        public void Release(SteamVR_Input_Sources hand) => upFrame[hand] = Time.frameCount + 1;

        public bool GetStateDown(SteamVR_Input_Sources hand) => downFrame.TryGetValue(hand, out int f) && f == Time.frameCount;
        public bool GetStateUp(SteamVR_Input_Sources hand) => upFrame.TryGetValue(hand, out int f) && f == Time.frameCount;
    }

    public class SteamVR_Action_Vibration
    {
        // delay, duration, frequency, amplitude
        public readonly Dictionary<SteamVR_Input_Sources, float[]> lastPulse = new Dictionary<SteamVR_Input_Sources, float[]>();

        public void Execute(float secondsFromNow, float durationSeconds, float frequency, float amplitude, SteamVR_Input_Sources inputSource)
        {
            lastPulse[inputSource] = new[] { secondsFromNow, durationSeconds, frequency, amplitude };
        }
    }

    public static class SteamVR_Input
    {
        static readonly Dictionary<string, object> actions = new Dictionary<string, object> { ["Haptic"] = new SteamVR_Action_Vibration() };

        public static T GetAction<T>(string actionName) where T : class => actions.GetValueOrDefault(actionName) as T;
    }

    public static class SteamVR_Actions
    {
        public static readonly SteamVR_Action_Boolean default_Menu = new SteamVR_Action_Boolean();
        public static readonly SteamVR_Action_Boolean default_UIInteract = new SteamVR_Action_Boolean();
        public static readonly SteamVR_Action_Boolean default_TargetShow = new SteamVR_Action_Boolean();
        public static readonly SteamVR_Action_Boolean default_CycleEngage = new SteamVR_Action_Boolean();
        public static readonly SteamVR_Action_Boolean default_Select = new SteamVR_Action_Boolean();
        public static readonly SteamVR_Action_Boolean default_TeleportShow = new SteamVR_Action_Boolean();
        public static readonly SteamVR_Action_Boolean default_Teleport = new SteamVR_Action_Boolean();
        public static readonly SteamVR_Action_Boolean default_GrabNavigate = new SteamVR_Action_Boolean();
        public static readonly SteamVR_Action_Boolean default_SwapFreeMoveAxis = new SteamVR_Action_Boolean();
        public static readonly SteamVR_Action_Boolean default_Grab = new SteamVR_Action_Boolean();
        public static readonly SteamVR_Action_Boolean default_HoldGrab = new SteamVR_Action_Boolean();
        public static readonly SteamVR_Action_Boolean default_RemoteGrab = new SteamVR_Action_Boolean();
        public static readonly SteamVR_Action_Boolean default_RemoteHoldGrab = new SteamVR_Action_Boolean();
        public static readonly SteamVR_Action_Boolean default_ToggleHand = new SteamVR_Action_Boolean();
        public static readonly SteamVR_Action_Boolean default_HeadsetOnHead = new SteamVR_Action_Boolean();
    }
}
