/*
 * Serializable record of a name, an asset string and a 2D position, exposed through plain
 * read-write properties so Unity can store the private fields.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PELSALIA.AoK
{
    [Serializable]
	public class PreviewSetup
	{
		[SerializeField] private string name;
		[SerializeField] private string asset;
		[SerializeField] private Vector2 position;
		public  string Name
		{
			get { return name; }
			set { name = value; }
		}

		public Vector2 Position
		{
			get { return position; }
			set { position = value; }
		}

		public string Asset
		{
			get { return asset; }
			set { asset = value; }
		}
	}
}
