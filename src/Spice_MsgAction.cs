/*
 * Numbers each kind of player action as an integer from 0 to 4.
 */
using UnityEngine;

public class Spice_MsgAction
{	
	//操作类型
	public const int ACTION_DISCARD_TRADER_CARD = 0;//丢弃商队牌
	public const int ACTION_PICK_TRADER_CARD = 1;//拿取商队牌
	public const int ACTION_RECYCLE_TRADER_CARD = 2;//回收商队牌
	public const int ACTION_PICK_SCORE_CARD = 3;//拿取产地牌
	public const int ACTION_SEND_BACK_SPICE = 4;//还香料
}
