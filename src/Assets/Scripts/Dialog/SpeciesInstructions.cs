/*
 * Both lifecycle overrides are empty, so this dialog only shows its prefab content.
 */
using UnityEngine;

public class SpeciesInstructions : DialogBase {

    protected override void OnCreate()
    {
        
    }

    protected override void OnDispose()
    {
        
    }
	
}
