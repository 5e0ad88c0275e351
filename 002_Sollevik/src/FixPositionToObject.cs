using UnityEngine;

/// <summary>
/// This copies only world position, never rotation, and does nothing while the target is null.
/// </summary>
public class FixPositionToObject : MonoBehaviour
{
    public Transform TargetTransform;

    // Update is called once per frame
    void Update()
    {
        // set our position to the four vector of the target (i.e. the object to follow)
        if(TargetTransform != null)
            transform.position = TargetTransform.position;
    }
}
