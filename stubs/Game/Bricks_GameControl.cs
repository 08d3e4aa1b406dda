// Stand-in for Bricks' game client, which is not in the first commit: not the real game. It shows and records what the network layer hands it.
using System.Collections.Generic;
using UnityEngine;

namespace Bricks
{
    public class GameControl : MonoBehaviour
    {
        public List<string> received = new List<string>();   // each call, in order

        public void ReceiveMessage(string message) { Show("ReceiveMessage " + message); }
        public void RefreshOnlineGamePlayers() { Show("RefreshOnlineGamePlayers"); }
        public void PlaySendGift(ReceiveGiftData d) { Show("PlaySendGift " + d.userid + " " + d.targetuserid + " " + d.giftid); }
        public void PlayBricksGiftAnim(ReceiveGiftData d) { Show("PlayBricksGiftAnim " + d.userid + " " + d.targetuserid + " " + d.giftid); }

        void Show(string call)
        {
            received.Add(call);
            Debug.Log("Bricks.GameControl." + call);
        }
    }

    // Bricks' name for the settings of the game about to load: the one GameSettingControl, which ResetBeforeLoadBricks fills.
    public class GameSettingControl : global::GameSettingControl
    {
    }
}
