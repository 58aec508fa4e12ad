/*
 * Shows one gallery entry at a time: the current index picks an entry whose name, title and text
 * fill the labels and whose prefab is instantiated under CharParent. Next, Prev and setCharIndex
 * change the index and redraw, and the prev/next buttons are enabled only while a move that way is
 * possible.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace Gallery {
    public class GalleryManager : MonoBehaviour {
        [Serializable]
        public class GalleryEntry {
            public string Name;
            public string Tittle;
            public Transform Prefab;

            [TextArea]
            public string Text;
        }

        public GalleryEntry[] Entries;
        public Text NameText;
        public Text TittleText;
        public Transform CharParent;
        public Text MainText;
        public Button prevButton;
        public Button nextButton;
        private int _currentIndex = 0;


        /// <summary>
        /// Entries must be non-empty, since ShowChar indexes it directly.
        /// </summary>
        private void Start() {
            ShowChar();
        }

        private void ShowChar() {
            var entry = Entries[_currentIndex];
            NameText.text = entry.Name;
            TittleText.text = entry.Tittle;
            MainText.text = entry.Text;
            // Destroy is deferred to the end of the frame, so children stay in place and the index
            // loop visits every old prefab.
            for (var i = 0; i < CharParent.childCount; i++) {
                Destroy(CharParent.GetChild(i).gameObject);
            }

            Instantiate(entry.Prefab, CharParent);
            setButtons();
        }

        public void Next() {
            // Out-of-range moves are silently ignored, unlike setCharIndex, which throws.
            if (_currentIndex < Entries.Length - 1) {
                _currentIndex++;
                ShowChar();
            }
        }

        public void Prev() {
            if (_currentIndex > 0) {
                _currentIndex--;
                ShowChar();
            }
        }

        private void setButtons() {
            prevButton.interactable = _currentIndex > 0;
            nextButton.interactable = _currentIndex < Entries.Length - 1;
        }

        public void setCharIndex(int index) {
            if (index < 0 || index >= Entries.Length) {
                throw new InvalidOperationException("Wrong index:" + index);
            }

            _currentIndex = index;
            ShowChar();
        }
    }
}
