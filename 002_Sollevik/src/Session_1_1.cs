/// <summary>
/// A session in memory: the core and its addendum, read and written as the two objects of a
/// session file.
/// </summary>
public class Session_1_1
{
    /// <summary>
    /// Every core-backed property below reads and writes this object directly, so a change made
    /// through getSessionCore is the same change the properties see.
    /// </summary>
    private readonly Session core;
    /// <summary>
    /// Never null after construction, so the two length properties can use it without a check.
    /// </summary>
    private readonly SessionAddendumV1 addendum;

    /// <summary>
    /// Passing null for the addendum lets the other constructor supply the blank one, so a new
    /// session starts with lengths of 0.
    /// </summary>
    public Session_1_1() : this(new Session(), null) { }

    /// <summary>
    /// A missing addendum (a version 0 file) becomes a blank one, with lengths of 0.
    /// </summary>
    public Session_1_1(Session core, SessionAddendumV1 addendum)
    {
        this.core = core;
        this.addendum = addendum ?? new SessionAddendumV1();
    }

    /// <summary>
    /// Returns the held instance itself, not a copy; edits to it show through the properties.
    /// </summary>
    public Session getSessionCore()
    {
        return core;
    }

    /// <summary>
    /// Likewise returns the held addendum, the same object the length properties read and write.
    /// </summary>
    public SessionAddendumV1 getAddedndumV1()
    {
        return addendum;
    }

    /// <summary>
    /// These properties keep no state of their own: each get and set goes straight to the matching
    /// member of core.
    /// </summary>
    public string Name { get { return core.Name; } set { core.Name = value; } }
    public string Description { get { return core.Description; } set { core.Description = value; } }
    public string HypnoticEffect { get { return core.HypnoticEffect; } set { core.HypnoticEffect = value; } }
    public int formatVersion { get { return core.formatVersion; } set { core.formatVersion = value; } }
    public Session.AudioFile audiofile { get { return core.audiofile; } set { core.audiofile = value; } }
    public Session.TextSubliminals textSubliminals { get { return core.textSubliminals; } set { core.textSubliminals = value; } }
    public bool IsLooping { get { return core.IsLooping; } set { core.IsLooping = value; } }
    public Session.MindSyncSettings mindSyncSettings { get { return core.mindSyncSettings; } set { core.mindSyncSettings = value; } }
    public Session.SubliminalSettings TextSubliminalsSettings { get { return core.TextSubliminalsSettings; } set { core.TextSubliminalsSettings = value; } }
    public Session.SubliminalSettings ImageSubliminalsSettings { get { return core.ImageSubliminalsSettings; } set { core.ImageSubliminalsSettings = value; } }
    public string textScript { get { return core.textScript; } set { core.textScript = value; } }
    public bool ContainsIconPng { get { return core.ContainsIconPng; } set { core.ContainsIconPng = value; } }
    public byte[] IconData { get { return core.IconData; } set { core.IconData = value; } }

    /// <summary>
    /// These two go to the addendum instead; for a version 0 file they read 0 until set.
    /// </summary>
    public float textscriptLength { get { return addendum.textscriptLength; } set { addendum.textscriptLength = value; } }
    public float Audiolength { get { return addendum.Audiolength; } set { addendum.Audiolength = value; } }
}
