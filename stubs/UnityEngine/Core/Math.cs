// Stand-in for Unity's engine: the math types (vectors, quaternion, Mathf, colour, random, ray, bounds, curves).
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);

    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
}

public struct Vector2Int
{
    public int x, y;

    public Vector2Int(int x, int y) => (this.x, this.y) = (x, y);

    public static bool operator ==(Vector2Int a, Vector2Int b) => a.x == b.x && a.y == b.y;
    public static bool operator !=(Vector2Int a, Vector2Int b) => !(a == b);
    public override bool Equals(object o) => o is Vector2Int v && v == this;
    public override int GetHashCode() => HashCode.Combine(x, y);
}

[JsonObject(MemberSerialization.Fields)]
public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z = 0f) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 zero => default;
    public static Vector3 one => new Vector3(1f, 1f, 1f);
    public static Vector3 up => new Vector3(0f, 1f);
    public static Vector3 down => new Vector3(0f, -1f);
    public static Vector3 forward => new Vector3(0f, 0f, 1f);
    public static Vector3 right => new Vector3(1f, 0f);
    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => MathF.Sqrt(sqrMagnitude);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    public override bool Equals(object o) => o is Vector3 v && (x, y, z) == (v.x, v.y, v.z);
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

// Euler angles in degrees, applied z, then x, then y, as in Unity.
public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);

    public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

    public Vector3 eulerAngles => new Vector3(Degrees(MathF.Asin(Math.Clamp(2f * (w * x - y * z), -1f, 1f))),
        Degrees(MathF.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y))), Degrees(MathF.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z))));

    public static Quaternion Euler(float x, float y, float z) => Axis(Vector3.up, y) * Axis(Vector3.right, x) * Axis(Vector3.forward, z);
    public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    // Up is the world's: yaw and pitch only.
    public static Quaternion LookRotation(Vector3 forward) =>
        Euler(-MathF.Asin(forward.normalized.y) * Mathf.Rad2Deg, MathF.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, 0f);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var u = new Vector3(q.x, q.y, q.z);
        var t = 2f * Vector3.Cross(u, v);
        return v + q.w * t + Vector3.Cross(u, t);
    }

    private static Quaternion Axis(Vector3 a, float degrees)
    {
        var (sin, cos) = MathF.SinCos(degrees * Mathf.Deg2Rad * 0.5f);
        return new Quaternion(a.x * sin, a.y * sin, a.z * sin, cos);
    }

    private static float Degrees(float radians) => (radians * Mathf.Rad2Deg % 360f + 360f) % 360f;
}

public static class Mathf
{
    public const float Deg2Rad = MathF.PI / 180f;
    public const float Rad2Deg = 180f / MathF.PI;

    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0f, 1f);
    public static int RoundToInt(float f) => (int)MathF.Round(f);
    public static int FloorToInt(float f) => (int)MathF.Floor(f);
    public static float Abs(float f) => MathF.Abs(f);
    public static float Min(float a, float b) => MathF.Min(a, b);
    public static float Max(float a, float b) => MathF.Max(a, b);
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1f) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

    public static Color black => new Color(0f, 0f, 0f);
    public static Color white => new Color(1f, 1f, 1f);

    public static Color Lerp(Color p, Color q, float t)
    {
        t = Mathf.Clamp(t, 0f, 1f);
        return new Color(p.r + (q.r - p.r) * t, p.g + (q.g - p.g) * t, p.b + (q.b - p.b) * t, p.a + (q.a - p.a) * t);
    }
}

public static class ColorUtility
{
    public static bool TryParseHtmlString(string htmlString, out Color color)
    {
        var hex = htmlString.TrimStart('#');
        hex = hex.Length < 5 ? string.Concat(hex.Select(c => new string(c, 2))) : hex;
        uint v = 0;
        // Only '#' hex forms parse, so a colour name such as red gives false here, while Unity's
        // TryParseHtmlString also accepts a set of named colours.
        var ok = htmlString.StartsWith('#') && hex.Length is 6 or 8 && uint.TryParse(hex.PadRight(8, 'F'), NumberStyles.HexNumber, null, out v);
        color = new Color((v >> 24) / 255f, (v >> 16 & 255) / 255f, (v >> 8 & 255) / 255f, (v & 255) / 255f);
        return ok;
    }
}

public static class Random
{
    private static readonly System.Random _random = new System.Random();

    public static int Range(int minInclusive, int maxExclusive) => _random.Next(minInclusive, maxExclusive);
    /// <summary>
    /// Never returns max, because NextDouble stays below 1; Unity's float Random.Range includes
    /// both ends.
    /// </summary>
    public static float Range(float min, float max) => min + (float)_random.NextDouble() * (max - min);
}

public struct Ray
{
    public Vector3 origin, direction;

    public Ray(Vector3 origin, Vector3 direction) => (this.origin, this.direction) = (origin, direction.normalized);

    public Vector3 GetPoint(float distance) => origin + direction * distance;
}

public struct Bounds
{
    public Vector3 center, size;

    public Bounds(Vector3 center, Vector3 size) => (this.center, this.size) = (center, size);

    public Vector3 min => center - size * 0.5f;
    public Vector3 max => center + size * 0.5f;
}

public struct Keyframe
{
    /// <summary>
    /// Keys carry no weights, so every segment is a plain Hermite curve; Unity's Keyframe also has
    /// inWeight, outWeight and weightedMode, which bend weighted segments.
    /// </summary>
    public float time, value, inTangent, outTangent;

    public Keyframe(float time, float value, float inTangent = 0f, float outTangent = 0f) =>
        (this.time, this.value, this.inTangent, this.outTangent) = (time, value, inTangent, outTangent);
}

// Hermite segments by the keys' tangents; flat outside the keys.
[Serializable]
public class AnimationCurve
{
    public Keyframe[] keys;

    public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

    public float Evaluate(float time)
    {
        var i = Array.FindIndex(keys, k => k.time >= time);
        if (i <= 0)
            return i == 0 ? keys[0].value : keys.LastOrDefault().value;
        var (k0, k1) = (keys[i - 1], keys[i]);
        var d = k1.time - k0.time;
        var s = (time - k0.time) / d;
        return (2 * s - 3) * s * s * (k0.value - k1.value) + k0.value + (s - 1) * (s - 1) * s * d * k0.outTangent + (s - 1) * s * s * d * k1.inTangent;
    }
}
