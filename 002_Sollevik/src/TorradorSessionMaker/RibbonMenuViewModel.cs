/*
 * Holds the enabled state of the ribbon menu's session buttons and pushes every change straight to
 * an attached view. Init must run first: it stores the view, sets the starting states and
 * registers with the event bus. After that, session-loaded, finalized-session-loaded and
 * save-status events switch buttons on or off. Until a view is attached, the setters only store
 * their values.
 */
using UnityEngine;

namespace TorradorSessionMaker
{
    public class RibbonMenuViewModel
    {
        private IRibbonMenuView ribbonMenuView;

        private bool _newSessionEnabled,
            _loadSessionEnabled,
            _saveSessionEnabled,
            _saveAsEnabled,
            _transferWirelessEnabled,
        _finalizeSessionEnabled;

        /// <summary>
        /// Each setter stores the value first and forwards it only when a view is attached, so
        /// values set before Init are kept but never shown.
        /// </summary>
        private bool NewSessionEnabled
        {
            get => _newSessionEnabled;
            set
            {
                _newSessionEnabled = value;
                if (ribbonMenuView != null)
                {
                    ribbonMenuView.SetNewSessionEnabled(value);
                }
            }
        }

        /// <summary>
        /// Unlike the other flags, this one is public, so it can also be set from outside the
        /// class.
        /// </summary>
        public bool LoadSessionEnabled
        {
            get => _loadSessionEnabled;
            set
            {
                _loadSessionEnabled = value;
                if (ribbonMenuView != null)
                {
                    ribbonMenuView.SetLoadSessionEnabled(value);
                }
            }
        }

        private bool SaveSessionEnabled
        {
            get => _saveSessionEnabled;
            set
            {
                _saveSessionEnabled = value;
                if (ribbonMenuView != null)
                {
                    ribbonMenuView.SetSaveSessionEnabled(value);
                }
            }
        }

        private bool SaveAsEnabled
        {
            get => _saveAsEnabled;
            set
            {
                _saveAsEnabled = value;
                if (ribbonMenuView != null)
                {
                    ribbonMenuView.SetSaveAsEnabled(value);
                }
            }
        }

        private bool TransferWirelessEnabled
        {
            get => _transferWirelessEnabled;
            set
            {
                _transferWirelessEnabled = value;
                if (ribbonMenuView != null)
                {
                    ribbonMenuView.SetTransferWirelessEnabled(value);
                }
            }
        }

        private bool FinalizeSessionEnabled
        {
            get => _finalizeSessionEnabled;
            set
            {
                _finalizeSessionEnabled = value;
                if (ribbonMenuView != null)
                {
                    ribbonMenuView.SetFinalizeSessionEnabled(value);
                }
            }
        }

        public void Init(IRibbonMenuView ribbonMenuView)
        {
            this.ribbonMenuView = ribbonMenuView;

            // At start-up a session can be created or loaded and wireless transfer is offered,
            // while saving and finalizing stay off until a session exists.
            NewSessionEnabled = true;
            LoadSessionEnabled = true;

            SaveSessionEnabled = false;
            SaveAsEnabled = false;

            TransferWirelessEnabled = true;
            FinalizeSessionEnabled = false;

            // Registration comes after the view and starting states are set, so a handler running
            // after it finds both in place.
            EventBus.Instance.Register(this);
        }

        public void OnEvent(CurrentSessionModel.SessionLoadedEvent e)
        {
            NewSessionEnabled = true;
            LoadSessionEnabled = true;

            // Save stays off right after a load, since the model has just been read; Save As and
            // Finalize open up for the loaded session.
            SaveSessionEnabled = false;
            SaveAsEnabled = true;

            TransferWirelessEnabled = true;

            FinalizeSessionEnabled = true;
        }

        // A finalized session is only shown.
        public void OnEvent(CurrentSessionModel.FinalizedSessionLoadedEvent e)
        {
            // Only Save As and Finalize change here; every other button keeps the state it had.
            SaveAsEnabled = false;
            FinalizeSessionEnabled = false;
        }

        public void OnEvent(CurrentSessionModel.SessionUpdatedSaveStatusEvent e)
        {
            // Save mirrors the model's unsaved-changes flag each time the save status is reported.
            SaveSessionEnabled = CurrentSessionModel.HasUnsavedChanges;
        }
    }
}
