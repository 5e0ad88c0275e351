/// <summary>
/// Event payloads for the bus: a finished file, a received list of file names, and a file name the
/// client requested.
/// </summary>
public class FileReceivedEvent
{
}

public class FileListReceivedEvent
{
    public string[] fileList;

    public FileListReceivedEvent(string[] fileList)
    {
        this.fileList = fileList;
    }
}

public class FileRequestedEvent
{
    public string file;

    public FileRequestedEvent(string fileName)
    {
        file = fileName;
    }
}
