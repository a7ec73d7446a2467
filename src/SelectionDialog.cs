/*
 * Shows a paged list of icon-and-text options, lets the player pick one, and reports the chosen
 * index through the properties' callback on confirmation. The same option buttons are reused for
 * every page: page p starts at item p times the button count, and a global item index maps to the
 * button slot at index modulo button count. PropertiesUpdated picks the starting page from the
 * preselected index and lays out the page and arrows, and the arrow handlers change the page and
 * redo that layout. Listeners are added on show and removed on hide.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Dialog that has a Selection System on it. There can be several Items on it, and when one item is chosen
    /// </summary>
    public sealed class SelectionDialog : ADialogView<SelectionDialogProperties>
    {
        [SerializeField]
        private Button confirmationButton;

        [SerializeField]
        private Button upButton;

        [SerializeField]
        private Button downButton;

        [SerializeField]
        private IconTextButtonSelectionWidget[] optionButtons;

        /// <summary>
        /// Global index into the item lists, or -1 when nothing is selected; it is not limited to
        /// the visible page.
        /// </summary>
        private int currentSelectedIndex;
        private int currentPage;

        protected override void DialogLoad()
        {
        }

        protected override void DialogUnload()
        {
        }

        protected override void DialogShow()
        {
            confirmationButton.onClick.AddListener(OnConfirmationClicked);
            upButton.onClick.AddListener(OnUpCliked);
            downButton.onClick.AddListener(OnDownClicked);
        }

        protected override void DialogHide()
        {
            confirmationButton.onClick.RemoveListener(OnConfirmationClicked);
            upButton.onClick.RemoveListener(OnUpCliked);
            downButton.onClick.RemoveListener(OnDownClicked);

            for (int i = 0; i < optionButtons.Length; i++)
            {
                optionButtons[i].ItemClicked -= OnItemClicked;
                optionButtons[i].Destroy();
            }
        }

        protected override void PropertiesUpdated(SelectionDialogProperties newProperties)
        {
            // SetupPage, SetupArrows and the click handlers read the lists from oldProperties, so
            // it is set before any of them runs.
            oldProperties = newProperties;
            currentSelectedIndex = newProperties.preSelectedIndex;
            // With 4 buttons and a preselected index of 9, the dialog opens on page 2, showing
            // items 8 to 11; an index of -1 opens page 0.
            currentPage = currentSelectedIndex == -1 ? 0 : currentSelectedIndex / optionButtons.Length;

            SetTitleText(newProperties.TitleText);
            
            SetupPage();
            SetupArrows();

            OnItemClicked(newProperties.preSelectedIndex);
        }

        private void SetupPage()
        {
            for (int i = 0; i < optionButtons.Length; i++)
            {
                int itemIndex = currentPage * optionButtons.Length + i;
                if (itemIndex < oldProperties.ItemTexts.Count)
                {
                    optionButtons[i].Setup(itemIndex, oldProperties.ItemIconNames[itemIndex], oldProperties.ItemTexts[itemIndex]);
                    optionButtons[i].SetSelection(itemIndex == currentSelectedIndex);
                    // Removing the handler before adding it keeps one subscription per button
                    // however many times the page is laid out.
                    optionButtons[i].ItemClicked -= OnItemClicked;
                    optionButtons[i].ItemClicked += OnItemClicked;
                    optionButtons[i].SetActive(true);
                }
                else
                {
                    // Slots past the end of the item list are unsubscribed, destroyed and hidden.
                    optionButtons[i].ItemClicked -= OnItemClicked;
                    optionButtons[i].Destroy();
                    optionButtons[i].SetActive(false);
                }
            }
        }

        private void SetupArrows()
        {
            upButton.gameObject.SetActive(!(currentPage == 0));

            // Index of the last page: 10 items on 4 buttons give (10 - 1) / 4 = 2, so the down
            // arrow shows on pages 0 and 1; with no items, integer division gives 0 and the arrow
            // stays hidden.
            int pageCount = (oldProperties.ItemTexts.Count - 1) / optionButtons.Length;
            downButton.gameObject.SetActive(currentPage < pageCount);
        }

        private void OnItemClicked(int index)
        {
            // Clicking the item that is already selected does nothing; this also covers the call
            // from PropertiesUpdated, where the index was just set to the same value.
            if (currentSelectedIndex == index)
            {
                return;
            }

            Debug.Log("SelectionIndex: " + index);

            if (currentSelectedIndex > -1)
            {
                // Buttons are addressed by slot, so the global index is reduced modulo the button
                // count; with 4 buttons, item 9 is slot 1.
                optionButtons[currentSelectedIndex % optionButtons.Length].SetSelection(false);
            }

            currentSelectedIndex = index;
            optionButtons[index % optionButtons.Length].SetSelection(true);
        }

        private void OnConfirmationClicked()
        {
            // Passes the global index, which is -1 if nothing was chosen, before the dialog
            // closes.
            oldProperties.SuccessCallback?.Dispatch(currentSelectedIndex);
            CloseDialog();
        }

        private void OnDownClicked()
        {
            currentPage++;
            SetupPage();
            SetupArrows();
        }

        private void OnUpCliked()
        {
            currentPage--;
            SetupPage();
            SetupArrows();
        }
    }


    /// <summary>
    /// Dialog Properties for the <see cref="SelectionDialog" />
    /// </summary>
    public class SelectionDialogProperties : IUIProperties
    {
        /// <summary>
        /// Localized title text to be shown
        /// </summary>
        public string TitleText;

        /// <summary>
        /// List of Localized texts <see cref="MeadowLocalization" />
        /// </summary>
        public IList<string> ItemTexts;

        /// <summary>
        /// List of Icon names <see cref="SpriteAtlasNames" />
        /// </summary>
        public IList<string> ItemIconNames;

        /// <summary>
        /// Callback to Invoke once the Selection is confirmed
        /// </summary>
        public Action<int> SuccessCallback;
        
        /// <summary>
        /// An index number that represents a pre selected item 
        /// </summary>
        public int preSelectedIndex = -1;
    }
}
