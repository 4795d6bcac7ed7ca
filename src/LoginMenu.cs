/*
 * Login form: Confirm also locks the register button and sends the version, the username and the
 * password's Animator.StringToHash value. Register saves the typed credentials before opening the
 * register menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginMenu : CredentialMenu
{
    [SerializeField]
    Button registerButton;

    public override void Confirm()
    {
        base.Confirm();
        registerButton.interactable = false;
        manager.clManager.SendToServer(Channel.Reliable, MessageTypes.Login, manager.version, usernameField.text, Animator.StringToHash(passwordField.text));
    }

    public override void Fail()
    {
        base.Fail();
        registerButton.interactable = true;
    }

    public void Register()
    {
        SaveCredentials();
        manager.clManager.ShowRegisterMenu();
    }
}
