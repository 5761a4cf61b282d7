/*
 * Lazy singleton: Instance returns the component set in Awake, otherwise finds one in the scene,
 * otherwise creates a new GameObject carrying it.
 */
using UnityEngine;

public class UIGridParticles : MonoBehaviour
{
	public static UIGridParticles mInstance;

	public static UIGridParticles Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType(typeof(UIGridParticles)) as UIGridParticles;
				if (mInstance == null)
				{
					mInstance = new GameObject("UIGridParticles").AddComponent<UIGridParticles>();
				}
			}
			return mInstance;
		}
	}

	void Awake()
	{
		mInstance = this;
	}
}
