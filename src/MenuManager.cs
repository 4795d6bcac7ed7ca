/*
 * Small UI widgets that remove themselves: a progress bar filled over a set duration, a panel that
 * captures the next key press for remapping, a minutes-and-seconds countdown, a tooltip holder and
 * a vote panel. Each widget keeps time with Time.time and destroys its own GameObject when done,
 * so a caller only instantiates it and calls Initialize.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour {
	[SerializeField]
	RectTransform bar;

	float startTime;
	float duration;
	
	public void Initialize (float duration) {
		this.duration = duration;
		
		startTime = Time.time;
	}
	
	void FixedUpdate () {
		// Example: with a duration of 4, one second after Initialize the bar is scaled to 0.25 in
		// width.
		float normalizedTime = Mathf.Clamp01((Time.time - startTime) / duration);
		
		if (normalizedTime >= 1) {
			Destroy (this.gameObject);
		}
		else {
			bar.localScale = new Vector3(normalizedTime, 1, 1);
		}
	}
}

public class RemapPanel : MonoBehaviour {
	static KeyCode[] validKeyCodes;
	
	ControlsMenu controlsMenu;
	KeyInput keyInput;
	
	public void Cancel() {
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// GetInput starts in Start, so Initialize must have filled validKeyCodes and set keyInput
	/// before then.
	/// </summary>
	void Start () {
		StartCoroutine(GetInput());
	}

	public void Initialize(ControlsMenu controlsMenu, KeyInput keyInput) {
		this.controlsMenu = controlsMenu;
		this.keyInput = keyInput;

		if (validKeyCodes == null)
		{
			// The KeyCode list is built once and shared by every panel through the static field.
			validKeyCodes = (KeyCode[])System.Enum.GetValues(typeof(KeyCode));
		}
	}
	
	System.Collections.IEnumerator GetInput() {
		while (true) {
			foreach (KeyCode keyCode in validKeyCodes) {
				// Mouse0 is never accepted as a binding.
				if (Input.GetKeyDown(keyCode) && keyCode != KeyCode.Mouse0) {
					keyInput.SetKey(keyCode);
					
					controlsMenu.Refill();
					
					Cancel();
					yield break;
				}
			}
	
			yield return null;
		}
	}
}

public class Timer : MonoBehaviour {
	[SerializeField]
	Text timerText;
	
	float timeOut;

	public void Initialize(float time) {
		timeOut = Time.time + time;
		
		StartCoroutine(UpdateTimer());
	}
	
	public System.Collections.IEnumerator UpdateTimer() {
		var wait = new WaitForSeconds(1);
		
		while (Time.time < timeOut) {
			// Rounding up shows the last partial second as 1 rather than 0. Example: 61.2 seconds
			// left becomes 62, which TimeSpan splits into 1 minute and 2 seconds.
			System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(Mathf.CeilToInt(timeOut - Time.time));
			timerText.text = string.Format(ClManager.timeFormat, timeSpan.Minutes, timeSpan.Seconds);
			
			yield return wait;
		}
		
		Destroy(this.gameObject);
	}
}

public class Tooltip : MonoBehaviour {
	public Text text;
}

public class VotePanel : MonoBehaviour {
	ShManager manager;

	[SerializeField]
	protected Text voteText;

	[SerializeField]
	protected Text timerText;

	[SerializeField]
	protected Text resultText;

	protected float timeOut;

	public virtual void Initialize(ShManager manager, int ID) {
		this.manager = manager;

		// Both coroutines share timeOut. GetVote ends on PageUp or PageDown, and UpdateTimer
		// destroys the panel once timeOut passes whether or not a vote was cast.
		timeOut = Time.time + manager.voteTime;

		StartCoroutine(UpdateTimer());
		StartCoroutine(GetVote());
	}

	public System.Collections.IEnumerator GetVote() {
		while (true) {
			// Yielding before the first check skips the frame in which Initialize runs.
			yield return null;

			if (Input.GetKeyDown(KeyCode.PageUp)) {
				manager.clManager.SendToServer(Channel.Reliable, MessageTypes.VoteYes);
				voteText.color = Color.green;
				break;
			}
			else if (Input.GetKeyDown(KeyCode.PageDown)) {
				Destroy(this.gameObject);
				break;
			}
		}
	}

	System.Collections.IEnumerator UpdateTimer() {
		var wait = new WaitForSeconds(1);

		while (Time.time < timeOut) {
			// The cast truncates, so 4.7 seconds left shows as 4.
			timerText.text = ((int)(timeOut - Time.time)).ToString();

			yield return wait;
		}

		Destroy(this.gameObject);
	}

	public void UpdateResult(int result) {
		resultText.text = result.ToString() + " player(s)";
	}
}
