/*
 * A textured quad built on SpriteBase. It shows one cell of a sprite sheet, animates through cells
 * with a FrameChanger, tests hits against texture alpha and can play a MovieTexture. Init chooses
 * a shader and texture, then Resize builds the mesh and sets UVs that cover one cell at the
 * top-left of the texture. Setting frame then shifts the material's texture offset to the chosen
 * cell. rowsCount and colsCount come from texture size divided by cell size, and framesCount is
 * capped by their product. DoUpdate advances the frame from the changer, and freezing pauses and
 * later resumes a playing movie.
 */
using System;
using UnityEngine;

public class Sprite : SpriteBase {
  
  private FrameChanger m_frameChanger;

  private bool         m_hitTestBoundsOnly;
  private bool         m_textureReadable;
  
  #region Basic serilized protected members
  
    public int         m_frame;
    public float       m_FPS;
    public int         m_framesCount = 1;    
    public ChangeType  m_autoPlayType = ChangeType.None;    

  #endregion
  
  #region Video 
  
    private MovieTexture m_movie;
    private bool         m_videoWasPlayingOnFreeze;
    
  #endregion
  
  public Sprite():base() {
  }

  public static Sprite Create(string name, Shader shader, Texture texture) {
    GameObject go = new GameObject(name);
    Sprite spr = go.AddComponent<Sprite>();
    spr.Init(shader, texture);
    return spr;
  }

  /// <summary>
  /// Shaders are tried in order: the given one, then Sprites/Normal from ShaderHelper, then Unity's
  /// Unlit/Texture. The texture is applied and the mesh built only when a texture is passed and the
  /// renderer has a material; with a null texture, Resize is not called here.
  /// </summary>
  public void Init(Shader shader, Texture texture) {
    if(shader == null) {
      shader = ShaderHelper.Find("Sprites/Normal");
    }
    
    if(shader == null) {
      shader = Shader.Find("Unlit/Texture");
    }
    
    base.Init(shader);

    Renderer r = gameObject.GetComponent<MeshRenderer>();
    if(r.sharedMaterial != null && texture != null) {
      r.sharedMaterial.mainTexture = texture;
      _CheckTextureReadable();
      Resize();
    }
  }
  
  public override GameElement CloneElement() {
    return Clone();
  }
  
  /// <summary>
  /// The new object has no renderer, so Init gives the clone its own material, and Resize gives it
  /// its own mesh. Width and height are copied before framesCount and frame, because both setters
  /// derive rows and columns from the cell size. A final Resize rebuilds the UVs for the copied
  /// size.
  /// </summary>
  public Sprite Clone() {
    GameObject go = new GameObject(name + "(clone)");
    
    go.transform.parent		      = transform.parent;
    
    go.transform.localPosition      = transform.localPosition;
    go.transform.localScale         = transform.localScale;
    go.transform.localRotation      = transform.localRotation;
    
    Sprite csprite = go.AddComponent<Sprite>();
    csprite.Init(material.shader, texture);
    
    csprite.material.color = material.color;
    
    csprite.width       = width;
    csprite.height      = height;
    
    csprite.hotSpot     = hotSpot;
    csprite.framesCount = framesCount;
    csprite.frame       = frame;
    csprite.FPS         = FPS;
    
    csprite.gameObject.layer = gameObject.layer;
    
    csprite.autoPlaytype = autoPlaytype;
    
    csprite.opacity     = opacity;
    
    csprite.Resize();
    
    return csprite;
  }
  
  #region MonoBehaviour functions
  /// <summary>
  /// The texture is checked for readability again here, and the serialized autoplay mode starts the
  /// animation when it is not None.
  /// </summary>
  public virtual void Start() {
    _CheckTextureReadable();
    
    if(m_autoPlayType != ChangeType.None) {
      PlayAnimation(m_autoPlayType);
    }
  }
  
  /// <summary>
  /// Readability is probed by reading pixel (0,0), because Unity throws UnityException for a
  /// texture that is not readable. A texture that is not a Texture2D, such as a movie, counts as
  /// unreadable.
  /// </summary>
  protected void _CheckTextureReadable() {
    m_textureReadable = false;
    try {
      Texture2D tex = texture as Texture2D;
      if(tex != null) {
        tex.GetPixel(0, 0);
        m_textureReadable = true;
      }
    } catch (UnityException) {
      m_textureReadable = false;
    } catch (InvalidCastException) {
      m_textureReadable = false;
    }
  }
  #endregion
  
  #region Textures 
  
  /// <summary>
  /// A null value or the current texture is ignored. Resize keeps a nonzero cell size, so the cell
  /// size set for the old texture carries over to the new one.
  /// </summary>
  public Texture texture { 
    get { return material == null ? null : material.mainTexture;  }
    set {
      if(material.mainTexture == value || value == null) { return; }
      material.mainTexture = value;
      Resize();
      _CheckTextureReadable();
    }
  }  
  
  /// <summary>
  /// m_height is a float, so the division is in floating point and then rounded; a 256-pixel
  /// texture with 64-pixel cells gives 4 rows. With no texture or zero cell height the result is 1.
  /// The setter changes the cell height, so 4 rows of a 256-pixel texture gives 64, but it does not
  /// call Resize.
  /// </summary>
  public int rowsCount {
    get {
      Texture tex = texture;
      return tex == null || m_height == 0 ? 1 : Mathf.RoundToInt(tex.height / m_height);
    }
    
    set {
      Texture tex = texture;
      if(tex == null || value <= 0) { return; }
      m_height = 1f * tex.height / value;
    }
  }
  
  public int colsCount {
    get {
      Texture tex = texture;
      return tex == null || m_width == 0 ? 1 : Mathf.RoundToInt(tex.width / m_width);
    }
    
    set {
      Texture tex = texture;
      if(tex == null || value <= 0) { return; }
      m_width = 1f * tex.width / value;
    }
  }
  
  /// <summary>
  /// The setter clamps the value to between 1 and rows × columns: on a 4×4 sheet, 20 becomes 16 and
  /// 0 becomes 1. The getter returns the stored field as it is.
  /// </summary>
  public int framesCount {
    get {
      return m_framesCount;
    }
    
    set {
      int maxFrames = rowsCount * colsCount;
      m_framesCount = value > maxFrames ? maxFrames : value;
      if(m_framesCount < 1) { m_framesCount = 1; }
    }
  }
  #endregion
  
  #region Frame properties
  
  public float FPS {
    get { return m_FPS; }
    set {
      m_FPS = value;
    }
  }  
  
  public ChangeType autoPlaytype {
    get { return m_autoPlayType; }
    set { m_autoPlayType = value; }
  }
  
  public FrameChanger PlayAnimation(ChangeType type = ChangeType.StartToEnd) {
    return PlayAnimation(type, 0, framesCount - 1);
  }
  
  /// <summary>
  /// Returns null without playing for a single-frame sprite or an FPS of 0. One FrameChanger is
  /// reused and its onFinish is cleared on each call, so a caller must set it on the returned
  /// object afterwards.
  /// </summary>
  public FrameChanger PlayAnimation(ChangeType type, int startFrame, int endFrame) {
    if(framesCount < 2 || FPS == 0) { return null; }
    
    frame = startFrame;
    
    if(m_frameChanger == null) {
      m_frameChanger = new FrameChanger();
    }
    
    m_frameChanger.onFinish   = null;
    m_frameChanger.fps        = FPS;
    
    m_frameChanger.mode       = type;
    
    m_frameChanger.startFrame = startFrame;
    m_frameChanger.endFrame   = endFrame;
    
    m_frameChanger.Play();
    
    return m_frameChanger;
  }
  
  public void StopAnimation() {
    if(m_frameChanger != null) {
      m_frameChanger.Stop();
    }
  }
  
  /// <summary>
  /// The setter ignores an unchanged value, a missing mesh, or a texture holding a single cell.
  /// Otherwise the value wraps into 0 to max-1: with 16 cells, 17 becomes 1 and -1 becomes 15,
  /// since C# % keeps the sign.
  /// </summary>
  public int frame {
    get { return m_frame; }
    set {
      if(value == m_frame) { return; }
      
      MeshFilter mf = GetComponent<MeshFilter>();
      if(mf == null || mf.sharedMesh == null) { return; }

      int rows      = rowsCount;
      int cols      = colsCount;
      int maxFrames = rows * cols;
      
      if(rows <= 1 && cols <= 1) { return; }
      
      m_frame = value;
      m_frame = m_frame % maxFrames; if(m_frame < 0) { m_frame += maxFrames;     }
      
      ScrollUV();
    }
  }
  
  /// <summary>
  /// Nothing happens without a texture. A zero cell size falls back to the full texture size, and
  /// the base quad must exist before ResizeUV writes its UVs.
  /// </summary>
  public override void Resize() {
    if(texture == null) {
      return;
    }
    
    if(m_width == 0) {
      m_width = texture.width;
    }
    
    if(m_height == 0) {
      m_height = texture.height;
    }
    
    base.Resize();
    ResizeUV();
  }
  
  /// <summary>
  /// The UVs cover the top-left cell. With a 64-pixel cell on a 256-pixel texture, uvx is 0.25, so
  /// u runs from 0 to 0.25 and v from 0.75 to 1. The vertex order matches SpriteBase's quad:
  /// bottom-left, top-left, top-right, bottom-right.
  /// </summary>
  public void ResizeUV() { 
    MeshFilter mf = GetComponent<MeshFilter>(); 
    
	  float uvx = Mathf.Clamp01(m_width / (float)texture.width);
	  float uvy = Mathf.Clamp01(m_height / (float)texture.height);
    mf.sharedMesh.uv = new Vector2[] {
      new Vector2(   0, 1 - uvy), 
      new Vector2(   0,       1), 
      new Vector2( uvx,       1), 
      new Vector2( uvx, 1 - uvy), 
    };
	}
  
  /// <summary>
  /// Frames run left to right and then top to bottom. On a 4×4 sheet, frame 6 gives offsetX 2/4 =
  /// 0.5 and offsetY (6/4 = 1)/4 = 0.25. Applied as (0.5, -0.25), this moves one row down, because
  /// the base UVs start at the top.
  /// </summary>
  public void ScrollUV() {
    int tilesHorizontal = colsCount;
    int tilesVertical   = rowsCount;
    
    float offsetX = tilesHorizontal <= 1 ? 0 : (frame % tilesHorizontal) / (float)tilesHorizontal;
    float offsetY = tilesVertical   <= 1 || tilesHorizontal <= 0 ? 0 : (frame / tilesHorizontal) / (float)tilesVertical;
    
    material.SetTextureOffset("_MainTex", new Vector2(offsetX, -offsetY));
  }
  #endregion
  
  // alpha tests  
  public bool hitTestBoundsOnly {
    get { return m_hitTestBoundsOnly; }
    set { m_hitTestBoundsOnly = value; }
  }
  
  /// <summary>
  /// A hidden sprite never hits, a bounds-only sprite always hits, and otherwise any alpha above 0
  /// at the hit UV counts.
  /// </summary>
  public override bool HitTest(RaycastHit hit) {
    if(!visible) { return false; }
    if(m_hitTestBoundsOnly) { return true; }
		return AlphaTest(hit.textureCoord, 0);
	}
  
  /// <summary>
  /// An unreadable texture counts as a hit everywhere. The UV is scaled to pixels, so u 0.5 on a
  /// 128-pixel texture reads x 64, and the alpha there must be strictly above the threshold.
  /// </summary>
  public bool AlphaTest(Vector2 textureCoord, float alphaThreshold) {
		if (material == null || material.mainTexture == null) { return false; }
    
    if (!m_textureReadable) { return true; }
    
    Texture2D tex = (Texture2D)material.mainTexture;
    float x       = tex.width  * textureCoord.x;
    float y       = tex.height * textureCoord.y;
    return tex.GetPixel((int)x, (int)y).a > alphaThreshold;
	}
    
  // test window
  public void DrawAlphaTestRegion() {
    Texture2D tex = (Texture2D)material.mainTexture;
    if(tex != null) {
      try {
        tex.GetPixel(0, 0);
      } catch(UnityException) {
        return;
      }
    } else {
      return;
    }
    
    MeshFilter mf = GetComponent<MeshFilter>();
    if(mf == null || mf.sharedMesh == null) { return; }

    int xmin = (int)(mf.sharedMesh.uv[0].x * tex.width);
    int xmax = (int)(mf.sharedMesh.uv[2].x * tex.width);

    int ymin = (int)(mf.sharedMesh.uv[0].y * tex.height);
    int ymax = (int)(mf.sharedMesh.uv[1].y * tex.height);
    
    float px = transform.position.x;
    float py = transform.position.y;
    
    float w1 = hotSpot.x;
    float w2 = m_width - hotSpot.x;
    
    float h1 = hotSpot.y;
    float h2 = m_height - hotSpot.y;
    
    DrawingUtilities.colorMaterial.SetPass(0);
    GL.Begin(GL.LINES);
    GL.Color(Color.green);
    
    GL.Vertex3(px - w1, py - h1, -9999); GL.Vertex3(px - w1, py + h2, -9999);
    GL.Vertex3(px + w2, py - h1, -9999); GL.Vertex3(px + w2, py + h2, -9999);
    
    GL.Vertex3(px - w1, py - h1, -9999); GL.Vertex3(px + w2, py - h1, -9999);
    GL.Vertex3(px - w1, py + h2, -9999); GL.Vertex3(px + w2, py + h2, -9999);
    
    GL.End();
    
    GL.Begin(GL.LINES);
    
    for(int x = xmin; x < xmax; x += 2) {
      for(int y = ymin; y < ymax; y += 2) {
        if(tex.GetPixel(x, y).a > 0) {
          
          float dx = px - w1 + x - xmin;
          float dy = py - h1 + y - ymin;
          
          GL.Vertex3(dx, dy, -9999);
          GL.Vertex3(dx, dy + 1, -9999);
        }
      }
    }
    
    GL.End();
  }
  
  /// <summary>
  /// Drawing happens only when the local switch is true, on objects not named like a layer or
  /// background, while the mouse is over and pressed, and under a HiddenObjectScene root.
  /// </summary>
  public void OnRenderObject() {
    bool drawAlphaTestRegion = false; 
    
    if(drawAlphaTestRegion) {
      if(name.Contains("layer") || name == "background") { return; }
      if(m_mouseOver && m_mouseDown) {
        HiddenObjectScene scene = transform.root.gameObject.GetComponent<HiddenObjectScene>();
        if(scene != null) {
          DrawAlphaTestRegion();
        }
      }
    }
  }
  
  #region MonoBehaviour functions
  
  /// <summary>
  /// The update is skipped while invisible. The changer takes the current frame and the time delta
  /// and returns the next frame, which the frame setter then wraps and scrolls.
  /// </summary>
  public override void DoUpdate(float timeDelta) {
    base.DoUpdate(timeDelta);
    
    if(m_frameChanger != null && visible) { // here update sprite animation
      frame = m_frameChanger.DoUpdate(frame, timeDelta); // object can be paused, so need force update
    }
  }
  
  /// <summary>
  /// Destroys the mesh and material held by this object's MeshFilter and MeshRenderer, which Resize
  /// and Init create when they are missing.
  /// </summary>
  protected virtual void OnDestroy() {
    MeshFilter mf = gameObject.GetComponent<MeshFilter>();
    
    if(mf != null && mf.sharedMesh) {
      Destroy(mf.sharedMesh);
    }
    
    Renderer r = gameObject.GetComponent<MeshRenderer>();

    if(r != null && r.sharedMaterial) {
      Destroy(r.sharedMaterial);
    }
  }
  
  private void OnDrawGizmos() {
  }
    
  #endregion
  
  #region Movies
    
	/// <summary>
	/// Once found, the movie is cached. Until then, each access checks again whether the main
	/// texture is a MovieTexture, and null is returned while it is not.
	/// </summary>
	public MovieTexture movie {
		get {
			if(m_movie != null) { return m_movie; }
      
			if(renderer != null && renderer.sharedMaterial != null && renderer.sharedMaterial.mainTexture != null) {
				m_movie = renderer.sharedMaterial.mainTexture as MovieTexture;
			}
      
			return m_movie;
		}
	}
    
	public void PlayVideo(bool loop = false) {
		if(movie != null) {
			m_movie.loop = loop;
			m_movie.Play();
		}
	}
    
	public void PauseVideo() {
		if(movie != null) {
			m_movie.Pause();
		}
	}
    
	public void StopVideo() {
		if(movie != null) {
			m_movie.Stop();
		}
	}
  #endregion
  
  #region Callbacks
  
  /// <summary>
  /// Whether the movie was playing is remembered, so OnUnFreeze resumes only a movie that this
  /// freeze paused.
  /// </summary>
  public override void OnFreeze() {
    base.OnFreeze();
    
    if(movie != null) {
      m_videoWasPlayingOnFreeze = m_movie.isPlaying;
      
      if(m_videoWasPlayingOnFreeze) {
        m_movie.Pause();
      }
    }
  }

  public override void OnUnFreeze() {
    base.OnUnFreeze();
    
    if(movie != null && m_videoWasPlayingOnFreeze) {
      m_movie.Play();
    }
  }  
  #endregion
}
