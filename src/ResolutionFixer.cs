using UnityEngine;

//Fixes the resolution to a specified width and heigh ratio
public class ResolutionFixer : MonoBehaviour {

	void Start () {
		// The target is 4:6 portrait. For 1920x1080, windowaspect is 1.778 and scaleheight is
		// 2.667, which gives a pillar box of width 0.375 at x 0.3125.
		float targetAspect = (4.0f /6.0f);
		float windowaspect = (float)Screen.width / (float)Screen.height;
		float scaleheight = windowaspect / targetAspect;
		
		Camera camera = GetComponent<Camera>();
		
		// if scaled height is less than current height, add letterbox
		if(scaleheight < 1.0f)
		{  
			Rect rect = camera.rect;
			rect.width = 1.0f;
			rect.height = scaleheight;
			rect.x = 0;
			// Centres the letterbox vertically by splitting the unused height evenly above and
			// below.
			rect.y = (1.0f - scaleheight) / 2.0f;     
			camera.rect = rect;
		}
		else // add pillar box
		{
			float scalewidth = 1.0f / scaleheight;     
			
			Rect rect = camera.rect;     
			rect.width = scalewidth;
			rect.height = 1.0f;
			rect.x = (1.0f - scalewidth) / 2.0f;
			rect.y = 0.0f;      
			camera.rect = rect;
		}
	}

}
