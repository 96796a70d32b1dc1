using UnityEngine;

/// <summary>
/// Small helpers for the game's labels.
/// </summary>
public class Jun_GameTool {

	/// <summary>
	/// Seconds as minutes and seconds, for example 1799 gives "29:59".
	/// </summary>
	public static string TimeString(int seconds){
		seconds = Mathf.Max(seconds, 0);
		return (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
	}
}
