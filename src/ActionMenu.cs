/*
 * Fills a menu with one button for each of the target's actions whose test passes at fill time; a
 * click runs that action and then closes the action menu through the manager.
 */
using UnityEngine;
using UnityEngine.UI;

// A menu of the actions offered by an actionable.
public abstract class ActionMenu : MonoBehaviour {
    [SerializeField]
    GameObject actionButton;

    protected void FillActions(ShManager manager, ClActionable target) {
        foreach (Action action in target.actions) {
            if (action.testMethod()) {
                GameObject obj = Instantiate(actionButton, transform, false);
                obj.GetComponentInChildren<Text>().text = action.name;
                // The listener captures the delegate held at fill time.
                ActionDelegate actionMethod = action.actionMethod;
                obj.GetComponent<Button>().onClick.AddListener(() => {
                    actionMethod();
                    manager.clManager.DestroyActionMenu();
                });
            }
        }
    }
}
