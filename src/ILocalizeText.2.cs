using System;
using UnityEngine;

namespace PELSALIA.AoK
{
	public interface ILocalizeText
	{
		string[] TextIds { get; set; }

		UnityEngine.Object Object { get; }

		string Text { get; set; }

		int fontSize { get; set; }
	}
}
