/*
 * Keeps Inspector references to the menus, the popups and the gems panel, so other code can reach
 * them all through one component. Awake only logs a message for each reference left empty. A
 * missing menu therefore shows in the console but does not stop the scene from starting.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Flow : MonoBehaviour {
    [Header("Menus")]
    public Menu mainMenu;
    public Menu endMenu;
    public Menu settingsMenu;
    public Menu dailyRewardMenu;
    public Menu collectionMenu;
    public Menu shopMenu;
    public Menu pauseMenu;
    public Menu ingameHUD;
    public Menu tutorialMenu;
    public Menu inboxMenu;
	public Menu livesMenu;
	public Menu outOfLivesMenu;
	
    /// <summary>
    /// The header only groups fields in the Inspector; popups use the same Menu type as menus.
    /// </summary>
    [Header("Popups")]
    public Menu facebookPopup;
    public Menu leaderBoardPopup;
	public Menu egpPopup;
	public Menu egpPopup_ftue;
    public Menu notEnoughGemsPopup;
    public Menu rewardPopup;
    public Menu passedFriendPopup;
    public Menu sendLivesToMany;
	public Menu boosterMenu;
	public Menu loadingScreen;
	public Menu inviteFriends;    

    public GameObject gemsPanel;

    /// <summary>
    /// tutorialMenu, egpPopup_ftue and gemsPanel have no check here, so a missing one is not
    /// reported at startup.
    /// </summary>
    private void Awake()
    {
        if(mainMenu==null)
            Debug.Log("Missing main menu!");
        if(endMenu==null)
            Debug.Log("Missing end game menu!");
        if(settingsMenu==null)
            Debug.Log("Missing settings menu!");
        if(dailyRewardMenu==null)
            Debug.Log("Missing daily reward menu!");
        if(collectionMenu==null)
            Debug.Log("Missing collection menu!");
        if(shopMenu==null)
            Debug.Log("Missing shop menu!");
        if(pauseMenu==null)
            Debug.Log("Missing pause menu!");

        if(facebookPopup==null)
            Debug.Log("Missing facebook popup!");

        if(leaderBoardPopup==null)
            Debug.Log("Missing leaderboard popup!");

        if(egpPopup == null)
            Debug.Log("Missing egp popup!");

        if(notEnoughGemsPopup==null)
            Debug.Log("Missing not enough gems popup!");

        if(rewardPopup==null)
            Debug.Log("Missing reward popup!");

        if (ingameHUD == null)
            Debug.Log("Missing ingame HUD popup!");

		// The message speaks of a friend selector, but the field it checks is inboxMenu.
		if (inboxMenu == null)
			Debug.Log("Missing friend selector popup");
		
		if (passedFriendPopup == null)
			Debug.Log("Missing passsed friend popup");

		if (sendLivesToMany == null)
			Debug.Log("Missing send lives to many popup");
		
		if (livesMenu == null)
			Debug.Log("Missing  lives ");
		
		if (outOfLivesMenu == null)
			Debug.Log("Missing outOfLivesMenup");
				
		if (boosterMenu == null)
			Debug.Log("Missing booster menu");
		
		if (loadingScreen == null)
			Debug.Log("Missing loading screen");	

		if (inviteFriends == null)
			Debug.Log("Missing invite friends");
    }
}
