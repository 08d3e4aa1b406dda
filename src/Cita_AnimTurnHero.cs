/*
 * Flips a hero image edge-on, swaps in the hero's sprite, turns it back, then invokes
 * eventOnAnimFinish if one is set.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Cita_AnimTurnHero
{
	public delegate void EventOnAnimFinish();

	public EventOnAnimFinish eventOnAnimFinish;

	private MonoBehaviour monoBehaviour;

	private Image imageHero;

	private int heroid;

	public Cita_AnimTurnHero(MonoBehaviour monoBehaviour, int heroid, Image imageHero, EventOnAnimFinish eventOnAnimFinish)
	{
		this.monoBehaviour = monoBehaviour;
		this.imageHero = imageHero;
		this.eventOnAnimFinish = eventOnAnimFinish;
		this.heroid = heroid;
	}

	public void Play()
	{
		monoBehaviour.StartCoroutine(AnimStart());
	}

	private IEnumerator AnimStart()
	{
		// If the image is missing or destroyed, nothing plays and the callback never fires.
		if ((bool)imageHero)
		{
			imageHero.transform.DOLocalRotate(new Vector3(0f, -90f, 0f), 0.5f);
			yield return new WaitForSeconds(0.5f);
			imageHero.sprite = Cita_SpriteManager.Instance().GetHeroSprite(heroid);
			// At -90 the image is edge-on, so the sprite swap is hidden. The extra -180 puts it on
			// the far side, and the tween back to 0 completes the turn.
			imageHero.transform.Rotate(new Vector3(0f, -180f, 0f));
			imageHero.transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.5f);
			yield return new WaitForSeconds(0.5f);
			OnAnim1Complete();
		}
	}

	private void OnAnim1Complete()
	{
		if (eventOnAnimFinish != null)
		{
			eventOnAnimFinish();
		}
	}
}
