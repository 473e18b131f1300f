/*
 * Schedules Android local notifications when the app goes to the background and clears them when
 * it comes back. On pause it first cancels every pending notification. It then sends a reminder
 * due after Duration seconds. Only if lives are below the maximum does it add a second one, timed
 * for when regeneration fills them. On resume it only cancels, so the pending ones are cleared
 * while the game is open.
 */
using System;
using UnityEngine;
using Assets.SimpleAndroidNotifications;

public class AndroidLocalNotificationManager : MonoBehaviour {
	public string Title;
	public string comeAndPlay;
	public string livesFull;		
	/// <summary>
	/// Seconds until the reminder: 60 * 60 * 48 = 172800, which is 48 hours.
	/// </summary>
	public long Duration = 60 * 60 * 48;
	
	void Start () {
		
	}

    void Update(){
		
	}

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
			// Cancelling before scheduling keeps repeated pauses from stacking copies of the same
			// notifications.
			CheckForLocalNotifications();
			NotificationParams p_ComeAndPlay = new NotificationParams
			{
			    Id = UnityEngine.Random.Range(0, int.MaxValue),
			    Delay = TimeSpan.FromSeconds(Duration),
			    Title = Title,
			    Message = comeAndPlay,
			    Ticker = "Ticker",
			    Sound = true,
			    Vibrate = true,
			    Light = true,
			    SmallIcon = NotificationIcon.Event,
			    SmallIconColor = new Color(0, 0.5f, 0),
			    LargeIcon = "app_icon"
			};
			NotificationManager.SendCustom(p_ComeAndPlay);

			if(GlobalManager.Instance.profileManager.GetComponent<Regeneration>().LifeAmount < GlobalManager.Instance.profileManager.GetComponent<Regeneration>().maxLifeAmount)
       		{
				NotificationParams p_LivesFull = new NotificationParams
				{
					
				    Id = UnityEngine.Random.Range(0, int.MaxValue),
				    Delay = TimeSpan.FromSeconds(GlobalManager.Instance.profileManager.GetComponent<Regeneration>().getSecondsTillFullLives()),
				    Title = Title,
				    Message = livesFull,
				    Ticker = "Ticker",
				    Sound = true,
				    Vibrate = true,
				    Light = true,
				    SmallIcon = NotificationIcon.Event,
				    SmallIconColor = new Color(0, 0.5f, 0),
				    LargeIcon = "app_icon"
				};
				NotificationManager.SendCustom(p_LivesFull);
			}
        }else{
			CheckForLocalNotifications();
		}
    }		
	
	void CheckForLocalNotifications(){
		Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();
	}
}
