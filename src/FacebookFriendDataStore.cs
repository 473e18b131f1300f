using System.Collections.Generic;
using Facebook.Unity;

// Friends known by id: the player's friend list (filled by FacebookClient.GetFriends) and any other user
// asked for, whose name is looked up on the graph.
public class FacebookFriendDataStore
{
	public delegate void FriendUpdated(string id);
	public FriendUpdated UpdateHandler;

	private Dictionary<string, FriendData> friends = new Dictionary<string, FriendData>();
	private List<FriendData> friendList = new List<FriendData>();

	// Never null: until the name arrives the entry holds only the id.
	public FriendData GetFriend(string id)
	{
		if (friends.ContainsKey(id))
		{
			return friends[id];
		}

		FriendData friend = new FriendData();
		friend.id = id;
		friends[id] = friend;

		FB.API(id + "?fields=name", HttpMethod.GET, delegate (IGraphResult result)
		{
			if (result.Error == null)
			{
				friend.username = result.ResultDictionary["name"] as string;

				if (UpdateHandler != null)
				{
					UpdateHandler(id);
				}
			}
			else
			{
				// Asked again later, e.g. once logged in.
				friends.Remove(id);
			}
		});

		return friend;
	}

	// Up to count of the player's friends.
	public List<FriendData> GetFriends(int count)
	{
		return friendList.GetRange(0, System.Math.Min(count, friendList.Count));
	}

	public void SetFriends(List<FriendData> list)
	{
		friendList = list;
		list.ForEach(f => friends[f.id] = f);
	}
}
