using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Moves a role card set aside at the round's start from the row to its table slot: the slot is
/// taken at once, a card flies from startPosition to endPosition, and the slot then shows the role
/// (heroid 0 for a card laid face down).
/// </summary>
public class Cita_AnimAbandonHero
{
	private const float COST_TIME = 0.4f;

	private MonoBehaviour monoBehaviour;

	private int heroid;

	private Vector3 startPosition;

	private Vector3 endPosition;

	private Image imageTarget;

	public Cita_AnimAbandonHero(MonoBehaviour monoBehaviour, int heroid, Vector3 startPosition, Vector3 endPosition, Image imageTarget)
	{
		this.monoBehaviour = monoBehaviour;
		this.heroid = heroid;
		this.startPosition = startPosition;
		this.endPosition = endPosition;
		this.imageTarget = imageTarget;
	}

	public void Play()
	{
		monoBehaviour.StartCoroutine(AnimStart());
	}

	private IEnumerator AnimStart()
	{
		// The slot is taken before the card arrives, so the next card picks the next free slot.
		if (imageTarget != null)
		{
			imageTarget.gameObject.SetActive(true);
			imageTarget.enabled = false;
		}
		Transform cvs = GameObject.Find("Canvas").transform;
		GameObject objectCard = Object.Instantiate(Cita_Game.Instance().resourceRoot.prefab_ImageHeroCard);
		objectCard.GetComponent<Image>().sprite = Cita_SpriteManager.Instance().GetHeroSprite(heroid);
		objectCard.transform.SetParent(cvs);
		objectCard.transform.position = startPosition;
		objectCard.transform.DOMove(endPosition, COST_TIME);
		yield return new WaitForSeconds(COST_TIME);
		Object.Destroy(objectCard);
		if (imageTarget != null)
		{
			imageTarget.sprite = Cita_SpriteManager.Instance().GetHeroSprite(heroid);
			imageTarget.enabled = true;
		}
	}
}
