/*
 * Holds first-run and tutorial flags in a serializable class; the component disables itself after
 * its first FixedUpdate.
 */
using SimpleJSON;
using Facebook.Unity;
using UnityEngine;

public class FTUEManager : MonoBehaviour {
    [System.Serializable]
    public class FTUEData{
        public bool firstRun = true;

        public bool tutorialDone = false;
        public int tutorialSaves = 3;

        public bool seedingDone = false;
        public bool facebookPopup = false;
    }

    void FixedUpdate(){
        enabled = false;
    } 
}
