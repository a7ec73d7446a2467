using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Text field in page overflow mode. A tap on the optional button shows the next page; on the
    /// last page it does nothing. Init and Dispose add and remove that listener.
    /// </summary>
    [Serializable]
    public class PageableTextWidget
    {
        [SerializeField] TMP_Text textfield;
        [SerializeField, Tooltip("Optional tap area that turns the page")] Button nextPageButton;
        [SerializeField, Tooltip("Optional, shown while another page follows")] GameObject nextPageIndicator;

        public void Init()
        {
            if (nextPageButton != null)
            {
                nextPageButton.onClick.AddListener(OnNextPageClicked);
            }
        }

        public void Dispose()
        {
            if (nextPageButton != null)
            {
                nextPageButton.onClick.RemoveListener(OnNextPageClicked);
            }
        }

        /// <summary>
        /// Keeps the shown page; call ResetPaging for new content.
        /// </summary>
        public void SetText(string text)
        {
            textfield.text = text;
            UpdateIndicator();
        }

        public void ResetPaging()
        {
            textfield.pageToDisplay = 1;
            UpdateIndicator();
        }

        public bool HasContentAnotherPage()
        {
            textfield.ForceMeshUpdate();
            return textfield.pageToDisplay < textfield.textInfo.pageCount;
        }

        public void ShowNextTextPage()
        {
            textfield.pageToDisplay++;
            UpdateIndicator();
        }

        void OnNextPageClicked()
        {
            if (HasContentAnotherPage())
            {
                ShowNextTextPage();
            }
        }

        void UpdateIndicator()
        {
            if (nextPageIndicator != null)
            {
                nextPageIndicator.SetActive(HasContentAnotherPage());
            }
        }
    }
}
