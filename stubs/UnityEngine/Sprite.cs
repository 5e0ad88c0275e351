// Stand-in for UnityEngine.Sprite: an image shown by the UI, cut from a texture. The player's `show`
// prints its name: the texture's name, or its size when the texture has none.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            string name = texture.name != "" ? texture.name : texture.width + "x" + texture.height;
            return new Sprite { texture = texture, name = name };
        }
    }
}
