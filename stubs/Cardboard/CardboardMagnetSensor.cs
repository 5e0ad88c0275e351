// Stand-in for the Cardboard headset's magnet button sensor: there is no headset here, so the
// trigger is never pulled.
using UnityEngine;

public class CardboardMagnetSensor : MonoBehaviour
{
    public delegate void CardboardTrigger();

    #pragma warning disable CS0067
    public static event CardboardTrigger OnCardboardTrigger;
    #pragma warning restore CS0067
}
