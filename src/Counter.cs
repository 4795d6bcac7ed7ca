using UnityEngine;
using UnityEngine.UI;

// Shows a mission count, such as the players left.
public class Counter : MonoBehaviour {
    [SerializeField]
    Text counterText;

    public void UpdateCounter(int count) {
        counterText.text = count.ToString();
    }
}
