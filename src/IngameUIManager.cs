using UnityEngine;

public class IngameUIManager : MonoBehaviour 
{
	public static IngameUIManager Instance;
	public int number_Of_Stars;
	public float timer;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// The race time as {minutes, seconds, hundredths}. Example: 72.5 gives {1, 12, 50}.
	/// </summary>
	public int[] Get_Formatted_Time()
	{
		int hundredths = (int)(timer*100);
		return new int[] { hundredths/6000, hundredths/100%60, hundredths%100 };
	}
}
