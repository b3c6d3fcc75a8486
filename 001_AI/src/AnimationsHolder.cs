/*
 * Serializable wrapper holding a list of animation names.
 */
using System.Collections.Generic;

[System.Serializable]
public class AnimationsHolder  {

	public List<string> anims  = new List<string>();

	public AnimationsHolder ( List<string> val ){
		anims = val;
	}

}
