/*
 * Reads subtitles from SubRip-style text or from an XML node into a dictionary sorted by id.
 * MoveNext then hands them out one at a time in id order. Each Parse clears earlier subtitles and
 * restarts the enumerator, so Parse must run before MoveNext. A null source returns false and
 * keeps nothing new.
 */
using UnityEngine;
using System.IO;
using System.Globalization;
using System.Xml;

using System.Collections.Generic;

public class MovieSubtitles
{
    public class Subtitle
    {
        public int      id			= -1;
        public float	startTime	= -1.0f;
        public float	endTime		= -1.0f;
        public string	text		= string.Empty;
        public string   audio		= string.Empty;
    }

    /// <summary>
    /// A struct held in a field, so each MoveNext call advances this copy's position.
    /// </summary>
    SortedDictionary<int, Subtitle>.Enumerator	m_subtitlesEnumerator;
    SortedDictionary<int, Subtitle>				m_subtitles = new SortedDictionary<int, Subtitle>();

    public Subtitle MoveNext()
    {
        // Returns null once every subtitle has been handed out.
        if (m_subtitlesEnumerator.MoveNext())
            return m_subtitlesEnumerator.Current.Value;
        return null;
    }

    /// <summary>
    /// Reads fixed character positions from a time line, without checking the separators. For
    /// example, 00:01:02,500 --&gt; 00:01:04,250 gives start 62.5 and end 64.25 seconds.
    /// </summary>
    private void ParseSubtitleTime(string time, out float start, out float end)
    {
        start = -1;
        end = -1;
        int h1 = int.Parse(time.Substring(0, 2));
        int m1 = int.Parse(time.Substring(3, 2));
        int s1 = int.Parse(time.Substring(6, 2));
        int ms1 = int.Parse(time.Substring(9, 3));

        start = h1 * 60 * 60 + m1 * 60 + s1 + ms1 / 1000f;

        int h2 = int.Parse(time.Substring(17, 2));
        int m2 = int.Parse(time.Substring(20, 2));
        int s2 = int.Parse(time.Substring(23, 2));
        int ms2 = int.Parse(time.Substring(26, 3));

        end = (h2 * 60 * 60 + m2 * 60 + s2 + ms2 / 1000f);
    }

    public bool Parse(TextAsset subtitles)
    {
        if (subtitles == null)
        {
            m_subtitlesEnumerator.Dispose();
            return false;
        }

        m_subtitles.Clear();
        using (StreamReader sr = new StreamReader(new MemoryStream(subtitles.bytes)))
        {
            string sLine = string.Empty;
            bool expectingId = true;
            Subtitle s = null;
            while ((sLine = sr.ReadLine()) != null)
            {
                // The id line is followed at once by the time line, read here, so the loop's next
                // line is the first text line.
                if (expectingId)
                {
                    int sid = int.Parse(sLine);

                    expectingId = false;

                    s = new Subtitle();
                    sLine = sr.ReadLine();
                    if (sLine != null)
                    {
                        ParseSubtitleTime(sLine, out s.startTime, out s.endTime);
                        s.id = sid;
                    }

                    // A repeated id makes Add throw.
                    m_subtitles.Add(sid, s);
                    continue;
                }

                // A blank line ends the subtitle, and the next line is taken as an id. Text lines
                // in between are joined with newlines.
                if (sLine == string.Empty || sLine.Length == 0)
                {
                    expectingId = true;
                    continue;
                }

                if (s.text.Length > 0)
                    s.text += "\n";

                s.text += sLine;
            }
        }

        m_subtitlesEnumerator = m_subtitles.GetEnumerator();

        return true;
    }

    public bool Parse(XmlNode subtitlesNode)
    {
        if (subtitlesNode == null)
        {
            m_subtitlesEnumerator.Dispose();
            return false;
        }

        m_subtitles.Clear();

        // Each Subtitle node needs id, timeStart, timeEnd and text attributes. Times are plain
        // seconds with a decimal point, whatever the current culture.
        XmlNodeList subtitles = subtitlesNode.SelectNodes("Subtitle");

        for (int i = 0; i < subtitles.Count; ++i)
        {
            XmlNode subtitleNode = subtitles[i];

            Subtitle subtitle			= new Subtitle();
            subtitle.id				= int.Parse(subtitleNode.Attributes.GetNamedItem("id").Value);
            subtitle.startTime		= float.Parse(subtitleNode.Attributes.GetNamedItem("timeStart").Value, CultureInfo.InvariantCulture);
            subtitle.endTime		= float.Parse(subtitleNode.Attributes.GetNamedItem("timeEnd").Value, CultureInfo.InvariantCulture);
            subtitle.text			= subtitleNode.Attributes.GetNamedItem("text").Value;

            // As in the text form, a repeated id makes Add throw.
            m_subtitles.Add(subtitle.id, subtitle);
        }

        m_subtitlesEnumerator = m_subtitles.GetEnumerator();
        
        return true;
    }
}
