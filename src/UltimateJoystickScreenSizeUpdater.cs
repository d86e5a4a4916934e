/*
 * On a size change of this UI element, waits until the end of the current frame, then asks every
 * active UltimateJoystick in the scene to recompute its positioning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UltimateJoystickScreenSizeUpdater : UIBehaviour
{
	protected override void OnRectTransformDimensionsChange ()
	{
		StartCoroutine("YieldPositioning");
	}
	
	IEnumerator YieldPositioning()
	{
		yield return new WaitForEndOfFrame();
		
		UltimateJoystick[] allJoysticks = FindObjectsOfType(typeof(UltimateJoystick)) as UltimateJoystick[];
		for (int i = 0; i < allJoysticks.Length; i++)
		{
			allJoysticks[i].UpdatePositioning();
		}
	}
}
