using UnityEngine;

public class LocalPositionFixer : MonoBehaviour
{
	public Vector3 LocalPos;

    // Start is called before the first frame update
    void Start()
    {
	    LocalPos = transform.localPosition;
    }

    public void ResetLocalPos()
    {
	    LocalPos = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
	    transform.localPosition = LocalPos;
    }
}
