using UnityEngine;

/// <summary>Glides the level's camera to look at its target.</summary>
public class LevelCameraManager : MonoBehaviour
{
    public static LevelCameraManager _instance;

    /// <summary>The point the camera moves to look at.</summary>
    public Vector3 target;
    /// <summary>World units per second.</summary>
    public float speed = 10f;

    /// <summary>Where the camera sits relative to its target, as placed in the scene.</summary>
    Vector3 offset;

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        offset = transform.position - target;
    }

    void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, target + offset, speed * Time.deltaTime);
    }
}
