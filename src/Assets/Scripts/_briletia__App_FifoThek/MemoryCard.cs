/*
 * A card turns face up once when pressed and reports its number to MemoryGameState; further
 * presses are ignored until hideCard turns it face down again. Hide and Success schedule hiding or
 * removal after a delay through Invoke by method name. CompareTo orders cards by cardNumber.
 */
using UnityEngine;
using UnityEngine.UI;

public class MemoryCard : MonoBehaviour, System.IComparable
{
	public int		cardNumber;
	public int		pairNumber;
	public Sprite		front;
	public Sprite		back;
	public MemoryGameState	memoryGameState;

	private bool		faceUp = false;

	// The card's button
	public void onCardPressed()
	{
		if(faceUp)
			return;

		faceUp = true;
		GetComponent<Image>().sprite = front;
		memoryGameState.CardTurned(cardNumber);
	}

	public void Hide(float delay)
	{
		Invoke("hideCard", delay);
	}

	public void Success(float delay)
	{
		Invoke("removeCard", delay);
	}

	// face down, back on the board
	private void hideCard()
	{
		faceUp = false;
		GetComponent<Image>().sprite = back;
		gameObject.SetActive(true);
	}

	private void removeCard()
	{
		gameObject.SetActive(false);
	}

	public int CompareTo(object other)
	{
		return cardNumber.CompareTo(((MemoryCard)other).cardNumber);
	}
}
