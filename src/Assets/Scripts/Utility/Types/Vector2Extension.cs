/*
 * Extension methods that round each component of a Vector2 or Vector3 to the nearest whole number
 * with Mathf.Round, returning a new vector.
 */
using UnityEngine;

namespace Assets.Scripts.Utility.Types
{
    public static class Vector2Extension
    {
        public static Vector2 Round(this Vector2 value)
        {
            return new Vector2(Mathf.Round(value.x), Mathf.Round(value.y));
        }

        public static Vector3 Round(this Vector3 value)
        {
            return new Vector3(Mathf.Round(value.x), Mathf.Round(value.y), Mathf.Round(value.z));
        }
    }
}
