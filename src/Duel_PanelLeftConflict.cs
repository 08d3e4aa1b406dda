/*
 * Drives the military track: a row of fire slots named "Image-9" to "Image9", a moving
 * "ImageFlag", and coin icons under "LoseGold". PlayWarFireAnimation starts a coroutine that lifts
 * the track into the centre and scales it up. The coroutine then steps the flag one slot at a time
 * between the clamped start and end, toggling each passed slot's sprite. If coins are lost it
 * starts a second coroutine that flies coin icons and deducts gold from the other player. Finally
 * it returns the track and raises `eventAnimFinish`. RefreshPanel instead sets the track instantly
 * from an indicator value.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Duel_PanelLeftConflict : MonoBehaviour
{
    public delegate void EventAnimFinish();
    /// <summary>
    /// Raised once at the very end of each movement animation, after the track is back in place, so
    /// listeners can resume play.
    /// </summary>
    public EventAnimFinish eventAnimFinish;
    public AudioSource conflictMoveAudio;


    /// <summary>
    /// Clamp range for both animation ends, matching the outermost fire slot children.
    /// </summary>
    private const int max_pos = 9;
    private const int min_pos = -9;

    #region  entity
    [SerializeField]
    private Sprite fireLight;
    [SerializeField]
    private Sprite fireNormal;
    public GameObject objectAll = null;
    public Transform transLeftContent = null;
    public Transform transCenterContent = null;

    #endregion

    /// <summary>
    /// 火焰移动动画
    /// </summary>
    /// <param name="startPosition"></param>
    /// <param name="endPosition"></param>
    public void PlayWarFireAnimation(int startPosition, int endPosition, int[] losedGold, int playerId)
    {
        // Each call starts an independent coroutine; nothing stops overlapping calls from
        // animating the same objects.
        StartCoroutine(MoveWarFireAnimation(startPosition, endPosition, losedGold, playerId));
    }

    /// <summary>
    /// 刷新失去的金币显示
    /// </summary>
    /// <param name="losedGold"></param>
    private IEnumerator UpdateLosedGoldIcon(int playerId, int[] losedGold)
    {
        // The player passed in is the one whose opponent loses gold. When that player is the
        // opponent, the self coin icons fly to the self avatar, and vice versa.
        bool isSelf = Duel_Game.Instance().GetSelfPlayerInfo().playerId == playerId;
        Transform cvs = GameObject.Find("Canvas").transform;
        Transform transformLosedGold = objectAll.transform.Find("LoseGold");

        // 更新金币头像
        if (!isSelf)
        {
            Vector3 endPosition = cvs.Find("PanelPlayerSelfInfo/BtnMenu/PlayerInfo/ImageAvatar").transform.position;
            for (int i = 0; i < losedGold.Length; i++)
            {
                if (i > 0 && losedGold[0] != 0)
                {
                    yield return new WaitForSeconds(0.5f);
                }
                if (losedGold[i] != 0)
                {
                    // Only values 2 and 5 have icons; any other non-zero value moves nothing but
                    // still counts toward the deducted total.
                    if (losedGold[i] == 2)
                    {
                        Image imageSelfLosedTwo = transformLosedGold.Find("ImageSelfLosedTwo").GetComponent<Image>();
                        imageSelfLosedTwo.transform.DOMove(endPosition, 0.5f).OnComplete(() =>
                            {
                                // The icon is hidden after landing; RefreshPanel is what turns it
                                // back on.
                                imageSelfLosedTwo.gameObject.SetActive(false);
                            }
                        );
                    }
                    else if (losedGold[i] == 5)
                    {
                        Image imageSelfLosedFive = transformLosedGold.Find("ImageSelfLosedFive").GetComponent<Image>();
                        imageSelfLosedFive.transform.DOMove(endPosition, 0.5f).OnComplete(() =>
                            {
                                imageSelfLosedFive.gameObject.SetActive(false);
                            }
                        );
                    }
                }
            }
        }
        else
        {
            Vector3 endPosition = cvs.Find("PanelPlayerOpponentInfo/BtnMenu/PlayerInfo/ImageAvatar").transform.position;
            for (int i = 0; i < losedGold.Length; i++)
            {
                if (i > 0 && losedGold[0] != 0)
                {
                    yield return new WaitForSeconds(0.5f);
                }

                if (losedGold[i] != 0)
                {
                    if (losedGold[i] == 2)
                    {
                        Image imageOppoLosedTwo = transformLosedGold.Find("ImageOppoLosedTwo").GetComponent<Image>();
                        imageOppoLosedTwo.transform.DOMove(endPosition, 0.5f).OnComplete(() =>
                            {
                                imageOppoLosedTwo.gameObject.SetActive(false);
                            }
                        );
                    }
                    else if (losedGold[i] == 5)
                    {
                        Image imageOppoLosedFive = transformLosedGold.Find("ImageOppoLosedFive").GetComponent<Image>();
                        imageOppoLosedFive.transform.DOMove(endPosition, 0.5f).OnComplete(() =>
                            {
                                imageOppoLosedFive.gameObject.SetActive(false);
                            }
                        );
                    }
                }
            }
        }
        // Sums all entries and waits half a second per positive entry before deducting, e.g. {2,5}
        // deducts 7 after one second.
        int gold = 0;
        for (int i = 0; i < losedGold.Length; i++)
        {
            gold += losedGold[i];
            if (losedGold[i] > 0)
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
        UpdatePlayerGold(playerId, gold);
    }

    /// <summary>
    /// 更新对手金币的显示
    /// </summary>
    /// <param name="playerId"></param>
    /// <param name="losedGold"></param>
    private void UpdatePlayerGold(int playerId, int losedGold)
    {
        // Gold is taken from the opponent of the given player, not from that player.
        Duel_PlayerInfo playerInfo = Duel_Game.Instance().GetOppoPlayerInfoById(playerId);
        Duel_PanelPlayerInfo panelPlayerInfo = Duel_Game.Instance().GetOppoPanelPlayerInfoById(playerId);
        panelPlayerInfo.PlayGoldAndScoreAnim(-losedGold, 0);
        // Gold never goes below zero, e.g. 4 gold losing 5 leaves 0. The first animation call
        // still shows the full -5 change.
        playerInfo.rGold -= losedGold;
        if (playerInfo.rGold < 0)
        {
            playerInfo.rGold = 0;
        }

        panelPlayerInfo.PlayGoldAndScoreAnim(playerInfo);
        panelPlayerInfo.Refresh_ResPanel(playerInfo);
        panelPlayerInfo.SaveOldGoldAndScore(playerInfo);
    }

    /// <summary>
    /// 动画控制协程
    /// </summary>
    /// <param name="startPosition"></param>
    /// <param name="endPosition"></param>
    /// <returns></returns>
    private IEnumerator MoveWarFireAnimation(int startPosition, int endPosition, int[] losedGold, int playerId)
    {
        // Each slot step takes one second, or half a second in Replay.
        float move_time = 1f;

        if (Duel_Game.runMode == RunMode.Replay)
        {
            move_time = 0.5f;
        }

        // The starting position is saved so the track can be moved back after the steps. It slides
        // only horizontally to this panel's x, and the tween starts before reparenting to the
        // centre container.
        Vector3 stratPos = objectAll.transform.position;
        Vector3 endPos = new Vector3(transform.position.x, objectAll.transform.position.y, objectAll.transform.position.z);
        objectAll.transform.DOMove(endPos, move_time);
        objectAll.transform.DOScale(new Vector3(1.6f, 1.6f, 1.6f), move_time);
        transCenterContent.gameObject.SetActive(true);
        objectAll.transform.SetParent(transCenterContent);
        yield return new WaitForSeconds(move_time);

        // Positions outside -9..9 are clamped so that only existing slot children are looked up.
        if (startPosition <= min_pos)
        {
            startPosition = min_pos;
        }
        else if (startPosition >= max_pos)
        {
            startPosition = max_pos;
        }

        if (endPosition <= min_pos)
        {
            endPosition = min_pos;
        }
        else if (endPosition >= max_pos)
        {
            endPosition = max_pos;
        }
        Image imageFlag = objectAll.transform.Find("ImageFlag").GetComponent<Image>();

        // Equal start and end skip both branches, so the flag does not move.
        if (startPosition < endPosition)
        {
            // 如果起始位置不为0则需要同时直播2个火焰
            if (startPosition < 0)
            {
                // The start slot's sprite is reset first: moving upward, a negative start becomes
                // normal and a positive start lit. Slot 0 is never changed.
                objectAll.transform.Find("Image" + startPosition).GetComponent<Image>().sprite = fireNormal;
            }
            else if (startPosition > 0)
            {
                objectAll.transform.Find("Image" + startPosition).GetComponent<Image>().sprite = fireLight;
            }
            // Each step moves the flag to the next slot over the full step time, plays the move
            // sound halfway, then toggles that slot's sprite, e.g. start 1 to end 3 toggles slots
            // 2 and 3.
            for (int i = startPosition + 1; i <= endPosition; i++)
            {
                Image imageFire = objectAll.transform.Find("Image" + i).GetComponent<Image>();
                imageFlag.transform.DOMove(imageFire.transform.position, move_time);
                yield return new WaitForSeconds(move_time / 2);
                Duel_AudioManager.Instance.PlaySelfAudioSourceOneShot(conflictMoveAudio);
                yield return new WaitForSeconds(move_time / 2);
                if (i != 0)
                {
                    imageFire.sprite = imageFire.sprite == fireNormal ? fireLight : fireNormal;
                }
            }
        }
        else if (startPosition > endPosition)
        {
            // Mirror of the upward case: moving downward, a negative start is lit and a positive
            // start is reset to normal.
            if (startPosition < 0)
            {
                objectAll.transform.Find("Image" + startPosition).GetComponent<Image>().sprite = fireLight;
            }
            else if (startPosition > 0)
            {
                objectAll.transform.Find("Image" + startPosition).GetComponent<Image>().sprite = fireNormal;
            }

            for (int i = startPosition - 1; i >= endPosition; i--)
            {
                Image imageFire = objectAll.transform.Find("Image" + i).GetComponent<Image>();
                imageFlag.transform.DOMove(imageFire.transform.position, move_time);
                yield return new WaitForSeconds(move_time / 2);
                Duel_AudioManager.Instance.PlaySelfAudioSourceOneShot(conflictMoveAudio);
                yield return new WaitForSeconds(move_time / 2);
                if (i != 0)
                {
                    imageFire.sprite = imageFire.sprite == fireNormal ? fireLight : fireNormal;
                }
            }

        }
        // The coin coroutine runs on its own, and this coroutine waits only one second for it
        // before moving the track back.
        if (losedGold != null && losedGold.Length > 0)
        {
            int goldnum = 0;
            for (int k = 0; k < losedGold.Length; k++)
            {
                goldnum += losedGold[k];
            }
            if (goldnum > 0)
            {
                StartCoroutine(UpdateLosedGoldIcon(playerId, losedGold));
                yield return new WaitForSeconds(1f);
            }
        }

        // The track returns to its saved position and scale, then goes back under the left
        // container; the finish event fires only after that move time has passed.
        objectAll.transform.DOMove(stratPos, move_time);
        objectAll.transform.DOScale(new Vector3(1, 1, 1), move_time);
        transCenterContent.gameObject.SetActive(false);
        objectAll.transform.SetParent(transLeftContent);
        yield return new WaitForSeconds(move_time);
        OnAnimFinish();
    }

    /// <summary>
    /// 重置矛盾线面板
    /// </summary>
    public void RefreshPanel(int conflictIndicator)
    {
        // All four coin icons are first shown, then hidden again below according to each player's
        // punishment array.
        Transform transformLosedGold = objectAll.transform.Find("LoseGold");

        // 显示金币头像
        transformLosedGold.Find("ImageSelfLosedFive").gameObject.SetActive(true);
        transformLosedGold.Find("ImageSelfLosedTwo").gameObject.SetActive(true);
        transformLosedGold.Find("ImageOppoLosedFive").gameObject.SetActive(true);
        transformLosedGold.Find("ImageOppoLosedTwo").gameObject.SetActive(true);

        // Only slots from 1 up to a positive indicator, or from -1 down to a negative one, are
        // lit; the others keep their current sprite. A zero indicator resets all 18 non-zero slots
        // to normal.
        if (conflictIndicator > 0)
        {
            for (int a = 1; a <= conflictIndicator; a++)
            {
                Image imageFire = objectAll.transform.Find("Image" + a).GetComponent<Image>();
                imageFire.sprite = fireLight;
            }
        }
        else if (conflictIndicator < 0)
        {
            for (int a = -1; a >= conflictIndicator; a--)
            {
                Image imageFire = objectAll.transform.Find("Image" + a).GetComponent<Image>();
                imageFire.sprite = fireLight;
            }
        }
        else
        {
            for (int i = 1; i <= 9; i++)
            {
                Image imageFire = objectAll.transform.Find("Image" + i).GetComponent<Image>();
                imageFire.sprite = fireNormal;
            }
            for (int j = -1; j >= -9; j--)
            {
                Image imageFire = objectAll.transform.Find("Image" + j).GetComponent<Image>();
                imageFire.sprite = fireNormal;
            }
        }
        // 收集被动保留的金币军事惩罚
        Duel_PlayerInfo old_selfPlayerInfo = Duel_Game.Instance().GetSelfPlayerInfo();
        Duel_PlayerInfo old_opponentPlayerInfo = Duel_Game.Instance().GetOppoPlayerInfo();
        // A zero in punishment slot 1 hides the 2-coin icon and a zero in slot 2 hides both.
        if (old_selfPlayerInfo != null && old_selfPlayerInfo.militaryGoldPunishment.Length > 2)
        {
            if (old_selfPlayerInfo.militaryGoldPunishment[1] == 0)
            {
                transformLosedGold.Find("ImageSelfLosedTwo").gameObject.SetActive(false);
            }
            if (old_selfPlayerInfo.militaryGoldPunishment[2] == 0)
            {
                transformLosedGold.Find("ImageSelfLosedFive").gameObject.SetActive(false);
                transformLosedGold.Find("ImageSelfLosedTwo").gameObject.SetActive(false);
            }
        }
        if (old_opponentPlayerInfo != null && old_opponentPlayerInfo.militaryGoldPunishment.Length > 2)
        {
            if (old_opponentPlayerInfo.militaryGoldPunishment[1] == 0)
            {
                transformLosedGold.Find("ImageOppoLosedTwo").gameObject.SetActive(false);
            }
            if (old_opponentPlayerInfo.militaryGoldPunishment[2] == 0)
            {

                transformLosedGold.Find("ImageOppoLosedFive").gameObject.SetActive(false);
                transformLosedGold.Find("ImageOppoLosedTwo").gameObject.SetActive(false);
            }
        }

        Image imageFlag = objectAll.transform.Find("ImageFlag").GetComponent<Image>();
        // Unlike the animation, this lookup is not clamped, so the indicator must name an existing
        // slot child, including "Image0" for zero.
        Image imageFireAt = objectAll.transform.Find("Image" + conflictIndicator).GetComponent<Image>();
        imageFlag.transform.position = imageFireAt.transform.position;
    }
    public void OnAnimFinish()
    {
        // Does nothing when no listener is attached.
        eventAnimFinish?.Invoke();
    }
}
