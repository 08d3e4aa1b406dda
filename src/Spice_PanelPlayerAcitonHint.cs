/*
 * Shows a one-line hint panel; ShowAction puts the player name in a rich-text colour tag in front
 * of the action text. A null argument leaves the previous text, but the panel is still shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class Spice_PanelPlayerAcitonHint : MonoBehaviour {

	public void Show(string str) {
		Text textHint = transform.Find("Text").GetComponent<Text>();
		textHint.gameObject.SetActive(true);

		if (str != null) {
			textHint.text = str;
		}
		gameObject.SetActive(true);
	}

	public void ShowAction(string player_name, string actionStr) {
		Text textHint = transform.Find("Text").GetComponent<Text>();
		textHint.gameObject.SetActive(true);
		
		if (player_name != null && actionStr != null) {
			textHint.text = string.Format("<color=#09FFFFFF>{0}</color> " + actionStr, player_name);
		}
		gameObject.SetActive(true);
	}

	public void Dismiss() {
		gameObject.SetActive(false);
	}
}
