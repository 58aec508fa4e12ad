/*
 * Switches the visible screen among character screens, the main screen, the shop and an error
 * screen. Every Enable method first calls DisableAll, so only the chosen group stays active (for a
 * character, its object as well). The error screen keeps an optional callback that
 * OnErrorScreenTap runs instead of returning to the main screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Common
{
    public class LayerManager : AbstarctEnablingSigleton<LayerManager>
    {
        public List<CharScreen> CharGroups;
        public Transform MainScrenGroup;
        public Transform ShopGroup;
        public Transform ErrorGroup;

        private Action onErrorScreenTapCallback;

        void Start()
        {
            EnableMainScreen();
        }

        public void DisableAll()
        {
            foreach (CharScreen screen in CharGroups)
            {
                screen.UiGroup.gameObject.SetActive(false);
                screen.Character.gameObject.SetActive(false);
            }
            MainScrenGroup.gameObject.SetActive(false);
            ShopGroup.gameObject.SetActive(false);
            ErrorGroup.gameObject.SetActive(false);
        }

        public void EnableCharGroup(GameObject character)
        {
            DisableAll();
            character.gameObject.SetActive(true);
            // First throws if no CharScreen lists this character; by then DisableAll has already
            // hidden everything.
            CharGroups.First(screen => screen.Character.Equals(character)).UiGroup.gameObject.SetActive(true);
        }

        public void EnableShop()
        {
            DisableAll();
            ShopGroup.gameObject.SetActive(true);
        }

        public void EnableMainScreen()
        {
            DisableAll();
            MainScrenGroup.gameObject.SetActive(true);
        }

        public void ShowErrorScreen(string optionalText = null, Action onTap = null)
        {
            DisableAll();
            onErrorScreenTapCallback = null;
            // The group is activated before the text lookup because GetComponentInChildren skips
            // inactive objects by default. A null optionalText leaves the previous message in
            // place.
            ErrorGroup.gameObject.SetActive(true);
            
            if (optionalText != null)
            {
                ErrorGroup.GetComponentInChildren<Text>().text = optionalText;
            }

            onErrorScreenTapCallback = onTap;
        }

        public void OnErrorScreenTap()
        {
            // With no callback, a tap returns to the main screen. With one, only the callback
            // runs, and the error screen stays up unless the callback changes the layer.
            if (onErrorScreenTapCallback == null)
            {
                EnableMainScreen();
                return;
            }
            onErrorScreenTapCallback();
        }

        [Serializable]
        public class CharScreen
        {
            public Transform UiGroup;
            public GameObject Character;
        }
    }
}
