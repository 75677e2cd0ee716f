// One test per job of DESIGN §8, driven through the player's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class Jobs : Base
{
	/// <summary>
	/// Reads string i in whatever language the loader currently has selected, so these assertions
	/// still hold after J14 changes the language.
	/// </summary>
	static string S(int i) => StringFileLoader.GetInstance().GetString(i);
	/// <summary>
	/// Compares art by sprite name, taken from the Image on the object at the path, so a test can
	/// tell a highlighted panel or a scored star from a plain one without comparing pixels.
	/// </summary>
	static string Spr(string path) => G(path).GetComponent<Image>().sprite.name;
	/// <summary>
	/// Joins the AdUnitId of each shown AdView in AdView.All order, separated by commas; an empty
	/// string means no banner is up.
	/// </summary>
	static string Shown => string.Join(",", AdView.All.Where(v => v.IsShown).Select(v => v.AdUnitId));
	/// <summary>
	/// Four rows of four cells, where "." is an empty cell. In J06 one Run(R) leaves B6 and a
	/// single B4 on the board. That move scores 40, which is exactly stage 13's goal of 40.
	/// </summary>
	static readonly string[] Score40 = { "B6 . . .", ". . . .", ". . . .", "B3 B3 . ." };

	[Fact]
	public void J01_Launch_SplashThenStartScreenThenMenu()
	{
		// The splash must be checked before any wait. After 4.5 seconds the start screen's message
		// is string 113.
		Assert.True(On("Splash"));
		Run("wait 4.5");
		Assert.Equal(S(113), Text("Text_StartMsg"));
		ToMenu();
		Assert.True(On("MenuCanvas"));
		Assert.False(On("StartScene"));
	}

	[Fact]
	public void J02_StageDataUpdate_DownloadedBundleIsSavedAndUsed()
	{
		// The bundle is set before reaching the menu so that it is saved to the external path and
		// loaded in place of the built-in stages. Three stages in it give a count of 3, and the
		// list has no item "4".
		Bundle = Zip(Stages(1, 2, 3));
		ToMenu();
		Assert.True(File.Exists(XMLManager.PathForExternalFile("Assets/Donwloads/data.bundle")));
		Assert.Equal(3, StageFileLoader.GetInstance().GetStageCount());
		Assert.True(On("3"));
		Assert.False(On("4"));
	}

	[Fact]
	public void J03_Terms_BothChecksThenDailyBonus()
	{
		ToMenu(m => { });
		Assert.False(On("DailyBonusPanel"));
		// The two checks toggle, and the panel closes only once both are on at the same time.
		// Privacy on keeps the panel; privacy off with terms on keeps it; privacy on again closes
		// it and opens the daily bonus.
		Run("tap Btn_PrivacyConfirm");
		Assert.True(On("TermsConfrimPanel"));
		Run("tap Btn_PrivacyConfirm", "tap Btn_TermOfUseConfirm");
		Assert.True(On("TermsConfrimPanel"));
		Run("tap Btn_PrivacyConfirm");
		Assert.False(On("TermsConfrimPanel"));
		Assert.True(On("DailyBonusPanel"));
		// Reloading the saved data proves the terms flag was written out, not only held in memory.
		Users.Init();
		Assert.True(Info.IsConfirmTerms);
	}

	[Fact]
	public void J04_DailyBonus_RewardByLoginCountChecksSaved()
	{
		// The saved record carries a date one day back. The game shows day 4 checked with a reward
		// of 1000 coins and stores a login count of 4 once the reward is confirmed.
		Write(new UserInfo(0, 1, 0, 3, 3, 3, 1, true, true, DateTime.Now.AddDays(-1), 3, true, 1));
		ToMenu(m => { });
		Assert.Equal("x  1000", Text("Text_Count"));
		Assert.True(G("Day4/Check").activeSelf);
		Assert.False(G("Day5/Check").activeSelf);
		Run("tap Btn_BonusConfirm");
		Assert.False(On("DailyBonusPanel"));
		// Money text uses thousands separators, so 1000 coins read "1,000".
		Assert.Equal("1,000", Text("Text_Money"));
		Users.Init();
		Assert.Equal(1000, Info.NumofCoin);
		Assert.Equal(4, Info.DailyLoginNum);
	}

	[Fact]
	public void J05_StageList_StarsLockRewardHighlightAndRecycling()
	{
		// Current stage 3 with stage 1 cleared at 3 stars and stage 2 at 1 star. So stage 1's
		// third star is the scored sprite, stage 2's second star is plain, only the uncleared
		// current stage 3 shows its first-clear reward and highlighted panel, and stage 4 is
		// locked.
		ToMenu(m => { m.SetIsConfirmTerms(true); m.SetDailyLogin(); m.SetCurrentStageIndex(3); m.SetStageClearInfo(1, 3); m.SetStageClearInfo(2, 1); });
		Assert.Equal("UI/icon_star_score", Spr("1/Star3"));
		Assert.Equal("UI/icon_star", Spr("2/Star2"));
		Assert.False(G("2/FirstReward").GetComponent<Image>().enabled);
		Assert.True(G("3/FirstReward").GetComponent<Image>().enabled);
		Assert.Equal("UI/Stage_panel_01", Spr("3"));
		Assert.Equal("UI/icon_stage_03", Spr("3/Icon"));
		Assert.True(G("4/Lock").activeSelf);
		Assert.False(G("4").GetComponent<Button>().interactable);
		// List items are recycled. After this swipe the object named "1" shows stage 21 while "20"
		// still shows 20, so lookups by name do not follow stage numbers.
		Run("swipe 0 2000", "wait 0.5");
		Assert.Equal("21", Text("1/Number"));
		Assert.Equal("20", Text("20/Number"));
	}

	// Once stage 108 is cleared the current stage is 109: the list shows the last block and still ends at 108.
	[Fact]
	public void J05_StageList_EndsAtTheLastStageOnceAllAreCleared()
	{
		ToMenu(m => { m.SetIsConfirmTerms(true); m.SetDailyLogin(); m.SetCurrentStageIndex(109); });
		Assert.Equal("105 106 107 108", Listed());
		// A swipe one way cannot scroll past stage 108. The opposite swipe brings 101 to 104 in
		// ahead of the last block.
		Run("swipe 0 700");
		Assert.Equal("105 106 107 108", Listed());
		Run("swipe 0 -700");
		Assert.Equal("101 102 103 104 105 106 107 108", Listed());
	}

	/// <summary>
	/// Gathers the stage numbers shown by items "1" to "20" that are on, sorted ascending and
	/// space-joined, so the check does not depend on which recycled item holds which stage.
	/// </summary>
	static string Listed() => string.Join(" ", Enumerable.Range(1, 20).Where(i => On(i.ToString())).Select(i => int.Parse(Text(i + "/Number"))).OrderBy(n => n));

	[Fact]
	public void J06_PlayStage_GoalSwipeMergeCompleteResult()
	{
		ToMenu(m => { m.SetIsConfirmTerms(true); m.SetDailyLogin(); m.SetCurrentStageIndex(13); });
		// With current stage 13 the first list item is stage 13. The goal panel is gone 3 seconds
		// after the tap (0.5 + 2.5), before the board is replaced.
		Run("tap 1", "wait 0.5");
		Assert.Equal(S(205) + "  :  4 / 40", Text("Text_GoalDescript"));
		Run("wait 2.5");
		Assert.False(On("MissionGoal"));
		Board(Score40);
		Run(R);
		Is(". . . B6", ". . . .", ". . . .", ". . . B4");
		Assert.Equal("40", Text("Text_CurrentScore"));
		Assert.Equal("CurrentTurn : 1", Text("Text_CurrentTurn"));
		Assert.True(On("Obj_MissionComplete"));
		Run("touch", "wait 0.5");
		Assert.True(On("Title_Success"));
	}

	[Fact]
	public void J07_Result_SkipReviewAndNext()
	{
		// Stage 14's goal is 3 of something, met by this board in one move. The result shows 24
		// points, which is also the high score on a first clear, plus 40 coins and a star gauge of
		// 0.33.
		Play(14, "B3 B3 . .", "B3 B3 . .", "B3 B3 . .", ". . . .");
		Run(R, "touch", "wait 0.5", "touch");
		Assert.Equal("24 <size=25>pts</size>", Text("Text_Score"));
		Assert.Equal("24 <size=25>pts</size>", Text("Text_High"));
		Assert.Equal("40", Text("Text_Coin"));
		Assert.Equal(0.33f, Find("StarGauge").GetComponent<Image>().fillAmount);
		Run("tap Btn_ReviewOK");
		Assert.False(On("ReviewPanel"));
		// Confirming the review panel opens the store page; the test sees this only through the
		// logged OpenURL line.
		Assert.Contains("OpenURL https://play.google.com/store/apps/details", Log.ToString());
		Run("tap Btn_Next", "wait 0.5");
		Assert.False(On("Title_Success"));
		// Next loads stage 15 directly, and its clear-condition text embeds the stage number
		// between strings 202 and 208.
		Assert.Equal(S(202) + "15. " + S(208), Text("Text_ClearCondition"));
	}

	[Fact]
	public void J08_Progress_SavedAndShownAfterRelaunch()
	{
		Play(12, "B7 . . .", ". . . .", ". . . .", "B2 B2 . .");
		Run(R, "touch", "wait 0.5");
		Assert.Equal("x 500", Text("RewardInfo/Text_Count"));
		// Restarting the player is a relaunch. The values below must come from saved data: stage
		// 12 cleared at 3 stars, current stage 13, 540 coins, high score 68 and highest building
		// level 3.
		Player.Start();
		ToMenu(m => { });
		Assert.Equal(13, Info.CurrentStageIndex);
		Assert.Equal(3, Info.StageClearInfo[12]);
		Assert.Equal(540, Info.NumofCoin);
		Assert.Equal(68, Info.HighScore);
		Assert.Equal(3, Info.HighLevelBuilding);
		Assert.Equal("13", Text("1/Number"));
		Assert.Equal("UI/Stage_panel_01", Spr("1"));
	}

	[Fact]
	public void J09_Items_UseThenBuyThenShop()
	{
		Play(13, ". . . .", ". . . .", ". . . .", "B1 . . .");
		Run(R, "tap Btn_Undo");
		Is(". . . .", ". . . .", ". . . .", "B1 . . .");
		// Zero stock in items 1 and 2 with 1000 coins turns the next undo tap into a purchase
		// offer at 600. Buying gives 5 undos and leaves 400 coins (1000 − 600).
		Users.SetNumofItem(1, 0);
		Users.SetNumofItem(2, 0);
		Users.SetNumofCoin(1000);
		Run("tap Btn_Undo");
		Assert.Equal("600", Text("Text_Cost"));
		Run("tap Btn_BuyItem");
		Assert.Equal(5, Info.NumofItem[1]);
		Assert.Equal(400, Info.NumofCoin);
		Assert.Equal("5", Text("Btn_Undo/Text"));
		// With 400 coins the demolition item cannot be bought, so its stock stays 0 and the shop
		// opens instead.
		Run("tap Btn_Demolition", "tap Btn_BuyItem");
		Assert.Equal(0, Info.NumofItem[2]);
		Assert.True(On("ShopPanel"));
	}

	[Fact]
	public void J10_Shop_UnpaidPaidAndFreeCoins()
	{
		ToMenu();
		// Payments are refused at first, so buying pack 3 adds nothing. Once accepted, pack 3
		// gives 1000 coins and pack 7 another 200, saved as 1200.
		Run("tap Btn_Shop", "tap Btn_Buy 3");
		Assert.Equal(7, Find("ShopPanel").GetComponentsInChildren<PurchaseItem>().Length);
		Assert.Equal(0, Info.NumofCoin);
		UnityPurchasing.PaymentsAccepted = true;
		Run("tap Btn_Buy 3");
		Assert.Equal(1000, Info.NumofCoin);
		Run("tap Btn_Buy 7");
		Assert.Equal(1200, Info.NumofCoin);
		Assert.EndsWith(" 1,200", Text("ShopPanel/Text_Money"));
		Users.Init();
		Assert.Equal(1200, Info.NumofCoin);
	}

	[Fact]
	public void J11_InGameAd_ComesByAndRewardsOnTap()
	{
		Play(13, ". . . .", ". . . .", ". . . .", "B1 . . .");
		// A minimum timestamp makes the in-game ad due on the next move.
		Set(Main, "InGameAdTime", DateTime.MinValue);
		// Items count one each and coins count in hundreds. An item reward of x 2 raises the sum
		// by 2; a coin reward of x 300 raises it by 3, and 3 × 100 = 300 matches the second test.
		int before = Info.NumofItem.Sum() + Info.NumofCoin / 100;
		Run(R, "tap Obj_InGameAd");
		// Substring(2) drops the two-character prefix before the number.
		int n = int.Parse(Text("ReceiveAdItemPanel/Text_Count").Substring(2));
		int gain = Info.NumofItem.Sum() + Info.NumofCoin / 100 - before;
		Assert.True(gain == n || gain * 100 == n, gain + " for x " + n);
	}

	[Fact]
	public void J12_Ads_InterstitialBeforeStageAndBanners()
	{
		ToMenu();
		// Escape at the menu opens the quit dialog, which carries the extra native banner; a
		// second escape closes it and no banner remains.
		Run("key escape");
		Assert.Equal("YOUR_ADMOB_NATIVE_EXTRA_AD_UNIT_ID", Shown);
		Run("key escape");
		Assert.Equal("", Shown);
		Play(13, Score40);
		// An interstitial is logged before the stage starts. Then the stage banner shows, the
		// result screen swaps in its own banner, and the mission list shows none.
		Assert.Contains("HandleInterstitialOpened", Log.ToString());
		Assert.Equal("YOUR_ADMOB_NATIVE_AD_UNIT_ID", Shown);
		Run(R, "touch", "wait 0.5");
		Assert.Equal("YOUR_ADMOB_NATIVE_EXTRA_RESULT_AD_UNIT_ID", Shown);
		Run("tap Btn_MissionList");
		Assert.Equal("", Shown);
	}

	[Fact]
	public void J13_PauseAndOptions_SoundSignInLinksExit()
	{
		Play(13);
		Run("key escape");
		Assert.True(On("PausePanel"));
		// Turning BGM off and confirming closes the pause panel and saves the setting, as the
		// reload shows.
		Run("tap Toggle_BGM", "tap Btn_OptionConfirm");
		Assert.False(On("PausePanel"));
		Users.Init();
		Assert.False(Info.IsBGMSoundOn);
		Run("tap Btn_Pause", "tap Btn_Logout");
		Assert.False(PlayGamesPlatform.Instance.authenticated);
		// Signing in again brings back the logout button. The mail and terms buttons are checked
		// only through logged OpenURL lines.
		Run("tap Btn_Login", "tap Btn_CSMail", "tap Btn_TermOfUse");
		Assert.True(On("Btn_Logout"));
		Assert.Contains("OpenURL mailto:", Log.ToString());
		Assert.Contains("OpenURL http://www.policy.example", Log.ToString());
		// Exiting destroys the stage controller, so Main becomes null and the menu is on again.
		Run("tap Btn_Exit", "wait 0.1");
		Assert.Null(Main);
		Assert.True(On("MenuCanvas"));
	}

	[Fact]
	public void J14_Language_OpenScreensChangeAndSaved()
	{
		ToMenu();
		// The button named Language_1 selects language index 2, and both open screens switch at
		// once. The choice survives the relaunch.
		Run("tap Btn_Option", "tap Btn_Language", "tap Language_1", "tap Btn_LanguageConfirm");
		Assert.Equal(StringFileLoader.GetInstance().GetString(2, 1), Text("Text_StoryTitle"));
		Assert.Equal(StringFileLoader.GetInstance().GetString(2, 41), Text("Option/Text_Caption"));
		Player.Start();
		ToMenu(m => { });
		Assert.Equal(StringFileLoader.GetInstance().GetString(2, 1), Text("Text_StoryTitle"));
	}

	[Fact]
	public void J15_Guide_StoryPagesAndStageTutorial()
	{
		ToMenu();
		Run("tap Btn_Story");
		// The story guide has 16 pages, one indicator each.
		Assert.Equal(16, Find("Indicators").transform.childCount);
		Run("tap Btn_GuideNext");
		Assert.Equal(S(25), Text("Text_Guide"));
		Run("tap Btn_GuideClose");
		Assert.False(On("GuidePanel"));
		// Stage 2 opens its own guide page (string 26) without a close button. Escape then warns
		// that the guide is not finished, and the guide closes only after stepping on.
		Play(2);
		Assert.Equal(S(26), Text("Text_Guide"));
		Assert.False(On("Btn_GuideClose"));
		Run("key escape");
		Assert.True(On("NotYetEndPanel"));
		Run("tap Btn_NotYetEndOK", "tap Btn_GuideNext", "tap Btn_GuideClose");
		Assert.False(On("GuidePanel"));
	}

	[Fact]
	public void J16_FirstStageTutorial_FourSwipesThenClose()
	{
		Play(1);
		// Stage 1's tutorial counts none of its first moves as turns until this point: after one
		// move the turn is still 0. The next four moves bring it to 4.
		Run(L);
		Assert.True(On("Phase1"));
		Assert.Equal("CurrentTurn : 0", Text("Text_CurrentTurn"));
		Run(R, U, L, D);
		Assert.Equal("CurrentTurn : 4", Text("Text_CurrentTurn"));
		// Answering No keeps the tutorial, now at Phase5. Answering Yes closes it, and moves count
		// normally from then on, giving turn 5.
		Run("tap Btn_TutorialClose", "tap Btn_TutorialCloseNo");
		Assert.True(On("Phase5"));
		Run("tap Btn_TutorialClose", "tap Btn_TutorialCloseYes");
		Assert.False(On("FirstStageTutorial"));
		Board(". . . .", ". . . .", ". . . .", "B1 . . .");
		Run(R);
		Assert.Equal("CurrentTurn : 5", Text("Text_CurrentTurn"));
	}

	[Fact]
	public void J17_BuildingCollection_NewLevelMarkAndRedDot()
	{
		// Two B2 merge into B3, a new level, which lights the red dot. Opening the collection
		// clears the dot and empties the saved list of new levels.
		Play(13, ". . . .", ". . . .", ". . . .", "B2 B2 . .");
		Run(R);
		Assert.True(On("Img_NewBuildingRedDot"));
		Run("tap Btn_Building", "wait 0.1");
		Assert.False(On("Img_NewBuildingRedDot"));
		Assert.Equal("Sprite/LV_03_01", Spr("Lv3"));
		Assert.Equal("Sprite/LV_Unknown", Spr("Lv4"));
		Assert.True(G("Lv3/Image").activeSelf);
		Assert.False(G("Lv2/Image").activeSelf);
		Assert.Empty(Users.GetNewLevelBuildingIndex());
	}

	[Fact]
	public void J18_Social_SignInReportsAndScreens()
	{
		Play(13, Score40);
		Assert.True(PlayGamesPlatform.Instance.authenticated);
		Run(R);
		// Clearing stage 13 with 40 points reports both leaderboards while signed in.
		Assert.Contains(new KeyValuePair<string, long>("LEADERBOARD_ID_STAGE_CLEAR", 13), PlayGamesPlatform.Instance.ReportedScores);
		Assert.Contains(new KeyValuePair<string, long>("LEADERBOARD_ID_HIGH_SCORE", 40), PlayGamesPlatform.Instance.ReportedScores);
		Run("touch", "wait 0.5", "tap Btn_MissionList", "tap Btn_Achievements", "tap Btn_Leaderboard");
		Assert.Contains("Play Games: achievements UI", Log.ToString());
		Assert.Contains("LEADERBOARD_ID_STAGE_CLEAR best 13", Log.ToString());
	}

	[Fact]
	public void J19_Infinite_LockedThenClassicEndsInSuccessThenEdo()
	{
		ToMenu();
		// Infinite modes stay locked until stage 108 has a clear record. Setting one in saved data
		// is enough to open Classic.
		Run("tap Btn_Infinite");
		Assert.False(On("Btn_Classic"));
		Run("tap Btn_InfiniteClose");
		Users.SetStageClearInfo(108, 1);
		Run("tap Btn_Infinite", "tap Btn_Classic", "wait 2.5");
		Assert.Equal(S(212), Text("Text_ClearCondition"));
		// No two neighbours are equal, so the move ends the game. Continue then allows one more
		// move before the result.
		Board("B1 B2 B1 B2", "B2 B1 B2 B1", "B1 B2 B1 B2", "B2 B1 B2 B1");
		Run(R, "tap Btn_Continue", R, "touch", "wait 0.5");
		Assert.True(On("InfiniteStageBtn"));
		Assert.False(On("NormalStageBtn"));
		Run("tap Btn_MissionList", "tap Btn_Edo", "wait 2.5");
		Assert.Equal(S(213), Text("Text_ClearCondition"));
		// Infinite play leaves normal progress at the new player's stage 1.
		Assert.Equal(1, Info.CurrentStageIndex);
	}

	[Fact]
	public void J20_Quit_EscapeAtMenuOpensDialog()
	{
		ToMenu();
		Run("key escape");
		// Escape toggles the quit dialog, and confirming only sets the engine's quit request.
		Assert.Equal(S(58), Text("QuitPanel/Panel/Text_Caption"));
		Run("key escape");
		Assert.False(On("QuitPanel"));
		Run("key escape", "tap Btn_QuitConfirm");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void J21_AllClear_UnlocksEveryStageWithCoins()
	{
		ToMenu();
		// All-clear sets 100,000 coins, unlocks every listed stage and saves current stage 108.
		Run("tap Btn_AllClear");
		Assert.Equal("100,000", Text("Text_Money"));
		Assert.True(G("20").GetComponent<Button>().interactable);
		Users.Init();
		Assert.Equal(108, Info.CurrentStageIndex);
	}

	[Fact]
	public void J22_Analytics_FirebaseLoginAndAdbrixStageEvents()
	{
		Play(13, Score40);
		Run(R);
		var log = Log.ToString();
		Assert.Contains("Firebase: event login", log);
		// The first start and first clear of stage 13 are logged as Adbrix events named with the
		// stage number.
		Assert.Contains("Adbrix FirstTime : stagestart_13", log);
		Assert.Contains("Adbrix Retention : stage_first_clear_13", log);
	}

	[Fact]
	public void J23_RestorePurchases_NotSupportedHere()
	{
		ToMenu();
		Run("tap Btn_Shop", "tap Btn_Restore");
		Assert.Contains("RestorePurchases FAIL. Not supported on this platform", Log.ToString());
	}
}
