using System;

/// <summary>
/// What version 1 added to a session file: the lengths, written as a second object after the core.
/// </summary>
[Serializable]
public class SessionAddendumV1
{
    public float textscriptLength;  //In seconds, not timestamp!
    public float Audiolength;       //In seconds, not timestamp!
}
