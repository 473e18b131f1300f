/*
 * Fills the reward popup. Setup first calls Init, which hides every element and destroys any
 * previous skin preview. It then shows one main reward and, when bonusData is given, either the
 * friends bonus panel or the no-friends one. A skin reward appears as a live, assembled copy of
 * the skin on the UI layer, which Update spins. Booster rewards index straight into the booster
 * object arrays, so those arrays must be ordered by booster ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardPopup : MonoBehaviour
{
    // Main Reward

    public GameObject Main_SkinReward;

    public GameObject Main_BoosterReward;
    public GameObject[] Main_BoosterReward_Booster;

    public GameObject Main_GemReward;
    public Text Main_GemReward_Text;

    public GameObject Main_Skin_Pivot;
    private GameObject skinObject;

    // Bonus Reward

    public GameObject Bonus_Friends;
    public GameObject Bonus_NoFriends;

    public GameObject[] Bonus_Friends_Booster;
    public GameObject Bonus_Friends_Gem;
    public Text Bonus_Friends_Gem_Text;

    public FacebookImage[] Bonus_Friends_Images;
    public Text Bonus_Friends_Plus_Text;

    public GameObject[] Bonus_NoFriends_Booster;
    public GameObject Bonus_NoFriends_Gem;
    public Text Bonus_NoFriends_Gem_Text;

    public void Setup(RewardData rewardData, BonusData bonusData)
    {
        Init();

        // Main Reward
        if (rewardData.skinReward != -1)
        {
            Main_SkinReward.SetActive(true);

            int skinID = rewardData.skinReward;
            // The skin is looked up by skinID, not by list index.
            PlayerSkin skin = GlobalManager.Instance.collection.availableSkins.Find(x => x.skinID == skinID);

            skinObject = Instantiate(skin.gameObject, Main_Skin_Pivot.transform, false);
            
            int layer =  LayerMask.NameToLayer("UI");
            skinObject.layer = layer;

            // If OnEnable ran during Instantiate, it left the skin fully exploded. This call shows
            // the skin assembled and stops a later OnEnable from resetting it.
            skinObject.GetComponent<PlayerSkin>().SetExplodeFactor(0.0f);
            // Iterating a Transform visits only its direct children, so deeper descendants keep
            // their original layer.
            foreach (Transform t in skinObject.transform)
            {
                t.gameObject.layer = layer;
            }
        }
        else if (rewardData.boosterID != -1)
        {
            Main_BoosterReward.SetActive(true);

            Main_BoosterReward_Booster[rewardData.boosterID].SetActive(true);
        }
        else if (rewardData.gemCount > 0)
        {
            Main_GemReward.SetActive(true);

            Main_GemReward_Text.text = rewardData.gemCount.ToString();
        }

        if (bonusData != null)
        {
            if (bonusData.friendsList != null && bonusData.friendsList.Count > 0)
            {
                Bonus_Friends.SetActive(true);

                Bonus_Friends_Plus_Text.gameObject.SetActive(false);
                // These are hidden here because Init does not reset the friend images or the plus
                // text.
                for (int i = 0; i < Bonus_Friends_Images.Length; i++)
                {
                    Bonus_Friends_Images[i].gameObject.SetActive(false);
                }

                for (int i = 0; i < bonusData.friendsList.Count; i++)
                {
                    // Example: with 5 images and 7 friends, images 0 to 4 get user IDs; at i = 5
                    // the plus text appears and the loop stops.
                    if (i < Bonus_Friends_Images.Length)
                    {
                        Bonus_Friends_Images[i].gameObject.SetActive(true);
                        Bonus_Friends_Images[i].GetComponentInChildren<FacebookImage>().userId = bonusData.friendsList[i];
                    }
                    else
                    {
                        Bonus_Friends_Plus_Text.gameObject.SetActive(true);
                        break;
                    }
                }

                // The bonus also shows only one reward, with a booster taking precedence over
                // gems.
                if (bonusData.boosterID != -1)
                {
                    Bonus_Friends_Booster[bonusData.boosterID].SetActive(true);
                }
                else if (bonusData.gemCount > 0)
                {
                    Bonus_Friends_Gem.SetActive(true);

                    Bonus_Friends_Gem_Text.text = bonusData.gemCount.ToString();
                }
            }
            else
            {
                Bonus_NoFriends.SetActive(true);

                if (bonusData.boosterID != -1)
                {
                    Bonus_NoFriends_Booster[bonusData.boosterID].SetActive(true);
                }
                else if (bonusData.gemCount > 0)
                {
                    Bonus_NoFriends_Gem.SetActive(true);

                    Bonus_NoFriends_Gem_Text.text = bonusData.gemCount.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Must run before each Setup so that nothing from a previous popup stays visible.
    /// </summary>
    private void Init()
    {
        // Main Reward
        Main_SkinReward.SetActive(false);
        Main_BoosterReward.SetActive(false);
        Main_GemReward.SetActive(false);

        for (int i = 0; i < Main_BoosterReward_Booster.Length; i++)
        {
            Main_BoosterReward_Booster[i].SetActive(false);
        }

        // Bonus Reward
        Bonus_Friends.SetActive(false);
        Bonus_NoFriends.SetActive(false);

        for (int i = 0; i < Bonus_Friends_Booster.Length; i++)
        {
            Bonus_Friends_Booster[i].SetActive(false);
        }

        Bonus_Friends_Gem.SetActive(false);

        for (int i = 0; i < Bonus_NoFriends_Booster.Length; i++)
        {
            Bonus_NoFriends_Booster[i].SetActive(false);
        }

        Bonus_NoFriends_Gem.SetActive(false);

        if(skinObject != null)
        {
            Destroy(skinObject);
            skinObject = null;
        }
    }

    void Update()
    {
        if(skinObject != null)
        {
            // The angle is Time.time times 40, so the preview turns 40 degrees per second about Y.
            Quaternion rotation = Quaternion.Euler(0.0f, Time.time * 40.0f, 0.0f);
            skinObject.transform.localRotation = rotation;
        }
    }
}
