/*
 * Shows the named avatar's coin sprite and hides it two seconds later through an Invoke by method
 * name, so renaming hideCoin would stop the hiding.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinControl : MonoBehaviour
{
	public Image	coin;
	public Sprite[]	coinSprites;

	public void DoAnim(string avatar)
	{
		coin.sprite = System.Array.Find(coinSprites, s => s.name == avatar);
		coin.gameObject.SetActive(true);

		Invoke("hideCoin", 2.0f);
	}

	private void hideCoin()
	{
		coin.gameObject.SetActive(false);
	}
}
