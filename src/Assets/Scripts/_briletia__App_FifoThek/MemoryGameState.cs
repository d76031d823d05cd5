/*
 * Runs the card memory game while the Memory marker stays tracked. Each frame it checks the active
 * trackables and returns to scanning once that marker is lost. Cards report turns through
 * CardTurned, which pairs consecutive turns and hides mismatches. When all numCards/2 pairs are
 * found, it schedules memoryDone, which completes the current target through the manager.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MemoryGameState : GameState 
{
	public GameObject	memoryPanel;
	public Text			memoryPanelText;
	public GameObject	memoryActivator;
	public int			numCards = 16;

	private MemoryCard[]	cards;
	private MemoryState	state;
	private int			pairsFound = 0;

	private TargetInformation ti;
	// Use this for initialization
	void Start () 
	{
		cards = GetComponentsInChildren<MemoryCard>(true);
		// CardTurned indexes cards[cardNumber-1], so the sort order of MemoryCard must put card
		// number n at index n-1.
		System.Array.Sort(cards);

		for(int i=0; i<numCards;i++)
			Debug.Log(cards[i].cardNumber);

		state = new MemoryState();
		pairsFound = 0;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The game stays open only while a trackable named Memory is active; otherwise control
		// returns to the scanning state.
		Vuforia.StateManager sm = Vuforia.TrackerManager.Instance.GetStateManager();

		System.Collections.Generic.IEnumerable<Vuforia.TrackableBehaviour> tbActive = sm.GetActiveTrackableBehaviours();

		bool memoryActive = false;

		foreach(Vuforia.TrackableBehaviour tb in tbActive)
		{
			if(tb.name.Equals("Memory"))
			{
				memoryActive = true;
				break;
			}
		}

		if(!memoryActive)
		{
			((FifoThekGameStateManager)Manager).switchToDefault();
		}

	}

	public override void onStateEnter()
	{
		Debug.Log("MemoryGameState: Entering State");
		base.onStateEnter();

		// Don't show Fifos after the Memory !!
		memoryActivator.SetActive(false);

		ti = ((FifoThekGameStateManager)Manager).getCurrentTargetInformation();

		memoryPanel.SetActive(true);
	}
	
	public override void onStateLeave()
	{
		Debug.Log("MemoryGameState: Leaving State");
		base.onStateLeave();

		memoryActivator.SetActive(true);

		memoryPanel.SetActive(false);
	}

	public void CardTurned(int cardNumber)
	{
		Debug.Log("Turned" + cardNumber);

		// At most one pending card is held. The first turn stores it, and the second compares pair
		// numbers and then resets the counter.
		if(state.numCardsTurned == 0)
		{
			Debug.Log("first");
			state.numCardsTurned++;
			state.cardNumber1 = cardNumber;
			state.pairNumber1 = cards[cardNumber-1].pairNumber;
		}
		else
		{
			Debug.Log("second");
			state.cardNumber2 = cardNumber;
			state.pairNumber2 = cards[cardNumber-1].pairNumber;

			if (state.pairNumber1 == state.pairNumber2)
			{
				Debug.Log("success");
				pairsFound++;

				// Matched cards get the success effect except on the final pair, where all cards
				// are hidden instead.
				if(pairsFound != numCards/2)
				{
					cards[state.cardNumber1-1].Success(1.5f);
					cards[state.cardNumber2-1].Success(1.5f);
				}

				// With 16 cards, the game ends when pairsFound reaches 8.
				if(pairsFound == numCards/2)
				{
					memoryPanelText.text = "Glückwunsch, Sie haben gewonnen!";

					foreach(MemoryCard card in cards)
					{
						card.Hide(1.5f);
					}

					// Completion is delayed by 1 s and called by name; memoryDone resets the pair
					// state so that the next entry starts fresh.
					Invoke("memoryDone", 1.0f);
				}
			}
			else
			{
				Debug.Log("wrong");
				cards[state.cardNumber1-1].Hide(2.0f);
				cards[state.cardNumber2-1].Hide(2.0f);
			}

			state.numCardsTurned = 0;
		}
	}

	public void memoryDone()
	{
		state = new MemoryState();
		pairsFound = 0;

		// switch gamestate
		((FifoThekGameStateManager)Manager).completeTarget(ti.targetID, true);
	}



	/// <summary>
	/// Per-turn bookkeeping: card numbers are 1-based, and pair numbers are copied from the cards.
	/// </summary>
	private class MemoryState
	{
		public int numCardsTurned;
		public int cardNumber1;
		public int cardNumber2;
		public int pairNumber1;
		public int pairNumber2;
	}
}
