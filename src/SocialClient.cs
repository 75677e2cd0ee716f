/*
 * Wraps Google Play Games sign-in, achievements and leaderboards behind Unity's Social API as a
 * persistent singleton. Reports made while signed out are queued. A UI request made while signed
 * out also starts sign-in. After authentication succeeds, the achievements load callback logs
 * them, replays the queued reports and opens any pending UI, which now go straight through because
 * IsLogin is true. Listeners learn the sign-in state from the static LoginResult event.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;

using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class SocialClient : Singleton<SocialClient>
{
    /// <summary>
    /// Static, so platform activation runs only once even if Init is called again.
    /// </summary>
    private static bool m_Init = false;
    /// <summary>
    /// Queued achievements: true means unlock at 100 percent, and false means reveal at 0 percent.
    /// </summary>
    private List<KeyValuePair<string, bool >> m_tempAchievemts = new List<KeyValuePair<string, bool>>();
    private List<KeyValuePair<string, long >> m_tempScore = new List<KeyValuePair<string, long>>();
    /// <summary>
    /// Name of the UI to open after sign-in; any other value means no UI is pending.
    /// </summary>
    private string m_tempOpeningUI = "none";

    /// <summary>
    /// Starts with an empty handler, so raising it needs no null check.
    /// </summary>
    public static event System.Action<bool> LoginResult = _ => { };

    public bool IsLogin { get { return Social.localUser.authenticated; } }

    public override void Init()
    {
        if (false == m_Init)
        {
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();
            m_Init = true;
        }

        Debug.Log("SocialClient::init");
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void Login()
    {
        Debug.Log("SocialClient::Login");
        if (false == IsLogin)
        {
            // AuthenticationResult receives the outcome; Login does nothing when already signed
            // in.
            Social.localUser.Authenticate(AuthenticationResult);
        }
    }

    public void Logout()
    {
        if (IsLogin)
        {
            Debug.Log("SocialClient::Logout");
            ((PlayGamesPlatform)Social.Active).SignOut();
            // Raises false so listeners update after an explicit sign-out.
            LoginResult(false);
        }
    }

    public void ReveralAchievement(string achievementID)
    {
        if (IsLogin)
        {            
            // Reporting 0 percent reveals a hidden achievement without adding progress.
            Social.ReportProgress(achievementID, 0.0f, (bool result) =>
            {
                if (result)
                {
                    Debug.Log("Successfully reveral achievement progress");
                }
                else
                {
                    Debug.Log("Failed to report achievement");
                }
            });
        }
        else
        {
            m_tempAchievemts.Add(new KeyValuePair<string, bool>(achievementID, false));
        }
    }

    public void ReportAchievement(string achievementID)
    {
        if (IsLogin)
        {
            // Reporting 100 percent unlocks the achievement.
            Social.ReportProgress(achievementID, 100.0f, (bool result) =>
            {
                if (result)
                {
                    Debug.Log("Successfully reported achievement progress");
                }
                else
                {
                    Debug.Log("Failed to report achievement");
                }
            });
        }
        else
        {
            m_tempAchievemts.Add(new KeyValuePair<string, bool>(achievementID, true));
        }
    }

    public void ReportScore(string readerboardID, long score)
    {
        if (IsLogin)
        {
            Social.ReportScore(score, readerboardID, (bool result) =>
            {
                if (result)
                {
                    Debug.Log("Successfully reported readerboard");
                }
                else
                {
                    Debug.Log("Failed to report readerboard");
                }
            });
        }
        else
        {
            // Duplicates are kept, and each one is reported when the queue is replayed.
            m_tempScore.Add(new KeyValuePair<string, long>(readerboardID, score));
        }
    }

    public void ShowAchievementsUI()
    {
        if (IsLogin)
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            // Remembered so that LoadedAchievementsResult opens this UI once sign-in finishes.
            m_tempOpeningUI = "ShowAchievementsUI";
            Login();
        }
    }

    public void ShowReaderBoardUI()
    {
        if (IsLogin)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            m_tempOpeningUI = "ShowReaderBoardUI";
            Login();
        }
    }

    void AuthenticationResult(bool success)
    {
        if (success)
        {
            // The queue is flushed in the load callback, not here, so LoginResult(true) can reach
            // listeners before queued reports are sent.
            Social.LoadAchievements(LoadedAchievementsResult);            
            Debug.Log("Authenticated, checking achievements");

            LoginResult(true);
        }
        else
        {
            Debug.Log("Failed to authenticate");      
            LoginResult(false);
        }
    }

    void LoadedAchievementsResult(IAchievement[] achievements)
    {
        if (achievements.Length == 0)
        {
            Debug.Log("Error: no achievements found");
        }
        else
        {
            Debug.Log("Got " + achievements.Length + " achievements");

            foreach (IAchievement achievement in achievements)
                Debug.Log(string.Format("Achievement {0} {1} {2} {3}\n",
                                            achievement.id,  
                                            achievement.percentCompleted, 
                                            achievement.completed, 
                                            achievement.lastReportedDate));
        }

        // The report methods post directly during the replay because the user is signed in by now.
        if(m_tempAchievemts.Count > 0)
        {
            foreach (var it in m_tempAchievemts)
            {
                if(it.Value)
                    ReportAchievement(it.Key);
                else
                    ReveralAchievement(it.Key);
            }

            m_tempAchievemts.Clear();
        }

        if (m_tempScore.Count > 0)
        {
            foreach (var it in m_tempScore)
            {
                ReportScore(it.Key, it.Value);                
            }

            m_tempScore.Clear();
        }

        // The match ignores case, and the reset to None below clears the pending UI either way.
        if(m_tempOpeningUI.Equals("ShowAchievementsUI", StringComparison.OrdinalIgnoreCase))
        {
            ShowAchievementsUI();
        }
        else if(m_tempOpeningUI.Equals("ShowReaderBoardUI", StringComparison.OrdinalIgnoreCase))
        {
            ShowReaderBoardUI();
        }

        m_tempOpeningUI = "None";
    }
}
