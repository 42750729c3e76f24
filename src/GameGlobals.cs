/*
 * Keeps the last awakened instance static, along with the race's car.
 */
using UnityEngine;

public class GameGlobals : MonoBehaviour 
{
	public static GameGlobals Instance;
	public Car car;

	void Awake()
	{
		Instance = this;
	}
}
