/*
 * Doghouse dialog frame: DialogLoad reads balancing entry 8, whose categories GetTabSetup turns
 * into tabs, and each tab selects a package id that is passed to the content widget. Above the
 * tabs it shows the premium treat counter against a balancing threshold, with a progress bar, an
 * animator flag and a collect button that sends an exchange request. DialogLoad must run before
 * GetTabSetup, and GetTabSetup must run before tab selection and property updates, because both
 * read TabSetup. The counter is refreshed on each properties update and, while the dialog is
 * shown, on every counter change event.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Core.Localization;

namespace PELSALIA.AoK
{
  public class DoghouseDialog : ADialogView<DoghouseDialogProperties>
  {
    private uiElementType BalancingData;

    private TabSetupVO[] TabSetup;
    
    [SerializeField]
    private TMP_Text           premiumTreatCounterTextfield;
    [SerializeField]
    private Button             collectTreatsButton;
    [SerializeField, LocalizedString]
    private string             dogTreatCountTextId;
    [SerializeField]
    private Progressbar        treatCounterProgressbar;
    [SerializeField]
    private Animator           treatAnimator;
    [SerializeField]
    private Button             infoButton;

    private static readonly int Normal = Animator.StringToHash("Normal");
    private int NeededTreatPoints;

    protected override void DialogLoad()
    {
      BalancingData = BalancingDataService.GetBalancingData<uiElementType>(8);
      NeededTreatPoints = BalancingDataService.Constants.treatPointsForFreePremiumTreat;
      collectTreatsButton.onClick.AddListener(OnCollectTreatsButtonClicked);
      infoButton.onClick.AddListener(OnInfoButtonClicked);
    }

    protected override void DialogUnload()
    {
      base.DialogUnload();
      collectTreatsButton.onClick.RemoveListener(OnCollectTreatsButtonClicked);
    }

    protected override void DialogShow()
    {
      contentWidget.ShowCurrentContent();
      
      DogService.PremiumDogTreatCounterChanged += OnDogTreatCountChanged;
    }

    protected override void DialogHide()
    {
      DogService.PremiumDogTreatCounterChanged -= OnDogTreatCountChanged;
    }

    /// <summary>
    /// Builds one tab per balancing category in array order, so Index equals the array position
    /// while UniqueId comes from the category id. TabSetup is kept for lookups in OnTabSelected and
    /// PropertiesUpdated.
    /// </summary>
    protected override TabSetupVO[] GetTabSetup()
    {
      TabSetup = new TabSetupVO[BalancingData.category.Length];
      for (int i = 0; i < BalancingData.category.Length; i++)
      {
        var category    = BalancingData.category[i];
        TabSetup[i] = new TabSetupVO
        {
          IconName = category.icon,
          UniqueId = category.id,
          Index    = i,
          TitleText = category.locaKey.Localize()
        };
      }

      return TabSetup;
    }

    /// <summary>
    /// Receives a tab's UniqueId, not its position, and scans TabSetup to translate it into the
    /// Index passed to the base and to UpdateContentProperties.
    /// </summary>
    protected override void OnTabSelected(int tabId)
    {
      for (int i = 0; i < TabSetup.Length; i++)
      {
        if (tabId == TabSetup[i].UniqueId)
        {
          base.OnTabSelected(TabSetup[i].Index);
          UpdateContentProperties(TabSetup[i].Index);
        }
      }
    }

    protected override void PropertiesUpdated(DoghouseDialogProperties newProperties)
    {
      // The enum value of Tab is used directly as an index into TabSetup, so its values must stay
      // below the category count.
      int tabIndex = (int)newProperties.Tab;
      int tabId = TabSetup[tabIndex].UniqueId;
      // If the switch succeeds, OnTabSelected updates the content; otherwise the current content
      // is shown again. UpdateContentProperties then runs again in either case.
      if (frame.Tabs.SwitchToTab(tabId))
      {
        OnTabSelected(tabId);
      }
      else
      {
        contentWidget.ShowCurrentContent();
      }
      UpdateContentProperties(tabIndex);
      ShowDogTreatCount();
    }

    private void ShowDogTreatCount()
    {
      var currentTreatAmount = DogService.GetDogTreatCounter();
      premiumTreatCounterTextfield.text = Core.Localization.Localize.Text(dogTreatCountTextId, currentTreatAmount, NeededTreatPoints);
      treatCounterProgressbar.SetProgress(currentTreatAmount, NeededTreatPoints);
      collectTreatsButton.gameObject.SetActive(currentTreatAmount >= NeededTreatPoints);
      treatAnimator.SetBool(Normal, currentTreatAmount >= NeededTreatPoints);
    }

    private void UpdateContentProperties(int tabIndex)
    {
      // Only indexes 0 and 1 map to a package id; any other index leaves the content properties
      // unchanged.
      if (tabIndex == 0)
      {
        var doghouseContent = new DoghouseDialogContentProperties(34);
        contentWidget.UpdateProperties(doghouseContent);
      }
      else if (tabIndex == 1)
      {
        var doghouseContent = new DoghouseDialogContentProperties(50);
        contentWidget.UpdateProperties(doghouseContent);
      }
    }

    private void OnCollectTreatsButtonClicked()
    {
      var currentTreatAmount = DogService.GetDogTreatCounter();
      if (currentTreatAmount >= NeededTreatPoints)
      {
        // This is integer division: a counter of 7 with a threshold of 3 sends a multiplier of 2,
        // and the remainder is not part of the request.
        var possibleRewardsMultiplier = currentTreatAmount / NeededTreatPoints;
        ExchangeFreeTreatServerAction.Send(possibleRewardsMultiplier);
      }
    }

    private void OnDogTreatCountChanged(int value)
    {
      ShowDogTreatCount();
    }

    private static void OnInfoButtonClicked()
    {
      UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, new ConfirmationDialogProperties
      {
        BodyText               = Core.Localization.Localize.Text("dogTreats_helpText_desc"), 
        HeaderText             = Core.Localization.Localize.Text("tickets"),
        IsCloseButtonVisible   = true, 
        IsConfirmButtonVisible = false,
        BodyTextAlignment = TextAlignmentOptions.Left
      }, DialogPriority.Foreground));
    }
  }
}
