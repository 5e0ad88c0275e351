/// <summary>
/// Holds the folder name appended to Application.persistentDataPath to form the folder that
/// imported sessions are unzipped into.
/// </summary>
public class TorradorGlobals {

	public const string version1PathSuffix = ".v1Sessions";
}
