/*
 * Shows one sprite of an array at a time with a one-second cross-fade. All sprites are hidden at
 * construction and the first is shown; ShowNext and ShowPrevious wrap around the ends.
 */
using UnityEngine;

public class SpriteSlideshow {
  protected Sprite[] m_sprites;
  protected Sprite   m_current;
  
  protected int      m_count;
  /// <summary>
  /// A value of -1 means nothing is shown yet, so Show(0) from the constructor is not taken as the
  /// current index.
  /// </summary>
  protected int      m_index = -1;

  public SpriteSlideshow(Sprite[] sprites) {
    m_sprites = sprites;
    m_count   = m_sprites.Length;
    
    foreach(Sprite spr in m_sprites) {
      spr.Hide();
    }
    
    if(m_count > 0) {
      Show(0);
    }
  }
  
  protected virtual void HideSprite(Sprite spr) {
    spr.FadeOut(1f);
    // Hidden once the one-second fade has ended.
    spr.Invoke("Hide", 1f);
  }

  protected virtual void ShowSprite(Sprite spr) {
    // A sprite shown again while it fades out is not hidden at the end of that fade.
    spr.CancelInvoke("Hide");
    spr.Show();
    spr.FadeIn(1f);
    
    m_current = spr;
  }  
  
  public void Show(int index) {
    // An index out of range, or equal to the one already shown, is ignored; this also makes
    // stepping through an empty array do nothing.
    if(index >= m_count || index < 0 || m_index == index) { return; }
    
    if(m_current != null) { 
      HideSprite(m_current);
    }
    
    ShowSprite(m_sprites[index]);
    
    m_index = index;
  }
  
  public void ShowNext() {
    int nextIndex = m_index;
    
    nextIndex++;
    if(nextIndex >= m_count) {
      nextIndex = 0;
    }
    
    Show(nextIndex);    
  }
  
  public void ShowPrevious() {
    int prevIndex = m_index;

    prevIndex--;
    
    if(prevIndex < 0) {
      prevIndex = m_count - 1;
    }
    
    Show(prevIndex);
  }
}
