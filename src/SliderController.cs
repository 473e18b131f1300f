/*
 * UI hooks that forward win and lose events to the scene's GolfyGameManager as OnWin and OnFail.
 */
using Facebook.Unity;
using UnityEngine;

public class SliderController: MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    public void OnWin()
    {
        FindObjectOfType<GolfyGameManager>().OnWin();
    }

    public void OnLose()
    {
        FindObjectOfType<GolfyGameManager>().OnFail();
    }
}
