// The `player` scene: session playback. Until SessionManager.cs builds (the playback issue) it holds
// the placeholder SessionManager, which takes the session the hub hands on through CustomSession.
public static partial class Scenes
{
    static void Player()
    {
        Add<SessionManager>(Node("SessionManager"));
    }
}
