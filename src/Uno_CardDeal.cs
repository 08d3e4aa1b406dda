/*
 * Holds one card of the deal animation: its object, whether it is in use, and how far the local
 * player's deal has got.
 */
using UnityEngine;

public class Uno_CardDeal {
    public GameObject       gameObj;        // 发牌动画牌对应的game object
    public bool             bUsed;          // 发牌动画牌是否启用
    public int              nCurCount;      // 自己发到第几张牌了，不包含自己发的第一张牌
}
