using UnityEngine;

/// <summary>
/// The tutorial's steps under Canvas/GameGuide (Step_1 to Step_9): finishing the step shown hides
/// it and shows the next; a step that is not the one shown is ignored.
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

	private GuideStep step = GuideStep.STEP_1;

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
		if (finishedStep != step)
		{
			return;
		}
		transform.Find("Step_" + (int)step).gameObject.SetActive(false);
		step++;
		transform.Find("Step_" + (int)step).gameObject.SetActive(true);
	}
}
