/*
 * Static helpers: random bools and signs, a float's sign, 2D facing and direction from Transforms,
 * and shortcuts reading or writing Component positions singly or over lists.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Extensions{

    #region Bool/Quadratic
    public static bool RandomBool()
    {
        return Random.value > 0.5f;
    }

    public static int RandomPlusMinus()
    {
        // Random.value lies in 0..1, so each outcome is about even; above 0.5 gives -1.
        if (Random.value > 0.5f)
        { 
            return -1; 
        }
        return 1;
    }

    public static int OneMinusOneOrZero(this float v)
    {
        if (v > 0){
            return 1;
        }
        else if (v < 0){
            return -1;
        }
        // Exactly zero, and also NaN since both comparisons fail, return 0.
        return 0;
    }
    #endregion

    #region Vector/Vector4
    #region Vector2
    public static void LookAt2D(this Transform sourceObj, Vector2 target, float addAngle = 0.0f)
	{
		// Atan2 gives the angle to the target in degrees, -180 to 180; a target straight above
		// gives 90, turning the local x axis toward it.
		float Angle = Mathf.Atan2(target.y - sourceObj.position.y, target.x - sourceObj.position.x) * Mathf.Rad2Deg;
    	sourceObj.rotation = Quaternion.Euler(0, 0, Angle + addAngle);
	}
    
    public static Vector2 GetDirection2D(this Transform sourceObj, Vector2 toPos)
    {
        // The result points from toPos toward the source; equal positions give a zero vector.
        return ((Vector2)sourceObj.position - toPos).normalized;
    }
    #endregion
    #endregion

    #region Lists
    //this gets the last item in a given list.
    public static T LastItem<T>(this List<T> sourceList, int adj = 0)
    {
        // adj counts back from the end: 0 gives the last item, -1 the one before; an empty list or
        // out-of-range adj throws.
        return sourceList[sourceList.Count - 1 + adj];
    }

    /// <summary>
    /// this can turn a finite list of elements into a collection of their positions.
    /// </summary>
    public static List<Vector3> GetPositions<T>(this List<T> sourceList) where T : Component
    {
        List<Vector3> newList = new List<Vector3>();
        for (int i = 0; i < sourceList.Count; i++ )
        {
            // Positions are world space and keep the list's order; an empty list yields an empty
            // list.
            newList.Add(sourceList[i].transform.position);
        }
        return newList;
    }

    public static List<Vector3> GetLocalPositions<T>(this List<T> sourceList) where T : Component
    {
        List<Vector3> newList = new List<Vector3>();
        for (int i = 0; i < sourceList.Count; i++)
        {
            newList.Add(sourceList[i].transform.localPosition);
        }
        return newList;
    }

    public static Vector3 GetPosition<T>(this T sourceComponent) where T : Component
    {
        return sourceComponent.transform.position;
    }

    public static void SetPosition<T>(this T sourceComponent, Vector3 pos) where T : Component
    {
        sourceComponent.transform.position = pos;
    }

    public static Vector3 GetLocalPosition<T>(this T sourceComponent) where T : Component
    {
        return sourceComponent.transform.localPosition;
    }

    public static void SetLocalPosition<T>(this T sourceComponent, Vector3 pos) where T : Component
    {
        sourceComponent.transform.localPosition = pos;
    }

    /// <summary>
    /// this can turn a finite list of elements into a collection of their positions relative to a given transform.
    /// </summary>
    public static List<Vector3> GetRelativePositions<T>(this List<T> sourceList, Transform relativeTo) where T : Component
    {
        List<Vector3> newList = new List<Vector3>();
        for (int i = 0; i < sourceList.Count; i++)
        {
            // InverseTransformPoint applies relativeTo's position, rotation and scale, so results
            // are in its local space.
            newList.Add(relativeTo.InverseTransformPoint(sourceList[i].transform.position));
        }
        return newList;
    }

    public static Vector3 GetRelativePosition<T>(this T sourceComponent, Transform relativeTo) where T : Component
    {
        return relativeTo.InverseTransformPoint(sourceComponent.transform.position);
    }
    #endregion
}
