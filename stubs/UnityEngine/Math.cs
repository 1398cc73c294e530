// Stand-in of the Unity engine (Unity 4.x API): the value types (vectors, colours, rotations,
// rectangles, bounds, rays) and Mathf.
using System;

// Vector2 keeps the default Equals/GetHashCode; only its operators compare approximately, as in Unity.
#pragma warning disable 660, 661

namespace UnityEngine {
  public struct Vector2 {
    public float x;
    public float y;

    public Vector2(float x, float y) {
      this.x = x;
      this.y = y;
    }

    public static Vector2 zero { get { return new Vector2(0, 0); } }
    public static Vector2 up { get { return new Vector2(0, 1); } }

    public static implicit operator Vector2(Vector3 v) {
      return new Vector2(v.x, v.y);
    }

    public static implicit operator Vector3(Vector2 v) {
      return new Vector3(v.x, v.y, 0);
    }

    public static Vector2 operator +(Vector2 a, Vector2 b) {
      return new Vector2(a.x + b.x, a.y + b.y);
    }

    public static Vector2 operator -(Vector2 a, Vector2 b) {
      return new Vector2(a.x - b.x, a.y - b.y);
    }

    public static bool operator ==(Vector2 a, Vector2 b) {
      Vector2 d = a - b;
      return d.x * d.x + d.y * d.y < 1e-10f;
    }

    public static bool operator !=(Vector2 a, Vector2 b) {
      return !(a == b);
    }

    public static float Distance(Vector2 a, Vector2 b) {
      Vector2 d = a - b;
      return (float)Math.Sqrt(d.x * d.x + d.y * d.y);
    }

    // The unsigned angle in degrees.
    public static float Angle(Vector2 from, Vector2 to) {
      double lengths = Math.Sqrt(from.x * from.x + from.y * from.y) * Math.Sqrt(to.x * to.x + to.y * to.y);
      if (lengths == 0) return 0;
      double cos = Math.Max(-1, Math.Min(1, (from.x * to.x + from.y * to.y) / lengths));
      return (float)(Math.Acos(cos) * 180 / Math.PI);
    }
  }

  public struct Vector3 {
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public Vector3(float x, float y) : this(x, y, 0) {
    }

    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 one { get { return new Vector3(1, 1, 1); } }

    // Multiplies component by component.
    public void Scale(Vector3 scale) {
      x *= scale.x;
      y *= scale.y;
      z *= scale.z;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) {
      return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static Vector3 operator -(Vector3 a, Vector3 b) {
      return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public static Vector3 operator *(Vector3 a, float d) {
      return new Vector3(a.x * d, a.y * d, a.z * d);
    }
  }

  // Kept as Euler angles: the game only builds rotations with Euler and reads eulerAngles.
  public struct Quaternion {
    Vector3 m_euler;

    public static Quaternion Euler(float x, float y, float z) {
      Quaternion q = new Quaternion();
      q.eulerAngles = new Vector3(x, y, z);
      return q;
    }

    // Each angle in [0, 360), as Unity reports them.
    public Vector3 eulerAngles {
      // These are the angles as set, only wrapped into [0, 360); Unity keeps a real rotation and
      // converts it back, so it can report another triple for the same rotation (an x above 90 may
      // come back with y and z at 180).
      get { return m_euler; }
      set { m_euler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); }
    }

    static float Wrap(float degrees) {
      degrees %= 360;
      return degrees < 0 ? degrees + 360 : degrees;
    }
  }

  public struct Matrix4x4 {
    internal Vector3 m_position;
    internal Quaternion m_rotation;
    internal Vector3 m_scale;

    // Translation, rotation and scale, kept as given (nothing is drawn with it).
    public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
      Matrix4x4 m = new Matrix4x4();
      m.m_position = pos;
      m.m_rotation = q;
      m.m_scale = s;
      return m;
    }
  }

  public struct Color {
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a) {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    public Color(float r, float g, float b) : this(r, g, b, 1) {
    }

    public static Color white { get { return new Color(1, 1, 1, 1); } }
    public static Color black { get { return new Color(0, 0, 0, 1); } }
    public static Color green { get { return new Color(0, 1, 0, 1); } }
    public static Color magenta { get { return new Color(1, 0, 1, 1); } }
    public static Color yellow { get { return new Color(1, 0.92156863f, 0.015686275f, 1); } }

    public static Color operator *(Color a, float b) {
      return new Color(a.r * b, a.g * b, a.b * b, a.a * b);
    }
  }

  public struct Color32 {
    public byte r;
    public byte g;
    public byte b;
    public byte a;

    public Color32(byte r, byte g, byte b, byte a) {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    public static implicit operator Color(Color32 c) {
      return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }
  }

  public struct Rect {
    internal float m_x, m_y, m_width, m_height;

    public Rect(float x, float y, float width, float height) {
      m_x = x;
      m_y = y;
      m_width = width;
      m_height = height;
    }
  }

  public struct Bounds {
    Vector3 m_center;
    Vector3 m_size;

    internal Bounds(Vector3 center, Vector3 size) {
      m_center = center;
      m_size = size;
    }

    public Vector3 center {
      get { return m_center; }
      set { m_center = value; }
    }

    public Vector3 size {
      get { return m_size; }
      set { m_size = value; }
    }

    // The smallest bounds holding all the points.
    internal static Bounds Enclosing(Vector3[] points) {
      if (points.Length == 0) return new Bounds();
      Vector3 min = points[0], max = points[0];
      foreach (Vector3 p in points) {
        min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
        max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
      }
      return new Bounds((min + max) * 0.5f, max - min);
    }
  }

  public struct Ray {
    internal Vector3 m_origin;
    internal Vector3 m_direction;

    public Ray(Vector3 origin, Vector3 direction) {
      m_origin = origin;
      m_direction = direction;
    }
  }

  public struct RaycastHit {
    internal Collider m_collider;
    internal Vector2 m_textureCoord;

    public Collider collider { get { return m_collider; } }
    /// <summary>
    /// This stub always gives the collider's own transform, while Unity gives the transform of the
    /// rigidbody the collider is attached to when there is one.
    /// </summary>
    public Transform transform { get { return m_collider.transform; } }
    public Vector2 textureCoord { get { return m_textureCoord; } }
  }

  public struct Mathf {
    public static float Abs(float f) {
      return Math.Abs(f);
    }

    public static float Max(float a, float b) {
      return a > b ? a : b;
    }

    public static int Clamp(int value, int min, int max) {
      return value < min ? min : (value > max ? max : value);
    }

    public static float Clamp01(float value) {
      return value < 0 ? 0 : (value > 1 ? 1 : value);
    }

    // Halves go to the even neighbour, as Unity's (Math.Round) does.
    public static int RoundToInt(float f) {
      return (int)Math.Round(f);
    }
  }

  public struct LayerMask {
    // The project's layers by name: Unity's built-in ones and the game's "ScreenShot" (first user layer).
    static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "ScreenShot" };

    public static int NameToLayer(string layerName) {
      return layerName == "" ? -1 : Array.IndexOf(s_layers, layerName);
    }
  }
}
