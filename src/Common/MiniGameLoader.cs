/*
 * Starts mini-game scenes by game type, spending one point of the character's energy per start. On
 * the first Start, the serialized Char2SceneMapping array is copied into a static dictionary.
 * LoadGame then looks up the normal or super scene there, and RestartGame replays the values held
 * by MiniGameInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CharScreen;
using UnityEngine.SceneManagement;

namespace Common
{
    public class MiniGameLoader : AbstarctEnablingSigleton<MiniGameLoader>
    {
        private static readonly Dictionary<RatingGameType, CharNameSceneMapping> Mapping = new Dictionary<RatingGameType, CharNameSceneMapping>(); 

        [Serializable]
        public class CharNameSceneMapping
        {
            public RatingGameType gameType;
            public string Scene;
            public string SuperScene;
        }

        public CharNameSceneMapping[] Char2SceneMapping;

        void Start()
        {
            // The dictionary is static and outlives this object, so a later loader skips refilling
            // it. A game type listed twice in the array makes Add throw.
            if (Mapping.Count > 0) return;

            foreach (CharNameSceneMapping mapping in Char2SceneMapping)
            {
                Mapping.Add(mapping.gameType, mapping);
            }
        }

        public void LoadGame(RatingGameType gameType, bool isSuper)
        {
            if (!Mapping.ContainsKey(gameType))
            {
                throw new ArgumentException("There is no mini game assosiated with game type " + gameType);
            }

            CharStats stats = CharStats.GetForChar(gameType);

            if (stats.Energy <= 0)
            {
                throw new InvalidOperationException(
                    "Cannot load game for game type " + gameType + " because char has no energy");
            }
            
            // Energy is spent before the scene loads. With energy 1 it becomes 0 and the game
            // starts; with energy 0 the check above throws.
            stats.Energy--;

            string sceneName = Mapping[gameType].Scene;

            if (isSuper)
            {
                sceneName = Mapping[gameType].SuperScene;
            }
            SceneManager.LoadScene(sceneName);
        }

        public void RestartGame()
        {
            MiniGameInfo miniGame = MiniGameInfo.GetInstance();
            LoadGame(miniGame.RatingGameType, miniGame.IsSuper);
        }

        public void LoadMainScreen()
        {
            SceneManager.LoadScene("MechnicsScene");
        }
    }
}
