/*
 * Holds the competition panel and activates it when ShowGewinnspiel is called.
 */
using UnityEngine;

public class AppController : MonoBehaviour
{
	public GameObject gewinnspielPanel;

	public void ShowGewinnspiel()
	{
		Debug.Log("Showing Gewinnspiel..");
		gewinnspielPanel.SetActive(true);
	}
}
