using UnityEngine;

/// Collects the garbage on the frame after the one asked for, once destroyed previews are gone
public class GarbageDay : MonoBehaviour
{
	public static GarbageDay Instance = null;
	
	public int frameToGarbageCollect = -1;
	
	void Awake()
	{
		Instance = this;
	}
	
	void Update()
	{
		if(frameToGarbageCollect != -1 && Time.frameCount > frameToGarbageCollect)
		{
			frameToGarbageCollect = -1;
			System.GC.Collect();
		}
	}
}
