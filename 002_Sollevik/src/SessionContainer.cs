using System;
using UnityEngine;

/// <summary>
/// A library item: holds the session it stands for; its button shows the session's details.
/// </summary>
public class SessionContainer : MonoBehaviour
{
    public SessionDescriptor session;

    [SerializeField]
    private SessionInfoPresenter infoPresenter;

    /// <summary>
    /// Called by the item's button once the details screen is active.
    /// </summary>
    public void OnClick()
    {
        infoPresenter.SetInfo(session);
    }

    /// <summary>
    /// One entry of the library: a session file, a built-in Mind Massage (mindMassagePrefab) or a
    /// scene of its own (isStandAloneScene, with the scene's name in filename).
    /// </summary>
    [Serializable]
    public class SessionDescriptor
    {
        public string Title;
        public string Description;
        public Sprite Icon;
        public string filename;
        public bool isStandAloneScene;
        public bool isInDemo;
        public GameObject mindMassagePrefab;
        public string customSessionFeatures;
        public float Length = -1; //In seconds, -1 if unknown

        public string getLengthFormatted()
        {
            if (Length < 0)
            {
                return "unknown";
            }
            return SessionUtils.getLengthFormatted(Length);
        }
    }
}
