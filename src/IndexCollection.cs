/*
 * A keyed collection of entities looked up by their index field; adding a repeated index is
 * rejected.
 */
using System.Collections.ObjectModel;
using UnityEngine.UI;

public class IndexCollection<TItem> : KeyedCollection<int, TItem> where TItem : ShEntity
{
	protected override int GetKeyForItem(TItem item)
	{
		return item.index;
	}
}
