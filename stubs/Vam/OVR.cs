// Stand-in for Oculus' haptics (OVRHaptics, OVRHapticsClip): no device; each channel keeps the
// samples that it played last.
using System.Collections.Generic;
using System.Linq;

public class OVRHapticsClip
{
    internal readonly List<byte> samples = new List<byte>();
    public int Capacity { get; }

    public OVRHapticsClip(int capacity) { Capacity = capacity; }

    public OVRHapticsClip(byte[] samples, int samplesCount)
    {
        Capacity = samplesCount;
        this.samples.AddRange(samples.Take(samplesCount));
    }

    public void WriteSample(byte sample)
    {
        if (samples.Count < Capacity) samples.Add(sample);
    }
}

public static class OVRHaptics
{
    public static readonly OVRHapticsChannel LeftChannel = new OVRHapticsChannel();
    public static readonly OVRHapticsChannel RightChannel = new OVRHapticsChannel();

    public class OVRHapticsChannel
    {
        OVRHapticsClip preempted;
        public byte[] played = new byte[0];

        public void Preempt(OVRHapticsClip clip) => preempted = clip;

        internal void Play()
        {
            // The whole clip counts as played at once; Oculus' channel streams the samples to the
            // controller over later frames.
            if (preempted != null) played = preempted.samples.ToArray();
            preempted = null;
        }
    }

    // Plays what was preempted on each channel.
    public static void Process()
    {
        LeftChannel.Play();
        RightChannel.Play();
    }
}
