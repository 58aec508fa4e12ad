/*
 * Gives each subclass type one cached instance, found at run time. GetInstance returns the cache
 * while it is enabled and otherwise searches the scene again. OnDisable drops the cache, so the
 * next call searches anew.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Common {
    /// <summary>
    /// Singleton имплементация, работающая с Scene переходами. Экземпляр ищется среди включённых
    /// компонентов сцены через GameObject.FindObjectsOfType.
    /// </summary>
    public abstract class AbstarctEnablingSigleton<T> : MonoBehaviour where T : MonoBehaviour {
        private static T _instance;

        public static T GetInstance() {
            if (_instance != null && _instance.enabled) {
                return _instance;
            }

            // Only active objects are searched and disabled components are filtered out; anything
            // other than exactly one enabled match throws.
            T[] foundInstances = FindObjectsOfType<T>();
            var enabledInstances = foundInstances.Where(obj => obj.enabled).ToList();
            int num = enabledInstances.Count;
            if (num > 1) {
                throw new InvalidOperationException(
                    $"Found {num} objects of type {typeof(T).Name}. Should be only one.");
            }

            if (num == 0) {
                throw new InvalidOperationException($"Could not find object of singleton {typeof(T).Name}");
            }

            _instance = enabledInstances.First();
            return _instance;
        }

        private void OnDisable() {
            if (this.Equals(_instance)) {
                _instance = null;
            }
        }

        public static bool IsPresent() {
            // A cached instance counts even while disabled; without one, any active object of type
            // T counts, enabled or not.
            if (_instance != null) {
                return true;
            }

            return FindObjectsOfType<T>().Length > 0;
        }
    }
}
