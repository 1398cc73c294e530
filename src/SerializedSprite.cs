/*
 * Sprite that keeps its texture in a serialized field; Awake and every Texture set re-run Init
 * with the default shader.
 */
using UnityEngine;

public class SerializedSprite : Sprite {
  [HideInInspector]
  public Texture m_Texture;
  
  public SerializedSprite():base() { }
  
  public override void Awake() {
    base.Awake();
    Init(null, Texture);
	}
  
  public Texture Texture {
    get {
      return m_Texture;
    }
    
    set {
      m_Texture = value;
      Init(null, m_Texture);
    }
  }
}
