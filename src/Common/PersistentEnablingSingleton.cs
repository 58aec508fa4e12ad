using UnityEngine;

namespace Common
{
	/// <summary>
	/// Keeps the first instance across scene loads and removes duplicate components.
	/// </summary>
	public class PersistentEnablingSingleton<T> : AbstarctEnablingSigleton<T> 
		where T : MonoBehaviour
	{
		protected void Awake() {
			if (!GetInstance().Equals(this))
			{
				// The duplicate's object is not kept across scene loads.
				Destroy(this);
				return;
			}
			DontDestroyOnLoad(gameObject);
		}
	}
}
