/*
 * Tests of the ExtraLibraries plugin run against the stub host: each test starts from a Person
 * atom named Hands that carries the plugin, acts through BroadcastMessage, SteamVR action presses
 * or frames, and then reads what the stubs recorded. Haptic results come from the OVR channels'
 * played samples and from the SteamVR Haptic action's last pulse per hand. Messages and log lines
 * land in the got and log collections inherited from HostTest. Tests that need VR or free movement
 * set isOVR, isOpenVR or the free-move vector on SuperController.singleton before acting.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valve.VR;
using Xunit;

namespace GALNETRA.Tests
{
    public class ExtraLibrariesTests : HostTest
    {
        const SteamVR_Input_Sources Left = SteamVR_Input_Sources.LeftHand;
        const SteamVR_Input_Sources Right = SteamVR_Input_Sources.RightHand;
        readonly Atom hands;

        /// <summary>
        /// One frame runs before any test so that the host has called the plugin's Start, which it
        /// does only on the first frame a behaviour is seen.
        /// </summary>
        public ExtraLibrariesTests()
        {
            hands = VamHost.AddAtom("Person", "Hands");
            VamHost.AddPlugin(hands, typeof(ExtraLibraries));
            VamHost.RunFrame();
        }

        /// <summary>
        /// Every option is a string, as the plugin receives them in a dictionary; only isLeft, the
        /// strength and the SteamVR amplitude vary between tests.
        /// </summary>
        static Dictionary<string, string> Options(bool isLeft, string strength, string amplitude) => new Dictionary<string, string>
        {
            ["delayVibrate"] = "0.1", ["vibrationDuration"] = "0.2", ["isLeft"] = isLeft ? "true" : "false",
            ["vibrationStrength"] = strength, ["steamDuration"] = "0.3", ["steamFrequency"] = "50", ["steamAmplitude"] = amplitude,
        };

        void Vibrate(Dictionary<string, string> options) => hands.gameObject.BroadcastMessage("ExtraLibrariesVibrate", options);

        /// <summary>
        /// Index 3 of a recorded pulse is the amplitude; the result is null when that hand has
        /// never been pulsed.
        /// </summary>
        static float? Amplitude(SteamVR_Input_Sources hand) => SteamVR_Input.GetAction<SteamVR_Action_Vibration>("Haptic").lastPulse.GetValueOrDefault(hand)?[3];

        [Fact]
        public void Vibrate_Oculus_LeftPlaysRampClip_RightPlaysOneClampedSample()
        {
            // Strength 300 lies past the byte range and comes out as the single sample 255 on the
            // right channel, while the left call yields a 60-sample clip; both play though no
            // frame runs between the two calls.
            SuperController.singleton.isOVR = true;
            Vibrate(Options(false, "300", "1"));
            Vibrate(Options(true, "300", "1"));

            Assert.Equal(new byte[] { 255 }, OVRHaptics.RightChannel.played);
            byte[] left = OVRHaptics.LeftChannel.played;
            Assert.Equal(60, left.Length);
            Assert.Equal(new byte[] { 0, 3, 7, 12, 15, 15, 12 }, left.Take(7));
            Assert.Equal(63, left[30]);
        }

        [Fact]
        public void Vibrate_SteamVR_ScalesAmplitudeByStrength_OnTheRightHand()
        {
            // The asserted amplitude 0.25 is 0.5 scaled by 127.5 out of 255; the pulse goes out
            // with a zero delay slot, the 0.3 s steamDuration and 50 Hz, on the right hand because
            // isLeft is false.
            SuperController.singleton.isOpenVR = true;
            Vibrate(Options(false, "127.5", "0.5"));

            Assert.Equal(new[] { 0f, 0.3f, 50f, 0.25f }, SteamVR_Input.GetAction<SteamVR_Action_Vibration>("Haptic").lastPulse[Right]);
        }

        [Fact]
        public void Vibrate_DuringTheDelay_IsDropped_ThenPlaysAfterFixedUpdates()
        {
            // The second request arrives inside the delay and is dropped, so the left amplitude
            // stays 1; six frames then run six FixedUpdates and move Time.time on by 6 × 0.02 =
            // 0.12 s, past the 0.1 s delayVibrate, after which 0.5 plays.
            SuperController.singleton.isOpenVR = true;
            Vibrate(Options(true, "255", "1"));
            Vibrate(Options(true, "255", "0.5"));
            Assert.Equal(1f, Amplitude(Left));

            for (int i = 0; i < 6; i++) VamHost.RunFrame();
            Vibrate(Options(true, "255", "0.5"));
            Assert.Equal(0.5f, Amplitude(Left));
        }

        [Fact]
        public void Vibrate_MissingKey_ThrowsAndChangesNothing()
        {
            SuperController.singleton.isOpenVR = true;
            Dictionary<string, string> options = Options(true, "255", "0.7");
            options.Remove("steamAmplitude");

            // The method is called directly because a broadcast goes through Receive, which logs
            // the exception instead of letting Assert.Throws see it; 0.7 is used nowhere before,
            // so a differing amplitude shows that nothing played.
            Assert.Throws<KeyNotFoundException>(() => hands.gameObject.GetComponents<ExtraLibraries>()[0].ExtraLibrariesVibrate(options));
            Assert.NotEqual(0.7f, Amplitude(Left));
            // The delay didn't start: the next request plays.
            Vibrate(Options(true, "255", "0.7"));
            Assert.Equal(0.7f, Amplitude(Left));
        }

        [Fact]
        public void Buttons_PressAndReleaseOnEachHand_ReachCoreControl()
        {
            // Press and Release take effect in the next frame: the first RunFrame reports both
            // downs, the second both ups, and the third must add nothing, since each state holds
            // for one frame only.
            SteamVR_Actions.default_Grab.Press(Left);
            SteamVR_Actions.default_Menu.Press(Right);
            VamHost.RunFrame();
            SteamVR_Actions.default_Grab.Release(Left);
            SteamVR_Actions.default_Menu.Release(Right);
            VamHost.RunFrame();
            VamHost.RunFrame();

            Assert.Equal(new[]
            {
                "ExtraLibrariesSteamRightStateDown default_Menu", "ExtraLibrariesSteamLeftStateDown default_Grab",
                "ExtraLibrariesSteamRightStateUp default_Menu", "ExtraLibrariesSteamLeftStateUp default_Grab",
            }, got);
        }

        [Fact]
        public void Buttons_WithNoCoreControl_NothingIsSent()
        {
            // NewScene removes CoreControl and Hands, so Other is the only listener; an empty log
            // also shows that there was no broadcast error and no logged exception.
            VamHost.NewScene();
            Atom other = VamHost.AddAtom("Person", "Other");
            other.gameObject.messageReached = (name, arg) => got.Add(name);
            VamHost.AddPlugin(other, typeof(ExtraLibraries));
            SteamVR_Actions.default_Grab.Press(Left);
            VamHost.RunFrame();
            VamHost.RunFrame();

            Assert.Empty(got);
            Assert.Empty(log);
        }

        [Fact]
        public void SteamControls_SendsTheFreeMoveVectorToCoreControl()
        {
            SuperController.singleton.freeNavigateVector = new Vector4(0.5f, -1f, 0f, 0f);
            hands.gameObject.BroadcastMessage("ExtraLibrariesSteamControls", true);

            // The response carries the vector as the stub's Vector4.ToString formats it, (0.5, -1,
            // 0, 0).
            Assert.Equal(new[] { "ExtraLibrariesSteamControlsResponse (0.5, -1, 0, 0)" }, got);
        }

        [Fact]
        public void Hierarchy_NestsEachChildInsideItsParentsLi()
        {
            // Roots come in creation order, so CoreControl opens the list and Hands closes it.
            string html = new SceneHierarchyHTMLGenerator().GenerateSceneHierarchyHTML();

            // Each component shows its type.
            Assert.StartsWith("<ul>\n<li><b>GameObject:</b> CoreControl<ul>\n<li><b>Component:</b> Transform</li>", html);
            // Hands, the last root, closes after its child.
            Assert.EndsWith("<li><b>GameObject:</b> reParentObject<ul>\n<li><b>Component:</b> Transform</li></ul>\n</li>\n</ul>\n</li>\n</ul>\n", html);
        }

        [Fact]
        public void Morph_StaysWithinItsBounds_AndEqualBoundsGiveThatBound()
        {
            // A hundred draws must each fall inside [0.2, 0.8].
            for (int i = 0; i < 100; i++) Assert.InRange(new AeMorph_p67("smile", 0.2f, 0.8f).GetRandomValue_p67(), 0.2f, 0.8f);
            // Equal bounds leave a range of zero width, so the only allowed result is that bound,
            // 0.5.
            Assert.Equal(0.5f, new AeMorph_p67("blink", 0.5f, 0.5f).GetRandomValue_p67());
        }
    }
}
