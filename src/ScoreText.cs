/*
 * Shows a score on every text mesh and activates the object. Update hides it again once the
 * current animator state on layer 0 has played through once, which is when normalizedTime reaches
 * 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreText : MonoBehaviour {

    public Animator animator;

    public TextMesh[] texts;

    public void SetScore(int score)
    {
        for (int i = 0; i < texts.Length; i++)
        {
            texts[i].text = score.ToString();
        }

        gameObject.SetActive(true);
    }

	void Update () 
    {
        bool inAnimation = (1 > animator.GetCurrentAnimatorStateInfo(0).normalizedTime);

        if (!inAnimation)
        {
            gameObject.SetActive(false);
        }
	}

}
