/*
 * Scroll list controller that binds FriendListCellVO entries to FriendListCellView cells; Init
 * only forwards to the base setup.
 */
using System;
using TMPro;
using UnityEngine;

#pragma warning disable 649
namespace PELSALIA.AoK
{
	[Serializable]
	public class FriendListController : AEnhancedScrollerController<FriendListCellView, FriendListCellVO>
	{
		public void Init()
		{
			base.Init();
		}

		protected override void SetAdditionalDataToView(FriendListCellView cellView)
		{
		}
	}
}
