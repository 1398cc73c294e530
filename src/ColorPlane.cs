/*
 * Builds a plain quad of a given size, using the ColorPlane alpha shader or falling back to
 * Unity's GUI/Text Shader.
 */
using UnityEngine;

public class ColorPlane : SpriteBase {
  public ColorPlane(): base() {}
  
  public void Init(Vector2 size) {
    Shader shader = ShaderHelper.Find("ColorPlane/Alpha");
    if(shader == null) {
      shader = Shader.Find("GUI/Text Shader");
    }
    base.Init(shader);

    m_width  = size.x;
    m_height = size.y;
    
    Resize();
  }
}
