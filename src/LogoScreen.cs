/*
 * Shows a logo until m_duration seconds pass, if that is positive, or until the logo is clicked,
 * whichever comes first. Finishing runs m_onFinish and then loads m_nextLevel when one is named.
 */
using System;
using UnityEngine;


/// <summary>
/// A Splashscreens system. Can be Used for both static images or dynamic objects(animated, video, etc)
/// </summary>
public class LogoScreen : Screen
{
    [SerializeField]
    private Sprite  m_logo;
    [SerializeField]
    private float   m_duration = -1;
    [SerializeField]
    private string  m_nextLevel = string.Empty;
    

    private bool m_finishing = false;
    protected Action m_onFinish;

    public override void Awake()
    {
        base.Awake();

        if (m_duration > 0)
        {
            this.AddTimer(m_duration, (x) => { Finish(); });
        }
        m_logo.onMouseClick += Finish;
    }

    protected void Finish(MouseResponder mrsp = null)
    {
        // The timer and a click can both arrive, but the screen finishes only once.
        if (m_finishing) return;

        m_finishing = true;
        
        if (m_onFinish != null)
            m_onFinish();

        if (m_nextLevel.Length > 0)
        {
            App.LoadLevel(m_nextLevel);
        }
    }
}
