using UnityEngine;
using UnityEngine.UI;

namespace CatanIsland
{
    /// <summary>
    /// A die: it rolls until it is stopped on a face, which it shows.
    /// </summary>
    public class CatanIalandDice : MonoBehaviour
    {
        public bool isRocking;
        public int face;

        public void StartRock()
        {
            isRocking = true;
            ShowFace("rolling");
        }

        public void Stop(int face)
        {
            isRocking = false;
            this.face = face;
            ShowFace("" + face);
        }

        void ShowFace(string text)
        {
            Text label = GetComponent<Text>();
            if (label == null)
            {
                label = gameObject.AddComponent<Text>();
            }
            label.text = text;
        }
    }
}
