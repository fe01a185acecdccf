/*
 * Counts down a timer each frame after the component is enabled. When the timer runs out it stops
 * the attached particle system and its children, and disables any CFX_Demo_Translate on the same
 * object.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
	public float effectDuration = 2.5f;
	private float remainingDuration;

	void OnEnable()
	{
		// Resetting here means every enable restarts the countdown, so a reused effect stops again
		// after effectDuration seconds.
		remainingDuration = effectDuration;
	}

	void Update()
	{
        // Once the timer reaches zero this block is skipped until the next enable, so Stop runs
        // once per enable. A duration of zero or less never stops the effect.
        if (remainingDuration > 0f)
        {
            remainingDuration -= Time.deltaTime;
            if (remainingDuration <= 0f)
            {
                GetComponent<ParticleSystem>().Stop(true);
                CFX_Demo_Translate tmpDemoTranslateComponent = gameObject.GetComponent<CFX_Demo_Translate>();
                if (tmpDemoTranslateComponent != null)
                {
                    tmpDemoTranslateComponent.enabled = false;
                }
            }
        }
	}
}
