using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The table's slots for the roles set aside each round: face down (abandonHeroDown) and face up
/// (abandonHeroUp). A free slot is an inactive one.
/// </summary>
public class Cita_PanelTable : MonoBehaviour
{
	public Image[] abandonHeroDown;
	public Image[] abandonHeroUp;

	public void ClearAbandonHeros()
	{
		foreach (Image image in abandonHeroDown)
		{
			image.gameObject.SetActive(false);
		}
		foreach (Image image in abandonHeroUp)
		{
			image.gameObject.SetActive(false);
		}
	}
}
