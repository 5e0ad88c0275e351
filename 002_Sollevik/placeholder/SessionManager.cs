// Placeholder for 002_Sollevik/src/SessionManager.cs, which cannot build before the playback parts it
// drives exist (the playback issue). It only takes the session that CustomSession hands on, so that
// the hub's Play button can be followed into the player scene. Delete this file and its line in
// Assembly-CSharp.csproj when SessionManager.cs builds.
using UnityEngine;

public class SessionManager : MonoBehaviour
{
    public void initFromSessionFile(string sessionFile)
    {
        Debug.Log("SessionManager: session file " + sessionFile);
    }

    public void initFromMindMassagePrefab(GameObject mindMassagePrefab)
    {
        Debug.Log("SessionManager: Mind Massage " + mindMassagePrefab.name);
    }
}
