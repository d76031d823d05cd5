/*
 * Collects name, surname and e-mail into manager.progress; send marks the attempt, saves, copies
 * the fields, today's date and the completed count into EnterCompetition, and raises doSubmit.
 * After send, Update polls submitted each frame; once it is true, Update marks the competition
 * done in both progress and FifoThek and saves again.
 */
using UnityEngine;

public class GewinnspielHandler : MonoBehaviour
{
	public FifoThekGameStateManager	manager;
	public EnterCompetition		enterCompetition;

	private bool sending = false;

	// The panel's fields
	public void setName(string value)
	{
		manager.progress.name = value;
	}

	public void setSurname(string value)
	{
		manager.progress.surname = value;
	}

	public void setEMail(string value)
	{
		manager.progress.email = value;
	}

	public void send()
	{
		GameProgress progress = manager.progress;
		progress.gewinnspielTried = true;
		manager.saveProgress();

		enterCompetition.Vorname = progress.name;
		enterCompetition.Nachname = progress.surname;
		enterCompetition.EMail = progress.email;
		enterCompetition.Datum = System.DateTime.Today.ToString("dd.MM.yyyy");
		enterCompetition.ZahlDerFiFos = manager.fifoThek.numCompleted;
		enterCompetition.doSubmit = true;
		sending = true;
	}

	void Update()
	{
		if(sending && enterCompetition.submitted)
		{
			sending = false;
			manager.progress.gewinnspielDone = true;
			manager.fifoThek.gewinnSpielDone = true;
			manager.saveProgress();
		}
	}
}
