/*
 * Shows one sub-objective row: the description text, a complete or incomplete star, and at most
 * one icon picked by the sub-objective's runtime type. Awake swaps in the Cyrillic font when the
 * language service supplies one, and Refresh can then be called whenever the row's data changes.
 */
using CoreFramework;
using System;
using TMPro;
using UnityEngine;

namespace Goth
{
    public sealed class LSSubObjectiveUIView : MonoBehaviour
    {
        [SerializeField] private GameObject m_starComplete = null;
        [SerializeField] private GameObject m_starIncomplete = null;
        [SerializeField] private GameObject m_iconFinish = null;
        [SerializeField] private GameObject m_iconTime = null;
        [SerializeField] private GameObject m_iconShrunkenHead = null;
        [SerializeField] private GameObject m_iconScore = null;
        [SerializeField] private TextMeshProUGUI m_textDescription = null;

        private void Awake()
        {
            TMP_FontAsset cyrillicFont = GlobalDirector.Service<LanguageService>().GetCyrillicFont();

            // A null font means no swap, so the description keeps the font set on the prefab.
            if(cyrillicFont != null)
            {
                m_textDescription.font = cyrillicFont;
            }
        }

        public void Refresh(string description, Type subObjectiveType, bool complete)
        {
            m_textDescription.text = description;

            // Hide all icons.
            m_iconFinish.SetActive(false);
            m_iconTime.SetActive(false);
            m_iconShrunkenHead.SetActive(false);
            m_iconScore.SetActive(false);

            // The same flag drives both stars in opposite directions, so exactly one of them is
            // active.
            m_starComplete.SetActive(complete);
            m_starIncomplete.SetActive(!complete);

            // Types are compared for exact equality, so a subclass of a listed type, or any type
            // not listed, leaves every icon hidden.
            if (subObjectiveType == typeof(SubObjectiveTime))
            {
                m_iconTime.SetActive(true);
            }
            else if (subObjectiveType == typeof(SubObjectiveScore))
            {
                m_iconScore.SetActive(true);
            }
            else if (subObjectiveType == typeof(SubObjectiveCollect))
            {
                m_iconShrunkenHead.SetActive(true);
            }
            else if (subObjectiveType == typeof(SubObjectiveEndLevel))
            {
                m_iconFinish.SetActive(true);
            }
        }
    }
}
