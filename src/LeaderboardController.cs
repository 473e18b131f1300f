/*
 * Fills two leaderboard tabs, all-time and last 24 hours, from the same backend leaderboard, each
 * into a pool of 100 prebuilt rows. A toggle can limit both tabs to Facebook friends and the
 * player. Init must run before the menu is shown, since it builds the rows and subscribes
 * OnVisible. Showing the menu requests the board twice and, when logged in, the friends list; when
 * the friends arrive, the cached lists are filtered again. Pictures come through the image store's
 * UpdateHandler into SetImage, which marks PlayerData, and Update then copies ready pictures onto
 * the queued rows.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardController : MonoBehaviour
{
    public GameObject scoreElementPrefab;
    GameObject allTimeContent;
    GameObject dailyContent;

    /// <summary>
    /// Mirrors the friends-only toggle; it is read again on each show and each toggle change.
    /// </summary>
    bool onlyFriends = false;

    bool loadingAllTimeImages = false;
    /// <summary>
    /// Indexes into allTimePlayers of shown rows still waiting for Update to copy their picture;
    /// the flag stays true while any remain.
    /// </summary>
    List<int> loadingAllTimeIndexes;

    bool loadingDailyImages = false;
    List<int> loadingDailyIndexes;

    const int maxElements = 100;
    List<GameObject> allTimeElements;
    List<GameObject> dailyElements;

    /// <summary>
    /// The lists currently shown. PopualateLeaderboard writes them through its ref parameter, and
    /// filtering again reuses them without a new request.
    /// </summary>
    List<PlayerData> allTimePlayers;
    List<PlayerData> dailyPlayers;

	/// <summary>
	/// Friend ids plus the player's own id; while this is null, friends-only mode shows no rows.
	/// </summary>
	List<string> friendsList;
	private GameObject fbButton;

    private GlobalManager globalManager;
    private FacebookImageDataStore imageStore;
    public GameObject ownElementDaily;
    public GameObject ownElementAllTime;

    private bool isInTopDaily = false;
    private bool isInTopAllTime = false;

    public void CheckFbConnection()
    {
        // The button is only ever hidden here, never shown again.
        if(FB.IsLoggedIn)
            fbButton.SetActive(false);
    }

    public void OnVisible()
    {
        // Each show resets to the left tab and rereads the toggle before building.
        this.transform.Find("pop_up/pop_up/base_3/tabs/tab_left").GetComponent<Toggle>().isOn = true;
        onlyFriends = this.transform.Find("pop_up/pop_up/base_3/friends_only_panel/Toggle").GetComponent<Toggle>().isOn;

        CheckFbConnection();
        BuildAllTimeLeaderboard();
        BuildDailyLeaderboard();
    }

    public void OnFriendsValueChanged(bool val)
    {
        onlyFriends = this.transform.Find("pop_up/pop_up/base_3/friends_only_panel/Toggle").GetComponent<Toggle>().isOn;
        // Filters the cached lists again without fetching pictures; a list that is still null
        // returns early and keeps its rows.
        PopualateLeaderboard(allTimePlayers, ref allTimePlayers, allTimeElements, allTimeContent, ref loadingAllTimeImages, ref loadingAllTimeIndexes, false);
        PopualateLeaderboard(dailyPlayers, ref dailyPlayers, dailyElements, dailyContent, ref loadingDailyImages, ref loadingDailyIndexes, false);
    }

    public void Init()
    {
        globalManager = GlobalManager.Instance;

        fbButton = transform.Find("pop_up/pop_up/base_3/btn_facebook").gameObject;

        GetComponent<Menu>().OnVisibleHandler += OnVisible;

        //Get the content and setup the elements
        allTimeContent = this.transform.Find("pop_up/pop_up/base_3/Scroll View_all_time/Viewport/Content").gameObject;

        //Setup the elements
        allTimeElements = new List<GameObject>();

        GameObject element = Instantiate(scoreElementPrefab, allTimeContent.transform);
        Vector3 pos = element.transform.GetComponent<RectTransform>().localPosition;

        // Creates exactly maxElements rows, since the next one is instantiated only while more are
        // needed. Row i sits i scaled heights below the prefab position; with a height of 60 and
        // scale 1, row 2 is 120 lower.
        for (int i = 0; i < maxElements; ++i)
        {
            pos = element.transform.GetComponent<RectTransform>().localPosition;
            pos.y -= i * element.GetComponent<RectTransform>().rect.height*element.transform.localScale.y;
            element.transform.GetComponent<RectTransform>().localPosition = pos;

            allTimeElements.Add(element);
            element.SetActive(false);

            if (i < maxElements - 1)
                element = Instantiate(scoreElementPrefab, allTimeContent.transform);
        }
        // Sized for every row at first; PopualateLeaderboard later shrinks it to the rows in use.
        allTimeContent.GetComponent<RectTransform>().sizeDelta = new Vector3(allTimeContent.GetComponent<RectTransform>().sizeDelta.x, maxElements * element.GetComponent<RectTransform>().rect.height * element.transform.localScale.y);


        //Get the content and setup the elements
        dailyContent = this.transform.Find("pop_up/pop_up/base_3/Scroll View/Viewport/Content").gameObject;

        //Setup the elements
        dailyElements = new List<GameObject>();

        element = Instantiate(scoreElementPrefab, dailyContent.transform);
        pos = element.transform.GetComponent<RectTransform>().localPosition;

        for (int i = 0; i < maxElements; ++i)
        {
            pos = element.transform.GetComponent<RectTransform>().localPosition;
            pos.y -= i * element.GetComponent<RectTransform>().rect.height * element.transform.localScale.y;
            element.transform.GetComponent<RectTransform>().localPosition = pos;

            dailyElements.Add(element);
            element.SetActive(false);

            if (i < maxElements - 1)
                element = Instantiate(scoreElementPrefab, dailyContent.transform);
        }
        dailyContent.GetComponent<RectTransform>().sizeDelta = new Vector3(dailyContent.GetComponent<RectTransform>().sizeDelta.x, maxElements * element.GetComponent<RectTransform>().rect.height * element.transform.localScale.y);
    }

    void Awake()
    {
    }


    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Rows whose picture is ready get a sprite made from the whole texture with its pivot at
        // the lower-left, plus the name, which SetImage may have filled in. Those indexes are then
        // dropped, so each row is set once per population.
        if (loadingAllTimeImages)
        {
            loadingAllTimeIndexes.ForEach(i =>
            {
                if (allTimePlayers[i].isPicAvailable)
                {
                    allTimePlayers[i].element.transform.Find("Image").GetComponent<Image>().sprite = Sprite.Create(allTimePlayers[i].tex, new Rect(0, 0, allTimePlayers[i].tex.width, allTimePlayers[i].tex.height), Vector2.zero);
                    allTimePlayers[i].element.transform.Find("name").GetComponent<Text>().text = allTimePlayers[i].username;

                }
            });

            // The indexes match allTimePlayers because PopualateLeaderboard replaces the list and
            // the indexes together.
            loadingAllTimeIndexes.RemoveAll(i => allTimePlayers[i].isPicAvailable == true);
            if (loadingAllTimeIndexes.Count == 0)
                loadingAllTimeImages = false;
        }

        if (loadingDailyImages)
        {
            loadingDailyIndexes.ForEach(i =>
            {
                if (dailyPlayers[i].isPicAvailable)
                {
                    dailyPlayers[i].element.transform.Find("Image").GetComponent<Image>().sprite = Sprite.Create(dailyPlayers[i].tex, new Rect(0, 0, dailyPlayers[i].tex.width, dailyPlayers[i].tex.height), Vector2.zero);
                    dailyPlayers[i].element.transform.Find("name").GetComponent<Text>().text = dailyPlayers[i].username;

                }
            });

            loadingDailyIndexes.RemoveAll(i => dailyPlayers[i].isPicAvailable == true);
            if (loadingDailyIndexes.Count == 0)
                loadingDailyImages = false;
        }
    }


    void Clear()
    {
    }

    public void OnFriendsListAvailable(List<string> fList)
    {
        friendsList = fList;
        // Adding the player's own id keeps their score in the friends-only view.
        friendsList.Add(AccessToken.CurrentAccessToken.UserId);
    }

    void BuildAllTimeLeaderboard()
    {
        // Friends are only requested when logged in; FriendsReceived filters both tabs again when
        // they arrive.
        if (FB.IsLoggedIn)
            globalManager.facebookClient.GetFriends(FriendsReceived);

        // DateTime.MinValue keeps every entry; the rank and id the callback also receives are not
        // used.
        globalManager.backend.GetLeaderboard(globalManager.gameManager.leaderboardId, (entries, rank, id) => AllTimeLeaderboardAvailable(ToPlayers(entries, System.DateTime.MinValue)), null);
    }

    // The same board as the all time one, keeping the scores posted in the last 24 hours.
    void BuildDailyLeaderboard()
    {
        globalManager.backend.GetLeaderboard(globalManager.gameManager.leaderboardId, (entries, rank, id) => DailyleaderboardAvailable(ToPlayers(entries, System.DateTime.UtcNow.AddHours(-24))), null);
    }

    /// <summary>
    /// Keeps the backend's order and drops entries scored before since. An entry 30 hours old is
    /// dropped from the daily tab, while any entry passes for all-time. An empty name is filled
    /// from the friend store by social id.
    /// </summary>
    List<PlayerData> ToPlayers(List<GameUp.Leaderboard.Entry> entries, System.DateTime since)
    {
        List<PlayerData> players = new List<PlayerData>();
        entries.ForEach(e =>
        {
            if (e.ScoreAt < since)
                return;

            PlayerData p = new PlayerData();
            p.id = e.socialId;
            p.username = string.IsNullOrEmpty(e.Name) ? globalManager.facebookClient.friendDataStore.GetFriend(e.socialId).username : e.Name;
            p.score = e.Score;
            players.Add(p);
        });
        return players;
    }

    void FriendsReceived(List<FriendData> friends)
    {
        // ConvertAll builds a new id list, so adding the own id does not touch the friend data.
        OnFriendsListAvailable(friends.ConvertAll(f => f.id));
        OnFriendsValueChanged(onlyFriends);
    }

    // Gives the players with the id their picture if the image store has it; else the store loads it
    // and calls back here once it arrives.
    void SetImage(string id)
    {
        Sprite sprite = imageStore.GetImage(id);
        if (sprite == null)
            return;

        // The same player can be on both tabs, so every matching player in each list is updated; a
        // tab with no list yet is skipped.
        foreach (List<PlayerData> players in new List<PlayerData>[] { allTimePlayers, dailyPlayers })
        {
            if (players != null)
                players.FindAll(p => p.id == id).ForEach(p =>
                {
                    p.tex = sprite.texture;
                    p.isPicAvailable = true;
                    // Update shows the name with the picture: by now the name may have arrived too.
                    if (string.IsNullOrEmpty(p.username))
                        p.username = globalManager.facebookClient.friendDataStore.GetFriend(id).username;
                });
        }
    }

    // Shows the players on the rows (only friends when the toggle is on); the pictures are set by Update.
    // fetchData asks the image store for the pictures not loaded yet.
    public void PopualateLeaderboard(List<PlayerData> players, ref List<PlayerData> dataContainer, List<GameObject> elements, GameObject content, ref bool loadingImages, ref List<int> loadingIndexes, bool fetchData = true)
    {
        // A null list leaves the rows as they were.
        if (players == null)
            return;

        // SetImage is subscribed once, the first time any tab is populated.
        if (imageStore == null)
        {
            imageStore = globalManager.facebookClient.imageDataStore;
            imageStore.UpdateHandler += SetImage;
        }

        // Stored through ref, so the caller's field names the list whose indexes Update reads.
        dataContainer = players;
        loadingIndexes = new List<int>();
        elements.ForEach(e => e.SetActive(false));

        int row = 0;
        // i walks the players and row walks the filled rows, stopping at 100 rows. With
        // friends-only on and friends at indexes 2 and 5, rows 0 and 1 show them and
        // loadingIndexes is [2, 5].
        for (int i = 0; i < players.Count && row < maxElements; ++i)
        {
            PlayerData p = players[i];
            // Skipped players lose their row, so none keeps a row handed out by an earlier
            // population.
            p.element = null;
            if (onlyFriends && (friendsList == null || !friendsList.Contains(p.id)))
                continue;

            p.element = elements[row++];
            p.element.SetActive(true);
            p.element.transform.Find("name").GetComponent<Text>().text = p.username;
            p.element.transform.Find("score").GetComponent<Text>().text = p.score.ToString();
            // The picture is cleared here; Update sets it back once the player's picture is
            // available.
            p.element.transform.Find("Image").GetComponent<Image>().sprite = null;

            // With fetchData false no picture is requested here; a picture already on the player,
            // or one arriving from an earlier request, still shows.
            if (fetchData && !p.isPicAvailable)
                SetImage(p.id);
            // Every shown row is queued, including ones whose picture is already known, so Update
            // fills those on the next frame.
            loadingIndexes.Add(i);
        }
        loadingImages = loadingIndexes.Count > 0;

        // Content height covers only the filled rows, using the first pooled row as the size
        // reference.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(content.GetComponent<RectTransform>().sizeDelta.x, row * elements[0].GetComponent<RectTransform>().rect.height * elements[0].transform.localScale.y);
    }

    public void AllTimeLeaderboardAvailable(List<PlayerData> players)
    {
        PopualateLeaderboard(players, ref allTimePlayers, allTimeElements, allTimeContent, ref loadingAllTimeImages, ref loadingAllTimeIndexes);
    }

    public void DailyleaderboardAvailable(List<PlayerData> players)
    {
        PopualateLeaderboard(players, ref dailyPlayers, dailyElements, dailyContent, ref loadingDailyImages, ref loadingDailyIndexes);
    }

}
