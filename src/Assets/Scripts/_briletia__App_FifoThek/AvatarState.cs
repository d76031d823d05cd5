/*
 * Marks an avatar object as flying or quizzing through a plain public field.
 */
using UnityEngine;

public class AvatarState : MonoBehaviour
{
	public enum AvatarStateType
	{
		FLYING,
		QUIZZING
	}

	public AvatarStateType state;
}
