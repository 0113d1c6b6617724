using System;
using System.Collections.Generic;

using UnityEngine;

namespace CoreFramework {
    public static class ExtensionMethods {
        /// <summary>
        /// The object's component of type T; logs an error when it has none.
        /// </summary>
        public static T GetComponentOrAssert<T>(this GameObject gameObject) {
            T component = gameObject.GetComponent<T>();
            if (component == null) {
                Debug.LogErrorFormat("{0} has no {1}", gameObject.name, typeof(T).Name);
            }
            return component;
        }

        /// <summary>
        /// The first item, or the default when the list is empty.
        /// </summary>
        public static T GetFirst<T>(this IList<T> list) {
            return list.Count > 0 ? list[0] : default(T);
        }

        public static T GetRandom<T>(this IList<T> list) {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        public static bool IsNullOrEmpty<T>(this ICollection<T> collection) {
            return collection == null || collection.Count == 0;
        }

        public static void SafeInvoke(this Action action) {
            if (action != null) {
                action();
            }
        }

        public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2) {
            if (action != null) {
                action(arg1, arg2);
            }
        }

        /// <summary>
        /// Destroys every child of the object.
        /// </summary>
        public static void ClearChildren(this GameObject gameObject) {
            foreach (Transform child in gameObject.transform) {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Replaces each "{key}" in the text with the value.
        /// </summary>
        public static string Inject(this string text, string key, string value) {
            return text.Replace("{" + key + "}", value);
        }
    }
}
