using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Friends, mentees and guild, each job run from the lobby as a user runs it (behind the app check, through the player's
// commands): the request that the web server stand-in received with the user or guild chosen on the screen, and what the
// game showed from its answer. A script's "#until" lines hold it back until what they name holds in a frame:
// "box KEY [VALUE...]" the message box showing the key's text filled with the values (each a text's key or itself),
// "closed" no message box, "sent N" / "sent N xK" K posts of packet N received, "idle" no request waiting for its answer,
// "shows PATH" an active object at the path, "count PATH N" N active objects of the path's last name under its parent,
// "ready" the buttons answering again (a screen's fade over), "left" the lobby's level left. A list's rows share one name: "Row[2]" is the second (the Player's paths); they are its pool's
// objects, so after the list is made again its first object may show another row's data.
public class SocialTests : PlayerFixture
{
	const string Begin = "[SocialTests] the script begins";
	const string End = "[SocialTests] the lobby is left";
	// A Wednesday, out of the guild raid's day (Sunday) and hour (Monday 0:00-0:30), which refuse a kick and a leave.
	const string Weekday = "2026-12-09 12:00:00";
	// A Monday's first half hour, the raid's time.
	const string RaidTime = "2026-12-14 00:10:00";

	readonly string previousAnswers = Environment.GetEnvironmentVariable(WebServer.DataSetting);

	static WebServer s_Web;
	List<Dictionary<string, string>> posts = new List<Dictionary<string, string>>();
	string output;
	List<string> exceptions = new List<string>();

	public SocialTests() : base("social-tests")
	{
	}

	public override void Dispose()
	{
		base.Dispose();
		Environment.SetEnvironmentVariable(WebServer.DataSetting, previousAnswers);
	}

	// The lobby, then the script. answers: packet files of this run in place of the shipped ones (each made from the
	// shipped file's JSON; "N/FIELD=VALUE": packet N's answer to the requests that carry that value, the web server's
	// chosen answer), in a copy of the shipped answers' tree, with their own chosen answers.
	void Run(string script, Dictionary<string, Action<JObject>> answers = null)
	{
		if (answers != null)
		{
			string shipped = Path.Combine(AppContext.BaseDirectory, "GameServerData");
			string folder = Path.Combine(dataPath, "answers");
			Directory.CreateDirectory(folder);
			foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
			{
				string copy = Path.Combine(folder, Path.GetRelativePath(shipped, file));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			foreach (KeyValuePair<string, Action<JObject>> answer in answers)
			{
				string file = Path.Combine(folder, answer.Key + ".json");
				JObject json = JObject.Parse(File.ReadAllText(Path.Combine(folder, answer.Key.Split('/')[0] + ".json")));
				answer.Value(json);
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, json.ToString());
			}
			Environment.SetEnvironmentVariable(WebServer.DataSetting, folder);
		}
		script = "#until social\n" + script;
		Register(script);
		StringWriter log = new StringWriter();
		TextWriter error = Console.Error;
		Console.SetError(TextWriter.Synchronized(log));
		try
		{
			using (GameServers servers = GameServers.Start())
			{
				s_Web = servers.Web;
				output = PlayerTests.RunBehindTheAppCheck(servers, script);
				posts = servers.Web.Received.ToList();
			}
		}
		finally
		{
			Console.SetError(error);
			s_Web = null;
		}
		string[] lines = log.ToString().Replace("\r", "").Split('\n');
		int begin = Array.IndexOf(lines, Begin);
		Assert.True(begin >= 0, "the script never began");
		for (int i = begin; i < lines.Length && lines[i] != End; i++)
			if (lines[i].StartsWith("[Exception]"))
				exceptions.Add(lines[i] + (i + 1 < lines.Length ? "\n" + lines[i + 1] : ""));
	}

	static void Register(string script)
	{
		foreach (string line in script.Split('\n'))
		{
			if (!line.StartsWith("#until ") || PlayerTests.Until.ContainsKey(line.Substring(7)))
				continue;
			string name = line.Substring(7);
			string[] w = name.Split(' ');
			Func<bool> until;
			switch (w[0])
			{
				case "social": until = () => Settled(true); break;
				case "idle": until = () => Settled(false); break;
				case "ready": until = () => !UIButton.DisableAll; break;
				case "closed": until = () => Hierarchy.Find("PopupMessageBox") == null; break;
				case "box": until = () => MessageBoxSays(string.Format(Localization.Get(w[1]), w.Skip(2).Select(Localization.Get).ToArray())); break;
				case "sent": until = () => Sent(s_Web.Received, w[1]).Count >= (w.Length > 2 ? int.Parse(w[2].Substring(1)) : 1); break;
				case "shows": until = () => Hierarchy.Find(w[1]) != null; break;
				case "count": until = () => Count(w[1]) == int.Parse(w[2]); break;
				case "left": until = () => { bool left = Application.loadedLevel != SceneTable.Lobby; if (left) Console.Error.WriteLine(End); return left; }; break;
				default: throw new ArgumentException(name);
			}
			PlayerTests.Until[name] = until;
		}
	}

	// The lobby settled: what its load asked of the web server has all been answered, for ten frames in a row. Then the
	// script begins, and what the game logs from then on is the script's.
	static int s_IdleFrames;
	static bool Settled(bool begin)
	{
		bool idle = Singleton<WebClientController>.instance.GetComponents<WebProtocol>().All(p => !p.bIsRequesting);
		s_IdleFrames = idle ? s_IdleFrames + 1 : 0;
		if (s_IdleFrames < 10)
			return false;
		s_IdleFrames = 0;
		if (begin)
			Console.Error.WriteLine(Begin);
		return true;
	}

	static int Count(string path)
	{
		int slash = path.LastIndexOf('/');
		GameObject parent = Hierarchy.Find(path.Substring(0, slash));
		string name = path.Substring(slash + 1);
		int n = 0;
		for (int c = 0; parent != null && c < parent.transform.childCount; c++)
			if (parent.transform.GetChild(c).name == name && parent.transform.GetChild(c).gameObject.activeSelf)
				n++;
		return n;
	}

	// The values of the field in the posts of the packet, in the order they were sent.
	List<string> SentValues(string packet, string field)
	{
		return Sent(posts, packet).Select(f => f.ContainsKey(field) ? f[field] : null).ToList();
	}

	void AssertNoException()
	{
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
	}

	// The shown hierarchy's lines from the last "> show PATH" on.
	string Shown(string path)
	{
		int at = output.LastIndexOf("> show " + path + "\n");
		Assert.True(at >= 0, "not shown: " + path);
		int end = output.IndexOf("\n> ", at + 1);
		return end < 0 ? output.Substring(at) : output.Substring(at, end - at);
	}

	const string OpenFriends = "send MainLobbyController OnClickFriendMng\n#until count GridFriendList/FriendGameItem(Clone) 3\n#until ready\n";
	const string OpenGuild = "send MainLobbyController OnClickGuildUI\n";
	const string MyGuild = "#until count GuildUserListGrid/UIGuildUserItem(Clone) 3\n#until ready\n";

	static void At(JObject answer, string time)
	{
		answer["time"] = time;
	}

	// An account without a guild: the user's info and the guild's own answer name none.
	static readonly Dictionary<string, Action<JObject>> NoGuild = new Dictionary<string, Action<JObject>>
	{
		{ "6", j => j["guild"] = new JObject { { "guild_info", new JArray() }, { "enter_guild", new JArray() } } },
		{ "98", j => { j["guild_info"] = new JArray(); j["enter_guild"] = new JArray(); } },
	};

	// ---- friends ----

	// The friend button: the game list's rows show the friends of the answer, each with its level and name, its hero and
	// its heart and battle buttons ready (a day since the last heart), and their count.
	[Fact]
	public void FriendList_ShowsTheAnswersFriends()
	{
		Run(OpenFriends + "show PN_FriendMngBody\n");

		string list = Shown("PN_FriendMngBody");
		Assert.Equal(3, Occurrences(list, "FriendGameItem(Clone)"));
		Assert.True(list.IndexOf("sprite Icon_Mage") < list.IndexOf("sprite Icon_Priest") && list.IndexOf("sprite Icon_Priest") < list.IndexOf("sprite Icon_Shaman"), list);
		Assert.Equal(3, Occurrences(list, "LbGiveFriendHeart  label \"FriendSend\""));
		Assert.Matches("LBFriendName  label \"[^\"]*12[^\"]*Friend1", list);
		Assert.Matches("LB_FriendCount  label \"[^\"]*3", list);
		AssertNoException();
	}

	static int Occurrences(string text, string part)
	{
		int n = 0;
		for (int at = text.IndexOf(part); at >= 0; at = text.IndexOf(part, at + part.Length))
			n++;
		return n;
	}

	// The Kakao and invite tabs, which FriendMngUI.Start blocks: their clicks open nothing, the tab shown stays.
	[Fact]
	public void KakaoAndInviteTabs_StayBlocked()
	{
		Run(OpenFriends +
			"send FriendTabs/Tab_KakaoFriend OnClick\n" +
			"send FriendTabs/Tab_InviteFriend OnClick\n" +
			"send FriendTabs/Tab_FindFriend OnClick\n" +
			"#until shows PN_FindGameFriend/FindFriend\n" +
			"send FriendTabs/Tab_KakaoFriend OnClick\n" +
			"send FriendTabs/Tab_InviteFriend OnClick\n" +
			"show FriendUI_AnchorCenter\n");

		string screen = Shown("FriendUI_AnchorCenter");
		Assert.Contains("PN_FindGameFriend", screen);
		Assert.DoesNotContain("PN_FriendMngBody_Kakao", screen);
		Assert.DoesNotContain("PN_InviteFriend", screen);
		AssertNoException();
	}

	// Find by name: nothing is sent while the input is empty; each name typed is sent, and the user found is listed.
	[Fact]
	public void FindFriend_SendsTheTypedName_NotAnEmptyOne()
	{
		Run(OpenFriends +
			"send FriendTabs/Tab_FindFriend OnClick\n" +
			"#until count RecomendFrGrid/FriendRecomendItem(Clone) 2\n" +
			"send FindFriend/BT_FindFriend OnClick\n" +
			"type FindFriend/InputFindFriend Rival\n" +
			"send FindFriend/BT_FindFriend OnClick\n" +
			"#until count RecomendFrGrid/FriendRecomendItem(Clone) 1\n" +
			"type FindFriend/InputFindFriend Champion\n" +
			"send FindFriend/BT_FindFriend OnClick\n" +
			"#until sent 66 x2\n" +
			"#until count RecomendFrGrid/FriendRecomendItem(Clone) 1\n" +
			"show RecomendFrGrid\n");

		Assert.Equal(new[] { "Rival", "Champion" }, SentValues("66", "search_text"));
		Assert.Contains("SP_SharedHero  sprite Icon_Summoner", Shown("RecomendFrGrid"));
		AssertNoException();
	}

	// Recommended friends: the answer's two users are listed; each row's request sends its user and the row leaves.
	[Fact]
	public void RecommendedFriends_EachRowsRequestSendsItsUser()
	{
		Run(OpenFriends +
			"send FriendTabs/Tab_FindFriend OnClick\n" +
			"#until count RecomendFrGrid/FriendRecomendItem(Clone) 2\n" +
			"show RecomendFrGrid\n" +
			"send RecomendFrGrid/FriendRecomendItem(Clone)[2]/BT_FriendRec OnClick\n" +
			"#until box FriendRecMessage Rookie\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until count RecomendFrGrid/FriendRecomendItem(Clone) 1\n" +
			"send RecomendFrGrid/FriendRecomendItem(Clone)/BT_FriendRec OnClick\n" +
			"#until box FriendRecMessage Stranger\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until count RecomendFrGrid/FriendRecomendItem(Clone) 0\n");

		string rows = Shown("RecomendFrGrid");
		Assert.True(rows.IndexOf("Icon_Summoner") >= 0 && rows.IndexOf("Icon_Summoner") < rows.IndexOf("Icon_Berserker"), rows);
		Assert.Equal(new[] { "108", "104" }, SentValues("67", "friend_seq"));
		AssertNoException();
	}

	// Accept: each waiting row's accept sends its user; the accepted friend (the answer's) joins the game list.
	[Fact]
	public void WaitingFriends_AcceptSendsEachRowsUser_AndTheFriendIsListed()
	{
		Run(OpenFriends +
			"send FriendTabs/Tab_FindFriend OnClick\n" +
			"#until count WaitAcceptFrGrid/FriendWaitItem(Clone) 2\n" +
			"send WaitAcceptFrGrid/FriendWaitItem(Clone)[2]/BT_AcceptFriend OnClick\n" +
			"#until count WaitAcceptFrGrid/FriendWaitItem(Clone) 1\n" +
			"send WaitAcceptFrGrid/FriendWaitItem(Clone)/BT_AcceptFriend OnClick\n" +
			"#until count WaitAcceptFrGrid/FriendWaitItem(Clone) 0\n" +
			"show PN_FindGameFriend/LB_WaitAcceptFriendCount\n" +
			"send FriendTabs/Tab_GameFriend OnClick\n" +
			"#until count GridFriendList/FriendGameItem(Clone) 4\n" +
			"show GridFriendList\n");

		Assert.Equal(new[] { "107", "104" }, SentValues("68", "friend_seq"));
		Assert.Contains("label \"0 / 30\"", Shown("PN_FindGameFriend/LB_WaitAcceptFriendCount"));
		Assert.Contains("SP_SharedHero  sprite Icon_Summoner", Shown("GridFriendList"));
		AssertNoException();
	}

	// Deny: each waiting row's deny sends its user; nobody joins the game list.
	[Fact]
	public void WaitingFriends_DenySendsEachRowsUser()
	{
		Run(OpenFriends +
			"send FriendTabs/Tab_FindFriend OnClick\n" +
			"#until count WaitAcceptFrGrid/FriendWaitItem(Clone) 2\n" +
			"send WaitAcceptFrGrid/FriendWaitItem(Clone)[2]/BT_DenyFriend OnClick\n" +
			"#until count WaitAcceptFrGrid/FriendWaitItem(Clone) 1\n" +
			"send WaitAcceptFrGrid/FriendWaitItem(Clone)/BT_DenyFriend OnClick\n" +
			"#until count WaitAcceptFrGrid/FriendWaitItem(Clone) 0\n" +
			"send FriendTabs/Tab_GameFriend OnClick\n" +
			"#until count GridFriendList/FriendGameItem(Clone) 3\n");

		Assert.Equal(new[] { "107", "104" }, SentValues("69", "friend_seq"));
		AssertNoException();
	}

	// Remove: the row's remove asks, then sends its friend; the rows left show the others.
	[Fact]
	public void RemoveFriend_SendsEachRowsFriend()
	{
		Run(OpenFriends +
			"send GridFriendList/FriendGameItem(Clone)[3]/BT_DeleteFriend OnClick\n" +
			"#until box FriendRemoveMsg Friend3\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until count GridFriendList/FriendGameItem(Clone) 2\n" +
			"send GridFriendList/FriendGameItem(Clone)/BT_DeleteFriend OnClick\n" +
			"#until box FriendRemoveMsg Friend1\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until count GridFriendList/FriendGameItem(Clone) 1\n" +
			"show GridFriendList\n");

		Assert.Equal(new[] { "103", "101" }, SentValues("99", "friend_seq"));
		Assert.Contains("sprite Icon_Priest", Shown("GridFriendList"));
		AssertNoException();
	}

	// Hearts: with no friend checked the game says so; a row's heart sends its friend, the checked friends' hearts the
	// checked one; each row sent to waits its day (24:00) and the others stay ready.
	[Fact]
	public void Hearts_ARowsAndTheCheckedFriends()
	{
		Run(OpenFriends +
			"send PN_FriendMngBody/BT_SendHeartFriends OnClick\n" +
			"#until box SendHeartNoFriendsMessage\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until closed\n" +
			"send GridFriendList/FriendGameItem(Clone)[2]/Buttons/BT_GiveFriendHeart OnClick\n" +
			"#until box DoSendHeart Friend2\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until sent 62\n" +
			"send GridFriendList/FriendGameItem(Clone)[3]/BT_SendHeartChkBox OnClick\n" +
			"send PN_FriendMngBody/BT_SendHeartFriends OnClick\n" +
			"#until box SendHeartGameFriendsMessage\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until sent 62 x2\n" +
			"send FriendTabs/Tab_FindFriend OnClick\n" +
			"#until shows PN_FindGameFriend/FindFriend\n" +
			"send FriendTabs/Tab_GameFriend OnClick\n" +
			"#until count GridFriendList/FriendGameItem(Clone) 3\n" +
			"show GridFriendList\n");

		Assert.Equal(new[] { "102", "103" }, SentValues("62", "friend_seq1"));
		string rows = Shown("GridFriendList");
		Assert.Equal(2, Occurrences(rows, "LbGiveFriendHeart  label \"24:00\""));
		Assert.Equal(1, Occurrences(rows, "LbGiveFriendHeart  label \"FriendSend\""));
		AssertNoException();
	}

	// Friend battle from a row: the battle box for that friend, whose 4 vs 4 sends the friend and leaves for the battle.
	[Fact]
	public void FriendBattle_FromARow_SendsThatFriend()
	{
		Run(OpenFriends +
			"send GridFriendList/FriendGameItem(Clone)[2]/Buttons/BT_FriendBattle OnClick\n" +
			"#until shows PopupMessageBox_FriendBattle\n" +
			"send PopupMessageBox_FriendBattle OnClick_FriendBattle4vs4\n" +
			"#until sent 63\n" +
			"#until left\n");

		Assert.Equal(new[] { "102" }, SentValues("63", "friend_seq"));
		Assert.NotEqual(SceneTable.Lobby, Application.loadedLevel);
		AssertNoException();
	}

	// ---- the visit ----

	static string VisitFirstRow(string nickName)
	{
		return "send GridFriendList/FriendGameItem(Clone)/BT_VisitFriend OnClick\n" +
			"#until box NoticeWinBodyMsg " + nickName + "\nsend PopupMessageBox OnClick_Confirm\n#until shows FriendVisitUI/FriendVisitMain\n#until ready\n";
	}

	// A friend row's visit hands its user to the visit: each row's visit asks for its friend, and the screen shows that
	// friend (name, hero, guild, the party's hero).
	[Fact]
	public void Visit_FromEachFriendRow_AsksForThatFriend()
	{
		Run(OpenFriends +
			"send GridFriendList/FriendGameItem(Clone)[2]/BT_VisitFriend OnClick\n" +
			"#until box NoticeWinBodyMsg Friend2\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until shows FriendVisitUI/FriendVisitMain\n" +
			"#until ready\n" +
			"show FriendVisitUI/FriendVisitMain/Anchor_Top\n" +
			"send MainLobbyController ReturnLobby\n" +
			"#until count GridFriendList/FriendGameItem(Clone) 3\n" +
			"#until ready\n" +
			VisitFirstRow("Friend3") +
			"show FriendVisitUI/FriendVisitMain\n");

		// The list made again on the way back hands its rows out anew: the first row is now Friend3's.
		Assert.Equal(new[] { "102", "103" }, SentValues("90", "friend_seq"));
		Assert.Contains("Label_Name  label \"Friend2\"", Shown("FriendVisitUI/FriendVisitMain/Anchor_Top"));
		string visit = Shown("FriendVisitUI/FriendVisitMain");
		Assert.Contains("Label_Name  label \"Friend3\"", visit);
		Assert.Contains("Photo  sprite Icon_Shaman", visit);
		Assert.Contains("Label_Guild  label \"" + string.Format(Localization.Get("ProfileGuild"), "OtherGuild") + "\"", visit);
		Assert.Contains("Label_Name  label \"シャーマン\"", visit);
		AssertNoException();
	}

	// The visit's friend request, hero list and guild visit ask for the visited user (and the hero list for its first
	// hero's items) and show the answers: the user's heroes, its guild (another one, which the account may ask to join)
	// with that guild's members.
	[Fact]
	public void Visit_FriendRequestHeroListAndGuildVisit_AskForTheVisitedUser()
	{
		Run(OpenFriends + VisitFirstRow("Friend1") +
			"send Panel_Bottom_Menu/BtFriendReq OnClick\n" +
			"#until box FriendRecMessage Friend1\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until sent 67\n" +
			"send Panel_Bottom_Menu/BtFriendHeroList OnClick\n" +
			"#until sent 92\n" +
			"#until shows PopupUI_FriendHeroView/Anchor_Center/PnHeroView/HeroList/Panel_HeroTable/HeroTable/HeroItemButton(Clone)\n" +
			"#until ready\n" +
			"show PopupUI_FriendHeroView/Anchor_Center/PnHeroView/HeroList\n" +
			"send MainLobbyController ReturnLobby\n" +
			"#until shows FriendVisitUI/FriendVisitMain\n" +
			"#until ready\n" +
			"send Panel_Bottom_Menu/BtGuildVisit OnClick\n" +
			"#until shows PopupUI_GuildInfo/Anchor_Center/PN_GuildInfo/GuildInfo/BT_SendJoinGuild\n" +
			"#until count GuildUserListGrid/UIGuildUserItem(Clone) 2\n" +
			"#until ready\n" +
			"show " + GuildInfoPath + "\n");

		Assert.Equal(new[] { "101" }, SentValues("67", "friend_seq"));
		Assert.Equal(new[] { "101" }, SentValues("91", "friend_seq"));
		Assert.Equal(new[] { "101" }, SentValues("92", "friend_seq"));
		Assert.Equal(new[] { "1101" }, SentValues("92", "hero_seq"));
		Assert.Equal(new[] { "200501" }, SentValues("27", "guild_seq"));
		Assert.Contains("LB_HeroName  label \"メイジ\"", Shown("PopupUI_FriendHeroView/Anchor_Center/PnHeroView/HeroList"));
		string guild = Shown(GuildInfoPath);
		Assert.Contains("LB_GuildName  label \"OtherGuild\"", guild);
		Assert.Contains("LB_UserName  label \"Friend1\"", guild);
		Assert.Contains("LB_UserName  label \"Friend3\"", guild);
		Assert.DoesNotContain("Tester", guild);
		AssertNoException();
	}

	// ---- mentees ----

	const string OpenMentees = "send FriendTabs/Tab_RecomendFriend OnClick\n#until shows PN_RecomendFriend/Button_WaitFriendList\n";

	// The mentee list: each row's remove asks, then sends its mentee, and the row leaves.
	[Fact]
	public void Mentees_RemoveSendsEachRowsMentee()
	{
		Run(OpenFriends + OpenMentees +
			"#until count MenteeGrid/MenteeItem(Clone) 2\n" +
			"send MenteeGrid/MenteeItem(Clone)[2]/BT_DeleteFriend OnClick\n" +
			"#until box MenteeRemoveMsg Mentee\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until count MenteeGrid/MenteeItem(Clone) 1\n" +
			"send MenteeGrid/MenteeItem(Clone)/BT_DeleteFriend OnClick\n" +
			"#until box MenteeRemoveMsg Pupil\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until count MenteeGrid/MenteeItem(Clone) 0\n");

		Assert.Equal(new[] { "105", "106" }, SentValues("153", "mentee_seq"));
		AssertNoException();
	}

	const string OpenApplicants = "send PN_RecomendFriend/Button_WaitFriendList OnClick\n#until count ApplicantGrid/FriendWaitItem(Clone) 2\n";

	// Accept: each applicant row's accept sends its applicant (of the shipped two), who becomes a mentee beside the two.
	[Fact]
	public void Applicants_AcceptSendsEachRowsApplicant_WhoBecomesAMentee()
	{
		Run(OpenFriends + OpenMentees + OpenApplicants +
			"send ApplicantGrid/FriendWaitItem(Clone)[2]/BT_AcceptFriend OnClick\n" +
			"#until count ApplicantGrid/FriendWaitItem(Clone) 1\n" +
			"send ApplicantGrid/FriendWaitItem(Clone)/BT_AcceptFriend OnClick\n" +
			"#until count ApplicantGrid/FriendWaitItem(Clone) 0\n" +
			"send PN_RecomendFriend/Button_RecFriendList OnClick\n" +
			"#until count MenteeGrid/MenteeItem(Clone) 4\n" +
			"show MenteeGrid\n");

		Assert.Equal(new[] { "108", "107" }, SentValues("148", "mentee_seq"));
		Assert.Equal(4, Occurrences(Shown("MenteeGrid"), "MenteeItem(Clone)"));
		AssertNoException();
	}

	// Deny: each applicant row's deny sends its applicant; no mentee comes of it (the account's two stay).
	[Fact]
	public void Applicants_DenySendsEachRowsApplicant()
	{
		Run(OpenFriends + OpenMentees + OpenApplicants +
			"send ApplicantGrid/FriendWaitItem(Clone)[2]/BT_DenyFriend OnClick\n" +
			"#until count ApplicantGrid/FriendWaitItem(Clone) 1\n" +
			"send ApplicantGrid/FriendWaitItem(Clone)/BT_DenyFriend OnClick\n" +
			"#until count ApplicantGrid/FriendWaitItem(Clone) 0\n" +
			"send PN_RecomendFriend/Button_RecFriendList OnClick\n" +
			"#until shows PN_RecomendFriend/PN_RecFriendList\n" +
			"show PN_RecomendFriend/PN_RecFriendList\n");

		Assert.Equal(new[] { "108", "107" }, SentValues("149", "mentee_seq"));
		Assert.Equal(2, Occurrences(Shown("PN_RecomendFriend/PN_RecFriendList"), "MenteeItem(Clone)"));
		AssertNoException();
	}

	// ---- guild ----

	const string FindGuilds = "send GuildTabSet/Tab_FindGuild OnClick\n#until shows PN_GuildFind/BT_FindGuild\n" +
		"type Input_FindGuildName Guild\nsend PN_GuildFind/BT_FindGuild OnClick\n#until count GuildFindGrid/UIGuildInfoItem(Clone) 2\n";
	const string GuildInfoPath = "PopupUI_GuildInfo/Anchor_Center/PN_GuildInfo";

	// Create, for an account without a guild: the name is checked (empty, too short) before the typed one is sent, with
	// the popup's own mark (the first) when none is picked; the new guild is shown with that name and mark and the account
	// as its master.
	[Fact]
	public void GuildCreate_ChecksTheName_ThenSendsIt()
	{
		Run(OpenGuild +
			"#until shows Pn_MyGuild_None/BT_OpenMakeGuild\n" +
			"#until ready\n" +
			"send Pn_MyGuild_None/BT_OpenMakeGuild OnClick\n" +
			"#until shows GuildMngBaseLeft/Input_GuildName\n" +
			"send GuildMngBaseLeft/BT_MakeGuild OnClick\n" +
			"#until box ErrorGuildName\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"type GuildMngBaseLeft/Input_GuildName Abc\n" +
			"send GuildMngBaseLeft/BT_MakeGuild OnClick\n" +
			"#until box ErrorGuildName\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"type GuildMngBaseLeft/Input_GuildName Knights77\n" +
			"send GuildMngBaseLeft/BT_MakeGuild OnClick\n" +
			"#until sent 28\n" +
			"#until shows " + GuildInfoPath + "/BT_GuildOut\n" +
			"show " + GuildInfoPath + "\n", NoGuild);

		Assert.Equal(new[] { "Knights77" }, SentValues("28", "guild_name"));
		Assert.Equal(new[] { "Icon_guildmark_01" }, SentValues("28", "guild_mark"));
		string info = Shown(GuildInfoPath);
		Assert.Contains("LB_GuildName  label \"Knights77\"", info);
		Assert.Contains("SP_GuildIcon  sprite Icon_guildmark_01", info);
		Assert.Contains("LB_UserName  label \"Tester\"", info);
		Assert.Contains("SP_Grademark  sprite GuildMaster", info);
		AssertNoException();
	}

	// Find by name: a name under two letters is refused; each name typed is sent, the guilds found listed (the account's
	// own with no visit button).
	[Fact]
	public void GuildFind_ChecksTheName_ThenSendsEachOne()
	{
		Run(OpenGuild + MyGuild +
			"send GuildTabSet/Tab_FindGuild OnClick\n" +
			"#until shows PN_GuildFind/BT_FindGuild\n" +
			"type Input_FindGuildName O\n" +
			"send PN_GuildFind/BT_FindGuild OnClick\n" +
			"#until box ErrorGuildFind\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"type Input_FindGuildName Other\n" +
			"send PN_GuildFind/BT_FindGuild OnClick\n" +
			"#until count GuildFindGrid/UIGuildInfoItem(Clone) 2\n" +
			"type Input_FindGuildName Test\n" +
			"send PN_GuildFind/BT_FindGuild OnClick\n" +
			"#until sent 36 x2\n" +
			"#until count GuildFindGrid/UIGuildInfoItem(Clone) 2\n" +
			"show PN_GuildFind/PN_GuildFindList\n");

		Assert.Equal(new[] { "Other", "Test" }, SentValues("36", "guild_name"));
		string rows = Shown("PN_GuildFind/PN_GuildFindList");
		int other = rows.IndexOf("LB_GuildName  label \"OtherGuild\"");
		Assert.True(rows.IndexOf("LB_GuildName  label \"TestGuild\"") >= 0 && rows.IndexOf("LB_GuildName  label \"TestGuild\"") < other, rows);
		Assert.Equal(1, Occurrences(rows, "BT_VisitGuild"));
		Assert.True(rows.IndexOf("BT_VisitGuild") > other, rows);
		AssertNoException();
	}

	// Info: a found guild's visit asks for that guild and shows it with its join button, which an account in a guild is
	// refused; the account's own guild shows its hearts and leave.
	[Fact]
	public void GuildInfo_OfAFoundGuild_AndOfTheAccounts()
	{
		Run(OpenGuild + MyGuild + FindGuilds +
			"send GuildFindGrid/UIGuildInfoItem(Clone)[2]/BT_VisitGuild OnClick\n" +
			"#until shows " + GuildInfoPath + "/GuildInfo/BT_SendJoinGuild\n" +
			"show " + GuildInfoPath + "\n" +
			"send GuildInfo/BT_SendJoinGuild OnClick\n" +
			"#until box ErrorGuildIn\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"send GuildTabSet/Tab_MyGuild OnClick\n" +
			"#until shows " + GuildInfoPath + "/BT_GuildOut\n" +
			"show " + GuildInfoPath + "/GuildInfo\n");

		Assert.Equal(new[] { "200501" }, SentValues("27", "guild_seq"));
		Assert.Empty(SentValues("35", "guild_seq"));
		string other = Shown(GuildInfoPath);
		Assert.Contains("LB_GuildName  label \"OtherGuild\"", other);
		Assert.DoesNotContain("BT_GuildOut", other);
		Assert.DoesNotContain("GuildSendHeart", other);
		string mine = Shown(GuildInfoPath + "/GuildInfo");
		Assert.Contains("LB_GuildName  label \"TestGuild\"", mine);
		Assert.Contains("GuildSendHeart", mine);
		AssertNoException();
	}

	// Join, for an account without a guild: a full guild that lets members in at once refuses it (the first guild found,
	// TestGuild, answered so); the visited guild's join sends that guild; the answer's guild takes requests.
	[Fact]
	public void GuildJoin_SendsTheVisitedGuild_AFullAutoJoiningOneRefuses()
	{
		Dictionary<string, Action<JObject>> answers = new Dictionary<string, Action<JObject>>(NoGuild);
		answers["27/guild_seq=500"] = j =>
		{
			JObject guild = (JObject)j["guild_info"][0];
			guild["guild_seq"] = guild["uid"] = "500";
			guild["guildname"] = "TestGuild";
			guild["is_auto"] = "1";
			guild["max_member"] = "1";
		};
		Run(OpenGuild +
			"#until shows Pn_MyGuild_None/BT_OpenMakeGuild\n" +
			"#until ready\n" +
			FindGuilds +
			"send GuildFindGrid/UIGuildInfoItem(Clone)[1]/BT_VisitGuild OnClick\n" +
			"#until shows " + GuildInfoPath + "/GuildInfo/BT_SendJoinGuild\n" +
			"#until idle\n" +
			"send GuildInfo/BT_SendJoinGuild OnClick\n" +
			"#until shows PopupMessageBox\n" +
			"show PopupMessageBox\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"send GuildTabSet/Tab_RecGuild OnClick\n" +
			FindGuilds +
			"send GuildFindGrid/UIGuildInfoItem(Clone)[1]/BT_VisitGuild OnClick\n" +
			"#until sent 27 x2\n" +
			"#until idle\n" +
			"send GuildInfo/BT_SendJoinGuild OnClick\n" +
			"#until box GuildSnedJoinMsg\n", answers);

		Assert.Contains("Label_Desc  label \"" + string.Format(Localization.Get("ErrorGuildFullNoJoin"), 1) + "\"", Shown("PopupMessageBox"));
		// The list made again hands its rows out anew: its first row is now OtherGuild's.
		Assert.Equal(new[] { "500", "200501" }, SentValues("27", "guild_seq"));
		Assert.Equal(new[] { "200501" }, SentValues("35", "guild_seq"));
		AssertNoException();
	}

	const string ManageGuild = "send GuildTabSet/Tab_ManageGuild OnClick\n#until shows GuildMngBaseLeft/BT_FindMark\n";

	// The manage mode's applicants: a row's accept sends its user, the row leaves and the new member (the answer's) joins
	// the guild's members.
	[Fact]
	public void GuildApplicants_AcceptSendsTheRowsUser_WhoJoinsTheMembers()
	{
		Run(OpenGuild + MyGuild + ManageGuild +
			"#until count GuildWaitGrid/GuildApplyWaitItem(Clone) 2\n" +
			"send GuildWaitGrid/GuildApplyWaitItem(Clone)/BT_ApplyJoin OnClick\n" +
			"#until count GuildWaitGrid/GuildApplyWaitItem(Clone) 1\n" +
			"show GuildWaitGrid\n" +
			"send GuildTabSet/Tab_MyGuild OnClick\n" +
			"#until count GuildUserListGrid/UIGuildUserItem(Clone) 4\n" +
			"show GuildUserListGrid\n");

		Assert.Equal(new[] { "104" }, SentValues("39", "target_seq"));
		Assert.Contains("LbUserName  label \"Newcomer\"", Shown("GuildWaitGrid"));
		Assert.Contains("LB_UserName  label \"Stranger\"", Shown("GuildUserListGrid"));
		AssertNoException();
	}

	// The manage mode's applicants: each row's deny sends its user, and the row leaves.
	[Fact]
	public void GuildApplicants_DenySendsEachRowsUser()
	{
		Run(OpenGuild + MyGuild + ManageGuild +
			"#until count GuildWaitGrid/GuildApplyWaitItem(Clone) 2\n" +
			"send GuildWaitGrid/GuildApplyWaitItem(Clone)[2]/BT_DenyJoin OnClick\n" +
			"#until count GuildWaitGrid/GuildApplyWaitItem(Clone) 1\n" +
			"send GuildWaitGrid/GuildApplyWaitItem(Clone)/BT_DenyJoin OnClick\n" +
			"#until count GuildWaitGrid/GuildApplyWaitItem(Clone) 0\n");

		Assert.Equal(new[] { "107", "104" }, SentValues("40", "target_seq"));
		AssertNoException();
	}

	// Modify: the master's new notice and mark are sent as the manage mode closes, and the guild shows them.
	[Fact]
	public void GuildModify_SendsTheNewNoticeAndMark()
	{
		Run(OpenGuild + MyGuild + ManageGuild +
			"type GuildMngBaseLeft/Input_GuildDesc \"Raid at nine\"\n" +
			"send GuildMngBaseLeft/BT_FindMark OnClick\n" +
			"send MarkTable/GuildMarkItem(Clone)[3] OnClick\n" +
			"send GuildTabSet/Tab_MyGuild OnClick\n" +
			"#until sent 38\n" +
			"#until idle\n" +
			"send GuildTabSet/Tab_RankGuild OnClick\n" +
			"#until shows PN_GuildRank\n" +
			"send GuildTabSet/Tab_MyGuild OnClick\n" +
			"#until shows " + GuildInfoPath + "/BT_GuildOut\n" +
			"show " + GuildInfoPath + "/GuildInfo\n");

		Assert.Equal(new[] { "Raid at nine" }, SentValues("38", "guild_message"));
		Assert.Equal(new[] { "Icon_guildmark_03" }, SentValues("38", "guild_mark"));
		string info = Shown(GuildInfoPath + "/GuildInfo");
		Assert.Contains("LB_GuildNotice  label \"Raid at nine\"", info);
		Assert.Contains("SP_GuildIcon  sprite Icon_guildmark_03", info);
		AssertNoException();
	}

	// Members: the guild's members with their grades; a member's row opens that member's box, whose friend request and
	// visit send that member.
	[Fact]
	public void GuildMembers_ARowsBoxSendsItsMember()
	{
		Run(OpenGuild + MyGuild +
			"show GuildUserListGrid\n" +
			"send GuildUserListGrid/UIGuildUserItem(Clone)[2] OnClick\n" +
			"#until shows Popup_VisitUser\n" +
			"show Popup_VisitUser\n" +
			"send BaseButtonSet/BtFriendReq OnClick\n" +
			"#until box FriendRecMessage Friend2\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until sent 67\n" +
			"send GuildUserListGrid/UIGuildUserItem(Clone)[1] OnClick\n" +
			"#until shows Popup_VisitUser\n" +
			"send BaseButtonSet/BtVisit OnClick\n" +
			"#until box NoticeWinBodyMsg Friend1\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until sent 90\n" +
			"#until shows FriendVisitUI/FriendVisitMain\n");

		string rows = Shown("GuildUserListGrid");
		int friend2 = rows.IndexOf("LB_UserName  label \"Friend2\""), tester = rows.IndexOf("LB_UserName  label \"Tester\"");
		Assert.True(rows.IndexOf("LB_UserName  label \"Friend1\"") < friend2 && friend2 < tester, rows);
		Assert.True(rows.IndexOf("SP_Grademark  sprite GuildElder") > friend2 && rows.IndexOf("SP_Grademark  sprite GuildMaster") > tester, rows);
		Assert.Contains("LbName  label \"Friend2\"", Shown("Popup_VisitUser"));
		Assert.Equal(new[] { "102" }, SentValues("67", "friend_seq"));
		Assert.Equal(new[] { "101" }, SentValues("90", "friend_seq"));
		AssertNoException();
	}

	const string MemberBox = "#until shows Popup_VisitUser/GuildButtonSet\n";
	// The master makes the second member (Friend2, the elder) master, confirmed and done.
	const string SecondMemberMadeMaster = "send GuildUserListGrid/UIGuildUserItem(Clone)[2] OnClick\n" + MemberBox +
		"send GuildButtonSet/BtChangeGrade01 OnClick\n" +
		"#until box GuildSetGradeMessage2 Friend2 GuildGradeMasterBt\nsend PopupMessageBox OnClick_Confirm\n" +
		"#until box GuildSetGradeMessage Friend2 GuildGradeMasterBt\nsend PopupMessageBox OnClick_Confirm\n";
	static readonly Dictionary<string, Action<JObject>> OnAWeekday = new Dictionary<string, Action<JObject>> { { "4", j => At(j, Weekday) } };

	// Kick: the master's kick of a member asks, sends that member, and the list loses the row.
	[Fact]
	public void GuildKick_SendsEachKickedMember()
	{
		Run(OpenGuild + MyGuild +
			"send GuildUserListGrid/UIGuildUserItem(Clone)[2] OnClick\n" + MemberBox +
			"send GuildButtonSet/BtChangeGrade03 OnClick\n" +
			"#until box GuildBanMessage2 Friend2\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until box GuildBanMessage Friend2\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until count GuildUserListGrid/UIGuildUserItem(Clone) 2\n" +
			"#until closed\n" +
			"send GuildUserListGrid/UIGuildUserItem(Clone)[1] OnClick\n" + MemberBox +
			"send GuildButtonSet/BtChangeGrade03 OnClick\n" +
			"#until box GuildBanMessage2 Friend1\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until count GuildUserListGrid/UIGuildUserItem(Clone) 1\n" +
			"show GuildUserListGrid\n", OnAWeekday);

		Assert.Equal(new[] { "102", "101" }, SentValues("34", "select_user_seq"));
		Assert.Contains("LB_UserName  label \"Tester\"", Shown("GuildUserListGrid"));
		AssertNoException();
	}

	// Master and elder: a member is no master's heir (only an elder is); the member made elder, then member again; the
	// elder made master, which leaves the account a member. Each sends its member.
	[Fact]
	public void GuildGrades_ElderMemberAndMaster_SendTheirMember()
	{
		Func<string, string> confirmed = values => "#until box GuildSetGradeMessage2 " + values + "\nsend PopupMessageBox OnClick_Confirm\n";
		Func<string, string> done = values => "#until box GuildSetGradeMessage " + values + "\nsend PopupMessageBox OnClick_Confirm\n#until closed\n";
		Run(OpenGuild + MyGuild +
			"send GuildUserListGrid/UIGuildUserItem(Clone)[1] OnClick\n" + MemberBox +
			"send GuildButtonSet/BtChangeGrade01 OnClick\n" +
			"#until box ErrorGuildNotElder\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"send GuildButtonSet/BtChangeGrade02 OnClick\n" + confirmed("Friend1 GuildGradeElderBt") + "#until sent 31\n" + done("Friend1 GuildGradeElderBt") +
			"send GuildUserListGrid/UIGuildUserItem(Clone)[1] OnClick\n" + MemberBox +
			"send GuildButtonSet/BtChangeGrade02 OnClick\n" + confirmed("Friend1 GuildGradeMember") + "#until sent 32\n" + done("Friend1 GuildGradeMember") +
			"send GuildUserListGrid/UIGuildUserItem(Clone)[2] OnClick\n" + MemberBox +
			"send GuildButtonSet/BtChangeGrade01 OnClick\n" + confirmed("Friend2 GuildGradeMasterBt") + "#until sent 30\n" + done("Friend2 GuildGradeMasterBt") +
			"show GuildUserListGrid\n");

		Assert.Equal(new[] { "101" }, SentValues("31", "select_user_seq"));
		Assert.Equal(new[] { "101" }, SentValues("32", "select_user_seq"));
		Assert.Equal(new[] { "102" }, SentValues("30", "select_user_seq"));
		string rows = Shown("GuildUserListGrid");
		Assert.Equal(1, Occurrences(rows, "SP_Grademark"));
		Assert.True(rows.IndexOf("SP_Grademark  sprite GuildMaster") > rows.IndexOf("Friend2") && rows.IndexOf("SP_Grademark") < rows.IndexOf("Tester"), rows);
		AssertNoException();
	}

	// Hearts to the guild: more than the account holds is refused; a gift sends its kind, and the guild's hearts grow
	// while the gifts wait their time.
	[Fact]
	public void GuildHearts_SendTheGiftsKind()
	{
		Run(OpenGuild + MyGuild +
			"send GuildSendHeart/BT_SendHeart20 OnClick\n" +
			"#until box ErrorLowHeart\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"send GuildSendHeart/BT_SendHeart10 OnClick\n" +
			"#until sent 29\n" +
			"#until shows GuildSendHeart/LB_GuildHeartTime\n" +
			"show " + GuildInfoPath + "/GuildInfo\n");

		Assert.Equal(new[] { ((int)WebProtocol_GuildGiveHeart.EDonationType.HeartNew50).ToString() }, SentValues("29", "donation_type"));
		string info = Shown(GuildInfoPath + "/GuildInfo");
		Assert.Contains("LB_GuildHeartCount  label \"90\"", info);
		Assert.Matches("LB_GuildHeartTime  label \"[^\"]*[0-9]", info);
		AssertNoException();
	}

	// The guild message: a message over thirty letters is refused; the master's message typed is sent.
	[Fact]
	public void GuildMessage_ChecksItsLength_ThenSendsIt()
	{
		Run(OpenGuild + MyGuild + ManageGuild +
			"type GuildSendMsg/Input_GuildSend \"A message of more than thirty letters\"\n" +
			"send GuildSendMsg/BT_SendGuild OnClick\n" +
			"#until box GuildSendMsgWarning\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until box MessageLengOver 30\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"type GuildSendMsg/Input_GuildSend \"Raid tonight\"\n" +
			"send GuildSendMsg/BT_SendGuild OnClick\n" +
			"#until box GuildSendMsgWarning\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until box GuildSendMsgComplete\n");

		Assert.Equal(new[] { "Raid tonight" }, SentValues("105", "message"));
		AssertNoException();
	}

	// Leave: the master of a guild with members is refused; once the elder is master, the account leaves, and with no
	// guild in the answer the recommended guilds show.
	[Fact]
	public void GuildLeave_TheMasterIsRefused_AMemberLeaves()
	{
		Dictionary<string, Action<JObject>> answers = new Dictionary<string, Action<JObject>>(OnAWeekday);
		answers["98"] = NoGuild["98"];
		Run(OpenGuild + MyGuild +
			"send " + GuildInfoPath + "/BT_GuildOut OnClick\n" +
			"#until box ErrorGuildMasterOut\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			SecondMemberMadeMaster +
			"send " + GuildInfoPath + "/BT_GuildOut OnClick\n" +
			"#until box GuildOutMessage\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"#until count RecGuildGrid/UIGuildInfoItem(Clone) 1\n" +
			"show GuildUI\n", answers);

		Assert.Equal(new[] { "500" }, SentValues("33", "guild_seq"));
		Assert.Contains("PN_RecGuildList", Shown("GuildUI"));
		AssertNoException();
	}

	// The guild raid's time (Sunday, and Monday's first half hour as here): the master's kick of a member and, once the elder
	// is master, the leave are refused and send nothing. The guild raid screen (the lobby's guild tower button): the boss
	// of the raid's map and its health from the answer.
	[Fact]
	public void GuildRaidTime_RefusesKickAndLeave_AndTheRaidScreenShowsTheBoss()
	{
		Run(OpenGuild + MyGuild +
			"send GuildUserListGrid/UIGuildUserItem(Clone)[2] OnClick\n" + MemberBox +
			"send GuildButtonSet/BtChangeGrade03 OnClick\n" +
			"#until box ErrorRaidTimeNotOut\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			SecondMemberMadeMaster +
			"send " + GuildInfoPath + "/BT_GuildOut OnClick\n" +
			"#until box ErrorRaidTimeNotOut\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"send MainLobbyController OnClickModeGuildTowerUI\n" +
			"#until shows PopupUI_GuildRaidBossView/Anchor_Center/Pn_Root\n" +
			"show PopupUI_GuildRaidBossView\n", new Dictionary<string, Action<JObject>> { { "4", j => At(j, RaidTime) } });

		Assert.Empty(SentValues("34", "select_user_seq"));
		Assert.Equal(new[] { "102" }, SentValues("30", "select_user_seq"));
		Assert.Empty(SentValues("33", "guild_seq"));

		string raid = Shown("PopupUI_GuildRaidBossView");
		Assert.Contains("LB_Title  label \"GuildRaidBossTitle2\"", raid);
		Assert.Contains("Label_HeroName  label \"オーク\"", raid);
		Assert.Contains("LbHPAmount  label \"100.00%\"", raid);
		AssertNoException();
	}
}
