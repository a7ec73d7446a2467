/*
 * A UGUI TextMeshPro that lets LocalizationService swap its font in Awake. Once the font is
 * swapped, every shared material goes through a replacement lookup keyed by the current font asset
 * name.
 */
using TMPro;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class TextMeshProUguiMobilefarm : TextMeshProUGUI
    {
    	private bool isFontReplaced;

    	protected override void Awake()
    	{
            // During base.Awake the flag is still false, so materials set there pass through
            // unchanged.
            base.Awake();
            isFontReplaced = LocalizationService.DoFontReplacement(this);
    	}

    	protected override void SetSharedMaterial(Material mat)
    	{
    		base.SetSharedMaterial((!isFontReplaced) ? mat : LocalizationService.GetMaterialReplacement(m_fontAsset.name, mat));
    	}
    }
}
