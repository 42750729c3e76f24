/*
 * Forwards scene loads, by build index or by name, to Application.LoadLevel; Instance is the last
 * one awakened.
 */
using UnityEngine;

public class LevelLoader : MonoBehaviour 
{
	public static LevelLoader Instance;

	void Awake()
	{
		Instance = this;
	}

	public void LoadLevel(int index)
	{
		Application.LoadLevel(index);
	}

	public void LoadLevel(string name)
	{
		Application.LoadLevel(name);
	}
}
