/*
 * Spaces the bar's slots evenly along x so that all maxCount steps together cover the distance
 * between the two templates. For example, templates 4 units apart with 8 slots give a step of 0.5.
 */
using UnityEngine;

public class ProgressTimer : ProgressBar
{
	private Vector2 protoDV = Vector2.zero;

	protected override Vector3 getDV()
	{
		if(protoOn == null || protoOff == null)
		{
			return dv;
		}

		if(protoDV == Vector2.zero)
		{
			protoDV = protoOff.transform.localPosition - protoOn.transform.localPosition;
		}

		if(maxCount <= 0)
		{
			return dv;
		}

		return Vector3.right * protoDV.magnitude / maxCount;
	}
}
