/*
 * Main screen logic behind an IMainView. Button actions check CurrentSessionModel's state and then
 * ask for confirmation, open a file dialog on the view, or load and save directly. Three flags
 * decide which areas are visible, and their setters push each change to the view once Init has
 * stored it. Handlers for the session loaded and finalized session loaded events set all three
 * flags, so the visible areas follow whichever kind of session was opened last.
 */
using UnityEngine;

namespace TorradorSessionMaker {
    public class MainViewModel {
        private IMainView mainView;

        string _title;
        string Title {
            get { return _title; }
            set {
                _title = value;
                if (mainView != null) {
                    mainView.UpdateTitle(Title);
                }
            }
        }

        bool _showSummaryAndFeatures;
        public bool ShowSummaryAndFeatures {
            get { return _showSummaryAndFeatures; }
            set {
                _showSummaryAndFeatures = value;
                if (mainView != null) {
                    mainView.ShowSummaryAndFeatures(value);
                }
            }
        }

        bool _showFinalizedInfos;
        public bool ShowFinalizedInfos {
            get { return _showFinalizedInfos; }
            set {
                _showFinalizedInfos = value;
                if (mainView != null) {
                    mainView.ShowFinalizedInfos(value);
                }
            }
        }

        bool _showWifiTransfer;
        public bool ShowWifiTransfer {
            get { return _showWifiTransfer; }
            set {
                _showWifiTransfer = value;
                if (mainView != null) {
                    mainView.ShowWifiTransfer(value);
                }
            }
        }

        public void Init(IMainView mainViewFlat) {
            EventBus.Instance.Register(this);
            mainView = mainViewFlat;
            // The title is the product name followed by " (v", the version and ")".
            Title = Application.productName + " (v" + Application.version + ")";
        }

        public void OnButtonNewSession() {
            // With unsaved changes, the session is reset only from the dialog's positive button;
            // the negative button has no handler, so cancelling keeps the current session.
            if (CurrentSessionModel.HasUnsavedChanges) {
                DialogModel.ShowDialog(new Dialog {
                    title = LocaTextHandler.GetText("dialog_unsaved_changes_title"),
                    message = LocaTextHandler.GetText("dialog_unsaved_changes_message"),
                    positiveButtonText = LocaTextHandler.GetText("dialog_unsaved_changes_button_yes"),
                    negativeButtonText = LocaTextHandler.GetText("dialog_unsaved_changes_message_cancel")
                    ,
                    onPositiveClicked = () => {
                        CurrentSessionModel.Reinitialize();
                    }
                });
            } else {
                CurrentSessionModel.Reinitialize();
            }
        }

        public void OnButtonLoadSession() {
            if (CurrentSessionModel.HasUnsavedChanges) {
                DialogModel.ShowDialog(new Dialog {
                    title = LocaTextHandler.GetText("dialog_unsaved_changes_title"),
                    message = LocaTextHandler.GetText("dialog_unsaved_changes_message"),
                    positiveButtonText = LocaTextHandler.GetText("dialog_unsaved_changes_button_yes"),
                    negativeButtonText = LocaTextHandler.GetText("dialog_unsaved_changes_message_cancel"),
                    onPositiveClicked = () => {
                        // Confirming only opens the file selection; the session is replaced later,
                        // when the view passes a chosen path to LoadSessionAtPath.
                        mainView.LoadSessionSelection();
                    }
                });
            } else {
                mainView.LoadSessionSelection();
            }
        }

        public void OnButtonSaveSession() {
            // A session that was loaded or saved before has a path and is written straight there;
            // a new one goes through the save dialog, as Save As always does.
            if (CurrentSessionModel.hasKnownSavePath()) {
                CurrentSessionModel.SaveSessionFile();
            } else {
                mainView.SaveSessionSelection();
            }
        }

        public void OnButtonSaveAs() {
            mainView.SaveSessionSelection();
        }

        public void OnButtonWirelessTransferSession() {
            // Works as a toggle: opening hides the summary, and closing brings it back only if an
            // editable session exists, which is not the case after a finalized session was loaded.
            if (ShowWifiTransfer) {
                ShowWifiTransfer = false;
                if (CurrentSessionModel.hasSession()) {
                    ShowSummaryAndFeatures = true;
                }
            } else {
                ShowWifiTransfer = true;
                ShowSummaryAndFeatures = false;
            }
        }

        public void OnButtonLocalAppFolder() {
            // Shows the data folder path below the message; only the positive button opens it in
            // the file browser.
            DialogModel.ShowDialog(new Dialog {
                title = LocaTextHandler.GetText("dialog_appdata_title"),
                message = LocaTextHandler.GetText("dialog_appdata_message") + "\n" + Application.persistentDataPath,
                positiveButtonText = LocaTextHandler.GetText("dialog_appdata_button_yes"),
                negativeButtonText = LocaTextHandler.GetText("dialog_appdata_button_cancel")
                ,
                onPositiveClicked = () => {
                    OpenInFileBrowser.Open(Application.persistentDataPath);
                }
            });
        }




        public void LoadSessionAtPath(string filePath) {
            // Called from the view's dialog callbacks; loading leads to one of the two loaded
            // events handled below.
            CurrentSessionModel.LoadSessionFile(filePath);
        }

        public void SaveSessionAtPath(string filePath) {
            CurrentSessionModel.SaveSessionFileAs(filePath);
        }

        //Events for Refresh
        public void OnEvent(CurrentSessionModel.SessionLoadedEvent e) {
            // Loading a regular session always closes the finalized infos and the wireless view.
            ShowFinalizedInfos = false;
            ShowSummaryAndFeatures = true;
            ShowWifiTransfer = false;
        }

        public void OnEvent(CurrentSessionModel.FinalizedSessionLoadedEvent e) {
            // The summary of an earlier session goes; only the general tab shows.
            ShowSummaryAndFeatures = false;
            ShowFinalizedInfos = true;
            ShowWifiTransfer = false;
        }

        /// <summary>
        /// Used as the suggested save name, for example NewSession1 for a fresh session.
        /// </summary>
        public string getSaveDefaultName() {
            return CurrentSessionModel.Title;
        }
    }
}
