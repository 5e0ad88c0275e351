using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace OldSessionmaker
{
	/// <summary>
	/// Edits the session's mind-sync settings: four switches and eight numbers (frequencies in Hertz,
	/// times in seconds). The first edit of a session without settings creates them. Every edit goes
	/// through MindSyncOptionsViewModel, which writes the settings to the session.
	/// </summary>
	public class MindSyncOptionsHandler : MonoBehaviour
	{
		[SerializeField] private MindSyncOptionsViewModel viewModel;

		[SerializeField] private Toggle UseBinauralBeats;
		[SerializeField] private Toggle UseIsochronicTones;
		[SerializeField] private Toggle UseSlowStrobe;
		[SerializeField] private Toggle ShouldOscillateInTrance;

		[SerializeField] private TMP_InputField WakeFrequency;
		[SerializeField] private TMP_InputField TranceFrequency;
		[SerializeField] private TMP_InputField BringDownTime;
		[SerializeField] private TMP_InputField OscillationFrequencyRange;
		[SerializeField] private TMP_InputField OscillationTime;
		[SerializeField] private TMP_InputField WakeUpTime;
		[SerializeField] private TMP_InputField BinauralBaseFrequency;
		[SerializeField] private TMP_InputField CustomLength;

		private Session.MindSyncSettings _mindSyncSettings;

		/// <summary>
		/// Setting this shows the values; null shows those of new settings.
		/// </summary>
		public Session.MindSyncSettings mindSyncSettings
		{
			get { return _mindSyncSettings; }
			set
			{
				_mindSyncSettings = value;
				ShowSettings();
			}
		}

		private void Start()
		{
			UseBinauralBeats.onValueChanged.AddListener(isOn => Edit(s => s.UseBinauralBeats = isOn));
			UseIsochronicTones.onValueChanged.AddListener(isOn => Edit(s => s.UseIsochronicTones = isOn));
			UseSlowStrobe.onValueChanged.AddListener(isOn => Edit(s => s.UseSlowStrobe = isOn));
			ShouldOscillateInTrance.onValueChanged.AddListener(isOn => Edit(s => s.ShouldOscillateInTrance = isOn));

			ListenToNumber(WakeFrequency, (s, v) => s.WakeFrequency = v);
			ListenToNumber(TranceFrequency, (s, v) => s.TranceFrequency = v);
			ListenToNumber(BringDownTime, (s, v) => s.BringDownTime = v);
			ListenToNumber(OscillationFrequencyRange, (s, v) => s.OscillationFrequencyRange = v);
			ListenToNumber(OscillationTime, (s, v) => s.OscillationTime = v);
			ListenToNumber(WakeUpTime, (s, v) => s.WakeUpTime = v);
			ListenToNumber(BinauralBaseFrequency, (s, v) => s.BinauralBaseFrequency = v);
			ListenToNumber(CustomLength, (s, v) => s.CustomLength = v);

			viewModel.RegisterHandler(this);
		}

		private void ListenToNumber(TMP_InputField input, Action<Session.MindSyncSettings, float> set)
		{
			// A number that does not parse is dropped, and the field shows the kept value again.
			input.onEndEdit.AddListener(text =>
			{
				if (float.TryParse(text, out float value))
					Edit(s => set(s, value));
				else
					ShowSettings();
			});
		}

		private void Edit(Action<Session.MindSyncSettings> change)
		{
			Session.MindSyncSettings settings = _mindSyncSettings ?? new Session.MindSyncSettings();
			change(settings);
			viewModel.mindSyncSettings = settings;
			mindSyncSettings = settings;
		}

		private void ShowSettings()
		{
			Session.MindSyncSettings s = _mindSyncSettings ?? new Session.MindSyncSettings();
			UseBinauralBeats.SetIsOnWithoutNotify(s.UseBinauralBeats);
			UseIsochronicTones.SetIsOnWithoutNotify(s.UseIsochronicTones);
			UseSlowStrobe.SetIsOnWithoutNotify(s.UseSlowStrobe);
			ShouldOscillateInTrance.SetIsOnWithoutNotify(s.ShouldOscillateInTrance);

			WakeFrequency.SetTextWithoutNotify(s.WakeFrequency.ToString());
			TranceFrequency.SetTextWithoutNotify(s.TranceFrequency.ToString());
			BringDownTime.SetTextWithoutNotify(s.BringDownTime.ToString());
			OscillationFrequencyRange.SetTextWithoutNotify(s.OscillationFrequencyRange.ToString());
			OscillationTime.SetTextWithoutNotify(s.OscillationTime.ToString());
			WakeUpTime.SetTextWithoutNotify(s.WakeUpTime.ToString());
			BinauralBaseFrequency.SetTextWithoutNotify(s.BinauralBaseFrequency.ToString());
			CustomLength.SetTextWithoutNotify(s.CustomLength.ToString());
		}
	}
}
