/*
 * Sets the string shown by a serialized UI Text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class FunctionMenu : MonoBehaviour
{
    [SerializeField]
    private Text text;

    public void SetText(string text) {
        this.text.text = text;
    }
}
