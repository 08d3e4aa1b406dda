/*
 * Shifts chosen UI elements 60 units to the right to fit an iPhone X screen. Each element is
 * looked up by path under the given root and skipped if it is missing. Every call adds to the
 * current anchoredPosition, so calling it a second time moves everything another 60 units.
 */
using UnityEngine;

public class Spice_FitScene : MonoBehaviour
{
	//适配iPhoneX界面
	public static void FitiPhoneX(Transform transform){
		Transform tLeft = transform.Find("PanelPlayers/PanelPlayer0/Content/Left");
		if (tLeft != null){
			RectTransform rectTransform = tLeft.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x + 60, rectTransform.anchoredPosition.y);
		}
		// For players 1 to 4 the whole panel moves, while for player 0 only some inner parts move.
		for (int i = 1; i < 5; i++){
			Transform t = transform.Find("PanelPlayers/PanelPlayer"+i);
			if (t != null){
				RectTransform rectTransform = t.GetComponent<RectTransform>();
				rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x + 60, rectTransform.anchoredPosition.y);
			}
		}

		// These two score animation anchors of player 0 move by the same amount as its content.
		Transform t1 = transform.Find("PanelPlayers/PanelPlayer0/AnimScoreHappy");
		if (t1 != null){
			RectTransform rectTransform = t1.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x + 60, rectTransform.anchoredPosition.y);
		}
		Transform t2 = transform.Find("PanelPlayers/PanelPlayer0/PosAnimAddSpiceScore");
		if (t2 != null){
			RectTransform rectTransform = t2.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x + 60, rectTransform.anchoredPosition.y);
		}

		Transform t3 = transform.Find("GameGuide/Step_1");
		if (t3 != null){
			for (int i = 0; i < t3.childCount; i++){
				// Only children at index 6 through 9 move, so a step with six or fewer children is
				// left as it is.
				if (i >= 6 && i <= 9){
					if (t3.GetChild(i) != null){
						RectTransform rectTransform = t3.GetChild(i).GetComponent<RectTransform>();
						rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x + 60, rectTransform.anchoredPosition.y);
					}
				}
			}
		}
		Transform t4 = transform.Find("GameGuide/Step_9");
		if (t4 != null){
			RectTransform rectTransform = t4.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x + 60, rectTransform.anchoredPosition.y);
		}
	}
}
