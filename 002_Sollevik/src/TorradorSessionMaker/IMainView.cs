namespace TorradorSessionMaker {
    /// <summary>
    /// The main window as MainViewModel drives it.
    /// </summary>
    public interface IMainView {
        void UpdateTitle(string title);
        void ShowSummaryAndFeatures(bool value);
        void ShowFinalizedInfos(bool value);
        void ShowWifiTransfer(bool value);
        void LoadSessionSelection();
        void SaveSessionSelection();
    }
}
