/*
 * Keeps one sign-in with the ratings server for the whole process, together with the player's
 * ratings, top lists and winner codes, all in static fields. GetInstance creates a client and
 * starts the Init coroutine. Init posts the player name and an encrypted device id, then stores
 * the user info it gets back. SendRating, LoadUserRatings, UpdateTopRatings and SendQrInfo first
 * wait while a client exists but no user info has arrived, and they give up once Init has cleared
 * the client. Later requests carry Basic auth from SetAuth, and every request accepts the server
 * only when its certificate key matches the stored one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace Common
{
    public class RatingClient
    {
        /// <summary>
        /// Shared client. GetInstance replaces it together with _userInfo, and Init sets it to null
        /// when sign-in fails so that waiting coroutines stop.
        /// </summary>
        private static RatingClient _instance;

        /// <summary>
        /// Result of the last accepted sign-in: null until Init gets an answer, and null again
        /// after a reset. Its updateTime drives the hourly refresh in GetInstance.
        /// </summary>
        private static UserInfo _userInfo;
        /// <summary>
        /// Name sent at sign-in. SetName never stores an empty string, so this default stays until
        /// a non-empty name is given.
        /// </summary>
        private static string userName = "User";

        /// <summary>
        /// One entry per game, rebuilt as a whole by UpdateTopRatings.
        /// </summary>
        private static List<TopRatings> _topRatings = new List<TopRatings>();
        /// <summary>
        /// Seconds of Time.time that a top-ratings download stays fresh; UpdateTopRatings reads it.
        /// </summary>
        private static float RATINGS_CACHE_FREQ = 600f;

        /// <summary>
        /// GetInstance uses this when no callback is passed. Init calls it with the fresh user
        /// info, and a false result ends sign-in for the rest of the process.
        /// </summary>
        public static Func<UserInfo, bool> VersionCheckCallback = null;
        /// <summary>
        /// Set when the callback rejects the user info. It is static and is not cleared in this
        /// class, so every later Init stops early.
        /// </summary>
        private static bool _versionCheckFailed = false;

        private static string[] formats = {"yyyyMMddTHHmm", "yyyyMMddTHHmmss"};

        [Serializable]
        public class UserInfo
        {
            public long id;

            [UsedImplicitly] public string name;

            public string deviceId;

            public Dictionary<RatingGameType, RatingInfo> top;

            public List<RatingInfo> ratings;

            public string appVersion;

            /// <summary>
            /// Init sets this to the local time of sign-in after parsing, and GetInstance compares
            /// it against the current time.
            /// </summary>
            public DateTime updateTime;

            public long nextRatingTime;

            public List<WinnerInfo> winnerInfos;

            public UserInfo(long id, string userName, string deviceId)
            {
                this.id = id;
                this.name = userName;
                this.deviceId = deviceId;
            }
        }

        [Serializable]
        public class WinnerInfo
        {
            public string code;
        }

        [Serializable]
        internal class UserRatingsHolder
        {
            public List<RatingInfo> ratings;

            public UserRatingsHolder()
            {
            }

            public UserRatingsHolder(List<RatingInfo> ratings)
            {
                this.ratings = ratings;
            }
        }

        /// <summary>
        /// Ratings of one game as last downloaded, with the Time.time at which the group was
        /// created.
        /// </summary>
        public class TopRatings
        {
            private readonly RatingGameType _game;

            private readonly float _lastUpdateTime;

            private readonly UserRatingsHolder _ratingsHolder;

            internal TopRatings(RatingGameType game, float lastUpdateTime, UserRatingsHolder ratingsHolder)
            {
                _game = game;
                _lastUpdateTime = lastUpdateTime;
                _ratingsHolder = ratingsHolder;
            }

            public RatingGameType Game
            {
                get { return _game; }
            }

            public float LastUpdateTime
            {
                get { return _lastUpdateTime; }
            }

            private UserRatingsHolder RatingsHolder
            {
                get { return _ratingsHolder; }
            }

            /// <summary>
            /// Returns the held list itself, so UpdateTopRatings can add entries to a group through
            /// this method.
            /// </summary>
            public List<RatingInfo> GetRatings()
            {
                return _ratingsHolder.ratings;
            }
        }

        [Serializable]
        public class RatingInfo
        {
            [UsedImplicitly] public string game;

            [UsedImplicitly] public int rating;

            [UsedImplicitly] public string name;

            public RatingInfo()
            {
            }

            public RatingInfo(string game, int rating, string name)
            {
                this.game = game;
                this.rating = rating;
                this.name = name;
            }

            public RatingInfo(string game, int rating)
            {
                this.game = game;
                this.rating = rating;
            }
        }

        /// <summary>
        /// Fields sent to the server for a scanned code. FromMsg fills them from key=value pairs in
        /// the raw text.
        /// </summary>
        [Serializable]
        private class QrInfo
        {
            public string msg;
            public long time;
            public float sum;
            public long fn;
            public long i;
            public long fp;
            public int n;

            public QrInfo()
            {
            }

            /// <summary>
            /// Each value is taken by a lookbehind regex for its key. A missing key gives an empty
            /// match, Parse then throws FormatException, and SendQrInfo turns that into an Error
            /// answer. For "&amp;s=150.50&amp;fn=9&amp;i=45&amp;fp=678&amp;n=1" the result holds
            /// sum 150.5, fn 9, i 45, fp 678 and n 1, and the whole text is kept in msg.
            /// </summary>
            public static QrInfo FromMsg(string msg)
            {
                var info = new QrInfo();

                var dateString = Regex.Match(msg, @"(?<=(t=))[0-9]*T[0-9]*").Value;
                // The sum keeps its decimal part, which receipts write with a point.
                info.sum = float.Parse(Regex.Match(msg, @"(?<=(&s=))[0-9]*\.?[0-9]*").Value, CultureInfo.InvariantCulture);
                info.fn = long.Parse(Regex.Match(msg, @"(?<=(&fn=))[0-9]*").Value);
                info.i= long.Parse(Regex.Match(msg, @"(?<=(&i=))[0-9]*").Value);
                info.fp = long.Parse(Regex.Match(msg, @"(?<=(&fp=))[0-9]*").Value);
                info.n = int.Parse(Regex.Match(msg, @"(?<=(&n=))[0-9]*").Value);
                info.msg = msg;
                return info;
            }
        }

        /// <summary>
        /// Ignores empty names, so the current name stays. A null name throws at Equals.
        /// </summary>
        public static void SetName(string playerName)
        {
            if (!playerName.Equals(string.Empty))
            {
                userName = playerName;
            }
        }

        public static string GetName()
        {
            return userName;
        }

        /// <summary>
        /// Reads only the cached groups and starts no download. It returns null when the game has
        /// no group yet.
        /// </summary>
        public static TopRatings GetTopRatings(RatingGameType gameType)
        {
            return _topRatings.FirstOrDefault(r => r.Game.Equals(gameType));
        }

        /// <summary>
        /// Gives -1 before sign-in and 0 when the user has no rating for the game, because
        /// FirstOrDefault of an int is 0. Games are matched by the enum name as a string.
        /// </summary>
        public int GetUserRatingForGame(RatingGameType gameType)
        {
            return _userInfo == null
                ? -1
                : _userInfo.ratings.Where(r => r.game.Equals(gameType.ToString())).Select(r => r.rating)
                    .FirstOrDefault();
        }

        public string GetVersion()
        {
            return _userInfo == null ? "none" : _userInfo.appVersion;
        }

        /// <summary>
        /// -1 before sign-in; otherwise the server's nextRatingTime as received.
        /// </summary>
        public long GetRatingUpdateTime()
        {
            return _userInfo == null ? -1 : _userInfo.nextRatingTime;
        }

        /// <summary>
        /// Empty list before sign-in.
        /// </summary>
        public List<string> GetWinnerCodes()
        {
            return _userInfo == null
                ? new List<string>()
                : _userInfo.winnerInfos.Select(info => info.code).ToList();
        }

        /// <summary>
        /// Starts a fresh sign-in in four cases: there is no client, there is no user info, the
        /// server answered with the name "InvalidName", or the info is older than 3600 seconds.
        /// Otherwise it hands back the existing client. A call made while a sign-in is still
        /// pending also finds no user info, so it starts another one. The coroutine runs on the
        /// given MonoBehaviour and stops if that object is deactivated or destroyed.
        /// </summary>
        public static RatingClient GetInstance(MonoBehaviour abonent, Func<UserInfo, bool> onUserInfoReceived = null)
        {
            if (_instance == null || _userInfo == null || _userInfo.name.Equals("InvalidName") ||
                DateTime.Now.Subtract(_userInfo.updateTime).TotalSeconds > 3600)
            {
                // Both fields are cleared before Init starts. Init runs up to its first yield
                // inside StartCoroutine and would return at once if _userInfo were still set.
                _instance = null;
                _userInfo = null;
                var client = new RatingClient();
                if (userName != null)
                {
                    abonent.StartCoroutine(client.Init(onUserInfoReceived ?? VersionCheckCallback));
                }

                _instance = client;
            }

            return _instance;
        }

        public static string ServerAddress = "https://localhost:8443";

        /// <summary>
        /// Derives a key with PasswordDeriveBytes and no salt; keysize 256 / 8 gives 32 bytes. It
        /// then encrypts the UTF-8 text with Rijndael in CBC mode under the constant initVector and
        /// returns Base64. Nothing random goes in, so the same text and key give the same output
        /// every time, and Init sends the same device identifier on each run while the key is kept.
        /// </summary>
        public static string Encrypt(string text, [NotNull] string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            // Create encoder 
            byte[] initVectorBytes = Encoding.UTF8.GetBytes(initVector);
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(text);

            PasswordDeriveBytes password = new PasswordDeriveBytes(key, null);
            byte[] keyBytes = password.GetBytes(keysize / 8);
            RijndaelManaged symmetricKey = new RijndaelManaged();
            symmetricKey.Mode = CipherMode.CBC;
            ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);
            MemoryStream memoryStream = new MemoryStream();

            CryptoStream cryptostream =
                new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

            cryptostream.Write(plainTextBytes, 0, plainTextBytes.Length);
            // Writes the final padded block. Without it, the last partial block would be missing
            // from the stream.
            cryptostream.FlushFinalBlock();
            byte[] cipherTextBytes = memoryStream.ToArray();
            memoryStream.Close();
            cryptostream.Close();
            string cipherText = Convert.ToBase64String(cipherTextBytes);

            return cipherText;
        }


        private const string initVector = "tu89geji340t89u2";
        private const int keysize = 256;

        /// <summary>
        /// PlayerPrefs keys. Changing them loses the stored id and device key on existing installs.
        /// </summary>
        private const string USER_ID_KEY = "USER_ID_KEY";
        private const string DEVICE_ID_KEY = "DEVICE_ID_KEY";

        /// <summary>
        /// PlayerPrefs holds only ints, so the id is stored cast to int.
        /// </summary>
        private void SaveUserId(long userId)
        {
            PlayerPrefs.SetInt(USER_ID_KEY, (int) userId);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// -1 when no id has been saved yet, as on a first run. That value is sent at sign-in.
        /// </summary>
        private long GetUserId()
        {
            return PlayerPrefs.GetInt(USER_ID_KEY, -1);
        }

        /// <summary>
        /// Creates a random GUID on first use and keeps it in PlayerPrefs. It is the key for
        /// Encrypt, so the encrypted device id changes only when the stored value is lost.
        /// </summary>
        private string GetDeviceIdKey()
        {
            string key = PlayerPrefs.GetString(DEVICE_ID_KEY);

            if (string.IsNullOrEmpty(key))
            {
                key = Guid.NewGuid().ToString();
                PlayerPrefs.SetString(DEVICE_ID_KEY, key);
                PlayerPrefs.Save();
            }

            return key;
        }

        /// <summary>
        /// Signs in once. It stops early when there is no name, when user info already exists, or
        /// when an earlier version check failed. The opening wait is a single 0.1 s pause, not a
        /// loop. The callback decides whether the answer is accepted.
        /// </summary>
        public IEnumerator Init(Func<UserInfo, bool> onUserInfoReceived)
        {
            if (_instance != null && _userInfo == null)
            {
                yield return new WaitForSeconds(0.1f);
            }

            if (userName == null)
            {
                yield break;
            }

            if (_userInfo != null)
            {
                yield break;
            }

            if (_versionCheckFailed)
            {
                yield break;
            }

            var deviceIdKey = GetDeviceIdKey();
            long userId = GetUserId();
            // The hardware id is sent only in encrypted form, keyed by this install's GUID.
            var identifier = Encrypt(SystemInfo.deviceUniqueIdentifier, deviceIdKey);
            var json = JsonUtility.ToJson(new UserInfo(userId, userName, identifier));
            UnityWebRequest request = CreateRequestFromJson(json, "auth", "POST");

            yield return request.SendWebRequest();

            try
            {
                if (request.isNetworkError || request.isHttpError)
                {
                    Debug.Log(request.error);
                    // Clearing the client ends the wait loops of the other coroutines, which then
                    // give up.
                    _instance = null;
                }
                else
                {
                    Debug.Log(request.downloadHandler.text);
                    _userInfo = JsonUtility.FromJson<UserInfo>(request.downloadHandler.text);
                    // The local identifier replaces whatever the answer holds, because SetAuth
                    // sends it with every later request.
                    _userInfo.deviceId = identifier;
                    // Starts the 3600-second age that GetInstance checks.
                    _userInfo.updateTime = DateTime.Now;
                    SaveUserId(_userInfo.id);
                    // A false result drops the user info and the client, and blocks all later
                    // sign-ins through _versionCheckFailed.
                    if (!onUserInfoReceived.Invoke(_userInfo))
                    {
                        _userInfo = null;
                        _instance = null;
                        _versionCheckFailed = true;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                // An answer that gives no user info ends the sign-in, as a failed request does, so
                // the coroutines that wait on it stop waiting.
                if (_userInfo == null)
                {
                    _instance = null;
                }
            }
        }

        /// <summary>
        /// Sends the JSON as the raw UTF-8 body with a JSON content type.
        /// </summary>
        private UnityWebRequest CreateRequestFromJson(string json, string path, string method)
        {
            UnityWebRequest request = CreateRequest(path, method);
            var bytes = Encoding.UTF8.GetBytes(json);
            request.uploadHandler = new UploadHandlerRaw(bytes);
            request.SetRequestHeader("Content-Type", "application/json");
            return request;
        }

        /// <summary>
        /// Builds the URL by joining ServerAddress and path with a slash: "user/rating" becomes
        /// ServerAddress + "/user/rating". Every request buffers its answer and checks the server
        /// certificate with CustomCertHandler.
        /// </summary>
        private UnityWebRequest CreateRequest(string path, string method)
        {
            return new UnityWebRequest(ServerAddress + "/" + path, method)
            {
                downloadHandler = new DownloadHandlerBuffer(),
                chunkedTransfer = false,
                certificateHandler = new CustomCertHandler()
            };
        }

        /// <summary>
        /// Waits for sign-in, then PUTs the game name and rating. On success, the server's answer
        /// replaces the cached entry for that game. An error answer or a null result leaves the
        /// cache as it was.
        /// </summary>
        public IEnumerator SendRating(RatingGameType gameType, int rating)
        {
            while (_instance != null && _userInfo == null)
            {
                yield return new WaitForSeconds(0.1f);
            }

            if (_instance == null || _userInfo == null)
            {
                yield break;
            }

            if (_userInfo.ratings.Where(info => info.game.Equals(gameType.ToString())).Any(info => info.rating < rating))
            {
            }
            
            var json = JsonUtility.ToJson(new RatingInfo(gameType.ToString(), rating));

            UnityWebRequest request = CreateRequestFromJson(json, "user/rating", "PUT");
            SetAuth(request, _userInfo);

            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log("Error sending rating request:" + request.responseCode + " body: " +
                          request.downloadHandler.text);
                yield break;
            }

            var downloadHandlerText = request.downloadHandler.text;

            var newRatingInfo = JsonUtility.FromJson<RatingInfo>(downloadHandlerText);
            if (newRatingInfo == null)
            {
                yield break;
            }
            
            // RemoveAll then Add leaves exactly one entry for this game.
            _userInfo.ratings.RemoveAll(r => r.game.Equals(gameType.ToString()));
            _userInfo.ratings.Add(newRatingInfo);
        }

        /// <summary>
        /// Waits for sign-in, then replaces the whole cached ratings list with the server's list.
        /// On an error the old list stays.
        /// </summary>
        public IEnumerator LoadUserRatings()
        {
            while (_instance != null && _userInfo == null)
            {
                yield return new WaitForSeconds(0.1f);
            }

            if (_instance == null)
            {
                yield break;
            }

            UnityWebRequest request = CreateRequest("user/rating", "GET");
            SetAuth(request, _userInfo);

            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log("Error sending rating request:" + request.responseCode + " body: " +
                          request.downloadHandler.text);
                yield break;
            }

            var downloadHandlerText = request.downloadHandler.text;

            var ratingsInfo = JsonUtility.FromJson<UserRatingsHolder>(downloadHandlerText);

            _userInfo.ratings = ratingsInfo.ratings;
        }

        /// <summary>
        /// Downloads the top ratings and regroups them by game. It does nothing while any group is
        /// younger than RATINGS_CACHE_FREQ. With groups built at Time.time 100, a call at 650 stops
        /// (550 &lt; 600), and a call at 701 downloads again.
        /// </summary>
        public IEnumerator UpdateTopRatings()
        {
            while (_instance != null && _userInfo == null)
            {
                yield return new WaitForSeconds(0.1f);
            }

            if (_instance == null)
            {
                yield break;
            }

            if (_topRatings.Any(r => Time.time - r.LastUpdateTime < RATINGS_CACHE_FREQ))
            {
                yield break;
            }

            UnityWebRequest request = CreateRequest("user/rating/top", "GET");
            SetAuth(request, _userInfo);

            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log("Error sending rating request:" + request.responseCode + " body: " +
                          request.downloadHandler.text);
                yield break;
            }

            var downloadHandlerText = request.downloadHandler.text;

            Debug.Log(downloadHandlerText);

            var ratingsInfo = JsonUtility.FromJson<UserRatingsHolder>(downloadHandlerText);

            // The cache is cleared only after a good answer, so a failed download keeps the old
            // groups.
            _topRatings.Clear();
            foreach (var rating in ratingsInfo.ratings)
            {
                // Skips null entries and game names that are not an exact RatingGameType name.
                // Enum.IsDefined with a string compares case-sensitively.
                if (rating == null || !Enum.IsDefined(typeof(RatingGameType), rating.game))
                {
                    continue;
                }

                // The name match is exact, as in the check above. So each game gets one group, and
                // its entries keep the order of the answer.
                var topRatings = _topRatings.Find(t => t.Game.ToString().Equals(rating.game));
                if (topRatings == null)
                {
                    var game = (RatingGameType) Enum.Parse(typeof(RatingGameType), rating.game, true);
                    // The new group is stamped with the current Time.time, which the cache check
                    // above reads.
                    topRatings = new TopRatings(
                        game,
                        Time.time,
                        new UserRatingsHolder(new List<RatingInfo>()));
                    _topRatings.Add(topRatings);
                }

                topRatings.GetRatings().Add(rating);
            }
        }

        /// <summary>
        /// Basic auth from the user id and the encrypted device id. For example, id 42 with device
        /// id "abc" gives "42:abc" and the header "Basic NDI6YWJj".
        /// </summary>
        private static void SetAuth(UnityWebRequest request, UserInfo info)
        {
            var authString = info.id + ":" + info.deviceId;
            var bytes = System.Text.Encoding.UTF8.GetBytes(authString);
            var base64String = System.Convert.ToBase64String(bytes);
            request.SetRequestHeader("Authorization", "Basic " + base64String);
        }

        /// <summary>
        /// Waits for sign-in, parses the scanned text into QrInfo and posts it. The answer text is
        /// searched even after an error code. "result":"OK" gives OK; "result":"Already registered"
        /// gives AlreadyUsed and wins if both appear; anything else gives Error. When sign-in has
        /// failed, the coroutine ends without calling the callback.
        /// </summary>
        public IEnumerator SendQrInfo(string msg, Action<QrInfoAnswer> callback)
        {
            while (_instance != null && _userInfo == null)
            {
                yield return new WaitForSeconds(0.1f);
            }

            if (_instance == null)
            {
                yield break;
            }

            string json;

            try
            {
                json = JsonUtility.ToJson(QrInfo.FromMsg(msg));
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                callback(QrInfoAnswer.Error);
                yield break;
            }

            UnityWebRequest request = CreateRequestFromJson(json, "user/qr", "POST");
            SetAuth(request, _userInfo);

            yield return request.SendWebRequest();

            var responseText = request.downloadHandler.text;

            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log("Error sending rating request:" + request.responseCode + " body: " +
                          responseText);
            }

            var answer = QrInfoAnswer.Error;

            if (responseText.Contains("\"result\":\"OK\""))
            {
                answer = QrInfoAnswer.OK;
            }

            if (responseText.Contains("\"result\":\"Already registered\""))
            {
                answer = QrInfoAnswer.AlreadyUsed;
            }

            callback(answer);
        }

        /// <summary>
        /// Accepts the server's certificate only when its public key, as the hex string that
        /// X509Certificate reports, equals the stored one with letter case ignored.
        /// </summary>
        private class CustomCertHandler : CertificateHandler
        {
            private static string PublicKey =
                "3082010A02820101009BC84D019C1A46A2A9F6143957C47D233EFBF0BAA69D843E73201FC4DFF24E7742ED92AD5541EA77CE1D167CE39631D3AB868E3027A2E4530EF1FC643FE7F2AFA49B09BE48DF0450BFD76527BA0382ECF8F224FE359B026F391DF5A991A97E561525A2E21F551994D408FE9600C3B8270BC529247DAC842CE6021289BDB07D61CA458618E4C9BF81FEF4B5EF94864F0D3EFFECFCABA33F1098482D9A3965C13C9A4C20D384C754CE3159048940CEE01ADCC0C6341810549EA9675549C690850FF0AB112508B23CB99BFEA5BFC3636331BE8088A3C3D935BFB7C030F6AF9D44D39E835CEAA8C936244140FB32E7D4F517E0A61FA9830C6C7CF4BC079E45A0053B0203010001";

            protected override bool ValidateCertificate(byte[] certificateData)
            {
                var certificate = new X509Certificate(certificateData);
                var publicKey = certificate.GetPublicKeyString();
                if (publicKey == null)
                {
                    return false;
                }

                return publicKey.ToLower().Equals(PublicKey.ToLower());
            }
        }
    }
}
