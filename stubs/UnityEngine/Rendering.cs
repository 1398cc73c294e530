// Stand-in of the Unity engine (Unity 4.x API): rendering as devices that keep their state and
// draw nothing (the stand-in has no display).
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public class Renderer : Component {
    bool m_enabled = true;
    bool m_castShadows = true;
    bool m_receiveShadows = true;
    Material m_material;
    bool m_instanced;

    public bool enabled {
      get { return m_enabled; }
      set { m_enabled = value; }
    }

    public bool castShadows {
      get { return m_castShadows; }
      set { m_castShadows = value; }
    }

    public bool receiveShadows {
      get { return m_receiveShadows; }
      set { m_receiveShadows = value; }
    }

    public Material sharedMaterial {
      get { return m_material; }
      set { m_material = value; m_instanced = false; }
    }

    // As in Unity, the first read makes this renderer its own copy of the shared material.
    public Material material {
      get {
        if (!m_instanced && m_material != null) m_material = new Material(m_material);
        m_instanced = true;
        return m_material;
      }
      set { m_material = value; m_instanced = true; }
    }

    // World-space box around the mesh, or around the text of a TextMesh.
    public Bounds bounds {
      // Only four corners at the local centre's z are transformed, so the box gets no depth from
      // the mesh or text. Unity's world bounds enclose the whole transformed local box.
      get {
        Bounds local;
        MeshFilter filter = GetComponent<MeshFilter>();
        TextMesh textMesh = GetComponent<TextMesh>();
        if (filter != null && filter.sharedMesh != null) local = filter.sharedMesh.bounds;
        else if (textMesh != null) local = textMesh.localBounds;
        else return new Bounds(transform.position, Vector3.zero);
        Vector3 c = local.center, e = local.size * 0.5f;
        Vector3[] corners = new Vector3[4];
        for (int i = 0; i < 4; i++) {
          corners[i] = transform.TransformPoint(new Vector3(c.x + (i % 2 == 0 ? -e.x : e.x), c.y + (i < 2 ? -e.y : e.y), c.z));
        }
        return Bounds.Enclosing(corners);
      }
    }
  }

  public class MeshRenderer : Renderer {
  }

  public sealed class MeshFilter : Component {
    Mesh m_sharedMesh;

    public Mesh sharedMesh {
      get { return m_sharedMesh; }
      set { m_sharedMesh = value; }
    }
  }

  public sealed class Mesh : Object {
    internal Vector3[] m_vertices = new Vector3[0];
    internal Vector2[] m_uv = new Vector2[0];
    internal int[] m_triangles = new int[0];
    Color[] m_colors = new Color[0];
    Bounds m_bounds;
    int m_subMeshCount = 1;

    // Array properties copy in and out, as Unity's do.
    public Vector3[] vertices {
      get { return (Vector3[])m_vertices.Clone(); }
      set { m_vertices = (Vector3[])value.Clone(); }
    }

    public Vector2[] uv {
      get { return (Vector2[])m_uv.Clone(); }
      set { m_uv = (Vector2[])value.Clone(); }
    }

    public int[] triangles {
      get { return (int[])m_triangles.Clone(); }
      // Unlike Unity, setting triangles here neither checks the indices against the vertex count
      // nor recalculates the bounds. RecalculateBounds has to be called for that.
      set { m_triangles = (int[])value.Clone(); }
    }

    public Color[] colors {
      get { return (Color[])m_colors.Clone(); }
      set { m_colors = (Color[])value.Clone(); }
    }

    public int vertexCount {
      get { return m_vertices.Length; }
    }

    public int subMeshCount {
      get { return m_subMeshCount; }
      set { m_subMeshCount = value; }
    }

    public Bounds bounds {
      get { return m_bounds; }
      set { m_bounds = value; }
    }

    public void Clear() {
      m_vertices = new Vector3[0];
      m_uv = new Vector2[0];
      m_triangles = new int[0];
      m_colors = new Color[0];
    }

    public void RecalculateBounds() {
      m_bounds = Bounds.Enclosing(m_vertices);
    }
  }

  public sealed class Shader : Object {
    // Every shader name resolves: the engine has built-ins and the game's own shaders.
    public static Shader Find(string name) {
      Shader shader = new Shader();
      shader.name = name;
      return shader;
    }
  }

  public class Material : Object {
    Shader m_shader;
    Color m_color = Color.white;
    Texture m_mainTexture;
    Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

    public Material(Shader shader) {
      m_shader = shader;
      name = shader != null ? shader.name : "";
    }

    // The per-renderer copy Renderer.material makes.
    internal Material(Material source) {
      m_shader = source.m_shader;
      m_color = source.m_color;
      m_mainTexture = source.m_mainTexture;
      m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
      name = source.name + " (Instance)";
    }

    public Shader shader {
      get { return m_shader; }
      set { m_shader = value; }
    }

    public Color color {
      get { return m_color; }
      set { m_color = value; }
    }

    public Texture mainTexture {
      get { return m_mainTexture; }
      set { m_mainTexture = value; }
    }

    public void SetTextureOffset(string propertyName, Vector2 offset) {
      m_offsets[propertyName] = offset;
    }

    // Activates the pass for drawing; every shader here has a single pass.
    public bool SetPass(int pass) {
      return m_shader != null && pass == 0;
    }
  }

  public sealed class Font : Object {
    Material m_material = new Material(Shader.Find("GUI/Text Shader"));

    public Material material {
      get { return m_material; }
      set { m_material = value; }
    }
  }

  public enum TextAlignment {
    Left = 0,
    Center = 1,
    Right = 2
  }

  public enum TextAnchor {
    UpperLeft = 0,
    UpperCenter = 1,
    MiddleCenter = 4,
    LowerRight = 8
  }

  public sealed class TextMesh : Component {
    string m_text = "";
    Font m_font;
    float m_characterSize = 1;
    float m_lineSpacing = 1;
    TextAnchor m_anchor = TextAnchor.UpperLeft;
    TextAlignment m_alignment = TextAlignment.Left;

    public string text {
      get { return m_text; }
      set { m_text = value; }
    }

    public Font font {
      get { return m_font; }
      set { m_font = value; }
    }

    public float characterSize {
      get { return m_characterSize; }
      set { m_characterSize = value; }
    }

    public float lineSpacing {
      get { return m_lineSpacing; }
      set { m_lineSpacing = value; }
    }

    public TextAnchor anchor {
      get { return m_anchor; }
      set { m_anchor = value; }
    }

    public TextAlignment alignment {
      get { return m_alignment; }
      set { m_alignment = value; }
    }

    // Unity's default font size (13) gives a line 1.3 units per characterSize; a glyph is about
    // half as wide. The anchor picks which corner or middle sits at the origin.
    internal Bounds localBounds {
      get {
        string[] lines = (m_text != null ? m_text : "").Split('\n');
        int longest = 0;
        foreach (string line in lines) longest = Math.Max(longest, line.Length);
        float lineHeight = 1.3f * m_characterSize;
        Vector3 size = new Vector3(longest * lineHeight * 0.5f, lineHeight * (1 + (lines.Length - 1) * m_lineSpacing), 0);
        int anchor = (int)m_anchor;
        Vector3 center = new Vector3((0.5f - anchor % 3 * 0.5f) * size.x, (anchor / 3 * 0.5f - 0.5f) * size.y, 0);
        return new Bounds(center, size);
      }
    }
  }

  public class Texture : Object {
    int m_width;
    int m_height;

    public int width {
      get { return m_width; }
      set { m_width = value; }
    }

    public int height {
      get { return m_height; }
      set { m_height = value; }
    }
  }

  public sealed class Texture2D : Texture {
    // null when the pixels are not readable: image files are not decoded here, as Unity keeps
    // imported textures unreadable.
    Color[] m_pixels;

    public Texture2D(int width, int height) {
      this.width = width;
      this.height = height;
      m_pixels = new Color[width * height];
    }

    internal Texture2D() {
    }

    public Color GetPixel(int x, int y) {
      if (m_pixels == null) throw new UnityException("Texture '" + name + "' is not readable");
      // Out-of-range coordinates are always clamped here, while Unity clamps or repeats them
      // according to the texture's wrap mode.
      x = Math.Max(0, Math.Min(width - 1, x));
      y = Math.Max(0, Math.Min(height - 1, y));
      return m_pixels[y * width + x];
    }

    // Takes the size from a PNG or JPEG header; false for other data.
    public bool LoadImage(byte[] data) {
      int w = 0, h = 0;
      if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G') {
        w = BigEndian(data, 16, 4);
        h = BigEndian(data, 20, 4);
      } else if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8) {
        // Walks the JPEG segments to the start-of-frame marker (SOF0..SOF15, bar DHT/JPG/DAC).
        for (int i = 2; i + 9 < data.Length && data[i] == 0xFF; i += 2 + BigEndian(data, i + 2, 2)) {
          int marker = data[i + 1];
          if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
            h = BigEndian(data, i + 5, 2);
            w = BigEndian(data, i + 7, 2);
            break;
          }
        }
      }
      if (w <= 0 || h <= 0) return false;
      width = w;
      height = h;
      // Unity decodes the pixels and keeps the texture readable. Here the pixels are dropped, so
      // GetPixel throws after a load.
      m_pixels = null;
      return true;
    }

    static int BigEndian(byte[] data, int offset, int count) {
      int value = 0;
      for (int i = 0; i < count; i++) value = value << 8 | data[offset + i];
      return value;
    }
  }

  public enum RenderTextureFormat {
    ARGB32 = 0
  }

  // Its pixels are never drawn, so only the size is kept.
  public sealed class RenderTexture : Texture {
    public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32) {
    }

    /// <summary>
    /// The depth and format are ignored here, while Unity keeps them on the texture.
    /// </summary>
    public RenderTexture(int width, int height, int depth, RenderTextureFormat format) {
      this.width = width;
      this.height = height;
    }
  }

  public sealed class MovieTexture : Texture {
    bool m_isPlaying;
    bool m_loop;

    public bool isPlaying {
      get { return m_isPlaying; }
    }

    public bool loop {
      get { return m_loop; }
      set { m_loop = value; }
    }

    public void Play() {
      m_isPlaying = true;
    }

    public void Pause() {
      m_isPlaying = false;
    }

    public void Stop() {
      m_isPlaying = false;
    }
  }

  public enum CameraClearFlags {
    SolidColor = 2
  }

  public sealed class Camera : Behaviour {
    bool m_orthographic;
    float m_orthographicSize = 5;
    float m_far = 1000;
    float m_depth;
    int m_cullingMask = -1;
    CameraClearFlags m_clearFlags;
    Rect m_rect = new Rect(0, 0, 1, 1);
    RenderTexture m_targetTexture;

    public bool orthographic {
      get { return m_orthographic; }
      set { m_orthographic = value; }
    }

    public float orthographicSize {
      get { return m_orthographicSize; }
      set { m_orthographicSize = value; }
    }

    public float far {
      get { return m_far; }
      set { m_far = value; }
    }

    public float depth {
      get { return m_depth; }
      set { m_depth = value; }
    }

    public int cullingMask {
      get { return m_cullingMask; }
      set { m_cullingMask = value; }
    }

    public CameraClearFlags clearFlags {
      get { return m_clearFlags; }
      set { m_clearFlags = value; }
    }

    public Rect rect {
      get { return m_rect; }
      set { m_rect = value; }
    }

    public RenderTexture targetTexture {
      get { return m_targetTexture; }
      set { m_targetTexture = value; }
    }

    public void Render() {
      // nothing to draw: the stand-in has no display
    }
  }

  public sealed class GL {
    public const int LINES = 1;

    public static void Begin(int mode) {
      // nothing to draw: the stand-in has no display
    }

    public static void Color(Color c) {
      // nothing to draw
    }

    public static void Vertex3(float x, float y, float z) {
      // nothing to draw
    }

    public static void End() {
      // nothing to draw
    }
  }

  public sealed class Graphics {
    public static void Blit(Texture source, RenderTexture dest) {
      // nothing to draw: the stand-in has no display
    }

    public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) {
      // nothing to draw
    }
  }

  public sealed class Gizmos {
    static Color s_color = Color.white;

    public static Color color {
      get { return s_color; }
      set { s_color = value; }
    }

    public static void DrawLine(Vector3 from, Vector3 to) {
      // nothing to draw: the stand-in has no display
    }
  }
}
