/*
 * Carries the per-tab ranking settings from RankingListDialog to its content widget.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
	public class RankingListContentProperties : IUIProperties
	{
		public RankType RankType;
		public Sprite LocalRankIcon;
		public Sprite ScoreIcon;
		public string LocalName;
		public Action<long> OnRankClick;
		public Func<long, int, int> GetLevelFromExperience;
		public bool IsLanguageFilterAvailable;
		public string SearchErrorMessage;
	}
}
