/// <summary>
/// Fills the list with one button per phone call held by the manager.
/// </summary>
public class PhoneMenu : ListMenu {
    public override void FillButtons(object[] args) {
        foreach (var phoneCall in manager.phoneCalls) {
            CreateButton(new PhoneCallInfo(manager, contentPanel, phoneCall));
        }
    }
}
