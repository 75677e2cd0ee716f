/*
 * Runs one stage of an isometric merge-puzzle board. It builds a square grid of tile objects from
 * StageData, turns each swipe into a slide in one of four directions, and keeps score, turn and
 * mission counters for the stage. Awake starts a coroutine that waits for the scene to load, makes
 * it the active scene, creates audio sources and calls InitStage, InitGoal, InitBg and InitUI
 * before raising m_IsInitComplete, which gates Update. A swipe snapshots the board for undo,
 * slides tiles through CombineBuilding, then ticks trap lifetimes, rescores, advances the turn,
 * and either completes the mission or spawns a new tile. The Undo, Demolition and Redevelopment
 * items share the same undo log, and SetGameResult writes progress, rewards and analytics through
 * UserInfoManager when the stage ends.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Board state lives in m_TileArr plus the counters below. The public methods are the surface other
/// components call into, while swipe-driven gameplay runs from Update.
/// </summary>
public class Main : MonoBehaviour
{
    /// <summary>
    /// Instantiated once per grid cell in InitStage. It must carry a TileScript, because every
    /// board routine reads and changes tiles through GetComponent&lt;TileScript&gt;().
    /// </summary>
    public GameObject       TilePrefab;

    // UI
    private const string    ICON_CONDITION_TYPE = "UI/icon_stage_{0:00}";
    /// <summary>
    /// The public GameObject and UI fields from here on are serialized references set in the
    /// Inspector. This class only toggles, reads or writes them and never assigns them itself.
    /// </summary>
    public Text             Text_GoalStatic;
    public Image            Img_GoalType;
    public Text             Text_GoalDescript;
    public GameObject       BG_Bottom;
    public GameObject       Text_HighScore;
    public GameObject       Text_CurrentScore;
    public GameObject       Text_Coin;
    public GameObject       Text_StageInfo;
    public GameObject       Text_Undo;
    public GameObject       Text_Demolition;
    public GameObject       Text_Redevelopment;
    public GameObject       Text_CurrentTurn;
    public GameObject       PausePanel;    
    public GameObject       MissionGoal;
    public GameObject       GuidePanel;
    public GameObject       BuildingPanel;
    public GameObject       ShopPanel;
    public GameObject       GameEndPanel;
    public GameObject       ReceiveAdItemPanel;
    public GameObject       MissionGalAnimation;
    public GameObject       Img_TrapLife;
    public GameObject       Text_TrapLife;
    public GameObject       BuyItemPanel;
    public GameObject       FadeOutPanel;
    public GameObject       FirstStageTutorial;
    public Image            Img_ClearCondition;
    public Text             Text_ClearCondition;
    public Text             Text_ClearProgress;
    public Image            Img_RewardItem;
    public Text             Text_GameEnd;
    public GameObject       Obj_InGameAd;
    public GameObject       Obj_MissionComplete;
    public Text             Text_MissionComplete;
    public GameObject       Obj_Finger;
    public GameObject       Img_NewBuildingRedDot;
    public GameObject       Obj_Bg;

    // Audio 
    private AudioSource     BGMAudio;
    /// <summary>
    /// Looping source created in ActiveScene and given the in-game ad clip. CheckInGameAd starts it
    /// when an ad offer appears, and OnInGameAdClick and OnInGameAdEnd stop it.
    /// </summary>
    private AudioSource     InGameAdAudio;
    private AudioSource     EffectAudio;
    public AudioClip        BGMClip;
    /// <summary>
    /// Indexed by eSoundClipIndex values cast to int. The length comes from eMaxNumof_SoundClip
    /// (14), so the Inspector list needs a clip in each slot from 0 to 13 for PlaySnd to find one.
    /// </summary>
    public AudioClip[]      SoundClip = new AudioClip[(int)eSoundClipIndex.eMaxNumof_SoundClip];

    // Effect
    public GameObject       Effect_UseDemolition;
    public GameObject       Effect_MissionComplete;
    public GameObject       Effect_Redevelopment;

    // User Input Process for Mobile
    private Vector2         screensSize;
    /// <summary>
    /// Swipe threshold in pixels, set in ActiveScene to the longer screen side divided by 14. On a
    /// 1920 by 1080 screen that is 1920 / 14, about 137 pixels of drag before a move fires.
    /// </summary>
    private float           minSwipeDist;
    private Vector2         swipeDirection;
    private System.Action<Vector2> actionOnSwipeDtected;

    /// <summary>
    /// Screen position where the current touch or mouse press began. CheckSwipe measures drag
    /// distance from this point.
    /// </summary>
    private Vector2         touchDownPos;
    /// <summary>
    /// Latched to true once a swipe has fired for the current touch, so one drag produces at most
    /// one move. A new press resets it, and a release sets it so leftover movement is ignored.
    /// </summary>
    private bool            swiped;

    // GameLogic
    private float           MoveSizeX = 0.8f;
    /// <summary>
    /// Together with MoveSizeX and OffSetY, this places grid cell (x, y) at screen x = (x - y) *
    /// 0.8 and y = (x + y) * 0.4 - 3, which forms a diamond layout. For example, cell (1, 0) lands
    /// at (0.8, -2.6) and cell (1, 1) at (0, -2.2).
    /// </summary>
    private float           MoveSizeY = 0.4f;
    private float           OffSetY = -3f;
    /// <summary>
    /// Board snapshot written by LogPrevTileData before a swipe or item use. It is only pushed to
    /// m_TileLogList when the action actually changes the board, so a blocked swipe leaves the undo
    /// log untouched.
    /// </summary>
    private TileData[,]     m_PrevTileData;

    /// <summary>
    /// Undo stack of board snapshots, with the newest at the end. Swipes, Demolition and
    /// Redevelopment push onto it, UseUndo restores and removes the last entry, and ClearStage
    /// empties it.
    /// </summary>
    private List<TileData[, ]> m_TileLogList = new List<TileData[,]>();

    /// <summary>
    /// Indexed [x, y]. MoveLeft and MoveRight slide along x, and MoveDown and MoveUp slide along y,
    /// so index 0 is the Left and Down edge. StartTileArr is read row by row into this array.
    /// </summary>
    private GameObject[,]   m_TileArr;  

    /// <summary>
    /// Current stage definition, set in InitStage. Grid size, mission type and targets, tile spawn
    /// tables and rewards all come from it.
    /// </summary>
    private StageData       m_StageData;
    private int             m_CurrentScore;
    private int             m_CurrentHighestBuildingLevel;
    /// <summary>
    /// Raised by one per successful swipe and lowered by UseUndo. It drives Turn missions, the
    /// fixed-tile cadence in CreateTile and the turn-based ad trigger in CheckInGameAd.
    /// </summary>
    private int             m_CurrentTurn;

    /// <summary>
    /// Raised by 2 when two ninjas collide, by 1 when a ninja is pushed off an edge, by a trap that
    /// expires holding a ninja, and by each ninja that Demolition removes.
    /// </summary>
    private int             m_NinjaKillCount;
    /// <summary>
    /// Raised when a building breaks a wall in CombineBuilding and when Demolition removes a wall.
    /// Wall missions compare it with EndConditionSub1.
    /// </summary>
    private int             m_DestroyWallCount;
    /// <summary>
    /// Counts real merges whose result level equals EndConditionSub1. Building missions finish when
    /// it reaches EndConditionSub2, so with Sub1 = 5 and Sub2 = 3, three merges that each produce
    /// level 5 are needed.
    /// </summary>
    private int             m_CurrentBuildingCount;

    /// <summary>
    /// Integer building levels are compared against this float. A level-20 building can't be merged
    /// into, and a level-20 building can't absorb a bomb, so 20 is the highest level a merge
    /// reaches.
    /// </summary>
    private float           BuidlingMaxLevel = 20f;
    
    /// <summary>
    /// Two-step end of game. The first swipe on a board with no possible move shows GameEndPanel
    /// and sets this flag. A further stuck swipe ends the stage, and any successful move clears it
    /// again.
    /// </summary>
    private bool            m_IsGameEnd;
    private bool            m_IsMissionComplete;
    /// <summary>
    /// Wall-clock deadline for the next in-game ad offer. InitStage sets it three minutes ahead,
    /// and CheckInGameAd moves it forward each time an offer is shown.
    /// </summary>
    private System.DateTime InGameAdTime = new System.DateTime();
    /// <summary>
    /// Turn at or after which an ad offer is due, whichever of this or InGameAdTime comes first. It
    /// starts at 200 and becomes the current turn plus 200 after each offer.
    /// </summary>
    private int             InGameAdTurn;

    /// <summary>
    /// False until ActiveScene has finished setting up the stage. Update returns immediately while
    /// it is false, so no input reaches a board that doesn't exist yet.
    /// </summary>
    private bool            m_IsInitComplete;
    /// <summary>
    /// True when a non-Infinite stage has never been cleared (its StageClearInfo is 0).
    /// SetGameResult grants first-clear rewards, achievements and the stage leaderboard score only
    /// while it is set.
    /// </summary>
    private bool            m_IsFirstPlay;
    /// <summary>
    /// Set by any real merge in CombineBuilding that leaves a building at level 12 or above.
    /// UserInputProcess reads it to choose the move sound, then clears it each turn.
    /// </summary>
    private bool            m_IsOver12Building;

    /// <summary>
    /// True during the stage-1 tutorial. Update then ignores Escape and swipes, and moves arrive
    /// only through the Tutorial* methods until EndTutorial clears it.
    /// </summary>
    private bool            m_IsProcessingFirstStageTutorial;

    /// <summary>
    /// Incremented in InGameAdReward, so it counts ad rewards actually granted. SetGameResult
    /// reports it only when it is nonzero.
    /// </summary>
    private int             m_InGameAdClickCount;

    /// <summary>
    /// UpdateItemCount increments the slot it is given, and SetGameResult reports slots 1 to 3, so
    /// increments to slot 0 never reach analytics.
    /// </summary>
    private int[]           m_InGameItemPurchase = new int[4];  // 0 Dummy, 1 Undo, 2 Demolition, 3 Remodeling
    /// <summary>
    /// Incremented once per successful item use in UseUndo, UseDemolition and UseRedevelopment, and
    /// zeroed in InitStage.
    /// </summary>
    private int[]           m_InGameItemUse = new int[4];       // 0 Dummy, 1 Undo, 2 Demolition, 3 Remodeling
  
    /// <summary>
    /// Each value is an index into SoundClip. eMaxNumof_SoundClip must stay last and equal to the
    /// number of clips, since it sizes that array.
    /// </summary>
    enum eSoundClipIndex
    {
        eSoundClipIndex_Btn = 0,
        eSoundClipIndex_Move = 1,
        eSoundClipIndex_UseUndo = 2,
        eSoundClipIndex_UseDemolition = 3,
        eSoundClipIndex_UseReDevelopment = 4,
        eSoundClipIndex_NinjaCombine = 5,     
        eSoundClipIndex_NinjaRemove = 6,      
        eSoundClipIndex_DestroyWall = 7,      
        eSoundClipIndex_DestroyMine = 8,      
        eSoundClipIndex_StageStart = 9,
        eSoundClipIndex_MissionComplete = 10,
        eSoundClipIndex_InGameAd = 11,
        eSoundClipIndex_Building_Combine_Over_Lv12 = 12,
        eSoundClipIndex_HitWall = 13,
        eMaxNumof_SoundClip = 14,
    }

    /// <summary>
    /// Checks the effect-sound setting on every call, so toggling it in the options takes effect on
    /// the next sound. PlayOneShot lets overlapping effects play on the single EffectAudio source.
    /// </summary>
    void PlaySnd(int index)
    {
        if (UserInfoManager.GetInstance().GetUserInfo().IsEffectSoundOn)
            EffectAudio.PlayOneShot(SoundClip[index]);
    }

    /// <summary>
    /// The custom format "#,###" has no required digit, so zero gets its own branch to show "0".
    /// Other values get group separators, for example 1234567 becomes "1,234,567".
    /// </summary>
    string GetCommaString( int number )
    {
        if (number == 0)
            return "0";

        return string.Format("{0:#,###}", number);
    }

    /// <summary>
    /// Callback used by Start, either directly or after a skippable ad finishes. It starts the
    /// mission-goal intro animation.
    /// </summary>
    public void MainStart()
    {
        MissionGalAnimation.SetActive(true);
    }

    /// <summary>
    /// Shows a skippable ad first when one is ready and passes MainStart as its completion
    /// callback. Otherwise it starts the intro at once. Stage setup runs separately in the
    /// ActiveScene coroutine started from Awake.
    /// </summary>
    void Start()
    {
        if (AdsManager.GetInstance().IsReadySkippableAds())
            AdsManager.GetInstance().ShowSkippableAds(MainStart);
        else
            MainStart();
    }

    /// <summary>
    /// Polls every 0.1 seconds until this object's scene reports loaded, then performs all one-time
    /// stage setup. It is needed because the scene is loaded additively alongside the menu scene.
    /// </summary>
    IEnumerator ActiveScene()
    {
        while (!gameObject.scene.isLoaded) 
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Once loaded, the scene is made active, so objects created afterwards with Instantiate,
        // such as the tiles, belong to this scene and are unloaded with it.
        Debug.LogWarning("Start() -  " + UserInfoManager.GetInstance().GetPlayStageData().Index.ToString());

        // Active Scene
        SceneManager.SetActiveScene(gameObject.scene);

        // Hide UI
        GameObject director = GameObject.Find("_Director");
        // Hides the menu scene's canvas. This depends on an object named "_Director" carrying a
        // MainMenu component.
        director.GetComponent<MainMenu>().obj_Canvas.SetActive(false);

        // Audio
        EffectAudio = gameObject.AddComponent<AudioSource>();
        // EffectAudio plays one-shot effects, while BGMAudio loops BGMClip. Its initial state
        // follows the BGM setting, and Update keeps it in sync afterwards.
        BGMAudio = gameObject.AddComponent<AudioSource>();
        BGMAudio.clip = BGMClip;
        BGMAudio.loop = true;
        if (UserInfoManager.GetInstance().GetUserInfo().IsBGMSoundOn)
            BGMAudio.Play();
        else
            BGMAudio.Stop();

        // InGameAd Audio
        InGameAdAudio = gameObject.AddComponent<AudioSource>();
        // The ad jingle gets its own looping source so it can be stopped independently of one-shot
        // effects.
        InGameAdAudio.clip = SoundClip[(int)eSoundClipIndex.eSoundClipIndex_InGameAd];
        InGameAdAudio.loop = true;
        
        // StageStart
        PlaySnd((int)eSoundClipIndex.eSoundClipIndex_StageStart);

        // User Input Process for Mobile
        minSwipeDist = Mathf.Max(Screen.width, Screen.height) / 14.0f;

        // InitStage must run first, because InitGoal and InitBg read m_StageData and the counters
        // it resets. m_IsInitComplete is raised only after all four steps have run.
        InitStage(UserInfoManager.GetInstance().GetPlayStageData());
        InitGoal();
        InitBg();
        InitUI();

        m_IsInitComplete = true;

        // Any building level newly unlocked but not yet viewed lights the red dot.
        // OnOpenBuildingPanel hides it again.
        if( UserInfoManager.GetInstance().GetNewLevelBuildingIndex().ToArray().Length > 0 )
            Img_NewBuildingRedDot.SetActive(true);  
    
        // Tells the pause panel's Option component that it is shown in-game rather than from the
        // menu.
        PausePanel.transform.GetChild(0).GetComponent<Option>().IsIngame = true;
    }

    /// <summary>
    /// Only clears the init flag and starts ActiveScene. The real setup is deferred until the scene
    /// is loaded.
    /// </summary>
    void Awake()
    {
        m_IsInitComplete = false;
        StartCoroutine(ActiveScene());             
    }

    /// <summary>
    /// Re-fetches the mission title and the continue-button label from StringFileLoader, so these
    /// labels show its current strings.
    /// </summary>
    public void RefreshUIText()
    {
        SetEndConditionUIText();
        Text_GameEnd.text = StringFileLoader.GetInstance().GetString(OutsideConst.eString.Btn_Continue);
    }

    /// <summary>
    /// Per-frame loop. It does nothing until setup completes, keeps background music matched to the
    /// setting, then handles Escape and touch input unless the first-stage tutorial is running.
    /// </summary>
    void Update()
    {
        // Delay Process, Not Active at the scene's first Frame. 
        if (m_IsInitComplete == false)
            return;

        // Starts or stops the music whenever it disagrees with the BGM setting. A change made in
        // the options applies within a frame without any direct callback.
        if (UserInfoManager.GetInstance().GetUserInfo().IsBGMSoundOn && BGMAudio != null && !BGMAudio.isPlaying)
            BGMAudio.Play();
        else if (!UserInfoManager.GetInstance().GetUserInfo().IsBGMSoundOn && BGMAudio != null && BGMAudio.isPlaying)
            BGMAudio.Stop();

        if (m_IsProcessingFirstStageTutorial) // 첫판 튜토리얼 중이면 인풋 받지 않음
            return;
        
        // In Unity the Android back button also arrives as KeyCode.Escape. OnPause still refuses
        // while another panel or an ad is open.
        if (Input.GetKeyDown(KeyCode.Escape))
            OnPause();

        // Mobile Input Process
        ProcessInputForMobile();
    }

    /// <summary>
    /// Turns a normalized swipe vector into one turn of play. It snapshots the board, tries the
    /// move, and on success advances the turn; on a stuck board it runs the two-step game-end flow.
    /// </summary>
    void UserInputProcess(Vector2 direction)
    {
        bool isMoved = false;
        bool isAct = false;

        // Only diagonal swipes count, because the board is drawn as a diamond. For example, (-0.6,
        // -0.8) has both signs negative and runs MoveLeft. An exact horizontal or vertical swipe
        // has a zero component and matches no branch, so isAct stays false and nothing happens.
        if (direction.x < 0f && direction.y < 0f) { LogPrevTileData(); isMoved = MoveLeft(true);  isAct = true; }
        if (direction.x > 0f && direction.y > 0f) { LogPrevTileData(); isMoved = MoveRight(true);    isAct = true; }
        if (direction.x > 0f && direction.y < 0f) { LogPrevTileData(); isMoved = MoveDown(true);    isAct = true; }
        if (direction.x < 0f && direction.y > 0f) { LogPrevTileData(); isMoved = MoveUp(true);  isAct = true; }

        // Nerw Level
        if( UserInfoManager.GetInstance().GetNewLevelBuildingIndex().ToArray().Length > 0 )
            Img_NewBuildingRedDot.SetActive(true);  

        // isAct is false only for axis-aligned swipes. isMoved is false when a direction was
        // chosen but no tile could slide or merge.
        if (isAct == true)
        {
            // A real move cancels a pending game-end prompt, so the next stuck swipe shows the
            // panel again instead of ending.
            if (isMoved == true)
            {
                m_IsGameEnd = false;

                if (m_IsOver12Building == true)
                    PlaySnd((int)eSoundClipIndex.eSoundClipIndex_Building_Combine_Over_Lv12);
                else
                    PlaySnd((int)eSoundClipIndex.eSoundClipIndex_Move);
                
                // The snapshot was taken before the move, so undoing restores the pre-swipe board.
                m_TileLogList.Add(m_PrevTileData);

                // Trap lifetimes tick before CalcScore, so the score is computed on the board
                // after any tile changes caused by expiry.
                CheckTileLifeTime();
                CalcScore();

                m_IsOver12Building = false;

                // Incremented before the mission check and before CreateTile. Turn missions and
                // the fixed-tile cadence therefore see the turn that just finished, with the first
                // swipe counting as turn 1.
                m_CurrentTurn++;

                // A completed mission skips tile spawning and the ad check. Otherwise a new tile
                // appears, per-turn tile status is reset, and the ad offer may show.
                if (CheckMissionComplete() == true)
                    StartMissionCompleteProcess();
                else
                {
                    CreateTile();
                    ResetChanged();
                    CheckInGameAd();
                }
            }
            else
            {
                // Reached when the swipe moved nothing. CheckGameEnd dry-runs all four directions
                // to see if any move is still possible.
                if( CheckGameEnd() == true )
                {
                    // The first stuck swipe only opens GameEndPanel, which lets the player
                    // continue or use items before the stage is decided.
                    if (m_IsGameEnd == false)
                    {
                        GameEndPanel.SetActive(true);
                        m_IsGameEnd = true;
                    }
                    else
                    {
                        // The second stuck swipe ends the stage. Infinite stages treat this as a
                        // completion, and the other stage types record a failure and switch to the
                        // failure result scene.
                        Debug.Log("Game End");

                        // TimeAttack -> Mission Clear 연출
                        if (UserInfoManager.GetInstance().GetPlayStageType() == (int)StageFileLoader.eStageType.eStageType_Infinite)
                            StartMissionCompleteProcess();
                        else
                        {
                            // 판넬 연출은 넣지 않는다. 
                            SetGameResult(false);
                            // Unloads this stage scene and additively loads "Result_Fail".
                            // SetGameResult has already saved user data by this point.
                            SceneManager.UnloadSceneAsync(this.gameObject.scene);
                            SceneManager.LoadScene("Result_Fail", LoadSceneMode.Additive);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays the completion sound, particles and banner, records the result through
    /// SetGameResult(true), and then shows FadeOutPanel.
    /// </summary>
    void StartMissionCompleteProcess()
    {
        m_IsMissionComplete = true;

        PlaySnd((int)eSoundClipIndex.eSoundClipIndex_MissionComplete);
        Effect_MissionComplete.GetComponent<ParticleSystem>().Play();
        Obj_MissionComplete.SetActive(true);

        Text_MissionComplete.text = StringFileLoader.GetInstance().GetString(OutsideConst.eString.CurrentMission);

        Debug.Log("Mission Complete Stage : " + m_StageData.Index.ToString());
        
        SetGameResult(true);

        FadeOutPanel.SetActive(true);
    }

    /// <summary>
    /// Records the end of a stage. Mission stages update progress, stars, coins, first-clear
    /// rewards, achievements and analytics. All stage types then update the high score, save, store
    /// the result score and report ad and item usage.
    /// </summary>
    void SetGameResult(bool isSuccess)
    {
        // Banner Ads Close
        AdsManager.GetInstance().CloseBannerAds();

        // Everything inside this branch applies only to non-Infinite stages. Infinite stages skip
        // straight to the high-score step.
        if (UserInfoManager.GetInstance().GetPlayStageType() != (int)StageFileLoader.eStageType.eStageType_Infinite) // Mission
        {
            // 광고 Skip
            AdsManager.GetInstance().SetIsPrevStageFailed(!isSuccess);

            // On success, unlocking, star grading, the coin reward and the first-clear work happen
            // before the clear analytics.
            if ( isSuccess==true )
            {
                // Unlocks only the next stage. For example, with CurrentStageIndex 5, clearing
                // stage 5 sets it to 6, while replaying stage 3 leaves it at 5.
                if (UserInfoManager.GetInstance().GetUserInfo().CurrentStageIndex <= m_StageData.Index) //처음 깬 스테이지라면...
                {
                    // 실패했다가 성공할 수도 있는데 열리는 스테이지는 한 스테이지 밖에 없다.
                    UserInfoManager.GetInstance().SetCurrentStageIndex(m_StageData.Index + 1);
                }

                // Star grade from 1 to 3: one for clearing, plus one for each score threshold met.
                // With thresholds 500 and 1000, a score of 700 gives 2 and a score of 1000 gives
                // 3.
                int score = 1; // 성공
                if (m_StageData.ClearConditionScore1 <= m_CurrentScore) score++;
                if (m_StageData.ClearConditionScore2 <= m_CurrentScore) score++;

                // Keeps the best grade only, so a worse replay never lowers the stored stars.
                if (UserInfoManager.GetInstance().GetUserInfo().StageClearInfo[m_StageData.Index] < score)
                    UserInfoManager.GetInstance().SetStageClearInfo(m_StageData.Index, score);

                // The stage's RewardGold is added on every successful clear, not only the first.
                UserInfoManager.GetInstance().SetNumofCoin(UserInfoManager.GetInstance().GetUserInfo().NumofCoin + m_StageData.RewardGold);

                // Stores whether this clear was the first one.
                UserInfoManager.GetInstance().SetFirstPlay(m_IsFirstPlay);
  
                // First-clear rewards: values of FirstRewardItemType below Coin go into NumofItem
                // at that index, and other values add FirstRewardItemCount coins. A type of None
                // grants nothing.
                if( m_IsFirstPlay == true )
                {
                    if( m_StageData.FirstRewardItemType != (int)eFirstRewardItemType.None )
                    {
                        if( m_StageData.FirstRewardItemType < (int)eFirstRewardItemType.Coin )
                        {
                            UserInfoManager.GetInstance().SetNumofItem( m_StageData.FirstRewardItemType, UserInfoManager.GetInstance().GetUserInfo().NumofItem[m_StageData.FirstRewardItemType] + m_StageData.FirstRewardItemCount );
                        }
                        else
                        {
                            UserInfoManager.GetInstance().SetNumofCoin( UserInfoManager.GetInstance().GetUserInfo().NumofCoin + m_StageData.FirstRewardItemCount );
                        }
                    }

                    // Achivements Report
                    if( m_StageData.Index == 50 )
                    {
                        // Achievements fire only on the first clear of stages 50, 100, 150 and
                        // 200. After this chain, the stage-clear leaderboard receives the stage
                        // index as its score.
                        Singleton<SocialClient>.Instance.ReportAchievement("ACHIEVEMENT_ID_STAGE_CLEAR_50");
                    }
                    else if( m_StageData.Index == 100 )
                    {
                        Singleton<SocialClient>.Instance.ReportAchievement("ACHIEVEMENT_ID_STAGE_CLEAR_100");
                    }
                    else if( m_StageData.Index == 150 )
                    {
                        Singleton<SocialClient>.Instance.ReportAchievement("ACHIEVEMENT_ID_STAGE_CLEAR_150");
                    }
                    else if( m_StageData.Index == 200 )
                    {
                        Singleton<SocialClient>.Instance.ReportAchievement("ACHIEVEMENT_ID_STAGE_CLEAR_200");
                    }
                    
                    // Leader Board Report
                    Singleton<SocialClient>.Instance.ReportScore("LEADERBOARD_ID_STAGE_CLEAR", m_StageData.Index);
                }
    
                {
                    // Each analytics event is sent twice, once with the stage index appended to
                    // the event name and once with the index as a parameter. Both the first-time
                    // and retention variants are sent.
                    string cEvent = OutsideConst.eAdbrixEvent.stage_clear_.ToString();

                    AdbrixManager.GetInstance().LogEventFirstTime (cEvent + m_StageData.Index.ToString());
                    AdbrixManager.GetInstance().LogEventFirstTime (cEvent, m_StageData.Index.ToString());
                    AdbrixManager.GetInstance().LogEventRetention (cEvent + m_StageData.Index.ToString());
                    AdbrixManager.GetInstance().LogEventRetention (cEvent, m_StageData.Index.ToString());

                    // Extra retention events mark the first clear of this stage.
                    if( m_IsFirstPlay == true )
                    {
                        string cFirstClearEvent = OutsideConst.eAdbrixEvent.stage_first_clear_.ToString();

                        AdbrixManager.GetInstance().LogEventRetention (cFirstClearEvent + m_StageData.Index.ToString());
                        AdbrixManager.GetInstance().LogEventRetention (cFirstClearEvent, m_StageData.Index.ToString());
                    }
                }                       
            }
            else
            {
                // Failure analytics use the same name-plus-parameter pairing as the clear events.
                string cEvent = OutsideConst.eAdbrixEvent.stage_Failed_.ToString();
                AdbrixManager.GetInstance().LogEventFirstTime (cEvent + m_StageData.Index.ToString());
                AdbrixManager.GetInstance().LogEventFirstTime (cEvent, m_StageData.Index.ToString());
                AdbrixManager.GetInstance().LogEventRetention (cEvent + m_StageData.Index.ToString());
                AdbrixManager.GetInstance().LogEventRetention (cEvent, m_StageData.Index.ToString());
            }
        }

        // Applies to every stage type. A new best updates the stored high score and the high-score
        // leaderboard.
        if (UserInfoManager.GetInstance().GetUserInfo().HighScore < m_CurrentScore)
        {
            // High Score Report
            UserInfoManager.GetInstance().SetHighScore(m_CurrentScore);
            Singleton<SocialClient>.Instance.ReportScore("LEADERBOARD_ID_HIGH_SCORE", m_CurrentScore);
        }

        // Persists the coins, stars, unlocks and high score changed above, then hands the final
        // score to UserInfoManager for the result screen.
        UserInfoManager.GetInstance().Save();
        UserInfoManager.GetInstance().SetResultScore(m_CurrentScore);

        // AdbrixQuery
        if (m_InGameAdClickCount != 0)
        {
            // Sent only when at least one ad reward was granted. For example, stage 12 with 2
            // rewards sends "ingame_adreward_12_2", plus "ingame_adreward_12" with the value "2".
            string cEvent = OutsideConst.eAdbrixEvent.ingame_adreward_.ToString();
            AdbrixManager.GetInstance().LogEventRetention(cEvent + m_StageData.Index.ToString() + "_" + m_InGameAdClickCount.ToString());
            AdbrixManager.GetInstance().LogEventRetention(cEvent + m_StageData.Index.ToString(), m_InGameAdClickCount.ToString());
        }

        {
            // Without Dummy
            string cUseEvent = OutsideConst.eAdbrixEvent.ingame_useitem_.ToString();
            // For item slots 1 to 3, nonzero use and purchase counts are reported. For example,
            // two Undo uses on stage 12 send "ingame_useitem_12_1_2", plus "ingame_useitem_12_1"
            // with the value "2".
            string cPurchaseEvent = OutsideConst.eAdbrixEvent.ingame_purchaseitem_.ToString();

            for (int iIndex = 1; iIndex < 4; iIndex++)
            {
                // Use Event
                if (m_InGameItemUse[iIndex] != 0)
                {
                    AdbrixManager.GetInstance().LogEventRetention(cUseEvent + m_StageData.Index.ToString() + "_" + iIndex.ToString() + "_" + m_InGameItemUse[iIndex].ToString());
                    AdbrixManager.GetInstance().LogEventRetention(cUseEvent + m_StageData.Index.ToString() + "_" + iIndex.ToString(), m_InGameItemUse[iIndex].ToString());
                }

                if (m_InGameItemPurchase[iIndex] != 0)
                {
                    AdbrixManager.GetInstance().LogEventRetention(cPurchaseEvent + m_StageData.Index.ToString() + "_" + iIndex.ToString() + "_" + m_InGameItemPurchase[iIndex].ToString());
                    AdbrixManager.GetInstance().LogEventRetention(cPurchaseEvent + m_StageData.Index.ToString() + "_" + iIndex.ToString(), m_InGameItemPurchase[iIndex].ToString());
                }


            }
        }
    }

    /// <summary>
    /// Allocates a new array each call, so snapshots already in m_TileLogList stay separate. Only
    /// TileType, BuildingType and BuildingLevel are copied; UndoBuilding later restores from these
    /// three fields.
    /// </summary>
    void LogPrevTileData()
    {
        // Back Up Data
        m_PrevTileData = new TileData[m_StageData.TileSize, m_StageData.TileSize];
        for (int i = 0; i < m_StageData.TileSize; ++i)
            for (int j = 0; j < m_StageData.TileSize; ++j)
            {
                m_PrevTileData[i, j].TileType = m_TileArr[i, j].GetComponent<TileScript>().GetTileData().TileType;
                m_PrevTileData[i, j].BuildingType = m_TileArr[i, j].GetComponent<TileScript>().GetTileData().BuildingType;
                m_PrevTileData[i, j].BuildingLevel = m_TileArr[i, j].GetComponent<TileScript>().GetTileData().BuildingLevel;
            }
    }

    /// <summary>
    /// Resets the stage counters, destroys every tile object and empties the undo log. Null cells
    /// are skipped, so a partly built grid is handled.
    /// </summary>
    void ClearStage()
    {
        m_CurrentScore = 0;
        m_CurrentTurn = 0;

        m_NinjaKillCount = 0;
        m_DestroyWallCount = 0;
        m_CurrentBuildingCount = 0;

        // Destroy Precious Stage Tile
        for (int x = 0; x < m_StageData.TileSize; x++)
            for (int y = 0; y < m_StageData.TileSize; y++)
                if (m_TileArr[x, y] != null)
                    Destroy(m_TileArr[x, y]);

        // Clear Undo Log
        m_TileLogList.Clear();
    }

    /// <summary>
    /// Looks up the stage by index and type through StageFileLoader and builds it with the
    /// StageData overload.
    /// </summary>
    void InitStage(int stageIndex, int stageType)
    {
        InitStage(StageFileLoader.GetInstance().GetStageDataByStageIndex(stageIndex, stageType));
    }

    //Init Stage
    void InitStage(StageData stageData)
    {
        // Builds a stage from its data. It resets counters and ad timers, creates one tile object
        // per cell, refreshes the score and mission UI, clears item statistics, sends stage-start
        // analytics and turns on stage-specific tutorials.
        m_CurrentScore = 0;
        m_CurrentTurn = 0;

        m_NinjaKillCount = 0;
        m_DestroyWallCount = 0;
        m_CurrentBuildingCount = 0;

        m_IsGameEnd = false;

        // The first in-game ad offer becomes due after three minutes or at turn 200, whichever
        // comes first.
        InGameAdTime = System.DateTime.Now.AddMinutes(3);// 3분
        InGameAdTurn = 200;

        m_StageData = stageData;

        // Looks the bottom backdrop up by name and shrinks it to 0.7 for a 4 by 4 board, or 0.9
        // for any other size.
        GameObject obj = GameObject.Find("BG_Bottom");
        if (m_StageData.TileSize == 4)
            obj.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
        else
            obj.transform.localScale = new Vector3(0.9f, 0.9f, 1f);

        // The grid is square: TileSize cells per side, so TileSize 4 gives 16 tile objects.
        m_TileArr = new GameObject[m_StageData.TileSize, m_StageData.TileSize];
        
        // Depth value for each new tile, lowered slightly per tile so no two tiles share a z
        // position. Cells nearer (0, 0), created last, get the smallest z.
        float dist = 1;
        // Iterates from the far corner (TileSize-1, TileSize-1) down to (0, 0), which fixes the
        // order of the depth steps.
        for (int y = m_StageData.TileSize - 1; y > -1; y--)
        {           
            for (int x = m_StageData.TileSize - 1; x > -1; x--)
            {
                m_TileArr[x, y] = Instantiate(TilePrefab); //타일 생성 
                // Isometric placement using MoveSizeX, MoveSizeY and OffSetY, at depth dist.
                m_TileArr[x, y].transform.position = new Vector3((x - y) * MoveSizeX, (y + x) * MoveSizeY + OffSetY, dist); 

                // StartTileArr is row-major by y. With TileSize 4, cell (1, 2) reads element 1 + 2
                // * 4 = 9.
                TileData InitTileData = m_StageData.StartTileArr[x + y * m_StageData.TileSize];
      
                // The tile receives its own grid coordinates. CombineBuilding later reads them
                // through GetLocation for the ninja edge checks.
                m_TileArr[x, y].GetComponent<TileScript>().InitTile( InitTileData, x, y);    

                // 타일의 생존 시간 Text 표시를 위해.             
                if( InitTileData.TileType == (int)eTileType.Trap )
                {
                    // There is a single trap-life label. When a stage has several traps, the last
                    // one created here decides the number shown.
                    Img_TrapLife.SetActive(true);
                    Text_TrapLife.GetComponent<Text>().text = m_TileArr[x,y].GetComponent<TileScript>().GetTrapLife().ToString();
                }

                // Each tile sits 0.0001 closer in z than the one created before it.
                dist -= 0.0001f;
            }
        }

        // Score is computed on the starting board, so pre-placed buildings count from turn 0.
        UpdateCoin();
        CalcScore();

        InitEndConditionUI();

        Text_GameEnd.text = StringFileLoader.GetInstance().GetString(OutsideConst.eString.Btn_Continue);

        // Fills Text_ClearProgress with the zeroed counters and refreshes the score and turn
        // labels.
        UpdateEndCondition();

        // Ad reward and item counters cover this stage only. All four slots are zeroed, including
        // slot 0.
        m_InGameAdClickCount = 0;

        // Dummy No Data
        for (int iIndex = 0; iIndex < 4; iIndex++)
        {
            m_InGameItemUse[iIndex] = 0;
            m_InGameItemPurchase[iIndex] = 0;
        }
        {
            // Stage-start analytics, sent both under a per-stage event name and under a shared
            // name with the index as a parameter.
            string cEvent = OutsideConst.eAdbrixEvent.stagestart_.ToString();
                    
            AdbrixManager.GetInstance().LogEventFirstTime (cEvent + m_StageData.Index.ToString());
            AdbrixManager.GetInstance().LogEventFirstTime (OutsideConst.eAdbrixEvent.stage_start.ToString(), m_StageData.Index.ToString());
            AdbrixManager.GetInstance().LogEventRetention (cEvent + m_StageData.Index.ToString());
            AdbrixManager.GetInstance().LogEventRetention (OutsideConst.eAdbrixEvent.stage_start.ToString(), m_StageData.Index.ToString());
        }

        // Finger Tutorial
        if( m_StageData.Index == 27 )
            Obj_Finger.SetActive(true);

        // Stage 1 starts in tutorial mode: Update ignores Escape and swipes until EndTutorial
        // clears the flag. Stage 27 shows the finger hint instead.
        if( m_StageData.Index == 1 )
        {
            m_IsProcessingFirstStageTutorial = true;
            FirstStageTutorial.SetActive(true);
        }
    }

    /// <summary>
    /// Refreshes the high score, item counts and coins from stored user data. It runs at setup and
    /// again after each item use.
    /// </summary>
    void InitUI()
    {
        Text_HighScore.GetComponent<Text>().text = GetCommaString(UserInfoManager.GetInstance().GetUserInfo().HighScore);

        // Passing the dummy type still increments m_InGameItemPurchase at that index. The field
        // comments mark slot 0 as the dummy, which the analytics loop skips.
        UpdateItemCount((int)eItemCount.eItemCount_Dummy);
        UpdateCoin();
    }

    /// <summary>
    /// Fills the mission-goal popup with the title, an icon chosen by mission type, and a
    /// description. Counters are still zero here, so targets show as "0 / N".
    /// </summary>
    void InitGoal()
    {
        Text_GoalStatic.text = StringFileLoader.GetInstance().GetString(OutsideConst.eString.TitleType);


        // The icon path comes from the mission type with two digits, so type 3 loads
        // "UI/icon_stage_03" from Resources.
        string img = string.Format(ICON_CONDITION_TYPE, m_StageData.EndConditionMainType);
        Img_GoalType.sprite = Resources.Load(img, typeof(Sprite)) as Sprite;

        string str = string.Empty;
        // Score, Turn, Ninja and Wall goals read their target from EndConditionSub1. Building
        // goals use Sub1 as the level and Sub2 as the count. TimeAttack and Survival show fixed
        // text, and any other type leaves the description empty.
        switch( m_StageData.EndConditionMainType )
        {
            case (int)eClearType.Score: //점수 달성
            {
                str += StringFileLoader.GetInstance().GetString(OutsideConst.eString.Achievement_Score) + "  :  ";
                str += m_CurrentScore.ToString() + " / " + m_StageData.EndConditionSub1.ToString();
            }
            break;
            case (int)eClearType.Building: //건물 생성
            {
                str += "Level " + m_StageData.EndConditionSub1.ToString() + " " + StringFileLoader.GetInstance().GetString(OutsideConst.eString.Achievement_Block) + "  :  ";
                str += m_CurrentBuildingCount.ToString() + " / " + m_StageData.EndConditionSub2.ToString();
            }
            break;
            case (int)eClearType.Turn: //턴 제한
            {
                str += StringFileLoader.GetInstance().GetString(OutsideConst.eString.Achievement_Turn) + "  :  ";
                str += m_CurrentTurn.ToString() + " / " + m_StageData.EndConditionSub1.ToString();
            }
            break;
            case (int)eClearType.Ninja: //닌자 제거
            {
                str += StringFileLoader.GetInstance().GetString(OutsideConst.eString.Achievement_Monster) + "  :  ";
                str += m_NinjaKillCount.ToString() + " / " + m_StageData.EndConditionSub1.ToString();
            }
            break;
            case (int)eClearType.Wall: //벽 제거
            {
                str += StringFileLoader.GetInstance().GetString(OutsideConst.eString.Achievement_Wall) + "  :  ";
                str += m_DestroyWallCount.ToString() + " / " + m_StageData.EndConditionSub1.ToString();
            }
            break;
            case (int)eClearType.TimeAttack:
            {
                str += StringFileLoader.GetInstance().GetString(OutsideConst.eString.DESCRIPT_MODE_TIMEATTACK);
            }
            break;
            case (int)eClearType.Survival:
            {
                str += StringFileLoader.GetInstance().GetString(OutsideConst.eString.DESCRIPT_MODE_SURVIVAL);
            }
            break;          
        }

        Text_GoalDescript.text = str;
    }

    /// <summary>
    /// Builds the mission title as the localized "MissionGoal" text, the stage index, ". " and the
    /// localized goal name. TimeAttack and Survival use their own subtitle strings instead.
    /// </summary>
    void SetEndConditionUIText()
    {
        switch( m_StageData.EndConditionMainType )
        {
            case (int)eClearType.Score: //점수 달성
            {
                Text_ClearCondition.text = StringFileLoader.GetInstance().GetString(OutsideConst.eString.MissionGoal) + 
                                           m_StageData.Index.ToString() + ". " + 
                                           StringFileLoader.GetInstance().GetString(OutsideConst.eString.Achievement_Score);
            }
            break;
            case (int)eClearType.Building: //건물 생성
            {
                Text_ClearCondition.text = StringFileLoader.GetInstance().GetString(OutsideConst.eString.MissionGoal) + 
                                           m_StageData.Index.ToString() + ". " + 
                                           StringFileLoader.GetInstance().GetString(OutsideConst.eString.Achievement_Block);
            }
            break;
            case (int)eClearType.Turn: //턴 제한
            {
                Text_ClearCondition.text = StringFileLoader.GetInstance().GetString(OutsideConst.eString.MissionGoal) + 
                                           m_StageData.Index.ToString() + ". " + 
                                           StringFileLoader.GetInstance().GetString(OutsideConst.eString.Achievement_Turn);
            }
            break;
            case (int)eClearType.Ninja: //닌자 제거
            {
                Text_ClearCondition.text = StringFileLoader.GetInstance().GetString(OutsideConst.eString.MissionGoal) + 
                                           m_StageData.Index.ToString() + ". " + 
                                           StringFileLoader.GetInstance().GetString(OutsideConst.eString.Achievement_Monster);
            }
            break;
            case (int)eClearType.Wall: //벽 제거
            {
                Text_ClearCondition.text = StringFileLoader.GetInstance().GetString(OutsideConst.eString.MissionGoal) + 
                                           m_StageData.Index.ToString() + ". " + 
                                           StringFileLoader.GetInstance().GetString(OutsideConst.eString.Achievement_Wall);
            }
            break;
            case (int)eClearType.TimeAttack:
            {
                Text_ClearCondition.text = StringFileLoader.GetInstance().GetString(OutsideConst.eString.TIME_SUB_TIMEATTACK);  
            }
            break;
            case (int)eClearType.Survival:
            {
                Text_ClearCondition.text = StringFileLoader.GetInstance().GetString(OutsideConst.eString.TIME_SUB_SURVIVAL);
            }
            break;             
        }
    }

    /// <summary>
    /// Sets the mission icon and title, then decides whether this is a first play. That decision
    /// controls the first-reward badge here and the first-clear rewards in SetGameResult.
    /// </summary>
    void InitEndConditionUI()
    {
        string img = string.Format(ICON_CONDITION_TYPE, m_StageData.EndConditionMainType);
        Img_ClearCondition.sprite = Resources.Load(img, typeof(Sprite)) as Sprite;
     
        {
            SetEndConditionUIText();
        }

        // FirstReward Item
        if (UserInfoManager.GetInstance().GetPlayStageType() != (int)StageFileLoader.eStageType.eStageType_Infinite &&
            UserInfoManager.GetInstance().GetUserInfo().StageClearInfo[m_StageData.Index] == 0)
        {
            // When the stage is a first play but its reward type is None, Img_RewardItem is left
            // in whatever state the scene already had.
            m_IsFirstPlay = true;

            if( m_StageData.FirstRewardItemType != (int)eFirstRewardItemType.None )
                Img_RewardItem.gameObject.SetActive(true);
        }
        else
        {
            // Infinite stages and stages already cleared never show the reward badge.
            Img_RewardItem.gameObject.SetActive(false);
            m_IsFirstPlay = false;
        }
    }

    /// <summary>
    /// Formats the running score with group separators through GetCommaString.
    /// </summary>
    void UpdateScore()
    {
        Text_CurrentScore.GetComponent<Text>().text = GetCommaString(m_CurrentScore);
    }

    void UpdateCurrentTurn()
    {
        // Turn label in plain text, e.g. "CurrentTurn : 12".
        Text_CurrentTurn.GetComponent<Text>().text = "CurrentTurn : " + m_CurrentTurn.ToString();
    }

    public void UpdateCoin()
    {
        // Shows the stored coin balance, so it must be called again after any coin change, as
        // InGameAdReward and InitStage do.
        Text_Coin.GetComponent<Text>().text = GetCommaString(UserInfoManager.GetInstance().GetUserInfo().NumofCoin);
    }

    /// <summary>
    /// Rewrites the progress label for the current mission type, then the score and turn labels.
    /// CheckMissionComplete calls it first, so progress updates every turn even when the mission
    /// isn't done.
    /// </summary>
    void UpdateEndCondition()
    {
        switch (m_StageData.EndConditionMainType)
        {
            case (int)eClearType.Score: //점수 달성
                {
                    // Uses Unity UI rich-text color tags, so Text_ClearProgress needs rich text
                    // enabled for the tags not to appear literally.
                    Text_ClearProgress.text = "<color=#F29A1CFF>" + m_CurrentScore.ToString() + "</color> / " + m_StageData.EndConditionSub1.ToString();
                }
                break;
            case (int)eClearType.Building: //건물 생성
                {
                    // Building goals show the target level, then the count reached against the
                    // count needed, e.g. "Lv. 5    1 / 3".
                    Text_ClearProgress.text = "Lv. <color=#F29A1CFF>" + m_StageData.EndConditionSub1.ToString() + "    " + m_CurrentBuildingCount.ToString() + "</color> / " + m_StageData.EndConditionSub2.ToString();
                }
                break;
            case (int)eClearType.Turn: //턴 제한
                {
                    Text_ClearProgress.text = "<color=#F29A1CFF>" + m_CurrentTurn.ToString() + "</color> / " + m_StageData.EndConditionSub1.ToString();
                }
                break;
            case (int)eClearType.Ninja: //닌자 제거
                {
                    Text_ClearProgress.text = "<color=#F29A1CFF>" + m_NinjaKillCount.ToString() + "</color> / " + m_StageData.EndConditionSub1.ToString();
                }
                break;
            case (int)eClearType.Wall: //벽 제거
                {
                    Text_ClearProgress.text = "<color=#F29A1CFF>" + m_DestroyWallCount.ToString() + "</color> / " + m_StageData.EndConditionSub1.ToString();
                }
                break;
            case (int)eClearType.TimeAttack:
                {
                    Text_ClearProgress.text = StringFileLoader.GetInstance().GetString(OutsideConst.eString.DESCRIPT_MODE_TIMEATTACK);
                }
                break;
            case (int)eClearType.Survival:
                {
                    Text_ClearProgress.text = StringFileLoader.GetInstance().GetString(OutsideConst.eString.DESCRIPT_MODE_SURVIVAL);
                }
                break;
        }

        UpdateScore();
        UpdateCurrentTurn();
    }

    // 인게임 아이템 갯수 표시
    public void UpdateItemCount( int itemType )
    {
        // Shows all three item counts from stored user data whatever itemType is. itemType only
        // selects which purchase slot gets incremented.
        Text_Undo.GetComponent<Text>().text = UserInfoManager.GetInstance().GetUserInfo().NumofItem[(int)eItemCount.eItemCount_Undo].ToString();
        Text_Demolition.GetComponent<Text>().text = UserInfoManager.GetInstance().GetUserInfo().NumofItem[(int)eItemCount.eItemCount_Demolition].ToString();
        Text_Redevelopment.GetComponent<Text>().text = UserInfoManager.GetInstance().GetUserInfo().NumofItem[(int)eItemCount.eItemCount_Redevelopment].ToString();

        // itemType must be between 0 and 3, the length of m_InGameItemPurchase.
        m_InGameItemPurchase[itemType]++;
    }

    void CalcScore()
    {
        // Recomputed from scratch over the whole board. Each Building of level L above 1 adds
        // 2^(L-1), so levels 2, 3 and 10 add 2, 4 and 512. Bombs, ninjas, walls and ruins add
        // nothing.
        m_CurrentScore = 0;

        for (int x = 0; x < m_StageData.TileSize; x++)
            for (int y = 0; y < m_StageData.TileSize; y++)
                if (m_TileArr[x, y].GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Building)
                {
                    // 빌딩레벨 1부터 의미없는 점수계산이 더해지고 있었음. (아주 미미하기 때문에 기존 사용자의 버그를 수정하고 싶지 않았고... <= 이 조건도 이해가 힘들었으므로, 이런식으로 표시)

                    if (m_TileArr[x, y].GetComponent<TileScript>().GetTileData().BuildingLevel != 1)
                        m_CurrentScore += (1 << (m_TileArr[x, y].GetComponent<TileScript>().GetTileData().BuildingLevel - 1));
                }
    }

    /// <summary>
    /// Decides whether moveBuilding can step one cell into targetBuilding in moveDirection. With
    /// isRealMove false it only answers the question (used by CheckGameEnd); with true it also
    /// applies the result to both tiles and the mission counters. A true result keeps the caller's
    /// slide going, and false stops it.
    /// </summary>
    bool CombineBuilding(GameObject targetBuilding, GameObject moveBuilding, int moveDirection, bool isRealMove)
    {
        //Dont Touch Me 함수는 실행 전에 걸러지고 있음 (갱신 필요 없음)
        if (moveBuilding.GetComponent<TileScript>().IsDontTouchMe() == true)
            return false;

        // 이동하려는 곳이 비어있는 타일이면 이동
        if (targetBuilding.GetComponent<TileScript>().IsEmpty() == true)
        {
            // An empty target accepts the mover's type and level, and the mover's cell is vacated.
            // Dry runs report the move without changing anything.
            if( isRealMove == true)
            { 
                targetBuilding.GetComponent<TileScript>().MoveInBuilding(moveBuilding.GetComponent<TileScript>().GetTileData().BuildingType, moveBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel);
                moveBuilding.GetComponent<TileScript>().MoveOutBuilding(moveDirection); //탈출
            }

            return true;
        }

        // Results by target type. A Building merges with an equal-level Building or absorbs a
        // Bomb. A Ninja is removed by another Ninja, or pushed off an edge by a Building or Bomb.
        // A Bomb absorbs a Building, which gains one level. A Ruin always blocks. A Wall takes a
        // hit from a Building.
        switch (targetBuilding.GetComponent<TileScript>().GetTileData().BuildingType)
        {
            // 목적지 - Building 
            case (int)eBuildingType.Building:
                {
                    // MAX Level Building 은 변하지 않는다.
                    if(targetBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel == BuidlingMaxLevel)
                        return false;                      

                    // Ruin, Building Bomb 등 Changed 되었으면 움직임 없음
                    if (targetBuilding.GetComponent<TileScript>().IsChanged() == true)
                        return false;
                    else if (moveBuilding.GetComponent<TileScript>().IsChanged() == true)
                        return false;

                    // 이동하는 것이 지뢰면 빌딩 Level Up
                    if (moveBuilding.GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Bomb)
                    {
                        // A bomb raises the target building one level whatever the building's
                        // level, up to the level-20 limit checked above.
                        if (isRealMove == true)
                        {
                            targetBuilding.GetComponent<TileScript>().BuildingLevelChange(true);
                            moveBuilding.GetComponent<TileScript>().MoveOutBuilding(moveDirection); //탈출

                            // Mission - BuildingCount
                            if (m_StageData.EndConditionMainType == (int)eClearType.Building)
                            {
                                // Counted only when the new level exactly matches the mission
                                // level, so a merge that produces a higher level adds nothing.
                                if( m_StageData.EndConditionSub1 == targetBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel )
                                    m_CurrentBuildingCount++;
                            }


                            // BGM 변경을 위해서(건물의 Lv12 이상)
                            if( targetBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel >= 12 )
                                m_IsOver12Building = true;


                            // GameCenter Leader Board
                            if( targetBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel > UserInfoManager.GetInstance().GetHighLevelBuilding() )
                            {
                                // A new personal best level is stored and saved at once, during
                                // the move.
                                UserInfoManager.GetInstance().SetHighLevelBuilding( targetBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel );
                                UserInfoManager.GetInstance().Save();
                            }
                        }

                        // A dry run returns here too, so a possible bomb merge keeps the game
                        // alive.
                        return true;
                    }

                    // 이동하려는 곳이 건물타일이고 이동할 때 동일 건물레벨만 합쳐짐
                    if (moveBuilding.GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Building)
                    {
                        // Only equal levels merge: two level-3 buildings make one level-4, while
                        // levels 3 and 4 block each other.
                        if (targetBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel == moveBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel)
                        {
                            if (isRealMove == true)
                            {
                                targetBuilding.GetComponent<TileScript>().BuildingLevelChange(true); //레벨만 Up시키고
                                moveBuilding.GetComponent<TileScript>().MoveOutBuilding(moveDirection); //이동함
                            
                                // Mission - BuildingCount
                                if ( m_StageData.EndConditionMainType == (int)eClearType.Building )
                                {
                                    if( m_StageData.EndConditionSub1 == targetBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel )
                                        m_CurrentBuildingCount++;
                                }

                                // BGM 변경을 위해서(건물의 Lv12 이상)
                                if( targetBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel >= 12 )
                                    m_IsOver12Building = true;

                                // GameCenter Leader Board
                                if( targetBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel > UserInfoManager.GetInstance().GetHighLevelBuilding() )
                                {
                                    UserInfoManager.GetInstance().SetHighLevelBuilding( targetBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel );
                                    UserInfoManager.GetInstance().Save();
                                }
                            }

                            return true;
                        }
                    }

                    // 나머지 경우는 이동할 수 없다는 뜻
                    return false;
                }
            // 목적지 - Ninja
            case (int)eBuildingType.Ninja:
                {                                  
                    // 다른 닌자와 부딫히면 모두 사라짐
                    if (moveBuilding.GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Ninja)
                    {
                        // Two colliding ninjas both disappear and count as two kills. The moving
                        // tile's cell is vacated.
                        if (isRealMove == true)
                        {
                            PlaySnd((int)eSoundClipIndex.eSoundClipIndex_NinjaCombine);

                            targetBuilding.GetComponent<TileScript>().CombineNinja();
                            moveBuilding.GetComponent<TileScript>().MoveOutBuilding(moveDirection); //탈출
                            // Two kills, because both ninjas are gone.
                            m_NinjaKillCount += 2;
                        }
                    
                        return true;
                    }
                        
                    // 벽면에 도달한 닌자는 이동할 때 제거됨(이동과 함께)
                    if (moveBuilding.GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Building ||
                        moveBuilding.GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Bomb)
                    {
                        // A building or bomb can push a ninja only if neither tile has already
                        // moved this turn (both GetMoveCount values are 0) and the ninja isn't
                        // already changed.
                        if (targetBuilding.GetComponent<TileScript>().IsChanged() == true)
                            return false;

                        // Only a ninja on the board edge in the direction of travel can be pushed
                        // off. For example, moving Left removes a ninja at x = 0, and moving Up
                        // removes one at y = TileSize - 1.
                        if (targetBuilding.GetComponent<TileScript>().GetMoveCount() > 0 ||
                            moveBuilding.GetComponent<TileScript>().GetMoveCount() > 0)
                            return false;

                        // 포지션 검사
                        if ((moveDirection == (int)eDirection.Direction_Left && targetBuilding.GetComponent<TileScript>().GetLocation().x == 0) ||
                            (moveDirection == (int)eDirection.Direction_Right && targetBuilding.GetComponent<TileScript>().GetLocation().x == m_StageData.TileSize - 1) ||
                            (moveDirection == (int)eDirection.Direction_Up && targetBuilding.GetComponent<TileScript>().GetLocation().y == m_StageData.TileSize - 1) ||
                            (moveDirection == (int)eDirection.Direction_Down && targetBuilding.GetComponent<TileScript>().GetLocation().y == 0))
                        {
                            if (isRealMove == true)
                            {
                                PlaySnd((int)eSoundClipIndex.eSoundClipIndex_NinjaRemove);

                                // The ninja's cell takes on the mover's type and level while the
                                // mover's old cell is vacated, so the mover effectively takes the
                                // ninja's place.
                                targetBuilding.GetComponent<TileScript>().DestroyNinja(moveBuilding.GetComponent<TileScript>().GetTileData().BuildingType, moveBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel);
                                moveBuilding.GetComponent<TileScript>().MoveOutBuilding(moveDirection); //탈출
                                m_NinjaKillCount++;
                            }

                            return true;
                        }
                    }

                    return false;
                }
            //목적지 - Bomb
            case (int)eBuildingType.Bomb:
                {
                    // MAX Level Building 은 변하지 않는다.
                    if(moveBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel == BuidlingMaxLevel)
                        return false;     

                    //Ruin, Building Bomb 등 Changed 되었으면 빌딩처럼 변함
                    if (targetBuilding.GetComponent<TileScript>().IsChanged() == true)
                        return false;
                    else if (moveBuilding.GetComponent<TileScript>().IsChanged() == true)
                        return false;

                    // 이동하려는 곳이 건물타일이고 이동할 때 동일 건물레벨만 합쳐짐
                    if (moveBuilding.GetComponent<TileScript>().GetTileData().BuildingType != (int)eBuildingType.Building)
                        return false;

                    {

                        if (isRealMove == true)
                        {
                            // The bomb cell becomes a Building one level above the mover. A
                            // level-4 building entering a bomb leaves a level-5 building there,
                            // and the mover's old cell is emptied.
                            targetBuilding.GetComponent<TileScript>().BuildingTypeChange((int)eBuildingType.Building, moveBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel + 1);
                            moveBuilding.GetComponent<TileScript>().MoveOutBuilding(moveDirection); //이동함

                            // Mission - BuildingCount
                            if ( m_StageData.EndConditionMainType == (int)eClearType.Building )
                            {
                                if( m_StageData.EndConditionSub1 == targetBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel )
                                    m_CurrentBuildingCount++;
                            }

                            // BGM 변경을 위해서(건물의 Lv12 이상)
                            if( targetBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel >= 12 )
                                m_IsOver12Building = true;

                            // GameCenter Leader Board
                            if( targetBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel > UserInfoManager.GetInstance().GetHighLevelBuilding() )
                            {
                                UserInfoManager.GetInstance().SetHighLevelBuilding( targetBuilding.GetComponent<TileScript>().GetTileData().BuildingLevel );
                                UserInfoManager.GetInstance().Save();
                            }
                        }

                        return true;
                    }
                }
            // 목적지 - Ruin
            case (int)eBuildingType.Ruin:
                {
                    // Ruins never accept anything. The Move methods also skip Ruins as movers, so
                    // a Ruin never moves.
                    return false;
                }
            //목적지 - Wall
            case (int)eBuildingType.Wall:
                {
                    // Ruin, Building Bomb 등 Changed 되었으면 벽처럼 변함
                    if (targetBuilding.GetComponent<TileScript>().IsChanged() == true)
                        return false;

                    // Only a building whose GetMoveCount is at least 1 can hit a wall. Changed
                    // walls and non-building movers are refused too.
                    if (moveBuilding.GetComponent<TileScript>().GetMoveCount() < 1)
                        return false;

                    // 이동하려는 곳이 건물타일이고 이동할 때 동일 건물레벨만 합쳐짐
                    if (moveBuilding.GetComponent<TileScript>().GetTileData().BuildingType != (int)eBuildingType.Building)
                        return false;

                    // The building stays where it is. BuildingLevelChange(false) lowers the wall,
                    // and a true result means the wall was destroyed, which counts toward Wall
                    // missions.
                    if (isRealMove == true)
                    {
                        // Level 0 Wall 은 사라짐
                        if( targetBuilding.GetComponent<TileScript>().BuildingLevelChange(false) == true )
                        {
                            PlaySnd((int)eSoundClipIndex.eSoundClipIndex_DestroyWall);
                            m_DestroyWallCount++;
                        }
                        else
                        {
                            // Sound Play Duplicated
                            PlaySnd((int)eSoundClipIndex.eSoundClipIndex_HitWall);
                        }

                        // Marks the wall so that when the slide loop next tries the wall itself as
                        // a mover, the first check in this method returns false and that slide
                        // ends.
                        targetBuilding.GetComponent<TileScript>().SetDontTouchMe();
                    }
                }
                // Level 0 Wall 은 하나의 Turn 에 한 번 만 부시고, 움직일 수 있다. 

                return true;
        }

        // Reached only for a target type none of the cases above handles.
        return false;
    }

     //기본 Move
    bool MoveLeft(bool isRealMove)
    {
        // Slides every tile toward x = 0. Columns are scanned from x = 1 upward, so tiles nearest
        // the left edge move first and clear space for those behind. In a dry run it returns true
        // on the first possible step; a real run returns whether anything moved.
        bool reVal = false;
        // Column 0 is skipped, since tiles there have nowhere further to go.
        for (int MyIndex = 1; MyIndex < m_StageData.TileSize; MyIndex++)
        {
            for (int Crossline = 0; Crossline < m_StageData.TileSize; Crossline++)
            {
                // Empty cells, Ruins and Walls never start a slide. Walls can only be hit.
                if (m_TileArr[MyIndex, Crossline].GetComponent<TileScript>().IsEmpty() == true)
                    continue;

                //Ruin, Wall 은 움직임 없음
                if (m_TileArr[MyIndex, Crossline].GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Ruin)
                    continue;
                if (m_TileArr[MyIndex, Crossline].GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Wall)
                    continue;

                // Steps the tile one cell at a time. With TileSize 4, a tile at x = 3 tries x = 2,
                // then x = 1, then x = 0, stopping at the first step CombineBuilding refuses.
                for (int MoveCount = 0; MoveCount < MyIndex; MoveCount++)
                {
                    // After a successful step the tile now sits at MyIndex - MoveCount - 1, which
                    // the next iteration uses as the mover.
                    if (CombineBuilding(m_TileArr[MyIndex - MoveCount - 1, Crossline], m_TileArr[MyIndex - MoveCount, Crossline], (int)eDirection.Direction_Left, isRealMove))
                    {
                        // A real run keeps going to slide every tile. A dry run needs only one
                        // possible step and returns immediately.
                        if (isRealMove == true)
                            reVal = true;
                        else
                            return true;
                    }
                    else
                        break;
                }
            }
        }

        return reVal;
    }

    //기본 Move
    bool MoveRight(bool isRealMove)
    {
        // Mirror of MoveLeft toward x = TileSize - 1. Columns are scanned from TileSize - 2
        // downward so tiles nearest the right edge move first.
        bool reVal = false;
        for (int MyIndex = m_StageData.TileSize - 2; MyIndex >= 0; MyIndex--)
        {
            for (int Crossline = 0; Crossline < m_StageData.TileSize; Crossline++)
            {
                if (m_TileArr[MyIndex, Crossline].GetComponent<TileScript>().IsEmpty() == true)
                    continue;

                //Ruin 은 움직임 없음
                if (m_TileArr[MyIndex, Crossline].GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Ruin)
                    continue;
                if (m_TileArr[MyIndex, Crossline].GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Wall)
                    continue;

                // With TileSize 4, a tile at x = 1 tries x = 2 and then x = 3. The mover is always
                // the cell at MoveCount, which is where a successful step left it.
                for (int MoveCount = MyIndex; MoveCount < m_StageData.TileSize - 1; MoveCount++)
                {
                    if (CombineBuilding(m_TileArr[MoveCount + 1, Crossline], m_TileArr[MoveCount, Crossline], (int)eDirection.Direction_Right, isRealMove))
                    {
                        if (isRealMove == true)
                            reVal = true;
                        else
                            return true;
                    }
                    else
                        break;
                }
            }
        }

        return reVal;
    }
    
    //기본 Move
    bool MoveDown(bool isRealMove)
    {   
        // Mirror of MoveLeft along y toward y = 0, scanning each column x from y = 1 upward.
        bool reVal = false;
        // Here the outer loop is the fixed x, and MyIndex runs along y.
        for (int Crossline = 0; Crossline < m_StageData.TileSize; Crossline++)
        {
            for (int MyIndex = 1; MyIndex < m_StageData.TileSize; MyIndex++)
            {
                if (m_TileArr[Crossline, MyIndex].GetComponent<TileScript>().IsEmpty() == true)
                    continue;

                //Ruin 은 움직임 없음
                if (m_TileArr[Crossline, MyIndex].GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Ruin)
                    continue;
                if (m_TileArr[Crossline, MyIndex].GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Wall)
                    continue;                

                for (int MoveCount = 0; MoveCount < MyIndex; MoveCount++)
                {
                    // The target is the next cell toward y = 0, and the mover is the tile's
                    // current cell after earlier steps.
                    if (CombineBuilding(m_TileArr[Crossline, MyIndex - MoveCount - 1], m_TileArr[Crossline, MyIndex - MoveCount], (int)eDirection.Direction_Down, isRealMove))
                    {
                        if (isRealMove == true)
                            reVal = true;
                        else
                            return true;
                    }
                    else
                        break;
                }
            }
        }

        return reVal;
    }

    //기본 Move
    bool MoveUp(bool isRealMove)
    {
        // Mirror of MoveDown toward y = TileSize - 1. Cells are scanned from TileSize - 2 downward
        // so the tiles nearest the top edge move first.
        bool reVal = false;
        for (int Crossline = 0; Crossline < m_StageData.TileSize; Crossline++)
        {
            for (int MyIndex = m_StageData.TileSize - 2; MyIndex >= 0; MyIndex--)
            {
                if (m_TileArr[Crossline, MyIndex].GetComponent<TileScript>().IsEmpty() == true)
                    continue;

                //Ruin 은 움직임 없음
                if (m_TileArr[Crossline, MyIndex].GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Ruin)
                    continue;
                if (m_TileArr[Crossline, MyIndex].GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Wall)
                    continue;
                
                // With TileSize 4, a tile at y = 0 tries y = 1, y = 2 and y = 3 in turn until a
                // step is refused.
                for (int MoveCount = MyIndex; MoveCount < m_StageData.TileSize - 1; MoveCount++)
                {
                    if (CombineBuilding(m_TileArr[Crossline, MoveCount + 1], m_TileArr[Crossline, MoveCount], (int)eDirection.Direction_Up, isRealMove))
                    {
                        if (isRealMove == true)
                            reVal = true;
                        else
                            return true;
                    }
                    else
                        break;
                }
            }
        }

        return reVal;
    }

    /// <summary>
    /// The board is stuck only if a dry run in each of the four directions finds no possible step.
    /// The dry runs change no tiles or counters.
    /// </summary>
    bool CheckGameEnd()
    {
        // Returns as soon as any direction can move, so usually only the first dry run is needed.
        if (MoveLeft(false) == true)
            return false;
        if (MoveRight(false) == true)
            return false;
        if (MoveUp(false) == true)
            return false;
        if (MoveDown(false) == true)
            return false;

        return true;
    }

    /// <summary>
    /// Refreshes the progress UI, then tests the counter for this mission type against its target.
    /// TimeAttack, Survival and any other type never return true here; Infinite stages finish
    /// through the game-end path instead.
    /// </summary>
    bool CheckMissionComplete()
    {
        // Runs before the test so the progress label is current whether or not the mission is
        // complete.
        UpdateEndCondition();

        switch (m_StageData.EndConditionMainType)
        {
            case (int)eClearType.Score: //점수 달성
                {
                    if (m_CurrentScore >= m_StageData.EndConditionSub1)
                        return true;
                }
                break;
            case (int)eClearType.Building: //건물 생성
                {
                    // Building missions compare the merge count with EndConditionSub2, because
                    // Sub1 holds the required level.
                    if (m_CurrentBuildingCount >= m_StageData.EndConditionSub2)
                        return true;
                }
                break;
            case (int)eClearType.Turn: //턴 제한
                {
                    if (m_CurrentTurn >= m_StageData.EndConditionSub1)
                        return true;
                }
                break;
            case (int)eClearType.Ninja: //닌자 제거
                {
                    if (m_NinjaKillCount >= m_StageData.EndConditionSub1)
                        return true;
                }
                break;
            case (int)eClearType.Wall: //벽 제거
                {
                    if (m_DestroyWallCount >= m_StageData.EndConditionSub1)
                        return true;
                }
                break;
        }

        // A counter still below its target, or a mission type with no case, ends here.
        return false;
    }

    //움직임 당 한 개 Tile 생성
    void CreateTile()
    {
        // Empty Kind of Tiles.
        var Location = new List<TileLoc>(); 

        // Spawns one tile per turn. It collects all empty cells, picks one at random, and fills it
        // either with the stage's fixed tile on its cooldown turns or with a candidate tile drawn
        // by weight. On a full board nothing spawns.
        for (int x = 0; x < m_StageData.TileSize; x++)
        {
            for (int y = 0; y < m_StageData.TileSize; y++)
            {
                if (m_TileArr[x, y].GetComponent<TileScript>().IsEmpty() == true)
                    Location.Add( new TileLoc(x, y) );
            }
        }

        // A full board spawns nothing, and the game-end check on the next stuck swipe decides what
        // happens.
        if (Location.Count != 0)
        {
            // The integer overload of Random.Range excludes its upper bound, so the index is
            // always between 0 and Count - 1.
            TileLoc SelectLocation = Location[Random.Range( 0, Location.Count )];

            // The && short-circuits, so the modulus is only computed on stages whose fixed tile
            // type is nonzero. With a cooldown of 5, the fixed tile appears on turns 5, 10, 15 and
            // so on.
            if (m_StageData.FixedTile.TileType != 0 && // 고정타일 없는 스테이지
                m_CurrentTurn % m_StageData.FixedTileCoolTime == 0)
            {
                // 고정 타일 생성
                m_TileArr[SelectLocation.x, SelectLocation.y].GetComponent<TileScript>().InitTile(m_StageData.FixedTile, SelectLocation.x, SelectLocation.y);

                                // 타일의 생존 시간 Text 표시를 위해.             
                if( m_StageData.FixedTile.TileType == (int)eTileType.Trap )
                {
                    Img_TrapLife.SetActive(true);
                    Text_TrapLife.GetComponent<Text>().text = m_TileArr[SelectLocation.x, SelectLocation.y].GetComponent<TileScript>().GetTrapLife().ToString();
                }
            }
            else
            {
                //생성비
                int RandomNumber = Random.Range(0, 10000);
                // RandomNumber is 0 to 9999, and the first candidate whose ratio is at least that
                // number wins, so the ratios act as ascending cumulative thresholds. With ratios
                // {6999, 9999}, the first candidate spawns 70% of the time and the second 30%.
                for (int i = 0; i < m_StageData.TileCandidateCount; i++)
                {
                    // If no ratio reaches RandomNumber, no candidate is placed and the chosen cell
                    // stays empty this turn.
                    if (RandomNumber <= m_StageData.CandidateTileRatioArr[i])
                    {
                        m_TileArr[SelectLocation.x, SelectLocation.y].GetComponent<TileScript>().InitTile(m_StageData.CandidateTileArr[i], SelectLocation.x, SelectLocation.y);
                        break;
                    }
                }
            }
        }
    }

    // 빌딩 생성 트랩 혹은 부서진 폐허 빌딩 삭제
    void CheckTileLifeTime()
    {
        // 트랩 혹은 부서진 폐허 타입의 수명을 검사하고 수명이 끝났으면 빌딩타입은 건물로, 폐허타입은 사라진다.
        for (int x = 0; x < m_StageData.TileSize; x++)
            for (int y = 0; y < m_StageData.TileSize; y++)
                if (m_TileArr[x, y].GetComponent<TileScript>().GetTileData().TileType == (int)eTileType.Trap)
                {
                    // Runs once per successful swipe. Every trap tile has its lifetime lowered,
                    // and a trap that expires plays a sound, hides the trap-life label and, if it
                    // held a ninja, credits a kill.
                    bool isNinja = false;
                    if( m_TileArr[x, y].GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Ninja )
                        isNinja = true;
                                        
                    // Whether the tile held a ninja is read before DecreaseLifeTime, so the kill
                    // is credited based on what the tile held before its lifetime ran out.
                    if (m_TileArr[x, y].GetComponent<TileScript>().DecreaseLifeTime() == true)
                    {
                        PlaySnd((int)eSoundClipIndex.eSoundClipIndex_DestroyMine);
                        // There is only one trap-life label, so any expiring trap hides it even if
                        // other traps remain. The else branch shows the remaining life of the trap
                        // scanned.
                        Img_TrapLife.SetActive(false);

                        if( isNinja == true )
                            m_NinjaKillCount++;
                    }
                    else
                        Text_TrapLife.GetComponent<Text>().text = m_TileArr[x,y].GetComponent<TileScript>().GetTrapLife().ToString();
                }
    }

    /// <summary>
    /// Calls ResetStatus on every tile after a turn or item use. The IsChanged and GetMoveCount
    /// checks in CombineBuilding depend on that per-turn tile status.
    /// </summary>
    void ResetChanged()
    {
        // 움직임을 초기화 시킨다
        for (int x = 0; x < m_StageData.TileSize; x++)
            for (int y = 0; y < m_StageData.TileSize; y++)
                m_TileArr[x, y].GetComponent<TileScript>().ResetStatus();
    }
    
    /// <summary>
    /// Restores the newest board snapshot for one Undo item. With no items it opens the purchase
    /// popup instead. With items but an empty log it only plays the sound and consumes nothing.
    /// </summary>
    public void UseUndo()
    {
        int UndoCount = UserInfoManager.GetInstance().GetUserInfo().NumofItem[(int)eItemCount.eItemCount_Undo];

        if (UndoCount > 0)
        {
            PlaySnd((int)eSoundClipIndex.eSoundClipIndex_UseUndo);

            // Items are consumed only when there is a step to undo.
            if ( m_TileLogList.Count > 0 )
            {
                // Steps the turn back to match the restored board. The trap-life label is hidden
                // and then shown again only if the restored board has a trap.
                m_CurrentTurn--;
                Img_TrapLife.SetActive(false);

                for (int x = 0; x < m_StageData.TileSize; x++)
                    for (int y = 0; y < m_StageData.TileSize; y++)
                    { 
                        // Applies the stored type and level to each cell from the last snapshot.
                        // Item uses push to the same log, so an undo after Demolition reverts the
                        // Demolition.
                        m_TileArr[x, y] .GetComponent<TileScript>().UndoBuilding(  m_TileLogList[m_TileLogList.Count - 1][x, y]);

                        // 타일의 생존 시간 Text 표시를 위해.             
                        if( m_TileArr[x, y].GetComponent<TileScript>().GetTileData().TileType == (int)eTileType.Trap )
                        {
                            Img_TrapLife.SetActive(true);
                            Text_TrapLife.GetComponent<Text>().text = m_TileArr[x,y].GetComponent<TileScript>().GetTrapLife().ToString();
                        }
                    }

                // Removes the snapshot just applied, so repeated undos walk further back one step
                // at a time.
                m_TileLogList.RemoveAt(m_TileLogList.Count - 1);

                // Decrements and saves the stored Undo count immediately, so the change persists
                // even if the stage is abandoned.
                UserInfoManager.GetInstance().SetNumofItem((int)eItemCount.eItemCount_Undo, (UndoCount - 1));
                UserInfoManager.GetInstance().Save();

                m_InGameItemUse[(int)eItemCount.eItemCount_Undo]++;

                // Recomputes the score and refreshes the item, coin, score, turn and progress
                // labels for the restored board, and clears per-turn tile status.
                CalcScore();
                InitUI();
                ResetChanged();
                UpdateEndCondition();
            }
        }
        else
        {
            //팝업 보여줌.
            PlaySnd((int)eSoundClipIndex.eSoundClipIndex_Btn);
            // With no items left, the purchase popup opens, initialized for Undo.
            BuyItemPanel.SetActive(true);
            BuyItemPanel.transform.FindChild("Panel").GetComponent<BuyIngameItem>().Init((int)eItemCount.eItemCount_Undo);
        }
    }

    /// <summary>
    /// Redevelopment. Each stage range sets a protected level (NumNotChange). The item is used only
    /// when the board has at least one Building above that level and at least one at or below it,
    /// and then Earthquake(NumNotChange) runs on every tile.
    /// </summary>
    public void UseRedevelopment()
    {
        int RedevelopmentCount = UserInfoManager.GetInstance().GetUserInfo().NumofItem[(int)eItemCount.eItemCount_Redevelopment];

        if ( RedevelopmentCount > 0 )
        {
            int NumNotChange = 0;
            
            // Protected level by stage: up to 32 gives 2, up to 64 gives 3, up to 128 gives 4, the
            // three listed tutorial indices give 2, and everything else gives 5. For example,
            // stage 40 gets 3.
            if ( m_StageData.Index <= 32 ) NumNotChange = 2;
            else if ( m_StageData.Index <= 64 ) NumNotChange = 3;
            else if ( m_StageData.Index <= 128 ) NumNotChange = 4;
            else if( m_StageData.Index == 10001 || m_StageData.Index == 10002 || m_StageData.Index == 201 ) // Tutorial
                NumNotChange = 2;
            else NumNotChange = 5;

            // With stage 40 (level 3) and buildings at levels 2, 2 and 5, IsPossible is true and
            // NumChange is 2, so the item runs. If every building were at level 4 or more,
            // NumChange would be 0 and only the button sound would play.
            bool IsPossible = false;
            int NumChange = 0;

            //2 이하는 건드리지 않고 3 이상은 2업시킴
            for (int x = 0; x < m_StageData.TileSize; x++)
            {
                for (int y = 0; y < m_StageData.TileSize; y++)
                {
                    // 건드리는 Level
                    if (m_TileArr[x, y].GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Building)
                        if (m_TileArr[x, y].GetComponent<TileScript>().GetTileData().BuildingLevel > NumNotChange)
                            IsPossible = true;

                    // 건드리는 Lv2 ~ 3 까지 Level
                    if (m_TileArr[x, y].GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Building)
                        if (m_TileArr[x, y].GetComponent<TileScript>().GetTileData().BuildingLevel <= NumNotChange)
                            NumChange++;
                }
            }

            // When the item can't apply, nothing is consumed and no snapshot is logged.
            if (IsPossible == false || NumChange == 0)
            {
                PlaySnd((int)eSoundClipIndex.eSoundClipIndex_Btn);
                return;
            }
            
            // The snapshot is taken before Earthquake and pushed after it, so Undo restores the
            // board as it was before the item.
            LogPrevTileData();

            PlaySnd((int)eSoundClipIndex.eSoundClipIndex_UseReDevelopment);
            Effect_Redevelopment.GetComponent<ParticleSystem>().Play();

            // Earthquake is given the protected level and applied to every tile.
            for (int x = 0; x < m_StageData.TileSize; x++)
                for (int y = 0; y < m_StageData.TileSize; y++)
                    m_TileArr[x, y].GetComponent<TileScript>().Earthquake( NumNotChange );

            // The turn counter is not advanced and no tile is spawned, so using an item doesn't
            // cost a turn.
            m_TileLogList.Add(m_PrevTileData);

            UserInfoManager.GetInstance().SetNumofItem((int)eItemCount.eItemCount_Redevelopment, (RedevelopmentCount - 1));
            UserInfoManager.GetInstance().Save();

            m_InGameItemUse[(int)eItemCount.eItemCount_Redevelopment]++;


            InitUI();
            ResetChanged();
        }
        else
        {
            //팝업 보여줌.
            PlaySnd((int)eSoundClipIndex.eSoundClipIndex_Btn);
            BuyItemPanel.SetActive(true);
            BuyItemPanel.transform.FindChild("Panel").GetComponent<BuyIngameItem>().Init((int)eItemCount.eItemCount_Redevelopment);
        }
    }

    /// <summary>
    /// Demolition applies Thunderbolt to every tile when the board holds at least one Ninja, Bomb
    /// or Wall. Ninjas and walls that Thunderbolt reports as removed count toward their missions,
    /// and the mission is checked right after.
    /// </summary>
    public void UseDemolition()
    {
        int DemolitionCount = UserInfoManager.GetInstance().GetUserInfo().NumofItem[(int)eItemCount.eItemCount_Demolition];

        if (DemolitionCount > 0)
        {
            // Without any ninja, bomb or wall, the item isn't used and nothing is consumed.
            bool IsPossible = false;

            for (int x = 0; x < m_StageData.TileSize; x++)
                for (int y = 0; y < m_StageData.TileSize; y++)
                    if ( m_TileArr[x, y].GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Ninja ||
                         m_TileArr[x, y].GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Bomb ||
                         m_TileArr[x, y].GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Wall )
                        IsPossible = true;

            // Return if there is no ninja, bomb or wall
            if (IsPossible == false)
            {
                PlaySnd((int)eSoundClipIndex.eSoundClipIndex_Btn);
                return;
            }

            // UseDemolition Sound
            PlaySnd((int)eSoundClipIndex.eSoundClipIndex_UseDemolition);
            Effect_UseDemolition.GetComponent<ParticleSystem>().Play();

            // Snapshot before any tile changes, so Undo can revert the whole Demolition.
            LogPrevTileData();

            for (int x = 0; x < m_StageData.TileSize; x++)
                for (int y = 0; y < m_StageData.TileSize; y++)
                {
                    // The type is recorded before Thunderbolt runs, so credit depends on what the
                    // cell held before the strike. Bombs are cleared without counting toward any
                    // mission.
                    int BuildingType = 0;
                    if( m_TileArr[x, y].GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Ninja )
                        BuildingType = (int)eBuildingType.Ninja;
                    else if( m_TileArr[x, y].GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Wall )
                        BuildingType = (int)eBuildingType.Wall;

                    // A true result from Thunderbolt marks a removal, which is credited to the
                    // ninja or wall counter according to the recorded type.
                    if( m_TileArr[x, y].GetComponent<TileScript>().Thunderbolt() == true )
                    {
                        if( BuildingType == (int)eBuildingType.Ninja )
                            m_NinjaKillCount++;
                        else if( BuildingType == (int)eBuildingType.Wall )
                            m_DestroyWallCount++;
                    }
                }

            // Pushed after the strike, giving Undo a step that restores the pre-Demolition board.
            m_TileLogList.Add(m_PrevTileData);
            
            UserInfoManager.GetInstance().SetNumofItem((int)eItemCount.eItemCount_Demolition, (DemolitionCount - 1));
            UserInfoManager.GetInstance().Save();

            m_InGameItemUse[(int)eItemCount.eItemCount_Demolition]++;


            InitUI();
            ResetChanged();
            
            UpdateEndCondition();

            // The extra kills or broken walls can finish a Ninja or Wall mission without a swipe,
            // so completion is checked here too.
            if (CheckMissionComplete() == true)
                StartMissionCompleteProcess();
        }
        else
        {
            //팝업 보여줌.
            PlaySnd((int)eSoundClipIndex.eSoundClipIndex_Btn);
            // With no items left, the purchase popup opens, initialized for Demolition.
            BuyItemPanel.SetActive(true);
            BuyItemPanel.transform.FindChild("Panel").GetComponent<BuyIngameItem>().Init((int)eItemCount.eItemCount_Demolition);
        }
    }

    /// <summary>
    /// Swaps type and level between two tiles through BuildingTypeChange. Either tile being a Ruin
    /// cancels the swap.
    /// </summary>
    void ChangeBlock(GameObject targetObj1, GameObject targetObj2)
    {
        if (targetObj1.GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Ruin || targetObj2.GetComponent<TileScript>().GetTileData().BuildingType == (int)eBuildingType.Ruin)
            return; //폐허 타입이면 바뀌지 않음.

        TileData tempData = targetObj1.GetComponent<TileScript>().GetTileData();
        targetObj1.GetComponent<TileScript>().BuildingTypeChange(targetObj2.GetComponent<TileScript>().GetTileData().BuildingType, targetObj2.GetComponent<TileScript>().GetTileData().BuildingLevel);
        targetObj2.GetComponent<TileScript>().BuildingTypeChange(tempData.BuildingType, tempData.BuildingLevel);
    }
    
    /// <summary>
    /// Opens the pause panel unless it, or any of the purchase, shop, guide, mission-goal,
    /// ad-reward or building panels, is already showing, or an ad is playing. This keeps Escape and
    /// app backgrounding from stacking panels.
    /// </summary>
    public void OnPause()
    {
        if (PausePanel != null && PausePanel.activeSelf)
            return;
        if (BuyItemPanel != null && BuyItemPanel.activeSelf)
            return;
        if (ShopPanel != null && ShopPanel.activeSelf)
            return;
        if (GuidePanel != null && GuidePanel.activeSelf)
            return;
        if (MissionGoal != null && MissionGoal.activeSelf)
            return;
        if (ReceiveAdItemPanel != null && ReceiveAdItemPanel.activeSelf)
            return;
        if (BuildingPanel != null && BuildingPanel.activeSelf)
            return;
        // Also refuses while AdsManager reports an ad on screen.
        if (AdsManager.GetInstance().GetIsShowingAds())
            return;

        PlaySnd((int)eSoundClipIndex.eSoundClipIndex_Btn);
        PausePanel.SetActive(true);
    }

    public void OnOpenShop()
    {
        ShopPanel.SetActive(true);
        // Subscribes to the static Shop.ActionClosed event, and OnShopClosed removes the
        // subscription when the shop closes.
        Shop.ActionClosed += OnShopClosed;              
    }

    /// <summary>
    /// Hides the stuck-board prompt. m_IsGameEnd stays set, so the next stuck swipe still ends the
    /// stage.
    /// </summary>
    public void CloseGameEndPanel()
    {
        GameEndPanel.SetActive(false);
    }

    /// <summary>
    /// Shows the stage's guide pages when it has any, subscribing OnGuidPanelClosed to the static
    /// close event, and then shows the banner ad in every case.
    /// </summary>
    public void SetIsViewGoal()
    {
        // 스테이지 팝펀
        if( m_StageData.TutorialPageCount > 0 )
        {
            // 튜토리얼 팝펀
            GuidePanel.GetComponent<GuideController>().Init( m_StageData.Index );
            GuidePanel.SetActive(true);

            // Must be paired with OnGuidPanelClosed removing the handler, because the event is
            // static and would otherwise keep a reference to this component.
            GuideController.ActionClosed += OnGuidPanelClosed;                
        }

        AdsManager.GetInstance().ShowBannerAds();       
    }

    /// <summary>
    /// Removes the handler added in OnOpenShop.
    /// </summary>
    public void OnShopClosed()
    {
        // C# 에서 탈퇴하기만 하면 된다. 서브루틴을 만들어줄 필요도 없다. 
        Shop.ActionClosed -= OnShopClosed;
    }

    public void OnOpenGuidePanel()
    {
        PlaySnd((int)eSoundClipIndex.eSoundClipIndex_Btn);

        GuidePanel.SetActive(true);
        // Opens the general guide with fixed arguments, independent of the current stage index.
        GuidePanel.GetComponent<GuideController>().Init( 1, 16, false );
    }

    /// <summary>
    /// Viewing the building panel counts as seeing the new levels, so the red dot is hidden.
    /// </summary>
    public void OnOpenBuildingPanel()
    {
        // 신규 빌딩 Red Dot 지우기
        Img_NewBuildingRedDot.SetActive(false);
        BuildingPanel.SetActive(true);
    }

    /// <summary>
    /// Removes the handler added in SetIsViewGoal.
    /// </summary>
    public void OnGuidPanelClosed()
    {
        GuideController.ActionClosed -= OnGuidPanelClosed;
    }

    /// <summary>
    /// Stops the ad jingle and returns the ad object to its idle animation before anything else.
    /// The reward video plays only if one is ready, with InGameAdReward as its callback.
    /// </summary>
    public void OnInGameAdClick()
    {
        InGameAdAudio.Stop();
        Obj_InGameAd.GetComponent<Animator>().PlayInFixedTime( "InGameAd_Idle" );

        if (AdsManager.GetInstance().IsReadyRewardVideoAds())
            AdsManager.GetInstance().ShowRewardAds(InGameAdReward);
    }

    /// <summary>
    /// Dismisses the ad offer without watching: stops the jingle and returns the object to idle.
    /// </summary>
    public void OnInGameAdEnd()
    {
        InGameAdAudio.Stop();
        Obj_InGameAd.GetComponent<Animator>().PlayInFixedTime( "InGameAd_Idle" );
    }

    /// <summary>
    /// Grants a random reward after a watched ad. The integer Random.Range excludes its upper
    /// bound, so ItemNumber runs from 1 to the Coin value and ItemCount from 2 to 4.
    /// </summary>
    void InGameAdReward()
    {
        int ItemNumber =  Random.Range(1, (int)eItemCount.eItemCount_Coin + 1); 
        int ItemCount = Random.Range(2, 5);
        Debug.Log ("InGameAdReward()" + ItemNumber.ToString() + ", " + ItemCount.ToString());
        
        ReceiveAdItemPanel.SetActive(true);
        ReceiveAdItem getItemPanel = ReceiveAdItemPanel.GetComponent<ReceiveAdItem>();

        // Coins are multiplied by 100, so ItemCount 3 gives 300 coins. Any other ItemNumber adds
        // ItemCount to that item's NumofItem entry.
        if (ItemNumber == (int)eItemCount.eItemCount_Coin)   // Coin Special bonus
        {
            UserInfoManager.GetInstance().SetNumofCoin(UserInfoManager.GetInstance().GetUserInfo().NumofCoin + ItemCount * 100);
            getItemPanel.Init(ItemNumber, ItemCount * 100);
        }
        else
        {
            UserInfoManager.GetInstance().SetNumofItem(ItemNumber, UserInfoManager.GetInstance().GetUserInfo().NumofItem[ItemNumber] + ItemCount);
            getItemPanel.Init(ItemNumber, ItemCount);
        }

        // Saves at once, then refreshes the item and coin labels. The dummy type passed to
        // UpdateItemCount keeps this free reward out of the purchase statistics.
        UserInfoManager.GetInstance().Save();

        // 인게임 아이템 갯수 갱신.
        UpdateItemCount ( (int)eItemCount.eItemCount_Dummy );
        UpdateCoin( );

        // Counts granted rewards for the ingame_adreward analytics in SetGameResult.
        m_InGameAdClickCount++;
    }

    /// <summary>
    /// Called after every successful swipe that doesn't finish the mission. It offers an ad once
    /// three minutes have passed or the turn threshold is reached. The timers only move forward
    /// when a video is ready, so an unready ad is retried on the next turn.
    /// </summary>
    void CheckInGameAd()
    {
        // Either condition is enough. For example, if an offer shows at turn 150, the next is due
        // at turn 350 or three minutes later, whichever comes first.
        if (InGameAdTime < System.DateTime.Now || m_CurrentTurn >= InGameAdTurn)
        {
            if (AdsManager.GetInstance().IsReadyRewardVideoAds())
            {
                InGameAdTime = System.DateTime.Now.AddMinutes(3);// 3분
                // Rearms both triggers from now, then slides the ad object in and plays the jingle
                // if effect sound is on.
                InGameAdTurn = m_CurrentTurn + 200;

                Obj_InGameAd.GetComponent<Animator>().PlayInFixedTime( "InGameAd_Move" );

                if (UserInfoManager.GetInstance().GetUserInfo().IsEffectSoundOn)
                    InGameAdAudio.Play();
            }
        }
    }

    // User Input Process for Mobile
    bool CheckSwipe(Vector2 downPos, Vector2 currentPos)
    {
        // Once a swipe has fired for this touch, further movement is ignored until the next press
        // resets swiped.
        if (swiped)
            return false;

        // Compares straight-line distance from the press point with minSwipeDist. A slow drag
        // fires as soon as it crosses the threshold, not when the finger lifts.
        if ((currentPos - downPos).magnitude >= minSwipeDist)
            return true;

        return false;
    }

    /// <summary>
    /// Reads only the first touch and ignores touches over UI elements. The press position is
    /// recorded on Began, a move fires on the first Moved event past the threshold, and Ended
    /// blocks any more for that touch.
    /// </summary>
    void ProcessInputForMobile()
    {
        // With multiple fingers down, only touch index 0 is considered.
        if (Input.touches.Length > 0)
        {
            var t = Input.GetTouch(0);

            // Pointer id 0 checks the first finger against the EventSystem, so taps on buttons
            // don't also count as swipes.
            if (EventSystem.current.IsPointerOverGameObject(0) == false)
            {
                // A new touch records its start point and re-arms swiping.
                if (t.phase == TouchPhase.Began)
                {
                    touchDownPos = new Vector2(t.position.x, t.position.y);
                    swiped = false;
                }
                else if (t.phase == TouchPhase.Moved)
                {
                    // Stationary frames fall through every branch. Only Moved frames test the
                    // distance.
                    var p = new Vector2(t.position.x, t.position.y);
                    if (CheckSwipe(touchDownPos, p))
                    {
                        swiped = true;
                        // The direction is normalized before UserInputProcess, which only checks
                        // the signs of its components to choose a direction.
                        UserInputProcess((p - touchDownPos).normalized);
                    }
                }
                else if (t.phase == TouchPhase.Ended)
                {
                    // Releasing without crossing the threshold produces no move, and the latch
                    // blocks stray Moved events until the next Began.
                    swiped = true;
                }
            }
        }
    }

    // User Input Process for PC
    void ProcessInputForPC()
    {
        // Mouse version of the touch handling. Pointer id -1 is the left mouse button in the
        // EventSystem, so clicks on UI are ignored. A press records the start point, a drag past
        // minSwipeDist fires one move, and release ends the gesture.
        if (EventSystem.current.IsPointerOverGameObject(-1) == false)
        {
            if (Input.GetMouseButtonDown(0))
            {
                touchDownPos.x = Input.mousePosition.x;
                touchDownPos.y = Input.mousePosition.y;
                swiped = false;
            }
            else if (Input.GetMouseButton(0))
            {
                var p = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                if (CheckSwipe(touchDownPos, p))
                {
                    swiped = true;
                    UserInputProcess((p - touchDownPos).normalized);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                swiped = true;
            }
        }
    }

    /// <summary>
    /// Going to the background opens the pause panel through OnPause, which still refuses while
    /// another panel or an ad is open.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == true)
        {
            OnPause();

            Debug.Log("go to Background");
        }
        else
        {
            Debug.Log("go to Foreground");
        }
    }

    // 첫판 튜토리얼 (가상패드 생성과 편의성을 생각하여 구현)
    public void TutorialMoveInputRight()  { UserInputProcess(new Vector2(1f, 1f)); }
    /// <summary>
    /// Tutorial buttons call these to inject moves. Each vector falls into exactly one branch of
    /// UserInputProcess; for example, (-1, 1) has x &lt; 0 and y &gt; 0 and runs MoveUp. They
    /// bypass Update's tutorial gate, so they work while swipes are blocked.
    /// </summary>
    public void TutorialMoveInputUp()     { UserInputProcess(new Vector2(-1f, 1f)); }
    public void TutorialMoveInputLeft()   { UserInputProcess(new Vector2(-1f, -1f)); }
    public void TutorialMoveInputDown()   { UserInputProcess(new Vector2(1f, -1f)); }   
    /// <summary>
    /// Clearing the flag lets Update accept Escape and swipes again.
    /// </summary>
    public void EndTutorial()  { m_IsProcessingFirstStageTutorial = false; }

//  FieldInitRandomize
    void InitBg()
    {
        // Stage 1 always shows background child "4". Other stages show one of the children named
        // "1" to "5" at random.
        if( m_StageData.Index == 1 )
        {
            Obj_Bg.transform.Find("4").gameObject.SetActive(true);
        }
        else
        {
            // The integer Random.Range excludes 6, so it picks 1 to 5. Only the matching child is
            // activated; the others keep the state they have in the scene.
            int RandomNumber =  Random.Range(1, 6);
            for( int i = 1; i < 6; i++ )
            {
                GameObject BgObject = Obj_Bg.transform.Find(i.ToString()).gameObject;

                if( i == RandomNumber )
                    BgObject.SetActive(true);
            }
        }
    }
}
