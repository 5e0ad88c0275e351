/*
 * Formats the current session's title, description, looping flag and estimated length for a
 * summary view. It refreshes them whenever a session is loaded or updated. Init registers with the
 * event bus, attaches the view and fills it at once; Shutdown unregisters. Each property setter
 * stores its value and forwards it only when a view is attached.
 */
using UnityEngine;

namespace TorradorSessionMaker
{
    public class SummaryViewModel
    {
        private ISummaryView summaryView;

        private string _title;
        public string Title {
            get => _title;
            set {
                _title = value;
                if(summaryView != null)
                {
                    summaryView.SetTitle(value);
                }
            }
        }

        private string _length;
        public string Length
        {
            get => _length;
            set
            {
                _length = value;
                if (summaryView != null)
                {
                    summaryView.SetLength(value);
                }
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                if (summaryView != null)
                {
                    summaryView.SetDescription(value);
                }
            }
        }

        private bool _isLooping;
        public bool IsLooping
        {
            get => _isLooping;
            set
            {
                _isLooping = value;
                if (summaryView != null)
                {
                    summaryView.SetLooping(value);
                }
            }
        }

        public void Init(ISummaryView summaryView)
        {
            // Registration happens before the view is set, so an event arriving in between only
            // stores values on the properties.
            EventBus.Instance.Register(this);
            this.summaryView = summaryView;
            UpdateSummary();
        }

        public void Shutdown()
        {
            EventBus.Instance.Unregister(this);
        }


        #region event handling
        public void OnEvent(CurrentSessionModel.SessionLoadedEvent e)
        {
            UpdateSummary();
        }

        public void OnEvent(CurrentSessionModel.SessionUpdatedEvent e)
        {
            UpdateSummary();
        }

        private void UpdateSummary()
        {
            string rawTitle = CurrentSessionModel.Title;
            // An empty or null title shows as Missing!; otherwise the title is wrapped in double
            // quotes, so Calm becomes "Calm".
            Title = string.IsNullOrEmpty(rawTitle) ? "Missing!" : "\"" + rawTitle+"\"";
            Description = string.IsNullOrEmpty(CurrentSessionModel.Description) ? "Missing!" : CurrentSessionModel.Description;
            IsLooping = CurrentSessionModel.IsLooping;


            float estimatedLength = 0;
            float scriptLen = SessionUtils.MeasureTextScript(CurrentSessionModel.TextScript);
            // The length is -1 only when the audio length, the custom length (or missing settings)
            // and the script length are all zero or below. Otherwise the largest of them wins,
            // e.g. audio 120, script 90 and custom 300 give 300.
            if (CurrentSessionModel.AudioFileLength <= 0 && (CurrentSessionModel.MindSyncSettings == null || CurrentSessionModel.MindSyncSettings.CustomLength <= 0) && scriptLen <= 0)
            {
                estimatedLength = -1;
            } else
            {
                estimatedLength = Mathf.Max(CurrentSessionModel.AudioFileLength, scriptLen);

                if (CurrentSessionModel.MindSyncSettings != null)
                    estimatedLength = Mathf.Max(CurrentSessionModel.MindSyncSettings.CustomLength,estimatedLength);
            }
            
            // The -1 marker for an unknown length is passed to getLengthFormatted unchanged.
            Length = SessionUtils.getLengthFormatted(estimatedLength);
        }
        #endregion
    }
}
