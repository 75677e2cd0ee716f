/*
 * Drives the stage result screen. Awake reads the played stage and score, picks the star gauge
 * target and prepares the High and Coin texts hidden and enlarged. When the animator state exits,
 * ResultActionCallback calls OnActionStateExit. On success the gauge then fills each frame while
 * the score text rolls random numbers. Reaching the target writes the real results and starts the
 * High-then-Coin shrink-in. Any click jumps to the final state. The buttons close the banner ad,
 * unload this scene, and then either load GameMain additively or return control to MainMenu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class ResultSceneUIMgr : MonoBehaviour
{
    public  Text            Score;
    public  Text            High;
    public  Text            Coin;
    /// <summary>
    /// Source 0 plays one-shot effects and source 1 plays the rolling-number sound, which
    /// SetResultInfo stops.
    /// </summary>
    private AudioSource[]   EffectAudio     = new AudioSource[2];
    public  AudioClip[]     SoundClip       = new AudioClip[5];
    public  bool            IsSuccess       = true;
    public  float           StarGaugeSpeed  = 1.2f;
    public  GameObject      ReviewPanel;
    public GameObject RewardInfo;
    public Image RewardItemIcon;
    public Text RewardItemCount;

    public GameObject NormalStageBtn;
    public GameObject InfiniteStageBtn;

    private StageData   CurrentStage;
    private float       dTime;
    public  Image       StarGaugeBar;
    private float       CurrPercent;
    /// <summary>
    /// Target gauge fill: 0.33 means one star, and Awake raises it to 0.66 or 1.0 based on the
    /// score thresholds.
    /// </summary>
    private float       LimitPercent    = 0.33f;
    private bool        IsStarGaugeAction;
    /// <summary>
    /// Entries 0 and 1 record that the star sounds at 0.33 and 0.66 have already played, so each
    /// plays once.
    /// </summary>
    private bool[]      IsPlayGetStarSnd = new bool[2];
    private bool        IsScoreAction   = true;
    /// <summary>
    /// Number of decimal digits in the score, used to size MinRand and MaxRand.
    /// </summary>
    private int         digitCount      = 0;
    private float       HighScaleValue  = 3.0f;
    private float       CoinScaleValue  = 3.0f;
    private bool        IsPlayScoreActionSnd;
    private bool        IsSetResultInfo     = false;
    private int         MinRand         = 1;
    private int         MaxRand         = 10;
    private bool        IsSkip          = false;
    private int         CurrentScore    = 0;

    private int ReviewPanelOpenStage = 14;

    private const string ITEM_NAME_PATH = "UI/icon_item{0:0}";

    enum eSoundClipIndex
    {
        eSoundClipIndex_Btn = 0,
        eSoundClipIndex_Win,
        eSoundClipIndex_Lose,
        eSoundClipIndex_RollingNumber,
        eSoundClipIndex_GetStar,
    }

    // Use this for initialization
    void Awake()
    {
        EffectAudio[0] = gameObject.AddComponent<AudioSource>();
        EffectAudio[1] = gameObject.AddComponent<AudioSource>();

        CurrentStage = UserInfoManager.GetInstance().GetPlayStageData();

        CurrentScore = UserInfoManager.GetInstance().GetResultScore();

        // A score at or above ClearConditionScore2 fills three stars, at or above
        // ClearConditionScore1 fills two, and otherwise fills one.
        if (CurrentScore >= CurrentStage.ClearConditionScore2)
            LimitPercent = 1.0f;
        else if (CurrentScore >= CurrentStage.ClearConditionScore1)
            LimitPercent = 0.66f;

        // Counts digits by repeated division by 10: 4523 gives 4, and a score of 0 gives 0.
        for (int DivideScore = CurrentScore; DivideScore > 0; DivideScore /= 10)
        {
            digitCount++;
        }

        // Scales the range to the score's digit count: 4523 gives MinRand 1000 and MaxRand 10000,
        // and a score of 0 leaves 1 and 10.
        for (int RandIndex = 1; RandIndex < digitCount; RandIndex++)
        {
            MinRand *= 10;
            MaxRand *= 10;
        }

        // Random.Range with int arguments excludes the maximum, so 4523 rolls values from 1000 to
        // 9998.
        MaxRand -= 1;

        // High and Coin start transparent at triple size, and AnotherTextAction later reveals and
        // shrinks them.
        High.color      = new Color(High.color.r, High.color.g, High.color.b, 0.0f);
        Coin.color      = new Color(Coin.color.r, Coin.color.g, Coin.color.b, 0.0f);
        High.transform.localScale   = new Vector3(HighScaleValue, HighScaleValue, HighScaleValue);
        Coin.transform.localScale   = new Vector3(CoinScaleValue, CoinScaleValue, CoinScaleValue);

        if (IsSuccess == true)
        {
            PlaySnd(0, (int)eSoundClipIndex.eSoundClipIndex_Win);

            if (UserInfoManager.GetInstance().GetPlayStageType() != (int)StageFileLoader.eStageType.eStageType_Infinite)
            {
                // The first-clear reward panel appears only on a first play, and the review panel
                // also needs the stage to be ReviewPanelOpenStage.
                if (UserInfoManager.GetInstance().GetFirstPlay() == true)
                {
                    InitFirstRewardInfo();
                    if( CurrentStage.Index == ReviewPanelOpenStage)
                        ReviewPanel.SetActive(true);
                }

                NormalStageBtn.SetActive(true);
                InfiniteStageBtn.SetActive(false);
            }
            else
            {
                NormalStageBtn.SetActive(false);
                InfiniteStageBtn.SetActive(true);
            }

            // The banner is shown only when no first-clear reward panel is on screen.
            if (CurrentStage.FirstRewardItemType == (int)eFirstRewardItemType.None || UserInfoManager.GetInstance().GetFirstPlay() == false)
                AdsManager.GetInstance().ShowExtraResultBannerAds();
        }
        else
        {
            PlaySnd(0, (int)eSoundClipIndex.eSoundClipIndex_Lose);
        }

    }


    void Update()
    {
        // Same exit as OnMissionList, but without the button sound.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (UserInfoManager.GetInstance().GetPlayStageType() == (int)StageFileLoader.eStageType.eStageType_Infinite)
                UserInfoManager.GetInstance().SetPlayStageType((int)StageFileLoader.eStageType.eStageType_Normal);

            AdsManager.GetInstance().CloseExtraResultBannerAds();
            SceneManager.UnloadSceneAsync(gameObject.scene);

            GameObject Director = GameObject.Find("_Director");
            Director.GetComponent<MainMenu>().SetActiveScene();
        }

        // Any click or tap sets IsSkip, so the per-frame animations below stop for the rest of the
        // screen.
        if (Input.GetMouseButtonDown(0))
        {
            InitDataForSkip();
        }

        if (IsSkip == false)
        {
            if (IsSuccess == true)
                StarGaugeAction();

            ScoreTextAction();
            AnotherTextAction();
        }
    }

    private void StarGaugeAction()
    {
        if (IsStarGaugeAction == false)
            return;

        // At the default speed of 1.2 per second, the gauge goes from 0 to 1.0 in about 0.83
        // seconds.
        CurrPercent += StarGaugeSpeed * Time.deltaTime;

        StarGaugeBar.fillAmount = CurrPercent;

        // The limit is checked first, so the final star sound plays once here. With LimitPercent
        // at 0.33, only this branch's sound plays.
        if (CurrPercent >= LimitPercent)
        {
            PlaySnd(0, (int)eSoundClipIndex.eSoundClipIndex_GetStar);

            IsStarGaugeAction   = false;
            // Stopping the score roll here keeps ScoreTextAction from overwriting the real score
            // that SetResultInfo writes.
            IsScoreAction       = false;
            SetResultInfo();
        }
        else if (CurrPercent >= 0.66f)
        {
            if (IsPlayGetStarSnd[1] == false)
            {
                IsPlayGetStarSnd[1] = true;
                PlaySnd(0, (int)eSoundClipIndex.eSoundClipIndex_GetStar);
            }
        }
        else if (CurrPercent >= 0.33f)
        {
            if (IsPlayGetStarSnd[0] == false)
            {
                IsPlayGetStarSnd[0] = true;
                PlaySnd(0, (int)eSoundClipIndex.eSoundClipIndex_GetStar);
            }
        }
    }

    private void ScoreTextAction()
    {
        if (IsScoreAction == false)
            return;

        if (IsPlayScoreActionSnd == false)
        {
            IsPlayScoreActionSnd = true;
            PlaySnd(1, (int)eSoundClipIndex.eSoundClipIndex_RollingNumber);
        }

        // Shows a random number with the same digit count as the score each frame.
        Score.text = Random.Range(MinRand, MaxRand).ToString();
        Score.text += " <size=25>pts</size>";
    }

    private void AnotherTextAction()
    {
        if (IsSetResultInfo == false)
            return;

        High.color = new Color(High.color.r, High.color.g, High.color.b, 1.0f);

        // Shrinks at 12 per second, so going from 3 to 1 takes about 0.17 seconds; the scale is
        // then held at 1.
        HighScaleValue -= 12f * Time.deltaTime;

        if (HighScaleValue <= 1.0f)
            HighScaleValue = 1.0f;

        High.transform.localScale = new Vector3(HighScaleValue, HighScaleValue, HighScaleValue);

        dTime += Time.deltaTime;
        // Coin starts its own shrink 0.2 seconds after High. When it reaches 1 the flag clears and
        // this method stops doing work.
        if (dTime > 0.2f)
        {
            Coin.color = new Color(Coin.color.r, Coin.color.g, Coin.color.b, 1.0f);
            CoinScaleValue -= 12f * Time.deltaTime;
            if (CoinScaleValue <= 1.0f)
            {
                CoinScaleValue = 1.0f;
                IsSetResultInfo = false;
            }
            Coin.transform.localScale = new Vector3(CoinScaleValue, CoinScaleValue, CoinScaleValue);
        }
    }

    private void SetResultInfo()
    {
        Score.text = CurrentScore.ToString();
        Score.text += " <size=25>pts</size>";

        // The new best is stored before HighScore is read back, so High shows the updated value.
        if( CurrentScore > UserInfoManager.GetInstance().GetUserInfo().HighScore)
            UserInfoManager.GetInstance().SetHighScore(CurrentScore);

        High.text = UserInfoManager.GetInstance().GetUserInfo().HighScore.ToString();
        High.text += " <size=25>pts</size>";
        string str  = "0";

        // A failed stage shows 0 coins.
        if (IsSuccess == true)
            str = CurrentStage.RewardGold.ToString();

        Coin.text   = str;
        IsSetResultInfo = true;

        // Only stops the rolling source when effect sound is on, which is the same condition
        // PlaySnd uses to start it.
        if(UserInfoManager.GetInstance().GetUserInfo().IsEffectSoundOn == true)
            EffectAudio[1].Stop();
    }

    private void InitDataForSkip()
    {
        IsSkip = true;

        if (IsSuccess == true)
        {
            // Sets the gauge straight to its target without playing the star sounds.
            StarGaugeBar.fillAmount = LimitPercent;
        }

        dTime            = 0;
        IsStarGaugeAction   = false;
        IsScoreAction       = false;
        // Runs before IsSetResultInfo is cleared, so the texts get their final values without
        // starting the shrink animation. Alpha and scale are then set directly below.
        SetResultInfo();
        IsSetResultInfo     = false;

        High.color  = new Color(High.color.r, High.color.g, High.color.b, 1.0f);
        High.transform.localScale   = new Vector3(1f, 1f, 1f);

        Coin.color  = new Color(Coin.color.r, Coin.color.g, Coin.color.b, 1.0f);
        Coin.transform.localScale   = new Vector3(1f, 1f, 1f);
    }

    public void OnMissionList()
    {
        PlaySnd(0, (int)eSoundClipIndex.eSoundClipIndex_Btn);

        // Leaving from infinite mode resets the play type to normal before returning to the menu.
        if (UserInfoManager.GetInstance().GetPlayStageType() == (int)StageFileLoader.eStageType.eStageType_Infinite)
            UserInfoManager.GetInstance().SetPlayStageType((int)StageFileLoader.eStageType.eStageType_Normal);

        AdsManager.GetInstance().CloseExtraResultBannerAds();
        SceneManager.UnloadSceneAsync(gameObject.scene);

        GameObject Director = GameObject.Find("_Director");
        Director.GetComponent<MainMenu>().SetActiveScene();
    }

    public void OnRePlay()
    {
        PlaySnd(0, (int)eSoundClipIndex.eSoundClipIndex_Btn);

        AdsManager.GetInstance().CloseExtraResultBannerAds();

        // Unloads this result scene and loads GameMain additively again with the same play stage
        // data.
        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(gameObject.scene);
        UnityEngine.SceneManagement.SceneManager.LoadScene("GameMain", LoadSceneMode.Additive);
    }

    public void OnNextMission()
    {
        PlaySnd(0, (int)eSoundClipIndex.eSoundClipIndex_Btn);

        AdsManager.GetInstance().CloseExtraResultBannerAds();

        SceneManager.UnloadSceneAsync(gameObject.scene);

        // Advances to the next index while the current index is below the stage count for the
        // current play type; otherwise returns to the menu.
        if (CurrentStage.Index < StageFileLoader.GetInstance().GetStageCount(UserInfoManager.GetInstance().GetPlayStageType()))
        {
            UserInfoManager.GetInstance().SetPlayStageData(CurrentStage.Index + 1, (int)StageFileLoader.eStageType.eStageType_Normal);

            UnityEngine.SceneManagement.SceneManager.LoadScene("GameMain", LoadSceneMode.Additive);
        }
        else
        {
            GameObject Director = GameObject.Find("_Director");
            Director.GetComponent<MainMenu>().SetActiveScene();
        }
    }

    /// <summary>
    /// On success this starts the gauge, which later calls SetResultInfo. On failure no gauge runs,
    /// so the score roll stops and the results are shown at once.
    /// </summary>
    public void OnActionStateExit()
    {
        if (IsSuccess == true)
            IsStarGaugeAction = true;
        else
        {
            IsScoreAction   = false;
            SetResultInfo();
        }
    }

    /// <summary>
    /// p_AudioIndex selects the EffectAudio source and p_ClipIndex an eSoundClipIndex entry;
    /// nothing plays while effect sound is off.
    /// </summary>
    void PlaySnd(int p_AudioIndex, int p_ClipIndex)
    {
        if (UserInfoManager.GetInstance().GetUserInfo().IsEffectSoundOn == true)
            EffectAudio[p_AudioIndex].PlayOneShot(SoundClip[p_ClipIndex]);
    }

    private void InitFirstRewardInfo()
    {
        if (CurrentStage.FirstRewardItemType == (int)eFirstRewardItemType.None)
            return;

        RewardInfo.SetActive(true);

        // Types 1 to 3 load a numbered item icon; higher types keep whatever sprite RewardItemIcon
        // already has.
        if (CurrentStage.FirstRewardItemType < (int)eFirstRewardItemType.Coin)
        {
            string FullName = string.Format(ITEM_NAME_PATH, CurrentStage.FirstRewardItemType);
            RewardItemIcon.sprite = Resources.Load(FullName, typeof(Sprite)) as Sprite;
        }

        RewardItemCount.text = "x " + CurrentStage.FirstRewardItemCount.ToString();
    }
}
