using UnityEngine;

namespace PELSALIA.AoK
{

	public class UICamera : ABaseCamera
	{
		public void ActiveBackbufferClearance( bool active )
		{
			cam.clearFlags = active ? CameraClearFlags.SolidColor : CameraClearFlags.Depth;

			if ( active)
			{
				// Black clear colour matches the render-texture UI drawn beneath it.
				cam.backgroundColor = Color.black; // Basic Ui after renderTexture are black as well, thus there is a color requirement
			}
	    }
	}
}
