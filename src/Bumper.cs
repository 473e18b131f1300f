/*
 * Kinematic bumper that, on a collision, pushes the other body with an impulse along the negated
 * contact normal and plays feedback: the listed particle systems, an optional animator trigger, a
 * short emissive fade on the child mesh and a sound through the global sound manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SYDEVEX;

[RequireComponent(typeof(Rigidbody))]
public class Bumper : MonoBehaviour {

	public float bumperForce = 0.5f;

	public List<ParticleSystem> triggeredParticles;
	Animator anim;

	MaterialPropertyBlock mpb;
	Renderer r;
	
	void Start () {
		anim = GetComponentInChildren<Animator>();
		r = GetComponentInChildren<MeshRenderer>();
		mpb = new MaterialPropertyBlock();
	}

	void OnValidate() {
		GetComponent<Rigidbody>().isKinematic = true;
	}

	void OnCollisionEnter(Collision collision) {
		foreach(ContactPoint contact in collision.contacts)
		{
			contact.otherCollider.attachedRigidbody.AddForce(-1 * contact.normal * bumperForce, ForceMode.Impulse);
			TriggerEffects();
			// Only the first contact point is used, so each collision gives one impulse and one
			// burst of effects.
			break;
		}
	}

	void TriggerEffects() {
		for (int i = 0; i < triggeredParticles.Count; i++)
		{
			triggeredParticles[i].Play();
		}
		if(anim != null) {
			anim.SetTrigger("bump");
		}
		StartCoroutine(Highlight(0.3f, 0.2f));

		SoundManager s = GlobalManager.Instance.soundManager;
		s.PlaySound(s.bumperHit, 4);
		
	}

	IEnumerator Highlight(float aValue, float aTime) {
		// t rises by deltaTime/aTime each frame, so with aTime 0.2 the intensity fades from aValue
		// to 0 over about 0.2 seconds.
		for (float t = 0.0f; t < 1.0f; t += Time.deltaTime/aTime) {
			float newIntensity = Mathf.Lerp(aValue, 0f, t);
			r.GetPropertyBlock(mpb);
			mpb.SetFloat("_EmissiveIntensity", newIntensity);
			r.SetPropertyBlock(mpb);
			yield return null;
		}
	}
}
