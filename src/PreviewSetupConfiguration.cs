/*
 * A ScriptableObject asset holding named preview setups. GetPreviews returns every entry with a
 * given name. SetPreview moves an existing entry or adds a new one, keeping the array sorted by
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PELSALIA.AoK
{
	[Serializable]
	[CreateAssetMenu(fileName = "PreviewSetupConfiguration", menuName = "Configurations/PreviewSetupConfiguration")]
	public class PreviewSetupConfiguration : ScriptableObject
	{
		[SerializeField]
		private PreviewSetup[] previews;

		public List<PreviewSetup> GetPreviews(string previewName)
		{
			// This stays null when nothing matches, so callers get null rather than an empty list.
			List<PreviewSetup> foundPreviews = null;
			for (int i = 0; i < previews.Length ; i++)
			{
				PreviewSetup preview = previews[i];
				// Duplicate names are allowed; all matches are returned in array order.
				if (preview.Name == previewName)
				{
					if (foundPreviews == null)
					{
						foundPreviews = new List<PreviewSetup> { preview };
					}
					else
					{
						foundPreviews.Add(preview);
					}
				}
			}

			return foundPreviews;
		}

		public void SetPreview(string previewName, string asset, Vector2 position)
		{
			PreviewSetup previewSetup = null;
			for (int i = 0; i < previews.Length ; i++)
			{
				PreviewSetup preview = previews[i];
				// Only the first entry with the name is updated.
				if (preview.Name.Equals(previewName))
				{
					previewSetup = preview;
					break;
				}
			}

			if (previewSetup != null)
			{
				// For an existing entry only the position changes; the asset argument is ignored.
				previewSetup.Position = position;
			}
			else
			{
				// The new entry is appended to a copy of the array, sorted, and the copy then
				// replaces the field.
				List<PreviewSetup> tempPreviews = new List<PreviewSetup>(previews) { new PreviewSetup { Name = previewName, Asset = asset, Position = position} };
				tempPreviews.Sort((x, y) =>
				{
					// Entries with null or empty names sort before all named ones; named entries
					// use ordinal comparison, so "B" comes before "a".
					if (string.IsNullOrEmpty(x.Name) && string.IsNullOrEmpty(y.Name))
					{
						return 0;
					}

					if (string.IsNullOrEmpty(x.Name))
					{
						return -1;
					}

					if (string.IsNullOrEmpty(y.Name))
					{
						return 1;
					}

					return string.Compare(x.Name, y.Name, StringComparison.Ordinal);
				});
				previews = tempPreviews.ToArray();
			}
		}
	}
}
