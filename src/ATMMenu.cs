/*
 * ATM panel: Deposit and Withdraw send the typed amount to the server and reset the field, while
 * UpdateBalance shows a given bank balance beside the local player's cash.
 */
using UnityEngine;
using UnityEngine.UI;

public class ATMMenu : Menu
{
    [SerializeField]
    InputField inputField;
    [SerializeField]
    Text bankBalanceText;
    [SerializeField]
    Text cashBalanceText;

    public void UpdateBalance(int bankBalance)
    {
        bankBalanceText.text = "$" + bankBalance;
        int cash = manager.clManager.myPlayer.MyMoneyCount();
        cashBalanceText.text = "$" + cash;
    }

    public void Deposit()
    {
        // The field text is parsed as an int, so it must hold a whole number.
        manager.clManager.SendToServer(Channel.Reliable, MessageTypes.Deposit, int.Parse(inputField.text));
        inputField.text = "0";
    }

    public void Withdraw()
    {
        manager.clManager.SendToServer(Channel.Reliable, MessageTypes.Withdraw, int.Parse(inputField.text));
        inputField.text = "0";
    }
}
