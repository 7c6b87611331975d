// Stand-in for Unity's engine: camera and screen, light, sound source, colliders and raycasts.
using System;
using System.Linq;

namespace UnityEngine;

public static class Screen
{
    /// <summary>
    /// Fixed at 1280 by 720 in this stub, whereas Unity reports the real size of the window or
    /// display.
    /// </summary>
    public static int width => 1280;
    public static int height => 720;
    public static int sleepTimeout { get; set; }
}

public static class SleepTimeout
{
    public const int NeverSleep = -1;
}

// Perspective, with a vertical fieldOfView in degrees over the fixed Screen size.
public class Camera : Behaviour
{
    public float fieldOfView = 60f;

    /// <summary>
    /// Takes the first enabled camera whatever its tag, whereas Unity's Camera.main needs the first
    /// enabled camera tagged MainCamera.
    /// </summary>
    public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);
    private float PixelSize => MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * 2f / Screen.height;

    public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position, transform.rotation
        * new Vector3((position.x - Screen.width * 0.5f) * PixelSize, (position.y - Screen.height * 0.5f) * PixelSize, 1f));

    // z is the depth in front of the camera.
    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
        return new Vector3(p.x / p.z / PixelSize + Screen.width * 0.5f, p.y / p.z / PixelSize + Screen.height * 0.5f, p.z);
    }
}

public class Light : Behaviour
{
    public Color color = Color.white;
    public float intensity = 1f;
}

// No sound device: Play marks the source playing.
public class AudioSource : Behaviour
{
    public bool isPlaying { get; private set; }

    public void Play() => isPlaying = true;
}

// Hit as the world-aligned box of its bounds.
public abstract class Collider : Component
{
    public bool enabled = true;

    private protected abstract Vector3 Center { get; }
    private protected abstract Vector3 Size { get; }

    public Bounds bounds
    {
        get
        {
            var s = Vector3.Scale(Size, transform.lossyScale);
            return new Bounds(transform.TransformPoint(Center), new Vector3(MathF.Abs(s.x), MathF.Abs(s.y), MathF.Abs(s.z)));
        }
    }

    // Slab test; a ray starting inside does not hit, as in Unity.
    internal bool Hit(Ray ray, out float enter)
    {
        var (lo, hi, exit) = (bounds.min, bounds.max, float.PositiveInfinity);
        enter = float.NegativeInfinity;
        foreach (var (o, d, min, max) in new[] { (ray.origin.x, ray.direction.x, lo.x, hi.x),
            (ray.origin.y, ray.direction.y, lo.y, hi.y), (ray.origin.z, ray.direction.z, lo.z, hi.z) })
        {
            if (d == 0f)
            {
                if (o < min || o > max)
                    return false;
                continue;
            }
            var (t0, t1) = ((min - o) / d, (max - o) / d);
            (enter, exit) = (MathF.Max(enter, MathF.Min(t0, t1)), MathF.Min(exit, MathF.Max(t0, t1)));
        }
        return enter >= 0f && enter <= exit;
    }
}

public class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = Vector3.one;

    private protected override Vector3 Center => center;
    private protected override Vector3 Size => size;
}

public class CapsuleCollider : Collider
{
    public Vector3 center;
    public float radius = 0.5f;
    public float height = 2f;

    private protected override Vector3 Center => center;
    private protected override Vector3 Size => new Vector3(radius * 2f, MathF.Max(height, radius * 2f), radius * 2f);
}

public struct RaycastHit
{
    public Vector3 point;
    public float distance;
    public Collider collider;

    public Transform transform => collider ? collider.transform : null;
}

public static class Physics
{
    /// <summary>
    /// Sorts the hits nearest first, whereas Unity gives RaycastAll hits in no guaranteed order.
    /// </summary>
    public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity) => Engine.Objects
        .Where(g => g.activeInHierarchy).SelectMany(g => g._components.OfType<Collider>())
        .Select(c => c.enabled && c.Hit(ray, out var d) && d <= maxDistance ? new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c } : default)
        .Where(h => h.collider is not null).OrderBy(h => h.distance).ToArray();
}
