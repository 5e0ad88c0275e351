/*
 * Holds an inspector-set list of brain-sync stages and reports their total length.
 */
using System.Collections.Generic;
using UnityEngine;

public class MindMassage : MonoBehaviour {

	[SerializeField]
	private List<BrainSyncSequenceStage> BrainSyncSequence;

	public List<BrainSyncSequenceStage> GetSequence() { return BrainSyncSequence; }

	/// <summary>
	/// Example: stages of 30 and 45 seconds give 75; an empty list gives 0.
	/// </summary>
	public float GetLength() {
		float length = 0;
		foreach(BrainSyncSequenceStage s in BrainSyncSequence) {
			length += s.LengthInSeconds;
		}
		return length;
	}
}
