/*
 * Fills two import-option panels with text, a button label and a button event chosen by the
 * runtime platform, and makes sure the import folder exists. OnEnable works out the platform,
 * which can be replaced by a debug platform inside the editor. It builds an ImportOption for each
 * panel from one of the Create methods and hands it to the primary and secondary
 * ImportOptionBinder. Every option routes its button to one of two inspector-assigned UnityEvents,
 * local or wireless. Folder creation and the desktop and Android descriptions both get their path
 * from GetDesiredImportFolder, so the text names the folder the code creates.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

public class ImportOptionsManager : MonoBehaviour
{
    /// <summary>
    /// Plain data handed to an ImportOptionBinder: the panel's explanatory text, its button caption
    /// and the event the button raises.
    /// </summary>
    public class ImportOption
    {
        public string Description;
        public string ButtonText;
        public UnityEvent ButtonEvent;
    }

    /// <summary>
    /// Raised by the button of every local-import option; assigned in the inspector.
    /// </summary>
    [SerializeField] private UnityEvent LocalImportButtonEvent;
    /// <summary>
    /// Raised by the button of both wireless-import options.
    /// </summary>
    [SerializeField] private UnityEvent WirelessImportButtonEvent;

    [SerializeField] private ImportOptionBinder PrimaryOption;
    [SerializeField] private ImportOptionBinder SecondaryOption;

    /// <summary>
    /// Lets the editor preview another platform's options. It has no effect in built players,
    /// because only the three editor platforms are replaced below.
    /// </summary>
    [SerializeField] private bool UseDebugPlatform;
    [SerializeField] private RuntimePlatform DebugPlatform;

    private void OnEnable()
    {
        var targetPlatform = Application.platform;
        if (UseDebugPlatform)
        {
            // Only editor platforms are swapped. For example, WindowsEditor with DebugPlatform =
            // Android takes the Android branch below, while a real player keeps its own platform.
            switch (targetPlatform)
            {
                case RuntimePlatform.LinuxEditor:
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.WindowsEditor:
                    targetPlatform = DebugPlatform;
                    break;
            }
        }

        // Desktop players and editors lead with local import, and phones lead with wireless
        // import. A platform not listed here leaves both binders untouched.
        switch (targetPlatform)
        {
            case RuntimePlatform.LinuxPlayer:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.LinuxEditor:
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.WindowsEditor:
                PrimaryOption.SetOption(CreateOptionDesktopLocal());
                SecondaryOption.SetOption(CreateOptionDesktopWireless());
                break;

            case RuntimePlatform.IPhonePlayer:
                PrimaryOption.SetOption(CreateOptionPhoneWireless());
                SecondaryOption.SetOption(CreateOptionIphoneLocal());
                break;

            case RuntimePlatform.Android:
                PrimaryOption.SetOption(CreateOptionPhoneWireless());
                SecondaryOption.SetOption(CreateOptionAndroidLocal());
                break;
        }
        // Runs on every platform, phones included, each time the component is enabled; it does
        // nothing when the folder already exists.
        CreateImportFolderIfNeeded();
    }

    private void CreateImportFolderIfNeeded()
    {
        var importFolder = GetDesiredImportFolder();

        // Directory.CreateDirectory also creates missing parent folders and returns the folder
        // info, whose Exists flag decides which message is logged.
        if (!Directory.Exists(importFolder))
        {
            var folder = Directory.CreateDirectory(importFolder);
            if (folder != null && folder.Exists)
            {
                Debug.Log(folder.Name + "successfully created");
            }
            else
            {
                Debug.LogError("failed to create torrador_imports subfolder");
            }
        }
    }

    private static String SLASH = "/";
    /// <summary>
    /// Example: a Documents folder of /home/u/Documents gives /home/u/Documents/torrador_imports.
    /// The forward slash is appended as is on every platform.
    /// </summary>
    private static String GetDesiredImportFolder()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + SLASH + "torrador_imports";
    }

    /// <summary>
    /// Puts the current import folder path into the text so the user knows where to place .torrador
    /// files.
    /// </summary>
    private ImportOption CreateOptionDesktopLocal()
    {
        var result = new ImportOption();

        String importFolder = GetDesiredImportFolder();

        result.Description = "To import session files you have on your computer, please put the session files (.torrador files) into the following folder on your computer: " + importFolder + "\n" +
            "Then proceed to the local import screen.";
        result.ButtonText = "Local Import";
        result.ButtonEvent = LocalImportButtonEvent;

        return result;
    }

    private ImportOption CreateOptionDesktopWireless()
    {
        var result = new ImportOption();

        result.Description = "If you have SessionMaker running on another computer you can transfer files via Wifi. Please select \"Transfer via Wifi\" in SessionMaker, then proceed to the wireless import screen. " +
            "Both devices must be on the same Wifi and you might have to configure your computer's firewall.";
        result.ButtonText = "Wireless Import";
        result.ButtonEvent = WirelessImportButtonEvent;

        return result;
    }

    /// <summary>
    /// Same text, caption and WirelessImportButtonEvent as CreateOptionDesktopWireless.
    /// </summary>
    private ImportOption CreateOptionPhoneWireless()
    {
        var result = new ImportOption();

        result.Description = "If you have SessionMaker running on another computer you can transfer files via Wifi. Please select \"Transfer via Wifi\" in SessionMaker, then proceed to the wireless import screen. " +
            "Both devices must be on the same Wifi and you might have to configure your computer's firewall.";
        result.ButtonText = "Wireless Import";
        result.ButtonEvent = WirelessImportButtonEvent;

        return result;
    }

    /// <summary>
    /// Builds the same text as the desktop local option, including the path from
    /// GetDesiredImportFolder.
    /// </summary>
    private ImportOption CreateOptionAndroidLocal()
    {
        var result = new ImportOption();

        String importFolder = GetDesiredImportFolder();

        result.Description = "To import session files you have on your computer, please put the session files (.torrador files) into the following folder on your computer: " + importFolder + "\n" +
            "Then proceed to the local import screen.";
        result.ButtonText = "Local Import";
        result.ButtonEvent = LocalImportButtonEvent;

        return result;
    }
    
    /// <summary>
    /// Unlike the other local options, this text gives no folder path and points the user to the
    /// device's file sharing instead.
    /// </summary>
    private ImportOption CreateOptionIphoneLocal()
    {
        var result = new ImportOption();

        result.Description = "You can use \"iTunes File Sharing\" to move session files (.torrador files) onto your device. " +
            "If you have already done so, proceed to the local import screen.";
        result.ButtonText = "Local Import";
        result.ButtonEvent = LocalImportButtonEvent;

        return result;
    }
}
