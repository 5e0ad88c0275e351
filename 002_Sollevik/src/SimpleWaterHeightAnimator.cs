using DG.Tweening;
using UnityEngine;

public class SimpleWaterHeightAnimator : MonoBehaviour
{

    [SerializeField]private float WaveTime = 1f;

    private float StartY;
    [SerializeField]
    private float HeightVariance;

    private float currentHeight;

	// Use this for initialization
	void Start () {

        StartY = transform.localPosition.y;
        currentHeight = StartY;

        // Also sets the global default ease, which affects other tweens created after this.
        DOTween.Init(); //required before starting using it

        DOTween.defaultEaseType = Ease.InOutSine;

        //"target" not "start" this way does the first oscillation properly.
        float destination = StartY - (HeightVariance/2f);

        //This slightly dull tween bit just applies an automatic "position setter" to what's going on (the onComplete brings it full circle)
        DOTween.To(() => currentHeight, x => currentHeight = x, destination, WaveTime / 2).OnComplete(OnOscillationPeak);
    }

    //Part 2 of the tween
    private void OnOscillationPeak()
    {
        // A destroyed animator starts no further tween.
        if (!this) return;
        float destination;
        // Alternates targets: above the middle it heads down, otherwise up.
        if (currentHeight > StartY)
        {
            destination = StartY - (HeightVariance / 2f);
        }
        else
        {
            destination = StartY + (HeightVariance / 2f);
        }
        DOTween.To(() => currentHeight, x => currentHeight = x, destination, WaveTime).OnComplete(OnOscillationPeak);
    }


    // Update is called once per frame
    void Update () {

        Vector3 position = transform.localPosition;
        // Only the Y value follows the tween; X and Z keep their current values.
        position = new Vector3(position.x, currentHeight, position.z);
        transform.localPosition = position;
    }
}
