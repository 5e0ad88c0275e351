using TorradorSessionMaker;
using TorradorSessionmaker;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The audio tab: shows the session's audio file and its length. A file chosen in the file dialog is
/// copied into the session; Clear removes it. The view model is created in Start.
/// </summary>
public class AudioTabViewFlat : MonoBehaviour, IAudioTabView
{
    [SerializeField]
    Text textFilename;
    [SerializeField]
    Text textAudioLength;
    [SerializeField]
    Button buttonClear;

    AudioTabViewModel audioTabViewModel;
    private void Start()
    {
        audioTabViewModel = new AudioTabViewModel();
        audioTabViewModel.Init(this);
    }

    public void SetFilename(string value)
    {
        textFilename.text = value;
        // Clearing needs an audio file.
        buttonClear.interactable = value != AudioTabViewModel.NO_AUDIOFILE_STRING;
    }

    public void SetAudioLength(string value)
    {
        textAudioLength.text = value;
    }

    public void OnClickSelectAudio()
    {
        NativeFileDialog.OpenFilePanel("Select Audio", "", new string[] { "mp3", "ogg", "wav" }, "Audio Files (mp3, ogg, wav)", (bool canceled, string filePath) =>
        {
            if (canceled)
            {
                Debug.Log("[Open File] Canceled");
                return;
            }
            audioTabViewModel.LoadAudiofileAtPath(filePath);
        });
    }

    public void OnClickClearAudio()
    {
        audioTabViewModel.clearAudioFile();
    }
}
