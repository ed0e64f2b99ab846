using System.Collections.Generic;
using Xunit;

// The scene, the log and the SteamVR and Oculus stand-ins are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALNETRA.Tests
{
    // A new scene with the CoreControl atom, as the host program starts it; the messages that reach
    // CoreControl ("name argument") and the log lines are kept.
    public abstract class HostTest
    {
        protected readonly List<string> got = new List<string>();
        protected readonly List<string> log = new List<string>();

        protected HostTest()
        {
            VamHost.NewScene();
            SuperController.onLog = log.Add;
            VamHost.AddAtom("CoreControl", "CoreControl").gameObject.messageReached = (name, arg) => got.Add(name + " " + arg);
        }
    }
}
