using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One group of levels on the map. ID is the group's index in levelManger; only groups in game are
/// shown.
/// </summary>
public class GameLevelGroup : MonoBehaviour {
	public int ID;
	public bool isInGame = true;
	public GameLevelManger levelManger;
	public List<GameLevel> levels = new List<GameLevel>();

	public int levelCount{
		get{return levels.Count;}
	}

	/// <summary>
	/// An index at or past the end gives null.
	/// </summary>
	public GameLevel GetLevel(int inex){
		if (inex < levels.Count){
			return levels[inex];
		}
		return null;
	}
}
