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

        /// <summary>
        /// A Press on LeftHand or RightHand never shows under Any here, whereas SteamVR's Any
        /// reports a change on any source.
        /// </summary>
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
        public static readonly SteamVR_Action_Boolean
            default_Menu = new(),
            default_UIInteract = new(),
            default_TargetShow = new(),
            default_CycleEngage = new(),
            default_Select = new(),
            default_TeleportShow = new(),
            default_Teleport = new(),
            default_GrabNavigate = new(),
            default_SwapFreeMoveAxis = new(),
            default_Grab = new(),
            default_HoldGrab = new(),
            default_RemoteGrab = new(),
            default_RemoteHoldGrab = new(),
            default_ToggleHand = new(),
            default_HeadsetOnHead = new();
    }
}
