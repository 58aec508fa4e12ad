/*
 * Connects the game to RatingClient. On Awake it sets the server address and the saved player
 * name, schedules top-rating downloads, and installs the version check that RatingClient runs
 * after each sign-in. Its methods go through RatingClient.GetInstance and start the client's
 * coroutines on this object. While SERVER_FUNC_ON is false, Awake returns at once.
 * UpdateTopRatings, GetTopRatings, GetWinnerCodes and SendQrInfo then return at once with empty
 * results, or OK for QR codes, and SetName only saves the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace Common
{
    public class RatingManager : PersistentEnablingSingleton<RatingManager>
    {
        private static readonly string PlayerNameKey = "PLAYER_NAME";

        private static bool SERVER_FUNC_ON = false;
        
        public string ServerAddress = "https://localhost:8443";
        /// <summary>
        /// Seconds between scheduled UpdateTopRatings calls, read once in Awake.
        /// </summary>
        public float RatingUpdateRate = 600f;

        [TextArea] public string NewVersionText = "Появилась новая версия! Нужно обновиться.";

        private void Awake()
        {
            if (!SERVER_FUNC_ON)
            {
                return;
            }
            
            RatingClient.ServerAddress = ServerAddress;

            // GetString returns an empty string when nothing is saved, and RatingClient.SetName
            // ignores that, so the default name stays.
            string savedPlayerName = PlayerPrefs.GetString(PlayerNameKey);
            if (savedPlayerName != null)
            {
                RatingClient.SetName(savedPlayerName);
            }

            // The first run comes after 0.1 s, then one every RatingUpdateRate seconds. The method
            // is found by name, so renaming UpdateTopRatings breaks this.
            InvokeRepeating("UpdateTopRatings", 0.1f, RatingUpdateRate);

            // A false result makes RatingClient drop the sign-in and refuse new ones for the rest
            // of the run. The name "InvalidName" is still accepted, but GetInstance signs in again
            // on its next call.
            RatingClient.VersionCheckCallback = info =>
            {
                if (!CompareVersions(info.appVersion))
                {
                    if (LayerManager.IsPresent())
                    {
                        LayerManager.GetInstance().ShowErrorScreen(NewVersionText, OpenMarket);
                    }

                    return false;
                }

                if (info.name.Equals("InvalidName"))
                {
                    // FindObjectsOfTypeAll also finds inactive windows, which is why the window is
                    // activated before OnBadName.
                    NameWindow[] windows = Resources.FindObjectsOfTypeAll<NameWindow>();
                    if (windows.Length > 0)
                    {
                        PlayerPrefs.DeleteKey(PlayerNameKey);
                        var nameWindow = windows.First();
                        nameWindow.gameObject.SetActive(true);
                        nameWindow.OnBadName();
                    }
                }

                return true;
            };
        }

        /// <summary>
        /// True when the app version is at least the server's, compared part by part as integers.
        /// 1.3 against 1.2.5 gives true at the second part, and 1.2.0 against 1.2 gives true once
        /// the server's parts run out. A part that is not a number throws in int.Parse.
        /// </summary>
        private bool CompareVersions(string version)
        {
            var currentVersions = Application.version.Split('.').Select(int.Parse).ToList();
            var versions = version.Split('.').Select(int.Parse).ToList();

            for (int i = 0; i < currentVersions.Count; i++)
            {
                if (i >= versions.Count)
                {
                    return true;
                }

                if (currentVersions[i] < versions[i])
                {
                    return false;
                }

                if (currentVersions[i] > versions[i])
                {
                    return true;
                }
            }

            // The server's extra parts, if any, must be zeros: 1.2 against 1.2.1 gives false.
            return versions.Skip(currentVersions.Count).All(v => v == 0);
        }

        /// <summary>
        /// Picks the store link by platform and escapes its non-ASCII characters before opening it.
        /// </summary>
        public void OpenMarket()
        {
            var url = Application.platform == RuntimePlatform.Android
                ? "market://details?id=ru.Torrifen.Priliparty"
                : "itms-apps://itunes.apple.com/us/app/супергерои-веселые-прилипалы/id1436432430";

            Debug.LogError("Opening " + url);
            Application.OpenURL(Uri.EscapeUriString(url));
        }

        /// <summary>
        /// Returns -1 until a sign-in has been accepted.
        /// </summary>
        public long GetRatingUpdateTime()
        {
            return RatingClient.GetInstance(this).GetRatingUpdateTime();
        }

        /// <summary>
        /// The name is saved even when empty, while RatingClient keeps its previous name in that
        /// case. GetInstance may then start a new sign-in.
        /// </summary>
        public void SetName(string playerName)
        {
            PlayerPrefs.SetString(PlayerNameKey, playerName);
            PlayerPrefs.Save();
            RatingClient.SetName(playerName);
            
            if (!SERVER_FUNC_ON)
            {
                return;
            }
            
            RatingClient.GetInstance(this);
        }

        public void UpdateTopRatings()
        {
            if (!SERVER_FUNC_ON)
            {
                return;
            }

            StartCoroutine(RatingClient.GetInstance(this).UpdateTopRatings());
        }

        public List<RatingClient.RatingInfo> GetTopRatings(RatingGameType gameType)
        {
            if (!SERVER_FUNC_ON)
            {
                return new List<RatingClient.RatingInfo>();
            }
            
            var topRatings = RatingClient.GetTopRatings(gameType);
            return topRatings != null ? topRatings.GetRatings() : new List<RatingClient.RatingInfo>();
        }

        public List<string> GetWinnerCodes()
        {
            if (!SERVER_FUNC_ON)
            {
                return new List<string>();
            }
            
            return RatingClient.GetInstance(this).GetWinnerCodes();
        }

        /// <summary>
        /// Runs the coroutine to its end as a nested coroutine and only then reads supplier. The
        /// callback therefore sees the state the coroutine left, such as the groups after
        /// UpdateTopRatings.
        /// </summary>
        public System.Collections.IEnumerator ExecuteAfterCoroutine<T>(System.Collections.IEnumerator enumerator,
            Func<T> supplier, Action<T> callback)
        {
            yield return enumerator;
            callback(supplier());
        }

        public void SendQrInfo(string msg, Action<QrInfoAnswer> callback)
        {
            if (!SERVER_FUNC_ON)
            {
                callback(QrInfoAnswer.OK);
                return;
            }
            StartCoroutine(RatingClient.GetInstance(this).SendQrInfo(msg, callback));
        }
    }
}
