using System;

// An app request received from a friend: an ask for lives (isAsk) or a life given.
// Saved by RequestManager with BinaryFormatter, so its fields stay plain types.
[Serializable]
public class Request
{
	public string id;
	public string userId;
	public string userName;
	public bool isAsk;
	public DateTime timeCreated;
}
