using System;
using UnityEngine;
using UnityEngine.UI;

namespace CatanIsland
{
    /// <summary>
    /// A pop-up panel of the game: hidden until the game shows it, it lists its content as Text
    /// lines and its choices as buttons (child objects named Btn_..., Res_1, Card_0 ...).
    /// </summary>
    public class CatanViewControl : MonoBehaviour
    {
        public static readonly string[] ResourceNames = { "", "wood", "brick", "sheep", "rice", "stone" };

        void Awake()
        {
            gameObject.SetActive(false);
        }

        public void CloseView()
        {
            gameObject.SetActive(false);
        }

        protected void Clear()
        {
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(false);
                Destroy(child.gameObject);
            }
        }

        protected Text AddLine(string name, string text)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(transform, false);
            Text label = go.AddComponent<Text>();
            label.text = text;
            return label;
        }

        protected void AddButton(string name, string text, Action onClick)
        {
            AddLine(name, text).gameObject.AddComponent<Button>().onClick.AddListener(() => onClick());
        }
    }
}
