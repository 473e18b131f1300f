/*
 * Animates shader colours on this object's renderer. Each entry steps through its colour list on a
 * timer built from loopTime, which is restarted whenever it stops. Neighbouring colours are
 * blended in Lab space and written through a MaterialPropertyBlock. Editor changes preview a fixed
 * point of the cycle through previewFactor.
 */
using UnityEngine;
using System.Collections.Generic;
using SYDEVEX;
using System;

public class ColorAnimation : MonoBehaviour {

	public List<AnimatedColor> colors;

	MaterialPropertyBlock mpb;
	Renderer r;
	[Range(-.1f, 1f)]
	public float previewFactor;

	[Serializable]
	public struct AnimatedColor {
		public string paramName;
		public float loopTime;
		public Color bonusModeColor;
		public List<Color> cycle;
		[HideInInspector] public int paramID;
		[HideInInspector] public Timer timer;
	}

	void Init() {
		mpb = new MaterialPropertyBlock();
		r = GetComponent<Renderer>();

		for(int i = 0; i < colors.Count; i++) {
			AnimatedColor ac = colors[i];
			ac.paramID = Shader.PropertyToID(ac.paramName);
			ac.timer = new Timer(ac.loopTime, true, Timer.WrapMode.STOP);
			// AnimatedColor is a struct, so the copy must be stored back or paramID and timer
			// would be lost.
			colors[i] = ac;
		}
	}

	// Use this for initialization
	void Start () {
		if(colors == null) {
			this.enabled = false;
		}
		Init();
	}
	
	// Update is called once per frame
	void Update () {
		ApplyValues();
	}

	void ApplyValues(float forcedFactor = -1) {
		if(mpb == null) {
			Init();
		}

		r.GetPropertyBlock(mpb);
		
		for(int i = 0; i < colors.Count; i++)  {
			AnimatedColor ac = colors[i];

			ac.timer.Update();
			if(!ac.timer.running) {
				ac.timer.Start();
			}

			float perc = forcedFactor < 0? ac.timer.percentage : forcedFactor;

			// A negative forcedFactor means the timer drives the blend. With 4 colours and perc
			// 0.6, curr is 2.4, which blends colour 2 toward colour 3 by 0.4. A perc of 1 wraps
			// round to colour 0.
			float curr = perc * ac.cycle.Count;
			int currM = (int)Mathf.Floor(curr) % ac.cycle.Count;
			
			int nextM = (currM + 1) % ac.cycle.Count;
			curr = Mathf.Repeat(curr, 1f);
			
			mpb.SetColor(ac.paramID, AdvancedColor.LerpLab(ac.cycle[currM], ac.cycle[nextM], curr));
		}

		r.SetPropertyBlock(mpb);
	}

	void OnValidate() {
		ApplyValues(previewFactor);
	}
}
