using System;
using System.Collections.Generic;

/// <summary>
/// Forbidden words for player names. Init replaces the list; HasStopWord is true when the text
/// contains any of the words, ignoring case.
/// </summary>
public class StopWordFilter : Singleton<StopWordFilter>
{
    private List<string> m_words = new List<string>();

    public void Init(List<string> filterStrList)
    {
        m_words = new List<string>();
        for (int i = 0; i < filterStrList.Count; i++)
        {
            // An empty word would match every name.
            if (!string.IsNullOrEmpty(filterStrList[i]))
            {
                m_words.Add(filterStrList[i]);
            }
        }
        Logger.Debug("StopWordFilter words: {0}", m_words.Count);
    }

    public bool HasStopWord(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        for (int i = 0; i < m_words.Count; i++)
        {
            if (text.IndexOf(m_words[i], StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }
        }
        return false;
    }
}
