using UnityEngine;
using UnityEngine.UI;

// Asks for the amount of an item to give or take.
public class AmountPanel : MonoBehaviour {
    public Button okayButton;
    public InputField inputField;
}
