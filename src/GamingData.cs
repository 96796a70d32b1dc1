using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 游戏进行中的数据
/// </summary>
public class GamingData 
{

    private GameLevel curGameLevel;
	/// <summary>
	/// 关卡目标
	/// </summary>
	private GamingLevelTargets[] levelTargets;
	/// <summary>
	/// 记录游戏中的物品获取目标对象的UI变换
	/// </summary>
	private List<GamingItemGetTransform> _itemGetTransform = new List<GamingItemGetTransform>();
	/// <summary>
	/// 游戏进行中的分数
	/// </summary>
	private int gameScore ;
	/// <summary>
	/// 游戏进行中剩余的步数
	/// </summary>
	private int gameStep;
    /// <summary>
    /// 隐藏物品的UI变换
    /// </summary>
    public Transform hideMapeTargetUIPos;
    /// <summary>
    /// 隐藏的物品的UI变换
    /// </summary>
    public Transform ITNTargetUIPos;
    /// <summary>
    /// 替换掉的物品表格
    /// </summary>
    public Transform replacedItemsTransform;
    /// <summary>
    /// 步数最新的将重排到该位置
    /// </summary>
    public Transform stepUITransform;
    private int curlevelStar;

	/// <summary>
	/// 初始化数据
	/// </summary>
	public GamingData(GameLevel levelData){
        // Each live target is copied from the level definition by Copy and then its count is reset
        // to 0. From here on, levelTargets[i].targetCount is progress so far, and
        // curGameLevel.GetLevelTarget(i).targetCount stays the required amount. The two are always
        // compared at the same index.
        levelTargets = new GamingLevelTargets[levelData.levelTargetCount];
        for (int i = 0; i < levelData.levelTargetCount; i++)
        {
            GameLevel.LevelTarget levelTarget = levelData.GetLevelTarget(i);
            levelTargets[i] = new GamingLevelTargets();
            levelTargets[i].Copy(levelTarget);
            levelTargets[i].targetCount = 0;
        }

        // The starting steps come from the level. OnGameStepChange later keeps this at 0 or above.
        gameStep = levelData.stepCount;
        curGameLevel = levelData;
	}

	/// <summary>
	/// 物品收集对象的个数
	/// </summary>
	/// <value>The count.</value>
	public int itemGetTransformCount{
		get{
			return _itemGetTransform.Count;
		}
	}
    /// <summary>
    /// 游戏中的物品
    /// </summary>
    private Dictionary<Item, int> InGamingItemCount = new Dictionary<Item, int>();
    /// <summary>
    /// 死亡的物品统计
    /// </summary>
    private Dictionary<Item, int> DieItemCount = new Dictionary<Item, int>();
    /// <summary>
    /// 弹出的物品统计
    /// </summary>
    private Dictionary<Item, int> PopItemCount = new Dictionary<Item, int>();

    /// <summary>
    /// 游戏中的所有物品的实例数量统计
    /// </summary>
    /// <returns>The in gaming item count.</returns>
    public Dictionary<Item, int> getInGamingItemCount{
		get{
			return InGamingItemCount;
		}
	}

	/// <summary>
	/// 目标的个数
	/// </summary>
	/// <value>The count of the target.</value>
	public int targetCount{
		get{
			return levelTargets.Length;
		}
	}

	/// <summary>
	/// 游戏中的分数
	/// </summary>
	/// <value>The score.</value>
	public int getGameScore{
		get{
			return gameScore;
		}
	}
	/// <summary>
	/// 游戏中的剩余步数
	/// </summary>
	/// <value>The step.</value>
	public int getGameStep{
		get{
			return gameStep;
		}
	}

    public int getCurLevelStar {
        get {
            // Counts the star thresholds the score strictly exceeds, stopping at the first one it
            // does not. The result is never below 1. Example: with starScores {100, 200, 300}, a
            // score of 250 gives 2, and a score of exactly 100 gives 0, which is reported as 1.
            int curStar = 0;
            for (int i = 0; i < curGameLevel.starScores.Length;i++){
                if (gameScore > curGameLevel.starScores[i])
                {
                    curStar++;
                }else{
                    break;
                }
            }

            return curStar == 0 ? 1 : curStar;
        }
    }

    public GameLevelRewards getCurReward{
        get{
            // If the level has a reward at starCount - 1, the result is the current star's reward
            // minus that one. Example: 50 gold for the current star and 30 gold for that reward
            // gives 20. Otherwise the current star's reward is returned as it is.
            GameLevelRewards rewards = new GameLevelRewards();
            GameLevelRewards curStarReward = curGameLevel.GetReward(getCurLevelStar - 1);
            GameLevelRewards lastStarReward = curGameLevel.GetReward(curGameLevel.starCount - 1);
            if (lastStarReward != null)
            {
                rewards.diamond = curStarReward.diamond - lastStarReward.diamond;
                rewards.gold = curStarReward.gold - lastStarReward.gold;
                return rewards;
            }else{
                return curStarReward;
            }
        }
    }


    /// <summary>
    /// 是否已满足得分条件
    /// </summary>
    /// <value><c>true</c> if this instance is meet get score; otherwise, <c>false</c>.</value>
    public bool IsMeetGetScore{
        get{
            // Needs at least one star score. Reaching the first threshold exactly already counts
            // here, unlike the strict comparison in getCurLevelStar.
            if (gameScore >= curGameLevel.starScores[0]){
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// 是否已满足物品收集目标条件
    /// </summary>
    public bool IsMeetGetItem{
        get{
            // Returns true when the level has no targets.
            for (int i = 0; i < levelTargets.Length; i++)
            {
                if (levelTargets[i].targetCount < curGameLevel.GetLevelTarget(i).targetCount)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// 是否已满足弹出的物品总数目标条件
    /// </summary>
    public bool IsMeetGetItemTotal{
        get{
            // getCurItemTotal is the sum of progress over all targets, not of PopItemCount.
            if (getCurItemTotal >= curGameLevel.popItemTotal){
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// 是否已满足得分条件,步数用尽
    /// </summary>
    /// <value><c>true</c> if this instance is meet get score and step runout; otherwise, <c>false</c>.</value>
    public bool IsMeetGetScoreAndStepRunout{
        get{
            // Step is clamped at 0, so this is true only once every step is spent and the first
            // score threshold is met.
            if(IsMeetGetScore && gameStep == 0){
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// 是否为需要收集的物品
    /// </summary>
    /// <returns><c>true</c>, if specific item was ised, <c>false</c> otherwise.</returns>
    /// <param name="thisItem">This item.</param>
    public bool IsTargetItem(Item thisItem)
    {
        // Checks the level definition rather than the live copies. Both hold the same items.
        for (int i = 0; i < curGameLevel.levelTargetCount;i++){
            if (curGameLevel.GetLevelTarget(i).targetItem == thisItem){
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// 是否为目标物品（是默认物品且为目标）
    /// </summary>
    /// <returns><c>true</c>, if specific item was ised, <c>false</c> otherwise.</returns>
    /// <param name="thisItem">This item.</param>
    public bool IsDefulTargetItem(Item thisItem)
    {
        if(thisItem.itemType == ItemType.Deful){
            return IsTargetItem(thisItem);
        }

        return false;
    }

    /// <summary>
    /// 当前弹出的物品总数
    /// </summary>
    public int getCurItemTotal{
        get{
            int curTotal = 0;
            for (int i = 0; i < levelTargets.Length; i++)
            {
                curTotal += levelTargets[i].targetCount;
            }

            return curTotal;
        }
    }

    /// <summary>
    /// 获取需要的物品总数
    /// </summary>
    public int getNeedItemTotal{
        get{
            return curGameLevel.popItemTotal;
        }
    }

    /// <summary>
    /// 获取得分目标
    /// </summary>
    public int getTargetScore{
        get{
            return curGameLevel.starScores[0];
        }
    }

    /// <summary>
    /// 获取最大得分目标
    /// </summary>
    public int getMaxScore{
        get{
            // Assumes the level defines at least three star scores.
            return curGameLevel.starScores[2];
        }
    }
    /// <summary>
    /// 获取指定星星得分
    /// </summary>
    /// <returns>The score from star.</returns>
    /// <param name="starLevel">Star level.</param>
    public int GetScoreFromStar(int starLevel){
        // An index at or past the end of the array gives 0 instead of throwing.
        if (starLevel < curGameLevel.starScores.Length)
        {
            return curGameLevel.starScores[starLevel];
        }
        return 0;
    }

    /// <summary>
    /// 获取指定的游戏进程中的目标
    /// </summary>
    /// <returns>The game level target.</returns>
    /// <param name="index">Index.</param>
    public GamingLevelTargets GetGamingLevelTarget(int index){
        // An index past the end gives null.
        if (index < levelTargets.Length)
        {
            return levelTargets[index];
        }

        return null;
    }

    /// <summary>
    /// 通过索引获取目标物品数量信息
    /// </summary>
    /// <returns>The target item count.</returns>
    /// <param name="index">Index.</param>
    public int[] GetTargetItemCount(int index){
        // Returns {progress, required}. An index past the end gives {0, 0}.
        if (index < levelTargets.Length)
        {
            GameLevel.LevelTarget gamingTarget = levelTargets[index];
            return new int[]{ gamingTarget.targetCount , curGameLevel.GetLevelTarget(index).targetCount};
        }

        return new int[2];
    }
    /// <summary>
    /// 获取目标物品数量字符串
    /// </summary>
    /// <returns>The target item string.</returns>
    /// <param name="index">Index.</param>
    public string GetTargetItemString(int index)
    {
        if (index < levelTargets.Length)
        {
            GameLevel.LevelTarget gamingTarget = levelTargets[index];
            // Example: 3 collected out of 10 gives "3/10". An index past the end gives an empty
            // string.
            return gamingTarget.targetCount + "/" + curGameLevel.GetLevelTarget(index).targetCount;
        }
        return string.Empty;
  
    }

    /// <summary>
    /// 获取collection是否已经是足够的
    /// </summary>
    /// <param name="index">Index.</param>
    public bool GetTargetItemCompose(int index)
    {
        if (index < levelTargets.Length)
        {
            GameLevel.LevelTarget gamingTarget = levelTargets[index];
            if(gamingTarget.targetCount >= curGameLevel.GetLevelTarget(index).targetCount){
                return true;
            }
        }
        return false;

    }

    /// <summary>
    /// 获取目标物品的默认贴图
    /// </summary>
    /// <returns>The target item texture.</returns>
    /// <param name="index">Index.</param>
    public Texture2D GetTargetItemTexture(int index)
    {
        if (index < levelTargets.Length)
        {
            GameLevel.LevelTarget gamingTarget = levelTargets[index];
            return gamingTarget.targetItem.GetUIShowTexture();
        }

        return null;

    }

    /// <summary>
    /// 获取目标物品的默认贴图
    /// </summary>
    /// <returns>The target item texture.</returns>
    public Texture2D[] GetTargetItemTextures()
    {
        Texture2D[] textures = new Texture2D[levelTargets.Length];
        for (int i = 0; i < levelTargets.Length; i++)
        {
            textures[i] = levelTargets[i].targetItem.GetUIShowTexture();
        }

        return textures;
    }

    /// <summary>
    /// 获取当前可加载的物品的数据信息
    /// </summary>
    public GameLevel.LevelLoadItem GetCanLoadItemInfo(){
        // Defaults are no item type filter and DropSpawn pieces only.
        return GetCanLoadItemInfo(false, ItemType.Deful, LatticeSpawnItemType.DropSpawn);
  
    }
    /// <summary>
    /// 获取当前可加载的物品的数据信息
    /// </summary>
    /// <returns>The can load item info.</returns>
    public GameLevel.LevelLoadItem GetCanLoadItemInfo(ItemType itemType){
        return GetCanLoadItemInfo(true, itemType, LatticeSpawnItemType.DropSpawn);

    }
    /// <summary>
    /// 获取当前可加载的物品的数据信息
    /// </summary>
    /// <returns>The can load item info.</returns>
    public GameLevel.LevelLoadItem GetCanLoadItemInfo(LatticeSpawnItemType spawnType)
    {
        return GetCanLoadItemInfo(false, ItemType.Deful, spawnType);

    }
    /// <summary>
    /// 获取当前可加载的物品的数据信息
    /// </summary>
    /// <returns>The can load item info.</returns>
    public GameLevel.LevelLoadItem GetCanLoadItemInfo(ItemType itemType, LatticeSpawnItemType spawnType)
    {
        return GetCanLoadItemInfo(true, itemType, spawnType);

    }

    /// <summary>
    /// 获取当前可加载的物品的数据信息
    /// </summary>
    public GameLevel.LevelLoadItem GetCanLoadItemInfo(bool designationItemType,ItemType itemType, LatticeSpawnItemType spawnType){
        // Picks one eligible entry with equal chance for each. Returns null when nothing is
        // eligible.
        List<GameLevel.LevelLoadItem> allLoadItem = GetAllCanLoadItemInfo(designationItemType, itemType, spawnType);
        if (allLoadItem.Count > 0){
            int randomIndex = UnityEngine.Random.Range(0, allLoadItem.Count);
            return allLoadItem[randomIndex];
        }
        return null;

    }

    /// <summary>
    /// 获取当前所有可加载的物品数据信息
    /// </summary>
    public List<GameLevel.LevelLoadItem> GetAllCanLoadItemInfo(bool designationItemType, ItemType itemType, LatticeSpawnItemType spawnType){
        List<GameLevel.LevelLoadItem> allLoadItem = new List<GameLevel.LevelLoadItem>();
        // An item never loaded in this game is eligible before the later filters. Once loaded, its
        // key stays even at count 0, so the limits below apply for the rest of the game.
        for (int i = 0; i < curGameLevel.loadItemCount;i++){
            bool isLoad = false;
			GameLevel.LevelLoadItem loadItem = curGameLevel.GetLoadItem(i);
            if (InGamingItemCount.ContainsKey(loadItem.loadItem)){
				// A maxCount of 0 means no limit on how many are on the board.
				if(GetInGamingItemCount(loadItem.loadItem) < loadItem.maxCount || loadItem.maxCount == 0){
					if(loadItem.loadItem.itemType != ItemType.Deful){
						// Non-default items that are also targets are capped so that dead plus
						// on-board stays under the need. Example: need 10, 6 dead and 3 on board
						// gives 9, which is still eligible. One more load makes it 10, and the
						// item stops spawning. Non-target items have a need of 0 and are not
						// capped.
						int needCount = GetTargetItemNeedCount(loadItem.loadItem);
						int curCount = GetItemDieCount(loadItem.loadItem) + GetInGamingItemCount(loadItem.loadItem);
						if(needCount == 0){
							isLoad = true;
						}else if(curCount < needCount){
							isLoad = true;
						}
						if(spawnType == LatticeSpawnItemType.DropEndSpawn){
							   Debug.Log("TargetCount:" + curCount);
						}
					}else{
						isLoad = true;
					}
				}
			}else{
				isLoad = true;
			}
            //需要排除隐藏物品数量
            if (curGameLevel.haveHideLattice && loadItem.loadItem == curGameLevel.hideMapSetting.needItem && GetItemDieCount(curGameLevel.hideMapSetting.needItem) >= curGameLevel.hideMapSetting.needCount){
                isLoad = false;
            }
            //开启筛选后需要符合筛选条件
            if (loadItem.loadItem.itemType != itemType && designationItemType)
            {
                isLoad = false;
            }

            // The spawn type must always match, including for items never loaded.
            if (loadItem.spawnType != spawnType)
            {
                isLoad = false;
            }

			if(isLoad){
				allLoadItem.Add(loadItem);
			}
        }
        return allLoadItem;
    }

    public List<Item> GetAllCanLoadItem(){
        List<Item> allItems = new List<Item>();

        // Same rules as the parameterless GetCanLoadItemInfo, but returns every eligible item
        // instead of one random pick.
        List<GameLevel.LevelLoadItem> allLoadInfo = GetAllCanLoadItemInfo(false, ItemType.Deful, LatticeSpawnItemType.DropSpawn);
        foreach (GameLevel.LevelLoadItem levelItem in allLoadInfo)
        {
            allItems.Add(levelItem.loadItem);
        }
        return allItems;
    }

    /// <summary>
    /// 死亡的物品数量
    /// </summary>
    /// <returns>The die item count.</returns>
    /// <param name="dieItem">Die item.</param>
    public int GetItemDieCount(Item dieItem){
        if (DieItemCount.ContainsKey(dieItem)){
            return DieItemCount[dieItem];
        }

        return 0;
    }

    /// <summary>
    /// 获取弹出的物品数量
    /// </summary>
    /// <returns>The pop item count.</returns>
    /// <param name="popItem">Pop item.</param>
    public int GetPopItemCount(Item popItem)
    {
        if (PopItemCount.ContainsKey(popItem))
        {
            return PopItemCount[popItem];
        }

        return 0;
    }


    /// <summary>
    /// 获取当前游戏中的物品数量
    /// </summary>
    /// <returns>The in gaming item count.</returns>
    /// <param name="thisItem">This item.</param>
    public int GetInGamingItemCount(Item thisItem){
        if(InGamingItemCount.ContainsKey(thisItem)){
            return InGamingItemCount[thisItem];
        }
        return 0;
    }

    /// <summary>
    /// 获取物品目标需要的数量
    /// </summary>
    public int GetTargetItemNeedCount(Item thisItem){
        for (int i = 0; i < curGameLevel.levelTargetCount; i++)
        {
            if (thisItem == curGameLevel.GetLevelTarget(i).targetItem)
            {
                return curGameLevel.GetLevelTarget(i).targetCount;
            }
        }
        return 0;
    }


	/// <summary>
	/// 获取转换，设置收集目标对应的Item的收集变换对象
	/// </summary>
	/// <returns>The item get transform.</returns>
	/// <param name="thisItem">This item.</param>
	/// <param name="getTransform">Get transform.</param>
	public void SetItemGetTransform(Item thisItem, Transform getTransform){
		// Keeps at most one entry per item. Setting an item again replaces its transform.
		for (int i = 0; i < itemGetTransformCount; i++) {
			GamingItemGetTransform gamingItem = _itemGetTransform[i];
			if(thisItem == gamingItem.getItem){
				gamingItem.getTransform = getTransform;
				return;
			}
		}

		_itemGetTransform.Add(new GamingItemGetTransform(thisItem, getTransform));
	}

	/// <summary>
	/// 获取Item收集对象的变换，如果不存在则返回NULL
	/// </summary>
	/// <returns>The item get transform.</returns>
	/// <param name="thisItem">This item.</param>
	public Transform GetItemUITransform(Item thisItem){
		// Lookup order: a transform set explicitly wins, then the hidden-map marker, then the ITN
		// marker, then the target's own uiTransform. Returns null if none match.
		for (int i = 0; i < itemGetTransformCount; i++) {
            GamingItemGetTransform gamingItem = _itemGetTransform[i];
			if(thisItem == gamingItem.getItem){
				return gamingItem.getTransform;
			}
		}

        if (curGameLevel.haveHideLattice && curGameLevel.hideMapSetting.needItem == thisItem)
        {
            return hideMapeTargetUIPos;
        }else{
            if (curGameLevel.haveITNItem && curGameLevel.itemITNSetting.targetItem == thisItem)
            {
                return ITNTargetUIPos;
            }
           
        }
        for (int i = 0; i < targetCount; i++)
        {
            if (levelTargets[i].targetItem == thisItem)
            {
                return levelTargets[i].uiTransform;
            }
        }

        return null;
	}

	/// <summary>
	/// 游戏中分数变化，增加／减少
	/// </summary>
	/// <param name="changeScore">Change score.</param>
	public void OnGameScoreChange(int changeScore){
		// The score is clamped so it never goes below 0.
		gameScore += changeScore;
		gameScore = gameScore <=0 ? 0 : gameScore;
	}

    /// <summary>
    /// 当物品加载出来后进行对数量进行处理
    /// </summary>
    /// <param name="loadItem">Load item.</param>
    public void OnItemLoad(Item loadItem){
        // The first load of an item creates its entry.
        if (!InGamingItemCount.ContainsKey(loadItem)){
            InGamingItemCount.Add(loadItem, 0);
        }

        InGamingItemCount[loadItem]++;
    }

    /// <summary>
    /// 当物品弹出
    /// </summary>
    public void OnItemPop(UI_ItemUI popItemUI,int popCount){
			Item popItem = popItemUI.item;

            for (int i = 0; i < levelTargets.Length; i++)
            {
                GameLevel.LevelTarget levelTarget = levelTargets[i];
                // Only PopCount targets advance here, by popCount. PopItemCount below grows by 1
                // per call whatever popCount is.
                if ((levelTarget.targetType == GameLevel.LevelTargetType.PopCount) && levelTarget.targetItem == popItem)
                {
                    levelTarget.targetCount += popCount;
                }
            }

            if (!PopItemCount.ContainsKey(popItem))
            {
                PopItemCount.Add(popItem, 0);
            }

            PopItemCount[popItem]++;

	}

    /// <summary>
    /// 当物品死亡
    /// </summary>
    public void OnItemDie(UI_ItemUI dieItemUI,int dieCount){
        Item dieItem = dieItemUI.item;
		for (int i = 0; i < levelTargets.Length;i++){
			GameLevel.LevelTarget eachLevelTarget = levelTargets[i];
			// As in OnItemPop, targets advance by dieCount while DieItemCount grows by 1 per call.
			if(eachLevelTarget.targetType == GameLevel.LevelTargetType.DieCount && eachLevelTarget.targetItem == dieItem){
				eachLevelTarget.targetCount += dieCount;
			}
		}

        //计算消耗了的物品数量
        if (InGamingItemCount.ContainsKey(dieItem))
        {
            InGamingItemCount[dieItem]--;
            if (InGamingItemCount[dieItem] < 0){
                InGamingItemCount[dieItem] = 0;

                Debug.LogWarning(dieItem.itemName + ":游戏中的数量不对");
            }
        }
        if (!DieItemCount.ContainsKey(dieItem))
        {
            DieItemCount.Add(dieItem, 0);
        }
       
        DieItemCount[dieItem]++;
    }

	/// <summary>
	/// 游戏步数变化，增加／减少
	/// </summary>
	/// <param name="changeStep">Change step.</param>
	public void OnGameStepChange(int changeStep){
		// Steps are clamped at 0, which IsMeetGetScoreAndStepRunout depends on.
		gameStep += changeStep;
		gameStep = gameStep <=0 ? 0 : gameStep;
	}

    /// <summary>
    /// 游戏中的物品获取对象与UI对象进行关联
    /// </summary>
    public class GamingItemGetTransform
    {
        /// <summary>
        /// 获取的物品
        /// </summary>
        public Item getItem;
        /// <summary>
        /// 获取目标
        /// </summary>
        public Transform getTransform;

        public GamingItemGetTransform(Item setGetItem, Transform setGetTransform){
            getItem = setGetItem;
            getTransform = setGetTransform;
        }
    }

    /// <summary>
    /// 游戏进行中的关卡目标
    /// </summary>
    public class GamingLevelTargets : GameLevel.LevelTarget
    {
        /// <summary>
        /// Used by GetItemUITransform as the last fallback.
        /// </summary>
        public Transform uiTransform;
    }
 
}
