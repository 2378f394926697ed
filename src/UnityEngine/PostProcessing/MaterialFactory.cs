using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.PostProcessing
{
    // A simple material cache, use it to avoid generating materials on the fly all over the place
    // Keep in mind that they need to be cleaned up manually with Dispose() when you're done with them.
    public sealed class MaterialFactory : IDisposable
    {
        /// <summary>
        /// Keyed by the full shader name, so each shader gets exactly one material for the life of
        /// the factory.
        /// </summary>
        Dictionary<string, Material> m_Materials;

        public MaterialFactory()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        public Material Get(string shaderName)
        {
            Material material;

            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                var shader = Shader.Find(shaderName);

                // Nothing is cached on failure, so a later Get with the same name searches again.
                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

                // LastIndexOf gives -1 when there is no slash, so the whole name is kept;
                // "Hidden/Post FX/Bloom" becomes "PostFX - Bloom".
                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
                    hideFlags = HideFlags.DontSave
                };

                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        /// <summary>
        /// Clears the cache, so a later Get builds fresh materials.
        /// </summary>
        public void Dispose()
        {
            var enumerator = m_Materials.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var kvp = enumerator.Current;
                GraphicsUtils.Destroy(kvp.Value);
            }

            m_Materials.Clear();
        }
    }
}
