/*
 * Holds a serialized list of LineSettingInfo entries, each giving a setting type, score, award
 * flag, spawn Item and sound, plus a shared lineSound clip; entries are added empty and filled in
 * afterwards.
 */
using UnityEngine ;
using System.Collections.Generic ;


public class LinePopSetting : MonoBehaviour {
	
	public AudioClip lineSound;
	
	
	[SerializeField]
	[HideInInspector]
	List<LineSettingInfo> lineSettings = new List<LineSettingInfo>();
	
	public int settingCount{get{return lineSettings.Count;}}
	
	public void AddSetting(){
		lineSettings.Add( new LineSettingInfo());
	}
	
	/// <summary>
	/// Removes by reference and ignores unknown entries; GetSettingInfo returns null for an index
	/// at or past the end.
	/// </summary>
	public void RemoveSetting( LineSettingInfo settingInfo){
		if (lineSettings.Contains(settingInfo)){
			lineSettings.Remove(settingInfo);
		}
	}
	
	public LineSettingInfo GetSettingInfo( int index){
		if (index < settingCount){
			return lineSettings[index];
		}
		return null;
	}
	
	public enum SettingType{
		DefulPop,
		Composite,
		Spawn
	}
	
	[System.Serializable]
	public class LineSettingInfo{
		public bool haveAward;
		public SettingType settingType;
		
		public int getScore;
		
		public Item spawnItem;
		
		public AudioClip sound;
	}
	
}
