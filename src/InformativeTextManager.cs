/*
 * Loads a JSON list of strings from Resources once, on first use of Instace, and hands the strings
 * out in a shuffled rotation.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class InformativeTextManager
{
    private const string TEXTS_LOCATION = "InformativeTexts/Texts";

    private static InformativeTextManager m_instance;
    private List<string> m_texts;

    private InformativeTextManager()
    {
        m_texts = new List<string>();

        var textsList = JsonConvert.DeserializeObject<List<string>>(Resources.Load<TextAsset>(TEXTS_LOCATION).text);

        // Moving random picks out of textsList until it is empty shuffles every text into m_texts.
        while (textsList.Count > 0)
        {
            var index = Random.Range(0, textsList.Count);
            m_texts.Add(textsList[index]);
            textsList.RemoveAt(index);
        }
    }

    public static InformativeTextManager Instace
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new InformativeTextManager();
            }

            return m_instance;
        }
    }

    public string GetRandomText()
    {
        // The first text moves to the end, so each text comes once before any repeats, in the same
        // order every round: A, B, C gives A, B, C, A.
        var text = m_texts[0];
        m_texts.RemoveAt(0);
        m_texts.Add(text);

        return text;
    }
}
