/*
 * Shows the content of one spinner section. SetReward stores the type and value, hides all six
 * child objects and then activates only the one that matches the reward.
 */
using UnityEngine;

public class SpinnerRewards : MonoBehaviour
{
    //References
    public GameObject booster_1;
    public GameObject booster_2;
    public GameObject booster_3;

    public GameObject gems_1;
    public TextMesh gems_1_text;

    public GameObject gems_2;
    public TextMesh gems_2_text;

    public GameObject skin;

    //Data
    public RewardType rewardType;
    public enum RewardType{
        Gems,
        Skin,
        Booster
    }

    /// <summary>
    /// Holds the amount for gems and the booster index for boosters; a skin ignores it.
    /// </summary>
    public int rewardValue;

    public void SetReward(RewardType type, int value)
    {
        rewardType = type;
        rewardValue = value;

        booster_1.SetActive(false);
        booster_2.SetActive(false);
        booster_3.SetActive(false);
        gems_1.SetActive(false);
        gems_2.SetActive(false);
        skin.SetActive(false);

        switch(type)
        {
            case RewardType.Booster:
            {
                // Values 0, 1 and 2 pick booster_1 to booster_3. Any other value leaves the
                // section blank.
                if(value == 0){
                    booster_1.SetActive(true);
                }else if(value == 1){
                    booster_2.SetActive(true);
                }else if(value == 2){
                    booster_3.SetActive(true);
                }
                break;
            }

            case RewardType.Skin:
            {
                skin.SetActive(true);
                break;
            }

            case RewardType.Gems:
            {
                // Amounts below 100 use gems_1 and larger ones use gems_2, both labelled with the
                // amount: 50 shows on gems_1 and 200 on gems_2.
                if(value < 100){
                    gems_1.SetActive(true);
                    gems_1_text.text = value.ToString();
                }else{
                    gems_2.SetActive(true);
                    gems_2_text.text = value.ToString();
                }
                break;
            }
        }
    }
}
