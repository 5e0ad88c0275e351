/*
 * Moves sessions between two devices on the local network. A host answers UDP discovery broadcasts
 * on port 8888 with its device name and accepts a Telepathy TCP connection on serverPort, while a
 * client broadcasts, keeps a timed list of replies, and connects to a chosen address. Over that
 * connection the host sends a file list and then files as start-marker, header, chunk and
 * end-marker messages, and the client asks for files by name. The client parses messages with a
 * FileTransferState machine on a background thread, writes each file to a temporary archive,
 * unzips it and posts bus events; the host polls its messages in FixedUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Mirror;
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Text;
using CielaSpike;
using Debug = UnityEngine.Debug;

public class SessionTransmitter : MonoBehaviour
{

    /// <summary>
    /// Shared by host and client roles; the discovery and listener loops run only while it holds
    /// their own value, so any change ends them.
    /// </summary>
    public SessionTransmissionController.WifiTransferState currentState = SessionTransmissionController.WifiTransferState.OFF;

    /// <summary>
    /// TCP port for the Telepathy server and client; discovery uses UDP port 8888 instead.
    /// </summary>
    private int serverPort = 47112;
    private string serverIP = "";

    private string currentStatusString = "";
    
    /// <summary>
    /// Invoked when the number of discovered servers changes, not when an existing entry is
    /// refreshed.
    /// </summary>
    public Action OnServerListUpdated;
    
    public Action OnClientConnected;

    /// <summary>
    /// One discovered host: its reported device name and the Time.time of its latest reply, used
    /// for expiry.
    /// </summary>
    public struct LookAroundServerInfo
    {
        public string ServerName;
        public float LastlifeSign;

        public LookAroundServerInfo(string serverName, float lastlifeSign)
        {
            ServerName = serverName;
            LastlifeSign = lastlifeSign;
        }
    }

    /// <summary>
    /// Client-side receive state. IDLE waits for a start marker, EXPECTING_INFO takes the
    /// serialized name and size, RECEIVING_FILE appends chunks until the end marker, and
    /// RECEIVING_FILELIST takes one message holding the whole list.
    /// </summary>
    private enum FileTransferState
    {
        IDLE,
        EXPECTING_INFO,
        RECEIVING_FILE,
        RECEIVING_FILELIST
    }


    private Telepathy.Client client = new Telepathy.Client();
    
    private Telepathy.Server server = new Telepathy.Server();

    private System.IO.FileStream sendingFileStream = null;
    
    /// <summary>
    /// Id of the most recently connected client; every send from the host goes to this id only.
    /// </summary>
    private int currentClientConnectionId;

    /// <summary>
    /// Markers are compared as whole UTF-32 messages, so each must arrive as its own Telepathy
    /// message. The request prefix is followed by a newline and the file name.
    /// </summary>
    private const string FILE_TRANSFER_START_MESSAGE_STRING = "TORRADOR_FILE_START_GO!";
    private const string FILE_TRANSFER_END_MESSAGE_STRING = "TORRADOR_FILE_TRANSFERR_COMPLETE!";
    private const string FILE_LIST_START_MESSAGE_STRING = "TORRADOR_FILE_LIST_START_GO!";
    private const string FILE_LIST_END_MESSAGE_STRING = "TORRADOR_FILE_LIST_COMPLETE!";
    private const string FILE_REQUEST_MESSAGE_STRING = "TORRADOR_FILE_REQUEST: ";
    /// <summary>
    /// Separates list entries and splits the request prefix from the file name.
    /// </summary>
    private const char FILELIST_SEPERATOR = '\n';

    /// <summary>
    /// Keyed by the responder's IP address as text, so repeated replies from one host refresh its
    /// entry instead of adding another.
    /// </summary>
    private Dictionary<string, LookAroundServerInfo> _discoveredServers = new Dictionary<string , LookAroundServerInfo>();
    
    private FileTransferState _fileTransferState = FileTransferState.IDLE;
    private FileSendingInfo currentlyReceivingFileInfo;

    /// <summary>
    /// Names last offered by this host; requests for anything else are dropped.
    /// </summary>
    private string[] offeredFileList = new string[0];
    
    private System.IO.FileStream currentlyReceivingFileStream = null;

    private UdpClient listenServer;

    /// <summary>
    /// Header sent between the start marker and the first chunk; written and read field by field,
    /// the length-prefixed name first and then the size as eight bytes.
    /// </summary>
    [Serializable]
    struct FileSendingInfo
    {
        public string fileName;
        public long fileSize;
    }

    /// <summary>
    /// Limits how many chunks the host sends before yielding a frame, and how many messages the
    /// client handles per 0.1-second pass.
    /// </summary>
    private int _messagesToSendPerFrame = 8;


    public void StartLookAround()
    {
        StartCoroutine(LookAroundOnClient());
    }

    /// <summary>
    /// Each round broadcasts the request on every broadcast address, expires old entries, then
    /// collects replies for about three seconds in 0.1-second steps. Rounds repeat while the state
    /// stays LOOKING_FOR_SERVER, and each reply's payload is taken as the host's name.
    /// </summary>
    IEnumerator LookAroundOnClient()
    {
        currentState = SessionTransmissionController.WifiTransferState.LOOKING_FOR_SERVER;

        UdpClient udpClient = new UdpClient();

        // UTF-32 uses four bytes per character, so this request is 84 bytes; the host decodes it
        // with the same encoding before comparing.
        var requestData = Encoding.UTF32.GetBytes("TORRADOR_SessionMaker");
        // Receive overwrites this with the sender's endpoint, whose address becomes the dictionary
        // key.
        IPEndPoint ServerEp = new IPEndPoint(IPAddress.Any, 0);

        udpClient.EnableBroadcast = true;

        float receiveStep = 0.1f;
        float broadcastWait = 3;

        int previousServerCount = 0;
        
        while (currentState == SessionTransmissionController.WifiTransferState.LOOKING_FOR_SERVER)
        {
            // The inner loop adds 0.1 per step and stops once the total passes 3, so a round lasts
            // about 31 steps.
            float broadCastTimer = 0;
            foreach (IPAddress broadcast in IPAddressUtility.GetBroadcastAdresses())
            {
                udpClient.Send(requestData, requestData.Length, new IPEndPoint(broadcast,8888));
            }
            
            cleanUpLookAroundResponses();

            if (_discoveredServers.Count != previousServerCount)
            {
                previousServerCount = _discoveredServers.Count;
                OnServerListUpdated?.Invoke();
            }

            bool waitForAnswers = true;
            while (waitForAnswers)
            {
                // At most one datagram is read per 0.1-second step.
                if (udpClient.Available > 0)
                {
                    var serverResponseData = udpClient.Receive(ref ServerEp);
                    var serverName = Encoding.UTF32.GetString(serverResponseData);
                    Debug.Log("Received " + serverName + " from " + ServerEp.Address.ToString());

                    _discoveredServers[ServerEp.Address.ToString()] = new LookAroundServerInfo(serverName, Time.time);

                    if (_discoveredServers.Count != previousServerCount)
                    {
                        previousServerCount = _discoveredServers.Count;
                        OnServerListUpdated?.Invoke();
                    }
                }

                yield return new WaitForSeconds(receiveStep);
                broadCastTimer += receiveStep;
                // Also stops early when the state changes, e.g. to CONNECTING, which ends the
                // outer loop and closes the socket.
                if (broadCastTimer > broadcastWait || currentState != SessionTransmissionController.WifiTransferState.LOOKING_FOR_SERVER )
                {
                    waitForAnswers = false;
                }
            }
        }

        udpClient.Close();
        yield return 0;
    }

    /// <summary>
    /// Removes hosts whose last reply is more than five seconds old. It runs once per broadcast
    /// round, before new replies are read, so a silent host disappears in the first round that
    /// finds it past the limit.
    /// </summary>
    private void cleanUpLookAroundResponses()
    {
        var timeOut = 5;

        List<string> expiredServers = new List<string>();
        foreach (var serverInfo in _discoveredServers)
        {
            if (Time.time - serverInfo.Value.LastlifeSign > timeOut)
            {
                expiredServers.Add(serverInfo.Key);
            }
        }

        foreach (var expiredServer in expiredServers)
        {
            _discoveredServers.Remove(expiredServer);
        }
        
    }
    

    /// <summary>
    /// The coroutine opens the TCP server first and then the discovery listener.
    /// </summary>
    public void StartTheServer()
    {
        currentState = SessionTransmissionController.WifiTransferState.STARTING_SERVER;
        StartCoroutine(StartServer());
    }

    /// <summary>
    /// Host-side message pump that drains every queued Telepathy event each physics step. A connect
    /// records the id and sets CONNECTED, which also ends the discovery loop in StartServer.
    /// </summary>
    public void FixedUpdate()
    {
        if (server.Active)
        {
            // grab all new messages. do this in your Update loop.
            Telepathy.Message msg;
            while (server.GetNextMessage(out msg))
            {
                switch (msg.eventType)
                {
                    case Telepathy.EventType.Connected:
                        Debug.Log(msg.connectionId + " Connected");
                        currentState = SessionTransmissionController.WifiTransferState.CONNECTED;
                        currentClientConnectionId = msg.connectionId;
                        
                        OnClientConnected?.Invoke();
                        break;
                    case Telepathy.EventType.Data:
                        ServerHandleDataMessage(msg);
                        break;
                    case Telepathy.EventType.Disconnected:
                        Debug.Log(msg.connectionId + " Disconnected");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Only file requests are acted on; any other text from the client is logged and dropped.
    /// </summary>
    private void ServerHandleDataMessage(Telepathy.Message msg)
    {
        var incomingMsg = System.Text.Encoding.UTF32.GetString(msg.data);
        Debug.Log("Received from client: " + incomingMsg);
        
        if (incomingMsg.StartsWith(FILE_REQUEST_MESSAGE_STRING))
        {
            // "TORRADOR_FILE_REQUEST: \nname" splits into the prefix and the name. Only names in
            // the last offered list are passed on as FileRequestedEvent.
            var fileName = incomingMsg.Split(FILELIST_SEPERATOR)[1];
            
            if (fileName.Length == 0 || Array.IndexOf(offeredFileList, fileName) < 0)
            {
                Debug.Log("Requested file " + fileName + " is not in the offered file list, ignoring");
                return;
            }
            
            TorradorSessionMaker.EventBus.Instance.PostEvent(new FileRequestedEvent(fileName));
        }
    }
    
    IEnumerator StartClient()
    {
        yield return 0;
    }
    
    void OnConnectionToServer()
    {
    }


    /// <summary>
    /// CONNECTING ends the look-around loop; the receive handler then runs as a Thread Ninja
    /// coroutine started off the main thread.
    /// </summary>
    private IEnumerator Connect()
    {
        currentState = SessionTransmissionController.WifiTransferState.CONNECTING;

        client.Connect(serverIP, serverPort);
        
        Task recieverTask;
        
        this.StartCoroutineAsync(HandleClientNetworkAsync(), out recieverTask);

        yield return 0;
    }

    /// <summary>
    /// Starts Telepathy listening, then every 0.1 s answers discovery datagrams with this device's
    /// name in UTF-32, until the state leaves WAITING_FOR_CONNECTIONS.
    /// </summary>
    private IEnumerator StartServer()
    {
        server.Start(serverPort);

        currentState = SessionTransmissionController.WifiTransferState.WAITING_FOR_CONNECTIONS;
        
        listenServer = new UdpClient(8888);

        byte[] responseData = Encoding.UTF32.GetBytes(SystemInfo.deviceName);

        while (currentState == SessionTransmissionController.WifiTransferState.WAITING_FOR_CONNECTIONS)
        {
            if (listenServer.Available > 0)
            {
                IPEndPoint ep = new IPEndPoint(IPAddress.Any,0);
            
                var receivedbytes = listenServer.Receive(ref ep);
                string receivedString = System.Text.Encoding.UTF32.GetString(receivedbytes);
                // Anything other than the exact request string gets no reply.
                if (receivedString.Equals("TORRADOR_SessionMaker"))
                {
                    Debug.Log("Received " + receivedString + " from " + ep.Address.ToString() + ", sending response");
                    listenServer.Send(responseData, responseData.Length, ep);
                }
                else
                {
                    Debug.Log("Received " + receivedString + " from " + ep.Address.ToString() + ", ignoring");
                }
            }

            yield return new WaitForSeconds(0.1f);
        }
        listenServer.Close();
        
        yield return 0;
    }
    
    /// <summary>
    /// Client receive loop. It jumps to the Unity thread to read Application.persistentDataPath,
    /// runs on a background thread otherwise, and returns to the Unity thread only around Unity
    /// calls and bus posts. Each 0.1-second pass handles up to _messagesToSendPerFrame messages,
    /// until the client is neither connected nor connecting.
    /// </summary>
    private IEnumerator HandleClientNetworkAsync()
    {
        yield return Ninja.JumpToUnity;

        // Sessions are unpacked under this folder; each download lands in tempZipFile first and is
        // deleted after unzipping.
        string rootFolder = Application.persistentDataPath + "/.v1Sessions";

        string tempZipFile = Application.persistentDataPath + "/TransmittableSession.torrador";
        
        yield return Ninja.JumpBack;

        while (client.Connected || client.Connecting)
        {
            if (client.Connected)
            {
                // grab all new messages. do this in your Update loop.
                Telepathy.Message msg;

                // With the default of 8 and a 0.1-second wait, at most about 80 messages are
                // handled per second.
                var messagesToSendPerFrame = _messagesToSendPerFrame;
                
                while (messagesToSendPerFrame > 0 && client.GetNextMessage(out msg))
                {
                    switch (msg.eventType)
                    {
                        case Telepathy.EventType.Connected:
                            Debug.Log("Connected");
                            currentState = SessionTransmissionController.WifiTransferState.CONNECTED;

                            break;
                        case Telepathy.EventType.Data:

                            switch (_fileTransferState)
                            {
                                case FileTransferState.IDLE:
                                    // Any other message in IDLE is ignored, including the list end
                                    // marker, which arrives after RECEIVING_FILELIST has already
                                    // returned to IDLE.
                                    if (FILE_TRANSFER_START_MESSAGE_STRING.Equals(System.Text.Encoding.UTF32.GetString(msg.data)))
                                    {
                                        _fileTransferState = FileTransferState.EXPECTING_INFO;
                                    } else if (FILE_LIST_START_MESSAGE_STRING.Equals(System.Text.Encoding.UTF32.GetString(msg.data)))
                                    {
                                        _fileTransferState = FileTransferState.RECEIVING_FILELIST;
                                    }
                                    
                                    break;

                                case FileTransferState.EXPECTING_INFO:
                                    // Reads in the order SendFileNow writes: the length-prefixed
                                    // name, then the size.
                                    using (var ms = new System.IO.MemoryStream(msg.data))
                                    using (var reader = new BinaryReader(ms))
                                    {
                                        FileSendingInfo fileInfo = new FileSendingInfo();
                                        fileInfo.fileName = reader.ReadString();
                                        fileInfo.fileSize = reader.ReadInt64();
                                        currentlyReceivingFileInfo = fileInfo;

                                        _fileTransferState = FileTransferState.RECEIVING_FILE;
                                    }

                                    break;
                                case FileTransferState.RECEIVING_FILE:
                                    // Opened on the first message after the header, so the stream
                                    // exists before the end-marker check below.
                                    if (currentlyReceivingFileStream == null)
                                    {
                                        currentlyReceivingFileStream = TorradorFileHandler.createTransmittableSessionFileStream(tempZipFile);
                                    }

                                    // The end marker closes the file; the archive is then unzipped
                                    // and removed, and FileReceivedEvent lets the controller
                                    // request the next entry.
                                    if (FILE_TRANSFER_END_MESSAGE_STRING.Equals(System.Text.Encoding.UTF32.GetString(msg.data)))
                                    {
                                        _fileTransferState = FileTransferState.IDLE;
                                        currentlyReceivingFileStream.Close();
                                        currentlyReceivingFileStream = null;

                                        // Size is shown in MB, e.g. 20971520 bytes gives 20.
                                        SetStatusString("transfer finished! " + (currentlyReceivingFileInfo.fileSize / 1024f / 1024) + "MB received. Importing now...");
                                        yield return Ninja.JumpToUnity;
                                        TorradorVrManager manager = FindObjectOfType<TorradorVrManager>();

                                        if (manager)
                                        {
                                            manager.resetQuality();
                                        }
                                        
                                        yield return Ninja.JumpBack;
                                        
                                        // A null result means the archive could not be read; the
                                        // temporary file is deleted in both cases.
                                        var unzippedFilesDir = TorradorFileHandler.UnzipTemporaryFile(tempZipFile, rootFolder);

                                        if (unzippedFilesDir == null)
                                        {
                                            SetStatusString("Download failed, error in reading file");
                                        }
                                        else
                                        {
                                            SetStatusString("Download complete, session added successfully");
                                        }
                                        
                                        yield return Ninja.JumpToUnity;

                                        if (File.Exists(tempZipFile))
                                        {
                                            File.Delete(tempZipFile);
                                        }
                                        
                                        TorradorSessionMaker.EventBus.Instance.PostEvent(new FileReceivedEvent());
                                        yield return Ninja.JumpBack;
                                    }
                                    else
                                    {
                                        currentlyReceivingFileStream.Write(msg.data, 0, msg.data.Length);

                                        // Progress is bytes written over the announced size, e.g.
                                        // 5 MB written of 20 MB shows 25%.
                                        var relation = (float) currentlyReceivingFileStream.Length / currentlyReceivingFileInfo.fileSize;

                                        SetStatusString("transfer in progress: " + (int)(relation * 100) + "% of " + (currentlyReceivingFileInfo.fileSize / 1024f / 1024) + "MB");
                                    }
                                    

                                    break;
                                case FileTransferState.RECEIVING_FILELIST:
                                    // The whole list arrives as one message; a trailing separator
                                    // yields an empty last entry, which the controller skips.
                                    var fileNames = System.Text.Encoding.UTF32.GetString(msg.data).Split(FILELIST_SEPERATOR);

                                    TorradorSessionMaker.EventBus.Instance.PostEvent(new FileListReceivedEvent(fileNames));
                                    
                                    _fileTransferState = FileTransferState.IDLE;
                                    break;
                                default:
                                    // Unreachable for the four defined states.
                                    throw new ArgumentOutOfRangeException();
                            }

                            break;
                        case Telepathy.EventType.Disconnected:
                            Debug.Log("Disconnected");
                            break;
                    }
                }
                
            }

            yield return new WaitForSeconds(0.1f);
        }

        // A file still being received when the connection drops is given up, so the next
        // connection starts afresh.
        currentlyReceivingFileStream?.Close();
        currentlyReceivingFileStream = null;
        _fileTransferState = FileTransferState.IDLE;
    }

    private void SetStatusString(string status)
    {
        currentStatusString = status;
    }

    /// <summary>
    /// Stops hosting and closes the discovery listener if one was opened.
    /// </summary>
    public void Shutdown()
    {
        server.Stop();
        listenServer?.Close();
    }

    private void OnDisable()
    {
        Shutdown();
    }

    public void ConnectToServer(string ip)
    {
        serverIP = ip;
        StartCoroutine(Connect());
    }


    /// <summary>
    /// Returns the live dictionary rather than a copy, so callers see later additions and expiries.
    /// </summary>
    public Dictionary<string, LookAroundServerInfo> getServers()
    {
        return _discoveredServers;
    }

    /// <summary>
    /// Keeps the stream for SendFileNow, which reads it to the end and closes it.
    /// </summary>
    public void SendFile(System.IO.FileStream fileStream)
    {
        sendingFileStream = fileStream;
        StartCoroutine(SendFileNow());
    }

    /// <summary>
    /// Sends the start marker, the header, the file in chunks of at most server.MaxMessageSize
    /// bytes, and then the end marker, all to the current client, yielding a frame after every
    /// _messagesToSendPerFrame chunks. For example, a 10000-byte file with a 4096-byte limit goes
    /// as 4096, 4096 and 1808 bytes, and the next read of 0 ends the loop.
    /// </summary>
    IEnumerator SendFileNow()
    {
        int messageSize = server.MaxMessageSize;
        
        int currentPos = 0;

        var fileSize = sendingFileStream.Length;
        
        UnityEngine.Debug.Log("Reading/Sending File of Size(MB): " + fileSize / (1024*1024.0f));
        
        float relation = 0;
        
        float fileSizeF = (float)fileSize;

        bool complete = false;
        
        FileSendingInfo fileInfo = new FileSendingInfo
            {fileName = System.IO.Path.GetFileNameWithoutExtension(sendingFileStream.Name), fileSize = fileSize};

        byte[] serializedFileInfo;

        using (var ms = new System.IO.MemoryStream())
        using (var writer = new BinaryWriter(ms))
        {
            writer.Write(fileInfo.fileName ?? "");
            writer.Write(fileInfo.fileSize);
            writer.Flush();
            serializedFileInfo = ms.ToArray();
        }
        
        server.Send(currentClientConnectionId, Encoding.UTF32.GetBytes(FILE_TRANSFER_START_MESSAGE_STRING));
        
        server.Send(currentClientConnectionId, serializedFileInfo);

        int messagesToSendPerFrame = _messagesToSendPerFrame;
        int messagesSentThisFrame = 0;

        while (!complete)
        {
            // The last chunk is shrunk to the bytes actually read, so no padding is sent.
            byte[] data = new byte[messageSize];
            int realSize = (int)Math.Min(fileSize - currentPos, messageSize);
            
            int count = sendingFileStream.Read(data, 0, realSize);

            if (count > 0)
            {
                if (count < data.Length)
                {
                    Array.Resize(ref data, count);
                }

                currentPos += count;
                server.Send(currentClientConnectionId, data);
                relation = currentPos / fileSizeF;
                
                SetStatusString("Reading/Sending File: " + (int)(relation*100)+" % done...");

                if (++messagesSentThisFrame >= messagesToSendPerFrame)
                {
                    messagesSentThisFrame = 0;
                    yield return 0;
                }

            }
            else
            {
                complete = true;
            }
        }
        
        sendingFileStream.Close();
        sendingFileStream = null;
        server.Send(currentClientConnectionId, Encoding.UTF32.GetBytes(FILE_TRANSFER_END_MESSAGE_STRING));
        // Reading is finished here; as the status text says, delivery to the receiver may still be
        // under way.
        SetStatusString("Reading File: 100% done! (Sending in progress, waiting for receiver)");
        UnityEngine.Debug.Log("Reading File: 100% done! (Sending in progress, waiting for receiver)");
        
        yield return 0;
    }

    public string GetStatusString()
    {
        return currentStatusString;
    }

    /// <summary>
    /// Keeps a copy of the list for request checks, so later changes to the caller's array don't
    /// widen what may be requested; null becomes an empty list.
    /// </summary>
    public void SendFileList(string[] filesToBeTransmitted)
    {
        offeredFileList = filesToBeTransmitted != null ? (string[]) filesToBeTransmitted.Clone() : new string[0];
        StartCoroutine(SendFileListNow(offeredFileList));
    }

    /// <summary>
    /// Sends the start marker, the list and the end marker one frame apart. Each name is followed
    /// by the separator, e.g. {"a","b"} is sent as "a\nb\n".
    /// </summary>
    IEnumerator SendFileListNow(string[] filesToBeTransmitted)
    {
        server.Send(currentClientConnectionId, Encoding.UTF32.GetBytes(FILE_LIST_START_MESSAGE_STRING));
        
        yield return 0;


        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < filesToBeTransmitted.Length; i++)
        {
            sb.Append(filesToBeTransmitted[i]);
            sb.Append(FILELIST_SEPERATOR);
        }
        
        server.Send(currentClientConnectionId, Encoding.UTF32.GetBytes(sb.ToString()));

        yield return 0;
        
        server.Send(currentClientConnectionId, Encoding.UTF32.GetBytes(FILE_LIST_END_MESSAGE_STRING));

        yield return 0;
    }

    /// <summary>
    /// Builds the request that ServerHandleDataMessage splits on the newline to find the name.
    /// </summary>
    public void RequestFile(string nextFile)
    {
        client.Send(Encoding.UTF32.GetBytes(FILE_REQUEST_MESSAGE_STRING + "\n" + nextFile));
    }

    /// <summary>
    /// Also called after the last file of a list; OFF then appears in the status line.
    /// </summary>
    public void StopClient()
    {
        client.Disconnect();
        currentState = SessionTransmissionController.WifiTransferState.OFF;
    }

    public void StopServer()
    {
        server.Stop();
        currentState = SessionTransmissionController.WifiTransferState.OFF;
    }
}
