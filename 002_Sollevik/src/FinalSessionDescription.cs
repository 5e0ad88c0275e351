/*
 * Serializable summary of a session carrying only its name, description and icon.
 */
using System;

using UnityEngine;

/**
 * Session Wihtout the Binaural audio and streamed audio files
 */
[Serializable]
public class FinalSessionDescription {
    public string Name;
    public string Description;

	/// <summary>
	/// The constructor leaves this at 0.
	/// </summary>
	public int version;

    public bool ContainsIconPng;
    public byte[] IconData;

    
    public FinalSessionDescription(Session session)
    {
        this.Name = session.Name;
        this.Description = session.Description;
        this.ContainsIconPng = session.ContainsIconPng;
        this.IconData = session.IconData;
    }
}
