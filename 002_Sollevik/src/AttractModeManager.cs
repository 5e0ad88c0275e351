/*
 * Advances the spiral changer to its next spiral once every interval seconds.
 */
using UnityEngine;

public class AttractModeManager : MonoBehaviour {

    [SerializeField] private SpiralChanger spiralChanger;
    [SerializeField] private float SpiralChangeIntervall = 6.66f;

    private float spiralChangeTimer;

    void Start () {
        spiralChangeTimer = SpiralChangeIntervall;
    }

    void Update () {
        spiralChangeTimer -= Time.deltaTime;
        if(spiralChangeTimer < 0.0f) {
            // Adding the interval instead of resetting carries the overshoot forward, so uneven
            // frame times do not make the cycle drift.
            spiralChangeTimer += SpiralChangeIntervall;
            spiralChanger.NextSpiral();
        }
    }
}
