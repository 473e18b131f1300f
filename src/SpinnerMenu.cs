/*
 * On enable, shows the spin price, sets FinishedSpinning as the spinner's callback and shows a
 * spin button. Spin hides both buttons until the spinner finishes, which plays a sound and
 * restores them.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinnerMenu : MonoBehaviour 
{
	public Text spinText;
	public Spinner spinner;
	public GameObject spinButton;
	public GameObject spinButtonFree;

	void OnEnable()
	{
		spinText.text 					= 	GlobalManager.Instance.economy.spinPrice.ToString();

		spinner.onFinishedSpinning		= 	FinishedSpinning;

		UpdateButtons();
	}

	public void Spin()
	{
		spinner.Spin();
		spinButton.SetActive(false);
		spinButtonFree.SetActive(false);
	}

	void FinishedSpinning()
	{
		SoundManager soundManager = GlobalManager.Instance.soundManager;
		soundManager.PlaySound(soundManager.highscore, 1f);

		UpdateButtons();
	}

	void UpdateButtons()
	{
		// Fixed at false, so the paid button is the one shown.
		bool canSpinFree = false;

		spinButtonFree.SetActive(canSpinFree);
		spinButton.SetActive(!canSpinFree);
	}
}
