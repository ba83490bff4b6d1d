/*
 * Extension helpers: the squared distance between points, and a path's summed segment length,
 * optionally extended to a transform.
 */
using System;
using System.Linq;
using UnityEngine;
using Pathfinding;
using Random = UnityEngine.Random;

public static class AdditionalFunctionality {
        
	public static float SqrDistanceTo(this Vector3 from, Vector3 to){
		return (to - from).sqrMagnitude;
	}
	public static float Length(this Path p, Transform finalPoint = null) {
		var cPath = p.vectorPath;
		var Length = 0f;
		// Fewer than two points give zero, even when a final point is passed.
		if(cPath.Count < 2) return 0f;
		for(int i = 0; i < cPath.Count-1; i++)
			Length += Mathf.Sqrt(cPath[i].SqrDistanceTo(cPath[i+1]));
		if(finalPoint != null)
			Length += Mathf.Sqrt(cPath[cPath.Count - 1].SqrDistanceTo(finalPoint.position));
		return Length;
	}

}
