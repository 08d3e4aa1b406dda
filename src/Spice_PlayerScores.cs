/*
 * Holds one player's total score and per-color subscores.
 */
using UnityEngine;

[System.Serializable]
public class Spice_PlayerScores
{
	public int playerId;//拥有者id
	public int score;//总分
	public int score1,score2,score3;//几色比较结算时,分色的分数
}
