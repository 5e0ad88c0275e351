using UnityEngine;

public class SimpleTextureRotator : MonoBehaviour
{

    public float speedMultiplier = 1f;
    public Vector2 rotation;
    private Vector2 temp;
    public Vector2 tiling;

    // Use this for initialization
    void Start ()
    {
        // Tiling is taken once at Start; later material scale changes are ignored.
        tiling = this.GetComponent<Renderer>().material.mainTextureScale;
    }
	
	// Update is called once per frame
	void Update () {

        temp = GetComponent<Renderer>().material.mainTextureOffset;
        Vector2 tempRot = rotation * Time.deltaTime * speedMultiplier;
        // Scrolling is multiplied by tiling so the visible speed stays the same at any tiling.
        tempRot.Scale(tiling);
        temp += tempRot;

        // Wrapping keeps the offset between -1 and 1; textures repeat, so the image looks
        // unchanged.
        if (temp.x > 1) { temp.x -= 1; }
        if (temp.x < -1) { temp.x += 1; }
        if (temp.y > 1) { temp.y -= 1; }
        if (temp.y < -1) { temp.y += 1; }

        GetComponent<Renderer>().material.mainTextureOffset = temp;
	}

    public void FindNewStartPosition() {
        GetComponent<Renderer>().material.mainTextureOffset = new Vector2(UnityEngine.Random.value, UnityEngine.Random.value);
    }

}
