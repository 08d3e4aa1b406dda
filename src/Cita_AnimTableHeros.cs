/*
 * Moves a row of hero cards so that one card is shown at double size, shifting its neighbours to
 * make room. It can also move the enlargement from one card to another. The constructor takes the
 * index enlarged now (-1 for none) and the index to enlarge next. AnimStart starts 0.3 s linear
 * scale and move tweens and waits 0.5 s. OnAnimFinish then stores the new index and invokes the
 * callback.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class Cita_AnimTableHeros
{
	public delegate void EventOnAnimFinish();

	private const float expandScale = 2f;

	private MonoBehaviour monoBehaviour;

	private GameObject[] objectHeroCards;

	private EventOnAnimFinish eventOnAnimFinish;

	private int currentSelectedIndex = -1;

	private int nextSelectedIndex = -1;

	public Cita_AnimTableHeros(MonoBehaviour monoBehaviour, GameObject[] objectHeroCards, int currentSelectedIndex, int nextSelectedIndex, EventOnAnimFinish eventOnAnimFinish)
	{
		this.monoBehaviour = monoBehaviour;
		this.objectHeroCards = objectHeroCards;
		this.eventOnAnimFinish = eventOnAnimFinish;
		this.currentSelectedIndex = currentSelectedIndex;
		this.nextSelectedIndex = nextSelectedIndex;
	}

	public void Play()
	{
		monoBehaviour.StartCoroutine(AnimStart());
	}

	private IEnumerator AnimStart()
	{
		// With no cards, or with both indexes equal, nothing moves, but the wait and the callback
		// still run.
		if (objectHeroCards != null && currentSelectedIndex != nextSelectedIndex)
		{
			// From no selection, the chosen card doubles in place and every other card moves half
			// a card width away from it. Example with width 100 and next index 2: cards 0 and 1
			// move 50 left, and cards 3 and 4 move 50 right. A doubled card is 100 wider, 50 on
			// each side.
			if (currentSelectedIndex == -1)
			{
				for (int i = 0; i < objectHeroCards.Length; i++)
				{
					float weidth3 = objectHeroCards[i].GetComponent<RectTransform>().rect.width;
					float height3 = objectHeroCards[i].GetComponent<RectTransform>().rect.height;
					float dis3 = weidth3 * 1f / 2f;
					float disx33 = weidth3 * 1f / 2f;
					if (nextSelectedIndex == i && nextSelectedIndex < objectHeroCards.Length)
					{
						objectHeroCards[i].transform.DOScale(2f, 0.3f).SetEase(Ease.Linear);
					}
					Vector3 curposition3 = objectHeroCards[i].transform.position;
					if (i < nextSelectedIndex)
					{
						curposition3 = new Vector3(curposition3.x - dis3, curposition3.y, curposition3.z);
					}
					else if (i > nextSelectedIndex)
					{
						curposition3 = new Vector3(curposition3.x + disx33, curposition3.y, curposition3.z);
					}
					objectHeroCards[i].transform.DOMove(curposition3, 0.3f).SetEase(Ease.Linear);
				}
			}
			else
			{
				for (int j = 0; j < objectHeroCards.Length; j++)
				{
					float weidth4 = objectHeroCards[j].GetComponent<RectTransform>().rect.width;
					float height5 = objectHeroCards[j].GetComponent<RectTransform>().rect.height;
					float dis4 = weidth4 * 1f;
					float disx34 = weidth4 * 1f;
					Vector3 curposition4 = objectHeroCards[j].transform.position;
					// Selection moves right. The old card shrinks to 1 and moves half a width
					// left, cards between move a full width left, and the new card doubles and
					// moves half a width left. Example with width 100, current 1 and next 3: card
					// 1 moves 50, card 2 moves 100 and card 3 moves 50, all leftward. Cards
					// outside 1 to 3 stay where they are.
					if (currentSelectedIndex < nextSelectedIndex)
					{
						if (currentSelectedIndex == j)
						{
							objectHeroCards[j].transform.DOScale(1f, 0.3f).SetEase(Ease.Linear);
							curposition4 = new Vector3(curposition4.x - dis4 / 2f, curposition4.y, curposition4.z);
							objectHeroCards[j].transform.DOMove(curposition4, 0.3f).SetEase(Ease.Linear);
						}
						else if (j > currentSelectedIndex && j < nextSelectedIndex)
						{
							curposition4 = new Vector3(curposition4.x - dis4, curposition4.y, curposition4.z);
							objectHeroCards[j].transform.DOMove(curposition4, 0.3f).SetEase(Ease.Linear);
						}
						else if (nextSelectedIndex == j)
						{
							objectHeroCards[j].transform.DOScale(2f, 0.3f).SetEase(Ease.Linear);
							curposition4 = new Vector3(curposition4.x - dis4 / 2f, curposition4.y, curposition4.z);
							objectHeroCards[j].transform.DOMove(curposition4, 0.3f).SetEase(Ease.Linear);
						}
					}
					else if (currentSelectedIndex == j)
					{
						objectHeroCards[j].transform.DOScale(1f, 0.3f).SetEase(Ease.Linear);
						curposition4 = new Vector3(curposition4.x + disx34 / 2f, curposition4.y, curposition4.z);
						objectHeroCards[j].transform.DOMove(curposition4, 0.3f).SetEase(Ease.Linear);
					}
					else if (j > nextSelectedIndex && j < currentSelectedIndex)
					{
						curposition4 = new Vector3(curposition4.x + disx34, curposition4.y, curposition4.z);
						objectHeroCards[j].transform.DOMove(curposition4, 0.3f).SetEase(Ease.Linear);
					}
					else if (nextSelectedIndex == j)
					{
						objectHeroCards[j].transform.DOScale(2f, 0.3f).SetEase(Ease.Linear);
						curposition4 = new Vector3(curposition4.x + dis4 / 2f, curposition4.y, curposition4.z);
						objectHeroCards[j].transform.DOMove(curposition4, 0.3f).SetEase(Ease.Linear);
					}
				}
			}
		}
		// The 0.5 s wait covers the 0.3 s tweens before the callback runs.
		yield return new WaitForSeconds(0.5f);
		OnAnimFinish();
	}

	private void OnAnimFinish()
	{
		// After this the current and next indexes match, so playing the same instance again moves
		// nothing.
		currentSelectedIndex = nextSelectedIndex;
		if (eventOnAnimFinish != null)
		{
			eventOnAnimFinish();
		}
	}
}
