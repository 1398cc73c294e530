/*
 * Base for quad-shaped elements. Init ensures a MeshRenderer and a material with the given shader.
 * Resize builds a two-triangle quad of m_width × m_height shifted by the hot spot, so the hot spot
 * sits at the object's origin, and it also creates or updates a MeshCollider on the same mesh
 * unless automatic collider creation is turned off. ChangeHotSpot moves the pivot without moving
 * the drawn image.
 */
using UnityEngine;

public class SpriteBase : GameElement {
	
  #region Basic serilized protected members
    public float m_width;
	  public float m_height;
    
    public Vector2	m_hotSpot;
    
    public bool m_omitColliderAutoCreation;
  #endregion
    
  public SpriteBase(): base() {
  }
  
  /// <summary>
  /// An existing material is reused with its shader swapped, while a new material starts white. A
  /// null shader leaves the material as it is, or absent.
  /// </summary>
  public virtual void Init(Shader shader) {
    Renderer r = gameObject.GetComponent<MeshRenderer>();
    
    if(r == null) {
      r = gameObject.AddComponent<MeshRenderer>();
      r.castShadows    = false;
      r.receiveShadows = false;
    }
    
    if(shader != null) {
      if(r.sharedMaterial == null) {
        r.sharedMaterial       = new Material(shader);
        r.sharedMaterial.color = Color.white;
      } else {
        r.sharedMaterial.shader = shader;
      }
    }
  }

  #region Material/Shader
    /// <summary>
    /// This is the renderer's shared material, so a color or shader change affects every renderer
    /// that shares it.
    /// </summary>
    public Material material {
      get {
        return renderer == null ? null : renderer.sharedMaterial; 
      }
    }
    
    public Shader shader {
      get { return material.shader; }
      set {
        if(material.shader == value || value == null) { return; }
        material.shader = value;
      }
    }
    
    public Color color {
	    get { return material.color;   }
		  set { material.color = value; }
	  }
  #endregion
    
  #region Dimentions
  
    public float width {
      get { return m_width; }
      set { m_width = value; }
    }
    
    public float height {
      get { return m_height; }
      set { m_height = value; }
    }
    
    public Vector2 hotSpot {
      get { return m_hotSpot; }
      set { m_hotSpot = value; }
    }
  #endregion
  
  #region Mesh/collider
  
    public bool omitColliderAutoCreation {
      set { m_omitColliderAutoCreation = value; }
    }
  
  
    /// <summary>
    /// With a size of 100×50 and a hot spot of (20,10), the corners run from (-20,-10) to (80,40)
    /// and the bounds centre is (30,15). The mesh is cleared first so the vertex and triangle
    /// arrays can be replaced. An existing collider that is not a MeshCollider is left unchanged.
    /// </summary>
    public virtual void Resize() {
      MeshFilter mf = GetComponent<MeshFilter>(); 
      if(mf == null) {
        mf = gameObject.AddComponent<MeshFilter>();
      }

      if(mf.sharedMesh == null) {
        mf.sharedMesh      = new Mesh();
        mf.sharedMesh.name = name + "Mesh";
      }
      
      mf.sharedMesh.Clear();
      mf.sharedMesh.subMeshCount = 1;
    
      float halfWidth  = m_width  * 0.5f;
      float halfHeight = m_height * 0.5f;
      
      mf.sharedMesh.vertices = new Vector3[] {
        new Vector3(                 0 - m_hotSpot.x,                   0 - m_hotSpot.y, 0), 
        new Vector3(                 0 - m_hotSpot.x, halfHeight * 2.0f - m_hotSpot.y, 0),
        new Vector3(halfWidth * 2.0f - m_hotSpot.x,   halfHeight * 2.0f - m_hotSpot.y, 0),
        new Vector3(halfWidth * 2.0f - m_hotSpot.x,                   0 - m_hotSpot.y, 0)
      };
    
    	mf.sharedMesh.triangles = new int[] {0, 1, 2, 2, 3, 0};
      mf.sharedMesh.RecalculateBounds();
      
      Bounds meshBounds = mf.sharedMesh.bounds;
      // The bounds centre is the quad's centre, which lies off the pivot by the hot spot.
      meshBounds.center = new Vector3(halfWidth - m_hotSpot.x, halfHeight - m_hotSpot.y, 0);
      mf.sharedMesh.bounds = meshBounds;
      
      if(!m_omitColliderAutoCreation) {
        Collider collider = gameObject.GetComponent<Collider>();
        
        if(collider == null) {
          MeshCollider meshCollider = gameObject.AddComponent<MeshCollider>();
          meshCollider.sharedMesh   = mf.sharedMesh;
        } else {
          MeshCollider meshCollider = collider as MeshCollider;
          if(meshCollider) {
            meshCollider.sharedMesh = mf.sharedMesh;
          }
        }
      }
    }
  #endregion
  
  /// <summary>
  /// newHotSpot is a world point, and its local position is added to the hot spot with z dropped.
  /// The transform then moves by the world offset from the old pivot to that point. For an
  /// unscaled, unrotated transform, the quad stays where it is on screen while the pivot lands on
  /// the point.
  /// </summary>
  public void ChangeHotSpot(Vector3 newHotSpot) {
    Vector3 oldPivot = transform.TransformPoint(Vector3.zero);
    Vector3 pGlobal = newHotSpot;
    
    Vector2 dv = transform.InverseTransformPoint(pGlobal);

    hotSpot += dv;
    transform.position += pGlobal - oldPivot;
    
    Resize();
  }

  /// <summary>
  /// The quad's centre relative to the pivot is half the size minus the hot spot. A 100×50 sprite
  /// with a hot spot of (20,10) gives a local point of (30,15).
  /// </summary>
  public void HotSpotToCenter() {
    ChangeHotSpot(transform.TransformPoint(new Vector2(width / 2, height / 2) - hotSpot));
  }
}
