/*
 * Unity component exposing a public init method with an empty body.
 */
using UnityEngine;

public class MachineFrame : MonoBehaviour
{
	public void init()
	{
		
	}
}
