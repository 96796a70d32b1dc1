/*
 * Drives one on-screen board tile: SetItem loads looks, level, life, events and extra-compose data
 * from an Item, and Update runs a per-frame state machine on itemGamingType that plays clips,
 * sounds and effects and moves one-shot states on to their follow-ups. Movement is a queue of
 * points in movePos: SetPos appends targets, StartMove begins after a delay, and each MoveFinished
 * call drops the reached point and starts the next segment. Removal goes through ToDie, which
 * lowers itemLevel or marks the tile dead, and the DefulDeath state, which flies the tile along a
 * curve to a target or plays a death clip before passing it to ItemObjectMangerPool. Init clears
 * the per-use runtime state before a tile is reused.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[RequireComponent(typeof(UI_Item_Alpha))]
public class UI_ItemUI : MonoBehaviour {

	#region 变量
	//itemState
	public delegate void OnItemGamingTypeChange(ItemGaingType changeType);
	/// <summary>
	/// Invoked only when the state really changes, and before itemGamingType is assigned, so a
	/// listener that reads itemGamingType still sees the old state.
	/// </summary>
	public OnItemGamingTypeChange onItemGamingTypeChange;
	/// <summary>
	/// Read every frame by PlayGamingType. Many states are one-shot and replace themselves with a
	/// follow-up state in the same frame they run.
	/// </summary>
	public ItemGaingType itemGamingType = ItemGaingType.Static;
	//方块死亡类型
	public ItemDeathType	itemDeathType;

	[HideInInspector]
	public Item _item;//设置的Item
	#endregion

	public UITexture uiTexture;//背景的显示贴图
	public UITexture itemOutlineTexture;//图片的外边框

	public UILabel	itemCountLabel;
	/// <summary>
	/// 等级
	/// </summary>
	public int itemLevel;
	/// <summary>
	/// Child created from the Item's special prefab under uiTexture; SetItem destroys it and builds
	/// a new one because tiles are reused.
	/// </summary>
	GameObject itemSpecialObj;

	#region 其他元素
	BoxCollider boxCollider;
	Animation itemAnimation;
	//动画片段
	public AnimationClip staticClip;//闲置动画
	public AnimationClip selectClicp;
	public AnimationClip clickClip;
	public AnimationClip defulDeathClip;
	public AnimationClip promptClip;
	public AnimationClip showClip;
	public AnimationClip startDropClip;
	public AnimationClip endDropClip;
	public AnimationClip switchClip;
	public AnimationClip spawnClip;
	public AnimationClip specialTriggerClip;
	public AnimationClip levelComposeClip;
	/// <summary>
	/// SetCount keeps this between 1 and maxItemCount.
	/// </summary>
	[HideInInspector]
	public int itemCount = 1;
	[HideInInspector]
	public int life = 1;
	/// <summary>
	/// Upper bound for itemCount, so SetCount(15) stores 10.
	/// </summary>
	int maxItemCount = 10;

	private int _deathStep;
	/// <summary>
	/// Negative values are stored as 0, so setting -3 gives 0.
	/// </summary>
	public int deathStep{
		get{return _deathStep;}
		set{
			if (value < 0) {
				_deathStep = 0;
			}
			else
				_deathStep = value;
		}
	}
	ItemType _itemType;
	public ItemType itemType{get{return _itemType;}set{_itemType = value;}}
	PopPropsType _popPropsType;
	public PopPropsType popPropsType{get{return _popPropsType;}set{_popPropsType = value;}}
	public DropPropsType dropPropsType{get{return _item.dropPropsType;}}
	bool _isHide;
	public bool isHide{get{return _isHide;}set{_isHide = value;}}
	public bool isGetMove{get{return _item.isGetMove;}}
	public bool isDeathStep{get{return _item.isDeathStep;}}
	public bool isFull{get{return _item.isFull;}}
	public bool isDrop{get{return _item.isDrop;}}
	public bool sidePop{get {return _item.sidePop;}}

	public bool isFllow{get{return _item.isFllow;}}
	public bool isFllowLine{get{return _item.isFllowLine;}}
	public bool isPlayAnimation{get{return _item.isPlayAnimation;}}
	bool _isStopPop;
	/// <summary>
	/// False unless the flag copied from the Item is set. Otherwise the Item's stopPopData decides
	/// by comparing this tile's life, itemLevel or isDie. For example, LevelMoreThan with stopLevel
	/// 1 gives true at itemLevel 2 and false at itemLevel 1. Any type not listed gives false.
	/// </summary>
	public bool isStopPop{get{
			if (_isStopPop == false) {
				return false;
			}
			switch (_item.stopPopData.stopPopType) {
			case Item.StopPopType.All:
				return true;
			case Item.StopPopType.LifeMoreThan:
				if (life > _item.stopPopData.stopLife) {
					return true;
				}
				break;
			case Item.StopPopType.LifeLessThan:
				if (life < _item.stopPopData.stopLife) {
					return true;
				}
				break;
			case Item.StopPopType.LifeEqual:
				if (life == _item.stopPopData.stopLife) {
					return true;
				}
				break;

			case Item.StopPopType.LevelMoreThan:
				if (itemLevel > _item.stopPopData.stopLevel) {
					return true;
				}
				break;
			case Item.StopPopType.LevelLessThan:
				if (itemLevel < _item.stopPopData.stopLevel) {
					return true;
				}
				break;
			case Item.StopPopType.LevelEqual:
				if (itemLevel == _item.stopPopData.stopLevel) {
					return true;
				}
				break;

			case Item.StopPopType.IsNotDeath:
				if (isDie == false) {
					return true;
				}
				break;
			}
			return false;
		}set{_isStopPop = value;}}
	public bool isPop{get {return _item.isPop;}}
	public bool isTouch{get {return _item.isTouch;}}
	public bool isCanLine{get {return _item.isCanLine;}}
	public bool isStopLine{get {return _item.isStopLine;}}
	bool _isPropsCanPop = true;
	public bool isPropsCanPop{get {return _isPropsCanPop;}set{_isPropsCanPop = value;}}
	public bool isDoSpecialEvent = true;
	public bool isSpecialTrigger;
	public bool isHightNullToDeath{get{return _item.isHightNullToDeath;}}
	/// <summary>
	/// Reads and writes the depth on the Item object itself, not on uiTexture; SetDepth changes
	/// only the drawn depth.
	/// </summary>
	public int depth{get{return _item.depth;}set{_item.depth = value;}}
	public Item item{get{return _item;}}

	//特殊事件
	[HideInInspector][SerializeField]
	private List<Item.SpecialEventSetting> _onPlayerDeathSpecialEvent = new List<Item.SpecialEventSetting>();
	[SerializeField][HideInInspector]
	private List<Item.SpecialEventSetting> _onSelfDeathSpecialEvent = new List<Item.SpecialEventSetting>();
	/// <summary>
	/// These lists belong to this tile; SetItem clears them and refills them from the Item's lists
	/// through NewSpecialEvent.
	/// </summary>
	public List<Item.SpecialEventSetting> onPlayerDeathSpecialEvent{get{return _onPlayerDeathSpecialEvent;}}
	public List<Item.SpecialEventSetting> onSelfDeathSpecialEvent{get{return _onSelfDeathSpecialEvent;}}
	[SerializeField][HideInInspector]
	private Item.ExpandPopComposeItemInfo expandPopComposeItem = new Item.ExpandPopComposeItemInfo();//额外合成物品
	/// <summary>
	/// SetItem replaces this with CopyNewInfo of the Item's data, so the Add, Remove and Assign
	/// methods below act on this tile's copy.
	/// </summary>
	public Item.ExpandPopComposeItemInfo getExpandPopComposeItem{get{return expandPopComposeItem;}}
	public int expandPopComposeItemCount{get{return expandPopComposeItem.expandItems.Count;}}


	/// <summary>
	/// Stores the requested state, the delay, the death order number and the Time.time of the
	/// request. DefulDeath reads deathNumber to stagger tiles that die together.
	/// </summary>
	public class SetGamingTypeInfo{
		public ItemGaingType gamingType = ItemGaingType.Static;
		public float waitTime;
		public int deathNumber;
		public float timeNote;
		public SetGamingTypeInfo(ItemGaingType type,float waitT,int deathNO){
			gamingType = type;
			waitTime = waitT;
			deathNumber = deathNO;
			timeNote = Time.time;
		}
		public SetGamingTypeInfo(){
			gamingType = ItemGaingType.Static;
			waitTime = 0f;
			deathNumber = 0;
			timeNote = Time.time;
		}
	}
	//死亡物体死亡后飞行到目标的定位点至今的参数
	public class DeathMoveInfo{
		/// <summary>
		/// Three-point curve from the tile to its target. curMoveValue is progress from 0 to 1
		/// along it, and the move starts once waitTime has passed since timeNote.
		/// </summary>
		public Vector3[] path;
		public float pathLenght;
		public float moveSpeed;
		public float curMoveValue;
		public float timeNote;
		public float waitTime;
	}

	//移动的数值
	TweenPosition tweenPosition;
	UI_Item_Alpha itemAlpha;

	/// <summary>
	/// Where a dying tile flies to. When it is null at death and isGetMove is set, DefulDeath looks
	/// it up through GameManger.
	/// </summary>
	public Transform toDeathTransform;
	SetGamingTypeInfo setGamingTypeInfo;
	DeathMoveInfo deathMoveInfo;
	#endregion

	#region 各种坐标和位置信息
	/// <summary>
	/// Waypoints in local coordinates. Index 0 is the start of the current segment and index 1 its
	/// end.
	/// </summary>
	public List<Vector2> movePos = new List<Vector2>();
	ItemMoveType curItemMoveType = ItemMoveType.Drop;
	Vector2 _effectSize = Vector2.one;
	/// <summary>
	/// Travel speed in local units per second; a segment lasts distance/moveSpeed. DoingMove sets
	/// 1900 for Drop and 700 for Switch.
	/// </summary>
	float moveSpeed = 700f;
	#endregion

	/// <summary>
	/// State for the spring-back that AddForce starts and the end of PlayGamingType eases out.
	/// </summary>
	bool isAddForce = false;
	Vector3 forceMovePosition;
	Vector3 forceMoveScale;

	/// <summary>
	/// Registers every clip under its own name so Play, CrossFade(name) and itemAnimation[name] can
	/// find it. Each clip field must be assigned, because its name is read here.
	/// </summary>
	void Awake(){
		tweenPosition = GetComponent<TweenPosition>();
		itemAlpha = GetComponent<UI_Item_Alpha>();
		itemAnimation = GetComponent<Animation>();
		itemAnimation.AddClip(staticClip,staticClip.name);
		itemAnimation.AddClip(selectClicp,selectClicp.name);
		itemAnimation.AddClip(clickClip,clickClip.name);
		itemAnimation.AddClip(defulDeathClip,defulDeathClip.name);
		itemAnimation.AddClip(promptClip,promptClip.name);
		itemAnimation.AddClip(startDropClip,startDropClip.name);
		itemAnimation.AddClip(endDropClip,endDropClip.name);
		itemAnimation.AddClip(switchClip,switchClip.name);
		itemAnimation.AddClip(spawnClip,spawnClip.name);
		itemAnimation.AddClip(specialTriggerClip,specialTriggerClip.name);
		itemAnimation.AddClip(showClip,showClip.name);
		itemAnimation.AddClip(levelComposeClip,levelComposeClip.name);
	}
	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Hides the outline and requests Spawn; the next Update plays the spawn clip, sound and effect
	/// and then drops to Static.
	/// </summary>
	public void Spawn(){
		itemOutlineTexture.gameObject.SetActive(false);
		SetGamingType(ItemGaingType.Spawn);
	}
	/// <summary>
	/// Compares the assigned Item objects, so tiles set from the same Item match regardless of
	/// level, count or life.
	/// </summary>
	public bool IsSame(UI_ItemUI otherItem){
		if (_item == otherItem.item) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Redraws the texture for the current itemLevel, as ToDie does after lowering it.
	/// </summary>
	public void ShowItem(){
		if (item != null) {
			uiTexture.mainTexture = item.GetItemLevelTexture(itemLevel);
		}
	}
	/// <summary>
	/// Both tween ends are set to the new position so a later replay of the tween starts and ends
	/// here instead of jumping back.
	/// </summary>
	public void SetPosition(Vector3 position){
		transform.localPosition = position;
		tweenPosition.from = position;
		tweenPosition.to = position;
	}
	public void MovePosition(Vector3 fromPos,Vector3 toPos){
	}

	public Vector2 effectSize{get{return _effectSize;}set{_effectSize = value;}}
	public bool isMoving{get{return _isMoving;}}
	/// <summary>
	/// True while a tween is running or while any waypoint is queued.
	/// </summary>
	public bool needMove{
		get{
			if (tweenPosition.enabled)
				return true;
			if (movePos == null || tweenPosition == null)
				return false;
			if (movePos.Count > 0) {
				return true;
			}
			return false;
		}
	}
	/// <summary>
	/// 清楚点
	/// </summary>
	public void ClearMove(){
		// Drops queued waypoints but leaves a running tween alone.
		movePos.Clear();
	}
	public void SetItem(Item setItem){
		SetItem(setItem,null);
	}
	/// <summary>
	/// Resets the tile to the Item's defaults. With layerData, the level comes from the layer, and
	/// randomLevel picks from 0 up to itemLevel minus one because the int Random.Range excludes its
	/// upper bound: itemLevel 3 gives 0, 1 or 2, and 0 gives 0. Scale comes from the layer's width
	/// and high. Without layerData, level is 0 and scale is 1.
	/// </summary>
	public void SetItem(Item setItem,ItemSpawnInfo layerData){
		_item = setItem;
		_itemType = setItem.itemType;
		_popPropsType = setItem.popPropsType;
		_isPropsCanPop = setItem.isPropsCanPop;
		_isStopPop = setItem.isStopPop;
		_effectSize = Vector2.one;
		if (layerData != null) {
			itemLevel = layerData.itemLevel;
			if (layerData.randomLevel) {
				itemLevel = Random.Range(0,layerData.itemLevel);
			}
			deathStep = layerData.deathStep;
			transform.localScale = new Vector3(layerData.width,layerData.high,1f);
		}
		else{
			itemLevel = 0;
			deathStep = setItem.deathStep;
			transform.localScale = Vector3.one;
		}
		// Life always comes from the Item, even when layerData is given.
		life = setItem.life;


		uiTexture.mainTexture = setItem.GetItemLevelTexture(itemLevel);
		uiTexture.depth = setItem.depth;
		uiTexture.width = setItem.width;
		uiTexture.height = setItem.height;
		uiTexture.color = Color.white;
		uiTexture.transform.localPosition = Vector3.zero;
		uiTexture.transform.localScale = Vector3.one;
		uiTexture.transform.localEulerAngles = Vector3.zero;
		// The outline uses the body texture and stays hidden until a click, select, highlight or
		// show state turns it on.
		itemOutlineTexture.mainTexture = uiTexture.mainTexture;
		itemOutlineTexture.gameObject.SetActive(false);

		if (itemSpecialObj != null) {
			Destroy (itemSpecialObj);
		}

		if (setItem.itemSpecialPrefab != null) {
			GameObject addObj = NGUITools.AddChild(uiTexture.gameObject,setItem.itemSpecialPrefab.gameObject);
			addObj.GetComponent<ItemSpecialPrefab>().Init();
			itemSpecialObj = addObj;
		}
		//特殊事件
		_onPlayerDeathSpecialEvent.Clear();
		for(int i=0;i<setItem.onPlayerDeathSpecialEvent.Count;i++){
			_onPlayerDeathSpecialEvent.Add(setItem.onPlayerDeathSpecialEvent[i].NewSpecialEvent());
		}
		_onSelfDeathSpecialEvent.Clear();
		for(int i=0;i<setItem.onSelfDeathSpecialEvent.Count;i++){
			_onSelfDeathSpecialEvent.Add(setItem.onSelfDeathSpecialEvent[i].NewSpecialEvent());
		}
		// A count of 1 also hides the count label.
		SetCount(1);
		itemDeathType = ItemDeathType.PlayerToDeath;
		isDoSpecialEvent = true;
		if (boxCollider == null) {
			boxCollider = GetComponent<BoxCollider>();
		}

		expandPopComposeItem = setItem.getExpandPopComposeItem.CopyNewInfo();

		// The next Update hides the outline, sets Static and cross-fades to the idle clip when the
		// item allows animation.
		SetGamingType(ItemGaingType.CancelSelect);
	}
	public void SetItemTexture(Texture2D texture){
		uiTexture.mainTexture = texture;
	}

	public TweenPosition getTweenPosition{get{return tweenPosition;}}
	public UI_Item_Alpha getItemAlpha{get{return itemAlpha;}}
	
	
	public void SetDepth(int depth){
		uiTexture.depth = depth;
	}
	public void SetTextureSize(int width,int height){
		uiTexture.width = width;
		uiTexture.height = height;
	}

	public void SetPos(float x,float y){
		SetPos(x,y,false);
	}
	/// <summary>
	/// With instantly set, the tile jumps there. Otherwise, an empty queue is first seeded with the
	/// current position so the first segment starts where the tile stands, and a target equal to
	/// the last queued point is skipped. For a tile at (0,0), SetPos(0,-100) called twice leaves
	/// [(0,0),(0,-100)].
	/// </summary>
	public void SetPos(float x,float y,bool instantly){
		if (instantly) {
			SetPosition(new Vector3(x,y,0f));
		}else{
			if (movePos.Count <= 0) {
				movePos.Add(new Vector2(transform.localPosition.x,transform.localPosition.y));
			}
			Vector2 nowToPos = movePos[movePos.Count - 1];
			if (new Vector2(x,y) != nowToPos) {
				movePos.Add(new Vector2(x,y));
			}
		}
	}

	/// <summary>
	/// Goes through SetCount's clamp, so a count of 9 plus 5 becomes 10.
	/// </summary>
	public void SetCountIncremental(int count){
		SetCount(itemCount+count);
	}
	/// <summary>
	/// The label shows "X" and the count only above 1, and its TweenAlpha restarts on each call,
	/// even when the count is unchanged.
	/// </summary>
	public void SetCount(int count){
		itemCount = count;
		itemCount = itemCount<1?1:itemCount;
		itemCount = itemCount>maxItemCount?maxItemCount:itemCount;
		if (itemCount > 1) {
			itemCountLabel.gameObject.SetActive(true);
			itemCountLabel.text = "X"+itemCount;
			itemCountLabel.GetComponent<TweenAlpha>().ResetToPlay();
		}else
			itemCountLabel.gameObject.SetActive(false);
	}

	#region 设置方块游戏状态
	public void SetGamingType(ItemGaingType gamingType,float waitTime){
		SetGamingType(gamingType,waitTime,0);
	}
	public void SetGamingType(ItemGaingType gamingType,float waitTime,int deathNO){
		SetGamingType(gamingType,waitTime,deathNO,ItemDeathType.PlayerToDeath);
	}
	/// <summary>
	/// The death type is set at once, but the state is applied only after waitTime by a separate
	/// coroutine. Each call starts its own coroutine. The shorter overloads pass deathNO 0 and
	/// PlayerToDeath.
	/// </summary>
	public void SetGamingType(ItemGaingType gamingType,float waitTime,int deathNO,ItemDeathType deathType){
		setGamingTypeInfo = new SetGamingTypeInfo(gamingType,waitTime,deathNO);
		itemDeathType = deathType;
		StartCoroutine(DoSetGamingType(gamingType,waitTime));
	}
	IEnumerator DoSetGamingType(ItemGaingType gamingType,float waitTime){
		yield return new WaitForSeconds(waitTime);
		SetGamingType(gamingType);
	}

	/// <summary>
	/// Applies the state immediately and skips the callback when the state is unchanged.
	/// </summary>
	public void SetGamingType(ItemGaingType gamingType){
		if (gamingType != itemGamingType && onItemGamingTypeChange != null) {
			onItemGamingTypeChange(gamingType);
		}
		itemGamingType = gamingType;
	}
	#endregion

	/// <summary>
	/// 开始
	/// </summary>
	public void StartMove(){
		StartMove(0f);
	}
	public void StartMove(float waitTime){
		StartMove(waitTime,ItemMoveType.Drop);
	}
	/// <summary>
	/// Ignored while a move runs. Requires at least one queued point, because movePos[0] is read
	/// here; call SetPos first.
	/// </summary>
	public void StartMove(float waitTime,ItemMoveType moveType){
		if (_isMoving) {
			return;
		}
		tweenPosition.from = tweenPosition.to = movePos[0];
		curItemMoveType = moveType;
		_isMoving = true;
		StartCoroutine(DoingMove(waitTime,moveType));
	}
	/// <summary>
	/// After the delay, Drop starts the start-drop clip and waits another 0.1 s. Switch plays its
	/// clip at 4x speed and raises depth to 10 until MoveFinished restores it. StopAllCoroutines
	/// then ends every coroutine on this component, including pending delayed SetGamingType calls.
	/// </summary>
	IEnumerator DoingMove(float waitTime,ItemMoveType moveType){
		yield return new WaitForSeconds(waitTime);
		switch(moveType){
		case ItemMoveType.Drop:
			itemAnimation.clip = startDropClip;
			itemAnimation.Play();
			moveSpeed = 1900f;
			yield return new WaitForSeconds(0.1f);
			break;
		case ItemMoveType.Switch:
			itemAnimation.clip = switchClip;
			itemAnimation[switchClip.name].speed = 4f;
			itemAnimation.Play();
			SetDepth(10);
			moveSpeed = 700f;
			if (item.soundSetting.switchSound != null)
			{
				AudionManger.inter.Play(item.soundSetting.switchSound, false, true);
			}
			break;
		}
		MoveNewPosition();
		StopAllCoroutines();
	}
	void MoveNewPosition(){
		// A segment needs a start point and an end point, so a queue with fewer than two points is
		// treated as done, and the tile takes moves again.
		if (movePos.Count < 2) {
			movePos.Clear();
			_isMoving = false;
			return;
		}
		// Duration follows from the distance, so 200 units at 1900 per second take about 0.105 s
		// and a Drop keeps an even speed over uneven segments.
		if (needMove) {
			tweenPosition.from = movePos[0];
			tweenPosition.to = movePos[1];
			float distance = Vector3.Distance(tweenPosition.from,tweenPosition.to);
			tweenPosition.duration = distance/moveSpeed;
			tweenPosition.ResetToBeginning();
			tweenPosition.Play();
		}
	}
	/// <summary>
	/// Removes the point just reached. With two or more points left, the next segment starts.
	/// Otherwise the move ends: Drop plays the end-drop clip and drop sound, and Switch restores
	/// the Item's depth. For [(0,0),(0,-100),(0,-200)], the first call leaves two points and
	/// continues, and the second leaves one and finishes.
	/// </summary>
	public void MoveFinished(){
		if (movePos.Count > 0) {
			movePos.RemoveAt(0);
		}
		if (movePos.Count < 2) {
			//动画播放完

			switch(curItemMoveType){
			case ItemMoveType.Drop:
				itemAnimation.clip = endDropClip;
				itemAnimation.Play();
				itemAnimation.CrossFade(endDropClip.name);
				if (item.soundSetting.dropSound != null)
				{
					AudionManger.inter.Play(item.soundSetting.dropSound, false, true);
				}
				break;
			case ItemMoveType.Switch:
				SetDepth(item.depth);
				break;
			}
			movePos.Clear();
			_isMoving = false;
		}else
			MoveNewPosition();
	}

	/// <summary>
	/// Resets only runtime state. The Item, level, count and textures are reset by SetItem instead.
	/// </summary>
	public void Init(){
		///上次设置的移动路径清除
		movePos.Clear();
		_isMoving = false;
		isSpecialTrigger = false;
		itemGamingType = ItemGaingType.Static;
		curItemMoveType = ItemMoveType.Drop;
		toDeathTransform = null;
		setGamingTypeInfo = new SetGamingTypeInfo();
		deathMoveInfo = null;
		_isDie = false;
		isAddForce = false;
		forceMovePosition = Vector3.zero;
		forceMoveScale = Vector3.zero;
	}
	bool _isMoving;//是否移动中
	// Update is called once per frame
	void Update () {
		// A hidden tile skips the whole state machine, including the spring-back.
		if (isHide) {
			return;
		}
		PlayGamingType();
	}
	void PlayGamingType(){
		switch(itemGamingType){
		case ItemGaingType.Spawn:
			if (isPlayAnimation)
			{
				itemAnimation.clip = spawnClip;
				itemAnimation.Play();
			}
			if (item.soundSetting.spawnSound != null)
			{
				AudionManger.inter.Play(item.soundSetting.spawnSound, false, true);
			}
			if (item.effectSetting.spawnEffect != null)
			{
				AddEffect(item.effectSetting.spawnEffect);
			}
			SetGamingType(ItemGaingType.Static);
			break;
		case ItemGaingType.Static:
			break;
		// OnClick and OnSelect advance only for touchable items; otherwise the state stays and is
		// checked again next frame.
		case ItemGaingType.OnClick:
			if (item.isTouch) {
				itemAnimation.clip = clickClip;
				itemAnimation.Play();
				SetGamingType(ItemGaingType.Clicking);
				itemOutlineTexture.gameObject.SetActive(true);
			}
			break;
		case ItemGaingType.OnSelect:
			if (item.isTouch) {
				AudionManger.inter.Play(item.soundSetting.clickSound, false, true);
				itemAnimation.clip = showClip;
				itemAnimation.Play();
				SetGamingType(ItemGaingType.Selecting);
				itemOutlineTexture.gameObject.SetActive(true);
			}
			break;
		// Adds the highlight effect, then Highlight waits for the clip to end and goes through
		// OnSelect to Selecting.
		case ItemGaingType.OnHighlight:
			AddEffect(item.effectSetting.highlightEffect);
			if (item.isTouch) {
				itemAnimation.clip = showClip;
				itemAnimation.Play();
				itemOutlineTexture.gameObject.SetActive(true);
			}
			SetGamingType(ItemGaingType.Highlight);
			break;
		case ItemGaingType.Highlight:
			if (!itemAnimation.isPlaying) {
				SetGamingType(ItemGaingType.OnSelect);
			}
			break;
		case ItemGaingType.Selecting:
			// Starts the select clip once the earlier clip has stopped. After that the clip equals
			// selectClicp, so this branch does not restart it.
			if (item.isTouch && !itemAnimation.isPlaying && itemAnimation.clip != selectClicp) {
				itemAnimation.clip = selectClicp;
				itemAnimation.Play();
			}
			break;
		case ItemGaingType.CancelSelect:
			itemOutlineTexture.gameObject.SetActive(false);
			SetGamingType(ItemGaingType.Static);
			if (isPlayAnimation)
			{
				itemAnimation.clip = staticClip;
				itemAnimation.CrossFade(staticClip.name);
			}
			break;
		// On the first frame it switches to the show clip; later frames wait for that clip to end
		// and then go to CancelSelect.
		case ItemGaingType.Show:
			if (itemAnimation.clip != showClip) {
				itemAnimation.clip = showClip;
				itemAnimation.Play();
				itemOutlineTexture.gameObject.SetActive(true);
			}else if(itemAnimation.isPlaying == false)
			{
				SetGamingType(ItemGaingType.CancelSelect);
			}
			break;
		// Stays in Prompt until another state is set from outside, replaying the prompt clip
		// whenever it stops.
		case ItemGaingType.Prompt:
			if (isPlayAnimation)
			{
				itemAnimation.clip = promptClip;
				if (itemAnimation.isPlaying == false)
				{
					itemAnimation.Play();
				}
			}
			break;
		case ItemGaingType.CancelPrompt:
			if (isPlayAnimation)
			{
				itemAnimation.clip = staticClip;
				itemAnimation.Play();
			}
			SetGamingType(ItemGaingType.Static);
			break;
		// One-shot pop feedback at the tile's position, used by ToDie when a level is lost. The
		// tile itself stays.
		case ItemGaingType.ToPop:
			if (item.soundSetting.popSound != null)
			{
				AudionManger.inter.Play(item.soundSetting.popSound, false, true);
			}
			if (item.effectSetting.popEffect != null)
			{
				GameObject addObj = NGUITools.AddChild(transform.parent.gameObject,item.effectSetting.popEffect.gameObject);
				addObj.transform.position = transform.position;
				addObj.GetComponent<ItemEffect>().Play();
			}
			SetGamingType(ItemGaingType.Static);
			break;
		// With life left, the tile plays the pop sound and moves to IsSpecialTrigger instead of
		// dying.
		case ItemGaingType.DefulDeath:
			if (life > 0) {
				if (item.soundSetting.popSound != null)
				{
					AudionManger.inter.Play(item.soundSetting.popSound, false, true);
				}
				SetGamingType(ItemGaingType.IsSpecialTrigger);
			}
			else
			{
				// Staggers tiles that die together: deathNumber 3 waits 0.4 s and deathNumber 0
				// waits 0.1 s.
				float waitTime = setGamingTypeInfo.deathNumber*0.1f+0.1f;
				//物体飞行至物体所在地
				if (isGetMove) {
					if (toDeathTransform == null)
					{
						toDeathTransform = GameManger.gamingData.GetItemUITransform(item);
					}
				}
				if (toDeathTransform != null)
				{
					Vector3 startPath = transform.localPosition;
					// Converts the target's world position into the parent's local space and adds
					// ItemCamera's local offset.
					Vector3  pos = transform.parent.InverseTransformPoint(toDeathTransform.position)+ ItemCamera.mainCamera.transform.localPosition;
					Vector3 dir = (pos - startPath).normalized;
					// The control point is the midpoint pushed sideways by 30% of the distance,
					// against the x direction. From (0,0) to (0,300), dir.x is 0, so it goes
					// right: (0,150) plus (90,0) gives (90,150).
					Vector3 bezierPos = ((pos - startPath)*0.5f+startPath);
					if (dir.x > 0f) {
						bezierPos += Vector3.left*Vector3.Distance(startPath,pos)*0.3f;
					}else{
						bezierPos += Vector3.right*Vector3.Distance(startPath,pos)*0.3f;
					}
					deathMoveInfo = new DeathMoveInfo();
					deathMoveInfo.path = new Vector3[3]{startPath,bezierPos,pos};
					deathMoveInfo.pathLenght = iTween.PathLength(deathMoveInfo.path);
					deathMoveInfo.moveSpeed = deathMoveInfo.pathLenght/1200f;
					deathMoveInfo.timeNote = Time.time;
					deathMoveInfo.waitTime = waitTime;
					SetDepth(3);
					if (item.soundSetting.startGetSound != null)
					{
						AudionManger.inter.Play(item.soundSetting.startGetSound, false, true);
					}
					if (item.itemGetIcon != null) {
						SetItemTexture(item.itemGetIcon);
					}
				}else if (item.isPlayAnimation){
					itemAnimation.clip = defulDeathClip;
					itemAnimation.Play();
				}
				SetGamingType(ItemGaingType.PlayDeathAnimation);
			}

			// Runs for both branches above. The effect is skipped when there is no pop effect, or
			// when the tile flies to a target without a get icon.
			bool isDeathEffect = true;
			if (item.effectSetting.popEffect == null) {
				isDeathEffect = false;
			}
			if (toDeathTransform != null && item.itemGetIcon == null) {
				isDeathEffect = false;
			}
			if (isDeathEffect) {
				if (item.soundSetting.deathSound != null)
				{
					AudionManger.inter.Play(item.soundSetting.deathSound, false, true);
				}
				GameObject addObj = NGUITools.AddChild(transform.parent.gameObject,item.effectSetting.popEffect.gameObject);
				addObj.transform.position = transform.position;
				addObj.GetComponent<ItemEffect>().Play();
				// Line props stretch the effect across the board: the board's xCount plus 4 for
				// horizontal, and yCount plus 4 with a 90 degree turn for vertical. The effect is
				// then played again with effectSize.
				if (_itemType == ItemType.PopProps) {
					if (_popPropsType == PopPropsType.HorizontalPop) {
						addObj.GetComponent<VerticalAndHorizontalParticle>().scale = GameManger.inter.getLatticeMatrix.xCount+4;
						addObj.GetComponent<ItemEffect>().Play(effectSize);
					}
					if (_popPropsType == PopPropsType.VerticalPop) {
						addObj.GetComponent<VerticalAndHorizontalParticle>().scale = GameManger.inter.getLatticeMatrix.yCount+4;
						addObj.transform.localEulerAngles = new Vector3(0f,0f,90f);
						addObj.GetComponent<ItemEffect>().Play(effectSize);
					}
				}
			}

			break;
		case ItemGaingType.PlayDeathAnimation:
			// The flight starts once waitTime has passed. Progress grows by 1.5 per second and is
			// capped at 1, so the path takes about 0.67 s. Normal tiles spin while flying.
			if (toDeathTransform != null && isGetMove) {
				if ((Time.time - deathMoveInfo.timeNote) >= deathMoveInfo.waitTime) {
					if (itemType == ItemType.Normal) {
						transform.Rotate(new Vector3(0f,0f,-500f)*Time.deltaTime);
					}
					transform.localPosition = iTween.PointOnPath(deathMoveInfo.path,deathMoveInfo.curMoveValue);
					deathMoveInfo.curMoveValue += Time.deltaTime*1.5f;
					deathMoveInfo.curMoveValue = deathMoveInfo.curMoveValue>1f?1f:deathMoveInfo.curMoveValue;
					// Arrival counts within 10 units of the path's end point. The target then
					// shows itself and the get sound plays.
					if (Vector3.Distance(transform.localPosition,deathMoveInfo.path[deathMoveInfo.path.Length-1]) < 10f) {
						SetGamingType(ItemGaingType.IsDeathOver);
						UI_GameUI_TargetItemUI targetItemUI = toDeathTransform.GetComponent<UI_GameUI_TargetItemUI>();
						if (targetItemUI != null) {
							targetItemUI.Show();
						}
						AudionManger.inter.Play(item.soundSetting.getSound, false, true);
					}
				}
			}
			else if (isPlayAnimation)
			{
				// Without a flight, the tile waits for its death clip to stop, or finishes at once
				// when the Item does not play animations.
				if (!itemAnimation.isPlaying)
				{
					SetGamingType(ItemGaingType.IsDeathOver);
				}
			}else{
				SetGamingType(ItemGaingType.IsDeathOver);
			}
			break;
		case ItemGaingType.IsDeathOver:
			// Hands the tile back to ItemObjectMangerPool.
			ItemObjectMangerPool.inter.HideObject(this);
			break;
		case ItemGaingType.IsSpecialTrigger:
			// Drop-capable items loop the special trigger clip whenever it stops. This state has
			// no exit of its own.
			if (item.isDrop) {
				if (itemAnimation.isPlaying == false) {
					itemAnimation.clip = specialTriggerClip;
					itemAnimation.Play();
				}
			}
			break;
		case ItemGaingType.LevelCompose:
			// One-shot start of the level-compose clip; LevelComposePlaying waits for it to end
			// and then returns to Static.
			if (item.isPlayAnimation) {
				itemAnimation.clip = levelComposeClip;
				itemAnimation.Play();
			}
			SetGamingType(ItemGaingType.LevelComposePlaying);
			break;
		case ItemGaingType.LevelComposePlaying:
			if (itemAnimation.isPlaying == false) {
				SetGamingType(ItemGaingType.Static);
			}
			break;
		}

		// Eases the body offset toward zero at a rate of 10 per second and the scale toward 1 at
		// 12 per second. At 60 fps the offset shrinks to about 0.83 of its value each frame.
		if (isAddForce) {
			forceMovePosition += (Vector3.zero-forceMovePosition)*Time.deltaTime*10f;
			uiTexture.transform.localPosition += (forceMovePosition-uiTexture.transform.localPosition)*Time.deltaTime*10f;
			forceMoveScale += (Vector3.one-forceMoveScale)*Time.deltaTime*12f;
			transform.localScale += (forceMoveScale-transform.localScale)*Time.deltaTime*12f;
			// Ends only when the offset is under 1 unit and scale x is within 0.1 of 1; then the
			// scale snaps to exactly 1.
			if(Vector3.Distance(Vector3.zero,forceMovePosition)<1f)
			{
				if(Mathf.Abs(transform.localScale.x-1f) < 0.1f)
				{
					transform.localScale = Vector3.one;
					isAddForce = false;
				}
			}
		}
	}
	#region 方块状态
	bool _isDie = false;
	public bool isDie{get{return _isDie;}}
	/// <summary>
	/// A tile above level 0 loses one level, pops, redraws and returns false, meaning it survives.
	/// At level 0 it is marked dead and returns true, and the caller then sets the death state. At
	/// itemLevel 2, two calls return false and the third returns true.
	/// </summary>
	public bool ToDie(){
		if (itemLevel > 0) {
			SetGamingType(ItemGaingType.ToPop);
			itemLevel--;
			ShowItem();
			return false;
		}
		else
		{
			_isDie = true;
			return true;
		}
	}
	#endregion

	/// <summary>
	/// The effect becomes a sibling under the tile's parent, placed at the tile's world position,
	/// so it is not a child of the tile and does not follow it.
	/// </summary>
	public void AddEffect(ItemEffect thisEffect)
	{
		if (thisEffect == null)
		{
			return;
		}
		GameObject addObj = NGUITools.AddChild(transform.parent.gameObject,thisEffect.gameObject);
		addObj.transform.position = transform.position;
		addObj.GetComponent<ItemEffect>().Play();
	}

	/// <summary>
	/// 给予物体一个弹力
	/// </summary>
	/// <param name="forceDir">力的方向</param>
	/// <param name="strength">力量</param>
	/// <param name="range">影响的范围</param>
	public void AddForce(Vector3 forceDir,float strength,int range)
	{
		// Only drop-capable items react.
		if (isDrop)
		{
			isAddForce = true;
			// A zero direction normalizes to zero, leaving no offset and only the scale pulse.
			forceMovePosition = forceDir.normalized * strength;
			// Overshoot scale grows with the square of range: range 1 gives 1.4 and range 2 gives
			// 2.6.
			forceMoveScale = (range*range*0.4f+1f)*Vector3.one;
		}
	}

	#region 额外合成物品
	/// <summary>
	/// 获得额外合成物品的一个
	/// </summary>
	/// <returns>The expand pop compose item.</returns>
	/// <param name="index">Index.</param>
	public Item GetExpandPopComposeItem(int index){
		// An index at or past the count returns null. The index must not be negative.
		if (index < expandPopComposeItemCount) {
			return expandPopComposeItem.expandItems[index];
		}
		return null;
	}
	public void AddExpandPopComposeItem(Item addItem){
		expandPopComposeItem.expandItems.Add(addItem);
	}
	public void RemoveExpandPopComposeItem(Item expandItem){
		// Removes only the first matching entry.
		if (expandPopComposeItem.expandItems.Contains(expandItem)) {
			expandPopComposeItem.expandItems.Remove(expandItem);
		}
	}
	public void RemoveLastExpandPopComposeItem(){
		if (expandPopComposeItemCount > 0) {
			expandPopComposeItem.expandItems.RemoveAt(expandPopComposeItemCount-1);
		}
	}

	/// <summary>
	/// Also tints the body with the chosen Item's colour.
	/// </summary>
	public void SetAssignExpandPopComposeItem(Item setItem){
		expandPopComposeItem.curExpandItem = setItem;
		uiTexture.color = setItem.itemColor;
	}
	/// <summary>
	/// 是否包含了固定的额外合成物体
	/// </summary>
	/// <returns><c>true</c>, if expand pop compose item was haved, <c>false</c> otherwise.</returns>
	/// <param name="thisItem">This item.</param>
	public bool HaveExpandPopComposeItem(Item thisItem){
		// The Item must be in the list first. AllContain then accepts any listed Item, AssignItem
		// and RandomAssign accept only the current assigned one, and other types return false.
		bool isHave = false;
		for (int i=0;i<expandPopComposeItemCount;i++) {
			if (thisItem == GetExpandPopComposeItem(i)) {
				isHave = true;
				break;
			}
		}
		if (isHave == false) {
			return false;
		}
		switch(expandPopComposeItem.expandType){
		case ExpandPopComposeItem.AllContain:
			if (isHave) {
				return true;
			}
			break;
		case ExpandPopComposeItem.AssignItem:
		case ExpandPopComposeItem.RandomAssign:
			if (expandPopComposeItem.curExpandItem == thisItem) {
				return true;
			}
			break;
		default:
			break;
		}
		return false;
	}
	/// <summary>
	/// 是否包含了额外合成物体(比如说检查是该物体消除是否会产生特殊效果)
	/// </summary>
	/// <param name="thisItem">This item.</param>
	public bool ContainExpandPopComposeItem(Item thisItem){
		// Checks list membership only and ignores expandType and curExpandItem.
		for (int i=0;i<expandPopComposeItemCount;i++) {
			if (thisItem == GetExpandPopComposeItem(i)) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// 随机设定额外合成物品
	/// </summary>
	public void RandomSetExpandPopComposeItem(){
		// Picks uniformly from the list without tinting. An empty list leaves curExpandItem
		// unchanged.
		if (expandPopComposeItemCount > 0) {
			expandPopComposeItem.curExpandItem = expandPopComposeItem.expandItems[Random.Range (0, expandPopComposeItemCount)];
		}
	}
	/// <summary>
	/// Picks among the given Items that this tile lists; an Item repeated in setItems is more
	/// likely to be picked. Unlike the version without arguments, it also tints the body. When none
	/// match, nothing changes.
	/// </summary>
	public void RandomSetExpandPopComposeItem(List<Item> setItems){
		if (expandPopComposeItemCount > 0) {
			List<Item> containItemList = new List<Item>();
			foreach(Item thisItem in setItems){
				if(ContainExpandPopComposeItem(thisItem))
				{
					containItemList.Add(thisItem);
				}
			}
			if (containItemList.Count > 0) {
				SetAssignExpandPopComposeItem(containItemList[Random.Range(0,containItemList.Count)]);
			}
		}
	}
	#endregion
}
