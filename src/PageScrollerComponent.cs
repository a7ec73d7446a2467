/*
 * Keeps a row of page dots in step with the EnhancedScroller on the same object, treating each
 * cell as one page. Awake hooks the scroller callbacks. A cell visibility change initializes
 * PageDisplayWidget with the cell count and current index. Scrolling, scroll stops and snaps then
 * compare the scroller's current index with the selected dot and, when they differ, move the
 * selection and play a page-switch sound. PageDisplayWidget pools dot images: it moves them
 * between a shown list and a hidden list, creates one from the prefab only when none is hidden,
 * and swaps sprites to mark the selected page.
 */
namespace PELSALIA.AoK
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(EnhancedUI.EnhancedScroller.EnhancedScroller))]
    public class PageScrollerComponent : MonoBehaviour
    {
        [SerializeField]
        private PageDisplayWidget pageWidget;
        
        private int CurrentPage => pageWidget.CurrentPage;
        private EnhancedUI.EnhancedScroller.EnhancedScroller Scroller;

        private bool isInitialized;
        
        private void Awake()
        {
            Scroller = GetComponent<EnhancedUI.EnhancedScroller.EnhancedScroller>();
            // Plain assignment replaces any handler already set on these three callbacks, while
            // the snap event is added to.
            Scroller.scrollerScrolled = OnScroll;
            Scroller.scrollerScrollingChanged = OnScrollingChanged;
            // Runs on every visibility change, so the dots are set up again with the current cell
            // count each time; the PageCount setter skips rebuilding when the count is unchanged.
            Scroller.cellViewVisibilityChanged = InitPageWidget;
            Scroller.scrollerSnapped += OnScrollerSnapped;
        }

        private void OnScrollerSnapped(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedUI.EnhancedScroller.EnhancedScrollerCellView cellView)
        {
            CheckCurrentPage();
        }

        private void InitPageWidget(EnhancedUI.EnhancedScroller.EnhancedScrollerCellView cell)
        {
            pageWidget.Init(Scroller.NumberOfCells, Scroller.GetCurrentIndex());
            isInitialized = true;
        }

        private void CheckCurrentPage()
        {
            // Ignores scroll events that arrive before the first initialization.
            if (isInitialized)
            {
                int currentPage = Scroller.GetCurrentIndex();
                // The scroller's current index is used as the page number; the sound only plays
                // when the page really changes.
                if (currentPage != CurrentPage)
                {
                    pageWidget.SetSelectedPage(currentPage);
                    AudioService.PlayInteractionSound(InteractionSoundType.PageSwitch);
                }
            }
        }

        private void OnScroll(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, Vector2 val, float scrollPosition)
        {
            CheckCurrentPage();
        }

        private void OnScrollingChanged(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, bool isScrolling)
        {
            // Only the change to not scrolling triggers a check, so the final page is caught even
            // without a further scroll event.
            if (!isScrolling)
            {
                CheckCurrentPage();
            }
        }
    }

    /// <summary>
    /// A Widget representing page icons
    /// </summary>
    [System.Serializable]
    public class PageDisplayWidget
    {
        /// <summary>
        /// page prefab
        /// </summary>
        [SerializeField]
        private GameObject pagePrefab;

        /// <summary>
        /// Pages Parent
        /// </summary>
        [SerializeField]
        private Transform pagesParent;

        /// <summary>
        /// icon to be used for selected Page
        /// </summary>
        [SerializeField]
        private Sprite activePageIcn;

        /// <summary>
        /// icon to be used for inactive page
        /// </summary>
        [SerializeField]
        private Sprite inactivePageIcn;

        /// <summary>
        /// if the page icons should be active
        /// </summary>
        [SerializeField]
        private bool showWidget = true;

        /// <summary>
        /// the spawned pages
        /// </summary>
        private readonly List<Image> spawnedPages = new List<Image>(3);
        /// <summary>
        /// hidden pages
        /// </summary>
        private readonly List<Image> inactivePages = new List<Image>(3);

        /// <summary>
        /// Selected Page
        /// </summary>
        private Image SelectedPage;
        /// <summary>
        /// Amount of pages
        /// </summary>
        private int pageCount;
        /// <summary>
        /// Amount of pages
        /// </summary>
        private int PageCount
        {
            // Only an actual change rebuilds the dots. A magnitude above 50 is reset to 1, e.g. 60
            // becomes 1, which Init then hides as a single page.
            set
            {
                if (value != pageCount)
                {
                    if (Mathf.Abs(value) > 50)
                    {
                        value = 1;
                    }
                    pageCount = value;
                    SetupPages();
                }
            }
        }

        /// <summary>
        /// Get the Current Page
        /// </summary>
        public int CurrentPage
        {
            get
            {
                // Position of the selected image in the shown list; 0 when nothing is selected or
                // the selected dot has been hidden.
                var index = spawnedPages.IndexOf(SelectedPage);
                return index < 0 ? 0 : index;
            }
        }

        /// <summary>
        /// Set the active Sprite
        /// </summary>
        private Sprite activeSprite;
        /// <summary>
        /// Set the inactive Sprite
        /// </summary>
        private Sprite inactiveSprite;

        /// <summary>
        /// Init the Page Dots
        /// </summary>
        /// <param name="initPageCount"></param>
        /// <param name="selectedPage"></param>
        public void Init(int initPageCount, int selectedPage = 0)
        {
            // With the widget switched off, nothing is set up or shown.
            if (!showWidget)
                return;

            PageCount = initPageCount;
            // Zero or one page hides the whole row.
            if (pageCount > 1)
            {
                // Caps the selection at the last page, e.g. index 7 with 5 pages becomes 4.
                selectedPage = Mathf.Min(selectedPage, pageCount-1);
                SetSelectedPage(selectedPage);
                SetActive(true);
            }
            else
            {
                SetActive(false);
            }
        }

        /// <summary>
        /// Setup All Page Indicators
        /// </summary>
        private void SetupPages()
        {
            // Adds or removes the difference at the end of the list; equal counts call HidePages
            // with 0, which does nothing.
            if (pageCount > spawnedPages.Count)
            {
                ShowPages(pageCount - spawnedPages.Count);
            }
            else
            {
                HidePages(spawnedPages.Count - pageCount);
            }
        }

        /// <summary>
        /// Hides the given amount of pages
        /// </summary>
        /// <param name="amount">the amount of pages to hide</param>
        private void HidePages(int amount)
        {
            // Takes dots from the end so the remaining ones keep their page numbers.
            for (; amount > 0; amount--)
            {
                if (spawnedPages.Count > 0)
                {
                    Image currentPage = spawnedPages[spawnedPages.Count - 1];
                    currentPage.gameObject.SetActive(false);
                    inactivePages.Add(currentPage);
                    spawnedPages.Remove(currentPage);
                }
                else
                {
                    GGLog.LogError("Trying to hide a page although none exists!", LogMessageType.GamePlay);
                }
            }
        }

        /// <summary>
        /// Adds additional pages to the display
        /// </summary>
        /// <param name="amount">the amount of pages to be added</param>
        private void ShowPages(int amount)
        {
            for (; amount > 0; amount--)
            {
                // Reuses the most recently hidden dot before creating a new one.
                if (inactivePages.Count > 0)
                {
                    Image currentPage = inactivePages[inactivePages.Count - 1];
                    currentPage.gameObject.SetActive(true);
                    spawnedPages.Add(currentPage);
                    inactivePages.Remove(currentPage);
                }
                else
                {
                    GameObject newPage = Object.Instantiate(pagePrefab, pagesParent, false);

                    Image image = newPage.GetComponent<Image>();
                    // The first new dot takes the serialized inactive icon and caches it; later
                    // dots reuse the cached sprite.
                    if (inactiveSprite != null)
                    {
                        image.sprite = inactiveSprite;
                    }
                    else
                    {
                        image.sprite = inactivePageIcn;
                        image.Enable(true);
                        inactiveSprite = image.sprite;
                    }
                    spawnedPages.Add(image);
                }
            }
        }

        /// <summary>
        /// Set the selected page
        /// </summary>
        /// <param name="pageIndex">the page index to set</param>
        public void SetSelectedPage(int pageIndex)
        {
            if (!showWidget)
                return;

            // Indices past the last shown dot are logged with the parent hierarchy instead of
            // applied.
            if (spawnedPages.Count - 1 >= pageIndex)
            {
                // The previous selection is set back to the inactive sprite before the new dot is
                // marked.
                if (SelectedPage != null)
                {
                    if (inactiveSprite != null)
                    {
                        SelectedPage.sprite = inactiveSprite;
                    }
                    else
                    {
                        SelectedPage.sprite = inactivePageIcn;
                        SelectedPage.Enable(true);
                        inactiveSprite = SelectedPage.sprite;
                    }
                }
                Image pageImage = spawnedPages[pageIndex];
                if (activeSprite != null)
                {
                    pageImage.sprite = activeSprite;
                }
                else
                {
                    pageImage.sprite = activePageIcn;
                    pageImage.Enable(true);
                    activeSprite = pageImage.sprite;
                }
                SelectedPage = spawnedPages[pageIndex];
            }
            else
            {
                GGLog.LogError("No page at index " + pageIndex + "! PageParents: " + pagesParent.PrintHierarchy(), LogMessageType.GamePlay);
            }
        }

        /// <summary>
        /// Tells if this page display should be active
        /// </summary>
        /// <param name="isActive">if the page display should be active</param>
        public void SetActive(bool isActive)
        {
            // Toggles the whole dot row through its parent object.
            pagesParent.gameObject.SetActive(isActive);
        }


    }
}
