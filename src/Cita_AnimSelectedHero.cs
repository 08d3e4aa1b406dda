/*
 * Shows a hero card flying from a start position to a player's spot after a hero is chosen, then
 * reports who chose which hero. AnimStart plays a sound and creates the card under the Canvas,
 * then holds it for 0.5 s. It then moves and shrinks the card over 0.5 s and destroys it. Finally
 * it passes userid, heroid and islast to eventOnAnimFinish if one is set.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Cita_AnimSelectedHero
{
	public delegate void EventOnAnimFinish(int userid, int heroid, bool islast);

	public EventOnAnimFinish eventOnAnimFinish;

	private MonoBehaviour monoBehaviour;

	private int heroid;

	private bool islast;

	private int userid = -1;

	private Vector3 endPosition = Vector3.zero;

	/// <summary>
	/// Stored as a Vector2, so the z of the passed start position is dropped and the card starts at
	/// z 0.
	/// </summary>
	private Vector2 startPosition = Vector3.zero;

	public Cita_AnimSelectedHero(MonoBehaviour monoBehaviour, int userid, int heroid, bool islast, Vector3 startPosition, Vector3 endPosition, EventOnAnimFinish eventOnAnimFinish)
	{
		this.userid = userid;
		this.heroid = heroid;
		this.islast = islast;
		this.monoBehaviour = monoBehaviour;
		this.startPosition = startPosition;
		this.endPosition = endPosition;
		this.eventOnAnimFinish = eventOnAnimFinish;
	}

	public void Play()
	{
		monoBehaviour.StartCoroutine(AnimStart());
	}

	private IEnumerator AnimStart()
	{
		Transform cvs = GameObject.Find("Canvas").transform;
		Cita_AudioManager.Instance.PlaySpecialSound("music_selected_hero_finished");
		GameObject objectCard = UnityEngine.Object.Instantiate(Cita_Game.Instance().resourceRoot.prefab_ImageHeroCard);
		// Only the master player's card shows the chosen hero; other players' cards use hero
		// sprite 0.
		if (userid == Cita_Game.Instance().GetMasterUserid())
		{
			objectCard.GetComponent<Image>().sprite = Cita_SpriteManager.Instance().GetHeroSprite(heroid);
		}
		else
		{
			objectCard.GetComponent<Image>().sprite = Cita_SpriteManager.Instance().GetHeroSprite(0);
		}
		objectCard.transform.SetParent(cvs);
		objectCard.transform.localScale = Vector3.Scale(objectCard.transform.localScale, cvs.localScale);
		objectCard.transform.position = startPosition;
		yield return new WaitForSeconds(0.5f);
		objectCard.transform.DOMove(endPosition, 0.5f);
		// The final scale is absolute, 0.6 for the master player and 0.4 otherwise, and replaces
		// the Canvas-adjusted scale set above.
		if (userid == Cita_Game.Instance().GetMasterUserid())
		{
			objectCard.transform.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.5f);
		}
		else
		{
			objectCard.transform.DOScale(new Vector3(0.4f, 0.4f, 0.4f), 0.5f);
		}
		yield return new WaitForSeconds(0.5f);
		UnityEngine.Object.Destroy(objectCard);
		OnAnimFinish();
	}

	private void OnAnimFinish()
	{
		if (eventOnAnimFinish != null)
		{
			eventOnAnimFinish(userid, heroid, islast);
		}
	}
}
