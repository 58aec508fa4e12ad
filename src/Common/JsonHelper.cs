/*
 * Converts arrays to and from JSON with Unity's JsonUtility by wrapping them in an object whose
 * single field is Items, so the text has the form {"Items":[...]} and FromJson expects that same
 * shape.
 */
using UnityEngine;

namespace Common
{
    public static class JsonHelper
    {
        public static T[] FromJson<T>(string json)
        {
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
            return wrapper.Items;
        }
 
        public static string ToJson<T>(T[] array)
        {
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.Items = array;
            return JsonUtility.ToJson(wrapper);
        }
 
        [System.Serializable]
        private class Wrapper<T>
        {
            public T[] Items;
        }
    }
}
