/*
 * Lazily finds the scene's object of type T for Instance, logging the type and returning null when
 * none exists.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T instance;
	public static T Instance
	{
		get
		{
            if( instance == null)
			{
				instance = (T) FindObjectOfType(typeof(T));
				if (instance == null)
				{
					Debug.LogError(typeof(T));
				}
			}
			return instance;
		}
	}
}
