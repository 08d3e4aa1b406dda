using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Santorini
{
    /// <summary>
    /// A builder, players[playerIndex] in the order the builders lie in the scene: whose it is (bean), whether it is the
    /// local player's, the desk it stands on (playerChooseIndex, -1 before setup), its height and whether it can move. A
    /// click, while its collider is on, calls clickCallBack. It shows itself as a Text line.
    /// </summary>
    public class PlayerControl : MonoBehaviour, IPointerClickHandler
    {
        public Action<PlayerControl> clickCallBack;
        public bool isMe;
        public PlayerState state = PlayerState.Idle;
        public int playerChooseIndex = -1;
        public bool canMove = true;
        public PlayerBean bean = new PlayerBean();
        public int playerIndex;
        public Animator animator;

        void Awake()
        {
            playerIndex = transform.GetSiblingIndex();
        }

        void Update()
        {
            Text text = GetComponent<Text>();
            if (text == null)
                text = gameObject.AddComponent<Text>();
            text.text = "builder of " + bean.userid + (isMe ? " (mine)" : "") + ", " + state + (playerChooseIndex >= 0 ? " on desk " + playerChooseIndex : "");
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (clickCallBack != null && GetComponent<BoxCollider>().enabled)
                clickCallBack(this);
        }
    }
}
