using UnityEngine;

namespace _Project.SessionMaker {
    /// <summary>
    /// The folders the session maker's file dialogs start in, kept in PlayerPrefs: where sessions
    /// were last loaded or saved, and where pictures were last added from.
    /// </summary>
    public static class PreferencesModel {
        private const string KEY_SESSION_PATH = "sessionPath";
        private const string KEY_IMAGES_PATH = "imagesPath";

        public static string SessionPath {
            get => PlayerPrefs.GetString(KEY_SESSION_PATH, "");
            set => PlayerPrefs.SetString(KEY_SESSION_PATH, value);
        }

        public static string ImagesPath {
            get => PlayerPrefs.GetString(KEY_IMAGES_PATH, "");
            set => PlayerPrefs.SetString(KEY_IMAGES_PATH, value);
        }
    }
}
