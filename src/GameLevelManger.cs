using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every group of levels, loaded from Resources "GameLevelManger". A group's ID is its index here.
/// </summary>
public class GameLevelManger : MonoBehaviour {
	public List<GameLevelGroup> groups = new List<GameLevelGroup>();

	public int groupCount{
		get{return groups.Count;}
	}

	/// <summary>
	/// An index at or past the end gives null.
	/// </summary>
	public GameLevelGroup GetGroup(int inex){
		if (inex < groups.Count){
			return groups[inex];
		}
		return null;
	}
}
