/*
 * Builds a fresh scene per test, feeds it the same typed commands a user would give, and checks
 * the visible state, the completion count and the saved progress file. The timed waits trace when
 * each game hands back to target scanning and when the coin lands in the bottom panel. The
 * prize-draw tests point the app at a local HTTP listener and compare the posted form body. Tests
 * run one at a time because every test writes the shared static data path.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays typed lines through the scene of the start (example/Program.cs), in a folder of its own.
public class FifoThekTests
{
	/// <summary>
	/// Reassigned by every Start, so these casts always read the scene built last.
	/// </summary>
	FifoThekGameStateManager m;
	QuizzGameState Quizz => (QuizzGameState)m.quizzGameState;
	CaptureGameState Capture => (CaptureGameState)m.captureGameState;
	MemoryGameState Memory => (MemoryGameState)m.memoryGameState;

	/// <summary>
	/// xUnit makes a new instance for each test, so each one gets an empty temporary folder for its
	/// progress file.
	/// </summary>
	public FifoThekTests() => Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;

	/// <summary>
	/// Tests that never reach the prize draw keep the default URL.
	/// </summary>
	void Start(string url = "http://127.0.0.1:9/") => m = Program.BuildScene(url);
	void Play(params string[] lines) { foreach (string line in lines) Program.Do(m, line); }
	/// <summary>
	/// An answer's colour is the sprite name of the Image on its text's parent.
	/// </summary>
	static string Background(Text answer) => answer.transform.parent.GetComponent<Image>().sprite.name;
	static GameProgress Saved() => JsonUtility.FromJson<GameProgress>(File.ReadAllText(Application.persistentDataPath + "/.fifoprogress.dat"));
	/// <summary>
	/// Includes inactive children, because a matched card is deactivated; Single throws unless
	/// exactly one card has that number.
	/// </summary>
	MemoryCard Card(int number) => Memory.GetComponentsInChildren<MemoryCard>(true).Single(c => c.cardNumber == number);
	/// <summary>
	/// A card counts as face up only while its Image shows its front sprite.
	/// </summary>
	static bool FaceUp(MemoryCard card) => card.GetComponent<Image>().sprite == card.front;

	[Fact]
	public void ScanningOpensTheGameOfTheMarker()
	{
		Start();
		Play("scan Target16");
		// Target16 opens no game, so the state stays on scanning.
		Assert.Equal(FifoThekGameStateManager.GameStateType.TARGET_SCANNING, m.currentGameState);
		Play("lose Target16", "scan Target4");
		Assert.True(Quizz.QuizzPanel.gameObject.activeSelf);
		Assert.Equal("Wann fand das FI-Forum das erste mal statt? ", Quizz.question.text);
		Assert.Equal(new[] { "2000", "2002", "2004" }, new[] { Quizz.answerA.text, Quizz.answerB.text, Quizz.answerC.text });
		Play("lose Target4", "scan Target2");
		Assert.Equal(FifoThekGameStateManager.GameStateType.CAPTURE_GAME, m.currentGameState);
		Assert.False(Quizz.QuizzPanel.gameObject.activeSelf);
		Assert.True(Capture.CapturePanel.gameObject.activeSelf);
	}

	[Fact]
	public void QuizWonByTheRightAnswerOnly()
	{
		Start();
		Play("scan Target1");
		Assert.Equal("Bis zu welchem Betrag benötigt der Kwitt keine TAN-Eingabe?", Quizz.question.text);
		Assert.Equal(new[] { "MonsterAvatar (QUIZZING)" }, Quizz.Avatar.GetComponentsInChildren<AvatarState>(false).Select(a => a.name + " (" + a.state + ")"));
		// A wrong answer only colours its button and leaves the count at zero.
		Play("answer 1");
		Assert.Equal("rot", Background(Quizz.answerA));
		Assert.Equal(0, m.fifoThek.numCompleted);
		Play("answer 3", "wait 0.2");
		Assert.Equal("gruen", Background(Quizz.answerC));
		Assert.Equal("weiss", Background(Quizz.answerA));
		Assert.Equal("MonsterAvatar", m.coin.coin.sprite.name);
		Assert.True(m.coin.coin.gameObject.activeSelf);
		// Two seconds after the right answer the state returns to scanning, and two more move the
		// coin to the bottom panel.
		Play("wait 2");
		Assert.Equal(FifoThekGameStateManager.GameStateType.TARGET_SCANNING, m.currentGameState);
		Play("wait 2");
		Assert.True(m.bottomPanelCoin.coin.gameObject.activeSelf);
		Assert.False(m.bottomPanelCoin.scanningHint.activeSelf);
		Play("lose Target1", "wait 1");
		Assert.True(m.bottomPanelCoin.scanningHint.activeSelf);
		Assert.Equal(1, m.fifoThek.numCompleted);
		// Marker and progress indexes are the target number minus one, so Target1 is index 0.
		Assert.Equal("MonsterAvatar", m.hallenplan.markers[0].sprite.name);
		Assert.True(Saved().targetStates[0]);
		Play("scan Target1");
		Assert.Equal("gruen", Background(Quizz.answerC));
	}

	[Fact]
	public void CaptureCatchesTheFigureOnlyWhenFacingIt()
	{
		Start();
		Play("scan Target2");
		Assert.Equal("Drehen Sie sich und fangen Sie mich, wenn Sie können!", Capture.msg.text);
		Assert.Equal(AvatarState.AvatarStateType.FLYING, Capture.Avatar.transform.GetComponentInChildren<AvatarState>().state);
		Assert.Equal(MixedRealityController.Mode.HANDHELD_VR, MixedRealityController.Instance.mode);
		Play("tap");
		Assert.Equal(0, m.fifoThek.numCompleted);
		Play("turn", "tap");
		Assert.Equal("Glückwunsch, Sie haben die Figur gefangen!", Capture.msg.text);
		Assert.Equal(1, m.fifoThek.numCompleted);
		// Losing the marker after the catch switches the camera back from VR to AR mode.
		Play("wait 2.2", "lose Target2");
		Assert.Equal(MixedRealityController.Mode.HANDHELD_AR, MixedRealityController.Instance.mode);

		// a device whose camera does not turn
		Play("scan Target3", "wait 4");
		// Four seconds without turning grants the catch anyway and counts it.
		Assert.Equal("Ihr Gerät unterstützt dieses Spiel leider nicht! Dafür fangen Sie die Figur sofort.", Capture.msg.text);
		Assert.Equal(2, m.fifoThek.numCompleted);

		// the marker is lost before the figure is caught
		Play("wait 5.1", "lose Target3", "scan Target5", "lose Target5", "turn", "tap", "wait 4.1");
		Assert.Equal(3, m.fifoThek.numCompleted);
		Assert.True(Saved().targetStates[4]);
		Assert.Equal("ParrotAvatar", m.bottomPanelCoin.coin.sprite.name);
	}

	[Fact]
	public void MemoryWonWithEightPairs()
	{
		Start();
		Play("scan Memory", "lose Memory");
		Assert.Equal(FifoThekGameStateManager.GameStateType.TARGET_SCANNING, m.currentGameState);
		Play("scan Memory");
		Assert.True(Memory.memoryPanel.activeSelf);
		Assert.False(Memory.memoryActivator.activeSelf);
		Play("card 1", "card 2");
		Assert.True(FaceUp(Card(1)) && FaceUp(Card(2)));
		Play("wait 2");
		Assert.False(FaceUp(Card(1)) || FaceUp(Card(2)));
		// Tapping card 1 twice keeps it as one choice; cards n and n+8 form a pair, so 1 and 9
		// match.
		Play("card 1", "card 1", "card 9", "wait 1.5");
		Assert.False(Card(1).gameObject.activeSelf || Card(9).gameObject.activeSelf);
		// Pairs 2 to 8 with cards 10 to 16 finish all eight pairs.
		for (int pair = 2; pair <= 8; pair++)
			Play("card " + pair, "card " + (pair + 8));
		Assert.Equal("Glückwunsch, Sie haben gewonnen!", Memory.memoryPanelText.text);
		Play("wait 1.5");
		// After the win all sixteen cards are shown again, face down.
		Assert.All(Enumerable.Range(1, 16).Select(Card), c => Assert.True(c.gameObject.activeSelf && !FaceUp(c)));
		Assert.Equal("Memory", m.hallenplan.markers[13].sprite.name);
		Assert.True(Saved().targetStates[13]);
		Play("wait 2");
		Assert.Equal(FifoThekGameStateManager.GameStateType.TARGET_SCANNING, m.currentGameState);
		Assert.True(Memory.memoryActivator.activeSelf);
	}

	[Fact]
	public void ProgressComesBackAtStart()
	{
		Start();
		Assert.Equal(0, m.fifoThek.numCompleted);
		// 5.5 seconds is long enough for the win to be saved; the second Start reads it back from
		// the same folder.
		Play("scan Target1", "answer 3", "wait 5.5");
		Start();
		Assert.Equal(1, m.fifoThek.numCompleted);
		Assert.Equal("MonsterAvatar", m.hallenplan.markers[0].sprite.name);
		Play("scan Target1");
		Assert.Equal("gruen", Background(Quizz.answerC));
	}

	static string FreeURL()
	{
		// Port 0 lets the system choose a free port, which is released again for HttpListener to
		// take.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return "http://127.0.0.1:" + port + "/";
	}

	// A listener on this machine that takes one post and hands on its body.
	static Task<string> Receive(string url)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(url);
		// Started before returning, so a post sent right after the call is not missed.
		listener.Start();
		return Task.Run(async () =>
		{
			using (listener)
			{
				HttpListenerContext context = await listener.GetContextAsync();
				string body = new StreamReader(context.Request.InputStream).ReadToEnd();
				context.Response.Close();
				return body;
			}
		}).WaitAsync(TimeSpan.FromSeconds(10));
	}

	// Nine Fifos saved; the tenth is won in play.
	void WinTenthFifo(string url)
	{
		GameProgress progress = new GameProgress();
		// Indexes 1 to 9 are saved, so Target1 at index 0 becomes the tenth.
		for (int i = 1; i < 10; i++)
			progress.targetStates[i] = true;
		File.WriteAllText(Application.persistentDataPath + "/.fifoprogress.dat", JsonUtility.ToJson(progress));
		Start(url);
		Play("scan Target1", "answer 3", "wait 4.7");
		// The prize panel is still hidden at 4.7 seconds and shows by 5.0.
		Assert.False(m.GetComponent<AppController>().gewinnspielPanel.activeSelf);
		Play("wait 0.3");
		Assert.True(m.GetComponent<AppController>().gewinnspielPanel.activeSelf);
	}

	[Fact]
	public async Task PrizeDrawPostsTheEntry()
	{
		string url = FreeURL();
		Task<string> received = Receive(url);
		WinTenthFifo(url);
		Play("enter Anna Muster anna@example.org");
		// The form body encodes @ as %40 and carries today's date as dd.MM.yyyy and the count of
		// ten.
		Assert.Equal("name=Muster&firstname=Anna&email=anna%40example.org&date=" + DateTime.Today.ToString("dd.MM.yyyy") + "&fifoCount=10", await received);
		Assert.True(Saved().gewinnspielDone);
		Assert.True(m.fifoThek.gewinnSpielDone);
	}

	[Fact]
	public async Task FailedPostIsSentAgainAtTheNextStart()
	{
		string url = FreeURL();
		WinTenthFifo(url);
		// No listener is running yet, so this post fails and is saved only as tried.
		Play("enter Anna Muster anna@example.org");
		Assert.True(m.gewinnspielHandler.enterCompetition.submission_error);
		Assert.True(Saved().gewinnspielTried);
		Assert.False(Saved().gewinnspielDone);

		Task<string> received = Receive(url);
		// The new start finds the tried-but-undone entry and posts it again within 0.1 seconds.
		Start(url);
		Play("wait 0.1");
		Assert.Contains("firstname=Anna", await received);
		Assert.True(Saved().gewinnspielDone);
	}
}
