/*
 * Provides a coroutine that waits a delay in real seconds, unaffected by Time.timeScale.
 */
using UnityEngine;
using System.Collections;

public static class CoroutineUtilities {

	public static IEnumerator WaitForRealTime(float delay)
	{
		while(true)
		{
			float pauseEndTime = Time.realtimeSinceStartup + delay;
			while (Time.realtimeSinceStartup < pauseEndTime)
			{
				yield return 0;
			}
			break;
		}
	}
}
