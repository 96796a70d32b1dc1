// Stand-in for NGUI's inventory example (InvDatabase, InvBaseItem, InvGameItem, InvEquipment): databases of
// items found by id, and an equipment that keeps one equipped item per slot.
using System.Collections.Generic;
using UnityEngine;

public class InvBaseItem
{
    public enum Slot
    {
        None,
        Weapon,
        Shield,
        Body,
        Head
    }

    public int id;
    public string name;
    public Slot slot;
    public int minItemLevel = 1;
    public int maxItemLevel = 50;
}

public class InvGameItem
{
    public enum Quality
    {
        Broken, Cursed, Damaged, Worn, Sturdy, Polished, Improved, Crafted, Superior, Enchanted, Epic, Legendary
    }

    public Quality quality = Quality.Sturdy;
    public int itemLevel = 1;
    readonly InvBaseItem item;

    /// <summary>
    /// The id argument is dropped here; NGUI's InvGameItem keeps it as baseItemID.
    /// </summary>
    public InvGameItem(int id, InvBaseItem baseItem)
    {
        item = baseItem;
    }

    public InvBaseItem baseItem
    {
        get { return item; }
    }
}

public class InvDatabase : MonoBehaviour
{
    static readonly List<InvDatabase> databases = new List<InvDatabase>();
    public List<InvBaseItem> items = new List<InvBaseItem>();

    public static InvDatabase[] list
    {
        get { return databases.FindAll(database => database != null).ToArray(); }
    }

    void Awake()
    {
        databases.Add(this);
    }

    public static InvBaseItem FindByID(int id)
    {
        foreach (InvDatabase database in list)
        {
            InvBaseItem found = database.items.Find(item => item.id == id);
            if (found != null) return found;
        }
        return null;
    }
}

public class InvEquipment : MonoBehaviour
{
    readonly Dictionary<InvBaseItem.Slot, InvGameItem> equipped = new Dictionary<InvBaseItem.Slot, InvGameItem>();

    /// <summary>Equips the item in its slot and returns the item it replaces.</summary>
    public InvGameItem Equip(InvGameItem item)
    {
        InvBaseItem.Slot slot = item.baseItem.slot;
        InvGameItem previous;
        equipped.TryGetValue(slot, out previous);
        equipped[slot] = item;
        return previous;
    }

    public InvGameItem GetItem(InvBaseItem.Slot slot)
    {
        InvGameItem item;
        return equipped.TryGetValue(slot, out item) ? item : null;
    }
}
