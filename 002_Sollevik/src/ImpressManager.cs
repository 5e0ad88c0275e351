using System.IO;
using UnityEngine;

using System;
using TMPro;

public class ImpressManager : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI targetText;

    // Start is called before the first frame update
    void Start()
    {
        ReadFromFile();
        GeneralManager generalManager = GameObject.FindObjectOfType<GeneralManager>();
        if (generalManager)
        {
            generalManager.DownloadLegalText();
        }
    }

    void ReadFromFile()
    {
        String filepath = "Assets/Resources/legal/legal.txt";
        String downloadFilePath = Application.persistentDataPath + "/legal.txt";
        if (File.Exists(downloadFilePath))
        {
            filepath = downloadFilePath;
        }
        else if (!File.Exists(filepath))
        {
            // A built player has no project folder: the bundled text is read as a resource.
            targetText.text = Resources.Load<TextAsset>("legal/legal").text;
            return;
        }
        StreamReader reader = new StreamReader(filepath);
        string text = reader.ReadToEnd();
        targetText.text = text;
        reader.Close();
    }

    public void ReloadImpress()
    {
        ReadFromFile();
    }
}
