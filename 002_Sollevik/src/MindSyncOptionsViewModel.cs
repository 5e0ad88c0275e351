/*
 * Keeps a MindSyncSettings value in step with CurrentSessionModel and passes it to a
 * MindSyncOptionsHandler. It reloads from the session on each enable and on every
 * SessionLoadedEvent delivered through EventBus, and it hands the value to the handler if one is
 * registered. Setting the property writes straight through to the session.
 */
using UnityEngine;
using OldSessionmaker;

public class MindSyncOptionsViewModel : MonoBehaviour
{
    private MindSyncOptionsHandler _mindSyncOptionsHandler;
    private Session.MindSyncSettings _mindSyncSettings;

    public Session.MindSyncSettings mindSyncSettings 
    {
        set {
            _mindSyncSettings = value;
            TorradorSessionMaker.CurrentSessionModel.MindSyncSettings = _mindSyncSettings;
        }
        get {
            return _mindSyncSettings;
        }
    }

    private void Start()
    {
        TorradorSessionMaker.EventBus.Instance.Register(this);
    }

    private void OnEnable()
    {
        UpdateFromCurrentSessionModel();
    }

    private void OnDestroy()
    {
        TorradorSessionMaker.EventBus.Instance.Unregister(this);
    }

    public void RegisterHandler(MindSyncOptionsHandler mindSyncOptionsHandler)
    {
        // The handler receives the current value at registration and is then kept for later
        // reloads.
        mindSyncOptionsHandler.mindSyncSettings = mindSyncSettings;
        _mindSyncOptionsHandler = mindSyncOptionsHandler;
    }

    public void OnEvent(TorradorSessionMaker.CurrentSessionModel.SessionLoadedEvent e)
    {
        UpdateFromCurrentSessionModel();
    }
    private void UpdateFromCurrentSessionModel()
    {
        _mindSyncSettings = TorradorSessionMaker.CurrentSessionModel.MindSyncSettings;
        // Unity's object truth test: false when no handler is registered or the registered one has
        // been destroyed.
        if (_mindSyncOptionsHandler)
        {
            _mindSyncOptionsHandler.mindSyncSettings = _mindSyncSettings;
        }
    }
}
