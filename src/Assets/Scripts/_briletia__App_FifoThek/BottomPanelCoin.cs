/*
 * Shows either the named avatar's coin or the scanning hint, never both at once; a name that
 * matches no sprite leaves the coin's sprite null.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomPanelCoin : MonoBehaviour
{
	public Image		coin;
	public Sprite[]		coinSprites;
	public GameObject	scanningHint;

	public void ShowFifo(string avatar, bool show)
	{
		coin.sprite = System.Array.Find(coinSprites, s => s.name == avatar);
		coin.gameObject.SetActive(show);
		scanningHint.SetActive(!show);
	}

	public void ShowScanning()
	{
		coin.gameObject.SetActive(false);
		scanningHint.SetActive(true);
	}
}
