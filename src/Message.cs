using UnityEngine;
using UnityEngine.UI;

// A game, chat or inventory message line.
public class Message : MonoBehaviour {
    public Text messageText;
}
