/*
 * Extension helpers for Unity types: random picks from lists and arrays, clearing a transform's
 * children, describing an object's place in the hierarchy, and a flat renderer bounding rect. They
 * also cover activation by enum, manual animator updates, component and name lookups that tolerate
 * destroyed objects, and the average of a curve over 0..1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public static class UnityExtensions
{
    public static T GetRandomElement<T>(this List<T> list)
    {
        // Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
        // Count - 1.
        int index = Random.Range(0,list.Count);
        return list[index];
    }
    
    public static T GetRandomElement<T>(this T[] array)
    {
        int index = Random.Range(0, array.Length);
        return array[index];
    }
    
    public static void DestroyAllChildren(this Transform t)
    {
        if (t == null)
        {
            Debug.LogError($"Transform was null. Can't delete children.");
            return;
        }

        // In play mode Destroy only takes effect at the end of the frame, so childCount stays
        // constant and an index loop reaches every child.
        if (Application.isPlaying)
        {
            for(int i = 0; i < t.childCount; i++)
                Object.Destroy(t.GetChild(i).gameObject);
        }
        else
        {
            // DestroyImmediate removes the child at once and shifts the rest down, so index 0 is
            // taken until none remain.
            while (t.childCount > 0)
                Object.DestroyImmediate(t.GetChild(0).gameObject);
        }
    }
    
    public static void GetHierarchyInfo(this Transform t, out string path, out GameObject context)
    {
        if(t == null)
        {
            path = "-null";
            context = null;
            return;
        }
        
        Stack<Transform> stack = new Stack<Transform>();
        GameObject prefabRoot;
        Transform tmp = t;
        // Walks up to the root; after the loop prefabRoot holds the topmost GameObject.
        do
        {
            stack.Push(tmp);
            prefabRoot = tmp.gameObject;
            tmp = tmp.parent;
        } while (tmp != null);

        string p = "";
        // Pops the root first, so a Hand under Arm under Root in scene Level yields
        // "Root/Arm/Hand(Level)".
        while (stack.Count > 0)
        {
            var aktT = stack.Pop();
            p += aktT.name;
            if (stack.Count != 0)
                p += "/";
        }
        
        string scene = t.gameObject.scene.name;
        context = t.gameObject;
        // An object outside any loaded scene, such as a prefab asset, has no scene name; it is
        // labelled "Prefab" and the root becomes the context.
        if (string.IsNullOrEmpty(scene))
        {
            scene = "Prefab";
            context = prefabRoot;
        }

        path = p + "(" + scene + ")";
    }

    // From https://answers.unity.com/questions/132628/how-to-calculate-the-total-bounding-box-for-an-obj.html
    // This function finds a flat bounding box around all the renderers in the game object passed in.
    public static Rect CalcRendererRect(this GameObject obj, Predicate<Renderer> rendererPredicate = null)
    {
        // Only x and y of each renderer's world bounds are used. If no renderer passes the
        // predicate, the infinities go into Rect.MinMaxRect unchanged.
        Vector2 outMin = new Vector2(Mathf.Infinity, Mathf.Infinity);
        Vector2 outMax = new Vector2(Mathf.NegativeInfinity, Mathf.NegativeInfinity);
        
        Renderer[] ren = obj.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < ren.Length; ++i)
        {
            if(rendererPredicate != null && rendererPredicate.Invoke(ren[i]) == false)
                continue;
            Bounds b = ren[i].bounds;
            Vector3 min = b.min;
            Vector3 max = b.max;
            if (min.x < outMin.x)
                outMin.x = min.x;
            if (min.y < outMin.y)
                outMin.y = min.y;
            if (max.x > outMax.x)
                outMax.x = max.x;
            if (max.y > outMax.y)
                outMax.y = max.y;
        }
        return Rect.MinMaxRect(outMin.x, outMin.y, outMax.x, outMax.y);
    }

    public static void SetActive(this GameObject go, EGameObjectActivation activation)
    {
        if (!go)
        {
            Debug.LogError("Given GameObject was null. Can't activate it.");
            return;
        }
        
        // Toggle flips activeSelf, the object's own flag, regardless of whether a parent is
        // inactive.
        if (activation == EGameObjectActivation.Activate)
            go.SetActive(true);
        else if(activation == EGameObjectActivation.Deactivate)
            go.SetActive(false);
        else if(activation == EGameObjectActivation.Toggle)
            go.SetActive(!go.activeSelf);
        else
            Debug.LogError($"Unknown enum: {activation}");
    }

    public static void AutoUpdate(this Animator animator)
    {
        // Advances the animator once, by hand, using the frame delta that matches how its update
        // mode measures time.
        switch( animator.updateMode )
        {
            case AnimatorUpdateMode.Normal:
                animator.Update(Time.deltaTime);
                break;
            case AnimatorUpdateMode.AnimatePhysics:
                animator.Update(Time.fixedDeltaTime);
                break;
            case AnimatorUpdateMode.UnscaledTime:
                animator.Update(Time.unscaledDeltaTime);
                break;
            default:
                Debug.LogError($"Unknown enum for AnimatorUpdateMode: {animator.updateMode}");
                break;
        }
    }

    public static T GetComponentHereOrInParent<T>(this GameObject gameObject) where T : Component
    {
        var res = gameObject.GetComponent<T>();
        // Unity's null check also treats destroyed components as missing. Only the direct parent is
        // searched.
        if (!res && gameObject.transform.parent)
            res = gameObject.transform.parent.GetComponent<T>();
        return res;
    }

    public static string GetNameStringSafe(this Object obj)
    {
        const string NULL_NAME_STRING_DEFAULT = "-null-";
        return GetNameStringSafe(obj, NULL_NAME_STRING_DEFAULT);
    }
    
    public static string GetNameStringSafe(this Object obj, string defaultString)
    {
        // Unity's bool conversion is false for null and for destroyed objects, so both get the
        // default string.
        if (!obj)
            return defaultString;
        return obj.name;
    }

    public static float GetMedian(this AnimationCurve curve, float _stepWidth = 0.001f)
    {
        float sum = 0f;
        int numberOfSamples = 0;

        // Averages samples at 0, step, 2*step and so on below 1: a step of 0.25 samples 0, 0.25,
        // 0.5 and 0.75 and divides by 4.
        for (float i = 0; i < 1; i += _stepWidth)
        {
            sum += curve.Evaluate(i);
            numberOfSamples++;
        }

        return sum / numberOfSamples;
    }
}
