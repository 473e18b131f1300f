/*
 * Shows the remaining moves on the in-game HUD. Start sets the value once from the data store, and
 * the MovesChangedHandler event keeps it current.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InGameHUD : MonoBehaviour
{
    public TextMeshProUGUI moves;
    public TextMeshProUGUI gems;

    //playing state
    public GameObject winSlider;
    public GameObject failSlider;

    public GameObject topPart;

    public Animator movesLeft;

    // Use this for initialization
    void Start()
    {
        // Reads GlobalManager.Instance, so it depends on that singleton existing by Start.
        GlobalManager.Instance.dataStore.MovesChangedHandler += MovesChanged;

        moves.text = GlobalManager.Instance.dataStore.Moves.ToString();
    }

    //EVENTS
    public void MovesChanged(int newVal)
    {
        if (moves != null)
        {
            moves.text = newVal.ToString();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
