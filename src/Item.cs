/*
 * Defines a clearable block type as inspector data plus small helpers: per-level textures, sound
 * and effect slots, and flags and numbers for popping, dropping, touching and dying. It also holds
 * two lists of special events and an expandable list of alternative items for pop composition.
 * Level textures are read by index from itemLevelData, and SpecialEventSetting and
 * GetSwitchItemLevel both cycle through those levels with wraparound. For the expand list,
 * RandomSetExpandPopComposeItem or SetAssignExpandPopComposeItem picks a current item.
 * HaveExpandPopComposeItem then checks a candidate against the list and, depending on expandType,
 * against that pick.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 可以消除的方块
/// </summary>
public class Item : MonoBehaviour 
{
    #region const值
    public enum StopPopType
    {
        All = 0,
        LifeMoreThan = 1,
        LifeLessThan = 2,
        LifeEqual = 3,
        LevelMoreThan = 4,
        LevelLessThan = 5,
        LevelEqual = 6,
        IsNotDeath = 7,
    }

    [Serializable]
    public class StopPopData
    {
        public StopPopType stopPopType;
        public int stopLife;
        public int stopLevel;
    }

    /// <summary>
    /// 物体等级数据
    /// </summary>
    [Serializable]
    public class ItemLevelData
    {
        public Texture2D itemTexuture;
    }

    /// <summary>
    /// 声音设置
    /// </summary>
    [Serializable]
    public class SoundSetting
    {
        /// <summary>
        /// 被点击时的声音
        /// </summary>
        public AudioClip clickSound;
        /// <summary>
        /// 被交换时的声音
        /// </summary>
        public AudioClip switchSound;
        /// <summary>
        /// 开始移动时的声音
        /// </summary>
        public AudioClip startMoveSound;
        /// <summary>
        /// 被消除时的声音
        /// </summary>
        public AudioClip popSound;
        /// <summary>
        /// 被生成时的声音
        /// </summary>
        public AudioClip spawnSound;
        /// <summary>
        /// 死亡时的声音
        /// </summary>
        public AudioClip deathSound;

        /// <summary>
        /// 掉落时的声音
        /// </summary>
        public AudioClip dropSound;

        /// <summary>
        /// 开始被收集时的声音
        /// </summary>
        public AudioClip startGetSound;

        /// <summary>
        /// 被收集时的声音
        /// </summary>
        public AudioClip getSound;
    }

    /// <summary>
    /// 特效设置
    /// </summary>
    [Serializable]
    public class EffectSetting
    {
        /// <summary>
        /// 被点击时的特效
        /// </summary>        
        public ItemEffect clickEffect;
        /// <summary>
        /// 被弹射出时的特效
        /// </summary>
        public ItemEffect popEffect;
        /// <summary>
        /// 被生成时的特效
        /// </summary>
        public ItemEffect spawnEffect;

        public ItemEffect highlightEffect;
    }

    /// <summary>
    /// 可扩展的弹出结合物体信息
    /// </summary>
    [Serializable]
    public class ExpandPopComposeItemInfo
    {
        public ExpandPopComposeItem expandType;
        public Item curExpandItem;
        public List<Item> expandItems = new List<Item>();

        /// <summary>
        /// Builds a new info with the same expandType and a new list holding the same Item
        /// references. curExpandItem is not carried over, so the copy starts with no current pick,
        /// and a null source list gives an empty one.
        /// </summary>
        public ExpandPopComposeItemInfo CopyNewInfo()
        {
            ExpandPopComposeItemInfo newInfo = new ExpandPopComposeItemInfo();
            newInfo.expandType = expandType;
            if (expandItems != null)
            {
                if (expandItems.Count > 0)
                {
                    newInfo.expandItems.AddRange(expandItems);
                }
            }
            return newInfo;
        }
    }

    /// <summary>
    /// 特殊事件设置
    /// </summary>
    [Serializable]
    public class SpecialEventSetting
    {
        public Item doEventItem;
        public ItemSpecialEventType eventType;
        public Item item;
        public int itemLevel;
        public int count;
        #region 彩色交换
        //交换颜色
        public void SwitchLevel()
        {
            if(item == null)
            {
                return;
            }
            // Advances one level and wraps to 0 after the last; for example, with 4 levels, 3
            // becomes 0. A null item leaves itemLevel unchanged.
            if (itemLevel < item.itemLevelCount - 1)
            {
                itemLevel++;
            }
            else
            {
                itemLevel = 0;
            }
        }

        //获取物体当前等级贴图
        public Texture2D ItemLevelTexture()
        {
            if(item == null)
            {
                return null;
            }
            // A level at or past the item's itemLevelCount gives null instead of a texture.
            if(itemLevel < item.itemLevelCount)
            {
                return item.GetItemLevelTexture(itemLevel);
            }
            return null;
        }

        //新的特殊事件对象
        public SpecialEventSetting NewSpecialEvent()
        {
            // Copies eventType, item, itemLevel and count; doEventItem is left null on the new
            // object.
            return new SpecialEventSetting()
            {
                eventType = eventType,
                item = item,
                itemLevel = itemLevel,
                count = count
            };
        }
        #endregion
    }
    #endregion

    #region 货架模式

    [Serializable]
    public class SpecificPopType
    {
        public GamePopType itemGamePopType;
        public Item upperNullItem;
    }

    [SerializeField]
    private SpecificPopType _specificPopType = new SpecificPopType();

    public SpecificPopType specificPopType
    {
        get
        {
            return _specificPopType;
        }
        set
        {
            _specificPopType = value;
        }
    }
    public bool isSpecificPopType = false;

    public bool sidePop = false;

    #endregion

    #region 可扩展合成方式

    [SerializeField]
    [HideInInspector]
    private ExpandPopComposeItemInfo expandPopComposeItem = new ExpandPopComposeItemInfo();

    /// <summary>
    /// Returns the live info object, so changes made through it affect this item.
    /// </summary>
    public ExpandPopComposeItemInfo getExpandPopComposeItem
    {
        get
        {
            return expandPopComposeItem;
        }
    }

    public int expandPopComposeItemCount
    {
        get
        {
            return expandPopComposeItem.expandItems.Count;
        }
    }

    #endregion

    public Texture2D itemIcon;
    public Texture2D itemGetIcon;

    public ItemType itemType;
    public PopPropsType popPropsType;
    public DropPropsType dropPropsType;

    /// <summary>
    /// 是否跟随物体继续掉落
    /// </summary>
    public bool isFllow = false;
    /// <summary>
    /// 是否跟随物体继续寻找终止
    /// </summary>
    public bool isFllowLine = false;

    /// <summary>
    /// 停止弹出
    /// </summary>
    public bool isStopPop = false;
    /// <summary>
    /// 停止循环
    /// </summary>
    public bool isStopLine = false;

    /// <summary>
    /// 可以消除
    /// </summary>
    public bool isFull = true;
    /// <summary>
    /// 是否掉落
    /// </summary>
    public bool isDrop = true;
    /// <summary>
    /// 是否弹出
    /// </summary>
    public bool isPop = true;
    public StopPopData stopPopData = new StopPopData();
    /// <summary>
    /// 是否可以连线
    /// </summary>
    public bool isCanLine = true;
    /// <summary>
    /// 是否能够被点击
    /// </summary>
    public bool isTouch = true;
    /// <summary>
    /// 道具是否可以弹出
    /// </summary>
    public bool isPropsCanPop = true;
    /// <summary>
    /// 是否播放动画
    /// </summary>
    public bool isPlayAnimation = true;

    public bool isGetMove = true;

    public int life = 1;

    public bool isDeathStep = false;
    /// <summary>
    /// 死掉的步数
    /// </summary>
    public int deathStep;
    public int height = 128;
    public int width = 128;
    public int sizeX = 1;
    public int sizeY = 1;
    public string itemName;
    public Color itemColor = Color.white;
    public int score;
    /// <summary>
    /// 物体浮层深度
    /// </summary>
    public int depth;

    /// <summary>
    /// 上面为空时，可直接死亡
    /// </summary>
    public bool isHightNullToDeath;

    public ItemSpecialPrefab itemSpecialPrefab;

    #region 设置属性
    /// <summary>
    /// 声音设置
    /// </summary>
    [HideInInspector]
    public SoundSetting soundSetting = new SoundSetting();

    /// <summary>
    /// 特效设置
    /// </summary>
    [HideInInspector]
    public EffectSetting effectSetting = new EffectSetting();

    /// <summary>
    /// 玩家死亡时发出的特殊事件
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private List<SpecialEventSetting> _onPlayerDeathSpecialEvent = new List<SpecialEventSetting>();

    /// <summary>
    /// 起动自杀事件
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private List<SpecialEventSetting> _onSelfDeathSpecialEvent = new List<SpecialEventSetting>();

    /// <summary>
    /// The getter hands out the live list, which callers can modify. The setter replaces the list
    /// only when running in the editor and is ignored otherwise.
    /// </summary>
    public List<SpecialEventSetting> onPlayerDeathSpecialEvent
    {
        get
        {
            return _onPlayerDeathSpecialEvent;
        }
        set
        {
            if (Application.isEditor)
            {
                _onPlayerDeathSpecialEvent = value;
            }
        }
    }

    /// <summary>
    /// Follows the same editor-only replacement rule as onPlayerDeathSpecialEvent.
    /// </summary>
    public List<SpecialEventSetting> onSelfDeathSpecialEvent
    {
        get
        {
            return _onSelfDeathSpecialEvent;
        }
        set
        {
            if(Application.isEditor)
            {
                _onSelfDeathSpecialEvent = value;
            }
        }
    }

    /// <summary>
    /// Index i holds the texture for level i. Its count is itemLevelCount, which bounds both
    /// SwitchLevel and GetSwitchItemLevel.
    /// </summary>
    [SerializeField]
    private List<ItemLevelData> itemLevelData = new List<ItemLevelData>();

    public int itemLevelCount
    {
        get
        {
            return itemLevelData.Count;
        }
    }

    public Texture2D GetFirstItemLevelTexture()
    {
        if(itemLevelCount > 0)
        {
            return itemLevelData[0].itemTexuture;
        }
        return null;
    }

    public Texture2D GetItemLevelTexture(int index)
    {
        // Only the upper bound is checked; an index at or past the count gives null.
        if(index < itemLevelCount)
        {
            return itemLevelData[index].itemTexuture;
        }
        return null;
    }

    /// <summary>
    /// Prefers the dedicated icon and falls back to level 0's texture, or to null when there are no
    /// levels.
    /// </summary>
    public Texture2D GetUIShowTexture()
    {
        if(itemIcon != null)
        {
            return itemIcon;
        }
        return GetFirstItemLevelTexture();
    }

    /// <summary>
    /// 获取物体数据
    /// </summary>
    public ItemLevelData GetItemLevelData(int index)
    {
        if (index < itemLevelCount)
        {
            return itemLevelData[index];
        }
        return null;
    }

    /// <summary>
    /// Appends a level with no texture set; RemoveLastItemLevel does nothing on an empty list.
    /// </summary>
    public void AddItemLevel()
    {
        itemLevelData.Add(new ItemLevelData());
    }
    
    public void RemoveLastItemLevel()
    {
        if (itemLevelCount > 0)
        {
            itemLevelData.RemoveAt(itemLevelCount - 1);
        }
    }
    #endregion

    public void AddExpandPopComposeItem(Item addItem)
    {
        // There is no duplicate check, so the same item can be listed more than once and
        // expandPopComposeItemCount counts each entry.
        expandPopComposeItem.expandItems.Add(addItem);
    }

    public void RemoveExpandPopComposeItem(Item expandItem)
    {
        // Remove drops only the first matching entry, so a duplicated item stays in the list once
        // more.
        if (expandPopComposeItem.expandItems.Contains(expandItem))
        {
            expandPopComposeItem.expandItems.Remove(expandItem);
        }
    }

    public void RemoveLastExpandPopComposeItem()
    {
        if (expandPopComposeItemCount > 0)
        {
            expandPopComposeItem.expandItems.RemoveAt(expandPopComposeItemCount - 1);
        }
    }

    public Item GetExpandPopComposeItem(int index)
    {
        if (index < expandPopComposeItemCount)
        {
            return expandPopComposeItem.expandItems[index];
        }
        return null;
    }

    public void SetAssignExpandPopComposeItem(Item setItem)
    {
        // Sets the pick used by the AssignItem and RandomAssign modes; the item does not have to
        // be in the list.
        expandPopComposeItem.curExpandItem = setItem;
    }

    /// <summary>
    /// Returns true only when thisItem is in the list and the mode accepts it. AllContain accepts
    /// any listed item, AssignItem and RandomAssign also require it to be curExpandItem, and any
    /// other expandType gives false. For example, with list {A, B} and current pick A in AssignItem
    /// mode, A gives true while B and an unlisted C give false.
    /// </summary>
    public bool HaveExpandPopComposeItem(Item thisItem)
    {
        bool isFit = false;
        //先查询是否存在与列表
        for (int i = 0; i < expandPopComposeItemCount; i++)
        {
            if (thisItem == GetExpandPopComposeItem(i))
            {
                isFit = true;
                break;
            }
        }
        if(!isFit)
        {
            return false;
        }
        switch(expandPopComposeItem.expandType)
        {
            case ExpandPopComposeItem.AllContain:
                if (isFit)
                {
                    return true;
                }
                break;
            case ExpandPopComposeItem.AssignItem:
            case ExpandPopComposeItem.RandomAssign:
                if(expandPopComposeItem.curExpandItem == thisItem)
                {
                    return true;
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Tests membership alone, ignoring expandType and curExpandItem.
    /// </summary>
    public bool ContainExpandPopComposeItem(Item thisItem)
    {
        for (int i = 0; i < expandPopComposeItemCount; i++)
        {
            if (thisItem == GetExpandPopComposeItem(i))
            {
                return true;
            }
        }
        return false;
    }

    public void RandomSetExpandPopComposeItem()
    {
        if(expandPopComposeItemCount > 0)
        {
            // Random.Range with int bounds excludes the upper bound, so the index is 0 to count
            // minus 1. An empty list leaves the current pick unchanged.
            expandPopComposeItem.curExpandItem = expandPopComposeItem.expandItems[UnityEngine.Random.Range(0, expandPopComposeItemCount)];
        }
    }

    /// <summary>
    /// The same cycle as SwitchLevel, without state: with 3 levels, 0 gives 1 and 2 gives 0; a null
    /// item, no levels or a single level always gives 0.
    /// </summary>
    public static int GetSwitchItemLevel(Item thisItem, int curLevel)
    {
        int itemLevel = 0;
        if(thisItem == null)
        {
            return 0;
        }

        if(curLevel < thisItem.itemLevelCount - 1)
        {
            itemLevel = curLevel + 1;
        }
        else
        {
            itemLevel = 0;
        }
        
        return itemLevel;
    }
}
