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
				// Destroy takes effect later, so DontDestroyOnLoad still runs on the duplicate's
				// object.
				Destroy(this);
			}
			DontDestroyOnLoad(gameObject);
		}
	}
}
