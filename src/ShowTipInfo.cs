/*
 * Hands out a fixed set of tips in turn, wrapping to the first after the last. With a single tip
 * it always returns that tip and leaves the index as it is.
 */
using System.Collections.Generic;

public class ShowTipInfo
{
    int m_index;
    int m_count;
    private List<string> m_tips;

    public ShowTipInfo(string[] tips)
    {
        m_index = 0;
        m_count = tips.Length;
        m_tips = new List<string>(tips);
    }

    public int count
    {
        get { return m_count; }
    }

    public int index
    {
        get { return m_index; }
        set { m_index = value; }
    }

    public List<string> tips
    {
        get { return m_tips; }
    }

    public string GetNext()
    {
        if (m_count == 1)
            return m_tips[0];

        var result = m_tips[m_index];
        m_index++;

        // With 3 tips, the index runs 0, 1, 2, 0.
        if (m_index >= m_count)
            m_index = 0;

        return result;
    }
}
