/*
 * Reveals a row of hero cards one after another, then sends them to the table's face-down and
 * face-up abandon slots and reports completion. Play starts AnimStart on the given MonoBehaviour.
 * Each card's fade tween calls OnOneCardAnimFinish, which counts finished cards in heroAnimCount
 * and starts AnimAbandonHero after the last one. That coroutine reads hideHeroRoles and then
 * showHeroRoles from the game's table data. It ends with OnAnimFinish, which invokes
 * eventAnimFinish if one is set.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Cita_AnimPlaceHero
{
	public delegate void EventAnimFinish();

	public EventAnimFinish eventAnimFinish;

	private MonoBehaviour monoBehaviour;

	private GameObject[] objectHeros;

	/// <summary>
	/// Number of fade tweens finished so far; AnimStart resets it at the start of each run.
	/// </summary>
	private int heroAnimCount;

	public Cita_AnimPlaceHero(MonoBehaviour monoBehaviour, GameObject[] objectHeros, EventAnimFinish eventAnimFinish)
	{
		this.monoBehaviour = monoBehaviour;
		this.objectHeros = objectHeros;
		this.eventAnimFinish = eventAnimFinish;
	}

	public void Play()
	{
		monoBehaviour.StartCoroutine(AnimStart());
	}

	private IEnumerator AnimStart()
	{
		heroAnimCount = 0;
		for (int i = 0; i < objectHeros.Length; i++)
		{
			objectHeros[i].SetActive(value: true);
			Image image = objectHeros[i].transform.Find("Image").GetComponent<Image>();
			image.sprite = Cita_SpriteManager.Instance().GetHeroSprite(0);
			// Fades the image to opaque white over 1.5 s. Cards start 0.2 s apart, so the last
			// card's tween finishes last.
			Tweener tweener = image.DOColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue), 1.5f);
			tweener.OnComplete(OnOneCardAnimFinish);
			Cita_AudioManager.Instance.PlaySpecialSound("music_place_herocard");
			yield return new WaitForSeconds(0.2f);
		}
	}

	public void OnOneCardAnimFinish()
	{
		// Fires on the last completion. With 3 cards the count goes 0, 1, 2, and the third call
		// sees 2 == 3 - 1. An empty array starts no tween, so the abandon step never runs.
		if (heroAnimCount == objectHeros.Length - 1)
		{
			monoBehaviour.StartCoroutine(AnimAbandonHero());
		}
		else
		{
			heroAnimCount++;
		}
	}

	public void OnAnimFinish()
	{
		if (eventAnimFinish != null)
		{
			eventAnimFinish();
		}
	}

	private IEnumerator AnimAbandonHero()
	{
		yield return new WaitForSeconds(0.2f);
		Cita_TableData tableData = Cita_Game.Instance().GetTableData();
		Transform cvs = GameObject.Find("Canvas").transform;
		Cita_PanelTable panelTable = cvs.Find("PanelTable").GetComponent<Cita_PanelTable>();
		// Stops the grid from rearranging the remaining cards as each one is deactivated below, so
		// they keep the positions they were shown at.
		cvs.Find("PanelSelectedHero/Content/Heros").GetComponent<GridLayoutGroup>().enabled = false;
		if (panelTable != null)
		{
			foreach (int downheroid in tableData.hideHeroRoles)
			{
				Vector3 downStartPosition = default(Vector3);
				Vector3 downEndposiiton = default(Vector3);
				Image abandonDownGameobject = null;
				// Takes the first card still active and hides it, so successive roles use
				// successive cards.
				foreach (GameObject objectHero in objectHeros)
				{
					if (objectHero.activeInHierarchy)
					{
						downStartPosition = objectHero.transform.position;
						objectHero.SetActive(value: false);
						break;
					}
				}
				// The target is the first slot not active in the hierarchy. If no slot is free,
				// the image stays null and both positions stay at zero.
				foreach (Image item in panelTable.abandonHeroDown)
				{
					if (!item.gameObject.activeInHierarchy)
					{
						abandonDownGameobject = item;
						downEndposiiton = item.transform.position;
						break;
					}
				}
				// Face-down roles are passed with hero id 0 rather than their own id.
				new Cita_AnimAbandonHero(Cita_Game.Instance(), 0, downStartPosition, downEndposiiton, abandonDownGameobject).Play();
				yield return new WaitForSeconds(0.5f);
			}
			// Extra pause after the face-down group, 0.5 s per hidden role, before the face-up
			// group starts.
			yield return new WaitForSeconds(0.5f * tableData.hideHeroRoles.Count);
			foreach (int upheroid in tableData.showHeroRoles)
			{
				Vector3 upStartPosition = default(Vector3);
				Vector3 upDownEndposiiton = default(Vector3);
				Image abandonUpGameobject = null;
				foreach (GameObject objectHero2 in objectHeros)
				{
					if (objectHero2.activeInHierarchy)
					{
						upStartPosition = objectHero2.transform.position;
						objectHero2.SetActive(value: false);
						break;
					}
				}
				foreach (Image item2 in panelTable.abandonHeroUp)
				{
					if (!item2.gameObject.activeInHierarchy)
					{
						abandonUpGameobject = item2;
						upDownEndposiiton = item2.transform.position;
						break;
					}
				}
				new Cita_AnimAbandonHero(Cita_Game.Instance(), upheroid, upStartPosition, upDownEndposiiton, abandonUpGameobject).Play();
				yield return new WaitForSeconds(0.5f);
			}
		}
		// Runs even when PanelTable has no Cita_PanelTable, so the finish callback still fires.
		yield return new WaitForSeconds(0.5f);
		OnAnimFinish();
	}
}
