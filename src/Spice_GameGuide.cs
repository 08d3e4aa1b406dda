using UnityEngine;

/// <summary>
/// The tutorial's steps under Canvas/GameGuide (Step_1 to Step_9): finishing a step hides it and
/// shows the next.
/// </summary>
public class Spice_GameGuide : MonoBehaviour
{
	public enum GuideStep
	{
		STEP_1 = 1,
		STEP_2,
		STEP_3,
		STEP_4,
		STEP_5,
		STEP_6,
		STEP_7,
		STEP_8,
		STEP_9,
	}

	private static Spice_GameGuide instance;

	public static Spice_GameGuide Instance()
	{
		if (instance == null)
		{
			instance = GameObject.Find("Canvas/GameGuide").GetComponent<Spice_GameGuide>();
		}
		return instance;
	}

	private void OnDestroy()
	{
		instance = null;
	}

	public void OnStepFinish(GuideStep finishedStep)
	{
		transform.Find("Step_" + (int)finishedStep).gameObject.SetActive(false);
		transform.Find("Step_" + ((int)finishedStep + 1)).gameObject.SetActive(true);
	}
}
