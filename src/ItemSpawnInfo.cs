/*
 * Describes what a lattice layer spawns: level, death step, random-level flag and footprint. Copy
 * overwrites all five fields from another instance and ignores null. Both constructors leave width
 * and high at 1.
 */
using UnityEngine;
using System;

[Serializable]
public class ItemSpawnInfo
{
    public int itemLevel;
    public int deathStep;
    public bool randomLevel;
    public int width = 1;
    public int high = 1;

    public ItemSpawnInfo()
    {
        itemLevel = 0;
        deathStep = 0;
    }

    public ItemSpawnInfo(int setItemLevel, int setDeathStep)
    {
        itemLevel = setItemLevel;
        deathStep = setDeathStep;
    }

    public void Copy(ItemSpawnInfo copySpawnInfo)
    {
        if (copySpawnInfo == null)
        {
            return;
        }
        itemLevel = copySpawnInfo.itemLevel;
        deathStep = copySpawnInfo.deathStep;
        width = copySpawnInfo.width;
        high = copySpawnInfo.high;
        randomLevel = copySpawnInfo.randomLevel;
    }
}
