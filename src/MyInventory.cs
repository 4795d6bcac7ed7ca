/*
 * Holds scene references for the player's own inventory panel and its weight label.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyInventory : MonoBehaviour {
	public Text weightText;
	public RectTransform myInventoryPanel;
}
