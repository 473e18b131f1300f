/*
 * Pushes Player-layer bodies inside a trigger box with wind that steps through a looping sequence
 * of items. Each item has its own timer, horizontal angle, force and optional turbine. Update
 * advances only the current item's timer and sets the turbine's animation speed from
 * turbineSpeedCurve. When that timer stops, Update stops the item's particles and starts the next
 * item. FixedUpdate applies the current item's force to every tracked body.
 */
using System.Collections.Generic;
using UnityEngine;
using SYDEVEX;

[RequireComponent(typeof(BoxCollider))]
public class WindArea : MonoBehaviour
{
	public AnimationCurve turbineSpeedCurve;

	[System.Serializable]
	public class WindSequenceItem
	{
		public Timer timer;
		[Range(0, 360)]
		public float angle;
		public float force = 1;
		public GameObject turbine;
		[HideInInspector]
		public Animator animator;
		[HideInInspector]
		public ParticleSystem particles;
	}

	public List<WindSequenceItem> sequence = new List<WindSequenceItem>();
	int currentSequenceItem;

	List<Collider> affectedObjects = new List<Collider>();

    void Start()
    {
		for (int i = 0; i < sequence.Count; i++)
		{
			if(sequence[i].turbine != null) {
				// The animator and particles are cached from the turbine and kept still and
				// cleared until their item becomes current.
				sequence[i].animator = sequence[i].turbine.GetComponentInChildren<Animator>();
				sequence[i].particles = sequence[i].turbine.GetComponentInChildren<ParticleSystem>();
				if(sequence[i].animator != null) {
					sequence[i].animator.speed = 0;
				}
				if(sequence[i].particles != null) {
					sequence[i].particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
				}
			}
		}
		// The sequence needs at least one item, since it is indexed directly from here on.
		sequence[0].timer.Start();
		if(sequence[0].particles != null) {
			sequence[0].particles.Play(true);
		}
    }

	void Update() {
		WindSequenceItem item = sequence[currentSequenceItem];
		item.timer.Update();

		if(item.animator != null) {
			Animator a = item.animator;
			// An item with zero force keeps its turbine still whatever its timer shows.
			if(!Mathf.Approximately(item.force, 0))
				a.speed = turbineSpeedCurve.Evaluate(item.timer.percentage);
			else 
				a.speed = 0;
		}

		if(!item.timer.running) {
			if(item.particles != null) {
				item.particles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
			}
			// The index wraps around: with three items it runs 0, 1, 2, 0.
			currentSequenceItem = (currentSequenceItem + 1) % sequence.Count;
			sequence[currentSequenceItem].timer.Start();

			// Items with zero force start no particles.
			if(!Mathf.Approximately(sequence[currentSequenceItem].force, 0)) {
				if(sequence[currentSequenceItem].particles != null) {
					sequence[currentSequenceItem].particles.Play(true);
				}
			}
		}
	}

	void FixedUpdate() {
		// Colliders that were destroyed or deactivated while inside are removed, so no force is
		// applied through them.
		affectedObjects.RemoveAll(c => c == null || !c.gameObject.activeInHierarchy);
		for (int i = 0; i < affectedObjects.Count; i++)
		{
			float force = sequence[currentSequenceItem].force;
			Vector3 dirVector = Vector3.forward;
			// The angle turns world forward about Y, so an angle of 90 pushes along world +X.
			Quaternion q = Quaternion.Euler(0,sequence[currentSequenceItem].angle,0);
			dirVector = q * dirVector;
			affectedObjects[i].attachedRigidbody.AddForce(dirVector * force, ForceMode.Force);
		}
	}

	void OnTriggerEnter(Collider other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			affectedObjects.Add(other);
		}
	}

	void OnTriggerExit(Collider other) {
		// Any collider is removed on exit. Colliders from other layers were never added, so
		// removing them has no effect.
		affectedObjects.Remove(other);
	}
}
