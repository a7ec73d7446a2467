/*
 * Profiling panel that shows a frames-per-second reading next to the current target frame rate,
 * plus two buff counts taken from BuffModel. A button switches the application's target frame rate
 * between 60 and 30.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
	public class ProfilingPanel : APanelView
	{
		[SerializeField] private float updateIntervall = 0.25f;
		
		[SerializeField] protected TMP_Text fpsDisplay;
		[SerializeField] protected TMP_Text buffCacheDisplay;
		[SerializeField] protected TMP_Text buffDisplay;
		[SerializeField] protected Button toggleButton;
		
		
		/// <summary>The frames which occurred during the passed time.</summary>
		private float frames;
		/// <summary>The passed time since the calculation of the frames per second value.</summary>
		private float passedTime;
		/// <summary>The current FPS value.</summary>
		private float fps;
		
		private bool use60FPS;

		public override void Load()
		{
			// Any target other than exactly 60 starts the toggle in its 30 state and shows 30
			// until the button is pressed.
			use60FPS = Application.targetFrameRate == 60;
		}

		public override void Show()
		{
			toggleButton.onClick.AddListener(OnToggleClicked);
		}

		public override void Hide()
		{
			toggleButton.onClick.RemoveListener(OnToggleClicked);
		}

		public override void Unload()
		{
		}

		public void OnRenderObject()
		{
			frames++;
			passedTime += Time.deltaTime;

			// Each OnRenderObject call counts as one frame; e.g. 15 calls over 0.25 seconds gives
			// 60, shown as "60.0(60)" with the 60 target. Both counters are reset so each reading
			// covers only one interval.
			if (passedTime >= updateIntervall)
			{
				fps = frames / passedTime;
				passedTime = frames = 0;

				fpsDisplay.text = string.Format("{0:##.0}({1})", fps, use60FPS ? 60 : 30);
				buffCacheDisplay.text = BuffModel.PrintTotalCacheAmount();
				buffDisplay.text = BuffModel.PrintTotalBuffAmount();
			}
		}

		private void OnToggleClicked()
		{
			use60FPS = !use60FPS;
			Application.targetFrameRate = use60FPS ? 60 : 30;
		}
	}
}
