/*
 * Ends a Stones turn and settles its results: it clears a player's pending selection, sends the
 * local player's choice to the room, charges stones for a bought card and checks afterwards for
 * nobles, cities, skill cards and the end of the game. PlayerPayBackStones charges a card one
 * stone at a time through PayStone, which lowers the player's count, adds the stone to a bank pile
 * and animates it there. The judge methods use the PlayerMatched helpers; when the local player
 * must pick among several, ChooseNoble or ChooseCity opens a picker whose clicks reach ClickNoble.
 * Shared fields such as actionBean, oneReach, index_turn, state and unableCardIndex link these
 * steps, and needShowEastCard switches board indices and how gold is settled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Stones
{
    public partial class StonesGame : AlvaraGameControl
    {
        /// <summary>
        /// Undoes the selection held in the player's actionBean and returns the tween from addCard
        /// when a clicked card goes back to the board, or null when none does. A kept wanted card
        /// only loses its isWanted flag, while an unwanted clicked card object is destroyed. The
        /// chosen gold stone and every clicked stone are destroyed, the index resets to -1 and the
        /// award and free-pick flags are cleared. In Online mode the complete message is invoked at
        /// once, and in History mode after one second.
        /// </summary>
        private Sequence ClearChoose(GameObject thePlayer)
        {
            var player_actionBean = thePlayer.GetComponent<Player>().actionBean;
            Sequence returnTween = null;
            if (player_actionBean.card_click != null)
            {
                if (needShowEastCard)
                {
                    // Only indices below this bound (18 in the east layout, 12 otherwise) are put
                    // back with addCard; higher indices get no tween.
                    if (player_actionBean.index_click < 18)
                    {
                        returnTween = addCard(player_actionBean.index_click);
                        // For the local player, a card put back during a free pick is added to
                        // unableCardIndex, so the same slot is recorded as unavailable until
                        // PostSelfChoose resets the list.
                        if (thePlayer == me && isFreePickCard)
                        {
                            unableCardIndex.Add(player_actionBean.index_click);
                        }
                    }
                }
                else
                {
                    if (player_actionBean.index_click < 12)
                    {
                        returnTween = addCard(player_actionBean.index_click);
                        // In the HonourExPand version the local player's returned card is recorded
                        // the same way, free pick or not.
                        if (GameRuleSetting.instance().stoneVersion == StoneGameVersion.HonourExPand && thePlayer == me)
                        {
                            unableCardIndex.Add(player_actionBean.index_click);
                        }
                    }
                }
                if (player_actionBean.isWanted)
                {
                    player_actionBean.isWanted = false;
                }
                else
                {
                    Destroy(player_actionBean.card_click);
                }
                player_actionBean.card_click = null;
            }

            if (player_actionBean.stone_gold != null)
            {
                Destroy(player_actionBean.stone_gold);
                player_actionBean.stone_gold = null;
            }

            // The stones are destroyed first and the list is emptied afterwards, because removing
            // from a list while a foreach runs over it throws.
            foreach (var stone in player_actionBean.stones_click)
            {
                Destroy(stone);
            }

            player_actionBean.stones_click.RemoveRange(0, player_actionBean.stones_click.Count);
            player_actionBean.index_click = -1;
            view_choosePasteCard.SetActive(false);
            // Only a positive paste colour is reset to -1, so a value of 0 stays as it is.
            if (player_actionBean.pasteColor > 0)
            {
                player_actionBean.pasteColor = -1;
            }

            isAwardRound = false;
            isFreePickCard = false;
            view_choosePasteCard.SetActive(false);
            if (GameRuleSetting.instance().mode == GameMode.Online)
            {
                InvokeCompleteMessage(0f);
            }
            else if (GameRuleSetting.instance().mode == GameMode.History)
            {
                InvokeCompleteMessage(1f);
            }

            return returnTween;
        }

        /// <summary>
        /// Moves play to the next seat and wraps at the player count in gameRule.num: with 4
        /// players, index 3 becomes 4 and then 0. startTurn runs half a second later through
        /// Invoke.
        /// </summary>
        private void nextTurn()
        {
            index_turn++;
            if (index_turn == GameRuleSetting.instance().gameRule.num)
            {
                index_turn = 0;
            }

            Invoke("startTurn", 0.5f);
        }

        /// <summary>
        /// Sends the local choice to the room as a Stone package and then marks the actionBean as
        /// posted. The body takes one of three shapes, tested in order: a wanted card, a picked
        /// card, or otherwise a count of the clicked stones per colour. state becomes Wait before
        /// the message is sent, and unableCardIndex starts empty again afterwards.
        /// </summary>
        private void PostSelfChoose(GameObject thePlayer)
        {
            var playerActionbean = thePlayer.GetComponent<Player>().actionBean;
            state = GameState.Wait;
            var request = new Dictionary<string, object>();
            request.Add("code", (int) GamePackageCode.Stone);
            request.Add("fromserver", false);
            if (playerActionbean.isWanted)
            {
                var card = playerActionbean.card_click.GetComponent<Card>();
                var gold = 0;
                // The Unity object test is true only while a gold stone is attached and not
                // destroyed; gold is then sent as 1.
                if (playerActionbean.stone_gold)
                {
                    gold = 1;
                }

                var chooseAction = (int) StoneChooseAction.WantedCard;
                var choosecardId = playerActionbean.index_click;
                // An index of 100 marks a card from a deck and not from a board slot. The card's
                // level is sent as cardid, and any special, fnum or rcolor above zero selects the
                // special deck action.
                if (playerActionbean.index_click == 100)
                {
                    chooseAction = (int) StoneChooseAction.WantedCardDeck;
                    choosecardId = card.bean.level;
                    if (card.bean.special > 0 || card.bean.fnum > 0 || card.bean.rcolor > 0)
                    {
                        chooseAction = (int) StoneChooseAction.WantedCardDeckSpecial;
                    }
                }

                request.Add("body", JsonMapper.ToJson(new ChooseResult
                {
                    action = chooseAction,
                    userid = thePlayer.GetComponent<Player>().bean.userid,
                    cardid = choosecardId,
                    id = card.bean.id,
                    gold = gold
                }));
            }
            else if (playerActionbean.card_click != null)
            {
                var card = playerActionbean.card_click.GetComponent<Card>();
                // The action code starts as PickCard and the checks below may overwrite it, so the
                // last match wins. An ordered card during an award round is sent as AwardCard, not
                // PasteCard.
                var pickCardCode = (int) StoneChooseAction.PickCard;
                var chooseCardId = playerActionbean.index_click;
                if (card.bean.special == 1 || card.bean.special == 3)
                {
                    pickCardCode = (int) StoneChooseAction.TakeCardForStone;
                }

                if (card.state == CardState.IsOrder)
                {
                    pickCardCode = (int) StoneChooseAction.PasteCard;
                }

                if (isAwardRound)
                {
                    pickCardCode = (int) StoneChooseAction.AwardCard;
                }

                // Slot indices above the board range are shifted before sending, with 100 left
                // unchanged. In the east layout 40 becomes 8, and in the other layout 30 becomes
                // 4.
                if (needShowEastCard)
                {
                    if (chooseCardId != 100 && chooseCardId > 17)
                    {
                        chooseCardId = chooseCardId - 32;
                    }
                }
                else
                {
                    if (chooseCardId != 100 && chooseCardId > 11)
                    {
                        chooseCardId = chooseCardId - 26;
                    }
                }
                var chooseResult = new ChooseResult
                {
                    action = pickCardCode,
                    userid = thePlayer.GetComponent<Player>().bean.userid,
                    id = card.bean.id,
                    cardid = chooseCardId,
                    ccolor = playerActionbean.pasteColor
                };
               
                // The free flag is set only when true, so a normal pick leaves the field at its
                // default.
                if (isFreePickCard)
                {
                    chooseResult.free = true;
                }
                
                request.Add("body", JsonMapper.ToJson(chooseResult));
            }
            else
            {
                var whiteStonesNum = 0;
                var blueStonesNum = 0;
                var greenStonesNum = 0;
                var redStonesNum = 0;
                var brownStonesNum = 0;
                // Each clicked stone is counted by its Stone.index; an index that matches no
                // colour is skipped and adds nothing to the body.
                foreach (var theStone in playerActionbean.stones_click)
                {
                    var stoneOfBean = theStone.GetComponent<Stone>();
                    switch (stoneOfBean.index)
                    {
                        case (int) StoneType.White:
                        {
                            whiteStonesNum += 1;
                            break;
                        }
                        case (int) StoneType.Blue:
                        {
                            blueStonesNum += 1;
                            break;
                        }
                        case (int) StoneType.Green:
                        {
                            greenStonesNum += 1;
                            break;
                        }
                        case (int) StoneType.Red:
                        {
                            redStonesNum += 1;
                            break;
                        }
                        case (int) StoneType.Brown:
                        {
                            brownStonesNum += 1;
                            break;
                        }
                        default:
                        {
                            break;
                        }
                    }
                }

                request.Add("body", JsonMapper.ToJson(new ChooseResult
                {
                    action = (int) StoneChooseAction.PickStone,
                    userid = thePlayer.GetComponent<Player>().bean.userid,
                    white = whiteStonesNum,
                    blue = blueStonesNum,
                    green = greenStonesNum,
                    red = redStonesNum,
                    brown = brownStonesNum
                }));
            }

            NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(request));
            playerActionbean.hasPost = true;
            unableCardIndex = new List<int>();
        }

        /// <summary>
        /// Charges the player for a card, one colour at a time. The amount owed per colour is the
        /// card's cost minus the player's card count in that colour, so a zero or negative result
        /// pays nothing. The player pays with stones of that colour first and covers any shortfall
        /// with gold; DiscountPlus halves that shortfall. In the east layout the gold owed is only
        /// added up here and is settled at the end against gold cards.
        /// </summary>
        private void PlayerPayBackStones(GameObject thePlayer, GameObject theCard)
        {
            var card = theCard.GetComponent<Card>();
            var playerOfBean = thePlayer.GetComponent<Player>();
            var whiteCardNum = playerOfBean.bean.whiteCards.Count;
            var blueCardNum = playerOfBean.bean.blueCards.Count;
            var greenCardNum = playerOfBean.bean.greenCards.Count;
            var redCardNum = playerOfBean.bean.redCards.Count;
            var brownCardNum = playerOfBean.bean.brownCards.Count;
            // Gold stones and gold cards are read before any payment. Gold is only paid inside the
            // colour blocks outside the east layout, so in the east layout these values still
            // match the player's holdings at the final step.
            var goldStonesNum = playerOfBean.bean.stones.gold;
            var goldStonesFromStones = 0;
            var goldCardNum = playerOfBean.bean.goldCards.Count;
            // Example: a card costing 5 white, with 2 white cards owned and 1 white stone held,
            // gives payNum 3. That exceeds the stone, so 1 white is paid and 2 remain to be
            // covered by gold, or 1 with DiscountPlus.
            var payNum = card.bean.white - whiteCardNum;
            if (payNum <= playerOfBean.bean.stones.white)
            {
                for (var i = 0; i < payNum; ++i)
                {
                    PayStone(thePlayer, (int) StoneType.White);
                }
            }
            else
            {
                var remainCost = payNum - playerOfBean.bean.stones.white;
                // The count is copied into i first, because each PayStone call lowers stones.white
                // and a live bound would end the loop early.
                for (int i = playerOfBean.bean.stones.white, l = 0; l < i; ++l)
                {
                    PayStone(thePlayer, (int) StoneType.White);
                }

                // With DiscountPlus the amount to cover with gold is halved, rounding down.
                if (playerOfBean.bean.playerSkillList.Contains((int) PlayerSkill.DiscountPlus))
                {
                    remainCost = (int) Math.Floor(remainCost / 2.0);
                }

                if (needShowEastCard)
                {
                    goldStonesFromStones += remainCost;
                }
                else
                {
                    for (var i = 0; i < remainCost; ++i)
                    {
                        PayStone(thePlayer, (int) StoneType.Gold);
                    }
                }
            }

            // Blue, green, red and brown use the same steps as white: card discount, matching
            // stones first, then a shortfall that may be halved and turns into gold.
            payNum = card.bean.blue - blueCardNum;
            if (payNum <= playerOfBean.bean.stones.blue)
            {
                for (var i = 0; i < payNum; ++i)
                {
                    PayStone(thePlayer, (int) StoneType.Blue);
                }
            }
            else
            {
                var remainCost = payNum - playerOfBean.bean.stones.blue;
                for (int i = playerOfBean.bean.stones.blue, l = 0; l < i; ++l)
                {
                    PayStone(thePlayer, (int) StoneType.Blue);
                }

                if (playerOfBean.bean.playerSkillList.Contains((int) PlayerSkill.DiscountPlus))
                {
                    remainCost = (int) Math.Floor(remainCost / 2.0);
                }

                if (needShowEastCard)
                {
                    goldStonesFromStones += remainCost;
                }
                else
                {
                    for (var i = 0; i < remainCost; ++i)
                    {
                        PayStone(thePlayer, (int) StoneType.Gold);
                    }
                }
            }

            payNum = card.bean.green - greenCardNum;
            if (payNum <= playerOfBean.bean.stones.green)
            {
                for (var i = 0; i < payNum; ++i)
                {
                    PayStone(thePlayer, (int) StoneType.Green);
                }
            }
            else
            {
                var remainCost = payNum - playerOfBean.bean.stones.green;
                for (int i = playerOfBean.bean.stones.green, l = 0; l < i; ++l)
                {
                    PayStone(thePlayer, (int) StoneType.Green);
                }

                if (playerOfBean.bean.playerSkillList.Contains((int) PlayerSkill.DiscountPlus))
                {
                    remainCost = (int) Math.Floor(remainCost / 2.0);
                }

                if (needShowEastCard)
                {
                    goldStonesFromStones += remainCost;
                }
                else
                {
                    for (var i = 0; i < remainCost; ++i)
                    {
                        PayStone(thePlayer, (int) StoneType.Gold);
                    }
                }
            }

            payNum = card.bean.red - redCardNum;
            if (payNum <= playerOfBean.bean.stones.red)
            {
                for (var i = 0; i < payNum; ++i)
                {
                    PayStone(thePlayer, (int) StoneType.Red);
                }
            }
            else
            {
                var remainCost = payNum - playerOfBean.bean.stones.red;
                for (int i = playerOfBean.bean.stones.red, l = 0; l < i; ++l)
                {
                    PayStone(thePlayer, (int) StoneType.Red);
                }

                if (playerOfBean.bean.playerSkillList.Contains((int) PlayerSkill.DiscountPlus))
                {
                    remainCost = (int) Math.Floor(remainCost / 2.0);
                }

                if (needShowEastCard)
                {
                    goldStonesFromStones += remainCost;
                }
                else
                {
                    for (var i = 0; i < remainCost; ++i)
                    {
                        PayStone(thePlayer, (int) StoneType.Gold);
                    }
                }
            }

            payNum = card.bean.brown - brownCardNum;
            if (payNum <= playerOfBean.bean.stones.brown)
            {
                for (var i = 0; i < payNum; ++i)
                {
                    PayStone(thePlayer, (int) StoneType.Brown);
                }
            }
            else
            {
                var remainCost = payNum - playerOfBean.bean.stones.brown;
                for (int i = playerOfBean.bean.stones.brown, l = 0; l < i; ++l)
                {
                    PayStone(thePlayer, (int) StoneType.Brown);
                }

                if (playerOfBean.bean.playerSkillList.Contains((int) PlayerSkill.DiscountPlus))
                {
                    remainCost = (int) Math.Floor(remainCost / 2.0);
                }

                if (needShowEastCard)
                {
                    goldStonesFromStones += remainCost;
                }
                else
                {
                    for (var i = 0; i < remainCost; ++i)
                    {
                        PayStone(thePlayer, (int) StoneType.Gold);
                    }
                }
            }

            // In the east layout the gold owed is settled here against gold cards, each card
            // covering two. With 3 owed and 2 gold cards the amount is odd, so 1 card and 1 gold
            // stone are paid if the player held gold stones at the start and 2 cards if not.
            if (needShowEastCard)
            {
                // removeIndex is the number of gold cards to give up. When the cards cannot cover
                // the whole amount, all of them go.
                var removeIndex = 0;
                // An even amount is covered by cards alone, for example 4 owed with 3 gold cards
                // removes 2 cards.
                if (goldCardNum * 2 > goldStonesFromStones)
                {
                    if (goldStonesFromStones % 2 == 1)
                    {
                        if (goldStonesNum > 0)
                        {
                            removeIndex = (int) Math.Floor((float) goldStonesFromStones / 2);
                            PayStone(thePlayer, (int) StoneType.Gold);
                        }
                        else
                        {
                            removeIndex = (int) Math.Floor((float) goldStonesFromStones / 2 + 1);
                        }
                    }
                    else
                    {
                        removeIndex = goldStonesFromStones / 2;
                    }
                }
                else
                {
                    // When twice the card count is at most the amount owed, all cards are used.
                    // With 5 owed and 2 cards, both cards go and restNum is 1.
                    removeIndex = goldCardNum;
                }

                // restNum is only positive when the cards fall short, and each unit left is paid
                // as a gold stone. When the cards already covered the amount the value is zero or
                // negative and nothing more is paid.
                var restNum = goldStonesFromStones -
                              goldCardNum * 2;
                if (goldCardNum > 0 && goldCardNum >= removeIndex)
                {
                    // The cards are removed from the end of the list: with 3 gold cards and
                    // removeIndex 2, RemoveRange starts at index 1 and removes 2.
                    var startIndex = goldCardNum - removeIndex;
                    playerOfBean.bean.goldCards.RemoveRange(startIndex, removeIndex);
                }

                if (restNum > 0)
                {
                    for (var i = 0; i < restNum; ++i)
                    {
                        PayStone(thePlayer, (int) StoneType.Gold);
                    }
                }
            }
        }

        /// <summary>
        /// Creates one stone object for a stone leaving the player, files it in the bank pile of
        /// its colour and animates it from the player's position to that pile. It lowers the
        /// player's count for that colour, refreshes the pile count and the player's view, and
        /// returns the new stone.
        /// </summary>
        private GameObject PayStone(GameObject thePlayer, int theIndex)
        {
            var stone = Instantiate(Prefab_stone);
            var stoneImage = stone.GetComponent<Image>();
            // The first child is the stone's delete control; it starts hidden on a paid stone.
            var deleteg = stone.transform.GetChild(0).gameObject;
            deleteg.SetActive(false);
            stone.transform.SetParent(stonesLayer.transform, false);
            stone.transform.localPosition = thePlayer.transform.localPosition;
            var stoneOfBean = stone.GetComponent<Stone>();
            stoneOfBean.index = theIndex;
            // A stone with index 20 gets no click callbacks; every other index gets the stone and
            // delete-control callbacks.
            if (theIndex != 20)
            {
                stoneOfBean.clickCallBack = clickStone;
                stone.transform.GetChild(0).GetComponent<DeleteStone>().clickCallBack = clickDeleteStone;
            }

            Transform cardPosition = null;
            // The target slot is looked up by stone index, shifted by 6 in the east layout's card
            // group and unshifted in the normal group.
            if (needShowEastCard)
            {
                cardPosition = cardGroup_east.transform.GetChild(stoneOfBean.index + 6);
            }
            else
            {
                cardPosition = cardGroup.transform.GetChild(stoneOfBean.index);
            }

            var localPosition = cardPosition.localPosition;
            var playerOfBean = thePlayer.GetComponent<Player>();
            // For each known colour the sprite is set, the stone is placed by ChangeStonePosition
            // using the pile's current size, the player's count for that colour drops by one and
            // the stone joins its pile list. An unknown index changes no count or pile but is
            // still placed and animated.
            switch (theIndex)
            {
                case (int) StoneType.White:
                {
                    stoneImage.sprite = whiteStone;
                    localPosition = ChangeStonePosition(localPosition, whiteStones.Count);
                    playerOfBean.bean.stones.white--;
                    whiteStones.Add(stone);
                    if (needShowEastCard)
                    {
                        // The east layout refreshes its count display by CardColor value, the
                        // normal layout by StoneType value.
                        showStonesNum((int) CardColor.White);
                    }
                    else
                    {
                        showStonesNum((int) StoneType.White);
                    }

                    break;
                }
                case (int) StoneType.Blue:
                {
                    stoneImage.sprite = blueStone;
                    localPosition = ChangeStonePosition(localPosition, blueStones.Count);
                    playerOfBean.bean.stones.blue--;
                    blueStones.Add(stone);
                    if (needShowEastCard)
                    {
                        showStonesNum((int) CardColor.Blue);
                    }
                    else
                    {
                        showStonesNum((int) StoneType.Blue);
                    }

                    break;
                }
                case (int) StoneType.Green:
                {
                    stoneImage.sprite = greenStone;
                    localPosition = ChangeStonePosition(localPosition, greenStones.Count);
                    playerOfBean.bean.stones.green--;
                    greenStones.Add(stone);
                    if (needShowEastCard)
                    {
                        showStonesNum((int) CardColor.Green);
                    }
                    else
                    {
                        showStonesNum((int) StoneType.Green);
                    }

                    break;
                }
                case (int) StoneType.Red:
                {
                    stoneImage.sprite = redStone;
                    localPosition = ChangeStonePosition(localPosition, redStones.Count);
                    playerOfBean.bean.stones.red--;
                    redStones.Add(stone);
                    if (needShowEastCard)
                    {
                        showStonesNum((int) CardColor.Red);
                    }
                    else
                    {
                        showStonesNum((int) StoneType.Red);
                    }

                    break;
                }
                case (int) StoneType.Brown:
                {
                    stoneImage.sprite = brownStone;
                    localPosition = ChangeStonePosition(localPosition, brownStones.Count);
                    playerOfBean.bean.stones.brown--;
                    brownStones.Add(stone);
                    if (needShowEastCard)
                    {
                        showStonesNum((int) CardColor.Brown);
                    }
                    else
                    {
                        showStonesNum((int) StoneType.Brown);
                    }

                    break;
                }
                case (int) StoneType.Gold:
                {
                    stoneImage.sprite = yellowStone;
                    localPosition = ChangeStonePosition(localPosition, goldStones.Count);
                    playerOfBean.bean.stones.gold--;
                    goldStones.Add(stone);
                    if (needShowEastCard)
                    {
                        showStonesNum((int) CardColor.Gold);
                    }
                    else
                    {
                        showStonesNum((int) StoneType.Gold);
                    }

                    break;
                }
                default:
                    break;
            }

            // The local player's own stone counter is refreshed only when the payer is that
            // player.
            if (me == thePlayer)
            {
                ShowSelfStonesNum(false);
            }

            var audioPlayer = stone.GetComponent<AlvaraAudioPlayer>();
            audioPlayer.playSound(audioPlayer.sounds[1]);
            // The target is turned from this object's local space into world space, because DOMove
            // works in world coordinates.
            stone.transform.DOMove(transform.TransformPoint(localPosition), AnimationTime);
            RefreshPlayerView(thePlayer);
            return stone;
        }

        /// <summary>
        /// Checks after a purchase whether the player earns a noble or skill card and whether the
        /// game should end, and returns a tween to wait for, or null. Skill cards are only looked
        /// for when showSkills exists. The score check uses 15 or more and sets the shared oneReach
        /// flag; once it is set, each player checked afterwards is also covered.
        /// </summary>
        private Sequence judgeGameResult(GameObject thePlayer)
        {
            var playerScript = thePlayer.GetComponent<Player>();
            var matchedNobles = PlayerMatchedNobles(thePlayer);
            List<int> matchedSkillCardList = null;
            if (showSkills != null)
            {
                matchedSkillCardList = PlayerMatchedSkillCard(thePlayer);
            }

            if (GameRuleSetting.instance().mode == GameMode.Online ||
                GameRuleSetting.instance().mode == GameMode.History)
            {
                if (matchedNobles != null)
                {
                    // In Online and History mode only a single matched noble is received here. The
                    // method returns at once, so skill cards are not checked on that call; with
                    // several matches nothing is received here.
                    if (matchedNobles.Count == 1)
                    {
                        var theNoble = matchedNobles[0];
                        return ReceiveNoble(thePlayer, theNoble, false);
                    }
                }
                else
                {
                    var theScore = playerScript.bean.score;
                    if (theScore >= 15)
                    {
                        oneReach = true;
                    }

                    if (oneReach)
                    {
                        coverPlayer(true, thePlayer);
                    }
                }

                if (matchedSkillCardList != null)
                {
                    // Skill marks are lit before the ids are added to playerSkillList.
                    // lightenplayerSkillMark gives points only for skills the list does not yet
                    // hold, so adding them first would cancel those points.
                    lightenplayerSkillMark(thePlayer, matchedSkillCardList);
                    playerScript.bean.playerSkillList.AddRange(matchedSkillCardList);
                    var theScore = playerScript.bean.score;
                    if (theScore >= 15)
                    {
                        oneReach = true;
                    }

                    if (oneReach)
                    {
                        coverPlayer(true, thePlayer);
                    }
                }
            }
            else
            {
                if (matchedNobles != null)
                {
                    if (matchedNobles.Count > 1)
                    {
                        // With several nobles, another player takes the first match automatically.
                        // The local player instead gets the picker and the method returns null.
                        if (thePlayer != me || GameRuleSetting.instance().mode == GameMode.History)
                        {
                            var sequence = ReceiveNoble(thePlayer, matchedNobles[0], false);
                            sequence.onComplete += () =>
                            {
                                var theScore = playerScript.bean.score;
                                if (theScore >= 15)
                                {
                                    oneReach = true;
                                }

                                if (oneReach)
                                {
                                    coverPlayer(true, thePlayer);
                                    // The game only ends when the current seat is the last in the
                                    // round (gameRule.num - 1), so every player gets the same
                                    // number of turns. InvokeGameOver runs 0.4 seconds later.
                                    if (index_turn == GameRuleSetting.instance().gameRule.num - 1)
                                    {
                                        state = GameState.End;
                                        Invoke("InvokeGameOver", 0.4f);
                                    }
                                }
                            };
                            return sequence;
                        }

                        ChooseNoble(matchedNobles);
                    }
                    else
                    {
                        var sequence = ReceiveNoble(thePlayer, matchedNobles[0], false);
                        sequence.onComplete += () =>
                        {
                            var theScore = playerScript.bean.score;
                            if (theScore >= 15)
                            {
                                oneReach = true;
                            }

                            if (oneReach)
                            {
                                coverPlayer(true, thePlayer);
                                if (index_turn == GameRuleSetting.instance().gameRule.num - 1)
                                {
                                    state = GameState.End;
                                    Invoke("InvokeGameOver", 0.4f);
                                }
                            }
                        };
                        return sequence;
                    }
                }
                else
                {
                    var theScore = playerScript.bean.score;
                    if (theScore >= 15)
                    {
                        oneReach = true;
                    }

                    if (oneReach)
                    {
                        coverPlayer(true, thePlayer);
                        if (index_turn == GameRuleSetting.instance().gameRule.num - 1)
                        {
                            state = GameState.End;
                            Invoke("InvokeGameOver", 0.4f);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Does the same check as judgeGameResult for cities in place of nobles, using
        /// PlayerMatchedCitys and ReceiveCity, and makes no score check of its own. It only acts on
        /// an oneReach flag that is already set, apart from the cases that cover the player right
        /// after a city is received.
        /// </summary>
        private Sequence judgeCityExpandGameResult(GameObject thePlayer)
        {
            var matchedNobles = PlayerMatchedCitys(thePlayer);
            if (GameRuleSetting.instance().mode == GameMode.Online ||
                GameRuleSetting.instance().mode == GameMode.History)
            {
                if (matchedNobles != null)
                {
                    if (matchedNobles.Count == 1)
                    {
                        var theNoble = matchedNobles[0];
                        return ReceiveCity(thePlayer, theNoble, false);
                    }
                }
                else
                {
                    if (oneReach)
                    {
                        coverPlayer(true, thePlayer);
                    }
                }
            }
            else
            {
                if (matchedNobles != null)
                {
                    if (matchedNobles.Count > 1)
                    {
                        // A city taken automatically covers the player when its tween completes,
                        // with no oneReach check, and ends the game when this is the last seat.
                        if (thePlayer != me || GameRuleSetting.instance().mode == GameMode.History)
                        {
                            var sequence = ReceiveCity(thePlayer, matchedNobles[0], false);
                            sequence.onComplete += () =>
                            {
                                coverPlayer(true, thePlayer);
                                if (index_turn == GameRuleSetting.instance().gameRule.num - 1)
                                {
                                    state = GameState.End;
                                    Invoke("InvokeGameOver", 0.4f);
                                }
                            };
                            return sequence;
                        }

                        ChooseCity(matchedNobles);
                    }
                    else
                    {
                        var sequence = ReceiveCity(thePlayer, matchedNobles[0], false);
                        sequence.onComplete += () =>
                        {
                            coverPlayer(true, thePlayer);
                            // After a single city the game-over call also needs state to be End
                            // already, since this branch does not set it.
                            if (index_turn == GameRuleSetting.instance().gameRule.num - 1 && state == GameState.End)
                            {
                                Invoke("InvokeGameOver", 0.4f);
                            }
                        };
                        return sequence;
                    }
                }
                else
                {
                    if (oneReach)
                    {
                        coverPlayer(true, thePlayer);
                        if (index_turn == GameRuleSetting.instance().gameRule.num - 1)
                        {
                            state = GameState.End;
                            Invoke("InvokeGameOver", 0.4f);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the cities the player now qualifies for, or null when there are none, so callers
        /// test for null and not for an empty list. Card counts per colour and the score are
        /// compared with each city's needs. Ids 3 and 4 ask for the score plus at least any cards
        /// of a single colour. Id 6 asks for the score, the green need and any cards of one of the
        /// other four colours. Every other id asks for the score and every colour.
        /// </summary>
        private List<GameObject> PlayerMatchedCitys(GameObject thePlayer)
        {
            var playerOfBean = thePlayer.GetComponent<Player>();
            List<GameObject> matchedNobles = null;
            foreach (var noble in showCitys)
            {
                if (noble != null)
                {
                    var nobleOfBean = noble.GetComponent<CityCard>();

                    var playerOfWhite = playerOfBean.bean.whiteCards.Count;
                    var playerOfBlue = playerOfBean.bean.blueCards.Count;
                    var playerOfGreen = playerOfBean.bean.greenCards.Count;
                    var playerOfRed = playerOfBean.bean.redCards.Count;
                    var playerOfBrown = playerOfBean.bean.brownCards.Count;
                    var playerOfScore = playerOfBean.bean.score;
                    var enoughWhite = playerOfWhite >= nobleOfBean.bean.white;
                    var enoughBlue = playerOfBlue >= nobleOfBean.bean.blue;
                    var enoughGreen = playerOfGreen >= nobleOfBean.bean.green;
                    var enoughRed = playerOfRed >= nobleOfBean.bean.red;
                    var enoughBrown = playerOfBrown >= nobleOfBean.bean.brown;
                    var enoughScore = playerOfScore >= nobleOfBean.bean.score;
                    var needAny = nobleOfBean.bean.any;
                    if (nobleOfBean.bean.id != 3 && nobleOfBean.bean.id != 4 && nobleOfBean.bean.id != 6)
                    {
                        if (enoughScore && enoughWhite && enoughBlue && enoughGreen && enoughRed && enoughBrown)
                        {
                            if (matchedNobles == null)
                            {
                                matchedNobles = new List<GameObject>();
                            }

                            matchedNobles.Add(noble);
                        }
                    }
                    else if (nobleOfBean.bean.id == 3 || nobleOfBean.bean.id == 4)
                    {
                        if (enoughScore)
                        {
                            // The any test is per colour, not a total: with any = 4, holding 3
                            // white and 3 blue does not qualify.
                            if (playerOfWhite >= needAny || playerOfBlue >= needAny || playerOfGreen >= needAny ||
                                playerOfRed >= needAny || playerOfBrown >= needAny)
                            {
                                if (matchedNobles == null)
                                {
                                    matchedNobles = new List<GameObject>();
                                }

                                matchedNobles.Add(noble);
                            }
                        }
                    }
                    else if (nobleOfBean.bean.id == 6)
                    {
                        if (enoughScore && enoughGreen)
                        {
                            if (playerOfWhite >= needAny || playerOfBlue >= needAny || playerOfRed >= needAny ||
                                playerOfBrown >= needAny)
                            {
                                if (matchedNobles == null)
                                {
                                    matchedNobles = new List<GameObject>();
                                }

                                matchedNobles.Add(noble);
                            }
                        }
                    }
                }
            }

            return matchedNobles;
        }

        /// <summary>
        /// Returns the nobles whose colour needs the player's card counts all meet, or null when
        /// none do. Despite their names, the need flags hold whether the player has enough.
        /// </summary>
        private List<GameObject> PlayerMatchedNobles(GameObject thePlayer)
        {
            var playerOfBean = thePlayer.GetComponent<Player>();
            List<GameObject> matchedNobles = null;
            foreach (var noble in showNobles)
            {
                if (noble != null)
                {
                    var nobleOfBean = noble.GetComponent<Noble>();
                    // A noble with a userid of 0 or more belongs to that user and is skipped for
                    // everyone else; a negative userid leaves it open to all.
                    if (nobleOfBean.bean.userid >= 0 && nobleOfBean.bean.userid != playerOfBean.bean.userid)
                    {
                        continue;
                    }

                    var playerOfWhite = playerOfBean.bean.whiteCards.Count;
                    var playerOfBlue = playerOfBean.bean.blueCards.Count;
                    var playerOfGreen = playerOfBean.bean.greenCards.Count;
                    var playerOfRed = playerOfBean.bean.redCards.Count;
                    var playerOfBrown = playerOfBean.bean.brownCards.Count;
                    var needWhite = playerOfWhite >= nobleOfBean.bean.white;
                    var needBlue = playerOfBlue >= nobleOfBean.bean.blue;
                    var needGreen = playerOfGreen >= nobleOfBean.bean.green;
                    var needRed = playerOfRed >= nobleOfBean.bean.red;
                    var needBrown = playerOfBrown >= nobleOfBean.bean.brown;
                    if (needWhite && needBlue && needGreen && needRed && needBrown)
                    {
                        if (matchedNobles == null)
                        {
                            matchedNobles = new List<GameObject>();
                        }

                        matchedNobles.Add(noble);
                    }
                }
            }

            return matchedNobles;
        }

        /// <summary>
        /// Returns the ids of skill cards whose colour needs the player's card counts meet, or
        /// null. DealerReward also needs at least one owned noble. Skills the player already owns
        /// are not left out here; lightenplayerSkillMark makes sure they earn no second reward.
        /// </summary>
        private List<int> PlayerMatchedSkillCard(GameObject thePlayer)
        {
            var playerOfBean = thePlayer.GetComponent<Player>();
            List<int> matchedSkillCardList = null;
            foreach (var skillCard in showSkills)
            {
                if (skillCard != null)
                {
                    var needWhite = playerOfBean.bean.whiteCards.Count >= skillCard.GetComponent<SkillCard>().bean.white;
                    var needBlue = playerOfBean.bean.blueCards.Count >= skillCard.GetComponent<SkillCard>().bean.blue;
                    var needGreen = playerOfBean.bean.greenCards.Count >=
                                    skillCard.GetComponent<SkillCard>().bean.green;
                    var needRed = playerOfBean.bean.redCards.Count >= skillCard.GetComponent<SkillCard>().bean.red;
                    var needBrown = playerOfBean.bean.brownCards.Count >=
                                    skillCard.GetComponent<SkillCard>().bean.brown;
                    switch (skillCard.GetComponent<SkillCard>().bean.id)
                    {
                        case (int) PlayerSkill.DealerReward:
                        {
                            if (needWhite && needBlue && needGreen && needRed && needBrown &&
                                playerOfBean.bean.nobles.Count > 0)
                            {
                                if (matchedSkillCardList == null)
                                {
                                    matchedSkillCardList = new List<int>();
                                }

                                matchedSkillCardList.Add(skillCard.GetComponent<SkillCard>().bean.id);
                            }

                            break;
                        }
                        default:
                        {
                            if (needWhite && needBlue && needGreen && needRed && needBrown)
                            {
                                if (matchedSkillCardList == null)
                                {
                                    matchedSkillCardList = new List<int>();
                                }

                                matchedSkillCardList.Add(skillCard.GetComponent<SkillCard>().bean.id);
                            }

                            break;
                        }
                    }
                }
            }

            return matchedSkillCardList;
        }

        /// <summary>
        /// Removes duplicates from playerSkillList and lights the mark for each newly gained skill
        /// under the player's seat object, child 8. It also adds score: each new skill is worth 1
        /// more if ScorePlus is already owned, DealerReward adds 5, and ScorePlus adds 1 plus 1 for
        /// each skill already owned. Example: with RedStoneExtra and DiscountPlus owned, gaining
        /// ScorePlus adds 3. Gaining DiscountPlus and ScorePlus together from nothing adds only 1,
        /// because the checks look at the list as it was before this call.
        /// </summary>
        private void lightenplayerSkillMark(GameObject thePlayer, List<int> skillCardList)
        {
            var playerOfBean = thePlayer.GetComponent<Player>();
            var set = new HashSet<int>(playerOfBean.bean.playerSkillList);
            playerOfBean.bean.playerSkillList = new List<int>(set);
            // Children 0 to 4 of this seat child hold the marks for the five skills, in the order
            // checked below.
            var trans = players[playerOfBean.bean.seatnum].transform.GetChild(8);
            if (skillCardList.Contains((int) PlayerSkill.RedStoneExtra) &&
                !playerOfBean.bean.playerSkillList.Contains((int) PlayerSkill.RedStoneExtra))
            {
                if (playerOfBean.bean.playerSkillList.Contains((int) PlayerSkill.ScorePlus))
                {
                    playerOfBean.bean.score += 1;
                }

                trans.GetChild(0).GetComponent<Image>().sprite = bg_playerSkill1;
            }

            if (skillCardList.Contains((int) PlayerSkill.StoneExtra) &&
                !playerOfBean.bean.playerSkillList.Contains((int) PlayerSkill.StoneExtra))
            {
                if (playerOfBean.bean.playerSkillList.Contains((int) PlayerSkill.ScorePlus))
                {
                    playerOfBean.bean.score += 1;
                }

                trans.GetChild(1).GetComponent<Image>().sprite = bg_playerSkill2;
            }

            if (skillCardList.Contains((int) PlayerSkill.DiscountPlus) &&
                !playerOfBean.bean.playerSkillList.Contains((int) PlayerSkill.DiscountPlus))
            {
                if (playerOfBean.bean.playerSkillList.Contains((int) PlayerSkill.ScorePlus))
                {
                    playerOfBean.bean.score += 1;
                }

                trans.GetChild(2).GetComponent<Image>().sprite = bg_playerSkill3;
            }

            if (skillCardList.Contains((int) PlayerSkill.DealerReward) &&
                !playerOfBean.bean.playerSkillList.Contains((int) PlayerSkill.DealerReward))
            {
                playerOfBean.bean.score += 5;
                if (playerOfBean.bean.playerSkillList.Contains((int) PlayerSkill.ScorePlus))
                {
                    playerOfBean.bean.score += 1;
                }

                trans.GetChild(3).GetComponent<Image>().sprite = bg_playerSkill4;
            }

            if (skillCardList.Contains((int) PlayerSkill.ScorePlus) &&
                !playerOfBean.bean.playerSkillList.Contains((int) PlayerSkill.ScorePlus))
            {
                playerOfBean.bean.score += 1;
                if (playerOfBean.bean.playerSkillList.Count > 0)
                {
                    playerOfBean.bean.score += playerOfBean.bean.playerSkillList.Count;
                }

                trans.GetChild(4).GetComponent<Image>().sprite = bg_playerSkill5;
            }

            RefreshPlayerView(thePlayer);
        }

        /// <summary>
        /// Opens the noble picker for the local player: state becomes ChooseNoble and the view is
        /// drawn above its siblings. Each noble becomes clickable and is moved into a slot of the
        /// view, scaled up. With two nobles the second goes into slot 2, leaving slot 1 empty. The
        /// list is kept in nobles_choose for ClickNoble.
        /// </summary>
        private void ChooseNoble(List<GameObject> nobles)
        {
            state = GameState.ChooseNoble;
            view_chooseNoble.SetActive(true);
            view_chooseNoble.transform.SetAsLastSibling();
            nobles_choose = nobles;
            for (var i = 0; i < nobles.Count; i++)
            {
                var theNoble = nobles[i];
                var nobleOfBean = theNoble.GetComponent<Noble>();
                nobleOfBean.clickable = true;
                var theindex = i;
                if (nobles.Count == 2 && i == 1)
                {
                    theindex = 2;
                }

                var theChild = view_chooseNoble.transform.GetChild(theindex);
                theNoble.transform.localScale = new Vector3(1.2727273f, 1.2727273f, 1f);
                // The parent is set while keeping the world position, and the next line then puts
                // the noble exactly on its slot.
                theNoble.transform.SetParent(view_chooseNoble.transform, true);
                theNoble.transform.localPosition = theChild.localPosition;
            }
        }

        /// <summary>
        /// Does the same as ChooseNoble for CityCard objects, kept in citys_choose; it uses the
        /// same view and the same ChooseNoble state.
        /// </summary>
        private void ChooseCity(List<GameObject> citys)
        {
            state = GameState.ChooseNoble;
            view_chooseNoble.SetActive(true);
            view_chooseNoble.transform.SetAsLastSibling();
            citys_choose = citys;
            for (var i = 0; i < citys.Count; i++)
            {
                var theNoble = citys[i];
                var nobleOfBean = theNoble.GetComponent<CityCard>();
                nobleOfBean.clickable = true;
                var theindex = i;
                if (citys.Count == 2 && i == 1)
                {
                    theindex = 2;
                }

                var theChild = view_chooseNoble.transform.GetChild(theindex);
                theNoble.transform.localScale = new Vector3(1.2727273f, 1.2727273f, 1f);
                theNoble.transform.SetParent(view_chooseNoble.transform, true);
                theNoble.transform.localPosition = theChild.localPosition;
            }
        }

        /// <summary>
        /// Handles a click on a noble in the picker; it does nothing in History mode or when no
        /// pick is open. A normal pick receives the noble for the local player, closes the picker
        /// and reports the noble's index. An order pick, set by isOrderNoble, uses
        /// ReceiveOrderNoble, sends NobleOrderConfirm and clears the flag. Messages go to the room
        /// only in Online mode.
        /// </summary>
        private void ClickNoble(Noble nobleScript)
        {
            if (GameRuleSetting.instance().mode == GameMode.History)
            {
                return;
            }

            // The action code depends on who holds the noble: ChooseNoble when its userid is the
            // local user's, otherwise NobleOrder. It is only used on the normal pick path.
            var isOrdercode = (int) StoneChooseAction.NobleOrder;
            if (nobleScript.bean.userid == NetManager.Instance().userData.userid)
            {
                isOrdercode = (int) StoneChooseAction.ChooseNoble;
            }

            if (state != GameState.ChooseNoble)
            {
                return;
            }

            if (state == GameState.ChooseNoble && !isOrderNoble)
            {
                // The noble leaves nobles_choose before it is received, so it is no longer among
                // the choices when the picker closes.
                nobles_choose.Remove(nobleScript.gameObject);
                ReceiveNoble(me, nobleScript.gameObject, true);
                FinishChooseNoble();
                var request = new Dictionary<string, object>();
                request.Add("code", (int) GamePackageCode.Stone);
                request.Add("fromserver", false);
                request.Add("body", JsonMapper.ToJson(new ChooseResult
                {
                    action = isOrdercode,
                    userid = NetManager.Instance().userData.userid,
                    cardid = nobleScript.index
                }));
                if (GameRuleSetting.instance().mode == GameMode.Online)
                {
                    NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(request));
                }
            }
            else
            {
                nobles_choose.Remove(nobleScript.gameObject);
                ReceiveOrderNoble(me, nobleScript.gameObject);
                FinishChooseNoble();
                var request = new Dictionary<string, object>();
                request.Add("code", (int) GamePackageCode.Stone);
                request.Add("fromserver", false);
                request.Add("body", JsonMapper.ToJson(new ChooseResult
                {
                    action = (int) StoneChooseAction.NobleOrderConfirm,
                    userid = NetManager.Instance().userData.userid,
                    cardid = nobleScript.index
                }));
                if (GameRuleSetting.instance().mode == GameMode.Online)
                {
                    NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(request));
                }

                isOrderNoble = false;
            }
        }
    }
}
