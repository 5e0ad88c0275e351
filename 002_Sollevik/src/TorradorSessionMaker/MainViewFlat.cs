/*
 * Unity view for the main screen that implements IMainView. Start hides the summary, features and
 * wireless areas, then creates a MainViewModel and passes itself to Init; each button handler
 * forwards to that model. The model calls back into the Show and Update methods and into the two
 * file selection methods. These open native dialogs for .torrador files, remember the chosen
 * folder in PreferencesModel.SessionPath and hand the path to the model.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TorradorSessionmaker;
using _Project.SessionMaker;

namespace TorradorSessionMaker {
	public class MainViewFlat : MonoBehaviour, IMainView {

		[SerializeField]
		private Text titleText;

		[SerializeField]
		private GameObject SummaryRoot;
		[SerializeField]
		private GameObject featuresRoot;
		[SerializeField]
		private GameObject wifiRoot;

		[SerializeField]
		private FeaturesTabManager featuresTabManager;

		private MainViewModel mainViewModel;

		void Start() {
			//deactivate unnecessary ui
			SummaryRoot.SetActive(false);
			featuresRoot.SetActive(false);
			wifiRoot.SetActive(false);


			mainViewModel = new MainViewModel();
			mainViewModel.Init(this); //wire model to view

			Debug.Log("FOLDER: " + Application.persistentDataPath);
		}

		public void OnButtonNewSession() {
			mainViewModel.OnButtonNewSession();
		}

		public void OnButtonLoadSession() {
			mainViewModel.OnButtonLoadSession();
		}

		public void OnButtonSaveSession() {
			mainViewModel.OnButtonSaveSession();
		}

		public void OnButtonSaveAs() {
			mainViewModel.OnButtonSaveAs();
		}

		public void OnButtonWirelessTransferSession() {
			mainViewModel.OnButtonWirelessTransferSession();
		}

		public void OnButtonLocalAppFolder() {
			mainViewModel.OnButtonLocalAppFolder();
		}

		public void UpdateTitle(string title) {
			titleText.text = title;
		}

		public void ShowSummaryAndFeatures(bool value) {
			SummaryRoot.SetActive(value);
			featuresRoot.SetActive(value);
			// The tab is reset to GENERAL both when showing and when hiding.
			featuresTabManager.gameObject.SetActive(value);
			//Reset selected tab to default
			featuresTabManager.SetTab(FeaturesTabManager.FeatureTab.GENERAL);
		}

		//Only show the general tab when showing finalized files.
		public void ShowFinalizedInfos(bool value) {
			featuresRoot.SetActive(value);
			featuresTabManager.SetTab(FeaturesTabManager.FeatureTab.GENERAL);
			// The tab manager is hidden whatever the value, so only featuresRoot follows the
			// argument.
			featuresTabManager.gameObject.SetActive(false);
		}

		public void ShowWifiTransfer(bool value) {
			wifiRoot.SetActive(value);
		}

		public void LoadSessionSelection() {
			string folder = PreferencesModel.SessionPath;
			// Opens in the last used session folder; cancelling only logs and leaves the model
			// untouched.
			NativeFileDialog.OpenFilePanel("Load Session", folder, new string[] { "torrador" }, "TORRADOR session", (canceled, filePath) => {
				if (canceled) {
					Debug.Log("[Open File] Canceled");
					return;
				}
				Debug.Log("[Open File] Selected file: " + filePath);
				PreferencesModel.SessionPath = Path.GetDirectoryName(filePath);
				mainViewModel.LoadSessionAtPath(filePath);
			});
		}

		public void SaveSessionSelection() {
			string folder = PreferencesModel.SessionPath;
			// The suggested file name is the session title taken from the model.
			NativeFileDialog.SaveFilePanel("Save file Title", "Type here your message...", folder, mainViewModel.getSaveDefaultName()
				, new string[] { "torrador" }, "TORRADOR session", (canceled, filePath) => {
					if (canceled) {
						Debug.Log("[Save File] Canceled");
						return;
					}
					// The folder is stored before saving, so the next dialog opens there.
					PreferencesModel.SessionPath = Path.GetDirectoryName(filePath);
					mainViewModel.SaveSessionAtPath(filePath);
				});
		}
	}
}
