// Stand-in for the Unity engine: the animator's queue, audio, colours, randomness, the log and the
// frame's clock, with only the members that the game, the example and the tests call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Queues the triggers and bools set to true; the example plays the animator controllers'
    /// part and sends their animation events.
    /// </summary>
    public class Animator : Behaviour
    {
        public static readonly List<(Animator animator, string name)> queue = new List<(Animator, string)>();

        public void SetTrigger(string name)
        {
            queue.Add((this, name));
        }

        public void SetBool(string name, bool value)
        {
            if (value)
                queue.Add((this, name));
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public bool interactable = true;
        public float alpha = 1f;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Vector3
    {
        public static readonly Vector3 zero = new Vector3();
    }

    public struct Quaternion
    {
        public static readonly Quaternion identity = new Quaternion();
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        /// <summary>An int from min to max, max excluded.</summary>
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class Application
    {
        public static bool runInBackground;
        public static int targetFrameRate;
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public class TextAreaAttribute : Attribute
    {
    }
}
