/*
 * Keeps a single copy of this object across scene loads. In Start, any copy that is not the
 * GetInstance result destroys its whole game object.
 */
using UnityEngine;

namespace Common
{
    public class PersistentSceneObjects : AbstarctEnablingSigleton<PersistentSceneObjects>
    {
        // Use this for initialization
        void Start()
        {
            if (AbstarctEnablingSigleton<PersistentSceneObjects>.GetInstance() != this)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
        }
    }
}
