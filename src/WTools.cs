using UnityEngine;
using System.Collections.Generic;

public static class WTools
{
    /// <summary>
    /// A new list holding the items (empty for null), so the source can change while it is walked.
    /// </summary>
    public static List<T> ToDynList<T>(this IEnumerable<T> source)
    {
        return source == null ? new List<T>() : new List<T>(source);
    }

    public static void SetLayer(this GameObject gameObject, int layer, bool children = true)
    {
        if (gameObject == null) return;
        gameObject.layer = layer;
        if (children)
        {
            foreach (Transform child in gameObject.transform)
            {
                SetLayer(child.gameObject, layer, true);
            }
        }
    }

    /// <summary>
    /// The folder of a project's bundles, under the asset root.
    /// </summary>
    public static string GetAssetPathPrefix(EResourcesProject project)
    {
        if (project == EResourcesProject.Resources)
        {
            return WDefine.project_resources_bundle_folder_name;
        }
        return string.Empty;
    }
}
