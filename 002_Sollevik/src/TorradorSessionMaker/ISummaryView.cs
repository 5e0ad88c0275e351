namespace TorradorSessionMaker {
    /// <summary>
    /// The summary texts, as SummaryViewModel pushes them.
    /// </summary>
    public interface ISummaryView {
        void SetTitle(string value);
        void SetLength(string value);
        void SetDescription(string value);
        void SetLooping(bool value);
    }
}
