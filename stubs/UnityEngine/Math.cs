// Stand-in for the Unity engine's value types and maths: only what src/ calls.
using System;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static float Distance(Vector3 a, Vector3 b)
        {
            return MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        }
    }

    // Keeps the Euler angles it was made from; nothing here rotates anything.
    public record struct Quaternion(Vector3 eulerAngles)
    {
        public static Quaternion Euler(Vector3 euler) => new Quaternion(euler);
    }

    public static class Mathf
    {
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    }

    public record struct Color(float r, float g, float b, float a = 1f);

    public static class Random
    {
        private static readonly System.Random Source = new System.Random();

        /// <summary>
        /// Never returns maxInclusive, because NextDouble is below 1; Unity's float Range can
        /// return either end.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)Source.NextDouble() * (maxInclusive - minInclusive);
        }

        public static int Range(int minInclusive, int maxExclusive) => Source.Next(minInclusive, maxExclusive);
    }

    public record struct Keyframe(float time, float value);

    // Linear between its keys and held at either end.
    public class AnimationCurve
    {
        private readonly Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = keys;
        }

        public float Evaluate(float time)
        {
            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }
            for (var i = 1; i < _keys.Length; i++)
            {
                if (time <= _keys[i].time)
                {
                    var from = _keys[i - 1];
                    return from.value + (_keys[i].value - from.value) * (time - from.time) / (_keys[i].time - from.time);
                }
            }
            return _keys[^1].value;
        }
    }
}
