using DG.Tweening;
using UnityEngine;
using Stones;

namespace Stones
{
    /// <summary>
    /// 游戏主控制类
    /// </summary>
    public partial class StonesGame : AlvaraGameControl
    {
    }
}
