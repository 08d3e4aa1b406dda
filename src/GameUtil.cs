/*
 * Holds fixed per-game settings as compile-time constants: a display name per game, an orientation
 * flag per scene, and the texts and per-instance fields used for sharing and screenshots. Callers
 * read the constants by class name.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Each constant is inlined where it is used, so callers pick up a changed name only after
/// recompiling.
/// </summary>
public class GameChineseName
{
    public const string Carcassonne = "卡卡城";
    public const string Manila = "马尼拉";
    public const string Stones = "宝石商人";
    public const string Bricks = "花砖新语";
    public const string CatanIsland = "坎探岛";

    public const string BearsPark = "熊熊家园";
    public const string MrJack = "杰克先生";
    public const string Duel = "长安对决";
    public const string Dominion = "领地";
    public const string Art = "拍卖艺术";
    public const string Avalon = "阿瓦隆";
    public const string Santorini = "圣坛封神传";
    public const string LoveLetter = "情书";
    public const string MillionsOfDollars = "百万生辰纲";
    public const string Citadels = "富饶之地";
    public const string Uno = "游诺牌";
    public const string Gizmos = "武学发明";
    public const string SpiceRoad = "香料物语";

}

/// <summary>
/// Flags are named after the games above plus Login and Hall; what true selects is decided by the
/// code that reads them.
/// </summary>
public class GameSceneScreenOrientation
{
    public const bool Login = true;
    public const bool Hall = true;
    public const bool Carcassonne = true;
    public const bool Manila = true;
    public const bool Stones = false;
    public const bool Bricks = true;
    public const bool CatanIsland = false;

    public const bool BearsPark = false;
    public const bool MrJack = false;
    public const bool Duel = true;
    public const bool Dominion = false;
    public const bool Art = false;
    public const bool Santorini = false;
    public const bool Gizmos = false;
}

public class ShareInfo {
    public const string shareTitle = "经典桌游在线玩";
    public const string shareText = "点击网页链接下载，快来与我一决高下！";
    public const string screenshotText = "经典在线对战桌游";
    public const string screenshotQRText = "立刻扫码下载与我一决高下";

    /// <summary>
    /// Unlike the shared const texts, these fields belong to each instance and start null.
    /// </summary>
    public string shareUrl;
    public string shareImagePath;
    public string screenshotTitle;
    public string screenshotQR;
}
