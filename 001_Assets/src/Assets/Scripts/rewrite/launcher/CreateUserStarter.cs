/*
 * Unity component whose Start method does nothing.
 */
using UnityEngine;

public class CreateUserStarter : MonoHelper
{
	private void Start()
	{
	}
}
