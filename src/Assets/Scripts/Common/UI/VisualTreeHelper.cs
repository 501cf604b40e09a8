/*
 * Static helpers that search a Transform hierarchy depth-first, either down through descendants or
 * up through ancestors, matching by component type or by object name. Down-searches visit children
 * in index order and descend into each child before its next sibling, so matches come in
 * pre-order, and the starting Transform itself is never tested. The FindChildren methods yield
 * every match lazily, while FindChild and FindParent stop at the first hit and return null when
 * nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class VisualTreeHelper
{
    /// <summary>
    /// Nothing is searched until the result is enumerated, and each level of depth adds another
    /// nested iterator to the active chain.
    /// </summary>
    public static IEnumerable<T> FindChildren<T>(Transform parent) where T : Component
    { 
		Transform temp = parent;
        for (int i = 0; i < temp.childCount; i++)
        {
            Transform child = temp.GetChild(i);
            if (child != null && child.GetComponent<T>() != null)
                yield return child.GetComponent<T>();
            // The search descends into every child whether or not it matched, so matches nested
            // under a match are yielded too.
            foreach (var item in FindChildren<T>(child))
                yield return item;
        }        
    }

    public static T FindChild<T>(Transform parent) where T : Component
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child != null && child.GetComponent<T>() != null)
                return child.GetComponent<T>();
            #region if parent's child has no component search its children
            var tempChild = FindChild<T>(child);
            if (tempChild != null)
                return tempChild;
            #endregion
        }
         
        return null;
    }

    public static IEnumerable<Transform> FindChildren(Transform parent, string name)
    {
        int count = parent.childCount;
        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                    yield return child;
                var children = FindChildren(child, name);
                foreach (var item in children)
                    yield return item;
            }
        }
    }
    /// <summary>
    /// Returns the first pre-order match: with children B (holding a grandchild X) and then a
    /// direct child X, the grandchild under B is returned.
    /// </summary>
    public static Transform FindChild(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child != null && child.name == name)
                return child;
            #region if parents's child has no component
            Transform temp = FindChild(child, name);
            if (temp != null)
                return temp;
            #endregion
        }
        return null;
    }

    /// <summary>
    /// Ancestors are tested nearest first, the child itself never is, and null comes back once the
    /// root is passed.
    /// </summary>
    public static T FindParent<T>(Transform child) where T : Component
    {
        Transform parent = child.parent;
        if (parent != null)
        {
            if (parent.GetComponent<T>() != null)
                return parent.GetComponent<T>();
            #region if not found T recursively 
            var tempParent = FindParent<T>(parent);
            if (tempParent != null)
                return tempParent;
            #endregion

        }
        return null;
    }

    public static Transform FindParent(Transform child, string name)
    {
        Transform parent = child.parent;
        if (parent != null)
        {
            if (parent.name == name)
                return parent;
            #region if not found T recursively 

            parent = FindParent(parent, name);
            if (parent != null)
                return parent;
            #endregion
        }
        return null;
    }    
}
