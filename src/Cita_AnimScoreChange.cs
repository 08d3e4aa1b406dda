/*
 * Applies a score change to one player and shows it as a floating number that rises above that
 * player's score and then disappears. AnimStart first updates the player's data and panel. It then
 * creates the rise prefab under the Canvas, waits COST_TIME while the number moves up, destroys it
 * and invokes eventOnAnimFinish if one is set.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Cita_AnimScoreChange
{
	public delegate void EventOnAnimFinish();

	public EventOnAnimFinish eventOnAnimFinish;

	private MonoBehaviour monoBehaviour;

	private int userid;

	private int changeScore;

	/// <summary>
	/// Length in seconds of both the rise tween and the wait before the text is removed.
	/// </summary>
	public float COST_TIME = 3f;

	public Cita_AnimScoreChange(MonoBehaviour monoBehaviour, int userid, int changeScore, EventOnAnimFinish eventOnAnimFinish)
	{
		this.monoBehaviour = monoBehaviour;
		this.userid = userid;
		this.changeScore = changeScore;
		this.eventOnAnimFinish = eventOnAnimFinish;
	}

	public void Play()
	{
		monoBehaviour.StartCoroutine(AnimStart());
	}

	private IEnumerator AnimStart()
	{
		// The score changes at once, before any animation plays.
		Cita_Game.Instance().GetPlayerDataByUserid(userid).score += changeScore;
		Cita_Game.Instance().GetPanelPlayerByUserid(userid).UpdatePlayerInfo();
		Transform cvs = GameObject.Find("Canvas").transform;
		GameObject objectScoreRise = UnityEngine.Object.Instantiate(Cita_Game.Instance().resourceRoot.prefab_AnimScoreRise);
		objectScoreRise.transform.SetParent(cvs);
		// Zero and positive values get a plus sign: 5 shows "+5", 0 shows "+0" and -3 shows "-3".
		objectScoreRise.transform.Find("Text").GetComponent<Text>().text = ((changeScore < 0) ? changeScore.ToString() : ("+" + changeScore));
		Vector3 startPos = Vector3.one;
		// The master player's panel has a different layout, so its anchor sits under another path.
		if (userid == Cita_Game.Instance().GetMasterUserid())
		{
			startPos = Cita_Game.Instance().GetPanelPlayerByUserid(userid).transform.Find("Content/CoinAndScore/Scores/Pos/ScoreRise").position;
		}
		else
		{
			startPos = Cita_Game.Instance().GetPanelPlayerByUserid(userid).transform.Find("Content/Info/Scores/Pos/ScoreRise").position;
		}
		objectScoreRise.transform.position = startPos;
		// Multiplies the prefab's scale by the Canvas scale, one component at a time.
		objectScoreRise.transform.localScale = new Vector3(objectScoreRise.transform.localScale.x * cvs.localScale.x, objectScoreRise.transform.localScale.y * cvs.localScale.y, objectScoreRise.transform.localScale.z * cvs.localScale.z);
		// The target is 17 units above the start, converted by
		// Cita_DeviceTools.TransformToDeviceY.
		Vector3 endPos = new Vector3(startPos.x, startPos.y + Cita_DeviceTools.TransformToDeviceY(17), startPos.z);
		objectScoreRise.transform.DOMove(endPos, COST_TIME);
		yield return new WaitForSeconds(COST_TIME);
		UnityEngine.Object.DestroyImmediate(objectScoreRise);
		OnAnimFinish();
	}

	private void OnAnimFinish()
	{
		if (eventOnAnimFinish != null)
		{
			eventOnAnimFinish();
		}
	}
}
