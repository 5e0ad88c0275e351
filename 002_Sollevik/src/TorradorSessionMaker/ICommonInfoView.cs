namespace TorradorSessionMaker {
    /// <summary>
    /// Name, description and looping of the session, as CommonInfoViewModel pushes them.
    /// </summary>
    public interface ICommonInfoView {
        void SetDescription(string value);
        void SetName(string value);
        void SetIsFinalized(bool value);
        void SetIsLooping(bool value);
    }
}
