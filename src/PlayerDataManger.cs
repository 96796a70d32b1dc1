using UnityEngine;
using System;

/// <summary>
/// The player's energy, gold and diamonds and today's video rewards, all kept in PlayerPrefs.
/// Save writes them out. Five energy is full.
/// </summary>
public class PlayerDataManger {
	public const int maxEnergy = 5;
	/// <summary>
	/// Videos watched for a reward in one day, of every kind together.
	/// </summary>
	public const int maxVideoReward = 5;

	private static PlayerDataManger _inter;
	public static PlayerDataManger inter{
		get{
			if (_inter == null) {
				_inter = new PlayerDataManger();
			}
			return _inter;
		}
	}

	public int energy{
		get{return PlayerPrefs.GetInt("PlayerEnergy", maxEnergy);}
		set{PlayerPrefs.SetInt("PlayerEnergy", value);}
	}

	public int gold{
		get{return PlayerPrefs.GetInt("PlayerGold");}
		set{PlayerPrefs.SetInt("PlayerGold", value);}
	}

	public int diamond{
		get{return PlayerPrefs.GetInt("PlayerDiamond");}
		set{PlayerPrefs.SetInt("PlayerDiamond", value);}
	}

	public bool isFullEnergy{
		get{return energy >= maxEnergy;}
	}

	public bool canGetVideoReward{
		get{
			PlayerNewDayData today = playerNewDayData;
			return today.videoGetDiamond + today.videoGetEnergy + today.videoGetMoves < maxVideoReward;
		}
	}

	/// <summary>
	/// Today's counts. On the first use of a new day they start again from 0.
	/// </summary>
	public PlayerNewDayData playerNewDayData{
		get{
			PlayerNewDayData newDayData = new PlayerNewDayData();
			string today = DateTime.Now.ToString("yyyy-MM-dd");
			if (PlayerPrefs.GetString("PlayerNewDay") != today) {
				PlayerPrefs.SetString("PlayerNewDay", today);
				newDayData.videoGetDiamond = 0;
				newDayData.videoGetEnergy = 0;
				newDayData.videoGetMoves = 0;
			}
			return newDayData;
		}
	}

	public void Save(){
		PlayerPrefs.Save();
	}

	public class PlayerNewDayData{
		public int videoGetDiamond{
			get{return PlayerPrefs.GetInt("VideoGetDiamond");}
			set{PlayerPrefs.SetInt("VideoGetDiamond", value);}
		}
		public int videoGetEnergy{
			get{return PlayerPrefs.GetInt("VideoGetEnergy");}
			set{PlayerPrefs.SetInt("VideoGetEnergy", value);}
		}
		public int videoGetMoves{
			get{return PlayerPrefs.GetInt("VideoGetMoves");}
			set{PlayerPrefs.SetInt("VideoGetMoves", value);}
		}
	}
}
