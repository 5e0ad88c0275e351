using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Crosstales.DJ.Model;
using UnityEngine;
using System.Collections.Generic;
using Crosstales.DJ;

/// <summary>
/// Responsible for starting up all modules at the right time (eg, starting TextSubliminalsManager and ImageSubliminalManager right when the Session audio cue starts playing
/// while also ensuring that everything shuts down when the Session finishes (or, if looped, restarts).
/// </summary> 
public class SessionManager : MonoBehaviour {


    /// <summary>
    /// Seconds of countdown between the session length being set and StartSession running; also the
    /// delay before the first run.
    /// </summary>
    public float SecondsToStart = 5.0f;

    public bool SessionIsLooping = false;

    public AudioSource AudioFile;

    [SerializeField] private Turntable _turntable;

    public HypnoScriptPresenter HypnoScript;
    public TextSubliminalsManager TextSubliminalsManager;
    public BrainSyncDown MindSyncManager;
    public SpiralChanger SpiralChanger;
    public PictureSubliminalManager PictureSubliminalManager;

    [SerializeField] private float sessionLength = 0;
    private float timer = 0;
    private bool sessionRunning = false;
    private bool initialized = false; //this variable is used to avoid Update() running before everything 

    [SerializeField]
    private bool OverrideForHardCodedSession = false;

    private bool hypnoScriptLoaded = false;

    private Session_1_1 session;
    private string sessionFile;

    private const float SESSION_MAX_LENGTH = 1800f; //30 minutes if session is not unlocked via ForceUnlockBool in generalManager

    // Use this for initialization
    void Start () {

        //if I'm using this prefab in an older build without TTS, then just default to current behavior
        if (AudioFile != null && AudioFile.clip != null || HypnoScript != null)
        {
            //if for example, this is a hard coded session loaded from ScriptableObjects instead of persister, the default values aren't really available until runtime, so do that now.
            if(HypnoScript != null && OverrideForHardCodedSession) {
                HypnoScript.LoadHardCodedSession();
                SetTimerFromSessionLength();
            }
        }
        else if (OverrideForHardCodedSession && sessionLength > 0) { 
            // Any positive value keeps Update's countdown branch live; SetTimerFromSessionLength
            // then overwrites it with SecondsToStart.
            this.timer = 1; //this just aggressively bypasses the if/else check below so that we can start at the timer 0.
            SetTimerFromSessionLength();
            initialized = true;
        }

        if (OverrideForHardCodedSession) {
            //load spiral style if we know it
            string cacheSpiralStyle = PlayerPrefs.GetString(FindObjectOfType<GeneralManager>().currentScenePrefKey);
            if (SpiralChanger == null)
                SpiralChanger = FindObjectOfType<SpiralChanger>(); //fetch prefab
            if (!string.IsNullOrEmpty(cacheSpiralStyle))
            {
                SpiralChanger.SetSpiral(cacheSpiralStyle);
            }
        }

    }

    //for overriding sessionManager with the settings for default MindMassages,
    public void initFromMindMassagePrefab(GameObject mindMassagePrefab)
    {
        // The instance is created only to read its settings and length; MindSyncManager takes its
        // configuration from it.
        MindMassage mindMassage = Instantiate(mindMassagePrefab).GetComponent<MindMassage>();
        MindSyncManager.InitFromMindMassage(mindMassage);

        OverrideForHardCodedSession = true;
        SessionIsLooping = false;
        MindSyncManager.gameObject.SetActive(true);
        //disable all other systems for the time being (introduces duplication, but whatever)
        TextSubliminalsManager.enabled = false;
        PictureSubliminalManager.enabled = false;
        HypnoScript.gameObject.SetActive(false);
        // Cleared so SetTimerFromSessionLength and StartSession skip the script for this session
        // type.
        HypnoScript = null;

        //get length (note this doesn't work if you don't set remote in MindMassage prefab!
        sessionLength = mindMassage.GetLength();
        SetTimerFromSessionLength();


        //load spiral from local storage
        initialized = true;
        string cacheSpiralStyle = PlayerPrefs.GetString(FindObjectOfType<GeneralManager>().currentScenePrefKey);
        if (!string.IsNullOrEmpty(cacheSpiralStyle))
        {
            SpiralChanger.SetSpiral(cacheSpiralStyle);
        }
    }

    public void initFromSessionFile(string sessionFile) { 
        //Mp3, sublim file stuff
        this.sessionFile = sessionFile; //temporarily save this path until it's time to save session length.
        // Session assets live in a folder named after the session file without its extension, e.g.
        // "calm.ses" maps to ".v1Sessions/calm/".
        string targetFolderForAssets = Application.persistentDataPath + "/.v1Sessions";
        string sessionAssetPath = targetFolderForAssets + "/" + Path.GetFileNameWithoutExtension(sessionFile) + "/";

        var binaryFormatter = new BinaryFormatter();
        // The binder limits which types the file may instantiate; any other type makes Deserialize
        // throw and is caught below.
        binaryFormatter.Binder = new SessionFileBinder();
        FileStream sessionFileStream = File.Open(sessionFile, FileMode.Open);

        Session_1_1 sessionData = null;
        try
        {
            Session openedSession = (Session)binaryFormatter.Deserialize(sessionFileStream); //can throw exceptions

            // Version 1 files carry a second serialized object, the addendum, right after the core
            // session in the same stream.
            if (openedSession.formatVersion == 1)
            {
                SessionAddendumV1 sessionAddendumV1 = (SessionAddendumV1)binaryFormatter.Deserialize(sessionFileStream); //can throw exceptions
                sessionData = new Session_1_1(openedSession, sessionAddendumV1);
            }
            else //have to generate Session_1_1 with a blank addendum
            {
                sessionData = new Session_1_1(openedSession, null);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }

        // If deserialization threw, session stays null and the session is left for the hub.
        session = sessionData;

        sessionFileStream.Close();
        if (session == null)
        {
            QuitSession();
            return;
        }

        GeneralManager gm = FindObjectOfType<GeneralManager>();

        //check for whether this session override loops or not
        SessionIsLooping = session.IsLooping;
        // A global loop override from GeneralManager takes priority over the file's own IsLooping.
        if (gm.overrideIsSet)
            SessionIsLooping = gm.overrideShouldLoop;

        //load spiral style (prioritize local overides over file since we only write file when starting a session fresh and can't detect overrides then.
        string cacheSpiralStyle = PlayerPrefs.GetString(gm.currentScenePrefKey);
        if (!string.IsNullOrEmpty(cacheSpiralStyle))
        {
            SpiralChanger.SetSpiral(cacheSpiralStyle);
        }
        else if (!string.IsNullOrEmpty(session.HypnoticEffect))
        {
            SpiralChanger.SetSpiral(session.HypnoticEffect);
        }

        //set Mindsync
        var sync = session.mindSyncSettings;
        // MindSync stays on only when at least one of its three effects is enabled; otherwise its
        // object is turned off.
        if (sync != null && 
            (sync.UseBinauralBeats || sync.UseIsochronicTones || sync.UseSlowStrobe )){
            MindSyncManager.InitFromFileSettings(sync);
        }
        else { 
            MindSyncManager.gameObject.SetActive(false);
        }
        //add subliminals - just the text ones for now
        if (session.textSubliminals != null && !string.IsNullOrEmpty(session.textSubliminals.Subliminals))
        {
            Session.TextSubliminals ts = session.textSubliminals;
            TextSubliminalsManager.SetupWithNewSublims(ts.Subliminals);

            // K.I.S.S.: set and forget, unless we find a reason to have this be an instance and have more sessions running than the active one
            if (session.TextSubliminalsSettings != null)
                TextSubliminalsManager.SetSubliminalSettings(session.TextSubliminalsSettings);

            TextSubliminalsManager.gameObject.SetActive(true);
        }
        else
        {
            //assume somestate could be dirty (Editor only), so make sure they're not leftover.
            TextSubliminalsManager.enabled = false;
        }


        //PICTURE SUBS
        if (Directory.Exists(sessionAssetPath + "sublimpics/")) {
            // Directory  files into array of filepath strings
            List<string> sublimPicsFilePaths = new List<string>();
            // Every file in the folder is passed on, whatever its extension.
            sublimPicsFilePaths.AddRange(Directory.GetFiles(sessionAssetPath + "sublimpics/"));

            if (sublimPicsFilePaths.Count > 0)
            {
                PictureSubliminalManager.LoadSubliminalPictures(sublimPicsFilePaths.ToArray());

                if (session.ImageSubliminalsSettings != null)
                    PictureSubliminalManager.SetSubliminalSettings(session.ImageSubliminalsSettings);

                PictureSubliminalManager.gameObject.SetActive(true);
            }
            else
            {
                //assume somestate could be dirty (Editor only), so make sure they're not leftover.
                this.PictureSubliminalManager.enabled = false;
            }
        }
        else {
            //assume somestate could be dirty (Editor only), so make sure they're not leftover.
            this.PictureSubliminalManager.enabled = false;
        }

        //HYPNOSIS SCRIPT
        bool hasTextScript = !string.IsNullOrEmpty(session.textScript);
        HypnoScript.gameObject.SetActive(hasTextScript);
        if(hasTextScript)
            hypnoScriptLoaded = HypnoScript.InitWithTextScript(session.textScript);

        //AUDIO
        if (session.audiofile != null && !string.IsNullOrEmpty(session.audiofile.Path))
        {
            Record record = new Record(sessionAssetPath + session.audiofile.Path, false, true);

            // Assigning the record here lets SetTimerFromSessionLength read its Duration later.
            _turntable.Record = record;

            //A. start audio, and wait for audio file to load. This enables the length to be detectable.
            _turntable.Volume = 0f;
            // Played silently so the clip loads and its duration becomes known;
            // WaitForRecordLengthReady stops it and restores volume one second later.
            _turntable.Play();
            Invoke("WaitForRecordLengthReady", 1f);

        }
        else {
            SetTimerFromSessionLength();
            // With no audio, initialized is set here directly because no delayed length check will
            // run.
            initialized = true;
        }
    }

    /// <summary>
    /// Runs one second after silent playback began; assumes the clip has loaded by then, otherwise
    /// Duration may still be unset.
    /// </summary>
    void WaitForRecordLengthReady() {
        _turntable.Stop();
        _turntable.Volume = 1f;
        SetTimerFromSessionLength();
    }

    //call this after the audio file has been loaded from disk and sessionTime has been established. 
    void SetTimerFromSessionLength() {

        //A. TRY to set the session length to that of the audioclip
        if (_turntable != null)
        {
            if (_turntable.Record != null)
            {
                // Audio duration is the baseline; the script length below may only lengthen it.
                sessionLength = _turntable.Record.Duration;
                Debug.Log("setting sessionLength from turntable record: " + sessionLength);
                initialized = true;
            }

        }

        //B. TRY to set the session length to that of the TextScript, if that longer
        if (HypnoScript != null)
        {
            if (hypnoScriptLoaded || OverrideForHardCodedSession)
            {
                // Session length is the longer of audio and script, e.g. 900 s audio with a 1000 s
                // script gives 1000 s.
                sessionLength = Mathf.Max(sessionLength, HypnoScript.getLength());
                Debug.Log("setting sessionLength from MAX(HypnoScript,audioclip): " + sessionLength);
                initialized = true;
            }
        }

        //C. Fall back to using the length of the custom, if that is longer.
        if(sessionLength<1) { 
            // Used only when neither audio nor script gave at least one second.
            sessionLength = MindSyncManager.GetCustomLength();
            //D. Use 10 min if all else fails. This should only be used for creator sessions.
            if (sessionLength < 1)
            {
                // 600 seconds, ten minutes.
                sessionLength = 600;
            }
            Debug.Log("setting sessionLength: " + sessionLength);
            initialized = true;
        }

        //DEMO: if we're in DemoMode, cap the session to SESSION_MAX_LENGTH
        if ( GeneralManager.isDemoMode())
            if (sessionLength > SESSION_MAX_LENGTH) {
                // Demo builds cap length at 1800 s; a 2400 s session plays for 30 minutes.
                sessionLength = SESSION_MAX_LENGTH;
            }

        // The timer first counts down the start delay; StartSession then reloads it with
        // sessionLength.
        timer = SecondsToStart; //now when timer expires, we're ready
    }
	
	// Update is called once per frame
	void Update ()
    {
        //we don't want to do anything until the timer (which is dependent on all data being loaded & length being set) has kicked off
        if (!initialized)
            return;

        // One timer serves two phases: the pre-start delay while sessionRunning is false, then the
        // session itself.
        if (timer > 0)
        {
            timer -= Time.deltaTime; //count down timer

            if (timer <= 0) //when zero is reached, run command
            {
                if(!sessionRunning)
                {
                    StartSession();
                }
                else // session is over
                {
                    // Cleared before restart or quit; RestartSession sets it back to true.
                    sessionRunning = false;

                    //either loop or quit
                    if (SessionIsLooping)
                    {
                        RestartSession();
                        // RestartSession already sets the timer; this repeats that value.
                        timer = sessionLength;
                    }
                    else
                    {
                        QuitSession();
                    }
                }
                
            }
        }

    }


    //Shut down all sessions, take user back to our main scene
    void QuitSession()
    {
        // Exiting is delegated; if no QuitSessionOnEscape exists, the session just stays idle with
        // the timer at or below zero.
        QuitSessionOnEscape quitter = FindObjectOfType<QuitSessionOnEscape>();
        if (quitter)
        {
            quitter.ExitSession();
        }
    }

    void RestartSession()
    {
        sessionRunning = true;
        timer = sessionLength;

        if(AudioFile != null)
        {
            AudioFile.Play();
        }

        if(_turntable != null)
        {
            if(_turntable.Record != null)
            {
                _turntable.Play();
            }    
        }

        if(HypnoScript != null)
        {
            HypnoScript.RestartScript();
        }


        if (MindSyncManager != null && MindSyncManager.isActiveAndEnabled)
        {
            // -1 is passed for looping sessions instead of a finite length.
            if (SessionIsLooping)
                MindSyncManager.SetSessionTime(-1);
            else
                MindSyncManager.SetSessionTime(sessionLength);

            if (OverrideForHardCodedSession)
            {
                MindSyncManager.HardcodedSessionStartNow();
            }
            else
            {
                MindSyncManager.StartNow();
            }
        }

    }

    void StartSession()
    {
        TorradorVrManager vrManager = FindObjectOfType<TorradorVrManager>();
        if (vrManager)
        {
            vrManager.resetQuality();
        }

        //skip reporting for fake "session"
        if (!OverrideForHardCodedSession)
        {
            if (_turntable != null)
            {
                if (_turntable.Record != null)
                {
                    session.Audiolength = _turntable.Record.Duration;
                }
            }
            if (HypnoScript != null && hypnoScriptLoaded)
            {
                session.textscriptLength = HypnoScript.getLength();
            }
            if(session.mindSyncSettings != null)
            {
                // The custom length is copied back so it is stored with the session.
                session.mindSyncSettings.CustomLength = MindSyncManager.GetCustomLength();
            }

            session.formatVersion = 1;

            var binaryFormatter = new BinaryFormatter();
            // Truncate empties the existing file; it must already exist or Open throws.
            var sessionFileStream = File.Open(sessionFile, FileMode.Truncate);

            //WRITE EVERYTHING BACK (1_1 now supports copying session length)
            binaryFormatter.Serialize(sessionFileStream, session.getSessionCore()); //the first write in MIGHT have been Session_1_1, but now an in-memory conversion happens (1_1_alpha1 -> original Session -> Session_1_1) So this is ALWAYS the core session
            binaryFormatter.Serialize(sessionFileStream, session.getAddedndumV1()); //had to have a way to separate Session.formatVersion 1.0.0.0 from the 1.1.0 stuff, so that if you're on 1.0.0.0, it just ignores it. So these are now separate.

            sessionFileStream.Close();
        }

        sessionRunning = true;
        // From here the countdown measures the session itself; reaching zero triggers loop or quit
        // in Update.
        timer = sessionLength;

        if (_turntable != null)
        {
            if (_turntable.Record != null)
            {
                _turntable.Play();
            }
        }

        if (HypnoScript != null)
        {
            HypnoScript.RestartScript();
        }

        if (MindSyncManager != null && MindSyncManager.isActiveAndEnabled)
        {
            if (SessionIsLooping)
                MindSyncManager.SetSessionTime(-1);
            else
                MindSyncManager.SetSessionTime(sessionLength);

            if (OverrideForHardCodedSession)
            {
                MindSyncManager.HardcodedSessionStartNow();
            }
            else
            {
                MindSyncManager.StartNow();
            }
        }

    }

    //restricts session file contents to the session data types of this program and plain values
    internal sealed class SessionFileBinder : SerializationBinder
    {
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            // Tries the fully qualified name first, then falls back to looking it up in the
            // session assembly by name.
            System.Type type = System.Type.GetType(typeName + ", " + assemblyName);
            if (type == null)
                type = typeof(Session).Assembly.GetType(typeName);
            if (type == null || !IsPermitted(type))
                throw new SerializationException("Unexpected type in session file: " + typeName);
            return type;
        }

        private static bool IsPermitted(System.Type type)
        {
            // Arrays are allowed when their element type is allowed, checked recursively.
            if (type.IsArray)
                return IsPermitted(type.GetElementType());
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(System.DateTime) || type == typeof(System.TimeSpan))
                return true;
            // Only List<T> is allowed among generics, and only when all its type arguments are
            // allowed.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return type.GetGenericArguments().All(IsPermitted);
            // Any other type must come from the session assembly and must not be a delegate.
            return type.Assembly == typeof(Session).Assembly && !typeof(System.Delegate).IsAssignableFrom(type);
        }
    }


}
