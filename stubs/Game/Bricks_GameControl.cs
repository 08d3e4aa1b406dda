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

    public class GameSettingControl
    {
        static GameSettingControl instance;

        public GameMode mode;
        public string title;
        public int playerNum;
        public int timeout;

        public static GameSettingControl Instance()
        {
            if (instance == null)
                instance = new GameSettingControl();
            return instance;
        }
    }
}
