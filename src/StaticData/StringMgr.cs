using System.Collections.Generic;
using UnityEngine;

namespace StaticData
{
    /// <summary>
    /// Texts of StaticData/String.xml by key, in Chinese or English after the system language.
    /// StaticDataMgr.LoadData fills it.
    /// </summary>
    public static class StringMgr
    {
        static Dictionary<string, string[]> sTexts = new Dictionary<string, string[]>();

        public static bool IsChinese
        {
            get
            {
                return Application.systemLanguage == SystemLanguage.Chinese ||
                    Application.systemLanguage == SystemLanguage.ChineseSimplified ||
                    Application.systemLanguage == SystemLanguage.ChineseTraditional;
            }
        }

        /// <summary>
        /// The text of key in the current language; the key itself when there is none.
        /// </summary>
        public static string Get(string key)
        {
            string[] texts;
            if (!sTexts.TryGetValue(key, out texts))
            {
                Debug.LogWarning("StringMgr: no text for key " + key);
                return key;
            }
            return IsChinese ? texts[0] : texts[1];
        }

        public static void Clear()
        {
            sTexts.Clear();
        }

        public static void Add(string key, string textCN, string textEN)
        {
            sTexts[key] = new string[] { textCN, textEN };
        }
    }
}
