/*
 * Stand-in for the host: the parts of UnityEngine, BepInEx, the game's RWCustom helpers and the
 * Futile sprite library that the mod calls. Not this project's code; plain behaviour only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0f, 0f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1E-05f ? this / magnitude : zero;
        public void Normalize() => this = normalized;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public override string ToString() => $"({x:0.0}, {y:0.0})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public override string ToString() => $"RGBA({r:0.###}, {g:0.###}, {b:0.###}, {a:0.###})";
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Abs(float f) => Math.Abs(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Clamp01(float f) => Math.Max(0f, Math.Min(1f, f));
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float InverseLerp(float a, float b, float v) => a == b ? 0f : Clamp01((v - a) / (b - a));
    }

    /// <summary>Seeded generator; the state is the generator itself, so it can be saved and put back.</summary>
    public static class Random
    {
        /// <summary>
        /// Unlike Unity, whose State is a copy of the generator's seed values, this State holds the
        /// System.Random object itself. Values drawn after saving also advance the saved state, so
        /// putting it back does not replay them.
        /// </summary>
        public struct State { internal System.Random generator; }
        private static System.Random generator = new System.Random();
        public static State state { get => new State { generator = generator }; set => generator = value.generator; }
        public static void InitState(int seed) => generator = new System.Random(seed);
        /// <summary>
        /// This gives a value in [0, 1), and Range(float) never reaches max, whereas Unity's value
        /// can be 1 and its float Range can return max.
        /// </summary>
        public static float value => (float)generator.NextDouble();
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => max <= min ? min : generator.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>
    /// This class is empty, so no engine calls Awake or Update on a plug-in; a caller must invoke
    /// them itself.
    /// </summary>
    public class MonoBehaviour { }
}

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The arguments are discarded, while BepInEx's attribute keeps them as its GUID, Name and
        /// Version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) { }
    }

    public class BaseUnityPlugin : UnityEngine.MonoBehaviour { }
}

namespace RWCustom
{
    using UnityEngine;

    public struct IntVector2
    {
        public int x, y;
        public IntVector2(int x, int y) { this.x = x; this.y = y; }
        public static bool operator ==(IntVector2 a, IntVector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(IntVector2 a, IntVector2 b) => !(a == b);
        public override bool Equals(object obj) => obj is IntVector2 v && v == this;
        public override int GetHashCode() => x * 7919 + y;
    }

    public static class Custom
    {
        public static Vector2 DirVec(Vector2 a, Vector2 b) => (b - a).normalized;

        /// <summary>Degrees clockwise from straight up.</summary>
        public static float VecToDeg(Vector2 v) => (float)(Math.Atan2(v.x, v.y) * 180.0 / Math.PI);

        /// <summary>Turns the vector clockwise by the angle, the inverse of VecToDeg's measure.</summary>
        public static Vector2 RotateAroundOrigo(Vector2 v, float degAng)
        {
            double r = -degAng * Math.PI / 180.0;
            return new Vector2((float)(v.x * Math.Cos(r) - v.y * Math.Sin(r)), (float)(v.x * Math.Sin(r) + v.y * Math.Cos(r)));
        }
    }
}

public class FNode
{
    public float x, y, rotation, scaleX = 1f, scaleY = 1f;
    public float scale { get => scaleX; set => scaleX = scaleY = value; }
    public FContainer container;
    public void RemoveFromContainer() { container?.nodes.Remove(this); container = null; }
}

public class FSprite : FNode
{
    public FAtlasElement element;
    public UnityEngine.Color color = new UnityEngine.Color(1f, 1f, 1f);
    public FSprite(string elementName, bool quadType = true) { element = Futile.atlasManager.GetElementWithName(elementName); }
}

public class FContainer : FNode
{
    public List<FNode> nodes = new List<FNode>();
    public void AddChild(FNode node) { node.RemoveFromContainer(); nodes.Add(node); node.container = this; }
}

public class FAtlasElement
{
    public string name;
}

public class FAtlas
{
    public string name;
    public List<FAtlasElement> elements = new List<FAtlasElement>();
}

/// <summary>Reads the element names of an atlas's data file; no image is loaded, as nothing is rendered.</summary>
public class FAtlasManager
{
    private readonly List<FAtlas> atlases = new List<FAtlas>();

    /// <summary>Loads atlasPath + ".txt"; each frame of its "frames" becomes an element named without ".png".</summary>
    public FAtlas LoadAtlas(string atlasPath)
    {
        var atlas = new FAtlas { name = Path.GetFileName(atlasPath) };
        foreach (Match m in Regex.Matches(File.ReadAllText(atlasPath + ".txt"), "\"([^\"]+)\"\\s*:\\s*\\{\\s*\"frame\""))
        {
            atlas.elements.Add(new FAtlasElement { name = Regex.Replace(m.Groups[1].Value, "\\.png$", "") });
        }
        atlases.Add(atlas);
        return atlas;
    }

    public bool DoesContainAtlas(string name) => atlases.Exists(a => a.name == name);
    public FAtlas GetAtlasWithName(string name) => atlases.Find(a => a.name == name);
    public bool DoesContainElementWithName(string name) => atlases.Exists(a => a.elements.Exists(e => e.name == name));

    /// <summary>An element of a loaded atlas, or one of the game's own art, which this stand-in only names.</summary>
    public FAtlasElement GetElementWithName(string name)
    {
        foreach (FAtlas atlas in atlases)
        {
            FAtlasElement element = atlas.elements.Find(e => e.name == name);
            if (element != null) return element;
        }
        return new FAtlasElement { name = name };
    }
}

public static class Futile
{
    public static FAtlasManager atlasManager = new FAtlasManager();
}
