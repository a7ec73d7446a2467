using System;

namespace PELSALIA.AoK
{
	public interface ISelectValueWidget
	{
		float MinValue { get; }
		float MaxValue { get; }
		float SelectedValue { get; }
		
		/// <summary>
		/// Expects minValue not above maxValue, with selectedValue inside that range.
		/// </summary>
		void Setup(float minValue, float maxValue, float selectedValue);
		
		/// <summary>
		/// Sets the min selection value
		/// </summary>
		void SetMinValue(float minValue);
		
		/// <summary>
		/// Sets the max selection value
		/// </summary>
		void SetMaxValue(float maxValue);
		
		/// <summary>
		/// Sets the selected value
		/// </summary>
		void SetSelectedValue(float selectedValue);

		/// <summary>
		/// Notifies the listeners about value change
		/// </summary>
		Action<SelectedValueChangedVO> ValueChanged { get; set; }

		void Destroy();
	}
}
