/*
 * Animates the on-screen gem count from the previous total to the current one at 200 gems per
 * second. The text gets a bump each time the count passes a multiple of 20.
 */
using UnityEngine;
using UnityEngine.UI;
using SYDEVEX;

public class GemsPanel : MonoBehaviour {

    public Text gemsText;
    private int oldVal;
    private int newVal;
    private Animator animator;
    private Timer gemsTimer = new Timer(1, false, Timer.WrapMode.STOP);
    private int lastVal = -1;
    private int gemsPerSecond = 200;

	// Use this for initialization
	void Start () {
        animator = gemsText.GetComponent<Animator>();
        int prefsgems = PlayerProfile.GetGems();
        oldVal = prefsgems;
        newVal = prefsgems;
	}
	
	// Update is called once per frame
	void Update () {
        gemsTimer.Update();
        int val = Mathf.FloorToInt(Mathf.Lerp(oldVal, newVal, gemsTimer.percentage));
        // lastVal starts at -1, so the first frame always writes the text.
        if (lastVal / 20 < val / 20)
            animator.SetTrigger("Bump");
        if(lastVal != val)
            gemsText.text = val.ToString();
        lastVal = val;
	}

    public void UpdateGemsDisplay()
    {
        oldVal = newVal;
        newVal = PlayerProfile.GetGems();
        // The duration scales with the change: going from 500 to 900 gems takes 400 / 200 = 2
        // seconds.
        float timerLength = (float) Mathf.Abs(newVal - oldVal) / gemsPerSecond;
        gemsTimer.length = timerLength;
        gemsTimer.Start();
    }
}
