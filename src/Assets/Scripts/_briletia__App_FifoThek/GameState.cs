using UnityEngine;

// A plain GameState is the target-scanning state.
public class GameState : MonoBehaviour
{
	public GameStateManager Manager;

	public virtual void onStateEnter()
	{
		enabled = true;
	}

	public virtual void onStateLeave()
	{
		enabled = false;
	}
}
