// The player does the engine's part: it builds each scene's objects in code, ticks the frames and
// turns typed commands into the input a person would give (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;

public static class Player
{
	/// <summary>
	/// Built once in Start and handed to the scene builders (Game, ShopPanel, GuidePanel), so those
	/// builders are only valid after Start has run.
	/// </summary>
	static GameObject tilePrefab, rowPrefab, indicatorPrefab;
	/// <summary>
	/// Content prints a fill amount only for images in this set; Start clears it, and a HashSet
	/// keeps an image from being listed twice.
	/// </summary>
	static readonly HashSet<Image> gauges = new HashSet<Image>();
	// Full-screen panels of the game scene: a touch on them doesn't reach the board.
	static readonly List<GameObject> covers = new List<GameObject>();
	/// <summary>
	/// Set by the quit command, or after any command that leaves Engine.QuitRequested set; Program
	/// stops reading input once it is true.
	/// </summary>
	public static bool Done;
	// When set, wait lets real time pass with the game time (a download needs it); the tests leave it off.
	public static bool RealTime;

	// Scene building helpers: an object, a text, an image, a button.
	static GameObject O(string n, GameObject p = null, bool on = true)
	{
		var g = new GameObject(n);
		if (p != null) g.transform.SetParent(p.transform);
		// An inactive object is skipped by Tap, Drag and Dump until some script switches it on.
		if (!on) g.SetActive(false);
		return g;
	}
	static Text T(string n, GameObject p) { return O(n, p).AddComponent<Text>(); }
	static Image I(string n, GameObject p, bool on = true) { return O(n, p, on).AddComponent<Image>(); }
	// A filled image whose fill amount show prints.
	static Image Gauge(string n, GameObject p)
	{
		var i = I(n, p);
		gauges.Add(i);
		return i;
	}
	// An image that shows a placeholder sprite named after it (marks and checks the scripts only switch on and off).
	static GameObject Mark(string n, GameObject p, bool on = true, string sprite = null)
	{
		var i = I(n, p, on);
		// The sprite is looked up under "UI/" plus the sprite argument, or the object's name when
		// that is null; for example, Mark("1", bg, false, "Bg_1") loads "UI/Bg_1".
		i.sprite = Resources.Load<Sprite>("UI/" + (sprite ?? n));
		return i.gameObject;
	}
	static Button Bt(GameObject g, UnityAction a)
	{
		var b = g.AddComponent<Button>();
		// Tap calls onClick.Invoke, so the listener added here is what a typed tap runs.
		b.onClick.AddListener(a);
		return b;
	}
	static Button B(string n, GameObject p, UnityAction a) { return Bt(O(n, p), a); }
	// A scroll view of the given height whose content is its child "Content".
	static ScrollRect Scroll(string n, GameObject p, float h = 0)
	{
		var s = O(n, p).AddComponent<ScrollRect>();
		((RectTransform)s.transform).sizeDelta = new Vector2(1080, h);
		s.content = (RectTransform)O("Content", s.gameObject).transform;
		return s;
	}
	// An animator whose first state ends after len seconds (calling cb on exit); idle names the state it goes to.
	static Animator Anim(GameObject g, bool idleFirst, string state, float len, string idle, params StateMachineBehaviour[] cb)
	{
		var a = g.AddComponent<Animator>();
		// The order of the AddState calls decides where the animator starts: with idleFirst the
		// idle state is added before the timed state, otherwise after it.
		if (idleFirst) a.AddState(idle);
		a.AddState(state, len, idle, cb);
		if (!idleFirst) a.AddState(idle);
		return a;
	}

	/// <summary>
	/// Resets Done, gauges, covers and the engine first, so a second Start begins with no objects
	/// from an earlier run. Prefabs and scene builders must be registered before the Entry scene
	/// loads, because the scene scripts and builders use them.
	/// </summary>
	public static void Start()
	{
		Done = false;
		gauges.Clear();
		covers.Clear();
		Engine.Reset();
		// Registers 5 * 20 = 100 building prefabs, one per type and level; t = 2, l = 7 gives
		// "Prefabs/Building_2_7".
		for (int t = 1; t <= 5; t++)
			for (int l = 1; l <= 20; l++)
			{
				var b = Engine.NewPrefab("Building_" + t + "_" + l);
				b.AddComponent<Animator>();
				Engine.RegisterPrefab("Prefabs/Building_" + t + "_" + l, b);
			}
		Engine.RegisterPrefab("Prefabs/Trap", Engine.NewPrefab("Trap"));
		var dp = Engine.NewPrefab("DamagePopup");
		// The popup's animator starts in its idle state, and the 0.5 s "DamagePopup" state calls
		// DamagePopupAniCallBack on exit. Show marks a tile with "!" while such an animator has
		// "IsPlay" set.
		Anim(dp, true, "DamagePopup", 0.5f, "DamagePopup_Idle", new DamagePopupAniCallBack());
		Engine.RegisterPrefab("Prefabs/DamagePopup", dp);

		tilePrefab = Engine.NewPrefab("Tile");
		// Show finds the board by this TileScript component; the three particle objects are
		// children of every tile made from this prefab.
		var ts = tilePrefab.AddComponent<TileScript>();
		ts.NinjaCombineEFX = Fx("NinjaCombineEFX", tilePrefab);
		ts.NinjaRemoveEFX = Fx("NinjaRemoveEFX", tilePrefab);
		ts.ExplosionEFX = Fx("ExplosionEFX", tilePrefab);

		rowPrefab = Engine.NewPrefab("PurchaseItem");
		// Each shop row made from this prefab gets a buy button whose label is its child "Text".
		var pi = rowPrefab.AddComponent<PurchaseItem>();
		pi.m_State = I("State", rowPrefab);
		pi.m_Product = T("Product", rowPrefab);
		pi.m_Price = T("Price", rowPrefab);
		pi.m_ButtonText = T("Text", B("Btn_Buy", rowPrefab, pi.OnBuyItem).gameObject);

		indicatorPrefab = Engine.NewPrefab("Indicator");
		// The indicator object is itself the button, so a tap on it calls its GuideIndicator's
		// OnPressed.
		Bt(indicatorPrefab, indicatorPrefab.AddComponent<GuideIndicator>().OnPressed);

		Engine.RegisterScene("Entry", Entry);
		Engine.RegisterScene("Start", StartScreen);
		Engine.RegisterScene("MainMenu", Menu);
		Engine.RegisterScene("GameMain", Game);
		// Both result scenes use one builder, which differs only in the success flag.
		Engine.RegisterScene("Result_Success", () => Result(true));
		Engine.RegisterScene("Result_Fail", () => Result(false));
		SceneManager.LoadScene("Entry");
		// Ticks one frame so the Entry scene's objects have run before the first command is read.
		Engine.Frame();
	}

	static GameObject Fx(string n, GameObject p)
	{
		// With a null parent the effect becomes a root object of the scene, as Game uses it.
		var g = O(n, p);
		g.AddComponent<ParticleSystem>();
		return g;
	}

	static void Entry()
	{
		// The managers share one object; UserInfoManager and AdbrixManager keep their first
		// instance and hold it across scene loads.
		var m = O("_Manager");
		m.AddComponent<UserInfoManager>();
		m.AddComponent<StringFileLoader>();
		m.AddComponent<StageFileLoader>();
		m.AddComponent<AdsManager>();
		m.AddComponent<AdbrixManager>();
		m.AddComponent<FireBaseAnalyticsManager>();
		m.AddComponent<SocialClient>();
		m.AddComponent<Purchaser>();
		var s = O("Splash");
		Mark("Logo", s);
		s.AddComponent<EntryScene>().BlackImg = I("BlackImg", s);
	}

	static void StartScreen()
	{
		var g = O("StartScene", O("Canvas"));
		var s = g.AddComponent<StartScene>();
		var d = g.AddComponent<BundleDownloader>();
		s.Text_StartMsg = T("Text_StartMsg", g);
		d.m_Downloader = O("Downloader", g);
		d.m_ProgressBar = Gauge("ProgressBar", d.m_Downloader);
		// The start button lies inside an inactive Start_Object and is not interactable, so "tap
		// Btn_Start" first reports no active button. Once Start_Object is on but the button is
		// still off, it reports "is not interactable".
		s.Start_Object = O("Start_Object", g, false);
		s.Btn_Start = B("Btn_Start", s.Start_Object, s.OnGameStart);
		s.Btn_Start.interactable = false;
	}

	static void Menu()
	{
		var m = O("_Director").AddComponent<MainMenu>();
		var c = m.obj_Canvas = O("MenuCanvas");
		m.m_MoneyText = T("Text_Money", c).gameObject;
		m.m_ShopBonusImg = Mark("Img_ShopBonus", c);
		m.m_StoryTitle = T("Text_StoryTitle", c);
		m.m_StoryDescription = T("Text_StoryDescription", c);
		var sr = Scroll("StageScroll", c, 440);
		var ct = sr.content.gameObject;
		// Content 1100 high in a view 440 high gives Drag the range -1 to 1100 - 440 + 1 = 661.
		sr.content.sizeDelta = new Vector2(1080, 1100);
		var gl = ct.AddComponent<GridLayoutGroup>();
		gl.cellSize = new Vector2(200, 200);
		gl.spacing = new Vector2(20, 20);
		m.m_StageScroll = ct.AddComponent<DynamicScroll>();
		m.m_StageScroll.m_ScrollRect = sr;
		for (int i = 1; i <= 20; i++)
		{
			// The stage buttons are named "1" to "20", so "tap 5" picks the fifth stage button.
			var g = O(i.ToString(), ct);
			g.AddComponent<Image>();
			g.AddComponent<Animator>();
			var mb = g.AddComponent<MissionBtn>();
			Bt(g, mb.OnClick);
			mb.m_TypeIcon = I("Icon", g);
			mb.m_FirstReward = Mark("FirstReward", g).GetComponent<Image>();
			mb.m_TextNumber = T("Number", g).gameObject;
			mb.m_Blind = Mark("Lock", g);
			for (int s = 0; s < 3; s++) mb.m_Star[s] = I("Star" + (s + 1), g);
		}
		B("Btn_Story", c, m.OnOpenStory);
		B("Btn_Option", c, m.OnOption);
		B("Btn_Achievements", c, m.OnOpenAchievements);
		B("Btn_Leaderboard", c, m.OnOpenReaderBoard);
		B("Btn_MoreGames", c, m.OnMoreGames);
		B("Btn_Shop", c, m.OnShop);
		B("Btn_Quit", c, m.OnQuit);
		B("Btn_AllClear", c, m.OnAllClearMode);
		B("Btn_Infinite", c, m.OnOpenInfiniteStageGuidePanel);
		// The loading gauge sits inside an inactive "Loading" object, so show lists it only after
		// the menu switches that object on.
		m.m_ProgressBar = Gauge("ProgressBar", O("Loading", c, false));
		m.ShopPanel = ShopPanel(c);
		m.OptionPanel = OptionPanel(c, false);
		m.GuidePanel = GuidePanel(c);

		m.QuitPanel = O("QuitPanel", c, false);
		var qp = O("Panel", m.QuitPanel);
		var q = qp.AddComponent<QuitGame>();
		q.Caption = T("Text_Caption", qp);
		B("Btn_QuitConfirm", qp, q.OnConfirm);
		B("Btn_QuitCancel", qp, q.OnCancel);
		B("Btn_QuitMoreGame", qp, q.OnMoreGame);

		m.DailyBonusPanel = O("DailyBonusPanel", c, false);
		var bp = O("Panel", m.DailyBonusPanel);
		var db = bp.AddComponent<DailyBonusPanel>();
		db.TitleText = T("Text_Title", bp);
		db.ItemImage = I("Img_Item", bp);
		db.BonusItemNumText = T("Text_Count", bp);
		// Seven day slots, Day1 to Day7, each holding a check mark, an icon and a count text.
		db.AttendanceCheck = new GameObject[7];
		for (int i = 0; i < 7; i++)
		{
			var day = db.AttendanceCheck[i] = O("Day" + (i + 1), bp);
			Mark("Check", day);
			I("Icon", day);
			T("Count", day);
		}
		B("Btn_BonusConfirm", bp, db.OnConfirm);

		m.TermsConfrimPanel = O("TermsConfrimPanel", c, false);
		var tp = O("Panel", m.TermsConfrimPanel);
		var tc = tp.AddComponent<TermsConfrimPanel>();
		tc.DailyBonusPanel = m.DailyBonusPanel;
		tc.m_ScrollPrivacyStatement = Scroll("Scroll_Privacy", tp);
		tc.m_ScrollTermOfUse = Scroll("Scroll_TermOfUse", tp);
		B("Btn_PrivacyLink", tp, tc.OnPrivacyStatementLink);
		// Both check marks start hidden inside their confirm buttons and only appear when
		// TermsConfrimPanel switches them on.
		tc.PrivacyStatementConfirmButtonCheck = Mark("Check", B("Btn_PrivacyConfirm", tp, tc.OnPrivacyStatementConfirm).gameObject, false);
		B("Btn_TermOfUseLink", tp, tc.OnTermOfUseLink);
		tc.TermOfUseConfirmButtonCheck = Mark("Check", B("Btn_TermOfUseConfirm", tp, tc.OnTermOfUseConfirm).gameObject, false);

		m.InfiniteStageGuidePanel = O("InfiniteStageGuidePanel", c, false);
		var ip = O("Panel", m.InfiniteStageGuidePanel);
		var ig = ip.AddComponent<InfiniteStageGuidePanel>();
		ig.UnableGuidePanel = O("UnableGuide", ip);
		ig.UnableGuideTitle = T("Text_Title", ig.UnableGuidePanel);
		ig.UnableGuideExplain = T("Text_Explain", ig.UnableGuidePanel);
		ig.EnableGuidePanel = O("EnableGuide", ip);
		ig.EnableGuideTitle = T("Text_Title", ig.EnableGuidePanel);
		ig.EnableGuideExplain = T("Text_Explain", ig.EnableGuidePanel);
		// The mode buttons call MainMenu's handlers directly; the panel script only keeps their
		// label texts.
		ig.GameModeClassicText = T("Text", B("Btn_Classic", ig.EnableGuidePanel, m.OnStartInfiniteStageModeClassic).gameObject);
		ig.GameModeEdoText = T("Text", B("Btn_Edo", ig.EnableGuidePanel, m.OnStartInfiniteStageModeEdo).gameObject);
		B("Btn_InfiniteClose", ip, ig.OnClose);
	}

	// Panels that the menu and the game both have.
	static GameObject ShopPanel(GameObject p)
	{
		// The panel starts inactive, so its buttons can't be tapped until a script opens it;
		// Restore goes to the Purchaser singleton made in the Entry scene.
		var g = O("ShopPanel", p, false);
		var s = g.AddComponent<Shop>();
		s.m_RemainMoney = T("Text_Money", g);
		s.purchaseItemPrefab = rowPrefab;
		B("Btn_ShopClose", g, s.OnClose);
		B("Btn_Restore", g, () => Singleton<Purchaser>.Instance.RestorePurchases());
		return g;
	}

	static GameObject OptionPanel(GameObject p, bool ingame)
	{
		// The same builder makes the menu's OptionPanel and the game's PausePanel; only the name
		// and IsIngame differ.
		var g = O(ingame ? "PausePanel" : "OptionPanel", p, false);
		var og = O("Option", g);
		var ls = O("LanguageSelect", g, false);
		var o = og.AddComponent<Option>();
		o.IsIngame = ingame;
		o.CaptionText = T("Text_Caption", og);
		o.BGMSoundToggle = Tg("Toggle_BGM", og, o.OnBGMSound);
		o.EffectSoundToggle = Tg("Toggle_Effect", og, o.OnEffectSound);
		o.LoginBtn = B("Btn_Login", og, o.OnLogin);
		o.LoginText = T("Text", o.LoginBtn.gameObject);
		o.LogoutBtn = B("Btn_Logout", og, o.OnLogout);
		o.LogoutText = T("Text", o.LogoutBtn.gameObject);
		o.ExitBtn = B("Btn_Exit", og, o.OnExit).gameObject;
		o.ExitText = T("Text", o.ExitBtn);
		o.csMail = T("Text", B("Btn_CSMail", og, o.OnCSMail).gameObject);
		B("Btn_Language", og, o.OnLanguageSelect);
		B("Btn_MoreGames", og, o.OnMoreGames);
		B("Btn_TermOfUse", og, o.OnTermOfUseLink);
		B("Btn_OptionConfirm", og, o.OnConfirm);
		o.LanguageSelectPanel = ls;
		var l = ls.AddComponent<LanguageSelect>();
		l.OptionPanel = og;
		l.CaptionText = T("Text_Caption", ls);
		for (int i = 0; i < 16; i++)
		{
			// A C# for loop shares one variable across iterations, so without this copy every
			// language button would pass 16, the value i has after the loop.
			int k = i;
			var b = B("Language_" + i, ls, () => l.OnLanguageSelect(k)).gameObject;
			Mark("Check", b);
			T("Name", b);
		}
		B("Btn_LanguageConfirm", ls, l.OnConfirm);
		l.CopyrightText = T("Text_Copyright", ls);
		return g;
	}

	static Toggle Tg(string n, GameObject p, UnityAction a)
	{
		var t = O(n, p).AddComponent<Toggle>();
		// The toggle's new value is dropped and the handler reads the state itself; Tap changes
		// isOn rather than calling this listener directly.
		t.onValueChanged.AddListener(v => a());
		return t;
	}

	static GameObject GuidePanel(GameObject p)
	{
		var g = O("GuidePanel", p, false);
		var c = g.AddComponent<GuideController>();
		c.m_GuideImage = I("Img_Guide", g);
		c.m_GuideText = T("Text_Guide", g);
		c.IndecatorPrefab = indicatorPrefab;
		c.m_IndecatorContainer = O("Indicators", g);
		c.m_PrevBtn = B("Btn_GuidePrev", g, c.OnPrevPage).gameObject;
		c.m_NextBtn = B("Btn_GuideNext", g, c.OnNextPage).gameObject;
		c.m_CloseBtn = B("Btn_GuideClose", g, c.OnClose).gameObject;
		c.m_NotYetEndViewPanel = O("NotYetEndPanel", g, false);
		c.m_NotYetEndText = T("Text", c.m_NotYetEndViewPanel);
		B("Btn_NotYetEndOK", c.m_NotYetEndViewPanel, c.OnCloseNotYetEndViewPanel);
		return g;
	}

	static void Game()
	{
		var m = O("SceneMain").AddComponent<Main>();
		m.TilePrefab = tilePrefab;
		m.BG_Bottom = O("BG_Bottom");
		m.Obj_Bg = O("Obj_Bg");
		// Five inactive background images named "1" to "5" load sprites Bg_1 to Bg_5.
		for (int i = 1; i <= 5; i++) Mark(i.ToString(), m.Obj_Bg, false, "Bg_" + i);
		m.Effect_UseDemolition = Fx("Effect_UseDemolition", null);
		m.Effect_MissionComplete = Fx("Effect_MissionComplete", null);
		m.Effect_Redevelopment = Fx("Effect_Redevelopment", null);

		var c = O("GameCanvas");
		m.Img_ClearCondition = I("Img_ClearCondition", c);
		m.Text_ClearCondition = T("Text_ClearCondition", c);
		m.Text_ClearProgress = T("Text_ClearProgress", c);
		m.Img_RewardItem = Mark("Img_RewardItem", c, false).GetComponent<Image>();
		m.Text_HighScore = T("Text_HighScore", c).gameObject;
		m.Text_CurrentScore = T("Text_CurrentScore", c).gameObject;
		m.Text_CurrentTurn = T("Text_CurrentTurn", c).gameObject;
		m.Text_Coin = T("Text_Coin", c).gameObject;
		m.Img_TrapLife = Mark("Img_TrapLife", c, false);
		m.Text_TrapLife = T("Text_TrapLife", m.Img_TrapLife).gameObject;
		B("Btn_Pause", c, m.OnPause);
		m.Text_Undo = T("Text", B("Btn_Undo", c, m.UseUndo).gameObject).gameObject;
		m.Text_Demolition = T("Text", B("Btn_Demolition", c, m.UseDemolition).gameObject).gameObject;
		m.Text_Redevelopment = T("Text", B("Btn_Redevelopment", c, m.UseRedevelopment).gameObject).gameObject;
		B("Btn_Shop", c, m.OnOpenShop);
		B("Btn_Guide", c, m.OnOpenGuidePanel);
		m.Img_NewBuildingRedDot = Mark("Img_NewBuildingRedDot", B("Btn_Building", c, m.OnOpenBuildingPanel).gameObject, false);
		m.Obj_InGameAd = O("Obj_InGameAd", c);
		// The ad's animator starts in InGameAd_Idle; OnScreen makes the button interactable only
		// while the 5 s InGameAd_Move state plays, so its button starts switched off.
		Anim(m.Obj_InGameAd, true, "InGameAd_Move", 5f, "InGameAd_Idle", new InGameAdCallback(), new OnScreen());
		Bt(m.Obj_InGameAd, m.OnInGameAdClick).interactable = false;
		m.Obj_Finger = Mark("Obj_Finger", c, false);

		m.MissionGoal = O("MissionGoal", c);
		var ga = m.MissionGalAnimation = O("MissionGalAnimation", m.MissionGoal, false);
		// The goal animation starts in the 2 s "MissionGoal" state and calls GoalActionCallback
		// when it leaves it for MissionGoal_End.
		Anim(ga, false, "MissionGoal", 2f, "MissionGoal_End", new GoalActionCallback());
		m.Text_GoalStatic = T("Text_GoalStatic", ga);
		m.Img_GoalType = I("Img_GoalType", ga);
		m.Text_GoalDescript = T("Text_GoalDescript", ga);

		m.Obj_MissionComplete = O("Obj_MissionComplete", c, false);
		m.Text_MissionComplete = T("Text_MissionComplete", m.Obj_MissionComplete);
		m.GameEndPanel = O("GameEndPanel", c, false);
		m.Text_GameEnd = T("Text", B("Btn_Continue", m.GameEndPanel, m.CloseGameEndPanel).gameObject);

		m.PausePanel = OptionPanel(c, true);
		m.ShopPanel = ShopPanel(c);
		m.GuidePanel = GuidePanel(c);

		var bg = m.BuildingPanel = O("BuildingPanel", c, false);
		var bps = bg.AddComponent<BuildingPanel>();
		bps.m_Scroll = Scroll("Scroll", bg);
		for (int i = 0; i < 20; i++)
		{
			// One entry per building level, Lv1 to Lv20, each holding a "New" mark.
			var b = bps.m_Buildings[i] = O("Lv" + (i + 1), bps.m_Scroll.content.gameObject);
			b.AddComponent<Image>();
			T("Text", b);
			Mark("Image", b, true, "New");
		}
		B("Btn_BuildingClose", bg, bps.OnClose);

		m.BuyItemPanel = O("BuyItemPanel", c, false);
		var bu = O("Panel", m.BuyItemPanel);
		var bi = bu.AddComponent<BuyIngameItem>();
		bi.UserGold = T("Text_Gold", bu);
		bi.ItemIcon = I("Img_Item", bu);
		bi.ItemCount = T("Text_Count", bu);
		bi.ItemDescript = T("Text_Descript", bu);
		bi.ItemCost = T("Text_Cost", bu);
		B("Btn_BuyItem", bu, bi.OnBuy);
		B("Btn_BuyClose", bu, bi.OnClose);

		m.ReceiveAdItemPanel = O("ReceiveAdItemPanel", c, false);
		var ri = m.ReceiveAdItemPanel.AddComponent<ReceiveAdItem>();
		ri.ItemIcon = I("Img_Item", m.ReceiveAdItemPanel);
		ri.ItemCount = T("Text_Count", m.ReceiveAdItemPanel);
		B("Btn_ReceiveConfirm", m.ReceiveAdItemPanel, ri.OnConfirm);

		m.FirstStageTutorial = O("FirstStageTutorial", c, false);
		var ft = m.FirstStageTutorial.AddComponent<FirstStageTutorial>();
		ft.m_GameMain = m.gameObject;
		ft.m_PhasePanels = new GameObject[5];
		ft.m_ExplainPhases = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			// Only Phase1 starts active, and the close button sits on Phase5, where it opens the
			// confirm panel.
			var ph = ft.m_PhasePanels[i] = O("Phase" + (i + 1), m.FirstStageTutorial, i == 0);
			T("Text", ft.m_ExplainPhases[i] = O("Explain", ph));
		}
		ft.m_ClosePanel = O("ClosePanel", m.FirstStageTutorial, false);
		B("Btn_TutorialClose", ft.m_PhasePanels[4], () => ft.m_ClosePanel.SetActive(true));
		ft.m_Close = T("Text", ft.m_ClosePanel);
		B("Btn_TutorialCloseYes", ft.m_ClosePanel, ft.OnClose);
		B("Btn_TutorialCloseNo", ft.m_ClosePanel, ft.OnCloseClosePanel);

		m.FadeOutPanel = O("FadeOutPanel", c, false);
		m.FadeOutPanel.AddComponent<FadeOut>().BlackImg = I("BlackImg", m.FadeOutPanel);
		// While any of these panels is active, Press reports the pointer as over UI, so a swipe or
		// touch doesn't reach the board.
		covers.AddRange(new[] { m.Obj_MissionComplete, m.FadeOutPanel, m.PausePanel, m.ShopPanel, m.GuidePanel, m.BuildingPanel, m.BuyItemPanel, m.ReceiveAdItemPanel });
		var fi = O("FadeInPanel", c);
		fi.AddComponent<FadeIn>().BlackImg = I("BlackImg", fi);
	}

	static void Result(bool success)
	{
		var c = O("Canvas");
		var r = c.AddComponent<ResultSceneUIMgr>();
		r.IsSuccess = success;
		// The result canvas starts in Result_Intro, which lasts 1 s before Result_Idle and calls
		// ResultActionCallback on exit.
		Anim(c, false, "Result_Intro", 1f, "Result_Idle", new ResultActionCallback());
		Mark(success ? "Title_Success" : "Title_Fail", c);
		r.StarGaugeBar = Gauge("StarGauge", c);
		// The star gauge starts empty, so show prints "fill 0.00" until the result script fills
		// it.
		r.StarGaugeBar.fillAmount = 0;
		r.Score = T("Text_Score", c);
		r.High = T("Text_High", c);
		r.Coin = T("Text_Coin", c);
		r.RewardInfo = O("RewardInfo", c, false);
		r.RewardItemIcon = Mark("Img_Item", r.RewardInfo, true, "icon_gold").GetComponent<Image>();
		r.RewardItemCount = T("Text_Count", r.RewardInfo);
		B("Btn_MissionList", c, r.OnMissionList);
		B("Btn_Replay", c, r.OnRePlay);
		r.NormalStageBtn = O("NormalStageBtn", c, false);
		B("Btn_Next", r.NormalStageBtn, r.OnNextMission);
		r.InfiniteStageBtn = O("InfiniteStageBtn", c, false);
		r.ReviewPanel = O("ReviewPanel", c, false);
		var rv = r.ReviewPanel.AddComponent<Review>();
		rv.Contents = T("Text", r.ReviewPanel);
		B("Btn_ReviewOK", r.ReviewPanel, rv.OnConfirm);
		B("Btn_ReviewCancel", r.ReviewPanel, rv.OnCancel);
	}

	// Commands
	static readonly Vector2 Mid = new Vector2(Screen.width / 2, Screen.height / 2);

	/// <summary>
	/// The line is trimmed and split on spaces with empty parts dropped, so "  tap  Btn_Start 2 "
	/// gives tap, Btn_Start and 2. A parse error or an unknown key name is reported, and one frame
	/// still ticks.
	/// </summary>
	public static string Run(string line)
	{
		var sb = new StringBuilder();
		try { Do(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries), sb); }
		catch (Exception e) { sb.AppendLine("bad command: " + line + " (" + e.Message + ")"); Engine.Frame(); }
		if (Engine.QuitRequested) Done = true;
		return sb.ToString();
	}

	static void Do(string[] a, StringBuilder sb)
	{
		// An empty or blank line gives no words and reaches the "" case.
		switch (a.Length > 0 ? a[0] : "")
		{
			case "tap":
				if (a.Length < 2) goto default;
				Engine.Frame(); // a panel opened by the last command gets its Start first, as before a real tap
				// The optional number is 1-based among matching buttons, so "tap Text 3" presses
				// the third active match.
				Tap(a[1], a.Length > 2 ? int.Parse(a[2]) : 1, sb);
				Engine.Frame();
				break;
			case "swipe":
				if (a.Length < 3) goto default;
				var d = new Vector2(F(a[1]), F(a[2]));
				// Each Press ticks a frame. "swipe 200 200" goes from Mid through Mid + (100, 100)
				// to Mid + (200, 200), and the lists have already moved by dy before the finger
				// moves.
				Press(Mid, TouchPhase.Began);
				bool list = Drag(d.y);
				Press(Mid + new Vector2(d.x / 2, d.y / 2), TouchPhase.Moved);
				Press(Mid + d, TouchPhase.Moved);
				Press(Mid + d, TouchPhase.Ended);
				// A dragged list keeps moving after the finger lifts, as on a phone: 0.3 s in all, so the stage list refills and settles.
				for (int i = 0; i < (list ? 12 : 5); i++) Engine.Frame();
				break;
			case "touch":
				// Taps once at the horizontal centre, one tenth of the screen height up from the
				// bottom.
				var p = new Vector2(Screen.width / 2, Screen.height / 10);
				Press(p, TouchPhase.Began);
				Press(p, TouchPhase.Ended);
				break;
			case "key":
				if (a.Length < 2) goto default;
				// Enum.Parse ignores case, so "key escape" gives KeyCode.Escape; an unknown name
				// throws, and Run reports it.
				Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true));
				Engine.Frame();
				break;
			case "wait":
				if (a.Length < 2) goto default;
				var w = System.Diagnostics.Stopwatch.StartNew();
				// One frame per 0.02 s, rounded, with at least one: "wait 1.5" ticks 75 frames and
				// "wait 0" ticks one. With RealTime the loop sleeps until i * 20 ms of wall time
				// have passed.
				for (int n = Math.Max(1, (int)Math.Round(F(a[1]) / 0.02f)), i = 1; i <= n; i++)
				{
					Engine.Frame();
					if (RealTime && w.ElapsedMilliseconds < i * 20) System.Threading.Thread.Sleep(i * 20 - (int)w.ElapsedMilliseconds);
				}
				break;
			case "":
				Engine.Frame();
				break;
			case "show":
				// Ticking first lets the last command's effects settle before they are printed.
				Engine.Frame();
				Show(sb);
				break;
			case "quit":
				Done = true;
				Engine.Frame();
				break;
			default:
				sb.AppendLine("commands: tap NAME [N], swipe DX DY, touch, key escape, wait SECONDS, show, quit");
				Engine.Frame();
				break;
		}
	}

	/// <summary>
	/// The invariant culture makes "0.5" parse the same whatever the machine's locale.
	/// </summary>
	static float F(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

	// A drag moves the content of the scroll views on screen, within their range (one pixel past an end, so the list refills); true when there was one.
	static bool Drag(float dy)
	{
		bool any = false;
		foreach (var g in Roots().SelectMany(r => r.Value).SelectMany(Walk).Where(g => g.activeInHierarchy))
		{
			var s = g.GetComponent<ScrollRect>();
			if (s == null) continue;
			var p = s.content.localPosition;
			p.y = Mathf.Clamp(p.y + dy, -1, Math.Max(0, s.content.sizeDelta.y - ((RectTransform)s.transform).sizeDelta.y) + 1);
			s.content.localPosition = p;
			any = true;
		}
		return any;
	}

	static void Press(Vector2 p, TouchPhase ph)
	{
		// The null check skips panels that a scene change has destroyed.
		UnityEngine.EventSystems.EventSystem.current.pointerOverUI = covers.Any(g => g != null && g.activeInHierarchy);
		Input.SetTouch(p, ph);
		Engine.Frame();
	}

	static IEnumerable<GameObject> Walk(GameObject g)
	{
		// Pre-order, depth first, including inactive objects; callers filter for active ones.
		yield return g;
		for (int i = 0; i < g.transform.childCount; i++)
			foreach (var c in Walk(g.transform.GetChild(i).gameObject)) yield return c;
	}

	static List<KeyValuePair<string, GameObject[]>> Roots()
	{
		var r = new List<KeyValuePair<string, GameObject[]>>();
		for (int i = 0; i < SceneManager.sceneCount; i++)
		{
			var s = SceneManager.GetSceneAt(i);
			if (s.isLoaded) r.Add(new KeyValuePair<string, GameObject[]>(s.name, s.GetRootGameObjects()));
		}
		// DontDestroyOnLoad objects are added last, so Tap searches them after the scenes and Show
		// prints them under that header.
		r.Add(new KeyValuePair<string, GameObject[]>("DontDestroyOnLoad", Engine.DontDestroyOnLoadObjects.ToArray()));
		return r;
	}

	static string Path(GameObject g)
	{
		var p = g.transform.parent;
		// For example, "MenuCanvas/QuitPanel/Panel/Btn_QuitConfirm"; Tap matches on its end.
		return p == null ? g.name : Path(p.gameObject) + "/" + g.name;
	}

	static void Tap(string name, int n, StringBuilder sb)
	{
		// A match is either the exact name or a path ending in "/" plus the name, so
		// "Panel/Btn_QuitConfirm" can pick one of several Btn_QuitConfirm buttons. Matches keep
		// Roots order, then pre-order.
		var hits = Roots().SelectMany(r => r.Value).SelectMany(Walk)
			.Where(g => g.activeInHierarchy && (g.GetComponent<Button>() != null || g.GetComponent<Toggle>() != null)
				&& (g.name == name || Path(g).EndsWith("/" + name))).ToList();
		if (hits.Count < n) { sb.AppendLine("no active button " + name + (n > 1 ? " " + n : "")); return; }
		var g = hits[n - 1];
		var t = g.GetComponent<Toggle>();
		var b = g.GetComponent<Button>();
		// Only a Button's interactable flag is checked; a toggle is flipped in any case.
		if (t == null && !b.interactable) { sb.AppendLine(name + " is not interactable"); return; }
		// Like Unity, an exception in a handler is logged.
		try { if (t != null) t.isOn = !t.isOn; else b.onClick.Invoke(); }
		catch (Exception e) { Debug.LogError(e.ToString()); }
	}

	// show: per loaded scene, each active object with something to see; leaf objects go on their parent's line.
	static void Show(StringBuilder sb)
	{
		foreach (var r in Roots())
		{
			// A scene whose objects print nothing gets no header.
			var lines = string.Concat(r.Value.Select(g => Dump(g, 0)));
			if (lines != "") sb.Append("== ").AppendLine(r.Key).Append(lines);
		}
		foreach (var v in AdView.All.Where(v => v.IsShown)) sb.AppendLine("ad shown: " + v.GetType().Name + " " + v.AdUnitId);
		var tiles = Roots().SelectMany(r => r.Value).SelectMany(Walk).Where(g => g.activeInHierarchy)
			.Select(g => g.GetComponent<TileScript>()).Where(x => x != null).ToList();
		if (tiles.Count == 0) return;
		// The board is taken as square, with size equal to the largest x or y plus one; any cell
		// without a tile stays null and prints blank.
		int size = tiles.Max(x => Math.Max(x.GetLocation().x, x.GetLocation().y)) + 1;
		var cells = new string[size, size];
		foreach (var x in tiles)
		{
			var d = x.GetTileData();
			// The letter is indexed by building type, clamped to 5: type 2 at level 3 prints "W3",
			// and on a tile of type 2 it becomes "*W3". An empty normal tile prints ".".
			string s = d.BuildingType == 0 ? "" : "?BWGRN"[Math.Min(d.BuildingType, 5)] + d.BuildingLevel.ToString();
			if (d.TileType == 2) s = "*" + s;
			if (x.GetComponentsInChildren<Animator>().Any(a => a.GetBool("IsPlay"))) s += "!"; // a watchtower's damage popup plays
			cells[x.GetLocation().x, x.GetLocation().y] = s == "" ? "." : s;
		}
		sb.AppendLine("board (right: swipe 200 200, up: swipe -200 200, left: swipe -200 -200, down: swipe 200 -200; ! damage popup)");
		// Rows go from the highest y down, so up on the screen is up in the text, and each cell is
		// padded to 5 characters.
		for (int y = size - 1; y >= 0; y--)
		{
			for (int x = 0; x < size; x++) sb.Append((cells[x, y] ?? "").PadRight(5));
			sb.AppendLine();
		}
	}

	static string Content(GameObject g)
	{
		var s = "";
		var t = g.GetComponent<Text>();
		if (t != null && !string.IsNullOrEmpty(t.text))
			s += " \"" + Regex.Replace(t.text, "<[^>]*>", "").Replace("\n", "\\n") + "\"";
		var i = g.GetComponent<Image>();
		if (i != null && i.enabled && i.sprite != null) s += " [" + i.sprite.name.Substring(i.sprite.name.LastIndexOf('/') + 1) + "]";
		// The fill is printed even while the image is disabled.
		if (gauges.Contains(i)) s += " fill " + i.fillAmount.ToString("0.00");
		var b = g.GetComponent<Button>();
		if (b != null) s += b.interactable ? " <btn>" : " <btn off>";
		var tg = g.GetComponent<Toggle>();
		if (tg != null) s += tg.isOn ? " <on>" : " <off>";
		return s;
	}

	// An object and its children go on one line when they fit; otherwise each child gets its own lines.
	static string Dump(GameObject g, int depth)
	{
		// An inactive object hides its whole subtree, even from children that are active
		// themselves.
		if (!g.activeSelf) return "";
		var kids = new List<string>();
		for (int i = 0; i < g.transform.childCount; i++)
		{
			var k = Dump(g.transform.GetChild(i).gameObject, depth + 1);
			if (k != "") kids.Add(k);
		}
		string own = g.name + Content(g), pad = new string(' ', depth * 2);
		// An object with nothing to show and nothing shown below it prints nothing.
		if (own == g.name && kids.Count == 0) return "";
		var merged = new List<string>();
		string prev = null;
		int n = 0;
		foreach (var k in kids)
			if (k == prev && k.IndexOf('\n') == k.Length - 1) merged[merged.Count - 1] = k.TrimEnd('\n') + " x" + ++n + "\n";
			else { merged.Add(k); prev = k; n = 1; }
		kids = merged;
		string flat = own + string.Concat(kids.Select(k => ", " + k.Trim()));
		// The object joins its children on one line only when each child is a single line and the
		// result is at most 160 characters; otherwise each child keeps its own indented lines.
		if (kids.All(k => k.IndexOf('\n') == k.Length - 1) && flat.Length <= 160) return pad + flat + "\n";
		return pad + own + "\n" + string.Concat(kids);
	}
}

// The in-game ad can be tapped only while it passes over the screen.
public class OnScreen : StateMachineBehaviour
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// The Button must be on the animator's object; Game adds it with Bt before the ad starts
		// moving.
		animator.GetComponent<Button>().interactable = true;
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.GetComponent<Button>().interactable = false;
	}
}
