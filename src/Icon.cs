using UnityEngine;
using UnityEngine.UI;

// A map legend entry.
public class Icon : MonoBehaviour {
    public Image iconImage;
    public Text locationText;
}
