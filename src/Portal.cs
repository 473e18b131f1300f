/*
 * Sets up a two-ended portal in the editor. Each time values are validated, it finds or creates
 * child objects named Entry and Exit with thin trigger box colliders. It gives each a
 * PortalGateway, links each gateway's exit to the other, and gives the root a kinematic Rigidbody.
 */
using UnityEngine;
using SYDEVEX;

public class Portal : MonoBehaviour
{
    public GameObject entry;
    public GameObject exit;

    void OnValidate()
    {
        if(entry == null) {
            // Children that already exist are reused, so repeated validation does not create
            // duplicates.
            Transform t = transform.Find("Entry");
            if(t == null) {
                entry = new GameObject("Entry");
                entry.transform.SetParent(transform, false);
                // The 0.01 Z scale makes each created end a thin panel.
                entry.transform.localScale = new Vector3(0.3f, 0.3f, 0.01f);
                Collider c = entry.AddComponent<BoxCollider>();
                c.isTrigger = true;
            }
            else {
                entry = t.gameObject;
            }
        }
        
        if(exit == null) {
            Transform t = transform.Find("Exit");
            if(t == null) {
                exit = new GameObject("Exit");
                exit.transform.SetParent(transform, false);
                exit.transform.localScale = new Vector3(0.3f, 0.3f, 0.01f);
                Collider c = exit.AddComponent<BoxCollider>();
                c.isTrigger = true;
            }
            else {
                exit = t.gameObject;
            }
        }

        PortalGateway p1 = entry.GetComponent<PortalGateway>();
        if(p1 == null) {
            p1 = entry.gameObject.AddComponent<PortalGateway>();
        }
        PortalGateway p2 = exit.GetComponent<PortalGateway>();
        if(p2 == null) {
            p2 = exit.gameObject.AddComponent<PortalGateway>();
        }
        // The two-way link lets a ball enter either end and come out of the other.
        p1.exit = p2;
        p2.exit = p1;

        Rigidbody r = GetComponent<Rigidbody>();
        if(r == null) {
            r = gameObject.AddComponent<Rigidbody>();
        }
        r.isKinematic = true;
    }
}
