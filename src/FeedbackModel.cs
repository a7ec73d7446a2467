/*
 * Caches whether the "RateMe" preference key exists, reading it once on first access.
 */
using UnityEngine;



namespace PELSALIA.AoK

{

    public static class FeedbackModel

    {

        public static bool HasAppRated { get; set; }



        static FeedbackModel()

        {

            HasAppRated = PlayerPrefs.HasKey("RateMe");

        }

    }

}
