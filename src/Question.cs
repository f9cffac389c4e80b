/*
 * Serializable quiz question with a Portuguese and an English version, each holding the question
 * text and a list of answers, where each answer has its text and a flag marking it correct.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalbeTec.SMC
{
    [System.Serializable]
    public class Question
    {
        [SerializeField]
        private Language m_Portuguese = default;
        [SerializeField]
        private Language m_English = default;

        public Language Portuguese { get => m_Portuguese; }
        public Language English { get => m_English; }



        [System.Serializable]
        public struct Language
        {
            [TextArea]
            public string QuestionString;

            [SerializeField]
            private List<Answer> m_Answers;
            public List<Answer> Answers { get => m_Answers; }

        }

        [System.Serializable]
        public struct Answer
        {
            [TextArea]
            [SerializeField]
            private string m_Answer;
            public string Text { get => m_Answer; }

            /// <summary>
            /// Nothing here limits how many answers in a list are marked correct, or requires any
            /// to be.
            /// </summary>
            [SerializeField]
            private bool m_IsCorrectAnswer;
            public bool IsCorrectAnswer { get => m_IsCorrectAnswer; }
        }
    }


}
