using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using UnityEngine;

[System.Serializable]
public class Session_1_1_Alpha1
{
    //mostly copied from SessionFile.cs

    public string Name;
    public string Description;
    public string HypnoticEffect;

    public int formatVersion;

    //pointer traits
    public Session.AudioFile audiofile;
    public Session.TextSubliminals textSubliminals;

    public bool IsLooping;

    //Mindsync Settings
    public Session.MindSyncSettings mindSyncSettings;

    //Subliminal Settings
    public Session.SubliminalSettings TextSubliminalsSettings;
    public Session.SubliminalSettings ImageSubliminalsSettings;

    //The Script
    public string textScript;
    public float textscriptLength;  //In seconds, not timestamp!
    public float audiolength;       //In seconds, not timestamp!

    public bool ContainsIconPng;
    public byte[] IconData;

    /// <summary>
    /// Lengths move into the addendum, and formatVersion is set to 1 so the file saves in the
    /// two-object format.
    /// </summary>
    public Session_1_1 getFixedSession()
    {
        Session session = new Session();
        session.Name = Name;
        session.Description = Description;
        session.HypnoticEffect = HypnoticEffect;

        session.formatVersion = 1;

        session.audiofile = audiofile;
        session.textSubliminals = textSubliminals;

        session.IsLooping = IsLooping;

        session.mindSyncSettings = mindSyncSettings;

        session.TextSubliminalsSettings = TextSubliminalsSettings;
        session.ImageSubliminalsSettings = ImageSubliminalsSettings;

        session.textScript = textScript;

        session.ContainsIconPng = ContainsIconPng;
        session.IconData = IconData;

        SessionAddendumV1 addendum = new SessionAddendumV1();

        addendum.textscriptLength = textscriptLength;
        addendum.Audiolength = audiolength;


        return new Session_1_1(session, addendum);
    }
}

/// <summary>
/// Maps the stored type name "Session" onto Session_1_1_Alpha1; any other name is bound as in a
/// session file.
/// </summary>
internal class typeconvertor : SerializationBinder
{
    // this is run when a namespace used to be different in different version
    public override Type BindToType(string assemblyName, string typeName)
    {

        if (typeName.Equals("Session"))
        {
            return typeof(Session_1_1_Alpha1);
        }

        Debug.Log("typeName : ");

        return new SessionManager.SessionFileBinder().BindToType(assemblyName, typeName);
    }
}
