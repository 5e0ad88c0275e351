/*
 * Holds one GameObject reference set in the editor, with no behaviour of its own.
 */
using UnityEngine;

public class TorradorGvrManager : MonoBehaviour
{
    [SerializeField] private GameObject cardboardModeChoiceGameObject;
}
