/*
 * Plays the animation that discards a player's surplus spice tokens and then tidies the rest. It
 * counts the token objects by their source type and subtracts the counts the player is to keep,
 * which gives the number of each type to remove. It plays a destroy effect on that many tokens,
 * hides them, and slides the remaining tokens into new slots in the player's spice heap. Finally
 * it destroys every token object and passes the kept group to the callback. Play supplies the
 * MonoBehaviour that hosts the coroutine and sets the fields that the coroutine reads.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Spice_AnimSendbackSpice
{
    /// <summary>
    /// Set by Play; used to find the player's panel and heap, and handed back to the callback.
    /// </summary>
    private int userid;
    public delegate void EventOnAnimFinish(int userid, Spice_SpiceGroup afterSendbackSpiceGroup);
    public EventOnAnimFinish eventOnAnimFinish;
    public float costTime;
    private Spice_ActionData actionData;
    private Spice_SpiceGroup afterSendbackSpiceGroup;
    /// <summary>
    /// The caller's own list, not a copy; every object in it is destroyed when the animation ends.
    /// </summary>
    private List<Spice_AnimSpiceObject> allObjectSpiceList;

    public Spice_AnimSendbackSpice(List<Spice_AnimSpiceObject> allObjectSpiceList)
    {
        this.allObjectSpiceList = allObjectSpiceList;
        costTime = 1.5f;
    }

    /// <summary>
    /// The fields are written before the coroutine starts because AnimStart reads them. A second
    /// Play on the same instance before the first finishes overwrites the userid and group that the
    /// first run is still using.
    /// </summary>
    public void Play(MonoBehaviour monoBehaviour, int userid, Spice_SpiceGroup afterSendbackSpiceGroup, EventOnAnimFinish eventOnAnimFinish)
    {
        this.userid = userid;
        this.afterSendbackSpiceGroup = afterSendbackSpiceGroup;
        this.eventOnAnimFinish = eventOnAnimFinish;
        monoBehaviour.StartCoroutine(AnimStart());
    }

    private IEnumerator AnimStart()
    {

        Spice_AudioManager.Instance.PlayGame1AudioSource(Spice_AudioManager.music_spice_overflow_destroy);
        // Tallies tokens by their source type; a token whose type is outside Yellow..Brown is not
        // counted and is never removed.
        Spice_SpiceGroup allSpiceGroup = new Spice_SpiceGroup();
        foreach (Spice_AnimSpiceObject spiceObject in allObjectSpiceList)
        {
            switch (spiceObject.GetFromSpiceType())
            {
                case Spice_SpiceType.Yellow:
                    allSpiceGroup.yellow_num++;
                    break;
                case Spice_SpiceType.Red:
                    allSpiceGroup.red_num++;
                    break;
                case Spice_SpiceType.Green:
                    allSpiceGroup.green_num++;
                    break;
                case Spice_SpiceType.Brown:
                    allSpiceGroup.brown_num++;
                    break;
            }
        }
        // Holds how many tokens of each type to remove. For example, 4 red tokens with 1 red kept
        // gives red 3. If more are kept than exist, the count goes negative and the
        // greater-than-zero checks below remove none of that type.
        Spice_SpiceGroup tempSpiceGroup = new Spice_SpiceGroup();
        tempSpiceGroup.yellow_num = allSpiceGroup.yellow_num - afterSendbackSpiceGroup.yellow_num;
        tempSpiceGroup.red_num = allSpiceGroup.red_num - afterSendbackSpiceGroup.red_num;
        tempSpiceGroup.green_num = allSpiceGroup.green_num - afterSendbackSpiceGroup.green_num;
        tempSpiceGroup.brown_num = allSpiceGroup.brown_num - afterSendbackSpiceGroup.brown_num;
        List<Spice_AnimSpiceObject> removeObjectSpiceList = new List<Spice_AnimSpiceObject>();
        List<Spice_AnimSpiceObject> remainObjectSpiceList = new List<Spice_AnimSpiceObject>();

        // Walks backward, so the tokens removed are the last ones of each type in the list. For
        // example, with 3 reds at positions 1, 4 and 6 and red 2 to remove, positions 6 and 4 go
        // and position 1 stays.
        for (int i = allObjectSpiceList.Count - 1; i >= 0; i--)
        {
            Spice_AnimSpiceObject spiceObject = allObjectSpiceList[i];
            if (tempSpiceGroup.yellow_num > 0 && spiceObject.GetFromSpiceType() == Spice_SpiceType.Yellow)
            {
                removeObjectSpiceList.Add(spiceObject);
                tempSpiceGroup.yellow_num--;
            }
            else if (tempSpiceGroup.red_num > 0 && spiceObject.GetFromSpiceType() == Spice_SpiceType.Red)
            {
                removeObjectSpiceList.Add(spiceObject);
                tempSpiceGroup.red_num--;
            }
            else if (tempSpiceGroup.green_num > 0 && spiceObject.GetFromSpiceType() == Spice_SpiceType.Green)
            {
                removeObjectSpiceList.Add(spiceObject);
                tempSpiceGroup.green_num--;
            }
            else if (tempSpiceGroup.brown_num > 0 && spiceObject.GetFromSpiceType() == Spice_SpiceType.Brown)
            {
                removeObjectSpiceList.Add(spiceObject);
                tempSpiceGroup.brown_num--;
            }
            else
            {
                remainObjectSpiceList.Add(spiceObject);
            }
        }
        Spice_Game.Instance().GetPanelPlayerByUserid(userid).UpdateSpices(false);
        foreach (Spice_AnimSpiceObject spiceObject in removeObjectSpiceList)
        {
            // Each token must have a child named AnimDestroy carrying Spice_Anim_Frame; Find
            // returns null otherwise, and the next line throws.
            Transform trans_anim = spiceObject.transform.Find("AnimDestroy");
            trans_anim.gameObject.SetActive(true);
            trans_anim.GetComponent<Spice_Anim_Frame>().play_once(null);
        }
        // The effect runs for 0.7 s before the token image is hidden, then 0.4 s more before the
        // effect child is switched off.
        yield return new WaitForSeconds(0.7f);
        foreach (Spice_AnimSpiceObject spiceObject in removeObjectSpiceList)
        {
            spiceObject.transform.GetComponent<Image>().enabled = false;
        }
        yield return new WaitForSeconds(0.4f);
        foreach (Spice_AnimSpiceObject spiceObject in removeObjectSpiceList)
        {
            spiceObject.transform.Find("AnimDestroy").gameObject.SetActive(false);
        }
        if (remainObjectSpiceList != null && remainObjectSpiceList.Count > 0)
        {
            // Int32.CompareTo gives -1, 0 or 1, so the doubled type term outweighs the index term:
            // tokens sort by type and then by old target index. For example, yellow at index 5
            // against red at index 2 gives 1 + (-1 * 2) = -1, so the yellow comes first.
            remainObjectSpiceList.Sort((x, y) => (x.GetToIndex().CompareTo(y.GetToIndex()) + x.GetFromSpiceType().CompareTo(y.GetFromSpiceType()) * 2)); ;
            // Renumbers the survivors 0..n-1 so they fill the heap slots from the first one with
            // no gaps.
            for (int i = 0; i < remainObjectSpiceList.Count; i++)
            {
                remainObjectSpiceList[i].SetToIndex(i);
            }
            AdjustSpicePlace(remainObjectSpiceList);
            // Matches the 0.7 s tween length set in AdjustSpicePlace, so the objects are destroyed
            // only after they arrive.
            yield return new WaitForSeconds(0.7f);
        }
        // Removes both the hidden tokens and the ones that just moved.
        foreach (Spice_AnimSpiceObject spiceObject in allObjectSpiceList)
        {
            Object.Destroy(spiceObject.gameObject);
        }
        if (eventOnAnimFinish != null)
        {
            eventOnAnimFinish(userid, afterSendbackSpiceGroup);
        }
    }

    /// <summary>
    /// The master user's heap is under Content/Right and any other player's under Content/Center.
    /// The heap needs a child for every target index, because GetChild throws when the index is out
    /// of range.
    /// </summary>
    private void AdjustSpicePlace(List<Spice_AnimSpiceObject> objectSpiceList)
    {
        Spice_PanelPlayer panelPlayer = Spice_Game.Instance().GetPanelPlayerByUserid(userid);
        Transform transSpiceHeap = userid == Spice_Game.Instance().GetMasterUserid() ? panelPlayer.transform.Find("Content/Right/SpiceHeap") : panelPlayer.transform.Find("Content/Center/SpiceHeap");
        if (objectSpiceList != null)
        {
            foreach (Spice_AnimSpiceObject spiceObject in objectSpiceList)
            {
                spiceObject.transform.DOMove(transSpiceHeap.GetChild(spiceObject.GetToIndex()).position, 0.7f);
            }
        }
    }
}
