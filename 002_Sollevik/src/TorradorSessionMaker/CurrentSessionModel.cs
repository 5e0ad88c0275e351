/*
 * Holds the one session open in the editor as static state: either an editable Session_1_1 or,
 * when a file does not load as one, a finalized session description, along with its save path,
 * unsaved-changes flag, icon sprite and subliminal picture sprites. Property setters write into
 * the editable session and call OnSessionUpdated, which posts SessionUpdatedEvent and sets
 * HasUnsavedChanges, whose setter in turn posts SessionUpdatedSaveStatusEvent. Reinitialize and
 * LoadSessionFile replace the whole state and finish with a loaded event. Saving copies the icon
 * into the session as PNG before SessionFileHandler writes the file.
 */
using Shared;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityToolbag;

namespace TorradorSessionMaker {
    public class CurrentSessionModel {
        /// <summary>
        /// Null while a finalized session is open, because LoadSessionFile falls back to the
        /// finalized description only when this load returns null.
        /// </summary>
        private static Session_1_1 _currentSession;
        // New class to access finalized sessions
        private static FinalSessionDescription _currentFinalizedSession;

        private static bool _hasUnsavedChanges;

        private static string _currentSessionPath;

        public static string CurrentSessionPath { get => _currentSessionPath; }
        public static bool IsLooping {
            get {
                if (_currentSession == null)
                    return false;

                return _currentSession.IsLooping;
            }
            set {
                _currentSession.IsLooping = value;
                OnSessionUpdated();
            }
        }
        /// <summary>
        /// Title and Description read the finalized description first, so a finalized session shows
        /// its own name and text even though the editable session is null at that point.
        /// </summary>
        public static string Description {
            get {
                if (_currentFinalizedSession != null)
                    return _currentFinalizedSession.Description;

                return _currentSession.Description;
            }
            set {
                _currentSession.Description = value;

                OnSessionUpdated();
            }
        }

        public static string Title {
            get {
                if (_currentFinalizedSession != null)
                    return _currentFinalizedSession.Name;

                return _currentSession.Name;
            }
            set {
                _currentSession.Name = value;

                OnSessionUpdated();
            }
        }

        public static string HypnoticEffect {
            get {
                if (_currentSession == null)
                    return null;

                return _currentSession.HypnoticEffect;
            }
            set {
                _currentSession.HypnoticEffect = value;
                OnSessionUpdated();
            }
        }

        public static string TextScript {
            get { return _currentSession.textScript; }
            set {
                _currentSession.textScript = value;
                OnSessionUpdated();
            }
        }

        public static Session.MindSyncSettings MindSyncSettings {
            get {
                if (_currentSession == null)
                    return null;

                return _currentSession.mindSyncSettings;
            }
            set {
                if (_currentSession == null)
                    return;

                _currentSession.mindSyncSettings = value;
                OnSessionUpdated();
            }
        }

        public static Session.TextSubliminals TextSubliminals {
            get {
                if (_currentSession == null)
                    return null;

                return _currentSession.textSubliminals;
            }
            set {
                if (_currentSession == null)
                    return;

                _currentSession.textSubliminals = value;
                OnSessionUpdated();
            }
        }

        public static Session.SubliminalSettings TextSubliminalSettings {
            get {
                if (_currentSession == null)
                    return null;

                return _currentSession.TextSubliminalsSettings;
            }
            set {
                if (_currentSession == null)
                    return;

                _currentSession.TextSubliminalsSettings = value;
                OnSessionUpdated();
            }
        }

        public static Session.SubliminalSettings ImageSubliminalsSettings {
            get {
                return _currentSession.ImageSubliminalsSettings;
            }
            set {
                if (_currentSession == null)
                    return;

                _currentSession.ImageSubliminalsSettings = value;
                OnSessionUpdated();
            }
        }

        public class SessionLoadedEvent { }

        public class SessionUpdatedEvent { }
        public class SessionUpdatedSaveStatusEvent { }

        public class FinalizedSessionLoadedEvent { }

        public static void Reinitialize() {
            SessionFileHandler.ResetTempFolder();

            _currentSessionPath = null;
            _currentFinalizedSession = null;

            _currentSession = new Session_1_1();
            // Every new session starts with this name, which MainViewModel also offers as the
            // default save file name.
            _currentSession.Name = "NewSession1";
            _sessionIcon = null;
            ReloadAllPicturesForSession();
            //invoke Event "session loaded"
            HasUnsavedChanges = false;
            EventBus.Instance.PostEvent(new SessionLoadedEvent());
        }

        /// <summary>
        /// Every assignment posts SessionUpdatedSaveStatusEvent, even when the value does not
        /// change, so saving and loading refresh the save status each time.
        /// </summary>
        public static bool HasUnsavedChanges {
            get {
                return _hasUnsavedChanges;
            }
            set {
                _hasUnsavedChanges = value;
                EventBus.Instance.PostEvent(new SessionUpdatedSaveStatusEvent());
            }
        }

        //audiofile stats
        public static string AudioFileName {
            get {
                if (_currentSession != null && _currentSession.audiofile != null)
                    return _currentSession.audiofile.Path;

                return "";
            }
        }

        public static float AudioFileLength {
            get {
                if (_currentSession != null && _currentSession.audiofile != null) {
                    // The length is read from the file lazily: a stored positive length is
                    // returned as is, and a stored 0 triggers a reload, for example right after
                    // LoadAudioAtPath resets it to 0.
                    if (_currentSession.Audiolength > 0)
                        return _currentSession.Audiolength;

                    ReloadAudioLengthFromAudioFile();
                    return _currentSession.Audiolength;
                }
                // With no session or no audio file, the reported length is 0.
                return 0;
            }
        }

        //pngs
        private static Sprite _sessionIcon;
        public static Sprite SessionIcon {
            get {
                return _sessionIcon;
            }
            set {
                _sessionIcon = value;
                OnSessionUpdated();
            }
        }

        private static List<Sprite> _sessionSubliminalPictures;

        private static Texture2D _texture;

        public static bool hasSession() {
            return _currentSession != null;
        }

        public static void LoadSessionFile(string filePath) {
            // The temp folder is reset before the new file is loaded, and the finalized
            // description is dropped so the Title and Description getters stop reading the
            // previous one.
            SessionFileHandler.ResetTempFolder();
            _currentFinalizedSession = null;

            _currentSession = SessionFileHandler.LoadSessionFile(filePath);
            _currentSessionPath = filePath;
            HasUnsavedChanges = false;

            //_currentFinalizedSession aim is to collect data from finalized sessions.
            if (_currentSession == null) {
                // A null result means the file did not load as an editable session. It is then
                // read as a finalized session, which posts FinalizedSessionLoadedEvent instead of
                // SessionLoadedEvent and returns early.
                _currentFinalizedSession = SessionFileHandler.LoadFinalizedSession();

                if (_currentFinalizedSession.ContainsIconPng) {
                    LoadIconFromSession(_currentFinalizedSession.IconData);
                } else {
                    _sessionIcon = null;
                }

                ReloadAllPicturesForSession();
                EventBus.Instance.PostEvent(new FinalizedSessionLoadedEvent());
                return;
            }
            // this is the same but with the current session.
            if (_currentSession.ContainsIconPng) {
                LoadIconFromSession(_currentSession.IconData);
            } else {
                _sessionIcon = null;
            }

            ReloadAllPicturesForSession();

            EventBus.Instance.PostEvent(new SessionLoadedEvent());
        }

        private static void LoadIconFromSession(byte[] currentSessionIconData) {
            // One shared texture is reused for every icon, so loading an icon replaces the pixels
            // seen through any earlier icon sprite; the 2x2 size is a placeholder that LoadImage
            // replaces with the image's own size.
            if (_texture == null)
                _texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);

            _texture.LoadImage(currentSessionIconData);
            // The sprite covers the whole texture, with its pivot at the bottom left. Unlike
            // LoadIconFile, setting the field directly neither posts an update event nor marks
            // unsaved changes.
            _sessionIcon = Sprite.Create(_texture, new Rect(0f, 0f, _texture.width, _texture.height), Vector2.zero);
        }

        /// <summary>
        /// Shared by all setters that change session content: it posts one SessionUpdatedEvent,
        /// then sets the unsaved flag, which posts its own save status event.
        /// </summary>
        private static void OnSessionUpdated() {
            EventBus.Instance.PostEvent(new SessionUpdatedEvent());
            HasUnsavedChanges = true;
        }

        public static bool hasKnownSavePath() {
            return _currentSessionPath != null;
        }

        /// <summary>
        /// Writes to the path remembered from the last load or Save As; callers check
        /// hasKnownSavePath first, as MainViewModel does, because a new session has no path.
        /// </summary>
        public static void SaveSessionFile() {
            // write data from the UI
            WriteIconDataToSession();

            SessionFileHandler.SaveSessionFile(_currentSession, _currentSessionPath);
            HasUnsavedChanges = false;
        }

        public static void SaveSessionFileAs(string filePath) {
            // write data from the UI
            WriteIconDataToSession();

            SessionFileHandler.SaveSessionFile(_currentSession, filePath);
            // The path is remembered only after the save call, so later plain saves go to the new
            // file.
            _currentSessionPath = filePath;
            HasUnsavedChanges = false;
        }

        private static void WriteIconDataToSession() {
            if (SessionIcon == null) {
                _currentSession.ContainsIconPng = false;
                _currentSession.IconData = null;
            } else {
                _currentSession.ContainsIconPng = true;
                // The sprite's whole texture is encoded; for icons, this is the shared texture
                // holding the most recently loaded image.
                _currentSession.IconData = _sessionIcon.texture.EncodeToPNG();
            }
        }

        public static void LoadAudioAtPath(string filePath) {
            if (_currentSession != null && _currentSession.audiofile != null) {
                // The previous audio file is removed first. The session then gets an empty
                // AudioFile and a length of 0, so AudioFileLength rereads the length once a path
                // is set.
                SessionFileHandler.RemoveAudioFile(_currentSession.audiofile.Path);
            }
            _currentSession.audiofile = new Session.AudioFile();
            _currentSession.Audiolength = 0;
            //copy the audio file first so we can create with real file paths
            Dispatcher.InvokeAsync(() => {
                SessionFileHandler.CopyAudioFileAndUpdateSessionModel(filePath);
            });
        }

        public static void SetAudioFileLoaded(string fileName) {
            // Sets the path on the AudioFile created by LoadAudioAtPath; the resulting update
            // event is one that AudioTabViewModel handles by reloading name and length.
            _currentSession.audiofile.Path = fileName;

            OnSessionUpdated();
        }

        public static void ClearAudio() {
            // Expects an audio file to be set, since its path is passed on before the field is
            // cleared.
            SessionFileHandler.RemoveAudioFile(_currentSession.audiofile.Path);
            _currentSession.audiofile = null;
            _currentSession.Audiolength = 0;

            OnSessionUpdated();
        }

        private static void ReloadAudioLengthFromAudioFile() {
            if (_currentSession == null || _currentSession.audiofile == null)
                return;

            // The length is zeroed first, so an empty temp path or an unreadable tag leaves 0, and
            // the next AudioFileLength read tries again.
            _currentSession.Audiolength = 0;
            string tempPath = SessionFileHandler.getPathForAudioFile(_currentSession.audiofile.Path);
            if (tempPath.Length <= 0)
                return;

            // The Crosstales record reads the file's tags, and its Duration becomes the stored
            // length.
            Crosstales.DJ.Model.Record record = new Crosstales.DJ.Model.Record(tempPath, true, false);
            if (!record.isTagLoaded) {
                Debug.LogError("could not load " + tempPath);
                return;
            }


            // this is the duration of the file
            _currentSession.Audiolength = record.Duration;
        }

        public static void LoadIconFile(string filePath) {
            byte[] fileData = File.ReadAllBytes(filePath);

            if (_texture == null)
                _texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);

            _texture.LoadImage(fileData);
            // Assigning through SessionIcon, unlike loading the icon from a session file, posts an
            // update event and marks unsaved changes.
            SessionIcon = Sprite.Create(_texture, new Rect(0f, 0f, _texture.width, _texture.height), Vector2.zero);
        }

        public static void ReloadAllPicturesForSession() {
            // Rebuilt from the files on every call, so the list always matches the folder
            // contents; the textures of the previous list are freed.
            _sessionSubliminalPictures?.ForEach(picture => UnityEngine.Object.Destroy(picture.texture));
            _sessionSubliminalPictures = new List<Sprite>();

            var subList = SessionFileHandler.GetSublimPictures();
            foreach (var subliminal in subList) {
                byte[] fileData = File.ReadAllBytes(subliminal);

                // Each sprite gets its own texture and is named after its file; for example, a
                // path ending in a.png gives the name a.png.
                Sprite tempSprite = LoadSprite(fileData, Path.GetFileName(subliminal));

                _sessionSubliminalPictures.Add(tempSprite);
            }
        }

        private static Sprite LoadSprite(byte[] iconData, string fileName) {
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(iconData);
            Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
            sprite.name = fileName;
            return sprite;
        }

        public static List<Sprite> GetSublimPictures() {
            // Null until the first reload, which both Reinitialize and LoadSessionFile run.
            return _sessionSubliminalPictures;
        }

        public static void AddSublimPictures(string[] filePaths) {
            // The files change first, and the sprite list is rebuilt from them before the update
            // event is posted.
            SessionFileHandler.AddSublimPictures(filePaths);
            ReloadAllPicturesForSession();
            OnSessionUpdated();
        }

        public static void RemoveSubliminalPicture(string selectedItemName) {
            SessionFileHandler.RemoveSubliminalPicture(selectedItemName);
            ReloadAllPicturesForSession();
            OnSessionUpdated();
        }

        public static string GetFinalizedTitle() {
            if (_currentFinalizedSession == null)
                return "";

            return _currentFinalizedSession.Name;
        }

        public static string GetFinalizedDescription() {
            if (_currentFinalizedSession == null)
                return "";

            return _currentFinalizedSession.Description;
        }

        public static bool isFinalizedSession() {
            return _currentFinalizedSession != null;
        }
    }
}
