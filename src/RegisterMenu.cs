// Creates an account: the registerMenu prefab's menu.
public class RegisterMenu : CredentialMenu {
}
