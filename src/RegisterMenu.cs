/*
 * Builds a registration request. Choosing a skin resets one wearable choice per slot of that
 * skin's options, and the Next buttons cycle through skins, slots and choices. Confirm then sends
 * the version, skin, username, password hash and choices to the server.
 */
using UnityEngine;
using UnityEngine.UI;

// Creates an account: a skin, one wearable option per slot (255 = none), then the credentials.
public class RegisterMenu : CredentialMenu
{
    [SerializeField]
    Text skinText;
    [SerializeField]
    Text slotText;
    [SerializeField]
    Text wearableText;

    byte skinIndex;
    int slot;
    byte[] wearables;

    public override void Initialize(ShManager manager, object[] args)
    {
        base.Initialize(manager, args);
        SetSkin(0);
    }

    WearableOptions[] Options()
    {
        return manager.skinPrefabs[skinIndex].GetComponent<ShPlayer>().wearableOptions;
    }

    void SetSkin(int index)
    {
        skinIndex = (byte)index;
        skinText.text = manager.skinPrefabs[index].name;
        WearableOptions[] options = Options();
        wearables = new byte[options.Length];
        for (int i = 0; i < options.Length; i++)
        {
            // A slot with no options starts at 255, which ShowWearable shows as None; any other
            // slot starts at its first option.
            wearables[i] = options[i].options.Length > 0 ? (byte)0 : (byte)255;
        }
        // The slot is reset because the new skin may have fewer slots than the old index.
        slot = 0;
        ShowWearable();
    }

    void ShowWearable()
    {
        slotText.text = ((WearableType)slot).ToString();
        byte choice = wearables[slot];
        wearableText.text = choice == 255 ? "None" : Options()[slot].options[choice].itemName;
    }

    public void NextSkin()
    {
        SetSkin((skinIndex + 1) % manager.skinPrefabs.Length);
    }

    public void NextSlot()
    {
        slot = (slot + 1) % wearables.Length;
        ShowWearable();
    }

    public void NextWearable()
    {
        byte choice = (byte)(wearables[slot] + 1);
        // Cycles through the options and then 255; from 255 the byte cast wraps 256 to 0. With two
        // options the sequence is 0, 1, 255, 0.
        wearables[slot] = choice < Options()[slot].options.Length ? choice : (byte)255;
        ShowWearable();
    }

    public override void Confirm()
    {
        base.Confirm();
        manager.clManager.SendToServer(Channel.Reliable, MessageTypes.Register, manager.version, skinIndex, usernameField.text, Animator.StringToHash(passwordField.text), wearables);
    }
}
