/*
 * Switches the colour grading of this object's AmplifyColorBase between an arena lookup texture
 * and a ghost-blue one.
 */
using UnityEngine;

public class AmplifyColorSwapper : MonoBehaviour {

	public Texture2D ArenaTexture;
    public Texture2D GhostBlueTexture;

	public  void SwapColorToArena () {
        gameObject.GetComponent<AmplifyColorBase>().LutTexture = ArenaTexture;	
	}
	
	public void SwapColorToGhostBlue () {
        gameObject.GetComponent<AmplifyColorBase>().LutTexture = GhostBlueTexture;			
	}
}
