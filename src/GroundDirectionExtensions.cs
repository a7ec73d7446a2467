/*
 * Picks the dirt ground sprite for a direction and loads it. Edges use one sprite for the
 * horizontal pair of directions and another for the vertical pair. Non-edge ground always uses the
 * lane sprite. A direction with no edge sprite gives a rejected promise.
 */
namespace PELSALIA.AoK
{
	using System;
	using Core;
	using UnityEngine;

	public static class GroundDirectionExtensions
	{
		public static IPromise<Sprite> GetDirtSprite(this GroundDirection direction, bool isEdge)
		{
			string spriteName = null;

			if (isEdge)
			{
				switch (direction)
				{
					case GroundDirection.East:
					case GroundDirection.West:
						spriteName = "ground_dirt_edge_horizontal";
						break;
					case GroundDirection.North:
					case GroundDirection.South:
						spriteName = "ground_dirt_edge_vertical";
						break;
				}
			}
			else
			{
				// The direction is ignored here, so the error path below can be reached only for
				// edges.
				spriteName = "ground_dirt_lane";
			}

			if (spriteName == null)
			{
				string errorMessage = $"There is no mud sprite name defined for {direction}";
				GGLog.LogWarning(errorMessage, LogMessageType.Assets);

				Promise<Sprite> erroeSpritePromise = new Promise<Sprite>();
				erroeSpritePromise.Reject(new ArgumentException(errorMessage));

				return erroeSpritePromise;
			}

			return AssetBundleService.Get<Sprite>(spriteName);
		}
	}
}
