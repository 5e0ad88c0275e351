// Stand-in for UnityEngine.AudioSource: plays its clip on the audio device (AudioDevice) from its
// position in the clip's samples, with loop, volume, pitch, stereo pan and mute; it starts when it
// becomes active with playOnAwake set and stops when it becomes inactive, as in the engine.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        AudioClip current;
        bool playing, paused;
        // the position in the clip's sample frames, advanced by the device
        internal double position;
        internal bool wasActive;

        public AudioSource() { AudioDevice.Add(this); }

        public AudioClip clip
        {
            get { return current; }
            set
            {
                if (ReferenceEquals(value, current)) return;
                Stop();
                current = value;
            }
        }

        public bool playOnAwake { get; set; } = true;

        public bool loop { get; set; }

        public bool mute { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public float panStereo { get; set; }

        public bool isPlaying => playing && !paused;

        public int timeSamples
        {
            get { return (int)position; }
            set { position = current == null ? 0 : System.Math.Max(0, System.Math.Min(value, current.samples)); }
        }

        public float time
        {
            get { return current == null ? 0f : (float)(position / current.frequency); }
            set { timeSamples = current == null ? 0 : (int)(value * current.frequency); }
        }

        // plays from the position (from the start again when it is playing already)
        public void Play()
        {
            if (playing && !paused) position = 0;
            playing = true;
            paused = false;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0;
        }

        public void Pause() { paused = playing; }

        public void UnPause() { paused = false; }
    }
}
