/*
 * Runs a click-mashing minigame in which clicks fill a progress bar that drains over time.
 * RopeClick counts clicks, DoUpdate checks the count once per second through DoProgress, and the
 * drained and clamped value is sent to the power indicator every frame. Two idle seconds in a row
 * switch the drain to the fast rate until the next click. Victory stops the loop and hides the
 * indicator, and a subclass decides when to call it.
 */
using UnityEngine;

public class ClickProgressMinigame : MinigameScene
{
    /// <summary>
    /// Click thresholds per one-second check: below 0.5 progress and from 0.5 one click is enough;
    /// from 0.7 two are needed.
    /// </summary>
    protected const int stage0ClickCount = 1;
    protected const float stage1 = 0.5f;
    protected const int stage1ClickCount = 1;
    protected const float stage2 = 0.7f;
    protected const int stage2ClickCount = 2;
    /// <summary>
    /// Drain rates per second: at 0.05 a 0.1 step is lost in 2 seconds, and at 0.25 it is lost in
    /// 0.4 seconds.
    /// </summary>
    const float normalCooldownSpeed = 0.05f;
    const float fastCooldownSpeed = 0.25f;
    protected const float progressStep = 0.1f;
    protected const float checkInterval = 1f;
    protected const float powerLimit = 0.955f;

    [SerializeField]protected MGPowerIndicator m_indicator;
    protected bool m_victorious;
    protected float m_progress;
    protected float m_animTime;
    float m_cooldownSpeed = normalCooldownSpeed;
    protected float m_checkTime = 0;
    protected int m_clickCount = 0;
    protected int m_prevClickCount = 0;

    /// <summary>
    /// Any click also cancels the fast drain that idleness turned on.
    /// </summary>
    protected void RopeClick(MouseResponder mrsp)
    {

        m_clickCount++;

        m_cooldownSpeed = normalCooldownSpeed;
    }

    protected void DoProgress()
    {
        // Example: at progress 0.72 with one click in the interval, expected is 2, so no step is
        // added.
        int expected = stage0ClickCount;
        if (m_progress >= stage2)
        {
            expected = stage2ClickCount;
        }
        else if (m_progress >= stage1)
        {
            expected = stage1ClickCount;
        }
        if (m_clickCount >= expected)
        {
            m_progress += progressStep;
        }

        // Fast drain starts only after this interval and the one before it both had zero clicks.
        if (m_clickCount == 0 && m_prevClickCount == 0)
        {
            m_cooldownSpeed = fastCooldownSpeed;
        }

        m_prevClickCount = m_clickCount;
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        if (m_victorious)
        {
            return;
        }

        m_checkTime += timeDelta;
        if (m_checkTime >= checkInterval)
        {
            // Subtracting rather than zeroing keeps the leftover time, so checks stay on a
            // one-second rhythm; a single 2.5 s frame still runs only one check.
            m_checkTime -= checkInterval;
            DoProgress();
            // Resetting here makes each count cover exactly one interval.
            m_clickCount = 0;
        }

        m_progress -= timeDelta * m_cooldownSpeed;
        // Keeps the value in 0..1, which ProgressTo relies on to index its segments.
        m_progress = Mathf.Clamp01(m_progress);

        m_indicator.ProgressTo(m_progress);
    }

    protected virtual void Victory()
    {
        // Repeated calls return early, so the indicator is hidden only once.
        if (m_victorious)
            return;

        m_victorious = true;

        m_indicator.Hide();
    }
}
