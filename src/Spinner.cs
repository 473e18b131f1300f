using System.Collections.Generic;
using UnityEngine;
using SYDEVEX;

public class Spinner : MonoBehaviour
{
    public int sections;
    public Camera renderCam;
    public GameObject spinnerObject;
    public GameObject fakeSpinner;

    public Material blurMat;
    private RenderTexture sharp;
    private RenderTexture blurTemp1, blurTemp2, blurTemp3;
    private RenderTexture blurMax, blurMid, blurMin;

    public AnimationCurve spinCurve;

    public ParticleSystem sparks1;
    public ParticleSystem sparks2;
    public ParticleSystem backgroundParticles;

    //Rewards
    public SpinnerRewards rewardsPrefab;
    private Timer timer = new Timer(6.0f, false, Timer.WrapMode.STOP);
    private List<SpinnerRewards> rewards = new List<SpinnerRewards>();
    private WeightedRandom weightedRand = new WeightedRandom();
    private float targetAngle;
    private int targetReward;

    //Reward
    private int rewardSkinID = -1;
    private int rewardBoosterID = -1;
    private int bonusGems = 0;

    //callback
    public FinishedSpinning onFinishedSpinning;
    public delegate void FinishedSpinning();

    private bool shouldRebuildWheel = false;

    // Use this for initialization
    void Start ()
    {
        //Setup the random numbers
        weightedRand.AddValue(0, 10.0f);
        weightedRand.AddValue(1, 35.0f);
        weightedRand.AddValue(2, 10.0f);
        weightedRand.AddValue(3, 5.0f);
        weightedRand.AddValue(4, 20.0f);
        weightedRand.AddValue(5, 20.0f);

        Renderer mr = spinnerObject.GetComponent<Renderer>();
        MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        mr.GetPropertyBlock(mpb);
        mpb.SetFloat("_Sections", sections);
        mr.SetPropertyBlock(mpb);

        //Create and parse the Render Textures
        sharp = new RenderTexture(1024, 1024, 0, RenderTextureFormat.ARGB32);
        blurMax = new RenderTexture(1024, 1024, 0, RenderTextureFormat.ARGB32);
        blurMid = new RenderTexture(1024, 1024, 0, RenderTextureFormat.ARGB32);
        blurMin = new RenderTexture(1024, 1024, 0, RenderTextureFormat.ARGB32);

        blurTemp1 = new RenderTexture(1024, 1024, 0, RenderTextureFormat.ARGB32);
        blurTemp2 = new RenderTexture(1024, 1024, 0, RenderTextureFormat.ARGB32);
        blurTemp3 = new RenderTexture(1024, 1024, 0, RenderTextureFormat.ARGB32);

        //Add our on finished callback
        timer.onFinish = OnFinishedSpinning;

        //Set our initial rewards
        SetupRewards();

        //Setup our renders
        UpdateRenders();
    }

    private void OnFinishedSpinning()
    {
        if(onFinishedSpinning != null){
            onFinishedSpinning();
        }

        //Calculate our reward data
        SpinnerRewards currReward = rewards[targetReward];

        int skinToRet = currReward.rewardType == SpinnerRewards.RewardType.Skin ? rewardSkinID : -1;
        int boosterToRet = currReward.rewardType == SpinnerRewards.RewardType.Booster ? rewardBoosterID : -1;
        int gemsToRet = currReward.rewardType == SpinnerRewards.RewardType.Gems ? currReward.rewardValue : -1;

        RewardData data = new RewardData(skinToRet, boosterToRet, gemsToRet);

        //Bonus data if needed
        BonusData bd = null;
        if(bonusGems > 0)
        {
            bd = new BonusData(-1, bonusGems, null);
        }

        //Go to the reward popup
        GlobalManager.Instance.GoToRewardPopup(data, bd);

        //Rebuild wheel
        if(shouldRebuildWheel){
            SetupRewards();
            UpdateRenders();
        }
    }

    void OnDestroy()
    {
        foreach (RenderTexture rt in new RenderTexture[] { sharp, blurMax, blurMid, blurMin, blurTemp1, blurTemp2, blurTemp3 })
        {
            Destroy(rt);
        }
    }

    private bool PlayerHasAllSkins()
    {
       return false;
    }

    public void Spin()
    {
        //Check if we can spin
        if(timer.running){
            return;
        }

        //Subtract currency
        int spinnerPrice = GlobalManager.Instance.economy.spinPrice;
        bool succeeded = PlayerProfile.UseGems(spinnerPrice);
        if(!succeeded){
            GlobalManager.Instance.GoToShop();
            return;
        }

        // Remove skin if there are no more to unlock
        if(PlayerHasAllSkins()){
            weightedRand.RemoveValue(5);
        }

        //Pick the reward
        ChooseReward();

        //Claim it
        ClaimReward();

        //Start the spin animation
        timer.Start();

        //Start the particle system
        backgroundParticles.Play();
    }

    private void ClaimReward()
    {
        // Gems and boosters are kept; a skin is only shown.
        if(rewards[targetReward].rewardType == SpinnerRewards.RewardType.Gems){
            PlayerProfile.AddGems(rewards[targetReward].rewardValue);
        }else if(rewards[targetReward].rewardType == SpinnerRewards.RewardType.Booster){
            PlayerProfile.data.boosters.Add(rewardBoosterID);
            PlayerProfile.Save();
        }
        GlobalManager.Instance.gameManager.UpdateMainMenuHud();
    }

    private void ChooseReward()
    {
        //Weighted value i is section i; the wheel ends turned back by the section's angle
        targetReward = weightedRand.GetValue();
        targetAngle = targetReward * 360.0f / sections;

        SpinnerRewards reward = rewards[targetReward];
        if(reward.rewardType == SpinnerRewards.RewardType.Skin){
            List<PlayerSkin> skins = GlobalManager.Instance.collection.availableSkins;
            rewardSkinID = skins[Random.Range(0, skins.Count)].skinID;
        }else if(reward.rewardType == SpinnerRewards.RewardType.Booster){
            rewardBoosterID = reward.rewardValue;
        }
    }

    // Update is called once per frame
    void Update ()
    {
        //Update our timer
        timer.Update();

        //Get the timer percentage
        float t = timer.percentage;

        if(!timer.running){
            t = 1.0f;
        }

        //Calculate the absolute max distance we can spin
        float absoluteMaxSpin = 360.0f * 30 - targetAngle;

        //Scale it for the curve
        float factor = spinCurve.Evaluate(t);

        //Calculate how far the spinner needs to spin
        float currentAngle = factor * absoluteMaxSpin;

        //See how fast it is moving
        factor = spinCurve.Evaluate(t+0.020f) - spinCurve.Evaluate(t-0.020f);
        factor = Mathf.Clamp01(factor * 40);

        //Get our blur
        RenderTexture tex1 = null, tex2 = null;
        float blurLerp = 0.0f;

        if(factor > 0.66f){
            blurLerp = Mathf.InverseLerp(0.66f, 1.0f, factor);
            tex1 = blurMid;
            tex2 = blurMax;
        }else if(factor > 0.33f){
            blurLerp = Mathf.InverseLerp(0.33f, 0.66f, factor);
            tex1 = blurMin;
            tex2 = blurMid;
        }else{
            blurLerp = Mathf.InverseLerp(0.00f, 0.33f, factor);
            tex1 = sharp;
            tex2 = blurMin;
        }

        //Set our particles
        var sparks1Emission = sparks1.emission;
        var sparks2Emission = sparks2.emission;
        var particlesEmission = backgroundParticles.emission;

        ParticleSystem.MinMaxCurve sparksCurve = new ParticleSystem.MinMaxCurve(300 * factor);
        sparks1Emission.rateOverTime = sparksCurve;
        sparks2Emission.rateOverTime = sparksCurve;
        particlesEmission.rateOverTime = new ParticleSystem.MinMaxCurve(5 * factor);

        //Update our render
        Material mat = fakeSpinner.GetComponent<MeshRenderer>().material;
        mat.SetTexture("_Tex1", tex1);
        mat.SetTexture("_Tex2", tex2);
        mat.SetFloat("_Factor", blurLerp);

        //Set our rotation
        fakeSpinner.transform.rotation = Quaternion.Euler(0.0f, 0.0f, currentAngle);
    }

    private void UpdateRenders()
    {
        //Render the first image
        spinnerObject.SetActive(true);
        fakeSpinner.SetActive(false);
        renderCam.gameObject.SetActive(false);

        //Calculate the camera size
        float size = spinnerObject.GetComponent<MeshRenderer>().bounds.extents.x;
        renderCam.orthographicSize = size;

        //Render the sharp version
        renderCam.targetTexture = sharp;
        renderCam.Render();

        //Disable and enable the correct renders
        spinnerObject.SetActive(false);
        fakeSpinner.SetActive(true);

        //Render blurry versions
        //Max blur
        blurMat.SetFloat("_Offset", 0.010f);
        Graphics.Blit(sharp, blurTemp1, blurMat);
        blurMat.SetFloat("_Offset", 0.025f);
        Graphics.Blit(blurTemp1, blurMax, blurMat);
        blurTemp1.DiscardContents();

        //Mid blur
        blurMat.SetFloat("_Offset", 0.0050f);
        Graphics.Blit(sharp, blurTemp2, blurMat);
        blurMat.SetFloat("_Offset", 0.0125f);
        Graphics.Blit(blurTemp2, blurMid, blurMat);
        blurTemp2.DiscardContents();

        //Min blur
        blurMat.SetFloat("_Offset", 0.0025f);
        Graphics.Blit(sharp, blurTemp3, blurMat);
        blurMat.SetFloat("_Offset", 0.00625f);
        Graphics.Blit(blurTemp3, blurMin, blurMat);
        blurTemp3.DiscardContents();
    }

    private void SetupRewards()
    {
        //Section i holds weighted value i: boosters 0, 1, 2 at 0, 2, 4; 50 gems at 1; 200 gems at 3; a skin at 5
        SpinnerRewards.RewardType[] types = { SpinnerRewards.RewardType.Booster, SpinnerRewards.RewardType.Gems, SpinnerRewards.RewardType.Booster,
            SpinnerRewards.RewardType.Gems, SpinnerRewards.RewardType.Booster, SpinnerRewards.RewardType.Skin };
        int[] values = { 0, 50, 1, 200, 2, 0 };

        for(int i = 0; i < sections; i++){
            SpinnerRewards reward = Instantiate(rewardsPrefab, spinnerObject.transform, false);
            reward.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, i * 360.0f / sections);
            reward.SetReward(types[i], values[i]);
            rewards.Add(reward);
        }
    }
}
