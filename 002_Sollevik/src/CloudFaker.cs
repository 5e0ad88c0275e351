/*
 * Randomises the two rotators on this object so the clouds drift differently each run. It picks a
 * speed within the configured range and a random direction for the texture scroll and for the disk
 * rotation, plus a random starting yaw.
 */
using UnityEngine;

[RequireComponent(typeof(SimpleRotator))]
[RequireComponent(typeof(SimpleTextureRotator))]
public class CloudFaker : MonoBehaviour
{
    [SerializeField]
    float minWindStrength = 0.0005f;
    [SerializeField]
    float maxWindStrength = 0.0015f;
    [SerializeField]
    float minWindRotation = 0.025f;
    [SerializeField]
    float maxWindRotation = 0.075f;

    public bool DebugReCalc = false;

    private void Start()
    {
        InitComponents();
    }

    private void InitComponents()
    {
        float windStrength = UnityEngine.Random.Range(minWindStrength, maxWindStrength);
        // A coin flip reverses the direction, so speeds fall in ±[min, max] and never in the gap
        // between.
        if (UnityEngine.Random.value > 0.5f)
        {
            windStrength = -windStrength;
        }

        // fake the wind on a cylinder around the camera.
        GetComponent<SimpleTextureRotator>().speedMultiplier = windStrength;
        GetComponent<SimpleTextureRotator>().FindNewStartPosition();

        // daylight rotating disk below us
        float windRotation = UnityEngine.Random.Range(minWindRotation, maxWindRotation);
        if (UnityEngine.Random.value > 0.5f)
        {
            windRotation = -windRotation;
        }

        GetComponent<SimpleRotator>().speed = windRotation;

        // The random yaw of 0 to 360° is added to the current rotation, so each recalculation
        // turns the object further.
        transform.Rotate(new UnityEngine.Vector3(0f, UnityEngine.Random.Range(0f, 360f), 0f));
    }


    private void Update()
    {
        // Setting DebugReCalc in the inspector re-rolls the values once, then the flag clears
        // itself.
        if (DebugReCalc)
        {
            DebugReCalc = false;
            InitComponents();
        }
    }
}
