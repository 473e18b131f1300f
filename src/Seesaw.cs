/*
 * Keeps a seesaw object's local rotation in step with the game manager's save, undo and reset
 * events. A save records the rotation, an undo puts it back, and a reset returns to the rotation
 * seen when the manager was first found.
 */
using UnityEngine;

public class Seesaw: MonoBehaviour
{
    public GameObject obj;
    GolfyGameManager ggm;
    Quaternion rot, startRot;

    void Update()
    {
        // The manager is looked up every frame until found, then the events are subscribed once.
        if (ggm == null)
        {
            ggm = FindObjectOfType<GolfyGameManager>();
            if (ggm != null)
            {
                ggm.onSaveState += Save;
                ggm.onUndoState += Restore;
                ggm.onReset += Reset;
                startRot = obj.transform.localRotation;
            }
        }
    }

    void OnDestroy()
    {
        if (ggm == null)
        {
            return;
        }
        ggm.onSaveState -= Save;
        ggm.onUndoState -= Restore;
        ggm.onReset -= Reset;
    }

    void Save()
    {
        rot = obj.transform.localRotation;
    }

    void Restore()
    {
        obj.transform.localRotation = rot;
    }

    public void Reset()
    {
        obj.transform.localRotation = startRot;
    }
}
