/*
 * Keeps the session's name, description, looping flag and finalized state for an ICommonInfoView.
 * UpdateInfos reads all four from CurrentSessionModel, and the property setters push each one to
 * the view; it runs at Init and on each session loaded or finalized session loaded event. The Set
 * methods work the other way, taking user input and writing it into the model.
 */
using Shared;
using UnityEngine;

namespace TorradorSessionMaker {
    public class CommonInfoViewModel {
        bool _shouldLoop;
        string _name;
        string _description;
        bool _isFinalized;
        public string Description {
            get { return _description; }
            set {
                _description = value;
                if (commonInfoView != null) {
                    commonInfoView.SetDescription(value);
                }
            }
        }

        public string Name {
            get { return _name; }
            set {
                _name = value;
                if (commonInfoView != null) {
                    commonInfoView.SetName(value);
                }
            }
        }

        public bool IsFinalized {
            get { return _isFinalized; }
            set {
                _isFinalized = value;
                if (commonInfoView != null) {
                    commonInfoView.SetIsFinalized(value);
                }
            }
        }

        public bool ShouldLoop {
            get { return _shouldLoop; }
            set {
                _shouldLoop = value;
                if (commonInfoView != null) {
                    commonInfoView.SetIsLooping(value);
                }
            }
        }

        ICommonInfoView commonInfoView;
        public void Init(ICommonInfoView commonInfoView) {
            EventBus.Instance.Register(this);
            this.commonInfoView = commonInfoView;

            UpdateInfos();
        }

        /// <summary>
        /// In a finalized session, Name and Description come from the finalized description, while
        /// ShouldLoop reads IsLooping, which is false there because no editable session is held.
        /// </summary>
        private void UpdateInfos() {
            ShouldLoop = CurrentSessionModel.IsLooping;
            Name = CurrentSessionModel.Title;
            Description = CurrentSessionModel.Description;
            IsFinalized = CurrentSessionModel.isFinalizedSession();
        }

        public void SetName(string inputNameText) {
            // Assigns the backing field rather than Name, so the input that came from the view is
            // not sent back to it; the model's setter then marks the session as changed.
            _name = inputNameText;
            CurrentSessionModel.Title = _name;
        }

        public void SetDescription(string inputDescriptionText) {
            _description = inputDescriptionText;
            CurrentSessionModel.Description = _description;
        }

        public void SetIsLooping(bool toggleLoopingIsOn) {
            _shouldLoop = toggleLoopingIsOn;
            CurrentSessionModel.IsLooping = _shouldLoop;
        }

        //events relevant for the model
        public void OnEvent(CurrentSessionModel.SessionLoadedEvent e) {
            UpdateInfos();
        }

        public void OnEvent(CurrentSessionModel.FinalizedSessionLoadedEvent e) {
            UpdateInfos();
        }
    }



}
