/*
 * Mirrors the current session's audio file name and length into an IAudioTabView and forwards the
 * tab's load and clear actions to CurrentSessionModel. Init stores the view, registers on the
 * event bus and reads the session once. The OnEvent handlers for session updated and session
 * loaded events repeat that read, and each property setter pushes its formatted value to the view.
 */
using UnityEngine;

namespace TorradorSessionMaker {
    public class AudioTabViewModel {
        public const string NO_AUDIOFILE_STRING = "- None -";
        string _filename;
        public string Filename {
            get { return _filename; }
            set {
                _filename = value;
                if (audioTabView != null) {
                    // An empty name, which CurrentSessionModel returns when no audio file is set,
                    // shows as "- None -".
                    audioTabView.SetFilename(string.IsNullOrEmpty(value) ? NO_AUDIOFILE_STRING : value);
                }
            }
        }

        float _audioLength;
        public float AudioLength {
            get { return _audioLength; }
            set {
                _audioLength = value;
                if (audioTabView != null) {
                    audioTabView.SetAudioLength(FormatAudioLength(_audioLength));
                }
            }
        }

        string FormatAudioLength(float audioLength) {
            // Only lengths of -1 or less show as a dash; a session without audio reports 0, which
            // still goes through the length formatter.
            if (audioLength <= -1) {
                return " - ";
            }

            return SessionUtils.getLengthFormatted(audioLength);
        }

        private IAudioTabView audioTabView;

        public void Init(IAudioTabView audioTabView) {
            this.audioTabView = audioTabView;
            EventBus.Instance.Register(this);
            ReloadFromSession();
        }

        public void OnEvent(CurrentSessionModel.SessionUpdatedEvent e) {
            ReloadFromSession();
        }

        private void ReloadFromSession() {
            Filename = CurrentSessionModel.AudioFileName;
            AudioLength = CurrentSessionModel.AudioFileLength;
        }

        public void OnEvent(CurrentSessionModel.SessionLoadedEvent e) {
            ReloadFromSession();
        }

        public void LoadAudiofileAtPath(string filePath) {
            CurrentSessionModel.LoadAudioAtPath(filePath);
        }
        
        public void clearAudioFile() {
            CurrentSessionModel.ClearAudio();
        }
    }
}
