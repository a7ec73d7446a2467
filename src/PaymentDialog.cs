/*
 * Shop dialog that pages through payment offers, with one page per single offer or per group of
 * bundled offers. InitializeData collects the current, limited, available and mandatory offers
 * into the offers list, and PropertiesUpdated picks a start page from a forced characteristic id
 * or a desired resource. SetPaging then wraps the page index, shows the content prefab for that
 * page's offer type and fades the background to the offer's colour. Offer updates, owned-count
 * changes and the once-a-second expiry check rebuild the list and show it again, and a successful
 * payment closes the dialog.
 */
namespace PELSALIA.AoK
{
	using UnityEngine;
	using UnityEngine.UI;
	using DG.Tweening;
	using System.Collections.Generic;
	using PELSALIA.AoK.Generated.Balancing;
	using Core.Payment;

	public sealed class PaymentDialog : ADialogView<PaymentDialogProperties>, IUpdate
	{
		// ReSharper disable once ConvertToConstant.Local
		private const int kSingleOfferContentIndex = 0;

		// ReSharper disable once ConvertToConstant.Local
		private const int kBundledOfferContentIndex = 1;

		// ReSharper disable once ConvertToConstant.Local
		private const int kGrowthOfferContentIndex = 2;

		// ReSharper disable once ConvertToConstant.Local
		private const int kSubscriptionContentIndex = 3;

		/// <summary>
		/// Index into the inherited contents array for the subscription detail view, shown instead
		/// of the normal subscription page after the info button is clicked or when a subscription
		/// id is forced.
		/// </summary>
		private const int kSubscriptionInfoContentIndex = 4;

		private const float kColorTransitionTime = 0.25f;
		[Header("Bundled offers")]
		[SerializeField]
		private int bundledOffersCount = 4;

		[Header("Background")]
		[SerializeField]
		private Image screenBackground;

		[Header("Paging")]
		[SerializeField]
		private Button leftArrow;
		[SerializeField]
		private Button rightArrow;

		[SerializeField]
		private PageDisplayWidget pageWidget;

		private readonly List<PaymentOfferBundle> offers = new List<PaymentOfferBundle>();
		/// <summary>
		/// Last page shown, already wrapped into range by SetUpPagingViews; DialogHide does not
		/// reset it, so reopening tries the same page first.
		/// </summary>
		private int Page;
		private bool isInPresentingMode;
		private PaymentOffer soonestOfferToExpire;
		private Tweener backgroundColorChange;
		private DialogContentData currentContent;
		/// <summary>
		/// Set when the forced characteristic id is a subscription offer, and cleared by the first
		/// subscription page shown after that.
		/// </summary>
		private bool forceSubscriptionDetailViewOnce;

		protected override void DialogLoad()
		{
		}

		protected override void DialogUnload()
		{
		}

		protected override void DialogShow()
		{
			InitializeData();
			AddListener();
			Tracking.SendShopLoaded();
		}

		protected override void DialogHide()
		{
			RemoveListener();

			offers.Clear();
			soonestOfferToExpire = null;

			Tracking.SendShopFunnel(ShopStep.shop_quit, string.Empty);

			// Kill(true) completes the fade, so the background ends on its target colour instead
			// of stopping partway.
			if (null != backgroundColorChange && backgroundColorChange.IsPlaying())
			{
				backgroundColorChange.Kill(true);
			}
		}

		protected override void PropertiesUpdated(PaymentDialogProperties newProperties)
		{
			isInPresentingMode = null != newProperties && newProperties.IsInPresentingMode;

			// Resolved against the offers list as it stands now, and falls back to page 0 when
			// there are no properties.
			int expectedIndex = GetExpectedOfferIndex(newProperties);

			forceSubscriptionDetailViewOnce = FarmPaymentService.IsSubscriptionOffer(newProperties == null ? null : newProperties.ForceDisplayCharacteristicId.ToString());
			SetPaging(expectedIndex);
		}

		private int GetExpectedOfferIndex(PaymentDialogProperties newProperties)
		{
			if (newProperties == null)
			{
				return 0;
			}
			else if (newProperties.ForceDisplayCharacteristicId != -1)
			{
				// Both lookups return page 0 when nothing matches, so an unknown forced id or
				// resource opens the first page.
				return GetIndexOfOfferId(newProperties.ForceDisplayCharacteristicId);
			}
			else if (newProperties.DesiredResource != ResourcesType.None)
			{
				return GetOfferIndexOfResourceType(newProperties.DesiredResource);
			}
			else
			{
				return 0;
			}
		}

		private int GetIndexOfOfferId(int offerCharacteristicId)
		{
			for (int i = 0; i < offers.Count; i++)
			{
				var offerBundle = offers[i];
				foreach (var offer in offerBundle.AllOffers)
				{
					if (offer.CharacteristicId == offerCharacteristicId)
					{
						return i;
					}
				}
			}
			return 0;
		}

		private void SetUpBackground(PaymentOffer referenceOffer)
		{
			if (referenceOffer == null)
			{
				screenBackground.Enable(false);
			}
			else
			{
				screenBackground.Enable(true);
				Color color;
				// A colour string that cannot be parsed leaves the background visible, with its
				// previous colour and any running fade.
				if (ColorUtility.TryParseHtmlString(referenceOffer.GroupType.backgroundColor, out color))
				{
					if (null != backgroundColorChange && backgroundColorChange.IsPlaying())
					{
						// Killing without completing lets the new fade start from the colour
						// reached so far.
						backgroundColorChange.Kill();
					}
					backgroundColorChange = screenBackground.DOColor(color, kColorTransitionTime);
				}
			}
		}

		private int GetOfferIndexOfResourceType(ResourcesType resourceType)
		{
			resourceType resourceBalancingData = BalancingDataService.GetBalancingData<resourceType>((int)resourceType);
			// A resource limited to one offer is first matched against each page's group
			// characteristic ids. If that fails, or the resource has no such limit, the first page
			// with an offer that rewards the resource is chosen.
			if (resourceBalancingData.onlyFromOfferSpecified)
			{
				for (int i = 0; i < offers.Count; i++)
				{
					foreach (var offer in offers[i].AllOffers)
					{
						if (offer.GroupType.purchaseOfferCharacteristicId == resourceBalancingData.onlyFromOffer)
						{
							return i;
						}
					}
				}
			}

			for (int i = 0; i < offers.Count; i++)
			{
				foreach (var offer in offers[i].AllOffers)
				{
					for (int j = 0; j < offer.OfferType.resourceReward.Length; j++)
					{
						resourceRewardType rewardEntry = offer.OfferType.resourceReward[j];
						if (rewardEntry.resourceId == (int)resourceType)
						{
							return i;
						}
					}
				}		
			}
			return 0;
		}

		private void AddListener()
		{
			FarmPaymentService.PaymentSuccessful += OnPaymentSuccessful;
			FarmPaymentService.PurchaseOffersUpdated += OnOffersUpdated;
			OfferTrackerService.OnOfferOwnedChanged += OnOfferOwnedChanged;

			leftArrow.onClick.AddListener(OnLeftArrowClicked);
			rightArrow.onClick.AddListener(OnRightArrowClicked);

			// Registers UpdateCall to run once a second, which watches for the soonest offer to
			// expire.
			TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
		}

		private void RemoveListener()
		{
			FarmPaymentService.PaymentSuccessful -= OnPaymentSuccessful;
			FarmPaymentService.PurchaseOffersUpdated -= OnOffersUpdated;
			OfferTrackerService.OnOfferOwnedChanged -= OnOfferOwnedChanged;

			leftArrow.onClick.RemoveListener(OnLeftArrowClicked);
			rightArrow.onClick.RemoveListener(OnRightArrowClicked);

			TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
		}

		private void InitializeData()
		{
			PaymentOffer offer;
			PaymentOffer limitedOffer;
			IList<PaymentOffer> availableOffers;
			// The current offer and the limited offer each get their own page, ahead of all other
			// offers, when they are present.
			FarmPaymentService.TryGetPaymentOffers(out offer, out limitedOffer, out availableOffers);

			IList<PaymentOffer> mandatoryOffers = FarmPaymentService.GetMandatoryPackages();

			offers.Clear();
			if (offer != null)
			{
				offers.Add(new PaymentOfferBundle(offer));
			}
			if (limitedOffer != null)
			{
				offers.Add(new PaymentOfferBundle(limitedOffer));
			}

			// Available offers are paged before mandatory ones, and each call flushes its own
			// pending bundle, so one bundle never mixes offers from the two lists.
			TryToBundleOffers(offers, availableOffers);
			TryToBundleOffers(offers, mandatoryOffers);

			// Resets a remembered page that the rebuilt list no longer has; for example, Page 5
			// with 3 pages becomes 0.
			if (offers.Count <= Page)
			{
				Page = 0;
			}

			// With one page or none the widget is not initialised, and SetUpPagingViews hides it.
			if (offers.Count > 1)
			{
				pageWidget.Init(offers.Count, Page);
			}

			RefreshSoonestOfferToExpire();
		}

		private void RefreshSoonestOfferToExpire()
		{
			soonestOfferToExpire = null;

			float minTimestamp = float.MaxValue;
			foreach (var offerBundle in offers)
			{
				if (offerBundle.IsSingleOffer)
				{
					var singleOffer = offerBundle.SingleOffer;
					// A timestamp of zero means no expiry, so such offers are skipped; bundled
					// pages are never considered.
					bool hasExpirationTimestamp = System.Math.Abs(singleOffer.ExpirationTimestamp) > float.Epsilon;
					if (hasExpirationTimestamp && singleOffer.ExpirationTimestamp < minTimestamp)
					{
						soonestOfferToExpire = singleOffer;
						minTimestamp = singleOffer.ExpirationTimestamp;
					}
				}
			}
		}

		private void TryToBundleOffers(ICollection<PaymentOfferBundle> offerList, IList<PaymentOffer> offersToBundle)
		{
			List<PaymentOffer> offerContainer = null;

			// A non-bundled offer first flushes any pending bundle, which keeps the input order.
			// With a cap of 4, the sequence B B S B gives the pages [B B], [S], [B].
			for (int i = 0, offersToBundleCnt = offersToBundle.Count; i < offersToBundleCnt; i++)
			{
				PaymentOffer offersToBundleAtIndex = offersToBundle[i];
				PaymentOfferType offerType = FarmPaymentService.GetOfferType(offersToBundleAtIndex);
				bool isBundledOffer = offerType == PaymentOfferType.BundledOffer;

				if (isBundledOffer)
				{
					if (offerContainer == null)
					{
						offerContainer = new List<PaymentOffer>(bundledOffersCount);
					}
					offerContainer.Add(offersToBundleAtIndex);
				}

				int count = offerContainer?.Count ?? 0;
				if (!isBundledOffer && count > 0 || isBundledOffer && count >= bundledOffersCount)
				{
					offerList.Add(new PaymentOfferBundle(offerContainer.ToArray()));
					// ToArray has already copied the pending offers into the bundle, so the
					// container can be reused for the next group.
					offerContainer.Clear();
				}

				// A non-bundled offer without an OfferType gets no page of its own, though it
				// still flushes the pending bundle.
				if (!isBundledOffer && offersToBundleAtIndex.OfferType != null)
				{
					offerList.Add(new PaymentOfferBundle(offersToBundleAtIndex));
				}
			}
			if (offerContainer != null && offerContainer.Count > 0)
			{
				offerList.Add(new PaymentOfferBundle(offerContainer.ToArray()));
			}
		}

		private void SetPaging(int page)
		{
			int pageCount = offers.Count;
			// SetUpPagingViews wraps the index and stores it in Page before the content is chosen.
			PaymentOfferBundle currentOfferBundle = SetUpPagingViews(page, pageCount);

			PaymentOfferType offerType = currentOfferBundle.OfferType;
			PaymentOffer referenceOffer;
			ScreenIdentifier screenToDisplay;
			IUIProperties property;

			switch (offerType)
			{
				case PaymentOfferType.SingleOffer:
					currentContent = contents[kSingleOfferContentIndex];
					screenToDisplay = new ScreenIdentifier(currentContent.ContentPrefabName);
					property = new PaymentDialogContentProperties(currentOfferBundle.SingleOffer, page);
					referenceOffer = currentOfferBundle.SingleOffer;
					break;

				case PaymentOfferType.BundledOffer:
					currentContent = contents[kBundledOfferContentIndex];
					screenToDisplay = new ScreenIdentifier(currentContent.ContentPrefabName);
					property = new PaymentDialogBundledContentProperties(currentOfferBundle.BundledOffer);
					// An empty bundle has no reference offer, and a null reference offer hides the
					// background.
					referenceOffer = currentOfferBundle.BundledOffer.Length > 0 ? currentOfferBundle.BundledOffer[0] : null;
					break;

				case PaymentOfferType.GrowthBasedOffer:
					currentContent = contents[kGrowthOfferContentIndex];
					screenToDisplay = new ScreenIdentifier(currentContent.ContentPrefabName);
					property = new PaymentDialogContentProperties(currentOfferBundle.SingleOffer, page);
					referenceOffer = currentOfferBundle.SingleOffer;
					break;

				case PaymentOfferType.Subscription:
					// The forced detail view is applied once; clearing the flag means later paging
					// shows the detail view only if it is already the current content.
					if (forceSubscriptionDetailViewOnce)
					{
						currentContent = contents[kSubscriptionInfoContentIndex];
						forceSubscriptionDetailViewOnce = false;
					}

					// currentContent is kept when it is already either subscription view, so
					// paging onto a subscription page while the details are up keeps showing them.
					// Any other content switches to the normal subscription view.
					if (currentContent?.ContentPrefabName != contents[kSubscriptionContentIndex].ContentPrefabName)
					{
						if (currentContent?.ContentPrefabName != contents[kSubscriptionInfoContentIndex].ContentPrefabName)
						{
							currentContent = contents[kSubscriptionContentIndex];
						}
					}

					screenToDisplay = new ScreenIdentifier(currentContent?.ContentPrefabName);

					property = new PaymentDialogSubscriptionContentProperties(currentOfferBundle.SingleOffer, page, OnShowSubscriptionInfoClicked);
					referenceOffer = currentOfferBundle.SingleOffer;
					break;

				default:
					GGLog.LogWarning(string.Format("Display offer type not supported {0}", offerType), LogMessageType.Payment);
					// Unsupported types hide the content but leave the background and the paging
					// controls as SetUpPagingViews set them.
					contentWidget.HideCurrentContent();
					return;
			}

			contentWidget.DisplayContent(screenToDisplay);
			contentWidget.UpdateProperties(property);

			SetUpBackground(referenceOffer);
		}

		private void OnShowSubscriptionInfoClicked()
		{
			contentWidget.DisplayContent(new ScreenIdentifier(contents[kSubscriptionInfoContentIndex].ContentPrefabName));
			// Calls SetUpPagingViews again only to get the bundle for the current page, and passes
			// no info-click callback to the detail view.
			contentWidget.UpdateProperties(new PaymentDialogSubscriptionContentProperties(SetUpPagingViews(Page, offers.Count).SingleOffer, Page, null));
		}

		private PaymentOfferBundle SetUpPagingViews(int page, int pageCount)
		{
			PaymentOfferBundle currentOfferBundle;
			if (pageCount == 0)
			{
				currentOfferBundle = new PaymentOfferBundle((PaymentOffer)null);
				pageWidget.SetActive(false);
				leftArrow.gameObject.SetActive(false);
				rightArrow.gameObject.SetActive(false);
			}
			else if (isInPresentingMode)
			{
				pageWidget.SetActive(false);
				leftArrow.gameObject.SetActive(false);
				rightArrow.gameObject.SetActive(false);
				// In presenting mode all paging controls are hidden, and the page is used as
				// given, without being wrapped or stored in Page.
				currentOfferBundle = offers[page];
			}
			else
			{
				if (page < 0)
				{
					// Wraps negative pages from the end: with 4 pages, -1 gives 4 - 1 = 3. A
					// multiple of the count, such as -4, gives 4, which the next check turns into
					// 0.
					page = pageCount - (Mathf.Abs(page) % pageCount);
				}

				if (page >= pageCount)
				{
					// Wraps past the end: with 4 pages, page 4 gives 0 and page 9 gives 1.
					page = page % pageCount;
				}

				// Remember the current page.
				Page = page;

				if (pageCount > 1)
				{
					pageWidget.SetActive(true);
					pageWidget.SetSelectedPage(page);
					leftArrow.gameObject.SetActive(true);
					rightArrow.gameObject.SetActive(true);
				}
				else
				{
					pageWidget.SetActive(false);
					leftArrow.gameObject.SetActive(false);
					rightArrow.gameObject.SetActive(false);
				}

				currentOfferBundle = offers[page];
			}
			return currentOfferBundle;
		}

		private void OnRightArrowClicked()
		{
			SetPaging(Page + 1);
		}

		private void OnLeftArrowClicked()
		{
			SetPaging(Page - 1);
		}

		private void OnOfferOwnedChanged()
		{
			OnOffersUpdated();
		}

		private void OnOffersUpdated()
		{
			InitializeData();
			// Falls back to page 0 when the widget's current page is beyond the rebuilt list;
			// otherwise keeps the remembered Page.
			SetPaging(offers.Count < pageWidget.CurrentPage ? 0 : Page);
		}

		private void OnPaymentSuccessful(IGamePaymentPackage gamePaymentPackage)
		{
			CloseDialog();
		}

		public void UpdateCall()
		{
			if (soonestOfferToExpire == null)
			{
				return;
			}
			// Clamped to zero, so the check below holds on every tick once the expiry time has
			// passed.
			float secondsRemaining = Mathf.Max(0f, soonestOfferToExpire.ExpirationTimestamp - TimeUtil.RealTimeSinceStartup);
			if (secondsRemaining <= 0f)
			{
				// The list is rebuilt only when the current offer block ends after the expiring
				// offer; otherwise nothing changes and the check repeats the next second.
				bool isNextBlockAvailable = FarmPaymentService.GetEndTimestampFromCurrentOfferBlock() > soonestOfferToExpire.ExpirationTimestamp;
				if (isNextBlockAvailable)
				{
					InitializeData();
					SetPaging(Page);
				}
			}
		}

		/// <summary>
		/// One page of content: either a single offer or an array of bundled offers. IsSingleOffer
		/// checks only the single field.
		/// </summary>
		private struct PaymentOfferBundle
		{
			public readonly PaymentOffer[] BundledOffer;
			public readonly PaymentOffer SingleOffer;

			public PaymentOfferBundle(PaymentOffer[] offers) : this(offers, null) { }

			public PaymentOfferBundle(PaymentOffer singleOffer) : this(null, singleOffer) {}

			private PaymentOfferBundle(PaymentOffer[] bundledOffer, PaymentOffer singleOffer)
			{
				BundledOffer = bundledOffer;
				SingleOffer = singleOffer;
			}

			public bool IsSingleOffer
			{
				get
				{
					return null != SingleOffer;
				}
			}

			public PaymentOfferType OfferType
			{
				get
				{
					// A non-empty bundle takes the type of its first bundled offer; otherwise the
					// single offer's type is used.
					return FarmPaymentService.GetOfferType(null != BundledOffer && BundledOffer.Length > 0 ? BundledOffer[0] : SingleOffer);
				}
			}

			public IEnumerable<PaymentOffer> AllOffers
			{
				get
				{
					if (IsSingleOffer)
					{
						return new[] { SingleOffer };
					}
					// Returns BundledOffer as is, which is null for the empty bundle
					// SetUpPagingViews creates when there are no pages.
					return BundledOffer;
				}
			}
		}
	}
}
