/*
 * Records an app rating by storing it under "RateMe" and setting the cached flag, so any value,
 * including 0, counts as rated.
 */
using UnityEngine;

using PELSALIA.AoK.Generated;



namespace PELSALIA.AoK

{

    public static class FeedbackService

    {

        public static bool HasAppRated => FeedbackModel.HasAppRated;





        public static void RateApp(int value)

        {

            PlayerPrefs.SetInt("RateMe", value);

            FeedbackModel.HasAppRated = true;

        }

    }

}
