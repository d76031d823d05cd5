/*
 * Puts the avatar's sprite into the 1-based slot of a completed target; numCompleted grows only
 * when a slot first becomes active, so a repeat just replaces the sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class FifoThek : MonoBehaviour
{
	public Image[]	slots;
	public Sprite[]	fifoSprites;

	public int	numCompleted = 0;
	public bool	gewinnSpielDone = false;

	public void Completed(int number, string avatar)
	{
		Image slot = slots[number - 1];

		if(!slot.gameObject.activeSelf)
		{
			numCompleted++;
			slot.gameObject.SetActive(true);
		}

		slot.sprite = System.Array.Find(fifoSprites, s => s.name == avatar);
	}
}
