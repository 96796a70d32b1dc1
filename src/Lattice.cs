/*
 * Describes one board cell in level data: its grid coordinates, flags for null, spawning, hidden
 * and drop state, and an ordered list of default layers. Each layer has an optional object and the
 * ItemSpawnInfo for what it holds. Coordinates change only together, through SetXY. Layer
 * accessors return null for an index past the end or an empty list, and IsNull gives a single
 * check for a cell that holds nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class Lattice
{
    [Serializable]
    public class LatticeLayer
    {
        public GameObject layerObject;
        public bool isVisible = true;
        /// <summary>
        /// Each layer starts with its own ItemSpawnInfo at level 0, death step 0 and a 1 by 1 size.
        /// </summary>
        public ItemSpawnInfo itemSpawnInfo = new ItemSpawnInfo();
    }

    [SerializeField]
    private int _x;

    /// <summary>
    /// Read-only outside the class; x and y are set together through SetXY.
    /// </summary>
    public int x
    {
        get
        {
            return _x;
        }
    }

    [SerializeField]
    private int _y;

    public int y
    {
        get
        {
            return _y;
        }
    }

    public void SetXY(int setX, int setY)
    {
        _x = setX;
        _y = setY;
    }

    public bool isNull = false;
    public bool isSpawn = false;
    public LatticeSpawnItemType latticeSpawnItemType;
    public bool isHide = false;
    //是否可以被获取
    public bool isGetDropItemLattice;
    /// <summary>
    /// 加入目标合成列表
    /// </summary>
    public bool isInPopCompose;
    /// <summary>
    /// 掉落标记
    /// </summary>
    public bool isDroping;

    public LatteceItemType latteceItemType = LatteceItemType.RandomItem;
    
    /// <summary>
    /// Index 0 is the first layer; AddDefulLayerInFirst and RemoveFirstDefulLayer shift every later
    /// index by one.
    /// </summary>
    [SerializeField]
    private List<LatticeLayer> defulLayer = new List<LatticeLayer>();

    /// <summary>
    /// 默认层数
    /// </summary>
    public int defulLayerCount
    {
        get
        {
            return defulLayer.Count;
        }
    }

    /// <summary>
    /// 复制属性
    /// </summary>
    public void Copy(Lattice copyLattice)
    {
        // Copies flags only, so coordinates, layers and isDroping keep their current values. The
        // source is read without a null check, so it must not be null.
        isNull = copyLattice.isNull;
        isSpawn = copyLattice.isSpawn;
        latticeSpawnItemType = copyLattice.latticeSpawnItemType;

        isHide = copyLattice.isHide;
        isInPopCompose = copyLattice.isInPopCompose;
        latteceItemType = copyLattice.latteceItemType;
        isGetDropItemLattice = copyLattice.isGetDropItemLattice;
    }

    #region 默认层

    public bool Contains(LatticeLayer thisLayer)
    {
        return defulLayer.Contains(thisLayer);
    }

    public LatticeLayer GetDefulLayer(int index)
    {
        // Only the upper bound is checked; an index past the end gives null.
        if(index < defulLayer.Count)
        {
            return defulLayer[index];
        }
        return null;
    }

    public LatticeLayer GetLastDefulLayer()
    {
        if(defulLayerCount > 0)
        {
            return defulLayer[defulLayerCount - 1];
        }
        return null;
    }

    public void AddDefulLayerInFirst()
    {
        defulLayer.Insert(0, new LatticeLayer());
    }

    /// <summary>
    /// 添加默认数据
    /// </summary>
    public void AddDefulLayer()
    {
        defulLayer.Add(new LatticeLayer());
    }

    public void AddDefulLayer(LatticeLayer addLayer)
    {
        // Skips a layer instance already in the list, so this overload never adds the same
        // instance twice.
        if(!defulLayer.Contains(addLayer))
        {
            defulLayer.Add(addLayer);
        }
    }

    public void RemoveDefulLayer(LatticeLayer thisLayer)
    {
        if(defulLayer.Contains(thisLayer))
        {
            defulLayer.Remove(thisLayer);
        }
    }

    public void RemoveRangeDefulLayer(List<LatticeLayer> thisLayers)
    {
        // Each entry goes through RemoveDefulLayer, so layers not in this cell are skipped.
        for(int i = 0; i < thisLayers.Count; i++)
        {
            RemoveDefulLayer(thisLayers[i]);
        }
    }

    public void RemoveFirstDefulLayer()
    {
        if(defulLayer.Count > 0)
        {
            defulLayer.RemoveAt(0);
        }
    }

    /// <summary>
    /// 移除最后一个默认层
    /// </summary>
    public void RemoveLastDefulLayer()
    {
        if(defulLayer.Count > 0)
        {
            defulLayer.RemoveAt(defulLayer.Count - 1);
        }
    }

    /// <summary>
    /// 清除所有默认层
    /// </summary>
    public void ClearDefulLayer()
    {
        defulLayer.Clear();
    }
    #endregion

    /// <summary>
    /// 判断是否为空
    /// </summary>
    /// <param name="thisLattice"></param>
    /// <returns></returns>
    public static bool IsNull(Lattice thisLattice)
    {
        // A cell counts as empty when it is missing, marked isNull or hidden; for example, a
        // hidden cell that still has layers returns true.
        if (thisLattice == null)
        {
            return true;
        }
        if (thisLattice.isNull || thisLattice.isHide)
        {
            return true;
        }
        return false;
    }
}
