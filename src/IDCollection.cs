/*
 * Keyed collection of entities that looks each one up by its ID.
 */
using System.Collections.ObjectModel;

public class IDCollection<TItem> : KeyedCollection<int, TItem> where TItem : ShEntity
{
    protected override int GetKeyForItem(TItem item)
    {
        return item.ID;
    }
}
