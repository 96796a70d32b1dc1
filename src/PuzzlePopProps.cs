/*
 * Keeps the list of props and saves each one's owned count to PlayerPrefs. Load and Save must
 * build the same key for each entry, and Load leaves the current count in place when no key exists
 * yet, so the serialized count stays on first run.
 */
using UnityEngine ;
using System.Collections.Generic ;

public class PuzzlePopProps : MonoBehaviour {
	
	
	[SerializeField]
	List< PropsData> props = new List<PropsData>();
	
	public int propCount{
		get{return props.Count;}
	}
	
	
	public void AddProp( PropsData thisProp){
		// Entries already present by reference are skipped, so no prop is listed twice.
		if (!props.Contains(thisProp) ){
			props.Add(thisProp);
		}
	}
	
	public void Remove(PropsData removeProp){
		if (props.Contains(removeProp)){
			props.Remove(removeProp);
		}
	}
	
	
	public PropsData GetProp( int index){
		if (index < propCount){
			return props[index];
		}
		return null;
	}
	
	public void Load(){
		for (int i = 0; i < props.Count; i++){
			string propID = props[i].propsID;
			// An empty ID falls back to the list position, e.g. index 2 uses the key
			// PropsPlayerOwnCountProps2, so reordering unnamed props swaps their saved counts.
			if (string.IsNullOrEmpty( propID)){
				propID = "Props" + i;
			}
			props[i].playerOwnCount = PlayerPrefs.GetInt("PropsPlayerOwnCount" + propID, props[i].playerOwnCount );
		}
	}
	
	public void Save(){
		for (int i = 0; i < props.Count; i ++){
			string propID = props[i].propsID;
			if (string.IsNullOrEmpty( propID)){
				propID = "Props" + i;
			}
			PlayerPrefs.SetInt("PropsPlayerOwnCount" + propID, props[i].playerOwnCount);
		}
	}
	
	
	
	public enum PuzzlePopPropsType{
		ClearLattice,
		Horizontal,
		Vertical,
		SamePop,
        ITNProps
	}
	
	[System.Serializable]
	public class PropsData{
		public string propsID;
        public PuzzlePopPropsType propsType;
		public Texture2D propsIcon;
		public ItemEffect propEffect;
		
		public int propPrice = 100;
		
		public int addCount =3;
		[SerializeField]
		int _playerOwnCount = 2;
		public int playerOwnCount{
			set{
				// Negative values are clamped, so setting -3 stores 0.
				if (value >= 0){
					_playerOwnCount = value;
				} else{
					_playerOwnCount = 0;
				}
			}
			get{return _playerOwnCount;}
		}
		
		public void Save(){
			
		}
	}
}
