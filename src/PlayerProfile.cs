/*
 * Static player profile held in one struct. Load fills it from a JSON string in PlayerPrefs, or
 * from DefaultData when nothing is stored. AddGems and UseGems write the profile back through
 * Save; other fields change only in memory until something calls Save.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PlayerProfile
{
    [System.Serializable]
    public struct PlayerProfileData
    {
        public int currentLevel;
        public int gems;

        public bool sound;
        public bool music;

        public int numLaunches;
        public bool hasLoggedIn;

        // Boosters won (Booster.BoosterType), kept for the next HoloHop run.
        public List<int> boosters;

        public static PlayerProfileData DefaultData()
        {
            // New players start with 200 gems and with sound and music on.
            PlayerProfileData data = new PlayerProfileData();

            data.numLaunches = 0;
            data.currentLevel = 0;
            data.hasLoggedIn = false;

            data.gems = 200;

            data.sound = true;
            data.music = true;

            data.boosters = new List<int>();

            return data;
        }
    }

    public static PlayerProfileData data;

    public static bool HasLoggedIn
    {
        get { return data.hasLoggedIn; }
        set { data.hasLoggedIn = value; }
    }

    public static int CurrentLevel
    {
        get { return data.currentLevel; }
        set { data.currentLevel = value; }
    }

    public static int NumLaunches
    {
        get { return data.numLaunches; }
        set { data.numLaunches = value; }
    }

    public static void Save()
    {
        string jsonData = JsonUtility.ToJson(data);
        PlayerPrefs.SetString("ProfileData", jsonData);
    }

    public static void Load()
    {
        // Defaults apply only when nothing is stored, because a stored string replaces the whole
        // struct.
        data = PlayerProfileData.DefaultData();

        string jsonData = PlayerPrefs.GetString("ProfileData");
        if (jsonData != string.Empty)
        {
            data = JsonUtility.FromJson<PlayerProfileData>(jsonData);
        }
    }

    public static void ResetProfile()
    {
        // The old balance is added on top of the fresh default, so 350 stored gems become 550
        // after a reset.
        int gems = GetGems();

        PlayerPrefs.DeleteKey("ProfileData");
        PlayerPrefs.DeleteKey("LifeData");

        Load();

        AddGems(gems);
    }

    public static void AddGems(int value)
    {
        data.gems += value;
        Save();
    }

    public static bool UseGems(int value)
    {
        // When the balance is short it refuses and spends nothing; spending exactly the balance
        // leaves 0.
        if (value > data.gems)
        {
            return false;
        }

        data.gems -= value;
        Save();

        return true;
    }

    public static int GetGems()
    {
        return data.gems;
    }
}
