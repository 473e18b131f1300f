/*
 * Plain data for reward popups. A value of -1 in a field means that reward is absent, and
 * RewardPopup shows at most one main reward, preferring skin, then booster, then gems.
 */
using System.Collections.Generic;

public class RewardData
{
    public int skinReward = -1;
    public int boosterID = -1;
    public int gemCount = -1;

    public RewardData(int skin, int booster, int gems)
    {
        skinReward = skin;
        boosterID = booster;
        gemCount = gems;
    }
}

public class BonusData
{
    public List<string> friendsList;

    public int boosterID = -1;
    public int gemCount = -1;

    public BonusData(int booster, int gems, List<string> friends)
    {
        boosterID = booster;
        gemCount = gems;
        friendsList = friends;
    }
}
