/*
 * Sets the 1-based marker of a completed target to the avatar's sprite found by name, or to null
 * if no sprite matches.
 */
using UnityEngine;
using UnityEngine.UI;

public class Hallenplan : MonoBehaviour
{
	public Image[]	markers;
	public Sprite[]	fifoSprites;

	public void Completed(int number, string avatar)
	{
		markers[number - 1].sprite = System.Array.Find(fifoSprites, s => s.name == avatar);
	}
}
