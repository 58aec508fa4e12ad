/*
 * Registers its own OnClick, whose body is empty, with the sibling Button's click event during
 * Awake.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

namespace Shop
{
    public class ShopButton : MonoBehaviour
    {
        public int ItemIndex;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        public  void OnClick()
        {
        }
    }
}
