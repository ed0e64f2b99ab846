/*
 * Builds a nested HTML list of the active scene's objects, and separately holds a named float
 * range that yields random values. The scene walk starts from the root objects and recurses
 * through each transform's children. Each object's list item holds a sub-list of its component
 * type names, then a sub-list of its children.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GALNETRA
{
    public class SceneHierarchyHTMLGenerator
    {
        public string GenerateSceneHierarchyHTML()
        {
            StringBuilder htmlBuilder = new StringBuilder();
            htmlBuilder.AppendLine("<ul>");

            // Only the active scene is walked; objects in other loaded scenes are left out.
            GameObject[] rootGameObjects = SceneManager.GetActiveScene().GetRootGameObjects();

            foreach (GameObject rootGameObject in rootGameObjects)
            {
                GenerateGameObjectHTML(htmlBuilder, rootGameObject);
            }

            htmlBuilder.AppendLine("</ul>");

            return htmlBuilder.ToString();
        }

        /// <summary>
        /// Opens one list item for the object and closes it last, so the component and child
        /// sub-lists end up nested inside it.
        /// </summary>
        private void GenerateGameObjectHTML(StringBuilder sb, GameObject gameObject)
        {
            sb.AppendFormat("<li><b>GameObject:</b> {0}", gameObject.name);

            // Every GameObject carries a Transform, so this array is never empty and the component
            // sub-list is written for every object.
            Component[] components = gameObject.GetComponents<Component>();
            if (components.Length > 0)
            {
                sb.AppendLine("<ul>");
                foreach (Component component in components)
                {
                    sb.AppendFormat("<li><b>{0}:</b> {1}</li>", "Component", component.GetType().Name);
                }
                sb.AppendLine("</ul>");
            }

            // Leaf objects skip this block, so they get no empty child list.
            if (gameObject.transform.childCount > 0)
            {
                sb.AppendLine("<ul>");
                foreach (Transform childTransform in gameObject.transform)
                {
                    GenerateGameObjectHTML(sb, childTransform.gameObject);
                }
                sb.AppendLine("</ul>");
            }

            sb.AppendLine("</li>");
        }
    }

    public class AeMorph_p67
    {
        public string name;
        public float min;
        public float max;

        public AeMorph_p67(string name, float min, float max)
        {
            this.name = name;
            this.min = min;
            this.max = max;
        }

        public float GetRandomValue_p67()
        {
            // Unity's float Range can return both min and max.
            return UnityEngine.Random.Range(min, max);
        }
    }
}
