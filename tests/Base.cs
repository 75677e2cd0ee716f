// Each test starts from a fresh world (Player.Start) and a fresh data folder; tests run one at a time.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Serialization;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Base : IDisposable
{
	protected const string R = "swipe 200 200", U = "swipe -200 200", L = "swipe -200 -200", D = "swipe 200 -200";
	protected readonly StringWriter Log = new StringWriter();
	// What the bundle server answers for data.bundle (null: 404). The game's download goes to it through a proxy.
	protected static byte[] Bundle;

	static Base()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port);
		new Thread(() =>
		{
			for (;;)
				try
				{
					using (var c = l.AcceptTcpClient())
					{
						var s = c.GetStream();
						var r = new StreamReader(s);
						while (r.ReadLine() is string line && line != "") { }
						var b = Bundle ?? new byte[0];
						var h = System.Text.Encoding.ASCII.GetBytes((Bundle == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nConnection: close\r\nContent-Length: " + b.Length + "\r\n\r\n");
						s.Write(h.Concat(b).ToArray());
					}
				}
				catch (IOException) { }
		}) { IsBackground = true }.Start();
	}

	protected Base()
	{
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		Console.SetOut(Log);
		Bundle = null;
		UnityPurchasing.PaymentsAccepted = false;
		AdView.All.Clear();
		var p = PlayGamesPlatform.Instance;
		p.SignOut();
		p.ReportedScores.Clear();
		p.ReportedAchievements.Clear();
		// Handlers of an earlier world's objects would still answer the shared ad and the static events.
		Prune(typeof(RewardBasedVideoAd), RewardBasedVideoAd.Instance);
		foreach (var t in new[] { typeof(SocialClient), typeof(Purchaser), typeof(Shop), typeof(GuideController) }) Prune(t, null);
		UnityEngine.Random.InitState(7);
		Player.Start();
	}

	public void Dispose() => Directory.Delete(Application.persistentDataPath, true);

	static void Prune(Type t, object o)
	{
		foreach (var f in t.GetFields(BindingFlags.NonPublic | BindingFlags.Public | (o == null ? BindingFlags.Static : BindingFlags.Instance)))
			if (f.GetValue(o) is Delegate d)
				f.SetValue(o, Delegate.Combine(d.GetInvocationList().Where(h => !(h.Target is UnityEngine.Object u) || u != null).ToArray()));
	}

	protected static string Run(params string[] cmds) => string.Concat(cmds.Select(Player.Run));
	protected static UserInfoManager Users => UserInfoManager.GetInstance();
	protected static UserInfo Info => Users.GetUserInfo();
	protected static Main Main => UnityEngine.Object.FindObjectOfType<Main>();
	protected static GameObject Find(string name) => GameObject.Find(name);
	protected static bool On(string name) => Find(name) != null;
	// An object by path: the first name is found among active objects, the rest are children.
	protected static GameObject G(string path) => path.Split('/').Skip(1).Aggregate(Find(path.Split('/')[0]), (g, n) => g.transform.Find(n).gameObject);
	protected static string Text(string path) => G(path).GetComponent<Text>().text;

	protected static void Write(UserInfo u)
	{
		using (var s = File.Create(XMLManager.PathForExternalFile("userinfo.xml")))
			new XmlSerializer(typeof(UserInfo)).Serialize(s, u);
	}

	// Launch to the main menu; setup runs on the start screen, after the saved data is loaded (default: terms agreed, bonus taken).
	protected static void ToMenu(Action<UserInfoManager> setup = null)
	{
		Run("wait 4.5");
		(setup ?? (m => { m.SetIsConfirmTerms(true); m.SetDailyLogin(); }))(Users);
		for (int i = 0; Run("tap Btn_Start") != ""; i++)
		{
			Assert.True(i < 1000, "the start button never came");
			Thread.Sleep(5);
		}
		Run("wait 0.5");
	}

	// Start a stage as its stage button does, past the goal popup; rows set the board (top row first) after the stage's guide pages.
	protected static void Play(int stage, params string[] rows)
	{
		if (Main == null && !On("_Director")) ToMenu(m => { m.SetIsConfirmTerms(true); m.SetDailyLogin(); m.SetCurrentStageIndex(stage); });
		UnityEngine.Object.FindObjectOfType<MainMenu>().OnMissionSelected(stage);
		Run("wait 2.5");
		if (rows.Length == 0) return;
		while (On("Btn_GuideNext")) Run("tap Btn_GuideNext");
		Run("tap Btn_GuideClose");
		Board(rows);
	}

	static TileScript[] Tiles()
	{
		var s = SceneManager.GetSceneByName("GameMain");
		return s.GetRootGameObjects().Select(g => g.GetComponent<TileScript>()).Where(t => t != null).ToArray();
	}

	// Tokens as the player shows them: "." empty, B building, W watchtower, G gold bar, R ruin, N ninja, then the level; "*" a mine.
	protected static void Board(params string[] rows)
	{
		foreach (var t in Tiles())
		{
			var k = rows[3 - t.GetLocation().y].Split(' ')[t.GetLocation().x];
			var d = new TileData { TileType = k[0] == '*' ? 2 : 0 };
			k = k.TrimStart('*');
			if (k != ".") { d.BuildingType = "BWGRN".IndexOf(k[0]) + 1; d.BuildingLevel = int.Parse(k.Substring(1)); }
			t.InitTile(d, t.GetLocation().x, t.GetLocation().y);
		}
	}

	protected static string Grid()
	{
		var c = new string[4, 4];
		foreach (var t in Tiles())
		{
			var d = t.GetTileData();
			c[t.GetLocation().x, 3 - t.GetLocation().y] = (d.TileType == 2 ? "*" : "") + (d.BuildingType == 0 ? "." : "BWGRN"[d.BuildingType - 1] + d.BuildingLevel.ToString());
		}
		return string.Join(" / ", Enumerable.Range(0, 4).Select(y => string.Join(" ", Enumerable.Range(0, 4).Select(x => c[x, y]))));
	}

	// The board matches rows, where "?" is any cell (a new tile may land there).
	protected static void Is(params string[] rows) =>
		Assert.Matches("^" + string.Join(" / ", rows.Select(r => string.Join(" ", r.Split(' ').Select(k => k == "?" ? @"\S+" : Regex.Escape(k))))) + "$", Grid());

	protected static byte[] Zip(string text)
	{
		var m = new MemoryStream();
		using (var z = new ZipArchive(m, ZipArchiveMode.Create))
		using (var w = new StreamWriter(z.CreateEntry("stagedata.xml").Open()))
			w.Write(text);
		return m.ToArray();
	}

	protected static string Stages(params int[] ix) =>
		"<StageDataArray><StageDatas>" + string.Concat(ix.Select(i => "<StageData Index=\"" + i + "\" TileSize=\"4\"/>")) + "</StageDatas></StageDataArray>";

	protected static void Set(object o, string field, object v) =>
		o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, v);
}
