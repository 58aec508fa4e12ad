/*
 * Plays the assigned audio source once the component starts.
 */
using UnityEngine;

namespace Common
{
    public class SoundManager : MonoBehaviour
    {
        public AudioSource Source;

        private void Start()
        {
            Source.Play();
        }

        private void Update()
        {
        }
    }
}
