using System;
using UnityEngine;

namespace ToolSystem
{
    public static class Utility
    {
        /// <summary>The local date and time of a Unix time in seconds.</summary>
        public static DateTime GetLocalDateTime(long unixTime)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;
        }

        public static long GetCurrentUnixTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }

    public static class ArrayExtension
    {
        /// <summary>The index of the first element equal to value, or -1.</summary>
        public static int IndexOf<T>(this T[] array, T value)
        {
            return Array.IndexOf(array, value);
        }
    }

    public static class GameObjectExtension
    {
        /// <summary>Puts the object under parent; keeps its world place unless worldPositionStays is false.</summary>
        public static void SetParent(this GameObject gameObject, GameObject parent, bool worldPositionStays = true)
        {
            gameObject.transform.SetParent(parent == null ? null : parent.transform, worldPositionStays);
        }

        /// <summary>The first object of that name at any depth below this one, or null.</summary>
        public static GameObject FindDeep(this GameObject gameObject, string name, bool includeInactive = true)
        {
            foreach (Transform child in gameObject.transform)
            {
                if (!includeInactive && !child.gameObject.activeSelf) continue;
                if (child.name == name) return child.gameObject;
                var found = child.gameObject.FindDeep(name, includeInactive);
                if (found != null) return found;
            }
            return null;
        }
    }

    public static class GUIUtil
    {
        /// <summary>A screen rect given in percent of the screen's width and height.</summary>
        public static Rect PercentageRect(float x, float y, float width, float height)
        {
            return new Rect(Screen.width * x / 100f, Screen.height * y / 100f, Screen.width * width / 100f, Screen.height * height / 100f);
        }
    }
}
