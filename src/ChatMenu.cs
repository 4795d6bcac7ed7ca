/*
 * Chat entry box: opening focuses the input field and starts a per-frame loop. On Submit, the loop
 * sends non-empty text as a local or global message depending on the player's typing state, then
 * closes the menu. Closing always resets the typing state to None.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ChatMenu : Menu
{
    [SerializeField]
    InputField inputField;

    public override void Initialize(ShManager manager, object[] args)
    {
        base.Initialize(manager, args);
        manager.clManager.eventSystem.SetSelectedGameObject(inputField.gameObject);
        StartCoroutine(ChatInput());
    }

    public override void DestroyMenu()
    {
        manager.clManager.myPlayer.clPlayer.typingState = TypingState.None;
        base.DestroyMenu();
    }

    IEnumerator ChatInput()
    {
        while (true)
        {
            // Waiting first means input is only read from the frame after the menu opens.
            yield return null;
            if (Input.GetButtonDown("Submit"))
            {
                if (inputField.text.Length > 0)
                {
                    if (manager.clManager.myPlayer.clPlayer.typingState == TypingState.Local)
                    {
                        // Local messages are also shown on this client at once; global ones are
                        // not.
                        manager.clManager.ShowGameMessage(inputField.text);
                        manager.clManager.SendToServer(Channel.Unsequenced, MessageTypes.LocalMessage, inputField.text);
                    }
                    else
                    {
                        manager.clManager.SendToServer(Channel.Unsequenced, MessageTypes.GlobalMessage, inputField.text);
                    }
                }
                DestroyMenu();
                yield break;
            }
        }
    }
}
