/*
 * Holds the game state the scene starts in. It is set in the inspector and defaults to DEFAULT.
 */
using UnityEngine;

public class Starter : MonoBehaviour
{
	public GameManager.State startState = GameManager.State.DEFAULT;
}
