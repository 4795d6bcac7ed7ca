/*
 * Shared base for login-style forms. Fields are prefilled from PlayerPrefs, and Confirm saves the
 * typed credentials and locks the confirm button behind a wait message. Fail unlocks the button
 * and shows the serialized fail message.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class CredentialMenu : Menu
{
    [SerializeField]
    protected InputField usernameField;
    [SerializeField]
    protected string failMessage;
    [SerializeField]
    protected InputField passwordField;
    [SerializeField]
    protected Text helpText;
    [SerializeField]
    protected Button confirmButton;

    public override void Initialize(ShManager manager, object[] args)
    {
        base.Initialize(manager, args);
        // Either key may be missing, for example on first run, leaving that field as it was.
        if (PlayerPrefs.HasKey(manager.usernameKey))
        {
            usernameField.text = PlayerPrefs.GetString(manager.usernameKey);
        }
        if (PlayerPrefs.HasKey(manager.passwordKey))
        {
            passwordField.text = PlayerPrefs.GetString(manager.passwordKey);
        }
    }

    public virtual void Fail()
    {
        helpText.text = failMessage;
        confirmButton.interactable = true;
    }

    public virtual void Confirm()
    {
        helpText.text = "Please Wait...";
        confirmButton.interactable = false;
        SaveCredentials();
    }

    public override void DestroyMenu()
    {
        // The local player may not exist yet, for example before login, so its typing state is
        // reset only when it does.
        if (manager.clManager.myPlayer)
        {
            manager.clManager.myPlayer.clPlayer.typingState = TypingState.None;
        }
        base.DestroyMenu();
    }

    protected void SaveCredentials()
    {
        PlayerPrefs.SetString(manager.usernameKey, usernameField.text);
        PlayerPrefs.SetString(manager.passwordKey, passwordField.text);
        PlayerPrefs.Save();
    }

    public void Exit()
    {
        manager.clManager.DisconnectSelf();
    }
}
