using UnityEngine;

/// <summary>
/// The tutorial's steps under Canvas/GameGuide (Step_1, Step_2, ...): finishing a step hides it and
/// shows the next.
/// </summary>
public class Cita_GameGuide : MonoBehaviour
{
	private static Cita_GameGuide instance;

	private int step = 1;

	public static Cita_GameGuide Instance()
	{
		if (instance == null)
		{
			instance = GameObject.Find("Canvas/GameGuide").GetComponent<Cita_GameGuide>();
		}
		return instance;
	}

	private void OnDestroy()
	{
		instance = null;
	}

	public void OnStepFinish()
	{
		transform.Find("Step_" + step).gameObject.SetActive(false);
		step++;
		transform.Find("Step_" + step).gameObject.SetActive(true);
	}
}
