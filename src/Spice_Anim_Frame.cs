using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A frame animation on its object's Image: play_once shows each frame for frameTime and then calls
/// onFinish (if any).
/// </summary>
public class Spice_Anim_Frame : MonoBehaviour
{
	public Sprite[] frames;

	public float frameTime = 0.1f;

	public void play_once(Action onFinish)
	{
		StartCoroutine(PlayOnce(onFinish));
	}

	private IEnumerator PlayOnce(Action onFinish)
	{
		Image image = GetComponent<Image>();
		foreach (Sprite frame in frames)
		{
			image.sprite = frame;
			yield return new WaitForSeconds(frameTime);
		}
		if (onFinish != null)
		{
			onFinish();
		}
	}
}
