/*
 * Destroys a Unity object, skipping it when Unity's equality reports it as null.
 */
using UnityEngine;

namespace UnityEngine.PostProcessing
{
    public static class GraphicsUtils
    {
        public static void Destroy(UnityEngine.Object obj)
        {
            if (obj != null)
                UnityEngine.Object.Destroy(obj);
        }
    }
}
