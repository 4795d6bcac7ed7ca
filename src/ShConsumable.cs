/*
 * Holds a consumable's boost values and appends each positive stat boost, with its label, to the
 * base tooltip.
 */
using UnityEngine;

public class ShConsumable : ShPlaceable
{
    public int consumableIndex;
    public float healthBoost;
    public float[] statBoost;
    /// <summary>
    /// Labels are matched to statBoost by position, so boosts {0, 5} add "Thirst: 5".
    /// </summary>
    private string[] statStrings = new string[]
    {
        "Hunger",
        "Thirst",
        "Energy",
        "Addiction"
    };

    // Gets the tooltip for the item.
    public override string GetTooltip()
    {
        string text = string.Empty;
        int i = 0;
        foreach (float each in statBoost)
        {
            if (each > 0)
            {
                text += "\n" + statStrings[i] + ": " + each;
            }
            i++;
        }
        return base.GetTooltip() + text;
    }
}
