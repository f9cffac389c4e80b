/*
 * Serializable pair of texts, one Portuguese and one English, from which TextData picks by the
 * game language.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    [System.Serializable]
    public class TextByLanguage
    {
        [SerializeField]
        private Language m_Portuguese = new Language();
        [SerializeField]
        private Language m_English = new Language();

        public Language Portuguese { get => m_Portuguese; }
        public Language English { get => m_English; }

        [System.Serializable]
        public struct Language
        {
            [TextArea]
            public string Text;
        }
    }
}
