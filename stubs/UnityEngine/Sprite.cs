// Stand-in for UnityEngine.Sprite: an image shown by the UI (the player's `show` prints its name).
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
