/*
 * A screen whose visibility is simply its GameObject's active state. isPopup and showCurrency
 * carry no logic in this class.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    public bool isPopup;
    public bool showCurrency = false;

    public delegate void OnVisible();
    public OnVisible OnVisibleHandler;

    // Use this for initialization
    void Start()
    {

    }

    void Awake()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetVisible(bool visible)
    {
        if (visible)
        {
            InternalShow();
        }
        else
        {
            InternalHide();
        }
    }

    void InternalHide()
    {
        gameObject.SetActive(false);
    }

    void InternalShow()
    {
        gameObject.SetActive(true);

        // The handler fires after activation, so subscribers see the menu already active.
        if (OnVisibleHandler != null)
        {
            OnVisibleHandler();
        }
    }
}
