using UnityEngine;
using System;

/// <summary>
/// Gives back one energy every energyTime (1800) seconds until energy is full, the time the game
/// was closed included. The time of the last energy is kept in PlayerPrefs. While energy is full
/// the time runs from now, so the first energy spent takes a full period to come back.
/// </summary>
public class TimeManger : MonoBehaviour {
	public const int energyTime = 1800;

	private static TimeManger _inter;
	public static TimeManger inter{
		get{
			if (_inter == null) {
				GameObject obj = new GameObject("TimeManger");
				DontDestroyOnLoad(obj);
				_inter = obj.AddComponent<TimeManger>();
			}
			return _inter;
		}
	}

	DateTime startTime;
	float startGameTime;

	void Awake(){
		startTime = DateTime.Now;
		startGameTime = Time.time;
	}

	/// <summary>
	/// The clock's time when the game started, and then the game's own time.
	/// </summary>
	DateTime now{
		get{return startTime.AddSeconds(Time.time - startGameTime);}
	}

	DateTime lastEnergyTime{
		get{return new DateTime(long.Parse(PlayerPrefs.GetString("LastEnergyTime", DateTime.MaxValue.Ticks.ToString())));}
		set{PlayerPrefs.SetString("LastEnergyTime", value.Ticks.ToString());}
	}

	public void Init(){
		CheckEnergy();
	}

	void Update(){
		CheckEnergy();
	}

	/// <summary>
	/// Seconds since the last energy came back.
	/// </summary>
	public int getLastEnergyTimeSpace{
		get{
			CheckEnergy();
			return (int)(now - lastEnergyTime).TotalSeconds;
		}
	}

	void CheckEnergy(){
		PlayerDataManger playerData = PlayerDataManger.inter;
		// No time kept yet, or one ahead of the clock (kept while the clock was behind), starts
		// again from now.
		if (playerData.isFullEnergy || lastEnergyTime > now) {
			lastEnergyTime = now;
			return;
		}
		int getEnergy = (int)(now - lastEnergyTime).TotalSeconds / energyTime;
		if (getEnergy > 0) {
			getEnergy = Mathf.Min(getEnergy, PlayerDataManger.maxEnergy - playerData.energy);
			playerData.energy += getEnergy;
			lastEnergyTime = playerData.isFullEnergy ? now : lastEnergyTime.AddSeconds(getEnergy * energyTime);
			playerData.Save();
		}
	}
}
