/*
 * Drives the session-transfer menu by passing button presses to the child SessionTransmitter and
 * reflecting its state back into the UI. On the receiving side, Start shows only the look-around
 * button. Discovery then fills up to three server buttons, and a click connects to that button's
 * address. Once a file list arrives over the event bus, its entries are requested one at a time,
 * advancing on each FileReceivedEvent and stopping the client after the last. The status line is
 * rebuilt every frame from the transmitter's state and status text.
 */
using System.Collections.Generic;
using UnityEngine;

public class SessionTransmissionController : MonoBehaviour
{

    public enum WifiTransferState
    {
        OFF,
        ERROR,
        LOOKING_FOR_SERVER,
        STARTING_SERVER,
        STARTING_CLIENT,
        WAITING_FOR_CONNECTIONS,
        CONNECTING,
        CONNECTED,
        TRANSMITTING,
        SHUTTING_DOWN
    }

    /// <summary>
    /// Server addresses in the same order as the buttons, so button i connects to targetIPs[i];
    /// rebuilt on each server-list update.
    /// </summary>
    List<string> targetIPs = new List<string>();

    private SessionTransmitter _sessionTransmitter;
    
    [SerializeField] private VrUGuiButton serverButton0;
    [SerializeField] private VrUGuiButton serverButton1;
    [SerializeField] private VrUGuiButton serverButton2;

    [SerializeField] private TMPro.TextMeshProUGUI statusText;
    
    [SerializeField] private VrUGuiButton startLookAroundButton;

    private System.Action OnClientConnectedAction;

    private void Start()
    {
        // Looked up once here and used by most other methods without a null check, so a
        // SessionTransmitter must be on this object or a child.
        _sessionTransmitter = GetComponentInChildren<SessionTransmitter>();
        SetupButtonStatesOnStart();
    }

    /// <summary>
    /// Returns the menu to its entry state, with the look-around button visible and enabled and the
    /// server buttons hidden; also reused after the last requested file arrives.
    /// </summary>
    private void SetupButtonStatesOnStart()
    {
        if (startLookAroundButton != null)
        {
            startLookAroundButton.gameObject.SetActive(true);
            startLookAroundButton.IsDisabled = false;
        }

        if (serverButton0 != null)
        {
            serverButton0.gameObject.SetActive(false);
        }

        if (serverButton1 != null)
        {
            serverButton1.gameObject.SetActive(false);
        }

        if (serverButton2 != null)
        {
            serverButton2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The server buttons are enabled here but stay hidden until OnServerListUpdated shows them;
    /// they are disabled again only by ConnectToServer.
    /// </summary>
    public void OnStartButton()
    {
        _sessionTransmitter.StartLookAround();
        _sessionTransmitter.OnServerListUpdated = OnServerListUpdated;
        
        startLookAroundButton.gameObject.SetActive(false);
        
        serverButton0.IsDisabled = false;
        serverButton1.IsDisabled = false;
        serverButton2.IsDisabled = false;

    }

    /// <summary>
    /// The caller's callback is stored and reached through OnClientConnected once the transmitter
    /// reports a connecting client.
    /// </summary>
    public void OnStartServerButton(System.Action OnClientConnectedAction)
    {
        this.OnClientConnectedAction = OnClientConnectedAction;
        _sessionTransmitter.StartTheServer();
        _sessionTransmitter.OnClientConnected = OnClientConnected;
    }

    private void Update()
    {
        if (statusText != null)
        {
            statusText.text = getStatusString();
        }
    }

    private void OnEnable()
    {
        // Registering here and unregistering in OnDisable ties this controller's presence on the
        // event bus to its enabled state.
        TorradorSessionMaker.EventBus.Instance.Register(this);
    }

    private void OnDisable()
    {
        TorradorSessionMaker.EventBus.Instance.Unregister(this);
        
        // Disabling also stops hosting and closes the discovery listener through Shutdown.
        if (_sessionTransmitter)
        {
            _sessionTransmitter.Shutdown();
        }
    }

    public WifiTransferState getState()
    {
        return _sessionTransmitter.currentState;
    }

    /// <summary>
    /// Maps the discovered servers, in dictionary enumeration order, onto at most three buttons
    /// labelled with address and name; servers past the third still go into targetIPs but get no
    /// button. The block after the loop sets visibility again from the count alone, e.g. two
    /// servers show buttons 0 and 1 and hide button 2.
    /// </summary>
    public void OnServerListUpdated()
    {
        var servers = _sessionTransmitter.getServers();

        int count = 0;
        serverButton0.gameObject.SetActive(false);
        serverButton1.gameObject.SetActive(false);
        serverButton2.gameObject.SetActive(false);

        targetIPs.Clear();
        foreach (var server in servers)
        {
            // The label is the address on one line and the reported device name on the next.
            var serverString = server.Key + "\n" + server.Value.ServerName;
            
            targetIPs.Add(server.Key);
            
            switch (count)
            {
                case 0:
                    serverButton0.gameObject.SetActive(true);
                    serverButton0.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = serverString;                        
                    break;
                case 1:
                    serverButton1.gameObject.SetActive(true);
                    serverButton1.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = serverString;                        
                    break;
                case 2:
                    serverButton2.gameObject.SetActive(true);
                    serverButton2.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = serverString;                        
                    break;
            }

            count++;
        }

        if (servers != null && servers.Count > 0)
        {
            serverButton0.gameObject.SetActive(true);
            if (servers.Count == 1)
            {
                serverButton1.gameObject.SetActive(false);
                serverButton2.gameObject.SetActive(false);
            }
            else
            {
                serverButton1.gameObject.SetActive(true);
                if (servers.Count == 2)
                {
                    serverButton2.gameObject.SetActive(false);
                }
                else
                {
                    serverButton2.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            serverButton0.gameObject.SetActive(false);
            serverButton1.gameObject.SetActive(false);
            serverButton2.gameObject.SetActive(false);
        }
    }

    public void OnClientConnected()
    {
        if (OnClientConnectedAction != null)
        {
            OnClientConnectedAction();
        }
    }

    private string GetServerInfo()
    {
        return "unknown";
    }

    public void OnServerButton0Click()
    {
        ConnectToServer(0);
    }

    public void OnServerButton1Click()
    {
        ConnectToServer(1);
    }

    public void OnServerButton2Click()
    {
        ConnectToServer(2);
    }

    /// <summary>
    /// i is a button index and must be below targetIPs.Count; the buttons stay disabled until
    /// OnStartButton enables them again.
    /// </summary>
    private void ConnectToServer(int i)
    {
        serverButton0.IsDisabled = true;
        serverButton1.IsDisabled = true;
        serverButton2.IsDisabled = true;

        _sessionTransmitter.ConnectToServer(targetIPs[i]);
    }

    public void SendFile(System.IO.FileStream fileStream)
    {
        _sessionTransmitter.SendFile(fileStream);
    }

    /// <summary>
    /// Joins the enum name with the transmitter text, e.g. "CONNECTED transfer in progress: 25% of
    /// 20MB".
    /// </summary>
    public string getStatusString()
    { 
        return getState() + " " + _sessionTransmitter.GetStatusString();
    }

    public void sendFileList(string[] filesToBeTransmitted)
    {
        _sessionTransmitter.SendFileList(filesToBeTransmitted);
    }

    /// <summary>
    /// Starts a download sequence: stores the list, logs one name per line, resets the counter and
    /// requests entry 0.
    /// </summary>
    public void OnEvent(FileListReceivedEvent e)
    {
        receivingFileList = e.fileList;
        
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < e.fileList.Length; i++)
        {
            sb.Append("\n");
            sb.Append(e.fileList[i]);
        }
        Debug.Log("FileListReceived: " + sb);
        receivedFilesCounter = 0;
        RequestNextFile();
    }
    
    /// <summary>
    /// An empty entry is not requested; posting FileReceivedEvent instead moves past it. A list
    /// sent as "a\nb\n" splits into a, b and an empty last entry, so the sequence ends through this
    /// branch.
    /// </summary>
    private void RequestNextFile()
    {
        var nextFile = receivingFileList[receivedFilesCounter];
        if (nextFile.Length == 0)
        {
            TorradorSessionMaker.EventBus.Instance.PostEvent(new FileReceivedEvent());
            return;
        }
        _sessionTransmitter.RequestFile(nextFile);
    }

    /// <summary>
    /// Moves to the next entry or, after the last, disconnects and resets the menu. With three
    /// entries, the third event raises the counter to 3, which is not below the length, so the
    /// client stops.
    /// </summary>
    public void OnEvent(FileReceivedEvent e)
    {
        receivedFilesCounter++;
        if (receivingFileList.Length > receivedFilesCounter)
        {
            RequestNextFile();
        }
        else
        {
            _sessionTransmitter.StopClient();
            SetupButtonStatesOnStart();
        }
    }

    public void OnServerStopButton()
    {
        _sessionTransmitter.StopServer();
    }

    /// <summary>
    /// The list being downloaded and the index of the entry currently requested.
    /// </summary>
    private string[] receivingFileList;
    
    private int receivedFilesCounter = 0;

}
