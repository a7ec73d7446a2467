/*
 * Builds a row of tabs from setup objects by cloning a template and tracks which one is selected.
 * spawnedTabs and idTable are parallel arrays indexed by tab position, with idTable holding each
 * tab's UniqueId; oldSelected holds the selected position or -1. Clicks arrive through
 * OnTabClicked, which answers a disabled tab with a tooltip. For any other tab it restyles the old
 * and new tab and raises TabSelected with the unique id. Setup must run before SwitchToTab,
 * SwitchToTabIndex or UpdateTab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    public class TabsWidget
    {
        [Header("Components"), SerializeField]
        private RectTransform tabsParent;
        [SerializeField]
        private TabComponent template;
        [SerializeField]
        private Sprite lockIcon;
        [SerializeField]
        private Sprite activeTabSprite;
        [SerializeField]
        private Sprite inactiveTabSprite;
        [SerializeField]
        private Sprite disabledTabSprite;

        public event Action<int> TabSelected;

        private TabComponent[] spawnedTabs;
        private int[] idTable;
        private int oldSelected = -1;

        /// <summary>
        /// The selected tab's UniqueId, or -1 when none is selected.
        /// </summary>
        public int CurrentTab => oldSelected != -1 ? idTable[oldSelected] : oldSelected;

        public void Setup(IList<ITabSetupVO> tabVOs, int preSelectId = -1)
        {
            if (template == null)
            {
                return;
            }

            // The template stays inactive, so it never appears as an extra tab.
            template.gameObject.SetActive(false);

            if (spawnedTabs != null)
            {
                Dispose();
            }

            if (tabVOs.Count == 0)
            {
                return;
            }

            var tabCount = tabVOs.Count;

            spawnedTabs = new TabComponent[tabCount];
            idTable = new int[tabCount];

            // Default to the first tab: with ids 10, 20, 30 and no preselection, position 0 is
            // selected. With duplicate ids, every match is styled as preselected and the last one
            // becomes oldSelected.
            if (preSelectId < 0)
            {
                preSelectId = tabVOs[0].UniqueId;
            }

            for(var index = 0; index < tabCount; index++)
            {
                var setupData = tabVOs[index];
                idTable[index] = setupData.UniqueId;
                var isPreselected = idTable[index] == preSelectId;
                spawnedTabs[index] = SpawnTab(tabVOs[index], isPreselected);
                spawnedTabs[index].Index = index;
                if (isPreselected)
                {
                    oldSelected = index;
                }
            }
        }

        public void Dispose()
        {
            if(spawnedTabs == null)
            {
                return;
            }
            for (int i = 0; i < spawnedTabs.Length; i++)
            {
                // Destroy takes effect after the current update loop, not at once.
                GameObject.Destroy(spawnedTabs[i].gameObject);
            }
            spawnedTabs = null;
        }

        public bool SwitchToTab(int tabId)
        {
            // The first position holding the id wins; an unknown id logs a warning and returns
            // false.
            for(var index = 0; index < idTable.Length; index++)
            {
                if(idTable[index] == tabId)
                {
                    return SwitchToTabIndex(index);
                }
            }

            GGLog.LogWarning($"Can't find tab with id {tabId}", LogMessageType.UserInterface);
            return false;
        }

        public bool SwitchToTabIndex(int index)
        {
            // Selecting the tab that is already selected changes nothing and returns false.
            if (oldSelected != index)
            {
                if (oldSelected > -1)
                {
                    var oldTab = spawnedTabs[oldSelected];
                    // The previous tab returns to its disabled or inactive look and becomes
                    // clickable again.
                    oldTab.SetBackgroundImage(oldTab.IsInactive ? disabledTabSprite : inactiveTabSprite);
                    oldTab.Interactable = true;
                    oldTab.SetTitleTextVisibility(false);
                }

                spawnedTabs[index].SetBackgroundImage(activeTabSprite);
                // The selected tab is made non-interactable, so clicking it again does nothing.
                // This method never raises TabSelected; only clicks do.
                spawnedTabs[index].Interactable = false;
                spawnedTabs[index].SetTitleTextVisibility(isVisible: true);
                oldSelected = index;
                return true;
            }

            return false;
        }

        private TabComponent SpawnTab(ITabSetupVO setupVO, bool isPreselected)
        {
            var result = GameObject.Instantiate(template, tabsParent, false);
            result.TabClicked += OnTabClicked;
            // Inactive tabs show the lock sprite's name instead of their own icon.
            result.SetImage(setupVO.IsInactive ? lockIcon.name : setupVO.IconName);
            result.SetTitleText(setupVO.TitleText);
            result.SetTitleTextVisibility(isPreselected);
            result.Interactable = !isPreselected;
            result.IsInactive = setupVO.IsInactive;
            result.DisableReason = setupVO.IsInactive ? setupVO.IsInactiveText : null;
            // Background priority: disabled first, then active, then inactive.
            result.SetBackgroundImage(setupVO.IsInactive ? disabledTabSprite : isPreselected ? activeTabSprite : inactiveTabSprite);
            // Hidden tabs still keep their position in both arrays.
            result.gameObject.SetActive(!setupVO.IsHidden);
            return result;
        }

        private void OnTabClicked(int index)
        {
            if (index == oldSelected)
            {
                return;
            }

            // A blocked tab shows its reason as a tooltip and stays unselected.
            if(spawnedTabs[index].DisableReason != null)
            {
                TooltipService.DropTooltip(spawnedTabs[index].DisableReason, spawnedTabs[index].transform.position, FarmSpaceType.Screenspace, -200);
                return;
            }

            SwitchToTabIndex(index);
            TabSelected?.Dispatch(idTable[index]);
        }

        public void UpdateTab(ITabSetupVO setupVO)
        {
            if(spawnedTabs == null)
            {
                return;
            }
            
            // setupVO.Index is a position in spawnedTabs and must be below the tab count, or this
            // throws IndexOutOfRangeException.
            var tabToUpdate = spawnedTabs[setupVO.Index];
            if(tabToUpdate == null)
            {
                return;
            }

            // Read before SetTitleText hides the title; it shows whether this tab is the selected
            // one, which decides the visibility and background below.
            bool isTitleVisible = tabToUpdate.IsTitleVisible;
            tabToUpdate.SetImage(setupVO.IsInactive ? lockIcon.name : setupVO.IconName);
            tabToUpdate.SetTitleText(setupVO.TitleText);
            tabToUpdate.SetTitleTextVisibility(isTitleVisible);
            tabToUpdate.IsInactive = setupVO.IsInactive;
            tabToUpdate.SetBackgroundImage(setupVO.IsInactive ? disabledTabSprite : isTitleVisible ? activeTabSprite : inactiveTabSprite);
            tabToUpdate.gameObject.SetActive(!setupVO.IsHidden);
            tabToUpdate.DisableReason = setupVO.IsInactive ? setupVO.IsInactiveText : null;

            // The indicator sprite is loaded only when the indicator is shown.
            if (setupVO.ShowIndicator)
            {
                tabToUpdate.SetIndicatorImage(setupVO.IndicatorSpriteName);
                tabToUpdate.SetIndicatorVisibility(true);
            }
            else
            {
                tabToUpdate.SetIndicatorVisibility(false);
            }
        }

        public void HideAllTabs()
        {
            if(tabsParent != null)
            {
                tabsParent.gameObject.SetActive(false);
            }
        }

        public void ShowAllTabs()
        {
            if (tabsParent != null)
            {
                tabsParent.gameObject.SetActive(true);
            }
        }
    }
}
