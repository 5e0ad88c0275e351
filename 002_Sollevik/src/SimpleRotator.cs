using UnityEngine;

public class SimpleRotator : MonoBehaviour {

    public float speed = 1f;
    public Vector3 rotation;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void FixedUpdate(){
        // Scaled by fixedDeltaTime, so the rate is rotation * speed degrees per second.
        transform.Rotate(rotation * speed * Time.fixedDeltaTime);

    }
}
