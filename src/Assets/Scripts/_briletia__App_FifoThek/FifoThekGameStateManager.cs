/*
 * Holds the table of scan targets and decides which game state is active. Update switches to the
 * memory, capture or quizz state whenever newTarget differs from currentTarget, choosing by the
 * target's game type. The game states report back through completeTarget, which marks the target,
 * updates the collection and hall-plan views, stores the result in GameProgress and saves it as
 * JSON under the persistent data path. On the first Update the states are wired to this manager,
 * scanning is activated, and saved progress is loaded and replayed. A timed Invoke sequence then
 * plays coins, returns to scanning and may show the competition panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using Vuforia;


/// <summary>
/// Marked serializable so JsonUtility can write and read it; targetStates holds one flag per target
/// number 1 to 16, stored at index number-1.
/// </summary>
[System.Serializable]
public class GameProgress
{
	public bool[] targetStates;
    public string name;
    public string surname;
    public string email;

    /// <summary>
    /// Together these two flags tell loadProgress whether to resend a competition entry: tried but
    /// not done triggers a resend with the stored name and email.
    /// </summary>
    public bool gewinnspielTried;
    public bool gewinnspielDone;

	public GameProgress()
	{
        gewinnspielTried = false;
        gewinnspielDone = false;

		// The sixteen slots match the sixteen target numbers registered in initialize.
		targetStates = new bool[16];

		for(int i=0;i<16;i++)
		{
			targetStates[i] = false;
		}
	}
}

public class FifoThekGameStateManager : GameStateManager 
{
    /// <summary>
    /// The enum values mirror the four GameState fields below; switchTo(GameStateType) maps each
    /// value to its state object.
    /// </summary>
    public enum GameStateType
    {
        TARGET_SCANNING = 0,
        MEMORY_GAME = 1,
        QUIZZ_GAME = 2,
        CAPTURE_GAME = 3
    }
        
       
    
    public GameState        targetScanningGameState;
    public GameState        memoryGameState;
    public GameState        captureGameState;
    public GameState        quizzGameState;

	public GameProgress		progress;
	public FifoThek			fifoThek;
	public Hallenplan		hallenplan;
	public BottomPanelCoin	bottomPanelCoin;
	public GewinnspielHandler gewinnspielHandler;

    public CoinControl      coin;

    /// <summary>
    /// Keyed by target ID string. Each key equals the entry's targetID, which completeTarget(int)
    /// relies on to index back into the table.
    /// </summary>
    private Dictionary<string, TargetInformation> targetInformations = new Dictionary<string, TargetInformation>();

    // Target Debug
    public string  currentTarget;
    /// <summary>
    /// Set from outside to request a target game; Update compares it with currentTarget every
    /// frame.
    /// </summary>
    public string  newTarget;
    /// <summary>
    /// Avatar name of the last completed target, read later by the delayed coin methods.
    /// </summary>
    private string successTarget;

	/// <summary>
	/// Guards the one-time setup in Update; completeTarget(string) also saves to disk only once
	/// this is true.
	/// </summary>
	private bool initialized = false;

    public GameStateType currentGameState;

	void Start () 
	{
		initialize();
	}


	/// <summary>
	/// Fills the target table and creates fresh progress. It runs in Start, before the first Update
	/// loads saved progress over it.
	/// </summary>
	private void initialize()
	{
		//                              number  ID        Position in app        Position in halle        question        aviator No.        name        A       B       C       Correct
        targetInformations.Add("Target1", new TargetInformation(1, "Target1", "Boden", "Eingangsbereich", "Frage", "MonsterAvatar", "Bis zu welchem Betrag benötigt der Kwitt keine TAN-Eingabe?", "20,00 Euro", "25,00 Euro", "30,00 Euro", 3, false)); 

		// A game type of Figur, Frage or Memory selects the capture, quizz or memory state; any
		// other value, as for Target16, starts no game. The avatar string must match a child
		// object name in the game states, and correctAnswer is 1 to 3 for questions and -1
		// otherwise.
		targetInformations.Add("Target2", new TargetInformation(2, "Target2", "Boden", "Forum (Innovation)", "Figur", "RobotAvatar", "-", string.Empty, string.Empty, string.Empty, -1, false));
		targetInformations.Add("Target3", new TargetInformation(3, "Target3", "Boden", "Forum (Sprint)", "Figur", "MonsterAvatar", "-", string.Empty, string.Empty, string.Empty, -1, false));

        targetInformations.Add("Target4", new TargetInformation(4, "Target4", "Boden", "Arena", "Frage", "RobotAvatar", "Wann fand das FI-Forum das erste mal statt? ", "2000", "2002", "2004", 2, false));

		targetInformations.Add("Target5", new TargetInformation(5, "Target5", "Standwange", "SE15", "Figur", "ParrotAvatar", "-", string.Empty, string.Empty, string.Empty, -1, false));
        targetInformations.Add("Target6", new TargetInformation(6, "Target6", "Standwange", "SE24", "Frage", "UFOAvatar", "Wie heißt das Bündelprodukt der VdZ für die Absicherung im Alltag?", "S-Privat-Schaden", "S-Privat-Schutz", "S-Privat-Sicherheit", 2, false));
		targetInformations.Add("Target7", new TargetInformation(7, "Target7", "Standwange", "SE34", "Figur", "UFOAvatar", "-", string.Empty, string.Empty, string.Empty, -1, false));
		targetInformations.Add("Target8", new TargetInformation(8, "Target8", "Standwange", "SE40", "Frage", "ParrotAvatar", "Wie viele Einzelüberweisungen wurden 2015 online durchgeführt?", "ca. 400 Millionen", "ca. 500 Millionen", "ca. 600 Millionen", 1, false));
        targetInformations.Add("Target9", new TargetInformation(9, "Target9", "Standwange", "SE47", "Frage", "ParrotAvatar", "Auf wie viele Anlageklassen kann das Vermögen verteilt werden?", "3", "4", "5", 2, false));
        targetInformations.Add("Target10", new TargetInformation(10, "Target10", "Standwange", "SE55", "Frage", "UFOAvatar", "Wie viele Online-Shops unterstützen paydirekt? (Stand 10/2016)", "97", "185", "209", 3, false));
		targetInformations.Add("Target11", new TargetInformation(11, "Target11", "Standwange", "EA02", "Figur", "UFOAvatar", "-", string.Empty, string.Empty, string.Empty, -1, false));
		targetInformations.Add("Target12", new TargetInformation(12, "Target12", "Standwange", "EA13", "Frage", "ParrotAvatar", "Was ist der 'Infobroker'?", "Informations-Plattform", "Gaming-Plattform", "Cloud-Speicher", 1, false));
		targetInformations.Add("Target13", new TargetInformation(13, "Target13", "Boden", "EA29", "Frage", "RobotAvatar", "Woran erkennt man eine Phishing-Mail?", "Persönliche Ansprache", "Fehlerfreies Deutsch", "Verifizierung der Zugangsdaten", 3, false));

		// This entry's key and ID is Memory rather than Target14, but its number 14 still maps to
		// progress index 13.
		targetInformations.Add("Memory", new TargetInformation(14, "Memory", "Sondermarker", "Stand", "Memory", "Memory", "-", string.Empty, string.Empty, string.Empty, -1, false));
		targetInformations.Add("Target15", new TargetInformation(15, "Target15", "Standwange", "ZE02", "Figur", "ParrotAvatar", "-", string.Empty, string.Empty, string.Empty, -1, false));
		
		targetInformations.Add("Target16", new TargetInformation(16, "Target16", "Sondermarker", "Eingangsbereich", "none", "all", "-", string.Empty, string.Empty, string.Empty, -1, false));

		progress = new GameProgress();
	}

	private void loadProgress()
	{
		Debug.Log("Loading Progress from " + Application.persistentDataPath);

		// If the file is missing, the fresh progress created in initialize stays in place.
		if(File.Exists(Application.persistentDataPath + "/.fifoprogress.dat"))
		{
			string json = File.ReadAllText(Application.persistentDataPath + "/.fifoprogress.dat");
			// progress is replaced by the deserialized object. The loop below reads 16 flags, so
			// the stored array needs at least 16 entries.
			GameProgress p = JsonUtility.FromJson<GameProgress>(json);

			progress = p;

			fifoThek.gewinnSpielDone = progress.gewinnspielDone;

			for(int i=0;i<16;i++)
			{
				// Replays each saved flag through the numeric overload, which updates the views
				// for true entries, ignores false ones and does not save.
				completeTarget((i+1), progress.targetStates[i]);
			}

            if (progress.gewinnspielTried && !progress.gewinnspielDone)
            {
                Debug.Log("Trying to send gewinnspiel again..");

                gewinnspielHandler.setName(progress.name);
                gewinnspielHandler.setSurname(progress.surname);
                gewinnspielHandler.setEMail(progress.email);

                gewinnspielHandler.send();
            }
            else if (progress.gewinnspielDone)
            {
                Debug.Log("Gewinnspiel was already done.");
            }
            else
            {
                Debug.Log("Error in gewinnspiel.");
            }

			Debug.Log("Loading Progress succeeded!");
		}
		else
		{
			Debug.Log("No progress found!");
		}
	}

	public void saveProgress()
	{
		Debug.Log("Saving progress to " + Application.persistentDataPath);

		// Writes the whole progress object as JSON, overwriting the previous file each time.
		File.WriteAllText(Application.persistentDataPath + "/.fifoprogress.dat", JsonUtility.ToJson(progress));
	}
		
	// Update is called once per frame
	void Update () 
	{
		if(!initialized)
		{
			// Each state gets its manager reference before being deactivated or activated, because
			// the states cast Manager back to this class.
			memoryGameState.Manager = this;
			deactivateState(memoryGameState);
			captureGameState.Manager = this;
			deactivateState(captureGameState);
			quizzGameState.Manager = this;
			deactivateState(quizzGameState);

			targetScanningGameState.Manager = this;
			switchTo(targetScanningGameState);

			loadProgress();

			initialized = true;
		}

        // An empty newTarget clears currentTarget, so the comparison below sees no change and no
        // game starts. Afterwards, scanning the same target again triggers it anew.
        if (newTarget == string.Empty)
        {
            currentTarget = string.Empty;
        }

        // An unknown newTarget is looked up again every frame, because currentTarget only changes
        // when the key is found.
        if (newTarget != currentTarget)
        {
            switchToTargetGame(newTarget);
        }

	}


    // PUBLIC

    public void switchToDefault()
    {
        Debug.Log("Switch to default..");

        switchTo(GameStateType.TARGET_SCANNING);
    }
	
    private void switchToTargetGame(string newTarget)
    {
		print("Trying to find " + newTarget);
        if (targetInformations.ContainsKey(newTarget))
        {
            TargetInformation ti = targetInformations[newTarget];

            if (ti != null)
            {
                // currentTarget is set before switching so that the entered state's onStateEnter
                // can read it through getCurrentTargetInformation.
                currentTarget = newTarget;

                switch(ti.gameType)
                {
					case "Memory": switchTo(GameStateType.MEMORY_GAME);
					break;
					case "Figur": switchTo(GameStateType.CAPTURE_GAME);
					break;
					case "Frage": switchTo(GameStateType.QUIZZ_GAME);
					break;
                   
                    default:
                    break;
                }
            }
        }
		else
		{
			print("New target not found!");
		}

    }

    /// <summary>
    /// Maps the enum to its state object, passes it to the inherited switchTo overload, then
    /// records the enum in currentGameState.
    /// </summary>
    public void switchTo(GameStateType gst)
    {
        switch (gst)
        {
            case GameStateType.TARGET_SCANNING:
				switchTo(targetScanningGameState);
            break;

            case GameStateType.QUIZZ_GAME:
				switchTo(quizzGameState);
            break;

            case GameStateType.MEMORY_GAME:
				switchTo(memoryGameState);
            break;

            case GameStateType.CAPTURE_GAME:
				switchTo(captureGameState);
            break;
        }

        currentGameState = gst;
    }


    /// <summary>
    /// Numeric overload used when replaying saved progress. For a true state it finds the entry
    /// with a matching number and marks it in the table and both views; it never touches progress,
    /// plays no animation and does not save.
    /// </summary>
    public void completeTarget(int id, bool state)
    {
        if(state)
        {
            foreach(TargetInformation ti in targetInformations.Values)
            {
                if(ti.number == id)
                {
                    Debug.Log("Found targetInformation " + ti.targetID);

                    targetInformations[ti.targetID].completed = state;
					fifoThek.Completed(targetInformations[ti.targetID].number, targetInformations[ti.targetID].avatar);
					hallenplan.Completed(targetInformations[ti.targetID].number, targetInformations[ti.targetID].avatar);
                }
            }
        }
    }

    /// <summary>
    /// Called by the game states with a target ID, and throws if the ID is not in the table. Only a
    /// first completion updates views and progress, but the coin sequence plays on every successful
    /// call. A false state, such as a wrong answer, still saves progress once setup is done.
    /// </summary>
    public void completeTarget(string id, bool state)
    {
        if (state)
        {
			bool showGewinnspielPanel = false;

            if (targetInformations[id].completed == false)
            {
                targetInformations[id].completed = state;
				fifoThek.Completed(targetInformations[id].number, targetInformations[id].avatar);
				hallenplan.Completed(targetInformations[id].number, targetInformations[id].avatar);
				// For example, target number 5 is stored at index 4.
				progress.targetStates[targetInformations[id].number -1] = true;

				// The competition panel is shown only when this completion brings the count to
				// exactly 10, so later completions do not show it again.
				if(fifoThek.numCompleted == 10)
				{
					showGewinnspielPanel = true;
				}
            }

			AnimateSuccessCoinsAndSwitchToDefault(id, showGewinnspielPanel);
        }

		if(initialized)
			saveProgress();
    }

	/// <summary>
	/// Schedules the success sequence by method name: coin at 0.1 s, return to scanning at 2.1 s,
	/// bottom-panel coin at 4.1 s, scanning check at 5.0 s, and the optional competition panel at
	/// 5.1 s.
	/// </summary>
	public void AnimateSuccessCoinsAndSwitchToDefault(string id, bool showGewinnspiel = false)
	{
		Debug.Log("AnimateSuccessCoinsAndSwitchToDefault");

		// Stored in a field because Invoke cannot pass arguments to the delayed methods.
		successTarget = targetInformations[id].avatar;

		Invoke("ShowSuccessCoin", 0.1f);

		Invoke("switchToDefault", 2.1f);

		Invoke("ShowBottomPanelCoin", 4.1f);

		Invoke("CheckScanningState", 5.0f);

		if(showGewinnspiel)
			Invoke("ShowGewinnspielPanel", 5.1f);
	}

	public void ShowSuccessCoin()
	{
		Debug.Log("Showing coin..");
		coin.DoAnim(successTarget);
	}

	public void ShowBottomPanelCoin()
	{
		Debug.Log("Showing bottom coin..");
		bottomPanelCoin.ShowFifo(successTarget, true);
	}

	public void CheckScanningState()
	{
		StateManager sm = TrackerManager.Instance.GetStateManager();
		// If no trackable is active at that moment, the bottom panel switches to its scanning
		// display.
		IList<TrackableBehaviour> tbActive = (IList<TrackableBehaviour>) sm.GetActiveTrackableBehaviours();

		if(tbActive.Count == 0)
		{
			bottomPanelCoin.ShowScanning();
		}
	}
	

	public void ShowGewinnspielPanel()
	{
		GetComponent<AppController>().ShowGewinnspiel();
	}

    public TargetInformation getCurrentTargetInformation()
    {
        // Throws KeyNotFoundException if currentTarget is empty or not in the table.
        return targetInformations[currentTarget];
    }

    public TargetInformation getTargetInformation(string target)
    {
        return targetInformations[target];
    }
}
