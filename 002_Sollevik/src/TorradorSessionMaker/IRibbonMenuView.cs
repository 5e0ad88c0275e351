namespace TorradorSessionMaker {
    /// <summary>
    /// The ribbon's buttons, enabled and disabled by RibbonMenuViewModel.
    /// </summary>
    public interface IRibbonMenuView {
        void SetNewSessionEnabled(bool value);
        void SetLoadSessionEnabled(bool value);
        void SetSaveSessionEnabled(bool value);
        void SetSaveAsEnabled(bool value);
        void SetTransferWirelessEnabled(bool value);
        void SetFinalizeSessionEnabled(bool value);
    }
}
