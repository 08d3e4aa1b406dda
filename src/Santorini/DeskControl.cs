using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Santorini
{
    /// <summary>
    /// One desk of the 5x5 board, desk[deskIndex] counted row by row as the desks lie on the board: its building, whether a
    /// builder stands on it, whether it may be chosen now, and its neighbours (the up to 8 desks around it). A click, while
    /// its collider is on, calls clickCallBack. It shows itself as a Text line.
    /// </summary>
    public class DeskControl : MonoBehaviour, IPointerClickHandler
    {
        public const int BoardSize = 5;

        public Action<DeskControl> clickCallBack;
        public DeskBean bean = new DeskBean();
        public bool hasRole;
        public bool canPut;
        public int deskIndex;
        public List<int> neighborResult = new List<int>();

        void Awake()
        {
            deskIndex = transform.GetSiblingIndex();
            int row = deskIndex / BoardSize;
            int column = deskIndex % BoardSize;
            neighborResult = new List<int>();
            for (int r = row - 1; r <= row + 1; r++)
            {
                for (int c = column - 1; c <= column + 1; c++)
                {
                    if ((r != row || c != column) && r >= 0 && r < BoardSize && c >= 0 && c < BoardSize)
                        neighborResult.Add(r * BoardSize + c);
                }
            }
        }

        void Update()
        {
            Text text = GetComponent<Text>();
            if (text == null)
                text = gameObject.AddComponent<Text>();
            text.text = "floor " + bean.floor + (bean.iscap ? " cap" : "") + (hasRole ? " builder" : "") + (canPut ? " (can put)" : "");
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (clickCallBack != null && GetComponent<BoxCollider>().enabled)
                clickCallBack(this);
        }
    }
}
