using TorradorSessionMaker;
using UnityEngine;

/// <summary>
/// Chooses the session's hypnotic effect by name, the name of an effect object: SpiralPreview shows
/// the child of that name, and the player the spiral of that name.
/// </summary>
public class HypnoticEffectChooser : MonoBehaviour {
	public void SetEffect(string effectName) {
		CurrentSessionModel.HypnoticEffect = effectName;
	}
}
