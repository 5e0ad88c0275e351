using UnityEngine;
 
public class Sinus : MonoBehaviour {
    public bool useBinaureals = true;
	public double BaseFrequency = 440;
	public double BinauralFrequency = 20;
	public double gain = 0.05;
	public bool useIsochronics = false;
	/// <summary>
	/// Assumes a 48 kHz output rate.
	/// </summary>
	private double sampling_frequency = 48000;
    public float Intensity = 1f;

    //resets the phases so the generated tones start in sync
    public void ResetAndSync() {
        incrementIso = 0;
        phaseIso = 0;
        incrementLeft = 0;
        phaseLeft = 0;
        incrementRight = 0;
        phaseRight = 0;
    }

    double incrementIso = 0;
    double phaseIso = 0;
    double incrementLeft = 0;
    double phaseLeft = 0;
    double incrementRight = 0;
    double phaseRight = 0;

    void OnAudioFilterRead(float[] data, int channels)
    {
        double leftFrequency = BaseFrequency;
        double rightFrequency = BaseFrequency;

        //Have user set the base frequency and still have the binaural beats act as differential with it.
        //this allows bypassing the binaural difference calc when it's not enabled.
        if(useBinaureals) { 
            // The two ears are split around the base, e.g. 440 base and 20 difference gives 430
            // and 450 Hz.
            leftFrequency = BaseFrequency - BinauralFrequency / 2;
            rightFrequency = BaseFrequency + BinauralFrequency / 2;
        }

        double tempGain = gain*Intensity;
        // Output amplitude is capped at 1.
        if (tempGain > 1) tempGain = 1; //forced to be in bounds.
        double constantIntesity = tempGain;

        incrementLeft = leftFrequency * 2.0 * System.Math.PI / sampling_frequency;
        incrementRight = rightFrequency * 2.0 * System.Math.PI / sampling_frequency;

        // The isochronic pulse uses the same rate as the binaural difference.
        incrementIso = BinauralFrequency * 2.0 * Mathf.PI / sampling_frequency; 

        for (var i = 0; i < data.Length; i = i + channels)
        {
            phaseLeft = phaseLeft + incrementLeft;
            phaseRight = phaseRight + incrementRight;

            //This puts a pulse on top of the main loop (including being involved in the constant intensity), so that what would be a simple binaural is now an isochronic while retaining the left/right flavor
            phaseIso = phaseIso + incrementIso;
            if(useIsochronics) {
                // The tone sounds in the positive half of each pulse cycle and is off in the other.
                constantIntesity = tempGain * System.Math.Max(0.0, System.Math.Sin(phaseIso));
            }

            // this is where it puts in the main sine value into the left and right channel explicitly, taking into account both the binaural offset and the optional isochronic modulation
            data[i] = (float)(constantIntesity * System.Math.Sin(phaseLeft));
            // Writes two channels per frame, so output must be at least stereo.
            data[i + 1] = (float)(constantIntesity * System.Math.Sin(phaseRight));

            //resetting is necessary to avoid floating-point precision problems
            if (phaseLeft > (System.Math.PI * 2))
            {
                phaseLeft -= System.Math.PI * 2;
            }
            if (phaseRight > (System.Math.PI * 2))
            {
                phaseRight -= System.Math.PI * 2;
            }
        }
    }


}
