/*
 * Bridges a scene's "CoreControl" atom to VR controller hardware: it plays haptic pulses on
 * request and reports SteamVR button presses and the free-move stick vector back to that atom
 * through BroadcastMessage. Init prepares the Oculus haptic clip and looks up CoreControl once,
 * Start registers the SteamVR boolean actions to watch, and Update polls them every frame.
 * Vibration requests are rate-limited per hand by countdown timers that FixedUpdate drains.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GALNETRA
{
    public class ExtraLibraries : MVRScript
    {
        /// <summary>
        /// Prebuilt Oculus haptic clip, filled in Init and replayed on the left channel.
        /// </summary>
        private OVRHapticsClip _clip;
        /// <summary>
        /// Per-hand cooldowns in seconds; while above zero, a new vibration request for that hand
        /// is ignored.
        /// </summary>
        private float vibratingLeft = 0f;
        private float vibratingRight = 0f;
        private Atom coreControl;
        /// <summary>
        /// SteamVR boolean actions keyed by the name that is broadcast when their state changes.
        /// </summary>
        private Dictionary<string, Valve.VR.SteamVR_Action_Boolean> buttonActions = new Dictionary<string, Valve.VR.SteamVR_Action_Boolean>();
        public override void Init()
        {
            int clipLength = 60;
            _clip = new OVRHapticsClip(clipLength);
            // Looked up only once here, so if CoreControl does not exist yet, no button or stick
            // messages are ever sent.
            coreControl = GALNETRAUtils.GetAtomById_p67("CoreControl");
            
            for (int i = 0; i < _clip.Capacity; i++)
            {
                // Five full sine cycles across the 60 samples, shifted into 0..1; e.g. i=15 gives
                // sin(2.5π)=1, so amp=1.
                float amp = 0.5f + 0.5f * Mathf.Sin(i / (float)clipLength * 5f * Mathf.PI * 2f);
                // Linear fade-in by position: for i=15, 1 × 15/60 = 0.25, written as byte 63 after
                // truncating 63.75.
                amp = amp * (i / (float)clipLength);
                _clip.WriteSample((byte)(amp * byte.MaxValue));
            }
        }
        void Start()
        {
            // Dictionary.Add throws on a duplicate key, so this registration must run only once
            // per instance.
            buttonActions.Add("default_Menu", Valve.VR.SteamVR_Actions.default_Menu);
            buttonActions.Add("default_UIInteract", Valve.VR.SteamVR_Actions.default_UIInteract);
            buttonActions.Add("default_TargetShow", Valve.VR.SteamVR_Actions.default_TargetShow);
            buttonActions.Add("default_CycleEngage", Valve.VR.SteamVR_Actions.default_CycleEngage);
            buttonActions.Add("default_Select", Valve.VR.SteamVR_Actions.default_Select);
            buttonActions.Add("default_TeleportShow", Valve.VR.SteamVR_Actions.default_TeleportShow);
            buttonActions.Add("default_Teleport", Valve.VR.SteamVR_Actions.default_Teleport);
            buttonActions.Add("default_GrabNavigate", Valve.VR.SteamVR_Actions.default_GrabNavigate);
            buttonActions.Add("default_SwapFreeMoveAxis", Valve.VR.SteamVR_Actions.default_SwapFreeMoveAxis);
            buttonActions.Add("default_Grab", Valve.VR.SteamVR_Actions.default_Grab);
            buttonActions.Add("default_HoldGrab", Valve.VR.SteamVR_Actions.default_HoldGrab);
            buttonActions.Add("default_RemoteGrab", Valve.VR.SteamVR_Actions.default_RemoteGrab);
            buttonActions.Add("default_RemoteHoldGrab", Valve.VR.SteamVR_Actions.default_RemoteHoldGrab);
            buttonActions.Add("default_ToggleHand", Valve.VR.SteamVR_Actions.default_ToggleHand);
            buttonActions.Add("default_HeadsetOnHead", Valve.VR.SteamVR_Actions.default_HeadsetOnHead);
        }
        void Update()
        {
            UpdateCheckSteamButtons();
        }
        private void FixedUpdate()
        {
            try
            {
                // Timers may end slightly below zero; any value at or below zero counts as idle.
                if (vibratingLeft > 0) vibratingLeft -= Time.fixedDeltaTime;
                if (vibratingRight > 0) vibratingRight -= Time.fixedDeltaTime;
            }
            catch (Exception e)
            {
                SuperController.LogError("Exception caught: " + e);
            }
        }
        public void ExtraLibrariesVibrate(Dictionary<string, string> options)
        {
            // All seven keys must be present and parse as floats, or the method throws before any
            // vibration starts.
            float delayVibrate = float.Parse(options["delayVibrate"]);
            float vibrationDuration = float.Parse(options["vibrationDuration"]);
            bool isLeft = options["isLeft"] == "true";
            float vibrationStrength = float.Parse(options["vibrationStrength"]);
            // The clamp only limits the byte sent to the Oculus clip; the OpenVR path below uses
            // the unclamped value.
            byte vibrationStrengthByte = (byte)Mathf.Clamp(vibrationStrength, 0f, byte.MaxValue);
            float steamDuration = float.Parse(options["steamDuration"]);
            float steamFrequency = float.Parse(options["steamFrequency"]);
            float steamAmplitude = float.Parse(options["steamAmplitude"]);
            if (isLeft)
            {
                // The cooldown is checked and restarted before the platform is checked, so it
                // applies even when neither VR runtime is active.
                if (vibratingLeft > 0) return;
                vibratingLeft = delayVibrate;
            }
            else
            {
                if (vibratingRight > 0) return;
                vibratingRight = delayVibrate;
            }
            byte[] clipSamples = new byte[] { vibrationStrengthByte };
            int controllerIndex = isLeft ? 1 : 0;//0 right, 1 left
            if (SuperController.singleton.isOVR)
            {
                if (isLeft)
                {
                    // The left hand plays the ramped clip built in Init; the right plays a
                    // one-sample clip at the requested strength.
                    OVRHaptics.LeftChannel.Preempt(_clip);
                }
                else
                {
                    OVRHaptics.RightChannel.Preempt(new OVRHapticsClip(clipSamples, clipSamples.Length));
                }
                OVRHaptics.Process(); // Needed!!!
            }
            else if (SuperController.singleton.isOpenVR)
            {
                Valve.VR.SteamVR_Action_Vibration action = Valve.VR.SteamVR_Input.GetAction<Valve.VR.SteamVR_Action_Vibration>("Haptic");
                Valve.VR.SteamVR_Input_Sources sourceTrigger = isLeft ? Valve.VR.SteamVR_Input_Sources.LeftHand : Valve.VR.SteamVR_Input_Sources.RightHand;
                // Strength is normalised by 255 and multiplied into the amplitude; e.g. strength
                // 128 with steamAmplitude 1 gives about 0.5.
                action.Execute(0, steamDuration, steamFrequency, steamAmplitude * vibrationStrength / byte.MaxValue, sourceTrigger);
            }
        }
        public void ExtraLibrariesSteamControls(bool s)
        {
            if (coreControl == null) return;
            // The current free-move vector is returned to CoreControl as a broadcast message
            // rather than as a return value.
            Vector4 freeVec = SuperController.singleton.GetFreeNavigateVector(SuperController.singleton.freeModeMoveAction, true);
            coreControl.BroadcastMessage("ExtraLibrariesSteamControlsResponse", freeVec, SendMessageOptions.DontRequireReceiver);
        }
        public void UpdateCheckSteamButtons()
        {
            if (coreControl == null) return;
            foreach (string key in buttonActions.Keys)
            {
                Valve.VR.SteamVR_Action_Boolean act = buttonActions[key];
                // Up and down events are tested separately for each hand, so a single action can
                // send up to four messages in one frame.
                if (act.GetStateUp(Valve.VR.SteamVR_Input_Sources.LeftHand))
                {//left
                    // DontRequireReceiver means no error is raised when nothing on CoreControl
                    // handles the message.
                    coreControl.BroadcastMessage("ExtraLibrariesSteamLeftStateUp", key, SendMessageOptions.DontRequireReceiver);
                }
                if (act.GetStateUp(Valve.VR.SteamVR_Input_Sources.RightHand))
                {//right
                    coreControl.BroadcastMessage("ExtraLibrariesSteamRightStateUp", key, SendMessageOptions.DontRequireReceiver);
                }
                if (act.GetStateDown(Valve.VR.SteamVR_Input_Sources.LeftHand))
                {//left
                    coreControl.BroadcastMessage("ExtraLibrariesSteamLeftStateDown", key, SendMessageOptions.DontRequireReceiver);
                }
                if (act.GetStateDown(Valve.VR.SteamVR_Input_Sources.RightHand))
                {//right
                    coreControl.BroadcastMessage("ExtraLibrariesSteamRightStateDown", key, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
