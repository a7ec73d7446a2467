/*
 * A panel whose button toggles the debug console on and off. The click listener is added in Show
 * and removed in Hide, so clicks only act while the panel is shown.
 */
using Opencoding.Console;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
	public class ConsolePanel : APanelView
	{
		[SerializeField] private Button consoleButton;
		
		public override void Load()
		{
		}

		public override void Show()
		{
			consoleButton.onClick.AddListener(OnButtonClicked);
		}

		public override void Hide()
		{
			consoleButton.onClick.RemoveListener(OnButtonClicked);
		}

		public override void Unload()
		{
		}

		private static void OnButtonClicked()
		{
			DebugConsole.IsVisible = !DebugConsole.IsVisible;
		}
	}
}
