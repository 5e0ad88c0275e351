using UnityEngine;
using UnityEngine.UI;

public class SimpleUiTextureAnimator : MonoBehaviour
{

    public float speedMultiplier = 1f;
    public Vector2 rotation;
    private Vector2 temp;
    public Vector2 tiling;

    // Use this for initialization
    void Start ()
    {
        // Reads the Image's material; a shared material means every user of it scrolls together.
        tiling = this.GetComponent<Image>().material.mainTextureScale;
    }
	
	// Update is called once per frame
	void Update () {

        temp = GetComponent<Image>().material.mainTextureOffset;
        Vector2 tempRot = rotation * Time.deltaTime * speedMultiplier;
        tempRot.Scale(tiling);
        temp += tempRot;

        // Offset wraps within -1..1; with repeating textures a shift of one is invisible.
        if (temp.x > 1) { temp.x -= 1; }
        if (temp.x < -1) { temp.x += 1; }
        if (temp.y > 1) { temp.y -= 1; }
        if (temp.y < -1) { temp.y += 1; }

        GetComponent<Image>().material.mainTextureOffset = temp;
	}

    public void FindNewStartPosition() {
        GetComponent<Image>().material.mainTextureOffset = new Vector2(UnityEngine.Random.value, UnityEngine.Random.value);
    }
}
