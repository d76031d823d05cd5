/*
 * Keeps a single current state: switchTo calls onStateLeave on the previous state, if there is
 * one, then onStateEnter on the new state.
 */
using UnityEngine;

public class GameStateManager : MonoBehaviour
{
	private GameState currentState;

	public void switchTo(GameState state)
	{
		if(currentState != null)
			deactivateState(currentState);

		currentState = state;
		state.onStateEnter();
	}

	public void deactivateState(GameState state)
	{
		state.onStateLeave();
	}
}
