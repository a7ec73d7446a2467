/*
 * Dialog view built on the ADialogView lifecycle. Load links row selection to UpdateSidePanel and
 * the buy button to OnBuyClicked. Show and hide subscribe to and unsubscribe from
 * LibraryService.BooksChanged. A properties update rebuilds one row per library book from the
 * balancing data and selects the first row. Buying checks the resource cost, then sends
 * BuyLibraryImprovementServerAction while the buy button is disabled.
 */
using System.Collections.Generic;
using Core.Localization;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// The library (academy): lists the books (library improvements) with their levels, shows the
    /// selected one's bonus and next-level cost in the side panel and buys its next level. A book
    /// whose next level needs a higher academy level offers the academy upgrade instead.
    /// </summary>
    public class LibraryDialog : ADialogView<LibraryMenuProperties>
    {
        [SerializeField] private ImprovementsCellController improvementsListController;
        [SerializeField] private ImprovementSideWidget improvementSideWidget;
        [SerializeField] private Sprite improvementNormalBackground;
        [SerializeField] private Sprite improvementCompletedBackground;
        [SerializeField, LocalizedString] private string upgradeTitleText;

        /// <summary>
        /// One row per book, in balancing data order. OnBooksChanged compares these rows against
        /// the service to find changed levels.
        /// </summary>
        private readonly List<ImprovementCellVO> books = new List<ImprovementCellVO>();
        private ImprovementSideWidget.DataLinkVO dataLink;
        /// <summary>
        /// The book and level most recently shown in the side panel. OnBuyClicked reads them to
        /// find the cost of the next level.
        /// </summary>
        private libraryImprovementType currentBook;
        private int currentLevel;

        protected override void DialogLoad()
        {
            improvementsListController.Init(UpdateSidePanel);
            dataLink = improvementSideWidget.Init(OnBuyClicked);
        }

        protected override void DialogUnload()
        {
            improvementSideWidget.Dispose();
        }

        protected override void DialogShow()
        {
            // The handler is removed in DialogHide, so a hidden dialog does not refresh its rows.
            LibraryService.BooksChanged += OnBooksChanged;
            improvementsListController.Activate(true);
        }

        protected override void DialogHide()
        {
            LibraryService.BooksChanged -= OnBooksChanged;
            improvementsListController.Activate(false);
        }

        protected override void PropertiesUpdated(LibraryMenuProperties newProperties)
        {
            // Rows are rebuilt from scratch on each properties update, taking current levels from
            // LibraryService.
            books.Clear();
            foreach (libraryImprovementType book in BalancingDataService.GetBalancingData<libraryImprovementType>())
            {
                books.Add(new ImprovementCellVO
                {
                    ImprovementId = book.id,
                    CurrentLevel = LibraryService.GetLevelOfBook(book.id),
                    MaxLevel = book.level.Length,
                    IconName = ((ResourcesType)book.resourceId).GetSpriteName(),
                    EffectIconName = "PlusResearchIcn",
                    NormalBackgroundSprite = improvementNormalBackground,
                    CompletedBackgroundSprite = improvementCompletedBackground
                });
            }

            improvementsListController.Reset();
            improvementsListController.SetData(books, -1);
            // With no books in the balancing data nothing is selected and the side panel is left
            // as it was.
            if (books.Count > 0)
            {
                improvementsListController.SelectItem(books[0].ImprovementId);
            }
        }

        /// <summary>
        /// Level N shows entry N-1 of the book's levels as the current bonus and entry N as the
        /// next one.
        /// </summary>
        private void UpdateSidePanel(int bookId, int level)
        {
            currentBook = BalancingDataService.GetBalancingData<libraryImprovementType>(bookId);
            currentLevel = level;
            dataLink.TitleText = Localize.Text(currentBook.locaKeyTitle);
            dataLink.DescText = Localize.Text(currentBook.locaKeyDesc);
            dataLink.IconName = ((ResourcesType)currentBook.resourceId).GetSpriteName();
            dataLink.CurrentLevel = level;
            dataLink.MaxLevel = currentBook.level.Length;
            // Example: a book at level 2 of 5 shows level[1].onTop as its current bonus and
            // level[2] as the next level. A book at level 0 shows a bonus of 0.
            dataLink.CurrentBuffValueText = Localize.Text("value_nominal_add", level == 0 ? 0 : currentBook.level[level - 1].onTop);
            // At max level, where level equals the number of entries, this block is skipped and
            // the next-level fields are not written here.
            if (level < currentBook.level.Length)
            {
                libraryImprovementLevelType next = currentBook.level[level];
                // A level without an unlockRequirement needs building level 0, so any academy
                // level meets it.
                dataLink.RequiredBuildingLevel = next.unlockRequirement?.stageLevel ?? 0;
                dataLink.CurrentBuildingLevel = OutskirtsModel.GetLevel(true, OutskirtsType.Academy);
                dataLink.NextBuffValueText = Localize.Text("value_nominal_add", next.onTop);
                dataLink.NextLevelCosts = next.cost;
            }
            improvementSideWidget.UpdateView();
        }

        private void OnBuyClicked(bool upgradeNeeded)
        {
            if (upgradeNeeded)
            {
                OpenAcademyUpgrade();
                return;
            }

            // currentLevel is also the index of the next level, so a book at level 1 buys with the
            // cost of level[1].
            costType[] costs = currentBook.level[currentLevel].cost;
            ResourceCheckerService.CheckResourceRequirements(
                new ResourceRequirementsParameters(costs, PlayerInventoryService.InventoryProvider).WithSuccessCallback(() =>
                {
                    // The button stays disabled from sending until the success or failure callback
                    // runs, so repeated clicks cannot send another purchase in the meantime. The
                    // failure code is ignored.
                    improvementSideWidget.BuyButtonEnalbed = false;
                    BuyLibraryImprovementServerAction.Send(currentBook.id,
                        () => improvementSideWidget.BuyButtonEnalbed = true,
                        code => improvementSideWidget.BuyButtonEnalbed = true);
                }));
        }

        private void OpenAcademyUpgrade()
        {
            // The academy upgrade opens as the single tab of the general main dialog, under the
            // dialog's configured upgradeTitleText.
            var upgrade = new GeneralMainDialogProperties.TabContentProperties
            {
                ContentPrefabName = "UpgradeOutskirtBuildingDialogContent",
                Properties = new UpgradeOutskirtBuildingDialogProperties
                {
                    OutskirtType = OutskirtsType.Academy,
                    CloseOnUpgradeScreenIdentifier = ScreenIdentifierType.GeneralMainDialogIdentifier
                },
                TabTitleText = upgradeTitleText
            };
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.GeneralMainDialogIdentifier,
                new GeneralMainDialogProperties { TabsContentPropertieses = new[] { upgrade } }, DialogPriority.Foreground));
        }

        /// <summary>
        /// A bought level shows at once in its row and, when it is the selected book, in the side
        /// panel.
        /// </summary>
        private void OnBooksChanged()
        {
            // Only rows whose level differs from the service are changed and flagged WasUpdated;
            // other rows keep their flag.
            foreach (ImprovementCellVO book in books)
            {
                int level = LibraryService.GetLevelOfBook(book.ImprovementId);
                if (level != book.CurrentLevel)
                {
                    book.CurrentLevel = level;
                    book.WasUpdated = true;
                    if (currentBook != null && book.ImprovementId == currentBook.id)
                    {
                        // Refreshing the selected book moves its side panel to the new level, so
                        // the next purchase uses the following level's cost.
                        UpdateSidePanel(book.ImprovementId, level);
                    }
                }
            }
            // Visible cells are redrawn once, after all rows have been updated.
            improvementsListController.RefreshActiveCellViews();
        }
    }
}
