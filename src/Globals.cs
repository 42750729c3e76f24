using UnityEngine;

public static class Globals
{
	// The count of level scenes; they follow the two menu scenes 0 and 1 in the build order.
	public const int numberOfLevels = 10;
	// 0 is the blue car, 1 the red car.
	public static int selectedCar = 0;

	// The saved upgrade points, kept in PlayerPrefs so that they last from race to race.
	public static int upgradePoints
	{
		get
		{
			return PlayerPrefs.GetInt("UpgradePoints");
		}
		set
		{
			PlayerPrefs.SetInt("UpgradePoints", value);
		}
	}
}
