using UnityEngine;

/** Locks the spiral effects to the player's head on start. */
public class LockEffects : MonoBehaviour {
  public FxPositionManager positionManager;

  // Use this for initialization
  void Start() {
    positionManager.LockSpiralToHead();
  }
}
