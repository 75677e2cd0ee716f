// The rules the jobs rest on: board moves and obstacles, goals, items, loaders, saved data, results, reports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Rules : Base
{
	/// <summary>
	/// The progress count is wrapped in a color tag, so assertions match only the tail
	/// "n&lt;/color&gt; / total".
	/// </summary>
	static string Progress => Main.Text_ClearProgress.text;
	/// <summary>
	/// Alternating levels leave no equal neighbours, so a move on this board opens the game-end
	/// panel.
	/// </summary>
	static readonly string[] Stuck = { "B1 B2 B1 B2", "B2 B1 B2 B1", "B1 B2 B1 B2", "B2 B1 B2 B1" };

	[Fact]
	public void Merge_EqualLevelsOncePerMoveNotPastTheTop()
	{
		Play(3, "B1 B1 B2 .", "B20 B20 . .", "B3 B3 B3 B3", "B1 B2 B1 B2");
		Run(R);
		// Two B1 become one B2 but do not merge again with the B2 beside them in the same move.
		// B20 pairs stay apart because 20 is the top level. Four B3 become two B4. A row with no
		// equal neighbours is unchanged.
		Is("? ? B2 B2", "? ? B20 B20", "? ? B4 B4", "B1 B2 B1 B2");
		Assert.Equal("CurrentTurn : 1", Text("Text_CurrentTurn"));
	}

	[Fact]
	public void Ninja_PushedOutAtTheEdgeOnlyAndTwoMakeAGoldBarThatGrowsABuilding()
	{
		Play(15, ". . B1 N1", "B1 N1 B2 B3", ". . N1 N1", ". B2 G1 .");
		Run(R);
		// An edge ninja is pushed out, leaving B1. A ninja with neighbours on both sides stays.
		// Two ninjas make a gold bar, and a gold bar turns B2 into B3. Three of the four ninjas
		// are counted.
		Is("? ? ? B1", "B1 N1 B2 B3", "? ? ? G1", "? ? ? B3");
		Assert.EndsWith(">3</color> / 4", Progress);
	}

	[Fact]
	public void Watchtower_HitOnlyWithARunUpAndRuinsBlock()
	{
		Play(11, ". B1 . W2", "B1 . . W1", ". . B1 W1", "B1 R1 G1 B2");
		Run(R);
		// B1 with empty cells before the tower hits W2 down to W1. B1 right against W1 does
		// nothing. The ruin R1 stops B1 from moving. One tower is counted as gone.
		Is("? ? B1 W1", "? ? B1 ?", "? ? B1 W1", "B1 R1 ? B3");
		Assert.EndsWith(">1</color> / 4", Progress);
	}

	[Fact]
	public void Mine_ExplodesAfterThreeMovesTakingItsNinja()
	{
		Play(15, ". . . B1", ". . . .", "R1 . . .", "*N1 R1 . .");
		Run(L);
		// The mine's life drops from 3 to 2 after one move and reaches zero on the third, removing
		// the mine and its ninja from row 4.
		Assert.Equal("2", Main.Text_TrapLife.GetComponent<Text>().text);
		Run(R, L);
		Assert.False(Main.Img_TrapLife.activeSelf);
		Assert.DoesNotMatch("^[*N]", Grid().Split(" / ")[3]);
		Assert.EndsWith(">1</color> / 4", Progress);
	}

	[Theory]
	[InlineData(13, "40</color> / 40", "B6 . . . / . . . . / . . . . / B3 B3 . .")]
	[InlineData(14, "3</color> / 3", "B3 B3 . . / B3 B3 . . / . B3 G1 . / . . . .")]
	[InlineData(3, "30</color> / 30", ". . . . / . . . . / . . . . / B1 . . .")]
	[InlineData(15, "4</color> / 4", ". . N1 N1 / . . B1 N1 / . . B1 N1 / . . . .")]
	[InlineData(11, "4</color> / 4", "B1 . . W1 / B1 . . W1 / B1 . . W1 / B1 . . W1")]
	public void Goal_EachClearTypeCompletesTheMission(int stage, string progress, string board)
	{
		Play(stage, board.Split(" / "));
		// Stage 3's goal is 30 turns. Starting from 29, the one move below reaches 30 / 30.
		if (stage == 3) Set(Main, "m_CurrentTurn", 29);
		Run(R);
		Assert.EndsWith(progress, Progress);
		Assert.True(On("Obj_MissionComplete"));
		// A completed mission saves the next stage as current.
		Assert.Equal(stage + 1, Info.CurrentStageIndex);
	}

	[Fact]
	public void GameEnd_PanelFirstThenFailureKeepsProgress()
	{
		Play(13, Stuck);
		Run(R);
		Assert.True(On("GameEndPanel"));
		Run("tap Btn_Continue", R, "wait 1.5");
		Assert.True(On("Title_Fail"));
		// Failure gives 0 coins, keeps stage 13 current with no stars, and logs a failure event.
		Assert.Equal("0", Text("Text_Coin"));
		Assert.Equal(13, Info.CurrentStageIndex);
		Assert.Equal(0, Info.StageClearInfo[13]);
		Assert.Contains("Adbrix Retention : stage_Failed_13", Log.ToString());
	}

	[Fact]
	public void Undo_RestoresTheBoardAndTurnOnlyWithHistory()
	{
		Play(13, ". . . .", ". B2 . .", ". . . .", "B1 B1 . .");
		var before = Grid();
		Run(R, "tap Btn_Undo");
		Assert.Equal(before, Grid());
		Assert.Equal("CurrentTurn : 0", Text("Text_CurrentTurn"));
		// The second undo has no history and uses no stock. The default 3 less the first use
		// leaves 2 saved.
		Run("tap Btn_Undo");
		Users.Init();
		Assert.Equal(2, Info.NumofItem[1]);
	}

	[Fact]
	public void Demolition_WeakensObstaclesSparesRuinsAndCanCompleteTheGoal()
	{
		Play(11, "N1 G1 W2 R1", "W1 W1 W1 B1", ". . . .", ". . . .");
		Run("tap Btn_Demolition");
		// Demolition removes the ninja, the gold bar and W1 towers, brings W2 down to W1 and
		// spares ruins, so 3 of 4 towers are counted. The second tap finishes the goal. The third
		// uses no stock: 3 − 2 = 1.
		Is(". . W1 R1", ". . . B1", ". . . .", ". . . .");
		Assert.EndsWith(">3</color> / 4", Progress);
		Run("tap Btn_Demolition");
		Assert.True(On("Obj_MissionComplete"));
		Run("tap Btn_Demolition");
		Assert.Equal(1, Info.NumofItem[2]);
	}

	[Fact]
	public void Redevelopment_ClearsLowBuildingsAndCanBeUndone()
	{
		Play(13, "B1 B2 B3 R1", "N1 . . .", ". . . .", ". . . .");
		var before = Grid();
		Run("tap Btn_Redevelopment");
		// Only B1 and B2 are cleared. The second tap finds nothing to clear and uses no stock, so
		// 3 − 1 = 2. Undo restores the board from before the first tap.
		Is(". . B3 R1", "N1 . . .", ". . . .", ". . . .");
		Run("tap Btn_Redevelopment");
		Assert.Equal(2, Info.NumofItem[3]);
		Run("tap Btn_Undo");
		Assert.Equal(before, Grid());
	}

	[Fact]
	public void StageLoader_SplitsAtIndexBreaksAndFallsBackFromABadBundle()
	{
		ToMenu();
		var s = StageFileLoader.GetInstance();
		// The built-in data holds 108 normal stages, and infinite stage 10002 has end condition
		// type 7.
		Assert.Equal(108, s.GetStageCount(0));
		Assert.Equal(7, s.GetStageDataByStageIndex(10002, 1).EndConditionMainType);
		var path = XMLManager.PathForExternalFile("Assets/Donwloads/data.bundle");
		// Init must run after each write. Stages 1,2,3,1,2 split where the index restarts, giving
		// 3 normal and 2 infinite. Text that is not XML, or bytes that are not a zip, fall back to
		// the built-in 108 normal stages.
		foreach (var (bytes, normal, infinite) in new[] { (Zip(Stages(1, 2, 3, 1, 2)), 3, 2), (Zip("not xml"), 108, 2), (new byte[] { 1, 2, 3 }, 108, 2) })
		{
			File.WriteAllBytes(path, bytes);
			s.Init();
			Assert.Equal(normal, s.GetStageCount(0));
			Assert.Equal(infinite, s.GetStageCount(1));
		}
	}

	[Fact]
	public void Strings_EveryLanguageHasEveryStringTheGameReads()
	{
		var s = StringFileLoader.GetInstance();
		s.Init(1);
		// These are the string indices the game reads; each must be non-blank in all 16 languages.
		var ix = new[] { 1, 2, 11, 12, 14, 60, 62, 113, 121, 122, 300, 309 }.Concat(Enumerable.Range(21, 19)).Concat(Enumerable.Range(41, 18))
			.Concat(Enumerable.Range(64, 5)).Concat(Enumerable.Range(102, 6)).Concat(Enumerable.Range(201, 13)).Concat(Enumerable.Range(301, 4));
		for (int l = 1; l <= 16; l++)
			foreach (var i in ix) Assert.False(string.IsNullOrWhiteSpace(s.GetString(l, i)), "language " + l + " string " + i);
		// Strings 44 to 57 plus 121 and 122 make 16 entries, and all must differ.
		Assert.Equal(16, Enumerable.Range(44, 14).Append(121).Append(122).Select(i => s.GetString(i)).Distinct().Count());
		s.SetLanguageIndex(2);
		Assert.Equal(s.GetString(2, 1), s.GetString(1));
		Assert.NotEqual(s.GetString(1, 1), s.GetString(1));
	}

	[Fact]
	public void DailyBonus_ItemRewardAddsToStockOncePerDay()
	{
		Write(new UserInfo(0, 1, 0, 3, 3, 3, 1, true, true, DateTime.Now.AddDays(-1), 8, true, 1));
		ToMenu(m => { });
		Assert.Equal(8, Info.NumofItem[2]);
		Assert.True(G("Day2/Check").activeSelf);
		Assert.False(G("Day3/Check").activeSelf);
		// A relaunch on the same day shows no bonus panel and keeps the stock at 8.
		Player.Start();
		ToMenu(m => { });
		Assert.False(On("DailyBonusPanel"));
		Assert.Equal(8, Info.NumofItem[2]);
	}

	[Fact]
	public void UserData_NewPlayerDefaultsAndSaveLoadRoundTrip()
	{
		Users.Init();
		// A new player starts at stage 1 with 0 coins, language 1 and building level 1, holding 0,
		// 3, 3 and 3 items.
		Assert.Equal(new[] { 1, 0, 1, 1 }, new[] { Info.CurrentStageIndex, Info.NumofCoin, Info.SelectedLanguageIndex, Info.HighLevelBuilding });
		Assert.Equal(new[] { 0, 3, 3, 3 }, Info.NumofItem);
		Assert.True(Info.IsBGMSoundOn && Info.IsEffectSoundOn && !Info.IsConfirmTerms && Users.GetIsEnableDailyLogin());
		Users.SetNumofCoin(1234);
		Users.SetStageClearInfo(5, 2);
		Users.SetIsEffectSoundOn(false);
		Users.SetDailyLogin();
		Users.Save();
		Users.Init();
		Assert.Equal(1234, Info.NumofCoin);
		Assert.Equal(2, Info.StageClearInfo[5]);
		Assert.False(Info.IsEffectSoundOn);
		Assert.False(Users.GetIsEnableDailyLogin());
	}

	[Fact]
	public void Result_StarsByScoreKeptAtTheBestAcrossReplays()
	{
		Play(13, "B6 . . .", ". . . .", ". . . .", "B3 B3 . .");
		// Each round replaces the row under B6. An empty row gives a gauge of 0.33 and 1 star, B3
		// gives 1 and 3 stars, and B2 gives 0.66 while the saved stars stay at the best, 3. Main
		// is null once a result is shown, so later rounds replay first.
		foreach (var (row, fill, stars) in new[] { (". . . .", 0.33f, 1), ("B3 . . .", 1f, 3), ("B2 . . .", 0.66f, 3) })
		{
			if (Main == null) Run("tap Btn_Replay", "wait 2.5");
			Board("B6 . . .", row, ". . . .", "B3 B3 . .");
			Run(R, "touch", "wait 0.5", "touch");
			Assert.Equal(fill, Find("StarGauge").GetComponent<Image>().fillAmount);
			Assert.Equal(stars, Info.StageClearInfo[13]);
		}
		Assert.Equal(120, Info.NumofCoin);
		Assert.Equal(44, Info.HighScore);
		Run("tap Btn_MissionList");
		Assert.True(On("MenuCanvas"));
	}

	[Fact]
	public void Social_ReportsWhileSignedOutWaitForSignIn()
	{
		Play(50, "B5 B5 . .", "B5 B5 . .", "B5 B5 . .", ". . . .");
		// Reports made while signed out are held. Signing in through the achievements button sends
		// them, including the stage-50 achievement.
		Run("tap Btn_Pause", "tap Btn_Logout", "tap Btn_OptionConfirm", R, "touch", "wait 0.5", "tap Btn_MissionList");
		var p = PlayGamesPlatform.Instance;
		Assert.Empty(p.ReportedScores);
		Run("tap Btn_Achievements");
		Assert.Contains(new KeyValuePair<string, long>("LEADERBOARD_ID_STAGE_CLEAR", 50), p.ReportedScores);
		Assert.True(p.ReportedAchievements["ACHIEVEMENT_ID_STAGE_CLEAR_50"].completed);
		Assert.Contains("Play Games: achievements UI", Log.ToString());
	}

	[Fact]
	public void InGameAd_ComesAt200TurnsAndLeavesAfterItsPass()
	{
		Play(13, ". . . .", ". . . .", ". . . .", "B1 . . .");
		var ad = Find("Obj_InGameAd").GetComponent<Button>();
		Run(R);
		Assert.False(ad.interactable);
		// Turn 199 makes the next move turn 200, which enables the ad. It is disabled again 5
		// seconds later.
		Set(Main, "m_CurrentTurn", 199);
		Run(L);
		Assert.True(ad.interactable);
		Run("wait 5");
		Assert.False(ad.interactable);
	}
}
