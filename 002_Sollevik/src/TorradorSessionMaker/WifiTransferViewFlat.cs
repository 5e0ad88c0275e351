using System.IO;
using UnityEngine;

namespace TorradorSessionMaker {
	/// <summary>
	/// The wireless transfer panel. While it is shown the maker serves: a player that connects is
	/// offered the current session's saved file, and each file it requests is sent. Hiding the panel
	/// stops the server.
	/// </summary>
	public class WifiTransferViewFlat : MonoBehaviour {

		[SerializeField]
		private SessionTransmissionController transmissionController;

		private bool serving;
		private string offeredFilePath;

		void OnEnable() {
			EventBus.Instance.Register(this);
		}

		void Update() {
			// Started in Update, so the controller's Start has found its transmitter.
			if (!serving) {
				serving = true;
				transmissionController.OnStartServerButton(OnClientConnected);
			}
		}

		void OnDisable() {
			EventBus.Instance.Unregister(this);
			if (serving) {
				serving = false;
				transmissionController.OnServerStopButton();
			}
		}

		private void OnClientConnected() {
			// A session never saved has no file to offer.
			offeredFilePath = CurrentSessionModel.CurrentSessionPath;
			transmissionController.sendFileList(offeredFilePath != null ? new[] { Path.GetFileName(offeredFilePath) } : new string[0]);
		}

		public void OnEvent(FileRequestedEvent e) {
			// The transmitter passes on only names it offered, and closes the stream when sent.
			transmissionController.SendFile(File.OpenRead(Path.Combine(Path.GetDirectoryName(offeredFilePath), e.file)));
		}
	}
}
