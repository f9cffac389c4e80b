/*
 * Holds a list of texts, each with an English and a Portuguese version, and returns or types out
 * the version for GameManager's current language. GetTextOutput returns an entry whole. The two
 * coroutines wait one second, clear a TextMeshPro field, add one character every m_TextSpeed
 * seconds and then enable optional buttons. A MonoBehaviour must start them with StartCoroutine,
 * since this asset cannot run them itself.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RalbeTec.SMC 
{
    public class TextData : ScriptableObject
    {
        [SerializeField]
        private float m_TextSpeed = .03f;
        [SerializeField]
        private List<TextByLanguage> m_TextArray = null;
        public List<TextByLanguage> TextArray { get => m_TextArray; }

        /// <summary>
        /// index must be from 0 to GetTextArrayLength() - 1.
        /// </summary>
        public string GetTextOutput(int index)
        {
            return GetText(m_TextArray[index]);
        }

        public int GetTextArrayLength()
        {
            return m_TextArray.Count;
        }

        public IEnumerator AnimTextTyping(int index, TextMeshProUGUI textMesh, GameObject buttonsToActivate, GameObject firstButton)
        {
            string textToAnim = GetText(m_TextArray[index]);

            yield return new WaitForSeconds(1);

            textMesh.text = "";

            // At the default 0.03 seconds per character, 100 characters take about 3 seconds after
            // the first one-second wait.
            foreach (char letter in textToAnim.ToCharArray())
            {
                textMesh.text += letter;

                yield return new WaitForSeconds(m_TextSpeed);
            }

            if(buttonsToActivate != null)
            {
                buttonsToActivate.SetActive(true);

                if (firstButton != null)
                {
                    Singleton<InputManager>.Instance.SelectCustomButton(firstButton);
                }

            }

        }

        public IEnumerator AnimCustomText(string textToAnim, TextMeshProUGUI textMesh, GameObject buttonsToActivate)
        {

            yield return new WaitForSeconds(1);

            textMesh.text = "";

            // Unlike AnimTextTyping, this also centres the text and sets the font size to 0.5, and
            // the field keeps those settings after the coroutine ends.
            textMesh.alignment = TextAlignmentOptions.Center;

            textMesh.fontSize = .5f;

            foreach (char letter in textToAnim.ToCharArray())
            {
                textMesh.text += letter;

                yield return new WaitForSeconds(m_TextSpeed);
            }

            if (buttonsToActivate != null)
            {
                buttonsToActivate.SetActive(true);
            }

        }

        private string GetText(TextByLanguage text)
        {
            string retorno;

            // Any language other than English and Portuguese falls back to English.
            switch (Singleton<GameManager>.Instance.GameData.GameLanguage)
            {
                case Languages.English:
                    retorno = text.English.Text;
                    break;
                case Languages.Portuguese:
                    retorno = text.Portuguese.Text;
                    break;

                default:
                    retorno = text.English.Text;
                    break;
            }

            return retorno;
        }

    }
}
