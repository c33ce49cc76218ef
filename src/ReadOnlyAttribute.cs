/*
 * A Unity PropertyAttribute for fields only, so inspector drawing code can find the field and read
 * its modifiable flag. The flag defaults to false, and tk2dSpriteStretcher passes true.
 */
using UnityEngine;
using System;

[System.AttributeUsage(System.AttributeTargets.Field)]
public class ReadOnlyAttribute : PropertyAttribute {
	
	public readonly bool modifiable;	
 
	
	public ReadOnlyAttribute (bool _modifiable=false) : base()
	{
		this.modifiable = _modifiable;	
	}
}
