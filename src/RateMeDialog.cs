/*
 * Shows a row of star buttons with three stars selected at first and lets the player change the
 * rating. On confirm, a rating above three opens the store link and any other rating opens the
 * feedback dialog. Confirming and closing both record a rating through FeedbackService; closing
 * records 0. Listeners are added in DialogShow and removed in DialogHide, and the sprite
 * definition is cast in DialogLoad, so DialogLoad must run before any star is drawn.
 */
using PELSALIA.AoK.Generated;
using UnityEngine;

using UnityEngine.UI;



namespace PELSALIA.AoK

{

    public class RateMeDialog : ADialogView

    {

        [SerializeField]

        private ButtonWidget[] stars = null;



        [SerializeField]

        private Button confirmButton = null;



        private RateMeDialogDefinition definition = null;



        private const int StartRating = 3;

        private int rating = StartRating;



        protected override void DialogLoad()

        {

            base.DialogLoad();



            definition = (RateMeDialogDefinition) Definition;

        }



        protected override void DialogShow()

        {

            for (int i = 0; i < stars.Length; i++)

            {

                var star  = stars[i];

                // The star number is one-based and copied for each pass so that each lambda keeps
                // its own value; the star at array position 2 reports 3.
                var index = i + 1;

                star.AddButtonListener(() => OnStarClick(index));

            }



            confirmButton.onClick.AddListener(OnConfirmationClick);



            UpdateSelectedStars(StartRating);

        }



        protected override void DialogHide()

        {

            for (int i = 0; i < stars.Length; i++)

            {

                var star = stars[i];

                star.RemoveAllButtonListener();

            }



            confirmButton.onClick.RemoveListener(OnConfirmationClick);

        }



        private void OnConfirmationClick()

        {

            // Only ratings above StartRating, such as 4, lead to the store. A rating of 3 or lower
            // opens the feedback dialog in the foreground.
            if (rating > StartRating)

            {

                AccountService.OpenStoreLink();

            }

            else

            {

                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.FeedbackDialogIdentifier, null, DialogPriority.Foreground));

            }



            FeedbackService.RateApp(rating);



            CloseDialog();

        }



        private void OnStarClick(int index)

        {

            if (index == rating)

            {

                return;

            }



            UpdateSelectedStars(index);



            rating = index;

        }



        /// <summary>
        /// With index 3, stars at positions 0 to 2 get the selected sprite and all the others get
        /// the unselected one.
        /// </summary>
        private void UpdateSelectedStars(int index)

        {

            for (int i = 0; i < stars.Length; i++)

            {

                // If current star is below index, we apply the selected sprite. Otherwise we apply the unselected.

                stars[i].SetButtonImage(i < index ? definition.selectedSprite : definition.unselectedSprite);

            }

        }



        protected override void OnCloseButtonClicked()

        {

            base.OnCloseButtonClicked();



            // Storing 0 still marks the app as rated, so dismissing the dialog counts as an
            // answer.
            FeedbackService.RateApp(0);

        }

    }

}
