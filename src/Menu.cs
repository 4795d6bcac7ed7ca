/*
 * Base class for menus. Initialize stores the manager and the current EventSystem, Update moves
 * focus with Tab, and DestroyMenu and CloseMenu tear the menu down. Initialize must run before the
 * first Update, because Update reads the stored EventSystem.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Menu : MonoBehaviour {
	protected ShManager manager;
	EventSystem system;

	protected virtual void Update() {
		if (system.currentSelectedGameObject == null) {
			return;
		}

		if (Input.GetKeyDown(KeyCode.Tab)) {
			Selectable currentSelectable = system.currentSelectedGameObject.GetComponent<Selectable>();
		
			if (currentSelectable == null) {
				return;
			}

			bool shiftModifyer = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

			// Shift+Tab moves focus up and Tab moves it down.
			Selectable nextSelectable = shiftModifyer ? currentSelectable.FindSelectableOnUp() : currentSelectable.FindSelectableOnDown();

			// At the end of the chain, focus wraps by walking the opposite way to the far end. For
			// example, Tab on the bottom field returns to the top one.
			if (nextSelectable == null) {
				nextSelectable = currentSelectable;
				Selectable tempSelectable;

				if (shiftModifyer) {
					while ((tempSelectable = nextSelectable.FindSelectableOnDown()) != null) {
						nextSelectable = tempSelectable;
					}
				}
				else {
					while ((tempSelectable = nextSelectable.FindSelectableOnUp()) != null) {
						nextSelectable = tempSelectable;
					}
				}
			}
			
			InputField inputField = nextSelectable.GetComponent<InputField>();
			
			if (inputField != null) {
				// A simulated click puts the input field into edit mode, so typing goes straight
				// to it.
				inputField.OnPointerClick(new PointerEventData(system));
			}

			system.SetSelectedGameObject(nextSelectable.gameObject);
		}
	}

	public virtual void Initialize(ShManager manager, params object[] args) {
		this.manager = manager;
		this.system = EventSystem.current;
	}

	public virtual void DestroyMenu() {
		if (manager.isClient) {
			manager.clManager.SetCursorLocked(true);
		}

		Destroy(this.gameObject);
		// Clearing currentMenu stops the client manager from pointing at this destroyed menu.
		manager.clManager.currentMenu = null;
	}

	public virtual void CloseMenu() {
		this.DestroyMenu();

		// Without a client, closing a menu leads back to the main menu.
		if (!manager.isClient) {
			manager.clManager.StartMainMenu();
		}
	}
}
