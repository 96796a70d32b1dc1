/*
 * Holds one level's editor-set data, such as its lattice grid, spawn item lists, targets, rewards
 * and star thresholds, and stores the player's progress in PlayerPrefs. Grid calls pass straight
 * through to the serialized LatticeMatrix. Progress keys are built from parentGroup.ID and
 * levelInGroundID, so parentGroup must be assigned before LoadData, GetStar, SetStar, GetPass,
 * SetPass or NextLevel run. NextLevel steps to the next level in the group, or to the first level
 * of the following group through parentGroup.levelManger.
 */
using UnityEngine;
using System.Collections.Generic ;

public class GameLevel : MonoBehaviour {
    [HideInInspector]
	public bool isDefulPass;
	[HideInInspector]
	[SerializeField]
	bool _isPassRun;
	[HideInInspector]
	[SerializeField]
	bool _isPassEditor;
	/// <summary>
	/// Editor and player builds keep separate stored flags, so passing a level while testing in the
	/// editor leaves the runtime flag untouched; isDefulPass makes the getter return true whatever
	/// either flag holds.
	/// </summary>
	[HideInInspector]
	public bool isPass{
		set{ 
			if (Application.isEditor){
				_isPassEditor = value;
			} else{
				_isPassRun = value;
			}
		} get{ 
			if (isDefulPass){
				return true;
			}	
			if (Application.isEditor){
				return _isPassEditor;
			}
			return _isPassRun ;
		}
	}
	
	[HideInInspector]
	public bool isEnergyRestricted = true;
	
	[HideInInspector]
	public bool haveHideLattice;
	[HideInInspector]
	public bool haveITNItem;
	
	public enum LevelTargetType{
		PopCount,
		DieCount
	}
	
	[HideInInspector]
	public GameLevelType levelType;
	public enum LevelPassType{
        Deful,
        Gold,
        Diamond,
        Money,
		StarCount,
		PlayerLevel,
        FacebookShare
	}
	
	[HideInInspector]
	public GameLevelPassType passType = GameLevelPassType.PopItem;
	[HideInInspector]
	public GameLevelRewards[] levelRewards = new GameLevelRewards[3];
	[HideInInspector]
	public int[] starScores = new int[3];
	
	[HideInInspector]
	public int popItemTotal;
	
	
	[SerializeField]
	LatticeMatrix lattices = new LatticeMatrix();
	
	
	[HideInInspector]
	public string sceneName;
	[HideInInspector]
	public int myGroupID;
	[HideInInspector]
	public int levelID;
	[HideInInspector]
	public int levelInGroundID;
	
	[HideInInspector]
	public int stepCount;
	
	[SerializeField]
	[HideInInspector]
	UI_GameTipsInfo gameTipInfo;
	public UI_GameTipsInfo getGameTipInfo{
		set{gameTipInfo = value;}
		get{return gameTipInfo;}
	}
	
	[HideInInspector]
	public GameLevelGroup parentGroup;
	
	[HideInInspector]
	[SerializeField]
	GroundSetting groundSetting;
	public GroundSetting getGroundSetting{
		set{groundSetting = value;}
		get{return groundSetting ;}
	}
	
	
	[HideInInspector]
	[SerializeField]
	int getStarCount;
	
	public int starCount{get{return getStarCount;}}
	
    public LatticeMatrix getLattices {
        get {
            return lattices;
        }
    }
	//x轴方格的数量
	public int xCount {
		get{
			
			return lattices.xCount;
		}
	}
	
	//y轴方格的数量
	public int yCount {
		get{return lattices.yCount;}
	}
	//获取方格总数
	public int latticeCount {
		get {			
			return lattices.latticeCount;
		}
	}
    
	//重新修改方格数
	public void CreateLattices(int xLatticeCount ,int yLatticeCount){
		lattices.CreateLattices(xLatticeCount, yLatticeCount);
	}

	//添加X轴数量方格
	public void AddXLattices(){
		lattices.AddXLattices();
	}
	
	//添加Y轴数量方格
	public void AddYLattices(){
		lattices.AddYLattices();
	}
	
	
	//移除X轴数量方格
	public void RemoveXLattices(){
		lattices.RemoveXLattices();
	}
	
	//移除Y轴数量方格
	public void RemoveYLattices(){
		lattices.RemoveYLattices();
	}
	
	//返回指定位置的方格
	public Lattice GetLattice( int xPos, int yPos ){
		
		return lattices.GetLattice(xPos, yPos);
	}
	
	//特殊关卡加载 如是 刷出特定物体的关卡 可以在下面进行设置 如果需要使用 在下面设置就行可以 不需要手动添加了
	#region 关卡特殊加载项信息
	
	[HideInInspector]
	[SerializeField]
	List<LevelLoadItem> loadItems = new List<LevelLoadItem>();
	
	
	/// <summary>
	/// Random.Range with int bounds excludes the maximum, so this picks an index from 0 to count-1;
	/// with no items, Random.Range(0, 0) yields 0 and GetLoadItem(0) returns null.
	/// </summary>
	public LevelLoadItem GetRandomLoadItem(){
		return GetLoadItem( Random.Range( 0, loadItemCount) );
	}
	
	public int loadItemCount { get{return loadItems.Count;}}
	
	public void AddLoadItem(){
		loadItems.Add( new LevelLoadItem() );
    }
    public void RemoveLastLoadItem() {
        if (loadItemCount > 0) {
            loadItems.RemoveAt(loadItemCount - 1);
        }
    }
    public LevelLoadItem GetLoadItem( int index){
		if (index < loadItemCount){
			return loadItems[index];
		}
		return null;
    }
	
	[HideInInspector]
	[SerializeField]
	List<LevelLoadItem> specialLoadItems = new List<LevelLoadItem> ();
	
	public int specialLoadItemsCount{ get{ return specialLoadItems.Count;}}

	public void AddSpecialLoadItem(){
		specialLoadItems.Add( new LevelLoadItem() );
	}
	
	public void RemoveLastSpecialLoadItem(){
		if (specialLoadItems.Count > 0){
			specialLoadItems.RemoveAt( specialLoadItems.Count - 1);
		}
	}
	public LevelLoadItem GetSpecialLoadItem ( int index){
		if (index < specialLoadItemsCount){
			return specialLoadItems[index];
		}
		return null;
	}
	
	[System.Serializable]
	public class LevelLoadItem{
		public LatticeSpawnItemType spawnType ;
		public int maxCount;
		public Item loadItem;
		public float  loadP = 1;
		public ItemSpawnInfo itemSpawnInfo = new ItemSpawnInfo();
	}
	#endregion
	//关卡目标设置
    #region 关卡目标设置

	[SerializeField]
	[HideInInspector]
	List<LevelTarget> levelTarget = new List<LevelTarget>();
	
	public int levelTargetCount{get{return levelTarget.Count;}}

	
	public void AddLevelTarget(){
		levelTarget.Add( new LevelTarget() );
	}
	public void RemoveLastLevelTarget(){
		if (levelTargetCount > 0){
			levelTarget.RemoveAt(levelTargetCount - 1);
		}
	}
	public LevelTarget GetLevelTarget(int index){
		if (index < levelTargetCount){
			return levelTarget[index];
		}
		return null;
	}
	
	[System.Serializable]
	public class LevelTarget{

		
		

		public LevelTargetType targetType = LevelTargetType.DieCount;
		public Item targetItem;
		
		public int targetCount;
		
		/// <summary>
		/// Copies the fields one by one; targetItem is a reference, so both targets then point at
		/// the same Item.
		/// </summary>
		public void Copy( LevelTarget copyData){
			targetType = copyData.targetType;
			targetItem = copyData.targetItem;
			targetCount = copyData.targetCount;
		}
	}

    #endregion
	
	[HideInInspector]
	public HideMapSetting hideMapSetting = new HideMapSetting();
	[System.Serializable]
	public class HideMapSetting{
		public Item needItem;
		public int needCount;
	}
	[HideInInspector]
	public ItemITNSetting itemITNSetting = new ItemITNSetting();
	[System.Serializable]
	public class ItemITNSetting{
		public Item targetItem ;
		public int needCount;
		public int ITN;
	}
	
	
	/// <summary>
	/// Checks both bounds, so -1 or 3 against the default three-entry array returns null instead of
	/// throwing.
	/// </summary>
	public GameLevelRewards GetReward(int index){
		if (index < levelRewards.Length && index >= 0){
			return levelRewards[index];
		}
		return null;
	}
	
	
	/// <summary>
	/// Refreshes the cached star count and the isPass flag from PlayerPrefs.
	/// </summary>
	public void LoadData(){
		GetStar();
		GetPass();
	}
	
	public int GetStar(){
		// A missing key reads as 0 stars; the key must match SetStar's exactly, e.g. group 2,
		// level 5 gives StarCount:GroupID2LevelID5.
		getStarCount = PlayerPrefs.GetInt("StarCount:GroupID" + parentGroup.ID + "LevelID" + levelInGroundID );
		return getStarCount ;
	}
	
	public void SetStar( int setStarCount){
		// In the editor nothing is saved and the cached count stays as it is.
		if (Application.isEditor){
			return ;
		}
		
		// Stars only go up: with 2 stored, SetStar(1) is ignored and SetStar(3) saves 3; the check
		// uses the cached value, so GetStar or LoadData should run first.
		if( setStarCount > getStarCount ){
			PlayerPrefs.SetInt("StarCount:GroupID" + parentGroup.ID + "LevelID" + levelInGroundID , setStarCount );
			getStarCount = setStarCount;
		}
	}
	
	//获取当前关卡是否已经开关
	public bool GetPass(){
		// Only the exact string True counts as passed, which is what SetPass writes; assigning
		// isPass goes through its setter, so in the editor only the editor flag changes.
		if (PlayerPrefs.GetString("LevelPass:GroupID" + parentGroup.ID + "LevelID" + levelInGroundID )== "True"){
			isPass = true;
		} 
		else{
			isPass = false;
		}
		
		return isPass;
	}
	
	/// <summary>
	/// Writes the flag only; isPass in memory is not updated until GetPass runs again.
	/// </summary>
	public void SetPass(){
		PlayerPrefs.SetString("LevelPass:GroupID" + parentGroup.ID + "LevelID" + levelInGroundID, "True" );
	}
	
	public GameLevel NextLevel(){
		GameLevel returnLevel = null;
		// With 5 levels in the group, level 3 returns level 4, level 4 falls through to level 0 of
		// group ID+1, and on the last group the result stays null; group IDs are used as indexes
		// into levelManger.
		if (levelInGroundID + 1 < parentGroup.levelCount ){
			returnLevel = parentGroup.GetLevel(levelInGroundID + 1 );
			
		}else if (parentGroup.ID < parentGroup.levelManger.groupCount - 1  ){
			returnLevel = parentGroup.levelManger.GetGroup(parentGroup.ID + 1 ).GetLevel( 0 );
		}
		
		return returnLevel ;
	}
	
	public void OpenNextLevel(){
		GameLevel nextLevel = NextLevel();
		if (nextLevel != null){
			nextLevel.SetPass();
		}
	}
	
	
	public int GetItemCount(Item thisItem, bool dieCount){
		//获取该关卡中 物体的数量
		
		int itemCount = 0;
		// Scans every default layer of each non-null lattice and matches the layer object's Item
		// component by reference.
		for (int x= 0; x< lattices.xCount; x++){
			for (int y = 0; y < lattices.yCount; y++){
				Lattice getLattice = lattices.GetLattice(x,y);
				
				if (!getLattice.isNull){
					for (int i = 0; i < getLattice.defulLayerCount; i++){
						Lattice.LatticeLayer getLayer = getLattice.GetDefulLayer(i);
						
						
						if (getLayer.layerObject!= null ){
							
							Item layerItem = getLayer.layerObject.GetComponent<Item>();
							if (layerItem == thisItem){
								// With dieCount each matching layer counts once; otherwise
								// itemLevel + 1 is added, so an item at level 2 adds 3.
								if (dieCount) {	itemCount += 1;}
								else{ itemCount += getLayer.itemSpawnInfo.itemLevel + 1;}
							}
						}
					}
				}
			}
		}
		
		return itemCount;
	}
	
}





[System.Serializable]
public class GameLevelRewards{

	
	public int gold;
	public int diamond;
}
