// The host's part of Unity for FifoThek: builds the objects that the app's scene holds, wires them, runs
// frames, and turns typed lines into what the camera and the player do. Argument: the competition server's URL.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vuforia;

public static class Program
{
	/// <summary>
	/// Avatar object names created under each state's Avatar object; with "Memory" appended in
	/// BuildScene, they also name the sprites that coins, slots and markers look up by name.
	/// </summary>
	static readonly string[] Fifos = { "MonsterAvatar", "RobotAvatar", "ParrotAvatar", "UFOAvatar" };
	/// <summary>
	/// Sprite names assigned, in this order, to the quiz's white, grey, blue, red and green
	/// background fields.
	/// </summary>
	static readonly string[] Backgrounds = { "weiss", "grau", "blau", "rot", "gruen" };

	public static void Main(string[] args)
	{
		// Set before BuildScene because its first frame already runs scripts, so anything resolved
		// against persistentDataPath uses the working directory.
		Application.persistentDataPath = Directory.GetCurrentDirectory();
		// Without an argument, the competition URL defaults to a server on the local machine at
		// port 8000.
		FifoThekGameStateManager manager = BuildScene(args.Length > 0 ? args[0] : "http://127.0.0.1:8000/");
		Console.WriteLine(Show(manager));
		// Runs until ReadLine returns null at end of input; the screen is printed after every
		// line, including a line that failed.
		for (string line; (line = Console.ReadLine()) != null;)
		{
			try
			{
				Do(manager, line);
			}
			catch (Exception e)
			{
				// GetBaseException unwraps the TargetInvocationException that reflection adds when
				// Start or Update is called by name, so the script's own message is printed.
				Console.WriteLine("Fehler: " + e.GetBaseException().Message);
			}
			Console.WriteLine(Show(manager));
		}
	}

	static GameObject Make(string name, Component parent, bool active = true)
	{
		GameObject o = new GameObject(name);
		o.transform.SetParent(parent?.transform);
		o.SetActive(active);
		return o;
	}

	static T Add<T>(string name, Component parent, bool active = true) where T : Component, new() => Make(name, parent, active).AddComponent<T>();

	/// <summary>
	/// States start disabled so that no state's Start or Update runs until the manager enters it;
	/// GameState.onStateEnter sets enabled back to true.
	/// </summary>
	static T State<T>(string name) where T : GameState, new()
	{
		T state = Add<T>(name, null);
		state.enabled = false;
		return state;
	}

	/// <summary>
	/// Sprites carry only a name, and the scripts pick them by name with Array.Find.
	/// </summary>
	static Sprite[] Sprites(params string[] names) => names.Select(n => new Sprite { name = n }).ToArray();

	/// <summary>
	/// The button object holds an Image, whose sprite Show prints, and the returned Text as its
	/// child; Show reaches the Image through the Text's parent.
	/// </summary>
	static Text Answer(Component panel, string name)
	{
		GameObject button = Make(name, panel);
		button.AddComponent<Image>();
		return Add<Text>("Text", button.transform);
	}

	/// <summary>
	/// Creates one inactive child per Fifos name, each with an AvatarState and a SphereCollider;
	/// Show lists the active ones, and turn aims at the first active collider.
	/// </summary>
	static GameObject Avatars(Component state)
	{
		GameObject avatars = Make("Avatar", state);
		foreach (string fifo in Fifos)
		{
			GameObject avatar = Make(fifo, avatars.transform, false);
			avatar.AddComponent<AvatarState>();
			avatar.AddComponent<SphereCollider>();
		}
		return avatars;
	}

	/// <summary>
	/// Sixteen Images named name1 to name16, which FifoThek.Completed and Hallenplan.Completed
	/// index as number - 1.
	/// </summary>
	static Image[] Images(string name, Component parent, bool active) =>
		Enumerable.Range(1, 16).Select(i => Add<Image>(name + i, parent, active)).ToArray();

	// The scene: every object that the scripts use, wired as in the editor, and one frame run.
	public static FifoThekGameStateManager BuildScene(string competitionURL)
	{
		// Clears the objects, pending invokes and coroutines of any earlier scene and sets the
		// clock back to 0, so BuildScene can run more than once in one process.
		Host.Reset();
		Sprite[] fifoSprites = Sprites(Fifos.Append("Memory").ToArray()), backgrounds = Sprites(Backgrounds);
		FifoThekGameStateManager manager = Add<FifoThekGameStateManager>("FifoThekGameStateManager", null);
		AppController app = manager.gameObject.AddComponent<AppController>();
		// The camera sits at eye height 1.6 with no rotation, looking along +z; the turn and tap
		// commands work from here.
		Camera cam = Add<Camera>("ARCamera", null);
		cam.transform.position = new Vector3(0, 1.6f, 0);

		manager.targetScanningGameState = State<GameState>("TargetScanningGameState");

		QuizzGameState quizz = State<QuizzGameState>("QuizzGameState");
		quizz.QuizzPanel = (RectTransform)Make("QuizzPanel", quizz).transform;
		quizz.question = Add<Text>("Question", quizz.QuizzPanel);
		quizz.answerA = Answer(quizz.QuizzPanel, "AnswerA");
		quizz.answerB = Answer(quizz.QuizzPanel, "AnswerB");
		quizz.answerC = Answer(quizz.QuizzPanel, "AnswerC");
		(quizz.whiteBackground, quizz.greyBackground, quizz.blueBackground, quizz.redBackground, quizz.greenBackground) =
			(backgrounds[0], backgrounds[1], backgrounds[2], backgrounds[3], backgrounds[4]);
		quizz.Avatar = Avatars(quizz);
		manager.quizzGameState = quizz;

		CaptureGameState capture = State<CaptureGameState>("CaptureGameState");
		capture.CapturePanel = (RectTransform)Make("CapturePanel", capture).transform;
		capture.msg = Add<Text>("Message", capture.CapturePanel);
		capture.Avatar = Avatars(capture);
		capture.eventSystem = Add<EventSystem>("EventSystem", null);
		capture.cam = cam;
		manager.captureGameState = capture;

		MemoryGameState memory = State<MemoryGameState>("MemoryGameState");
		memory.memoryPanel = Make("MemoryPanel", memory);
		memory.memoryPanelText = Add<Text>("Text", memory.memoryPanel.transform);
		memory.memoryPanelText.text = "Finden Sie alle Paare!";
		memory.memoryActivator = Make("FifoActivator", null);
		// One back sprite is shared by all cards; Show spots a face-up card by comparing its Image
		// sprite with its front.
		Sprite back = new Sprite { name = "Rueckseite" };
		for (int number = 1; number <= 16; number++)
		{
			MemoryCard card = Add<MemoryCard>("Card" + number, memory.memoryPanel.transform);
			card.cardNumber = number;
			// Cards 1 to 8 and cards 9 to 16 both map onto pairs 1 to 8, so card n pairs with card
			// n + 8; for example, card 11 gives (10 % 8) + 1 = 3, the same pair as card 3.
			card.pairNumber = (number - 1) % 8 + 1;
			card.front = new Sprite { name = "Paar" + card.pairNumber };
			card.back = back;
			card.memoryGameState = memory;
			card.gameObject.AddComponent<Image>().sprite = back;
		}
		manager.memoryGameState = memory;

		manager.fifoThek = Add<FifoThek>("FifoThek", null);
		// Slots start inactive so that FifoThek.Completed counts a slot only when it first
		// activates it; markers start active with no sprite, and Show lists the ones that have a
		// sprite as found.
		manager.fifoThek.slots = Images("Slot", manager.fifoThek, false);
		manager.fifoThek.fifoSprites = fifoSprites;
		manager.hallenplan = Add<Hallenplan>("Hallenplan", null);
		manager.hallenplan.markers = Images("Marker", manager.hallenplan, true);
		manager.hallenplan.fifoSprites = fifoSprites;
		manager.coin = Add<CoinControl>("Coin", null);
		manager.coin.coin = Add<Image>("CoinImage", manager.coin, false);
		manager.coin.coinSprites = fifoSprites;
		manager.bottomPanelCoin = Add<BottomPanelCoin>("BottomPanel", null);
		manager.bottomPanelCoin.coin = Add<Image>("Coin", manager.bottomPanelCoin, false);
		manager.bottomPanelCoin.coinSprites = fifoSprites;
		manager.bottomPanelCoin.scanningHint = Make("ScanningHint", manager.bottomPanelCoin);

		manager.gewinnspielHandler = Add<GewinnspielHandler>("Gewinnspiel", null);
		manager.gewinnspielHandler.manager = manager;
		manager.gewinnspielHandler.enterCompetition = manager.gewinnspielHandler.gameObject.AddComponent<EnterCompetition>();
		manager.gewinnspielHandler.enterCompetition.TargetURL = competitionURL;
		// Hidden until AppController.ShowGewinnspiel activates it; until then the enter command is
		// refused.
		app.gewinnspielPanel = Make("GewinnspielPanel", manager.gewinnspielHandler, false);

		// Sixteen targets, Target1 to Target16, except that number 14 is named Memory; each
		// handler reports its TrackableName to the manager.
		foreach (string marker in Enumerable.Range(1, 16).Select(i => i == 14 ? "Memory" : "Target" + i))
		{
			TrackableBehaviour target = Add<TrackableBehaviour>(marker, null);
			target.TrackableName = marker;
			target.gameObject.AddComponent<FifoThekTrackableEventHandler>().manager = manager;
		}

		// One frame runs Start on every active, enabled behaviour, such as the trackable handlers
		// registering for status changes, before the first command; the disabled states start
		// later.
		Host.Frame();
		return manager;
	}

	static void OnScreen(Component element)
	{
		// activeInHierarchy also requires every parent to be active, so a panel under a hidden
		// object counts as off screen.
		if (!element.gameObject.activeInHierarchy)
			throw new InvalidOperationException("Das ist gerade nicht auf dem Bildschirm.");
	}

	// One typed line: what the camera sees or the player does; then the frames of a tenth of a second.
	public static void Do(FifoThekGameStateManager manager, string line)
	{
		// An empty line has no first word, so the switch falls to default and throws the usage
		// text.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		QuizzGameState quizz = (QuizzGameState)manager.quizzGameState;
		CaptureGameState capture = (CaptureGameState)manager.captureGameState;
		GewinnspielHandler gewinnspiel = manager.gewinnspielHandler;
		switch (words.FirstOrDefault())
		{
			case "scan":
			case "lose":
				// GameObject.Find sees only active objects; an unknown name gives null, and Main
				// prints the exception that follows.
				GameObject.Find(words[1]).GetComponent<TrackableBehaviour>().SetStatus(words[0] == "scan" ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND);
				break;
			case "answer":
				OnScreen(quizz.QuizzPanel);
				// answer 1, 2 or 3 picks A, B or C; any other number throws
				// IndexOutOfRangeException, and a word that is not a number throws
				// FormatException.
				new Action[] { quizz.onAnswerAPressed, quizz.onAnswerBPressed, quizz.onAnswerCPressed }[int.Parse(words[1]) - 1]();
				break;
			case "turn":
				OnScreen(capture.CapturePanel);
				// Aims the camera at the first active avatar's collider by rotating +z onto the
				// direction from the camera to it; the camera has no parent, so its rotation is
				// set directly.
				Transform figure = capture.Avatar.transform.GetComponentInChildren<SphereCollider>().transform;
				capture.cam.transform.rotation = Quaternion.FromToRotation(Vector3.forward, figure.position - capture.cam.transform.position);
				break;
			case "tap":
				// Presses the screen centre for the next frame only; at the centre the ray's x and
				// y terms are 0 (2 × 540 / 1080 - 1), so the ray runs along the camera's forward,
				// onto the avatar after a turn.
				Input.Press(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
				break;
			case "card":
				OnScreen(((MemoryGameState)manager.memoryGameState).memoryPanel.transform);
				// Only cards that are still active count, so naming a removed card makes First
				// throw.
				manager.memoryGameState.GetComponentsInChildren<MemoryCard>(false).First(c => c.cardNumber == int.Parse(words[1])).onCardPressed();
				break;
			case "enter":
				// The three fields are set before send, which copies them from progress.
				OnScreen(manager.GetComponent<AppController>().gewinnspielPanel.transform);
				gewinnspiel.setName(words[1]);
				gewinnspiel.setSurname(words[2]);
				gewinnspiel.setEMail(words[3]);
				gewinnspiel.send();
				break;
			case "wait":
				// Uses the invariant culture so that 1.5 parses with a point, whatever the
				// machine's locale.
				Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			default:
				throw new ArgumentException("scan NAME | lose NAME | answer 1|2|3 | turn | tap | card N | enter VORNAME NACHNAME EMAIL | wait SEKUNDEN");
		}
		// Every command is followed by 0.1 s, which is two frames of 0.05 s, so a tap, cleared at
		// the end of each frame, is seen by the first frame's Update.
		Host.Run(0.1f);
	}

	static string Shown(GameObject avatars) => string.Join(", ", avatars.GetComponentsInChildren<AvatarState>(false).Select(a => a.name + " (" + a.state + ")"));

	static string Answer(Text answer) => "\n    " + answer.text + " [" + answer.transform.parent.GetComponent<Image>().sprite.name + "]";

	// What the screen shows.
	public static string Show(FifoThekGameStateManager manager)
	{
		QuizzGameState quizz = (QuizzGameState)manager.quizzGameState;
		CaptureGameState capture = (CaptureGameState)manager.captureGameState;
		MemoryGameState memory = (MemoryGameState)manager.memoryGameState;
		List<string> lines = new List<string> { "== " + manager.currentGameState + " (t=" + Host.time.ToString("0.0", CultureInfo.InvariantCulture) + " s)" };
		// Each panel is tested by its own activeSelf, not by its parents'.
		if (quizz.QuizzPanel.gameObject.activeSelf)
			lines.Add("Frage: " + quizz.question.text + Answer(quizz.answerA) + Answer(quizz.answerB) + Answer(quizz.answerC) + "\n  Figur: " + Shown(quizz.Avatar));
		if (capture.CapturePanel.gameObject.activeSelf)
			lines.Add("Fangen: " + capture.msg.text + "\n  Figur: " + Shown(capture.Avatar) + " bei " + capture.transform.position + ", Kamera blickt nach " + capture.cam.transform.forward);
		if (memory.memoryPanel.activeSelf)
			lines.Add("Memory: " + memory.memoryPanelText.text + "\n  Karten auf dem Tisch: " + string.Join(" ",
				memory.GetComponentsInChildren<MemoryCard>(false).Select(c => c.cardNumber + (c.GetComponent<Image>().sprite == c.front ? "=" + c.front.name : ""))));
		if (manager.coin.coin.gameObject.activeSelf)
			lines.Add("Münze: " + manager.coin.coin.sprite.name);
		lines.Add(manager.bottomPanelCoin.coin.gameObject.activeSelf ? "Unten: Fifo " + manager.bottomPanelCoin.coin.sprite.name : "Unten: Scannen Sie einen Marker!");
		// Lists active slots only, with their 1-based numbers and sprite names; the count in
		// brackets is numCompleted.
		lines.Add("FifoThek (" + manager.fifoThek.numCompleted + "): " + string.Join(", ", manager.fifoThek.slots.Select((s, i) => s.gameObject.activeSelf ? (i + 1) + " " + s.sprite.name : null).Where(s => s != null)));
		// A marker counts as found once it has any sprite.
		lines.Add("Hallenplan, gefunden: " + string.Join(", ", manager.hallenplan.markers.Select((m, i) => m.sprite != null ? (i + 1).ToString() : null).Where(s => s != null)));
		if (manager.GetComponent<AppController>().gewinnspielPanel.activeSelf)
			lines.Add("Gewinnspiel: enter VORNAME NACHNAME EMAIL" + (manager.fifoThek.gewinnSpielDone ? " (Teilnahme gesendet)" : ""));
		return string.Join("\n", lines);
	}
}
