/*
 * Builds the asset name of a fence sprite from the fence type, lane direction, level and xml name,
 * then loads it. A fence type without a sprite suffix logs a warning and returns a promise that is
 * already rejected with an ArgumentException.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
	public static class FenceTypeExtensions
	{
		public static IPromise<Sprite> GetFenceSprite(this FenceType fenceType, GroundDirection direction, string xmlName, int level)
		{
			string spriteNameSuffix = null;

			// Fence types not listed leave the suffix null and fall into the error path below.
			switch (fenceType)
			{
				case FenceType.Gate:
					spriteNameSuffix = "gate";
					break;
				case FenceType.Lane:
					spriteNameSuffix = GetLaneSpriteName(direction);
					break;
				case FenceType.InnerPillar:
				case FenceType.Pillar:
				case FenceType.OuterPillar:
					spriteNameSuffix = "pillar_big_top";
					break;
			}

			if (spriteNameSuffix == null)
			{
				string errorMessage = $"There is no sprite name defined for {fenceType}";
				GGLog.LogWarning(errorMessage, LogMessageType.Assets);

				Promise<Sprite> erroeSpritePromise = new Promise<Sprite>();
				erroeSpritePromise.Reject(new ArgumentException(errorMessage));

				return erroeSpritePromise;
			}

			// For example, xml name "wood", a north-facing lane and level 2 give
			// "wood_piece_back_2".
			string assetName = $"{xmlName}_{spriteNameSuffix}_{level}";
			return AssetBundleService.Get<Sprite>(assetName);
		}

		private static string GetLaneSpriteName(GroundDirection direction)
		{
			string laneSpriteName = "piece";
			// North and West map to "_back" and East and South to "_front"; any other direction
			// returns plain "piece".
			switch (direction)
			{
				case GroundDirection.North:
					laneSpriteName += "_back";
					break;
				case GroundDirection.East:
					laneSpriteName += "_front";
					break;
				case GroundDirection.West:
					laneSpriteName += "_back";
					break;
				case GroundDirection.South:
					laneSpriteName += "_front";
					break;
			}

			return laneSpriteName;
		}
	}
}
