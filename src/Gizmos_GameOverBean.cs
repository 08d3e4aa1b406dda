/*
 * Extends the base game-over data with a list of player records.
 */
using System.Collections.Generic;

public class Gizmos_GameOverBean : AlvaraBaseGameOverBean
{
    public List<Gizmos_PlayerBean> players;
}
