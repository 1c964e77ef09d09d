/*
 * Scales frame time by a factor through a lazily made singleton. Instance finds an existing
 * component or creates one, and sets Scale to 1 only on that first lookup.
 */
using UnityEngine;

public class ScalableTime : MonoBehaviour
{
    private static ScalableTime _instance;

    public float DeltaTime
    {
        get
        {
            // For example, a 0.016 s frame at Scale 0.5 gives 0.008.
            return Time.deltaTime * Scale;
        }
    }

    public float Scale
    {
        get;
        set;
    }

    public static ScalableTime Instance
    {
        get
        {
            if (_instance != null) return _instance;
            _instance = FindObjectOfType(typeof(ScalableTime)) as ScalableTime;
            // If none exists in the scene, a new named GameObject is created to hold it.
            if (_instance == null)
            {
                _instance = new GameObject().AddComponent<ScalableTime>();
                _instance.name = typeof(ScalableTime).Name + "(Singleton)";
            }
            return _instance.Init();
        }
    }

    public void Reset()
    {
        Scale = 1f;
    }

    private ScalableTime Init()
    {
        Scale = 1f;
        return this;
    }
}
