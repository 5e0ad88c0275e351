/*
 * Scrolls the UI Image's material texture offset each frame by rotation times frame time times
 * speedMultiplier, scaled by the tiling read in Start; FindNewStartPosition jumps to a random
 * offset.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleUiTextureAnimator : MonoBehaviour
{

    public float speedMultiplier = 1f;
    public Vector2 rotation;
    private Vector2 offset;
    public Vector2 tiling;

    // Use this for initialization
    void Start ()
    {
        tiling = this.GetComponent<Image>().material.mainTextureScale;
    }
	
	// Update is called once per frame
	void Update () {

        offset = GetComponent<Image>().material.mainTextureOffset;
        Vector2 scrollStep = rotation * Time.deltaTime * speedMultiplier;
        scrollStep.Scale(tiling);
        offset += scrollStep;

        // Shifting by one, a whole texture width, keeps the offset bounded near -1 to 1 instead of
        // growing without limit.
        if (offset.x > 1) { offset.x -= 1; }
        if (offset.x < -1) { offset.x += 1; }
        if (offset.y > 1) { offset.y -= 1; }
        if (offset.y < -1) { offset.y += 1; }

        GetComponent<Image>().material.mainTextureOffset = offset;
	}

    public void FindNewStartPosition() {
        GetComponent<Image>().material.mainTextureOffset = new Vector2(UnityEngine.Random.value, UnityEngine.Random.value);
    }
}
