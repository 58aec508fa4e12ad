/*
 * Saves and restores game progress. Best ratings go to PlayerPrefs under a key built from the game
 * type. Character stats, inventory contents and the last money-gain time are copied into small
 * serializable snapshot classes and written with BinaryFormatter to files in a data folder under
 * Application.persistentDataPath. Loading goes through SaveDataBinder, which refuses any type
 * outside a fixed list. A missing file comes back as null, so each load method can fall back to
 * defaults. The stored time is XORed with a key taken from the graphics device and decoded the
 * same way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using CharScreen;
using UnityEngine;

namespace Common
{
    public static class PersistenceManager
    {
        private static string _dataFolder = "/data/";
        private static string DataFolder
        {
            // Ends with a slash, so file names are appended directly, giving for example
            // <CharName>_stat.dat or _inventory.dat.
            get { return Application.persistentDataPath + _dataFolder; }
        }
        private const string StatFile = "stat.dat";
        private const string InventoryFile = "inventory.dat";
        private const string TimeFile = "info.dat";

        public static void SaveRating(RatingGameType gameType, int rating)
        {
            int currentRating = GetCurrentRating(gameType);
            // Only a higher score is kept: with 120 stored, 100 is ignored and 150 is written.
            // Since an absent rating reads as 0, a first rating of 0 is not stored.
            if (currentRating >= rating) return;
            // Concatenating the enum gives its name, so each game type has its own key.
            PlayerPrefs.SetInt(gameType + "_RATING_SCORE", rating);
            PlayerPrefs.Save();
        }

        public static int GetCurrentRating(RatingGameType gameType)
        {
            return PlayerPrefs.GetInt(gameType + "_RATING_SCORE", 0);
        }

        public static void SaveCharStats(CharStats charStats)
        {
            string destination = DataFolder + charStats.CharName + "_" + StatFile;
            CharStatInfo charStatInfo = CharStatInfo.FromCharStats(charStats);
            SaveToFile(destination, charStatInfo);
        }

        public static void LoadCharStats(CharStats charStats)
        {
            string destination = DataFolder + charStats.CharName + "_" + StatFile;
            CharStatInfo charStatInfo = LoadFromFile<CharStatInfo>(destination);
            // When there is no file, the stats are left exactly as they were.
            if (charStatInfo == null)
            {
                Debug.Log("Stat file not found. Using default.");
                return;
            }
            charStats.Energy = charStatInfo.Energy;
            charStats.Expirience = charStatInfo.Exp;
        }

        public static void SaveInventory(Inventory inventory)
        {
            InventoryInfo inventoryInfo = InventoryInfo.FromInventory(inventory);
            string destination = DataFolder + "_" + InventoryFile;
            SaveToFile(destination, inventoryInfo);
        }

        public static bool LoadInventory(Inventory inventory)
        {
            string destination = DataFolder + "_" + InventoryFile;
            InventoryInfo inventoryInfo = LoadFromFile<InventoryInfo>(destination);
            // Returns false only when no file exists; an existing file with no items still returns
            // true.
            if (inventoryInfo == null)
            {
                Debug.Log("Inventory file not found. Using default.");
                return false;
            }
            foreach (InventoryInfo.ItemInfo itemInfo in inventoryInfo.Items)
            {
                // A saved Id listed twice makes LoadItem throw.
                inventory.LoadItem(itemInfo.Id, itemInfo.Quantity);
            }
            return true;
        }

        public static void SaveTime(long time)
        {
            TimeInfo timeInfo = TimeInfo.FromTime(time);
            string destination = DataFolder + "_" + TimeFile;
            SaveToFile(destination, timeInfo);
        }

        public static long LoadLastTimeGained()
        {
            string destination = DataFolder + "_" + TimeFile;
            TimeInfo timeInfo = LoadFromFile<TimeInfo>(destination);
            if (timeInfo == null)
            {
                // A missing file gives 0 directly, without XOR decoding.
                return 0;
            }
            return timeInfo.GetTime();
        }

        private static void SaveToFile(string destination, object obj)
        {
            FileStream file;
            if (File.Exists(destination))
                file  = File.OpenWrite(destination);
            else
            {
                // The data folder may not exist on the first save, so it is created before the
                // file.
                DirectoryInfo dir = new FileInfo(destination).Directory;
                if (dir != null)
                {
                    dir.Create();
                }
                file = File.Create(destination);
            }
            BinaryFormatter bf = new BinaryFormatter();
            
            bf.Serialize(file, obj);
            file.Close();
        }

        private static T LoadFromFile<T>(string destination)
        {
            FileStream file;
            if (File.Exists(destination))
                file = File.OpenRead(destination);
            else
            {
                // For the snapshot classes this is null, which the callers check.
                return default(T);
            }
                

            BinaryFormatter bf = new BinaryFormatter(); 
            bf.Binder = new SaveDataBinder();
            T data;
            // The file is closed even when deserialization throws, for example when the binder
            // rejects a type; the exception still reaches the caller.
            try
            {
                data = (T)bf.Deserialize(file);
            }
            finally
            {
                file.Close();
            }

            return data;
        }

        private static long GetKey()
        {
            // Combines the graphics device id and vendor id into the key TimeInfo uses, so the key
            // can differ between devices.
            int deviceId = SystemInfo.graphicsDeviceID;
            return deviceId << 32 + SystemInfo.graphicsDeviceVendorID;
        }

        private sealed class SaveDataBinder : SerializationBinder
        {
            /// <summary>
            /// Every type that appears in a saved object graph must be listed here, including the
            /// list and array types behind InventoryInfo.Items. A new saved field of another type
            /// needs an entry here, or loading it fails.
            /// </summary>
            private static readonly HashSet<Type> AllowedTypes = new HashSet<Type>
            {
                typeof(CharStatInfo),
                typeof(InventoryInfo),
                typeof(InventoryInfo.ItemInfo),
                typeof(InventoryInfo.ItemInfo[]),
                typeof(List<InventoryInfo.ItemInfo>),
                typeof(TimeInfo)
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                // Names that cannot be resolved and types that are not listed both throw
                // SerializationException, which LoadFromFile passes up.
                if (type == null || !AllowedTypes.Contains(type))
                {
                    throw new SerializationException("Unexpected type in save file: " + typeName);
                }
                return type;
            }
        }

        [Serializable]
        class CharStatInfo
        {
            /// <summary>
            /// BinaryFormatter stores field names with the data, so renaming these affects reading
            /// existing files.
            /// </summary>
            public readonly int Exp;
            public readonly int Energy;

            private CharStatInfo(int exp, int energy)
            {
                Exp = exp;
                Energy = energy;
            }

            public static CharStatInfo FromCharStats(CharStats charStats)
            {
                return new CharStatInfo(charStats.Expirience, charStats.Energy);
            }
        }

        [Serializable]
        class InventoryInfo
        {
            [Serializable]
            public class ItemInfo
            {
                public readonly int Id;
                public readonly int Quantity;

                public ItemInfo(int id, int quantity)
                {
                    Id = id;
                    Quantity = quantity;
                }
            }
            public readonly List<ItemInfo> Items = new List<ItemInfo>();

            private InventoryInfo()
            {
            }

            public static InventoryInfo FromInventory(Inventory inventory)
            {
                InventoryInfo info = new InventoryInfo();
                List<Item> instaces = inventory.GetItemInstaces();
                foreach (Item item in instaces)
                {
                    // One entry per held instance, recording its Id and current quantity.
                    info.Items.Add(new ItemInfo(item.Id, item.GetQuantity()));
                }
                return info;
            }
        }

        [Serializable]
        class TimeInfo
        {
            public readonly long LastMoneyGainTime;

            private TimeInfo(long lastMoneyGainTime)
            {
                LastMoneyGainTime = lastMoneyGainTime;
            }

            public static TimeInfo FromTime(long ts)
            {
                // XOR with the same key twice restores the value. For 10 and key 3, 10 ^ 3 = 9 is
                // stored and 9 ^ 3 = 10 is read back, as long as GetKey returns the same key.
                return new TimeInfo(ts ^ GetKey());
            }

            public long GetTime()
            {
                return LastMoneyGainTime ^ GetKey();
            }
        }
    }
}
