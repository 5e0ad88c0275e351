namespace TorradorSessionMaker {
    /// <summary>
    /// The audio file's name and length, as AudioTabViewModel pushes them.
    /// </summary>
    public interface IAudioTabView {
        void SetFilename(string value);
        void SetAudioLength(string value);
    }
}
