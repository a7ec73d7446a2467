/*
 * Hands one click handler to every cell the scrolling list sets up, so a click on any row reaches
 * the handler given to Init.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace PELSALIA.AoK
{
	[Serializable]
	public sealed class CoopSearchListController : AEnhancedScrollerController<CoopListCellView, CoopData>
	{
		private Action<long> ItemClickedHandler;

		public void Init(Action<long> itemClickedHandler)
		{
			ItemClickedHandler = itemClickedHandler;
			Init();
		}

		protected override void SetAdditionalDataToView(CoopListCellView cellView)
		{
			cellView.ItemClickedHanlder = ItemClickedHandler;
		}
	}
}
